/*
 * Shows the first-recharge panel: the mark reward for the player's job, the general first-recharge
 * rewards and one button that either claims the rewards or opens the recharge shop. Bit 0 of the
 * "PlayerGlobalFlag" property picks the button's label at init and its action at click time.
 * Reward lists are read from the "MarkAward" and "FirstPayAward" config strings and shown as
 * pooled NormalItem views. GoldMallPanel, a ShopPanel with an added button that opens PayPanel, is
 * in this file too.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using System;

public class FirstPayPanel : PanelLogic {

    #region 定义
    private const string MarkIconForPJ = "jinchiniao";
    private const string MarkIconForXY = "yuelun";
    private const string MarkIconForQS = "rilun";

    private const string MarkSkillIconForPJ = "MarkSkillIcon0002";
    private const string MarkSkillIconForXY = "MarkSkillIcon0004";
    private const string MarkSkillIconForQS = "MarkSkillIcon0003";

    private const string MarkAwardForPJ = "Mark02";
    private const string MarkAwardForXY = "Mark04";
    private const string MarkAwardForQS = "Mark03";

    private const string MarkSkillNameForPJ = "MarkSkillName0002";
    private const string MarkSkillNameForXY = "MarkSkillName0004";
    private const string MarkSkillNameForQS = "MarkSkillName0003";

    private const string MarkSkillInfoForPJ = "MarkSkillDes0002";
    private const string MarkSkillInfoForXY = "MarkSkillDes0004";
    private const string MarkSkillInfoForQS = "MarkSkillDes0003";

    private Button payBtn, bgBtn, closeBtn;
    private Transform awardTran;
    private Transform markerTran;
    private string markIconName = string.Empty;
    private string markSkillIconName = string.Empty;
    private string awardName = string.Empty;
    private string markSkillName = string.Empty;
    private string markSkillInfo = string.Empty;
    /// <summary>
    /// Filled by QueryPropInt64; only bit 0 is tested.
    /// </summary>
    private long PlayerGlobalFlag;

    private GameObject model;
    /// <summary>
    /// Every NormalItem this panel attaches is added here.
    /// </summary>
    private List<GameObject> normalitemList;

    private Transform markNode;
    private GameObject markModel;
    

    private GameObject markSkillTip;
    private Image markIcon;
    private UGUISprite markskillIconImg;

    private Text markSkillNameLab;

    private Text markSkillInfoLab;

    private Button markSkillTipCloseBtn;

    private Canvas mainCanvas;
    private Canvas childCanvas;
    #endregion
    public FirstPayPanel()
        : base("FirstRechargePanel")
    { }

    // 初始化
    protected override void OnInit()
    {
        normalitemList = new List<GameObject>();
        base.OnInit();

        closeBtn = gameObject.FindChild<Button>("CloseBtn");
        BindButton(closeBtn, () =>
        {
            HideSelf();
        });

        // Jobs 1, 2 and 3 each pick one mark award key; any other job leaves markerName empty.
        int job = ObjectManager.mRole.job;
        string markerName = string.Empty;
        if (job == 1)
        {
            markerName = MarkAwardForPJ;
        }
        else if (job == 2)
        {
            markerName = MarkAwardForXY;
        }
        else if (job == 3)
        {
            markerName = MarkAwardForQS;
        }
        // Only the image "Mark0<job>" stays visible; for a job outside 1..3 all three are hidden.
        for (int i = 0; i < 3; i++)
        {
            Image mark = gameObject.FindChild<Image>("Mark0" + (i + 1));
            if ((i + 1) == job)
            {
                mark.gameObject.SetActive(true);
            }
            else
            {
                mark.gameObject.SetActive(false);
            }
        }
        awardTran = gameObject.FindChild<Transform>("AwardContent");
        markerTran = gameObject.FindChild<Transform>("MarkerAward");

        payBtn = gameObject.FindChild<Button>("RechargeBtn");
        UIText payBtnText = payBtn.GetComponentInChildren<UIText>();
        // The label is chosen once from the flag at init, so it can fall out of date while the
        // panel stays built; the click handler reads the flag again.
        ObjectManager.mRole.mDataObject.QueryPropInt64("PlayerGlobalFlag", ref PlayerGlobalFlag);
        if ((PlayerGlobalFlag & 1) > 0)
        {
            if (payBtnText != null)
            {
                //领取奖励
                payBtnText.text = TextManager.GetString("AwardPanel_GetAward");
            }
        }
        else
        {
            if (payBtnText != null)
            {
                payBtnText.text = TextManager.GetString("VIPPanel_GoBtnText");
            }
        }
        BindButton(payBtn, () =>
        {
            ObjectManager.mRole.mDataObject.QueryPropInt64("PlayerGlobalFlag", ref PlayerGlobalFlag);
            // With bit 0 set the button claims the first-recharge award, otherwise it opens the
            // recharge tab of PayShoppingPanel; the panel hides in both cases.
            if ((PlayerGlobalFlag & 1) > 0)
            {
                //领取奖励
                MessageHandler.OnFirstPayAward();
            }
            else
            {
                //vip
                UIManager.CreatePanel<PayShoppingPanel>(true, ShopPanelTab.Charge);

                
            }
            HideSelf();
        });
        InitFirstPayAwardItem(markerName);

    }

    // 1.当前职业对应的首充标记，2.首充奖励
    private void InitFirstPayAwardItem(string markerName)
    {
        //首充标记奖励
        string awards = TemplateManager.GetTemplateData<GameConfigData>().GetTemplate("MarkAward").Value;
        // Takes the first comma-separated entry whose text contains markerName and splits it on
        // ':' into item id and count. An empty markerName matches the first entry, since IndexOf
        // of an empty string returns 0. When nothing matches, First throws
        // InvalidOperationException.
        string[] itemInfo = awards.Split(',').First(x => x.IndexOf(markerName) >= 0).Split(':');
        AttachNormalItem(markerTran, itemInfo[0], int.Parse(itemInfo[1]));
        UtilTools.InstantiateUIEffect(markerTran, "EUI_FirstPay01", Vector3.one, Vector3.zero, UIFlag);
        //首充奖励
        string firstPayAward = TemplateManager.GetTemplateData<GameConfigData>().GetTemplate("FirstPayAward").Value;
        string[] firstPayItemArray = firstPayAward.Split(',');
        foreach (string firstPayItem in firstPayItemArray)
        {
            string[] item = firstPayItem.Split(':');
            // Entries that do not split into exactly two parts are skipped; a non-numeric count
            // still makes int.Parse throw.
            if (item.Length == 2)//id:count
            {
                string itemId = item[0];
                int count = int.Parse(item[1]);
                AttachNormalItem(awardTran, itemId, count);
            }
        }
    }

    /// <summary>
    /// 物品 item
    /// </summary>
    /// <param name="itemId"></param>
    /// <param name="count"></param>
    private void AttachNormalItem(Transform tran, string itemId, int count)
    {
        // The item view comes from the NormalItem pool, and tapping it opens ItemTipPanel for that
        // item.
        NormalItem item = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
        {
            ItemInfo itemInfo = UtilsProp.GetItemInfo(itemId);
            var param = new NormalItem.NormalItemParam
            {
                num = count,
                itemInfo = itemInfo,
                btnAction = () =>
                {
                    UIManager.CreatePanel<ItemTipPanel>(true, itemInfo);
                },
            };
            item.Open(param);
            item.transform.AttachTo(tran);
            normalitemList.Add(item.gameObject);
        }

    }
}

/// <summary>
/// A shop panel whose only addition is a recharge button opening PayPanel.
/// </summary>
public class GoldMallPanel : ShopPanel
{
    private Button payBtn;
    public GoldMallPanel()
        : base()
    {

    }

    /// <summary>
    /// 初始化UI
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();

        // BtnRecharge is looked up after base.OnInit, which has to have set gameObject first.
        payBtn = gameObject.FindChild<Button>("BtnRecharge");
        BindButton(payBtn, () =>
        {
            UIManager.CreatePanel<PayPanel>(true);
        });
    }
}
