/*
 * Shows a two-tab flower leaderboard (charm and guard) and a reward popup for the tab last chosen.
 * OnInit finds the layout nodes, creates prefab pools from three template objects and binds the
 * buttons and tabs. OnOpen writes the activity time and runs the first tab's action, which sets
 * curType, the title sprite and the column caption before it issues a rank query. The ShowPanel
 * callback recycles the previous rows through ClearPools and fills the fixed first-place slot,
 * nine middle rows and a bottom list. ShowFlowerSendPanel is the shared entry point for opening
 * FlowerSendPanel on a chosen player.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using Galletro.Client.Core.Util;
using Galletro.Client.Core.EDB;
using Galletro.Client.Core;
using Galletro.Template;
using System.Linq;

/// <summary>
/// 鲜花排行面板，显示魅力榜和守护榜
/// </summary>
public class FlowerRankPanel : PanelLogic
{
    /// <summary>
    /// These values are cast to int as the first argument of the rank query, used as the reward
    /// template's Type filter, and read back from the query reply in ShowPanel.
    /// </summary>
    enum RankType
    {
        CharmRank = 1,//魅力榜
        GuardRank = 2,//守护榜
    }

    /// <summary>
    /// First place uses index 0 and the middle rows cover indices 1 to 9 (ranks 2 to 10); the
    /// bottom list starts at index 10 and always reaches at least index 15 (rank 16), even when
    /// fewer rows come back.
    /// </summary>
    const int middleRankNum = 10;
    const int bottomRankNum = 16;

    Button closeBtn;
    Button helpBtn;
    GameObject rankItem;
    GameObject easyRankItem;
    GameObject tabParent;

    GameObject middleRankParent;
    GameObject bottomRankParent;

    GameObject firstRank;

    GameObject awardPanel;
    Text titleText;
    GameObject awardParent;
    GameObject awardItem;

    Text valueType;
    Text myValue;
    Text myRank;
    Button sendChat;
    Button awardCloseBtn;

    Text easyItemTitle;
    Text timeText;

    UGUISprite titleImage;


    /// <summary>
    /// Written only by the two tab actions and read by ShowAwardPanel; until a tab action runs it
    /// holds 0, which matches neither enum member.
    /// </summary>
    RankType curType;

    public FlowerRankPanel(string name) : base("FlowerRankPanel") { }

    /// <summary>
    /// Entries follow the order of tabs in BindTabsBtn, so index 0 is the charm tab that OnOpen
    /// runs.
    /// </summary>
    List<Action> btnTabAction;
    /// <summary>
    /// Holds every row popped from a pool so ClearPools and CloseAwardPanel can push each one back;
    /// nothing else returns them.
    /// </summary>
    List<GameObject> rankItemList;
    List<GameObject> easyRankItemList;
    List<NormalItem> normalList;
    List<GameObject> awardItemList;

    protected override void OnInit()
    {
        base.OnInit();
        closeBtn = base.gameObject.FindChild<Button>("BG/closeBtn");
        helpBtn = base.gameObject.FindChild<Button>("Panel/All/Top/helpBtn");
        rankItem = base.gameObject.FindChild("Panel/All/Middle/LeftRank/RankItem");
        easyRankItem = base.gameObject.FindChild("BottomRankItem");
        tabParent = base.gameObject.FindChild("BG/Tab");
        middleRankParent = base.gameObject.FindChild("LeftRank");
        bottomRankParent = base.gameObject.FindChild("OtherRank");
        timeText = base.gameObject.FindChild<Text>("Panel/All/Desc/TimeText");
        firstRank = base.gameObject.FindChild("Panel/All/Top/FirstRank");
        titleImage = base.gameObject.FindChild<UGUISprite>("BG/Title/Title");
        easyItemTitle = base.gameObject.FindChild<Text>("Panel/All/Bottom/BottomTile/ValueType");

        awardPanel = base.gameObject.FindChild("Panel/AwardPanel");
        titleText = awardPanel.FindChild<Text>("BG/Title");
        awardParent = awardPanel.FindChild("All/Awards/Viewport/Content");
        awardItem = awardPanel.FindChild("All/Awards/Viewport/Content/FlowerAwardItem");
        valueType = awardPanel.FindChild<Text>("All/Bottom/MyValue");
        myValue = awardPanel.FindChild<Text>("All/Bottom/MyValue/Num");
        myRank = awardPanel.FindChild<Text>("All/Bottom/MyRank/Num");
        sendChat = awardPanel.FindChild<Button>("All/Bottom/SendGiftBtn");
        awardCloseBtn = awardPanel.FindChild<Button>("All/Close");


        rankItemList = new List<GameObject>();
        easyRankItemList = new List<GameObject>();
        normalList = new List<NormalItem>();
        awardItemList = new List<GameObject>();

        // These pool names are the keys that the PopPrefab and PushPrefab calls below must use.
        PoolManagerUtils.CreatePrefabPool("RankItem", rankItem.gameObject);
        PoolManagerUtils.CreatePrefabPool("EasyRankItem", easyRankItem.gameObject);
        PoolManagerUtils.CreatePrefabPool("FlowerAwardItem", awardItem);

        // 按钮
        BindButton(closeBtn, HideSelf);
        //打开奖励面板
        BindButton(helpBtn, ShowAwardPanel);
        BindButton(awardCloseBtn, CloseAwardPanel);
        BindButton(sendChat, () =>
        {
            // The link payload joins FlowerSendPanel with the local role's name, sex and uid using
            // colons, the same three values in the order FlowerSendPanel.OnOpen reads them.
            ChatModule.AddUrl(UrlAddWay.SendToServer, ChatUrl.UrlType.Link, TextManager.GetUIString("FlowerRankPanel_AwardPanel_ChatDesc"), UtilTools.StringBuilder(4, ",", UtilTools.StringBuilder("FlowerSendPanel", ":", ObjectManager.mRole.Name, ":", ObjectManager.mRole.sex, ":", ObjectManager.mRole.mstrUid)), TextManager.GetUIString("FlowerRankPanel_AwardPanel_ChatUrl"), "#0036FF");
        });

        // Must come after titleImage, easyItemTitle and tabParent are found, because the tab
        // lookups and actions use them.
        btnTabAction = BindTabsBtn();

    }



    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // The time text is refreshed on every open because the welfare data it reads can change
        // between opens.
        ShowTimeDesc();

        btnTabAction[0]();
    }

    /// <summary>
    /// 排行查询
    /// </summary>
    /// <param name="type"></param>
    void RankQuery(RankType type)
    {
        string key = string.Empty;
        switch (type)
        {
            case RankType.CharmRank:
                key = "player_act_charm_rank";
                break;
            case RankType.GuardRank:
                key = "player_act_guard_rank";
                break;
        }
        // ShowPanel receives the reply; an unknown type would leave the key empty, but only the
        // two enum values are passed in.
        RankManager.QueryRankProp((int)type, key, 1, 100, ShowPanel);
    }


    /// <summary>
    /// 显示面板
    /// </summary>
    void ShowPanel(VarList args, int row, int col, int index, int startIndex)
    {

        // The type is taken from the reply rather than from curType, so a reply that arrives late
        // still gets the icon and send-button rules of its own list.
        RankType type = (RankType)args.GetInt32(1);
        // The code below indexes rankData from 0 up to row - 1, so the list must hold at least row
        // entries.
        rankData = RankPanel.GetRankList(args, row, col, index);

        // Without this, switching tabs or re-querying would stack new rows under the old ones.
        ClearPools();

        // 第一名单独处理
        if (row > 0)
        {
            RankData.RankInfo info = rankData[0];
            SetRankInfo(firstRank, info, type);
        }
        else
        {
            // With no rows, the fixed first-place slot becomes a placeholder whose rank number is
            // 0, while the other placeholders below pass i + 1.
            SetRankInfo(firstRank, null, type, 0);
        }

        // 第二名到第十名，中排
        for (int i = 1; i < middleRankNum; i++)
        {
            GameObject go = PoolManagerUtils.PopPrefab("RankItem");
            go.SetActive(true);
            if (i >= row)
            {
                SetRankInfo(go, null, type, i + 1);
            }
            else
            {
                SetRankInfo(go, rankData[i], type);
            }
            go.transform.AttachTo(middleRankParent.transform);
            rankItemList.Add(go);
        }

        // With row = 4 the bottom list shows placeholders for indices 10 to 15 (ranks 11 to 16);
        // with row = 40 it shows 30 real rows, indices 10 to 39.
        for (int i = middleRankNum; i < Mathf.Max(row, bottomRankNum); i++)
        {
            GameObject go = PoolManagerUtils.PopPrefab("EasyRankItem");
            go.SetActive(true);
            if (i >= row)
            {
                SetEasyRankInfo(go, null, type, i + 1);
            }
            else
            {
                SetEasyRankInfo(go, rankData[i], type);
            }
            go.transform.AttachTo(bottomRankParent.transform);
            easyRankItemList.Add(go);
        }
    }

    /// <summary>
    /// 填充前十名 item
    /// </summary>
    void SetRankInfo(GameObject root, RankData.RankInfo info, RankType type, params object[] args)
    {
        // When info is null, args[0] must be a boxed int, since it is cast directly for the rank
        // label.
        if (root == null)
            return;

        UGUISprite headIcon = root.FindChild<UGUISprite>("Head/mask/headicon");
        UGUISprite nationIcon = root.FindChild<UGUISprite>("Head/Nation");
        UGUISprite flowerIcon = root.FindChild<UGUISprite>("Flowers/icon");
        Text levelText = root.FindChild<Text>("Head/LvBg/Text");
        Text rankText = root.FindChild<Text>("RankText");
        Text valueText = root.FindChild<Text>("Flowers/num");
        Text nameText = root.FindChild<Text>("Name");
        Button sendButton = root.FindChild<Button>("GiveBtn");

        if (info != null)
        {
            rankText.text = System.SystemEx.FormatEx(TextManager.GetUIString("FlowerRankPanel_Rank"), info.localNum);
            valueText.text = info.info.ToString();
            nameText.text = info.roleName;
            // Only charm rows get a send button; guard rows hide it.
            sendButton.gameObject.SetActive(type != RankType.GuardRank);
            // The click handler is bound on every refresh, and the lambda captures this row's info
            // rather than an index into rankData.
            BindButton(sendButton, () =>
            {
                ShowFlowerSendPanel(info.uid, info.roleName, info.sex);
            });
            HttpManager.SetPlayerHeadIcon(info.roleName, info.job, info.sex, headIcon);
            flowerIcon.spriteName = GetRankTypeIcon(type);
        }
        else
        {
            rankText.text = System.SystemEx.FormatEx(TextManager.GetUIString("FlowerRankPanel_Rank"), (int)args[0]);
            valueText.text = (0).ToString();
            nameText.text = TextManager.GetUIString("FlowerRankPanel_NoBody");
            sendButton.gameObject.SetActive(false);
            flowerIcon.spriteName = GetRankTypeIcon(type);
            // Placeholders reset the head sprite, so a pooled item reused for an empty slot does
            // not keep a previous player's head.
            headIcon.spriteName = "ren_01";
        }
    }

    /// <summary>
    /// 填充第十名以后的 item
    /// </summary>
    void SetEasyRankInfo(GameObject go, RankData.RankInfo info, RankType type, params object[] args)
    {
        // The columns are rank number, name, nation and value; real entries show the bare
        // localNum, while placeholders use the same formatted rank string as the top rows.
        Text localNum = go.FindChild<Text>("Text1");
        Text nameText = go.FindChild<Text>("Text2");
        Text nationText = go.FindChild<Text>("Text3");
        Text flowerText = go.FindChild<Text>("Text4");
        Button sendButton = go.FindChild<Button>("Btn");

        if (info != null)
        {
            localNum.text = info.localNum.ToString();
            nameText.text = info.roleName;
            nationText.text = info.nation.ToString();
            flowerText.text = info.info.ToString();
            // The send button is reactivated here, so an item once pooled in its empty state
            // shows it again when reused for a real entry.
            sendButton.gameObject.SetActive(true);
            BindButton(sendButton, () =>
            {
                ShowFlowerSendPanel(info.uid, info.roleName, info.sex);
            });
        }
        else
        {
            localNum.text = System.SystemEx.FormatEx(TextManager.GetUIString("FlowerRankPanel_Rank"), (int)args[0]);
            flowerText.text = (0).ToString();
            nameText.text = TextManager.GetUIString("FlowerRankPanel_NoBody");
            // Placeholders also put the "nobody" text into the nation column.
            nationText.text = TextManager.GetUIString("FlowerRankPanel_NoBody");
            sendButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 绑定 Tab按钮事件
    /// </summary>
    List<Action> BindTabsBtn()
    {
        // The order of Add calls fixes each tab's index in the action list that BindTab returns.
        List<ToggleTab> tabs = new List<ToggleTab>();
        // 魅力榜
        ToggleTab tab = new ToggleTab()
        {
            m_TabBtn = tabParent.FindChild<Button>("Tab01"),
            m_TabText = tabParent.FindChild<Text>("Tab01/Text"),
            m_ActiveObj = tabParent.FindChild("Tab01/Selected"),
            m_ToggleAction = () =>
            {
                // Each tab action switches the title sprite and the bottom column caption, records
                // curType for the reward popup, and then queries its own list.
                titleImage.spriteName = "font_mlzx";
                BindText(easyItemTitle, "FlowerRankPanel_Bottom_TitleValue_Charm");
                curType = RankType.CharmRank;
                RankQuery(RankType.CharmRank);

            }
        };
        tabs.Add(tab);

        // 守护榜
        tab = new ToggleTab()
        {
            m_TabBtn = tabParent.FindChild<Button>("Tab02"),
            m_TabText = tabParent.FindChild<Text>("Tab02/Text"),
            m_ActiveObj = tabParent.FindChild("Tab02/Selected"),
            m_ToggleAction = () =>
            {
                titleImage.spriteName = "font_shzx";
                BindText(easyItemTitle, "FlowerRankPanel_Bottom_TitleValue_Guard");
                curType = RankType.GuardRank;
                RankQuery(RankType.GuardRank);
            }
        };
        tabs.Add(tab);

        return BindTab(tabs.ToArray());
    }

    /// <summary>
    /// 排行榜类型转换为图标名称
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    string GetRankTypeIcon(RankType type)
    {
        // Any value other than the two members yields an empty sprite name.
        string icon = string.Empty;
        switch (type)
        {
            case RankType.CharmRank:
                icon = "icon_meili";
                break;
            case RankType.GuardRank:
                icon = "icon_shouhu";
                break;
        }
        return icon;
    }

    /// <summary>
    /// 显示活动时间
    /// </summary>
    void ShowTimeDesc()
    {
        WelfareInfo info = null;
        // If welfareDic has no entry for key 29, info stays null and that null is passed to
        // GetActivityShowTime.
        if (MessageHandler.welfareDic.ContainsKey(29))
        {
            info = MessageHandler.welfareDic[29];
        }
        timeText.text = System.SystemEx.FormatEx(TextManager.GetUIString("FlowerRankPanel_Time_Desc"), UtilTools.GetActivityShowTime(info));
    }



    #region award panel logic


    /// <summary>
    /// 显示奖励框
    /// </summary>
    void ShowAwardPanel()
    {
        awardPanel.SetActive(true);

        // Reward rows are those whose Type equals the current tab's value, sorted by AwardLevel in
        // ascending order.
        FlowerRankAwardStruct[] rankAwards = TemplateManager.GetTemplateData<FlowerRankAwardData>().QueryAll(a => a.Type == (int)curType);
        rankAwards = rankAwards.OrderBy(a => a.AwardLevel).ToArray();
        int count = 0;
        // 初始化固定信息
        switch (curType)
        {
            case RankType.CharmRank:
                BindText(titleText, "FlowerRankPanel_AwardPanel_CharmTitle");
                BindText(valueType, "FlowerRankPanel_AwardPanel_MyCharm");
                sendChat.gameObject.SetActive(true);
                // This single-row query adds a player_name filter with the local role's name;
                // ShowMyRank writes the result into myRank.
                RankManager.QueryRankProp((int)RankType.CharmRank, "player_act_charm_rank", 1, 1, ShowMyRank, 1,
                    new object[] { "player_name", WideStr.Make(ObjectManager.mRole.Name) });
                // Charm shows the role's DyActRecvFlower property and guard shows DyActSendFlower;
                // count starts at 0 before the property query fills it.
                ObjectManager.mRole.mDataObject.QueryPropInt("DyActRecvFlower", ref count);
                BindText(myValue, count.ToString());
                break;
            case RankType.GuardRank:
                BindText(titleText, "FlowerRankPanel_AwardPanel_GuardTitle");
                BindText(valueType, "FlowerRankPanel_AwardPanel_MyGuard");
                sendChat.gameObject.SetActive(false);
                RankManager.QueryRankProp((int)RankType.GuardRank, "player_act_guard_rank", 1, 1, ShowMyRank, 1,
                    new object[] { "player_name", WideStr.Make(ObjectManager.mRole.Name) });
                ObjectManager.mRole.mDataObject.QueryPropInt("DyActSendFlower", ref count);
                BindText(myValue, count.ToString());
                break;
        }

        // 生成奖励文本
        foreach (var data in rankAwards)
        {
            GameObject item = PoolManagerUtils.PopPrefab("FlowerAwardItem");
            item.SetActive(true);
            Text rankText = item.FindChild<Text>("Text");
            GameObject itemParent = item.FindChild("Items");
            // data.Rank is used as a UI string key, not shown directly.
            rankText.text = TextManager.GetUIString(data.Rank);

            Dictionary<ItemInfo, int> itemDic = new Dictionary<ItemInfo, int>();
            // Turns the template's award string into item-to-count pairs, and each pair becomes
            // one NormalItem under this row.
            UtilsProp.GetItemInfoByStr(data.Awards, ref itemDic);
            foreach (var itemKey in itemDic)
            {
                NormalItem normal = UIManager.CreateNormalItem(itemKey.Key, itemKey.Value, null);
                normal.transform.AttachTo(itemParent.transform);
                normalList.Add(normal);
            }

            item.transform.AttachTo(awardParent.transform);
            awardItemList.Add(item);
        }
    }

    /// <summary>
    /// 关闭奖品面板
    /// </summary>
    void CloseAwardPanel()
    {
        awardPanel.SetActive(false);

        if (normalList != null)
        {
            foreach (NormalItem item in normalList)
            {
                // NormalItems go back to the shared NormalItem pool through UIManager, while the
                // reward rows go to this panel's own FlowerAwardItem pool.
                UIManager.RecycleCommonUI(PoolManagerUtils.PoolKey.Prefab_NormalItem, item.gameObject);
            }
            normalList.Clear();
        }

        if (awardItemList != null)
        {
            foreach (GameObject awardItem in awardItemList)
            {
                PoolManagerUtils.PushPrefab("FlowerAwardItem", awardItem);
            }
            awardItemList.Clear();
        }
    }

    /// <summary>
    /// 显示玩家自己的名次
    /// </summary>
    /// <param name="args"></param>
    /// <param name="row"></param>
    /// <param name="col"></param>
    /// <param name="index"></param>
    void ShowMyRank(VarList args, int row, int col, int index, int start)
    {
        // With at least one row, it reads the int one slot past index in the reply and shows it as
        // the player's rank; with no row, it shows the no-rank text.
        if (row > 0)
        {
            index++;
            myRank.text = args.GetInt32(index).ToString();
        }
        else
        {
            myRank.text = TextManager.GetString("RankPanel_NoRank");
        }
    }
    #endregion

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        // This destroys the two rank pools built in OnInit; the FlowerAwardItem pool is not
        // touched here.
        PoolManagerUtils.DestoryPools("RankItem");
        PoolManagerUtils.DestoryPools("EasyRankItem");
    }

    /// <summary>
    /// 清空
    /// </summary>
    void ClearPools()
    {
        if (rankItemList != null)
        {
            foreach (GameObject go in rankItemList)
            {
                PoolManagerUtils.PushPrefab("RankItem", go);
            }
            rankItemList.Clear();
        }

        if (easyRankItemList != null)
        {
            foreach (GameObject item in easyRankItemList)
            {
                PoolManagerUtils.PushPrefab("EasyRankItem", item);
            }
            easyRankItemList.Clear();
        }
    }

    /// <summary>
    /// 打开鲜花赠送界面
    /// </summary>
    public static void ShowFlowerSendPanel(string uid, string name, int sex)
    {
        // Picking your own entry shows a tip and stops here, so the send panel is never opened on
        // yourself.
        if (uid == ObjectManager.mRole.mstrUid)
        {
            SystemText.ShowMsgTips(TextManager.GetSysString("FlowerRankPanel_OnClick_Self"), PromptType.Style.OK);
            return;
        }
        // The arguments go in as name, sex, uid, the order that FlowerSendPanel.OnOpen reads from
        // showParams.
        UIManager.CreatePanel<FlowerSendPanel>(true, name, sex, uid);
    }

    /// <summary>
    /// Replaced on each ShowPanel call; the send-button lambdas keep their own RankInfo, so a later
    /// replacement does not change them.
    /// </summary>
    private List<RankData.RankInfo> rankData;
}
