/*
 * Shows the details of one red packet: sender, total value, claimed/total count, blessing or
 * password, each claimer's name and amount, and an optional best and worst claim. OnInit builds a
 * pool from the RankItem template. OnOpen takes a single RPOpenParam, and RefreshUI fills the
 * labels and pops one pooled row per detail entry into the content list. OnHide pushes those rows
 * back into the pool, and OnClose does the same and then destroys the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 红包排行榜界面
/// </summary>
public class SubRPRankPanel : SubPanelLogic
{
    // 发红包者名字
    private Text textName ;
    // 领取的总金额
    private Text textMoneyValue;
    // 共被领取多少份
    private Text textNum;
    // 密码红包的 文本文字，可能之发送者想说的话，也可能是红包密码
    private Text textPasswordTitle;
    private Text textPassword;
    // 包含手气最佳相关内容
    private GameObject bestGo;
    private Text textBestName;
    private Text textBestValue;
    private Text textWorstName;
    private Text textWorstValue;

    private Transform rpRankItemParent;

    public RedPacketPanel redPacketPanel;

    protected override void OnInit()
    {
        base.OnInit();

        // The RankItem object in the scene serves as the pool's template for every rank row.
        GameObject tempGo = gameObject.FindChild("BG/Scroll View/RankPart/RankItem");
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_RedPacketRankItem, tempGo, false);

        textName = gameObject.FindChild<Text>("BG/NameStr/NameValue");
        textMoneyValue = gameObject.FindChild<Text>("BG/NameStr/MoneyValue");
        textNum = gameObject.FindChild<Text>("BG/NameStr/NumValue");
        textPasswordTitle = gameObject.FindChild<Text>("BG/PWStr");
        textPassword = gameObject.FindChild<Text>("BG/PWStr/PWValue");

        bestGo = gameObject.FindChild("BG/BestPart");
        textBestName = gameObject.FindChild<Text>("BG/BestPart/Best/Name");
        textBestValue = gameObject.FindChild<Text>("BG/BestPart/Best/Value");
        textWorstName = gameObject.FindChild<Text>("BG/BestPart/Worst/Name");
        textWorstValue = gameObject.FindChild<Text>("BG/BestPart/Worst/Value");

        rpRankItemParent = gameObject.FindChild<Transform>("BG/Scroll View/RankPart/Content");

        BindButton(gameObject.GetComponent<Button>(), OnClickHideBtn);
        BindButton(gameObject.FindChild<Button>("CloseBtn"), OnClickHideBtn);
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);

        // Without exactly one parameter the error is logged and the panel hides; otherwise the
        // parameter must be an RPOpenParam.
        if(showParams.Length != 1)
        {
            LogSystem.Log("SubRPRankPanel OpenParam Error");
            Hide();
        }
        else
        {
            RPOpenParam openParam = (RPOpenParam)(showParams[0]);
            RefreshUI(openParam);
        }
        
    }

    protected override void OnClose()
    {
        base.OnClose();

        // 将排行榜自行遍历出来的物体全部回收
        int count = rpRankItemParent.childCount ;
        // Counts down from the last child so each index stays valid if a pushed row leaves the
        // parent.
        for(int i= count - 1;i>=0; i--)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_RedPacketRankItem, rpRankItemParent.GetChild(i).gameObject);
        }

        // The pool is destroyed only on close, after the rows are returned; OnHide keeps it for
        // the next open.
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_RedPacketRankItem);
    }

    protected override void OnHide()
    {
        base.OnHide();
        // 将排行榜自行遍历出来的物体全部回收
        int count = rpRankItemParent.childCount;
        for (int i = count - 1; i >= 0; i--)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_RedPacketRankItem, rpRankItemParent.GetChild(i).gameObject);
        }
    }

    private void RefreshUI(RPOpenParam openParam)
    {
        // System packets carry a text key containing system_red_packet instead of a player name,
        // so the name is looked up as a UI string.
        if(openParam.playerName.Contains("system_red_packet"))
        {
            textName.text = TextManager.GetUIString(openParam.playerName);
        }
        else
        {
            textName.text = openParam.playerName;
        }
        
        textMoneyValue.text = openParam.value.ToString();
        // Shown as claimed over total; for example, 3 and 10 give "3/10".
        textNum.text = openParam.curNum + "/" + openParam.maxNum;

        if(string.IsNullOrEmpty(openParam.passwordStr))
        {
            if(openParam.playerName.Contains("system_red_packet"))
            {
                // A system blessing has the form "arg,key": the key's system string is formatted
                // with arg as {0}. For "500,K", the system string for K is formatted with "500".
                string[] arrMessage = openParam.messageStr.Split(',');
                textPasswordTitle.text = TextManager.GetUIString("RedPacketPanel_Blessing");
                textPassword.text = string.Format(TextManager.GetSysString(arrMessage[1]), arrMessage[0]);
            }
            else
            {
                textPasswordTitle.text = TextManager.GetUIString("RedPacketPanel_Blessing");
                textPassword.text = openParam.messageStr;
            }
        }
        else
        {
            string password = string.Empty;
            if(openParam.playerName.Contains("system_red_packet"))
            {
                string[] arrMessage = openParam.passwordStr.Split(',');
                // A two-part system password is formatted like a system blessing; any other shape
                // is used whole as a system string key.
                if(arrMessage.Length == 2)
                {
                    password = string.Format(TextManager.GetSysString(arrMessage[1]), arrMessage[0]);
                }
                else
                {
                    password = TextManager.GetSysString(openParam.passwordStr) ;
                }
            }
            else
            {
                password = openParam.passwordStr;
            }
            // A non-empty passwordStr switches the title to password, so messageStr is not shown
            // at all.
            textPasswordTitle.text = TextManager.GetUIString("RedPacketPanel_Password");
            textPassword.text = password;
        }

        // 排行信息全部展示
        for(int i=0; i<openParam.listDetailInfos.Count; i++)
        {
            // Rows are popped in list order and appended under the content parent, so list order
            // is display order.
            GameObject go = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_RedPacketRankItem);
            Text tempText = go.FindChild<Text>("Name");
            tempText.text = openParam.listDetailInfos[i].playerName;
            tempText = go.FindChild<Text>("Value");
            tempText.text = openParam.listDetailInfos[i].value.ToString();
            go.SetActive(true);
            go.transform.AttachTo(rpRankItemParent);
        }

        // 判断是否是手气最佳，手气最佳则需要显示手气最佳，否则需要隐藏
        if(openParam.listBestInfos.Count == 2)
        {
            bestGo.SetActive(true);
            textBestName.text = openParam.listBestInfos[1].playerName;
            textBestValue.text = openParam.listBestInfos[1].value.ToString();
            textWorstName.text = openParam.listBestInfos[0].playerName;
            textWorstValue.text = openParam.listBestInfos[0].value.ToString();
        }
        else
        {
            bestGo.SetActive(false);
        }

        
    }

    private void OnClickHideBtn()
    {
        // Clears the parent panel's isC2Sing flag before hiding, so redPacketPanel must be
        // assigned.
        redPacketPanel.isC2Sing = false;
        Hide();
    }

    /// <summary>
    /// Input for OnOpen. Its strings default to empty and its lists to empty lists, so an unset
    /// field still passes the Contains, IsNullOrEmpty and Count checks.
    /// </summary>
    public class RPOpenParam
    {
        public string playerName = string.Empty;
        public int value;
        public int curNum;
        public int maxNum;
        // 这两种只会展示一个 ， message 代表祝福语
        public string messageStr = string.Empty;
        public string passwordStr = string.Empty;
        // 排行榜第一和第二的信息，不足第一和第二时不赋值
        public List<RPDetailInfo> listDetailInfos = new List<RPDetailInfo>();
        public List<RPDetailInfo> listBestInfos = new List<RPDetailInfo>();
    }

    /// <summary>
    /// One claimer's name and amount, used both for rank rows and for the best/worst pair.
    /// </summary>
    public class RPDetailInfo
    {
        public string playerName = string.Empty;
        public int value;
    }
}
