/*
 * Drives the guild window: five tabs (info, activity, approval, skill, log) plus pop-up sub-panels
 * for the shop, shop selection, donation, declaration, impeachment, assistance requests,
 * assistance ranking and the guild boss. OnInit finds the scene nodes, builds the tab actions,
 * creates item pools, runs every Init section, then subscribes to role callbacks and bound role
 * properties. OnOpen picks a tab or sub-panel from its first parameter, and OnClose unsubscribes,
 * tears each section down and destroys the pools. Most sections follow one path: a click sends a
 * MessageHandler request, the reply arrives through a role callback as a VarList plus a start
 * offset, fields are read in wire order into local lists or ObjectManager.mRole.guildInfo, and the
 * matching view is redrawn. Pooled loop-scroll lists draw rows on demand by index from those
 * lists, and a guild position of 1 or lower unlocks officer controls in several sections.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Galletro.GUIExtension;
using UnityEngine.UI;
using Galletro.Message;
using Galletro.Client.Core.Util;
using Galletro.Core;
using Galletro.Client.Core;
using Galletro.Client.Core.Share;
using Galletro.Template;
using DG.Tweening;
using pelnerio.mir.client.stacklayout;

/// <summary>
/// 公会信息面板
/// </summary>
public class GuildInfoPanel : PanelLogic
{
    /// <summary>
    /// tab枚举
    /// </summary>
    private enum GuildInfoTab
    {
        /// <summary>
        /// The integer values of these members index the ToggleTab array in InitTabsDic, and OnOpen
        /// treats modes 0 to 4 as these tab indexes, so reordering them changes which tab a mode
        /// opens.
        /// </summary>
        Info,       //  公会信息tab
        Activity,   //  公会活动Tab
        Approval,   //  公会审批tab
        Skill,      //  公会技能
        Log,        //  公会日志
    }

    /// <summary>
    /// Timer key shared by OnAssistNextTimeChange, which starts the assistance cooldown countdown
    /// under this name, and CloseGuildAssist, which destroys it; both sides must use the same key
    /// or the countdown keeps running after close.
    /// </summary>
    private const string GUILDTIMEKEYASSISTNEXT = "GuildTimeKeyAssistNext";

    #region 公会活动tab相关
    /// <summary>
    /// 公会活动条目父节点
    /// </summary>
    private Transform mGuildActivityItemParent;

    /// <summary>
    /// 公会活动列表
    /// </summary>
    private List<GuildItemActivity> mGuildActivityList;
    #endregion

    #region 公会申请tab面板相关
    /// <summary>
    /// 公会申请的上下滑动列表
    /// </summary>
    private LoopVerticalScrollRect mApplyScrollRect;

    /// <summary>
    /// 公会申请没人时的场景
    /// </summary>
    private GameObject noApplyGo;

    /// <summary>
    /// 公会申请列表数据
    /// </summary>
    private List<GuildApplyMemberUnit> applyList;
    #endregion

    #region 公会信息Tab
    /// <summary>
    /// 公会信息文本
    /// </summary>
    private Text mlblGuildName;
    private Text mlblLeaderName;
    private Text mlblGuildLv;
    private Text mlblGuildMember;
    private Text mlblRank;
    /// <summary>
    /// Shown and bound to OnClickGuildNoticeSendBtn only when the own guild position is 1 or lower;
    /// RefreshGuildInfo hides it for everyone else on every refresh.
    /// </summary>
    private Button btnGuildNotice;
    private Text mGuildExp;
    /// <summary>
    /// Editable only for positions 1 or lower; its text is compared with the stored Announcement
    /// before sending, and RefreshGuildInfo overwrites it with the stored value each time it runs.
    /// </summary>
    private InputField mInputNotice;
    /// <summary>
    /// Contribution label, written both by RefreshGuildInfo and by RefreshGuildMoneyValue after a
    /// purchase or donation changes the own contribution.
    /// </summary>
    private Text textGuildContribute;
    private Text textGuildMoney; 

    /// <summary>
    /// 成员上下滑动列表
    /// </summary>
    private LoopScrollRect memberScrollRect;

    /// <summary>
    /// 公会成员列表
    /// </summary>
    private List<GuildMemberUnit> orgMemberList;

    /// <summary>
    /// 当前排序的类型
    /// </summary>
    private int curIndex = 0;

    private Text textRefreshTime;
    #endregion

    #region 公会商店相关
    /// <summary>
    /// 商品的上下滑动列表
    /// </summary>
    private LoopScrollRect mShopLoopScroll;

    private GridLayoutGroup guildShopLayoutGroup;

    /// <summary>
    /// 商品列表数据
    /// </summary>
    private List<GuildShopUnit> shopList;

    #endregion

    #region 公会技能
    private Text textSkillName;
    /// <summary>
    /// Template object found under the panel; GenerateSkillItems instantiates one clone of it per
    /// skill template row.
    /// </summary>
    private GameObject skillItem;
    private GameObject guildSkillPart;
    private Transform skillItemParent;
    private Text textLevel;
    private Text textDesc;
    private Text textCurLevelDesc;
    private Text textLevelDesc1;
    private Text textLevelDesc2;
    private Text textConsume;
    private Button btnUpgrade;
    private Button btnUnLock;
    private Text textBtnName;
    private UGUISprite imageConsumeIcon;

    /// <summary>
    /// One entry per GuildSkillInfoTpl row, built once when the list is empty in RefreshSkillItems
    /// and only cleared in CloseGuildSkill.
    /// </summary>
    private List<GuildItemSkill> listGuildSkillItems;
    /// <summary>
    /// Skill IDs the server reported as unlocked; while it is null, CheckSkillUnLock reports every
    /// skill as locked.
    /// </summary>
    private List<int> listSkills;
    /// <summary>
    /// Item whose details the right side shows; RefreshSkillItems keeps it selected across
    /// refreshes and selects the first item only when it is null.
    /// </summary>
    private GuildItemSkill curSelectItem;
    #endregion 

    #region 公会驻地
    private Text textTaskTitle;
    private Text textTaskDes;
    private Text textRemainTime;
    private Transform mAwards;

    private Button btnGetMisstion;
    private Button btnEnterStation;
    /// <summary>
    /// Remaining guild task count, computed in OnTaskInfoCallBack as the limit minus the completed
    /// count and shown by DisplayTaskInfo.
    /// </summary>
    private int iRemainTime = 0;

    /// <summary>
    /// Reward item objects taken from the NormalItem pool; they are recycled before every rebuild
    /// in DisplayTaskInfo and again in CloseGuildStation.
    /// </summary>
    private List<GameObject> rewardItemList;
    #endregion

    #region 公会红点相关
    /// <summary>
    /// Shared tipper from RedPointTiperManager; this panel installs UpdateRedPoints as its callback
    /// in InitRedPoint and removes it in ClearRedPoint.
    /// </summary>
    private RedPoint.GuildRedPointTipper guildRedPoint;
    private GameObject normalDonateRP;
    private GameObject guildApplyRP;
    private GameObject tabActivityRP;
    #endregion

    #region 公会求助相关
    private GameObject subAssistPanel;

    private Transform assistItemParent;

    private Text textAssistTime;

    private Text textNextAssistTime;

    private Button btnRelease;

    /// <summary>
    /// Keyed by GuildAssistItem.Index, the same key OnMutualRecordChange receives, so record
    /// updates find their row; its count is taken as the number of children under assistItemParent
    /// when rows are reconciled.
    /// </summary>
    private Dictionary<int, GuildAssistItem> dicGuildAssistItems;
    #endregion

    #region  公会求助排行榜
    private GameObject subAssistRankPanel;

    private LoopVerticalScrollRect subAssistRankScrollRect;
    /// <summary>
    /// Rank rows drawn by RefreshGuildAssistRankItem; OnS2CAssistRank replaces the whole list with
    /// the server's list.
    /// </summary>
    private List<GuildAssistInfo> listGuildAssistRankInfos;
    #endregion

    #region 公会求助道具选择
    private GameObject subAssistSelectPanel;
    private Transform assistSelectItemParent;
    /// <summary>
    /// Becomes true once the selection items are generated, so ShowGuildAssistSelect builds them
    /// only on the first show of the panel's lifetime.
    /// </summary>
    private bool bOpenAS = false;
    List<GuildAssistSelectItem> listAssistSelectItems;
    GuildAssistSelectItem curSelectAssistItem;
    /// <summary>
    /// Item ID chosen in the assistance selection panel; while it is empty OnClickSelectReleaseBtn
    /// refuses to send a request.
    /// </summary>
    string curSelectAssistItemID = string.Empty;

    #endregion

    #region 公会神兽面板
    private GameObject mSubBossEnterPanel;
    private Text textGuildBossEnter;
    private Text textGuildBossName;
    private Text textGuildBossDesc;
    private Transform bossAwardsParent;
    private RawImage imageBossShow;
    private Slider sliderBossExp;
    /// <summary>
    /// Reward slots reused between boss refreshes; RefreshAwardItems grows or shrinks this list
    /// toward the award count before filling it.
    /// </summary>
    private List<NormalItem> listBossAwards;
    private Text textBossExp;
    private Text textBossLevel;
    private Button btnBossEnter;
    /// <summary>
    /// Model rendered into imageBossShow; created asynchronously, replaced only when the boss model
    /// ID changes, and destroyed in CloseGuildBossEnter.
    /// </summary>
    private ModelUIFactory.UIModelInfo uiModel = null;
    /// <summary>
    /// Model ID currently loaded into uiModel, compared in RefreshGuildBossEnter so the same model
    /// is not created twice.
    /// </summary>
    string curBossModelID = string.Empty;

    #endregion

    #region 公会商店物品选择界面
    private GameObject exChangeView;
    private Image ex_imageBuyItem;
    private UGUISprite imageItemFrame;
    private Text ex_textBuyNum;
    private Text ex_textContrib;
    private Text ex_textCostNum;
    private Text textShopItemDesc;
    public GuildShopUnit curSelectShopItem = null;
    /// <summary>
    /// Quantity in the buy part; ShowBuyItemPanel resets it to 1, the add and max buttons keep it
    /// at most MemberLimit, and it can reach 0 through the max button or number input, which
    /// OnClickConfirmBuyItem rejects.
    /// </summary>
    private int buyCount = 0;
    #endregion

    #region 公会宣言

    private GameObject mGuildDeclarationPanel;
    private InputField inputFileldDeclaration;
    /// <summary>
    /// Declaration text as it was when the panel opened, or the configured default text;
    /// OnClickSendBtn compares against it to reject an unchanged submission.
    /// </summary>
    private string mDeclaration = string.Empty;

    #endregion

    #region 公会捐献面板相关

    private GameObject mGuildDonatePanel;

    private Transform mGuildDonateItemParent;

    private Text textDonateGuildLevel;

    private Text textDonateExp;

    private Slider sliderDonateExp;

    private GameObject mDonateItem;

    private Text textCurDonateTime;

    private Text textCopper;

    private Text textSliver;

    private Text textTradeSliver;

    private List<GuildLogUnit> donateLogList;
    /// <summary>
    /// Exactly three item views, built from the first three GuildDonateData rows by
    /// GenerateGuildDonateItems.
    /// </summary>
    private List<GuildItemDonate> donateItemList;

    #endregion

    #region 公会弹劾
    private GameObject mGuildImpeachPanel;
    private Button btnImpeach;

    #endregion


    #region 公会日志
    /// <summary>
    /// 公会日志的上下滑动列表
    /// </summary>
    private LoopScrollRect mGuildLogScrollRect;

    /// <summary>
    /// Placeholder shown by SetGuildLogScrollRect when the log list is empty.
    /// </summary>
    private GameObject noLogGo;

    /// <summary>
    /// 公会日志列表数据
    /// </summary>
    private List<GuildLogUnit> listLog;

    /// <summary>
    /// Number of log page requests sent since the last reset; together with logQueryCount it sets
    /// the row index at which RefreshGuildLogItem asks for the next page.
    /// </summary>
    private int logCount = 0;
    #endregion

    #region 公会响应弹劾

    private GameObject GuildResponceImpeachPanel;

    private Text textContent;
    private Text textCaptainName;
    private Text textInitiator;
    private Text textResponseNum;
    private Text textLastTime;
    private Button btnImpeachCancel;
    private Button btnImpeachReponse;
    private Button btnReponseCanel;

    /// <summary>
    /// Latest impeachment progress from the server, recreated on every progress reply and read by
    /// the response panel buttons.
    /// </summary>
    private GuildImpeachUnit impeachData;
    #endregion

    #region 公会商店选择界面相关
    /// <summary>
    /// 商品选择界面
    /// </summary>
    private GameObject subShopItemSelect;
    private Transform shopSelectItemParent;
    /// <summary>
    /// 商品最大可选择数量
    /// </summary>
    private Text textShopMaxCount;
    private Text textShopSelectCost;
    private GameObject masterGo;
    private List<GuildShopItem> listGuildGuildShopItems;
    /// <summary>
    /// Selection the server returned when the select panel opened; CheckListChange compares it with
    /// curSelectShopItems to tell whether the guild master changed anything.
    /// </summary>
    private List<string> lastSelectShopItems;

    /// <summary>
    /// 公会商店最大选择数量等信息；
    /// </summary>
    private GuildMutualTimesTpl guildShopTpl;

    /// <summary>
    /// 当前选择数量
    /// </summary>
    private List<string> curSelectShopItems;
    #endregion
    #region New tab相关
    /// <summary>
    ///  TAB 跳动箭头
    /// </summary>
    private Transform mImgTabActive;

    /// <summary>
    /// Actions returned by BindTab for the five tabs; OnOpen calls them by index to switch tabs.
    /// </summary>
    private List<Action> mTabActions;

    private GameObject mInfoPanel;

    private GameObject mApplyPanel;

    private GameObject mShopPanel;

    private GameObject mSkillPanel;

    private GameObject mActivityPanel;

    /// <summary>
    /// Approval tab object, shown only while the own guild position is 1 or lower, as decided in
    /// OnGuildTABChange.
    /// </summary>
    private GameObject mTabApply;

    #endregion New tab相关

    #region help提示

    private GameObject helpPanel;

    private Text textHelpContent;
    #endregion help提示

    private Text textCallHelpChance;                        // 全国求助面板

    private Button btnCallHelp;                                // 全国求助按钮

    #region tab相关
    private Button btntTabInfo;

    private Button btnTabActivity;

    private Button btnTabApply;
    private Button btnTabSkill;
    private Button btnTabLog;
    #endregion


    /// <summary>
    /// 按序排列或反序排列
    /// </summary>
    private bool bSortOrdinal = true;

    /// <summary>
    /// 是否第一次打开商店
    /// </summary>
    private bool bFristOpenShop = true;

    /// <summary>
    /// Own character name, filled in RefreshFuncBtn; OnBuyGuildShopItem uses it to find the own
    /// member row, so it stays empty until RefreshFuncBtn has run.
    /// </summary>
    private string playerName = string.Empty;
    /// <summary>
    /// 当前日志页码
    /// </summary>
    private int logPage = -1;
    /// <summary>
    /// Rows assumed per log page in the prefetch threshold. The logPage field above starts at -1 to
    /// request the first page; OnGuildLog replaces it with the page value from the server, and a
    /// value of 0 stops further paging.
    /// </summary>
    private int logQueryCount = 20;

    /// <summary>
    /// Passes the panel's name to PanelLogic, which the base class uses to identify this panel.
    /// </summary>
    public GuildInfoPanel()
        : base("GuildInfoPanel")
    {
    }
    /// <summary>
    /// 公会活动初始化并生成显示条目
    /// </summary>
    private void InitGuildActivity()
    {
        // Created lazily because CloseGuildActivity sets the list to null, so a later
        // InitGuildActivity needs a fresh list.
        if (mGuildActivityList == null)
        {
            mGuildActivityList = new List<GuildItemActivity>();
        }
        mGuildActivityItemParent = gameObject.FindChild<Transform>("Content", mActivityPanel);
        // Requires mActivityPanel to be found already, which OnInit does before InitPanels runs.
        GenerateActivityItems();
    }

    /// <summary>
    /// 公会活动显示
    /// </summary>
    private void ShowGuildActivity()
    {
    }

    /// <summary>
    /// 公会活动关闭
    /// </summary>
    private void CloseGuildActivity()
    {
        mGuildActivityList = null;
        mGuildActivityItemParent = null;
    }
    /// <summary>
    /// 生成活动条目
    /// </summary>
    private void GenerateActivityItems()
    {
        // Template row under the content node; each activity is an Instantiate copy of it, left
        // inactive until attached.
        GameObject reward = gameObject.FindChild("GuildItemActivity", mGuildActivityItemParent.gameObject);
        // The loop casts the index to GuildActivityMode, so list position i always holds mode i,
        // which RefreshActivityItem and RefreshBossActivityItem rely on when they index by mode.
        int iCount = TemplateManager.GetTemplateData<GuildLocalActivityData>().GetTotalActivityCount();
        for (int i = 0; i < iCount; ++i)
        {
            GuildActivityMode mode = (GuildActivityMode)i;
            GameObject go = GameObject.Instantiate(reward) as GameObject;

            // The component is added at runtime to each copy; Init runs before the panel reference
            // is set and before the first UpdateActivityItem.
            GuildItemActivity item = go.AddComponent<GuildItemActivity>();
            item.Init();
            item.guildInfoPanel = this;
            item.UpdateActivityItem(mode);
            go.transform.AttachTo(mGuildActivityItemParent);
            go.SetActive(true);
            mGuildActivityList.Add(item);
        }
    }

    /// <summary>
    /// 刷新活动条目
    /// </summary>
    /// <param name="type"></param>
    private void RefreshActivityItem(GuildActivityMode type)
    {
        // Indexes the list by the mode's integer value, valid only because GenerateActivityItems
        // added one item per mode in order 0 to count-1.
        mGuildActivityList[(int)type].UpdateActivityItem(type);

    }
    /// <summary>
    /// 刷新Boss活动
    /// </summary>
    /// <param name="args"></param>
    private void RefreshBossActivityItem(params object[] args)
    {
        if (args.Length == 0)
        {
            return;
        }
        // The first argument is a boxed int, so it is unboxed to int before the cast to the enum.
        GuildActivityMode type = (GuildActivityMode)(int)args[0];
       

        // Only BOSS, DINNER and Break redraw their item; any other mode in the message is ignored
        // here.
        switch (type)
        {
            case GuildActivityMode.BOSS: mGuildActivityList[(int)type].UpdateActivityItem(type); break;
            case GuildActivityMode.DINNER: mGuildActivityList[(int)type].UpdateActivityItem(type); break;
            case GuildActivityMode.Break:mGuildActivityList[(int)type].UpdateActivityItem(type);break;
        }
    }
    /// <summary>
    /// 刷新所有的活动项
    /// </summary>
    private void RefreshAllActivityItems()
    {
        int iCount = TemplateManager.GetTemplateData<GuildLocalActivityData>().GetTotalActivityCount();
        for (int i = 0; i < iCount; ++i)
        {
            RefreshActivityItem((GuildActivityMode)i);
        }
    }

    /// <summary>
    /// 帮派政体改变
    /// </summary>
    /// <param name="sceneObj"></param>
    private void OnPlayerGuildPostChanged(IGameSceneObject sceneObj)
    {
        // A negative position value is ignored, leaving guildInfo and every permission-based view
        // unchanged.
        if (ObjectManager.mRole.miGuildPosition < 0)
        {
            return;
        }
        // Mirrors the role property into guildInfo, because RefreshGuildInfo reads
        // selfGuildPosition to decide notice editing rights.
        ObjectManager.mRole.guildInfo.selfGuildPosition = ObjectManager.mRole.miGuildPosition;

        // Everything gated on position is re-evaluated: the approval tab, activity items, the
        // skill unlock area, guild info, the shop select master controls and the call-help or
        // impeach button.
        OnGuildTABChange();
        RefreshAllActivityItems();
        RefreshRightSkillInfo();
        RefreshGuildInfo();
        RefreshSelectShopMasterGo();
        RefreshActivityItem(GuildActivityMode.DINNER);
        RefreshFuncBtn();
    }
    /// <summary>
    /// 舞会选择时间回调；
    /// </summary>
    /// <param name="objs"></param>
    private void OnActivityDestineCallBack(params object[] objs)
    {
        // Expects exactly one argument, a boxed int time; anything else leaves the stored destine
        // value untouched.
        if (objs.Length != 1)
        {
            return;
        }
        int time = (int)objs[0];
        ObjectManager.mRole.guildInfo.danceDestine = time;
        RefreshActivityItem(GuildActivityMode.DINNER);
    }
    #region 帮派申请部分

    /// <summary>
    /// 公会插件初始化
    /// </summary>
    private void InitGuildApply()
    {
        if (applyList == null)
        {
            applyList = new List<GuildApplyMemberUnit>();
        }

        // The one-key button accepts applicants up to the free member slots; see
        // OnClickOneKeyApprove.
        mApplyPanel.FindChild<Button>("ScrollView/BtnOneKey").BindButton(OnClickOneKeyApprove, UIBase.ButtonAniType.shake);
        mApplyScrollRect = gameObject.FindChild<LoopVerticalScrollRect>("ScrollView", mApplyPanel);
        // Searched across the whole panel hierarchy rather than under mApplyPanel.
        noApplyGo = gameObject.FindChild("NoApply");

        // The scroll rect must be found before it is started with an empty count.
        InitApplyScrollRect();
        mApplyPanel.FindChild<Toggle>("ScrollView/AutoApprove").BindToggle(OnClickAutoApproveToggle);
    }

    /// <summary>
    /// 公会申请显示
    /// </summary>
    private void ShowGuildApply()
    {
        LoopScrollManager.RefreshData(mApplyScrollRect);
        // Setting isOn may raise the toggle callback, but with consistent values it sends nothing:
        // autoAgree 0 gives isOn true, and OnClickAutoApproveToggle(true) with autoAgree 0 matches
        // neither branch.
        mApplyPanel.FindChild<Toggle>("ScrollView/AutoApprove").isOn = (ObjectManager.mRole.guildInfo.autoAgree) == 0;

        // The reply arrives in OnGuildApplyerList, which rebuilds applyList and sets the scroll
        // count.
        QueryGuildApply();
    }

    /// <summary>
    /// 关闭公会申请
    /// </summary>
    private void CloseGuildApply()
    {
        // After clearing and nulling, InitGuildApply must run again before the apply tab can be
        // shown.
        LoopScrollManager.Clear(mApplyScrollRect);
        mApplyScrollRect = null;
        applyList = null;
    }

    /// <summary>
    /// 公会申请的滑动初始化
    /// </summary>

    private void InitApplyScrollRect()
    {
        // Starts with zero rows; row objects come from the applicant pool and go back to it when
        // the scroll list recycles them.
        LoopScrollManager.Start(mApplyScrollRect, 0, ReFreshApplyItem, (item, index) =>
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_GuildApplyMemberItem, item.gameObject);
        }, () =>
        {
            return PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_GuildApplyMemberItem);
        });
    }

    /// <summary>
    /// 设置公会申请的滑动列表
    /// </summary>

    private void SetApplyScrollRect(int count)
    {
        // A count of 0 clears the cells and shows the empty placeholder; any other count sets the
        // total, redraws and hides the placeholder.
        if (count == 0)
        {
            mApplyScrollRect.ClearCells();
            noApplyGo.SetActive(true);
        }
        else
        {
            mApplyScrollRect.GetComponent<LoopScrollRect>().totalCount = count;
            LoopScrollManager.RefreshData(mApplyScrollRect);
            noApplyGo.SetActive(false);
        }
    }
    /// <summary>
    /// 刷新公会申请的排名
    /// </summary>
    /// <param name="go">游戏物件</param>
    /// <param name="index">索引号</param>
    /// <param name="bRefresh">是否是刷新</param>
    private void ReFreshApplyItem(GameObject item, int index, bool bRefresh)
    {
        // Row indexes past the list end are skipped, so a stale scroll count never reads outside
        // applyList.
        if (index >= applyList.Count)
        {
            return;
        }
        // Pooled rows are reused for different applicants, so Init runs every time before the row
        // is refilled.
        item.GetComponent<GuildItemApplyMember>().Init();
        item.GetComponent<GuildItemApplyMember>().UpdateMemberItem(applyList[index]);               // 设置显示
    }
    /// <summary>
    /// 一键审批
    /// </summary>
    private void OnClickOneKeyApprove()
    {
        if (applyList != null && applyList.Count > 0)
        {
            // Accepts at most the number of free member slots. Example: maxNum 50 and num 47 give
            // 3; with 5 applicants only the first 3 are accepted, and a negative value sends
            // nothing.
            int remain = ObjectManager.mRole.guildInfo.maxNum - ObjectManager.mRole.guildInfo.num;
            if (remain > applyList.Count)
            {
                remain = applyList.Count;
            }
            for (int i = 0; i < remain; i++)
            {
                MessageHandler.OnLogicAcceptApplyMember(WideStr.Make(applyList[i].name));
            }
        }
    }

    /// <summary>
    /// 自动审批Toggle
    /// </summary>
    private void OnClickAutoApproveToggle(bool active)
    {
        //这里的autoAgree和toggle的值刚刚好相反
        if ((ObjectManager.mRole.guildInfo.autoAgree) == 0 && !active)
        {
            // The local autoAgree value is changed at once, without waiting for a reply, so the
            // next toggle event compares against the new state.
            MessageHandler.OnLogicSetAutoGuildMember(1);
            ObjectManager.mRole.guildInfo.autoAgree = 1;
        }
        else if ((ObjectManager.mRole.guildInfo.autoAgree) == 1 && active)
        {
            MessageHandler.OnLogicSetAutoGuildMember(0);
            ObjectManager.mRole.guildInfo.autoAgree = 0;
        }
    }

    /// <summary>
    /// 请求公会申请
    /// </summary>
    private void QueryGuildApply()
    {
        MessageHandler.OnLogicQueryGuildApplyMember();
    }

    /// <summary>
    /// 收到帮派申请列表
    /// </summary>
    /// <param name="args"></param>
    private void OnGuildApplyerList(params object[] args)
    {
        // Reply handlers share one layout: args[0] is the VarList and args[1] is the boxed start
        // offset where this message's fields begin.
        if (args == null || args.Length != 2)
        {
            return;
        }
        VarList varList = args[0] as VarList;
        if (varList == null)
        {
            return;
        }
        int offset = (int)args[1];
        // A count followed by five fields per applicant, read strictly in order: name, sex, level,
        // job and fight.
        int applyCount = varList.GetInt32(offset++);
        if (applyCount > 0)
        {
            // Both branches clear the list, so a count of 0 empties it and SetApplyScrollRect then
            // shows the placeholder.
            applyList.Clear();
            for (int i = 0; i < applyCount; ++i)
            {
                GuildApplyMemberUnit unit = new GuildApplyMemberUnit();
                unit.name = varList.GetWideStr(offset++);
                unit.sex = varList.GetInt32(offset++);
                unit.level = varList.GetInt32(offset++);
                unit.jobPosition = varList.GetInt32(offset++);
                unit.fight = varList.GetInt32(offset++);
                applyList.Add(unit);
            }
        }
        else
        {
            applyList.Clear();
        }
        SetApplyScrollRect(applyList.Count);
    }

    /// <summary>
    /// 同意加入公会的结果
    /// </summary>
    /// <param name="args"></param>
    private void OnAcceptApplyer(params object[] args)
    {
        if (args == null || args.Length != 2)
        {
            return;
        }
        VarList varList = args[0] as VarList;
        if (varList == null)
        {
            return;
        }
        int offset = (int)args[1];
        // Result 1 is followed by a full member record whose fields must all be read in order; the
        // name is what removes the applicant from applyList.
        int result = varList.GetInt32(offset++);
        if (result == 1)
        {
            GuildMemberUnit unit = new GuildMemberUnit();
            unit.guildPosition = varList.GetInt32(offset++);
            unit.name = varList.GetWideStr(offset++);
            unit.sex = varList.GetInt32(offset++);
            unit.level = varList.GetInt32(offset++);
            unit.jobPosition = varList.GetInt32(offset++);
            unit.contribution = varList.GetInt32(offset++);
            unit.maxContribution = varList.GetInt32(offset++);
            unit.fight = varList.GetInt32(offset++);
            unit.online = varList.GetInt32(offset++);
            unit.offlinehours = varList.GetInt32(offset++);
            RemoveApplyer(unit.name);
        }
        else
        {
            // On any result other than 1 the whole applicant list is requested again to resync.
            MessageHandler.OnLogicQueryGuildApplyMember();
        }
    }

    /// <summary>
    /// 拒绝加入公会的结果
    /// </summary>
    /// <param name="args"></param>
    private void OnRefuseApplyer(params object[] args)
    {
        if (args == null || args.Length != 2)
        {
            return;
        }
        VarList varList = args[0] as VarList;
        if (varList == null)
        {
            return;
        }
        int offset = (int)args[1];
        int result = varList.GetInt32(offset++);
        if (result == 1)
        {
            // Result 1 carries only the refused applicant's name; other results re-request the
            // list.
            string name = varList.GetWideStr(offset++);
            RemoveApplyer(name);
        }
        else
        {
            MessageHandler.OnLogicQueryGuildApplyMember();
        }
    }

    /// <summary>
    /// 移除
    /// </summary>
    /// <param name="name"></param>
    private void RemoveApplyer(string name)
    {
        // Removes only the first applicant with that name, then redraws, which shows the
        // placeholder when the list becomes empty.
        for (int i = 0; i < applyList.Count; ++i)
        {
            if (applyList[i].name.Equals(name))
            {
                applyList.RemoveAt(i);
                break;
            }
        }
        SetApplyScrollRect(applyList.Count);
    }
    #endregion

    #region 帮派信息部分
    /// <summary>
    /// 初始化公会信息部分
    /// </summary>
    private void InitGuildInfo()
    {
        mlblGuildName = mInfoPanel.FindChild<Text>("GuildNameBG/GuildName");
        mlblLeaderName = mInfoPanel.FindChild<Text>("LeaderNameBG/LeaderName");
        mlblGuildLv = mInfoPanel.FindChild<Text>("GuildLvBG/GuildLv");
        mlblGuildMember = mInfoPanel.FindChild<Text>("GuildMemberBG/GuildMember");
        mlblRank = mInfoPanel.FindChild<Text>("GuildRankBG/GuildRank");
        btnGuildNotice = mInfoPanel.FindChild<Button>("btnGuildNotice");
        mGuildExp = mInfoPanel.FindChild<Text>("GuildExpBG/GuildExp");
        mInputNotice = mInfoPanel.FindChild<InputField>("Notice");
        textGuildContribute = mInfoPanel.FindChild<Text>("GuildContributeBG/Value");
        textGuildMoney = mInfoPanel.FindChild<Text>("GuildMoneyBG/Value");

        // These buttons are found by path across the whole panel, not under mInfoPanel.
        BindButton("GuildListBtn", OnClickBtnGuildList);
        BindButton("GuildLogBtn", OnClickBtnGuildLog);
        BindButton("DonateBtn", OnClickBtnGuildDonate);

        //进入驻地
        BindButton("btnEnterStation", OnClickEnterStationBtn);

        BindButton("ShopBtn", OnClickShopBtn);
        BindButton("QuitBtn", OnClickLeaveGuildBtn);
        // Header sort buttons map to OnClickSort indexes: Text3 sorts by level (0), Text1 by
        // position (1), Text5 by contribution (2) and Text7 by online state and offline time (3).
        mInfoPanel.FindChild<Button>("GuildItemListTitle/Text3/Selector").BindButton(() =>
        {
            OnClickSort(0);
        }, UIBase.ButtonAniType.shake);
        mInfoPanel.FindChild<Button>("GuildItemListTitle/Text1/Selector").BindButton(() =>
        {
            OnClickSort(1);
        }, UIBase.ButtonAniType.shake);
        mInfoPanel.FindChild<Button>("GuildItemListTitle/Text5/Selector").BindButton(() =>
        {
            OnClickSort(2);
        }, UIBase.ButtonAniType.shake);
        mInfoPanel.FindChild<Button>("GuildItemListTitle/Text7/Selector").BindButton(() =>
        {
            OnClickSort(3);
        }, UIBase.ButtonAniType.shake);

        // Created once and never set to null by the shown code, so later handlers can keep
        // appending to it.
        if (orgMemberList == null)
        {
            orgMemberList = new List<GuildMemberUnit>();
        }

        memberScrollRect = mInfoPanel.FindChild<LoopScrollRect>("MemberBottom/TabScrollView");

        // Starts the member list with 0 rows; SetMemberLoopScrollRect sets the real count once
        // members arrive.
        InitMemberLoopScrollRect(0);
    }

    /// <summary>
    /// 显示公会信息
    /// </summary>
    private void ShowGuildInfo()
    {
        // ShowGuildMember clears and re-requests members; the guild info query reply reaches
        // OnGuildInfo, which refreshes most sections.
        ShowGuildMember();
        MessageHandler.OnLogicQueryGuildInfo();
    }

    /// <summary>
    /// 关闭公会信息
    /// </summary>
    private void CloseGuildInfo()
    {
        // Only drops label references; InitGuildInfo must run again before RefreshGuildInfo can
        // write to them.
        mlblGuildName = null;
        mlblLeaderName = null;
        mlblGuildLv = null;
        mlblGuildMember = null;
        mlblRank = null;
        mInputNotice = null;
    }
    /// <summary>
    /// 刷新公会信息部分
    /// </summary>
    private void RefreshGuildInfo()
    {
        mlblGuildName.text = ObjectManager.mRole.guildInfo.guildName;
        mlblLeaderName.text = ObjectManager.mRole.guildInfo.captainName;
        mlblGuildLv.text = ObjectManager.mRole.guildInfo.level.ToString();
        // Members shown as current/maximum, for example 47 and 50 give "47/50".
        mlblGuildMember.text = string.Format("{0}/{1}", ObjectManager.mRole.guildInfo.num, ObjectManager.mRole.guildInfo.maxNum);
        mlblRank.text = ObjectManager.mRole.guildInfo.rank.ToString();
        BindText(mGuildExp, string.Format("{0}/{1}", ObjectManager.mRole.guildInfo.exp, ObjectManager.mRole.guildInfo.maxExp));
        BindText(textGuildContribute, ObjectManager.mRole.guildInfo.contribution.ToString());
        BindText(textGuildMoney, ObjectManager.mRole.guildInfo.guildCapital.ToString());
        #region 判断是否为会长
        mInputNotice.text = ObjectManager.mRole.guildInfo.Announcement;
        // Positions 0 and 1 can edit and send the notice; the button is rebound on every refresh
        // and hidden for higher position values.
        if (ObjectManager.mRole.guildInfo.selfGuildPosition <= 1)
        {
            mInputNotice.interactable = true;
            btnGuildNotice.gameObject.SetActive(true);
            BindButton(btnGuildNotice, OnClickGuildNoticeSendBtn);
        }
        else
        {
            mInputNotice.interactable = false;
            btnGuildNotice.gameObject.SetActive(false);
        }
        #endregion
    }

    /// <summary>
    /// 设置成员滑动列表
    /// </summary>
    /// <param name="count"></param>
    private void InitMemberLoopScrollRect(int count)
    {
        // Rows come from the member pool and are pushed back to it when recycled by the scroll
        // list.
        LoopScrollManager.Start(memberScrollRect, count, RefreshMemberItem, (item, index) =>
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_GuildMemberItem, item.gameObject);
        }, () =>
        {
            return PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_GuildMemberItem);
        });
    }

    /// <summary>
    /// 重置公会成员滑动列表
    /// </summary>
    /// <param name="count"></param>
    private void ReStartMemberLoopScrollRect(int count)
    {
        // Clears existing cells, then starts the list again with the given row count.
        LoopScrollManager.Clear(memberScrollRect);
        InitMemberLoopScrollRect(count);
    }

    /// <summary>
    /// 设置公会成员滚动列表
    /// </summary>
    /// <param name="count"></param>
    private void SetMemberLoopScrollRect(int count)
    {
        // A count of 0 clears the cells; otherwise the total is set; both paths redraw the visible
        // rows.
        if (count == 0)
        {
            memberScrollRect.ClearCells();
        }
        else
        {
            memberScrollRect.totalCount = count;
        }
        LoopScrollManager.RefreshData(memberScrollRect);
    }
    /// <summary>
    /// 刷新成员滚动条
    /// </summary>
    /// <param name="go"></param>
    /// <param name="index"></param>
    /// <param name="bRefresh"></param>
    private void RefreshMemberItem(GameObject item, int index, bool bRefresh)
    {
        // Guards against a scroll count larger than the member list.
        if (index >= orgMemberList.Count)
        {
            return;
        }
        // Pooled rows are reused, so each one is reinitialized before being filled with the member
        // at this index.
        item.GetComponent<GuildItemMember>().Init();
        item.GetComponent<GuildItemMember>().UpdateMemberItem(orgMemberList[index]);               // 设置显示
    }
    /// <summary>
    /// 显示公会成员列表
    /// </summary>
    private void ShowGuildMember()
    {
        // Cleared before the query because OnGuildMemberList appends to the list instead of
        // replacing it.
        orgMemberList.Clear();
        QueryGuildMember();
    }

    /// <summary>
    /// 关闭公会成员列表
    /// </summary>
    private void CloseGuildMemeber()
    {
        if (memberScrollRect != null)
        {
            LoopScrollManager.Clear(memberScrollRect);
            memberScrollRect = null;
        }
    }
    /// <summary>
    /// 刷新公会成员数据
    /// </summary>
    /// <param name="name"></param>
    /// <param name="mode"></param>
    /// <param name="oData"></param>
    public void UpdateMemberUnit(string name, MemberUnitMode mode, object oData)
    {
        if (orgMemberList == null)
        {
            return;
        }
        int count = orgMemberList.Count;
        for (int i = 0; i < count; ++i)
        {
            // Updates the first member whose name matches exactly. oData must be a string for NAME
            // and a boxed int for every other mode, or the cast throws InvalidCastException.
            if (orgMemberList[i].name == name)
            {
                if (mode == MemberUnitMode.POSITION)
                {
                    orgMemberList[i].guildPosition = (int)oData;
                }
                else if (mode == MemberUnitMode.NAME)
                {
                    orgMemberList[i].name = (string)oData;
                }
                else if (mode == MemberUnitMode.LV)
                {
                    orgMemberList[i].level = (int)oData;
                }
                else if (mode == MemberUnitMode.JOB)
                {
                    orgMemberList[i].jobPosition = (int)oData;
                }
                else if (mode == MemberUnitMode.SEX)
                {
                    orgMemberList[i].sex = (int)oData;
                }
                else if (mode == MemberUnitMode.CONTRIB)
                {
                    orgMemberList[i].contribution = (int)oData;
                }
                else if (mode == MemberUnitMode.MAXCONTRIB)
                {
                    orgMemberList[i].maxContribution = (int)oData;
                }
                else if (mode == MemberUnitMode.FIGHT)
                {
                    orgMemberList[i].fight = (int)oData;
                }
                else if (mode == MemberUnitMode.OFFLINE)
                {
                    orgMemberList[i].offlinehours = (int)oData;
                }
                else if (mode == MemberUnitMode.ONLINE)
                {
                    orgMemberList[i].online = (int)oData;
                }

                // Stops after the first match, so duplicate names only update the first row.
                break;
            }
        }
    }

    /// <summary>
    /// 移除被开除的成员
    /// </summary>
    /// <param name="name">名楚</param>
    private void RemoveMemberUnit(string name)
    {
        if (orgMemberList == null)
        {
            return;
        }
        // Removes only the first member whose name matches; the caller adjusts the member count
        // and the scroll list.
        int count = orgMemberList.Count;
        for (int i = 0; i < count; ++i)
        {
            if (orgMemberList[i].name == name)
            {
                orgMemberList.RemoveAt(i);
                break;
            }
        }
    }
    #endregion

    #region 公会捐献部分
    /// <summary>
    /// 刷新贡献值
    /// </summary>
    private void RefreshGuildMoneyValue()
    {
        BindText(textGuildContribute, ObjectManager.mRole.guildInfo.contribution.ToString());
    }

    /// <summary>
    /// 点击公会列表
    /// </summary>
    private void OnClickBtnGuildList()
    {
        // Any open guild list panel is hidden first, then this panel hides and a fresh guild list
        // panel is created.
        if (UIManager.HasPanel<GuildListPanel>())
        {
            UIManager.HidePanel(UIManager.GetPanelScript<GuildListPanel>());
        }
        HideSelf();
        UIManager.CreatePanel<GuildListPanel>(true, true);
    }

    /// <summary>
    /// 点击公会日志
    /// </summary>
    private void OnClickBtnGuildLog()
    {
        ShowGuildLog();
    }

    /// <summary>
    /// 点击公会捐献
    /// </summary>
    private void OnClickBtnGuildDonate()
    {
        ShowGuildDonate();
    }

    /// <summary>
    /// 点击公会宣言
    /// </summary>
    private void OnClickGuildDeclarationBtn()
    {
        ShowGuildDeclaration();
    }

    /// <summary>
    /// 点击公会商店
    /// </summary>
    private void OnClickShopBtn()
    {
        ShowGuildShop();
    }

    private void OnClickLeaveGuildBtn()
    {
        // The confirmation dialog calls OkToLeaveGuild only when OK is pressed; the quit reply is
        // handled in OnQuitGuild.
        SystemPrompt.ShowMsgBox(
            TextManager.GetUIString("GuildInfoPanel_QuitTip"),
            TextManager.GetUIString("GuildInfoPanel_Tips_Leave"), PromptType.Style.CANCEL_OK, OkToLeaveGuild);
    }

    /// <summary>
    /// The default parameter lets this method serve directly as the dialog callback.
    /// </summary>
    private void OkToLeaveGuild(PromptType data = null)
    {

        MessageHandler.OnLogicLeaveGuild();
    }

    #endregion
    #region 进入"帮派信息标签部分"


    /// <summary>
    /// 以某种特定方式排序或反转
    /// </summary>
    private void OnClickSort(int index)
    {
        // Choosing a new column starts in the ordinal direction; clicking the same column again
        // flips it. Example: level clicked twice sorts high-to-low first, then low-to-high.
        if (curIndex != index)
        {
            bSortOrdinal = true;
            curIndex = index;
        }
        else
        {
            bSortOrdinal = !bSortOrdinal;
        }
        // Each column has an ordinal and a reverse comparer, except index 3, which uses
        // SortOffline's grouping instead of a plain comparer.
        switch (index)
        {
            case 0:
                if (bSortOrdinal)
                {
                    orgMemberList.Sort(SortLevelOridinal);
                }
                else
                {
                    orgMemberList.Sort(SortLevelReverse);
                }
                break;
            case 1:
                if (bSortOrdinal)
                {
                    orgMemberList.Sort(SortPositionOrdinal);
                }
                else
                {
                    orgMemberList.Sort(SortPositionReverse);
                }
                break;
            case 2:
                if (bSortOrdinal)
                {
                    orgMemberList.Sort(SortContributeOridinal);
                }
                else
                {
                    orgMemberList.Sort(SortContributeReverse);
                }
                break;
            case 3:
                SortOffline(bSortOrdinal);
                break;
        }

        // RefreshData redraws visible rows in the new order; the reference is null after
        // CloseGuildMemeber, so sorting then only reorders data.
        if (memberScrollRect != null)
        {
            memberScrollRect.RefreshData();
        }
    }


    /// <summary>
    /// 点击公会公告发送按钮
    /// </summary>
    private void OnClickGuildNoticeSendBtn()
    {
        // Rejects an empty notice and one identical to the stored announcement before anything is
        // sent.
        if (string.IsNullOrEmpty(mInputNotice.text))
        {
            SystemText.ShowNoneSystemText(
                TextManager.GetUIString("GuildInfoPanel_Err_WordLess"));
            return;
        }
        if (mInputNotice.text == ObjectManager.mRole.guildInfo.Announcement)
        {
            SystemText.ShowNoneSystemText(
                TextManager.GetUIString("GuildInfoPanel_Err_WordSame"));
            return;
        }

        string value = mInputNotice.text;
        // FilterWords rewrites the copy by reference; the input field keeps the unfiltered text
        // until the reply refreshes it.
        FilterManager.FilterWords(ref value);
        MessageHandler.OnLogicModifyGuildNotice(WideStr.Make(value));
    }

    /// <summary>
    /// 公会公告修改
    /// </summary>
    /// <param name="args"></param>
    private void OnGuildNoticeModify(params object[] args)
    {
        if (ObjectManager.mRole == null)
        {
            return;
        }
        if (args == null || args.Length != 2)
        {
            return;
        }
        VarList varList = args[0] as VarList;
        if (varList == null)
        {
            return;
        }
        int offset = (int)args[1];
        int result = varList.GetInt32(offset++);
        // On success the new announcement is stored; either way RefreshGuildInfo rewrites the
        // input from the stored value, so a rejected edit reverts on screen.
        if (result == 1)
        {
            string announcement = varList.GetWideStr(offset++);
            ObjectManager.mRole.guildInfo.Announcement = announcement;
        }
        RefreshGuildInfo();
    }


    /// <summary>
    /// 公会信息收到
    /// </summary>
    /// <param name="args"></param>
    private void OnGuildInfo(params object[] args)
    {
        if (ObjectManager.mRole == null)
        {
            return;
        }

        // Runs after each guild info reply: tab visibility first, then info, donation, activity,
        // shop selection, shop rows, assistance count and the function button.
        OnGuildTABChange();
        RefreshGuildInfo();
        RefreshDonateGuildInfo();
        RefreshAllActivityItems();
        RefreshShopSelectItems();
        RefreshShopItems();
        // Passes null because the handler reads the count from the role's own property instead of
        // its argument.
        OnAssistTimesChange(null);
        RefreshFuncBtn();
    }


    #endregion

    #region 工会成员部分

    /// <summary>
    /// 查询公会成员
    /// </summary>
    private void QueryGuildMember()
    {
        MessageHandler.OnLogicQueryGuildMember();
    }

    /// <summary>
    /// 收到公会成员列表
    /// </summary>
    /// <param name="args"></param>
    private void OnGuildMemberList(params object[] args)
    {
        if (args == null || args.Length != 2)
        {
            return;
        }
        if (orgMemberList == null)
        {
            return;
        }
        VarList varList = args[0] as VarList;
        if (varList == null)
        {
            return;
        }
        int offset = (int)args[1];
        // The header holds three ints; only the member count drives the loop, but all three must
        // be read to keep the offset aligned.
        int requestNum = varList.GetInt32(offset++);
        int current = varList.GetInt32(offset++);
        int memberCount = varList.GetInt32(offset++);
        if (memberCount > 0)
        {
            for (int i = 0; i < memberCount; ++i)
            {
                GuildMemberUnit unit = new GuildMemberUnit();
                // Each member takes ten fields in this order plus one more slot skipped with
                // offset++, so every member consumes eleven positions.
                unit.guildPosition = varList.GetInt32(offset++);
                unit.name = varList.GetWideStr(offset++);
                unit.sex = varList.GetInt32(offset++);
                unit.level = varList.GetInt32(offset++);
                unit.jobPosition = varList.GetInt32(offset++);
                unit.contribution = varList.GetInt32(offset++);
                unit.maxContribution = varList.GetInt32(offset++);
                unit.fight = varList.GetInt32(offset++);
                unit.online = varList.GetInt32(offset++);
                unit.offlinehours = varList.GetInt32(offset++);
                offset++;
                orgMemberList.Add(unit);
            }
        }
        // With no members the method returns before updating the member count or the scroll list.
        if (orgMemberList.Count <= 0)
        {
            return;
        }

        // The default order groups online members first, then offline members by shortest offline
        // time.
        SortOffline(true);

        if (ObjectManager.mRole.guildInfo != null)
        {
            // The stored member count follows the list length, which RefreshGuildInfo shows as
            // num/maxNum.
            ObjectManager.mRole.guildInfo.num = orgMemberList.Count;
        }

        SetMemberLoopScrollRect(orgMemberList.Count);
    }

    /// <summary>
    /// 收到公会成员升降职位
    /// </summary>
    /// <param name="args">下标为0时是执行操作者的名字，1是改变成员的新职位</param>
    private void OnUpOrDownMemberGuildPosition(params object[] args)
    {
        if (args == null || args.Length != 2)
        {
            return;
        }
        VarList varList = args[0] as VarList;
        if (varList == null)
        {
            return;
        }
        int offset = (int)args[1];
        // Result 1 carries the member name and the new position; the row is updated in place and
        // redrawn.
        int result = varList.GetInt32(offset++);
        if (result == 1)
        {
            string name = varList.GetWideStr(offset++);
            int position = varList.GetInt32(offset++);
            UpdateMemberUnit(name, MemberUnitMode.POSITION, position);
            LoopScrollManager.RefreshData(memberScrollRect);
        }
        else
        {
            // On failure the whole member list is cleared and requested again.
            ShowGuildMember();
        }
    }

    /// <summary>
    /// 公会会长移交
    /// </summary>
    /// <param name="args"></param>
    private void OnCaptainTransfer(params object[] args)
    {
        if (args == null || args.Length != 2)
        {
            return;
        }
        VarList varList = args[0] as VarList;
        if (varList == null)
        {
            return;
        }
        int offset = (int)args[1];
        int result = varList.GetInt32(offset++);
        if (result == 1)
        {
            string name = varList.GetWideStr(offset++);
            int position = varList.GetInt32(offset++);
            // The member named in the message receives position 0, and the own row receives the
            // position value from the message.
            UpdateMemberUnit(name, MemberUnitMode.POSITION, 0);
            string playerName = string.Empty;
            // This local variable hides the playerName field; the field itself is not changed
            // here.
            ObjectManager.mRole.mDataObject.QueryPropWideStr("Name", ref playerName);
            UpdateMemberUnit(playerName, MemberUnitMode.POSITION, position);
            SetMemberLoopScrollRect(orgMemberList.Count);
        }
    }

    /// <summary>
    /// 收到退出工会的信息
    /// </summary>
    private void OnQuitGuild(params object[] args)
    {
        if (args == null || args.Length != 2)
        {
            return;
        }
        VarList varList = args[0] as VarList;
        if (varList == null)
        {
            return;
        }
        int offset = (int)args[1];
        int result = varList.GetInt32(offset++);
        // Result 1 closes this panel; other results change nothing.
        if (result == 1)
        {
            HideSelf();
        }
    }

    /// <summary>
    /// 接收开除公会成员的信息
    /// </summary>
    /// <param name="args"></param>
    private void OnFireGuildMember(params object[] args)
    {
        if (args == null || args.Length != 2)
        {
            return;
        }
        VarList varList = args[0] as VarList;
        if (varList == null)
        {
            return;
        }
        int offset = (int)args[1];
        int result = varList.GetInt32(offset++);
        if (result == 1)
        {
            string name = varList.GetWideStr(offset++);
            RemoveMemberUnit(name);
            if (ObjectManager.mRole.guildInfo != null)
            {
                // The count is decremented locally instead of re-counting the list, and the scroll
                // list restarts with that count.
                ObjectManager.mRole.guildInfo.num--;
            }
            ReStartMemberLoopScrollRect(ObjectManager.mRole.guildInfo.num);
            RefreshGuildInfo();
        }
        else
        {
            // On failure the member list is cleared and requested again.
            ShowGuildMember();
        }
    }

    /// <summary>
    /// 按等级从高到低
    /// </summary>
    /// <param name="member1"></param>
    /// <param name="member2"></param>
    /// <returns></returns>
    private int SortLevelOridinal(GuildMemberUnit member1, GuildMemberUnit member2)
    {
        // Arguments are swapped to sort descending. Example: levels 30 and 20 give
        // 20.CompareTo(30) = -1, so the level 30 member comes first.
        return member2.level.CompareTo(member1.level);
    }

    /// <summary>
    /// 按等级从低到高
    /// </summary>
    /// <param name="member1"></param>
    /// <param name="member2"></param>
    /// <returns></returns>
    private int SortLevelReverse(GuildMemberUnit member1, GuildMemberUnit member2)
    {
        return member1.level.CompareTo(member2.level);
    }

    /// <summary>
    /// 按贡献从高到低
    /// </summary>
    /// <param name="member1"></param>
    /// <param name="member2"></param>
    /// <returns></returns>
    private int SortContributeOridinal(GuildMemberUnit member1, GuildMemberUnit member2)
    {
        // Both contribution sorts compare maxContribution, not the current contribution value.
        return member2.maxContribution.CompareTo(member1.maxContribution);
    }

    /// <summary>
    /// 按贡献从低到高
    /// </summary>
    /// <param name="member1"></param>
    /// <param name="member2"></param>
    /// <returns></returns>
    private int SortContributeReverse(GuildMemberUnit member1, GuildMemberUnit member2)
    {
        return member1.maxContribution.CompareTo(member2.maxContribution);
    }

    /// <summary>
    /// 按职位从高到低
    /// </summary>
    /// <param name="member1"></param>
    /// <param name="member2"></param>
    /// <returns></returns>
    private int SortPositionOrdinal(GuildMemberUnit member1, GuildMemberUnit member2)
    {
        // Ascending by guildPosition, so smaller position values come first in the ordinal
        // direction.
        return member1.guildPosition.CompareTo(member2.guildPosition);
    }

    /// <summary>
    /// 按职位从低到高
    /// </summary>
    /// <param name="member1"></param>
    /// <param name="member2"></param>
    /// <returns></returns>
    private int SortPositionReverse(GuildMemberUnit member1, GuildMemberUnit member2)
    {
        return member2.guildPosition.CompareTo(member1.guildPosition);
    }

    /// <summary>
    /// 按离线时间从短到长
    /// </summary>
    /// <param name="member1"></param>
    /// <param name="member2"></param>
    /// <returns></returns>
    private int SortOfflineOrdinal(GuildMemberUnit member1, GuildMemberUnit member2)
    {
        // Ascending offline hours, so the most recently online member comes first.
        return member1.offlinehours.CompareTo(member2.offlinehours);
    }

    /// <summary>
    /// 按离线时间从长到短
    /// </summary>
    /// <param name="member1"></param>
    /// <param name="member2"></param>
    /// <returns></returns>
    private int SortOfflineReverse(GuildMemberUnit member1, GuildMemberUnit member2)
    {
        return member2.offlinehours.CompareTo(member1.offlinehours);
    }

    /// <summary>
    /// 按离线/在线进行排序
    /// </summary>
    /// <param name="bOrdinal"></param>
    private void SortOffline(bool bOrdinal = true)
    {
        if (orgMemberList == null)
        {
            return;
        }
        // Splits members by online == 1; any other value counts as offline.
        List<GuildMemberUnit> onLine = new List<GuildMemberUnit>();
        List<GuildMemberUnit> offLine = new List<GuildMemberUnit>();
        for (int i = 0; i < orgMemberList.Count; ++i)
        {
            if (orgMemberList[i].online == 1)
            {
                onLine.Add(orgMemberList[i]);
            }
            else
            {
                offLine.Add(orgMemberList[i]);
            }
        }
        // Online members are always ordered by position, whichever direction is chosen.
        onLine.Sort(SortPositionOrdinal);
        orgMemberList.Clear();
        // Example: A online position 2, B online position 0, C offline 5 hours, D offline 1 hour.
        // Ordinal gives B, A, D, C; reverse gives C, D, B, A.
        if (bOrdinal)
        {
            offLine.Sort(SortOfflineOrdinal);
            orgMemberList.AddRange(onLine);
            orgMemberList.AddRange(offLine);
        }
        else
        {
            offLine.Sort(SortOfflineReverse);
            orgMemberList.AddRange(offLine);
            orgMemberList.AddRange(onLine);
        }
    }
    #endregion

    #region 进入"帮派商店标签部分"


    /// <summary>
    /// 刷新商店数据条目数据
    /// </summary>
    /// <param name="index">索引号</param>
    /// <param name="id">物品的ID</param>
    /// <param name="num">物品的数量</param>
    private void UpdateShopUnit(int index, string id, int num)
    {
        if (shopList == null)
        {
            return;
        }
        int count = shopList.Count;
        for (int i = 0; i < count; ++i)
        {
            // Finds the slot by its index; the count is updated only when the item ID also
            // matches, and a slot with a different ID is left alone.
            if (shopList[i].index == index)
            {
                if (shopList[i].itemID == id)
                {
                    shopList[i].num = num;
                }
                break;
            }
        }
    }

    /// <summary>
    /// 公会商店初始化
    /// </summary>
    private void InitGuildShop()
    {
        if (shopList == null)
        {
            shopList = new List<GuildShopUnit>();
        }
        // Found under mShopPanel, which OnInit locates before InitPanels runs.
        mShopLoopScroll = gameObject.FindChild<LoopScrollRect>("Root/ScrollView", mShopPanel);

        InitShopLoopScrollRect();

        mShopPanel.FindChild<Button>("btnClose").BindButton(HideGuildShop, UIBase.ButtonAniType.shake);
        mShopPanel.FindChild<Button>("Root/SelectItemBtn").BindButton(ShowGuildShopSelect, UIBase.ButtonAniType.none, 2);
    }

    /// <summary>
    /// 公会商店显示
    /// </summary>
    private void ShowGuildShop()
    {
        // The panel is shown first; the list is requested only on the first open.
        mShopPanel.SetActive(true);
        QueryGuildShop();
        RefreshGuildShopInfos();
    }

    private void RefreshGuildShopInfos()
    {
    }

    /// <summary>
    /// 关闭公会商店
    /// </summary>
    private void HideGuildShop()
    {
        mShopPanel.SetActive(false);
    }
    /// <summary>
    /// Clears the shop scroll list and drops the unit list; InitGuildShop must run again to use the
    /// shop.
    /// </summary>
    private void CloseGuildShop()
    {
        LoopScrollManager.Clear(mShopLoopScroll);
        shopList = null;
    }

    /// <summary>
    /// 公会商店滑动列表初始化
    /// </summary>
    private void InitShopLoopScrollRect()
    {
        // Rows come from the shop item pool, which RefreshShopSelectItems also uses for selection
        // rows.
        LoopScrollManager.Start(mShopLoopScroll, 0, ReFreshShopItem, (item, index) =>
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_GuildShopItem, item.gameObject);
        }, () =>
        {
            return PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_GuildShopItem);
        });
    }

    /// <summary>
    /// 设置公会商店滚动列表[更新商店滚动条的数据]
    /// </summary>
    /// <param name="count"></param>
    private void SetShopScrollRect(int count)
    {
        // Unlike the member and rank setters this does not redraw; callers refresh the rows
        // afterwards.
        if (count == 0)
        {
            mShopLoopScroll.ClearCells();
        }
        else
        {
            mShopLoopScroll.totalCount = count;
        }
    }

    /// <summary>
    /// 刷新商店滚动条数据
    /// </summary>
    /// <param name="item">GameObject</param>
    /// <param name="index">下标</param>
    /// <param name="bRefresh">是否刷新</param>
    private void ReFreshShopItem(GameObject item, int index, bool bRefresh)
    {
        if (index >= shopList.Count)
        {
            return;
        }

        item.GetComponent<GuildShopItem>().Init();

        item.GetComponent<GuildShopItem>().guildInfoPanel = this;
        // Open takes an object array holding the unit and two flags; RefreshShopSelectItems passes
        // different flag values when it reuses the same row type.
        item.GetComponent<GuildShopItem>().Open(new object[] { shopList[index], true ,true});

    }
    /// <summary>
    /// 刷新商品列表
    /// </summary>
    private void RefreshShopItems()
    {
        LoopScrollManager.RefreshData(mShopLoopScroll);
    }
    /// <summary>
    /// 请求公会商店
    /// </summary>
    private void QueryGuildShop()
    {
        // Only the first open sends a query; after the first list arrives later opens reuse
        // shopList and rely on purchase replies to keep counts current.
        if (bFristOpenShop)
        {
            MessageHandler.OnLogicQueryGuildShop();
        }
    }

    /// <summary>
    /// 公会商店列表
    /// </summary>
    /// <param name="args"></param>
    private void OnGuildShopList(params object[] args)
    {
        if (args == null || args.Length != 2)
        {
            return;
        }
        VarList varList = args[0] as VarList;
        if (varList == null)
        {
            return;
        }
        // The list is emptied before reading, so a count of 0 leaves it empty without touching the
        // scroll list.
        shopList.Clear();
        int offset = (int)args[1];
        int shopCount = varList.GetInt32(offset++);
        if (shopCount > 0)
        {
            for (int i = 0; i < shopCount; ++i)
            {
                GuildShopUnit unit = new GuildShopUnit();
                // Each unit has six fields; the ones not stored on the unit are still read so the
                // offset stays aligned for the next unit.
                unit.index = varList.GetInt32(offset++);
                unit.itemID = varList.GetString(offset++);
                int getmode = varList.GetInt32(offset++);
                int type = varList.GetInt32(offset++);
                unit.num = varList.GetInt32(offset++);
                int value = varList.GetInt32(offset++);
                shopList.Add(unit);
            }
            if (shopList.Count <= 0)
            {
                return;
            }

            SetShopScrollRect(shopList.Count);
            // The first received list auto-selects the first item, which also fills the buy part,
            // then the flag turns off.
            if (bFristOpenShop)
            {
                SetCurSelectShopItem(shopList[0]);
                bFristOpenShop = false;
            }
        }
    }

    /// <summary>
    /// 购买公会物品
    /// </summary>
    /// <param name="args"></param>
    private void OnBuyGuildShopItem(params object[] args)
    {
        if (args == null || args.Length != 2)
        {
            return;
        }
        VarList varList = args[0] as VarList;
        if (varList == null)
        {
            return;
        }
        int offset = (int)args[1];
        int result = varList.GetInt32(offset++);
        // Result 1 is followed by five values; the item count updates the shop slot and the last
        // value becomes the own contribution.
        if (result == 1)
        {
            int index = varList.GetInt32(offset++);
            string itemID = varList.GetString(offset++);
            int covetNum = varList.GetInt32(offset++);
            int itemNum = varList.GetInt32(offset++);
            int covet = varList.GetInt32(offset++);
            // The new contribution flows to the own member row (found through playerName), the
            // contribution label and the buy part totals.
            ObjectManager.mRole.guildInfo.contribution = covet;
            UpdateMemberUnit(playerName, MemberUnitMode.CONTRIB, ObjectManager.mRole.guildInfo.contribution);
            UpdateShopUnit(index, itemID, itemNum);
            RefreshGuildShopInfos();
            RefreshGuildMoneyValue();
            UpdateBuyView();
            LoopScrollManager.RefreshData(mShopLoopScroll);
        }
        else
        {
            // On failure the shop list is requested again.
            MessageHandler.OnLogicQueryGuildShop();
        }
    }

    /// <summary>
    /// 设置当前选择的商品
    /// </summary>
    /// <param name="item"></param>
    public void SetCurSelectShopItem(GuildShopUnit item)
    {
        // Compares references; choosing the already selected unit does nothing, while a new one
        // redraws rows and resets the buy count to 1.
        if (curSelectShopItem == null || (curSelectShopItem != item))
        {
            curSelectShopItem = item;
            LoopScrollManager.RefreshData(mShopLoopScroll);
            ShowBuyItemPanel(curSelectShopItem);
        }
    }

    #endregion

    #region 公会技能
    /// <summary>
    /// 公会技能初始化
    /// </summary>
    private void InitGuildSkill()
    {
        if (listGuildSkillItems == null)
        {
            listGuildSkillItems = new List<GuildItemSkill>();
        }

        // These nodes are found by full path under the panel root rather than under mSkillPanel.
        skillItem = gameObject.FindChild("GuildItemSkill");
        guildSkillPart = gameObject.FindChild("AllPanel/Left/SkillPanel");
        skillItemParent = gameObject.FindChild<Transform>("AllPanel/Left/SkillPanel/Left/Scroll View/Viewport/Content");

        textSkillName = gameObject.FindChild<Text>("AllPanel/Left/SkillPanel/Right/Top/Text");
        textLevel = gameObject.FindChild<Text>("AllPanel/Left/SkillPanel/Right/Top/Level/StrLevel");
        textDesc = gameObject.FindChild<Text>("AllPanel/Left/SkillPanel/Right/Top/Desc");
        textCurLevelDesc = gameObject.FindChild<Text>("AllPanel/Left/SkillPanel/Right/Middle/CurUpgradeDesc");
        textLevelDesc1 = gameObject.FindChild<Text>("AllPanel/Left/SkillPanel/Right/Middle/UpgradeDesc1");
        textLevelDesc2 = gameObject.FindChild<Text>("AllPanel/Left/SkillPanel/Right/Middle/UpgradeDesc2");
        textConsume = gameObject.FindChild<Text>("AllPanel/Left/SkillPanel/Right/Bottom/UpgradeConsume");
        imageConsumeIcon = textConsume.gameObject.FindChild<UGUISprite>("Icon");
        btnUpgrade = gameObject.FindChild<Button>("AllPanel/Left/SkillPanel/Right/Bottom/BtnUpgrade");
        btnUnLock = gameObject.FindChild<Button>("AllPanel/Left/SkillPanel/Right/Bottom/BtnUnLock");

        textBtnName = gameObject.FindChild<Text>("AllPanel/Left/SkillPanel/Right/Bottom/Text");

        BindButton(btnUpgrade, OnClickSkillUpgradeBtn);
        BindButton(btnUnLock, OnClickSkillUnLockBtn);

        // Subscribes to skill record and guild capital changes; CloseGuildSkill removes the same
        // two handlers.
        if (ObjectManager.mRole != null)
        {
            ObjectManager.mRole.passiveSkillRecordData.RegistGuildSkillUpgradeCallBack(OnGuildSkillRecordChange);
            ObjectManager.mRole.guildCapitalCallBack.AppendCalls(OnGuildCapitalChange);
        }
    }

    /// <summary>
    /// 显示工会技能;
    /// </summary>
    public void ShowGuildSkill()
    {
        // Shows the skill part and asks the server for the guild skill list.
        guildSkillPart.SetActive(true);
        MessageHandler.OnLogicRequestGuildSkills();
    }
    /// <summary>
    /// 工会技能退出关闭
    /// </summary>
    private void CloseGuildSkill()
    {
        if (listGuildSkillItems != null)
        {
            listGuildSkillItems.Clear();
        }
        if (ObjectManager.mRole != null)
        {
            ObjectManager.mRole.passiveSkillRecordData.UnRegistGuildSkillUpgradeCallBack(OnGuildSkillRecordChange);
            ObjectManager.mRole.guildCapitalCallBack.RemoveCalls(OnGuildCapitalChange);
        }
    }
    /// <summary>
    /// 刷新技能等项
    /// </summary>
    public void RefreshSkillItems(List<int> listSkills)
    {
        // The list is stored first because CheckSkillUnLock and RefreshRightSkillInfo read it.
        this.listSkills = listSkills;
        // The first call builds all items from templates; later calls only refresh the existing
        // ones.
        if (listGuildSkillItems.Count == 0)
        {
            GenerateSkillItems();
        }
        else
        {
            for (int i = 0; i < listGuildSkillItems.Count; ++i)
            {
                listGuildSkillItems[i].RefreshItem();
            }
        }
        // Keeps the current selection; with none, the first item becomes selected.
        if (curSelectItem != null)
        {
            SetCurSelectSkillItem(curSelectItem);
        }
       else if (listGuildSkillItems.Count > 0)
        {
            SetCurSelectSkillItem(listGuildSkillItems[0]);
        }
    }

    private void GenerateSkillItems()
    {
        GameObject obj = null;
        // One item per GuildSkillInfoTpl row, in template order.
        GuildSkillInfoTpl[] data = TemplateManager.GetTemplateData<GuildSkillInfoData>().data;
        for (int i = 0; i < data.Length; ++i)
        {
            obj = GameObject.Instantiate(skillItem) as GameObject;
            obj.transform.AttachTo(skillItemParent);
            obj.SetActive(true);

            GuildItemSkill item = obj.AddComponent<GuildItemSkill>();
            // The panel reference is set before Init and Open so the item can report clicks back
            // through SetCurSelectSkillItem.
            item.guildInfoPanel = this;
            item.Init();
            item.Open(data[i]);
            listGuildSkillItems.Add(item);
        }
    }

    private void RefreshRightSkillInfo()
    {
        if (curSelectItem != null && curSelectItem.skillData != null)
        {
            PassiveSkillRecordData skillData = ObjectManager.mRole.passiveSkillRecordData;
            GuildSkillInfoTpl skillInfoTpl = curSelectItem.skillData;
            int _curLevel = 0;

            // The level comes from guildSkillDic only for unlocked skills present in it; otherwise
            // it stays 0. Example: unlocked with entry 3 gives level 3 and looks up level 4 as the
            // next level.
            if (CheckSkillUnLock(skillInfoTpl.SkillID))
            {
                if (skillData.guildSkillDic.ContainsKey(skillInfoTpl.SkillID.ToString()))
                {
                    _curLevel = skillData.guildSkillDic[skillInfoTpl.SkillID.ToString()];
                }
            }
            GuildSkillLevelTpl curGuildSkill = TemplateManager.GetTemplateData<GuildSkillLevelData>().GetGuildSkillLevelTpl(skillInfoTpl.SkillID, _curLevel);
            GuildSkillLevelTpl nextLevelGuildSkill = TemplateManager.GetTemplateData<GuildSkillLevelData>().GetGuildSkillLevelTpl(skillInfoTpl.SkillID, _curLevel + 1);
            // A missing template for the current level hides the whole panel.
            if (curGuildSkill == null)
            {
                HideSelf();
                return;
            }
            BindText(textSkillName, TextManager.GetNameString(skillInfoTpl.SkillID + "_Name"));
            BindText(textLevel, _curLevel.ToString());
            BindText(textDesc, TextManager.GetUIString(skillInfoTpl.Desc));
            BindText(textCurLevelDesc, TextManager.GetUIString(skillInfoTpl.SkillDesc));

            string curLevelDesc = string.Empty;
            string nextLevelDesc = string.Empty;
            // Description packs are keyed by skill ID, an underscore and the level, so skill 1001
            // at level 3 uses "1001_3"; the next pack stays null when its key is absent.
            PropPack propPack = new PropPack(TemplateManager.GetTemplateData<SkillDescPackData>().GetTemplate(UtilTools.StringBuilder(skillInfoTpl.SkillID, "_", _curLevel)));
            PropPack nextPropPack = null;
            if (TemplateManager.GetTemplateData<SkillDescPackData>().HasTemplate(UtilTools.StringBuilder(skillInfoTpl.SkillID, "_", _curLevel + 1)))
            {
                nextPropPack = new PropPack(TemplateManager.GetTemplateData<SkillDescPackData>().GetTemplate(UtilTools.StringBuilder(skillInfoTpl.SkillID, "_", _curLevel + 1)));
            }
            curLevelDesc = ObjectManager.mRole.ShowSkillDes(TextManager.GetUIString(curGuildSkill.Desc), propPack);           // 显示当前技能描述
            if (CheckSkillUnLock(skillInfoTpl.SkillID))
            {
                //已解锁
                btnUnLock.gameObject.SetActive(false);
                // No template for the next level means the skill is at maximum: only the max text
                // is shown.
                if (nextLevelGuildSkill == null)
                {
                    //已经满级
                    btnUpgrade.gameObject.SetActive(false);
                    textBtnName.gameObject.SetActive(true);
                    textConsume.gameObject.SetActive(false);
                    BindText(textBtnName, TextManager.GetUIString("GuildInfoPanelSkillMax"));
                    nextLevelDesc = TextManager.GetUIString("GuildInfoPanelSkillMax");
                }
                else
                {
                    //可以升级
                    btnUpgrade.gameObject.SetActive(true);
                    textBtnName.gameObject.SetActive(true);

                    textConsume.gameObject.SetActive(true);
                    imageConsumeIcon.spriteName = "money_12";
                    BindText(textBtnName, (TextManager.GetUIString("PetPanle_PetLevelUp")));
                    // The upgrade cost is shown against the own contribution and the next level's
                    // Consume value.
                    BindText(textConsume, string.Format((TextManager.GetUIString("GuildInfoPanel_UpgradeSkillConsume")), UtilTools.BuildConsumeString(ObjectManager.mRole.guildInfo.contribution, nextLevelGuildSkill.Consume)));
                    nextLevelDesc = ObjectManager.mRole.ShowSkillDes(TextManager.GetUIString(nextLevelGuildSkill.Desc), nextPropPack);       // 显示下一级技能描述
                }
            }
            else
            {
                //还没解锁
                btnUpgrade.gameObject.SetActive(false);
                nextLevelDesc = ObjectManager.mRole.ShowSkillDes(TextManager.GetUIString(nextLevelGuildSkill.Desc), nextPropPack);           //显示下一级技能描述

                // A locked skill can be unlocked once the guild level reaches UnLockGuildLevel;
                // only positions 1 or lower get the unlock button, which costs guild capital
                // (Spend).
                if (ObjectManager.mRole.guildInfo.level >= skillInfoTpl.UnLockGuildLevel)
                {
                    if (ObjectManager.mRole.miGuildPosition <= 1)
                    {
                        btnUnLock.gameObject.SetActive(true);
                        textBtnName.gameObject.SetActive(true);
                        textConsume.gameObject.SetActive(true);
                        imageConsumeIcon.spriteName = "money_17";
                        BindText(textBtnName, (TextManager.GetUIString("GuildInfoPanel_BtnUnLockSkill")));
                        BindText(textConsume, string.Format((TextManager.GetUIString("GuildInfoPanel_UpgradeSkillCapital")), UtilTools.BuildConsumeString(ObjectManager.mRole.guildInfo.guildCapital, skillInfoTpl.Spend)));
                    }
                    else
                    {
                        // Members above position 1 see a text saying the skill is locked for the
                        // master to unlock, with no button or cost.
                        btnUnLock.gameObject.SetActive(false);
                        textBtnName.gameObject.SetActive(true);
                        textConsume.gameObject.SetActive(false);
                        BindText(textBtnName, (TextManager.GetUIString("GuildInfoPanelSkillLockByMaster")));
                    }
                }
                else
                {

                    // Below the required guild level every button, label and cost line is hidden.
                    btnUpgrade.gameObject.SetActive(false);
                    textBtnName.gameObject.SetActive(false);
                    textConsume.gameObject.SetActive(false);
                    btnUnLock.gameObject.SetActive(false);
                }
            }

            BindText(textLevelDesc1, curLevelDesc);
            BindText(textLevelDesc2, nextLevelDesc);
        }

    }
    private void OnClickSkillUpgradeBtn()
    {
        if (curSelectItem != null && curSelectItem.skillData != null)
        {
            // Sends only the skill ID; the new level arrives through the skill record callback.
            MessageHandler.OnLogicUpgradeGuildSkills(curSelectItem.skillData.SkillID);
        }
    }

    private void OnClickSkillUnLockBtn()
    {
        if (curSelectItem != null && curSelectItem.skillData != null)
        {
            MessageHandler.OnLogicUnLockGuildSkills(curSelectItem.skillData.SkillID);
        }
    }
    public void SetCurSelectSkillItem(GuildItemSkill item)
    {
        if (item == null)
        {
            return;
        }
        // The old item is deselected before the new one is selected and the right side redrawn;
        // passing the current item does nothing.
        if (curSelectItem != item)
        {
            if (curSelectItem != null)
            {
                curSelectItem.SetSelect(false);
            }
            curSelectItem = item;
            curSelectItem.SetSelect(true);
            RefreshRightSkillInfo();
        }
    }

    public bool CheckSkillUnLock(int skillID)
    {
        if (listSkills != null)
        {
            // Returns false while no unlocked list has arrived.
            return listSkills.Contains(skillID);
        }
        return false;
    }
    private void OnGuildSkillRecordChange(params object[] args)
    {
        // args[0] is the changed skill key; the right side is redrawn only when it matches the
        // selected skill.
        string key = args[0].ToString();
        if (curSelectItem != null && key == curSelectItem.skillData.SkillID.ToString())
        {
            RefreshRightSkillInfo();
        }
    }

    private void OnGuildCapitalChange(params object[] args)
    {
        // Guild capital appears both in the info labels and in the unlock cost, so both are
        // redrawn.
        RefreshGuildInfo();
        RefreshRightSkillInfo();
    }
    private void InitGuildStation()
    {
        if (rewardItemList == null)
        {
            rewardItemList = new List<GameObject>();
        }

        // Found under mSkillPanel, while btnGetMisstion is searched across the whole panel.
        btnEnterStation = gameObject.FindChild<Button>("left/btnEnterStation", mSkillPanel);
        btnEnterStation.BindButton(OnClickEnterStationBtn);

        textTaskTitle = gameObject.FindChild<Text>("right/textTaskTitle", mSkillPanel);
        textTaskDes = gameObject.FindChild<Text>("right/textTaskContent", mSkillPanel);
        mAwards = gameObject.FindChild<Transform>("Awards", mSkillPanel);
        textRemainTime = gameObject.FindChild<Text>("right/textTimes", mSkillPanel);
        btnGetMisstion = gameObject.FindChild<Button>("btnGetMisstion");

        // Subscribes to task record and task count changes; CloseGuildStation removes both.
        ObjectManager.mRole.taskRecordData.RegistCallback(UpdateTaskData);
        //注册任务次数的回调
        ObjectManager.mRole.taskInfoCallBack.AppendCalls(OnTaskInfoCallBack);
    }
    /// <summary>
    /// 工会驻地退出关闭
    /// </summary>
    private void CloseGuildStation()
    {
        ObjectManager.mRole.taskRecordData.UnRegistCallback(UpdateTaskData);
        //移除任务次数的回调
        ObjectManager.mRole.taskInfoCallBack.RemoveCalls(OnTaskInfoCallBack);
        // Reward objects go back to the NormalItem pool before the list is cleared.
        foreach (GameObject item in rewardItemList)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, item);
        }
        rewardItemList.Clear();
    }
    /// <summary>
    /// 显示工会任务信息
    /// </summary>
    private void DisplayTaskInfo()
    {
        // The count label is written before the task check, so it updates even when no guild task
        // exists.
        textRemainTime.text = string.Format(TextManager.GetString("GuildInfoPanel_AcessTime"), iRemainTime);

        List<TaskRecordItem> list = ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_GUILD);
        if (list.Count > 0)
        {
            //获取当前的公会任务信息(公会任务只有一个)
            TaskRecordItem recordItem = list[0];
            // A missing template returns early, leaving the previous title, description and
            // rewards on screen.
            Task taskInfo = TemplateManager.GetTemplateData<TaskData>().GetTemplate(recordItem.taskNo);
            if (taskInfo == null)
            {
                return;
            }
            textTaskTitle.text = TaskManager.GetString(taskInfo.Title);
            textTaskDes.text = taskInfo.GetDesc();
            Award award = TemplateManager.GetTemplateData<AwardData>().GetTemplate(taskInfo.AwardID);

            // Old rewards are recycled before new ones are loaded, so the reward list never grows
            // across refreshes.
            foreach (GameObject item in rewardItemList)
            {
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, item);
            }
            rewardItemList.Clear();

            List<PackDataViewBaseItem> items = AwardManager.ConvertToList(award);

            foreach (var item in items)
            {
                PackDataViewBaseItem viewItem = item;
                NormalItem normalItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
                NormalItem.NormalItemParam normalPs = new NormalItem.NormalItemParam
                {
                    itemInfo = viewItem.itemInfo,
                    num = viewItem.StackNumber
                };
                normalItem.Open(normalPs);
                normalItem.transform.AttachTo(mAwards);
                rewardItemList.Add(normalItem.gameObject);
            }

            // Rebound on every display; the closure captures this task's template, starts the task
            // from the URL in its simple description, then closes the panel.
            btnGetMisstion.BindButton(() =>
            {
                string url = UtilTools.GetUrlValue(TaskManager.GetString(taskInfo.SimpleDesc));
                ObjectManager.mRole.StartTask(url, taskInfo.ID, TaskStages.TASK_STAGE_ACTIVE);
                HideSelf();
            }, UIBase.ButtonAniType.shake);
        }
    }
    /// <summary>
    ///  进入公会驻地
    /// </summary>
    public void OnClickEnterStationBtn()
    {
        // Entering is refused with a message when already in the station scene.
        if (GameSceneManager.bStationScene)
        {
            SystemText.ShowNoneSystemText(TextManager.GetString("GuildInfoPanel_HasInStation"));
            return;
        }
        HideSelf();
        // With a main panel the enter request is sent after the transfer slider; without one it is
        // sent at once.
        if (ObjectManager.mRole != null && ObjectManager.mRole.mPlayerMainPanel != null)
        {
            ObjectManager.mRole.mPlayerMainPanel.ShowTransferSlider(() =>
            {
                MessageHandler.OnLogicEnterGuildStation();
            });
        }
        else
        {
            MessageHandler.OnLogicEnterGuildStation();
        }
    }

    /// <summary>
    /// 更新任务信息
    /// </summary>
    /// <param name="mode"></param>
    /// <param name="key"></param>
    /// <param name="recordItem"></param>
    private void UpdateTaskData(RecordMode mode, int key, TaskRecordItem recordItem)
    {
        if (mode != RecordMode.UPDATE)
            return;
        // Only updates with valid values on a guild-type task redraw the task info.
        if (recordItem.Values.IsValid())
        {
            TaskType.Type curType = (TaskType.Type)TaskManager.GetTaskTypeById(recordItem.taskNo);
            if (curType != TaskType.Type.QUEST_TYPE_GUILD)
                return;
            DisplayTaskInfo();
        }
    }

    /// <summary>
    /// 任务次数变化
    /// </summary>
    /// <param name="args"></param>
    private void OnTaskInfoCallBack(params object[] args)
    {
        if (args == null)
        {
            return;
        }
        VarList varList = args[0] as VarList;
        if (varList == null)
        {
            return;
        }
        // Only module 5 carries data used here; for other module IDs the message is ignored.
        int offset = (int)args[1];
        int moduleID = varList.GetInt32(offset++);
        if (moduleID == 5)
        {
            iRemainTime = varList.GetInt32(offset++);           //今日完成的时间
            // Example: 2 completed and a limit of 5 leave iRemainTime at 3.
            iRemainTime = varList.GetInt32(offset++) - iRemainTime;//上限时间
            DisplayTaskInfo();
        }
    }
    #endregion

    #region 红点相关
    /// <summary>
    /// 初始化红点
    /// </summary>
    private void InitRedPoint()
    {
        // Red point objects are found before the tipper is asked for its state, because
        // UpdateRedPoints writes to them.
        normalDonateRP = gameObject.FindChild("AllPanel/Left/InfoPanel/DonateBtn/RedPoint");
        guildApplyRP = gameObject.FindChild("AllPanel/Right/TabGrid/Approval/RedPoint");
        tabActivityRP = gameObject.FindChild("AllPanel/Right/TabGrid/Activity/RedPoint");

        // SetPanelAction routes state updates to UpdateRedPoints, and GetRedPointsState asks for
        // the current states.
        guildRedPoint = Instance.Get<RedPointTiperManager>().GetRedPointTipper(RedPointTiperManager.RedPointTippperKind.GuildRedPointTipper) as RedPoint.GuildRedPointTipper;
        if (guildRedPoint != null)
        {
            guildRedPoint.SetPanelAction(UpdateRedPoints);
            guildRedPoint.GetRedPointsState();
        }
    }

    /// <summary>
    /// 清理红点数据
    /// </summary>
    private void ClearRedPoint()
    {
        if (guildRedPoint != null)
        {
            guildRedPoint.SetPanelAction(null);
        }
    }
    /// <summary>
    /// 更细红点状态
    /// </summary>
    /// <param name="boolStates">红点状态数组</param>
    private void UpdateRedPoints(bool[] boolStates)
    {
        // The state array is read by position: donate, activity tab, approval tab, so it needs at
        // least three entries.
        normalDonateRP.SetActive(boolStates[0]);
        tabActivityRP.SetActive(boolStates[1]);
        guildApplyRP.SetActive(boolStates[2]);
    }
    #endregion

    #region More部分
    #region 公会求助
    /// <summary>
    /// 公会求助初始化
    /// </summary>
    private void InitGuildAssist()
    {
        subAssistPanel = gameObject.FindChild("AllPanel/Extra/AssistPanel");
        // A fresh dictionary each init; CloseGuildAssist closes and clears its items.
        dicGuildAssistItems = new Dictionary<int, GuildAssistItem>();
        assistItemParent = gameObject.FindChild<Transform>("BG/Scroll View/Viewport/Content", subAssistPanel);
        textAssistTime = gameObject.FindChild<Text>("BG/AssistTimesText/Value", subAssistPanel);
        btnRelease = gameObject.FindChild<Button>("BG/ReleaseBtn", subAssistPanel);
        textNextAssistTime = gameObject.FindChild<Text>("BG/NextAssistTime", subAssistPanel);
        if (ObjectManager.mRole != null)
        {
            // Subscribes to mutual record changes and to two role properties; CloseGuildAssist
            // undoes all three.
            ObjectManager.mRole.guildMutualRecordData.RegistCallback(OnMutualRecordChange);

            BindPropManager.BindProp(ObjectManager.mRole, "GuildMutualTimes", OnAssistTimesChange, true);
            BindPropManager.BindProp(ObjectManager.mRole, "GuildLastIssueMutualTimes", OnAssistNextTimeChange, true);
        }

        subAssistPanel.FindChild<Button>("RankBtn").BindButton(OnClickRankBtn, UIBase.ButtonAniType.shake, 2);
        btnRelease.BindButton(OnClickReleaseBtn);
        // Clicking the panel background closes it, as does the close button.
        subAssistPanel.GetComponent<Button>().BindButton(HideGuildAssist);
        subAssistPanel.FindChild<Button>("CloseBtn").BindButton(HideGuildAssist);

    }
    /// <summary>
    /// 关闭公会求助
    /// </summary>
    private void CloseGuildAssist()
    {
        if (dicGuildAssistItems != null && dicGuildAssistItems.Count > 0)
        {
            foreach (var item in dicGuildAssistItems)
            {
                item.Value.Close();
            }
            dicGuildAssistItems.Clear();
        }
        if (ObjectManager.mRole != null)
        {
            ObjectManager.mRole.guildMutualRecordData.UnRegistCallback(OnMutualRecordChange);

            BindPropManager.UnBindProp(ObjectManager.mRole, "GuildMutualTimes", OnAssistTimesChange);
            BindPropManager.UnBindProp(ObjectManager.mRole, "GuildLastIssueMutualTimes", OnAssistNextTimeChange);
        }

        // Stops the cooldown countdown started in OnAssistNextTimeChange.
        TimerManager.Destroy(GUILDTIMEKEYASSISTNEXT);
    }
    /// <summary>
    /// 显示公会求助
    /// </summary>
    public void ShowGuildAssist()
    {
        // Only requests the list; the reply reaches OnS2CAssistList, which fills and shows the
        // panel.
        MessageHandler.OnLogicRequestGuildAssistList();

    }
    /// <summary>
    /// 隐藏公会求助
    /// </summary>
    private void HideGuildAssist()
    {
        subAssistPanel.SetActive(false);
    }

    /// <summary>
    /// 刷新协助次数显示
    /// </summary>
    /// <param name="curTimes"></param>
    private void RefreshAssistTimesPart(int curTimes)
    {
        // The template is chosen by guild level; with no template the label keeps its old value.
        GuildMutualTimesTpl tpl = TemplateManager.GetTemplateData<GuildMutualTimesData>().GetTemplate(ObjectManager.mRole.guildInfo.level);
        if (tpl != null)
        {
            // Shows remaining against total. Example: MutualTimes 5 with 2 used passes 3 and 5 to
            // BuildConsumeString.
            BindText(textAssistTime, UtilTools.BuildConsumeString(tpl.MutualTimes - curTimes, tpl.MutualTimes));
        }
    }
    /// <summary>
    /// 点击打开公会求助排行榜
    /// </summary>
    private void OnClickRankBtn()
    {
        ShowGuildAssistRank();
    }
    /// <summary>
    /// 点击打开公会求助发布选择界面
    /// </summary>
    private void OnClickReleaseBtn()
    {
        ShowGuildAssistSelect();
    }

    public void OnS2CAssistList(List<GuildAssistInfo> list)
    {
        // The current row count is taken from the dictionary, which is expected to match the child
        // count of assistItemParent.
        int curCount = dicGuildAssistItems.Count;
        if (list == null || dicGuildAssistItems == null)
        {
            return;
        }
        SortList(ref list);
        GuildAssistItem item = null;
        // More entries than rows: pooled rows are popped and attached until counts match. Example:
        // 3 rows and 5 entries pop 2 rows.
        if (list.Count > curCount)
        {
            for (int i = 0; i < list.Count - curCount; ++i)
            {
                item = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_GuildAssistItem).GetComponent<GuildAssistItem>();
                item.Init();
                item.transform.AttachTo(assistItemParent);
            }
        }
        else if (list.Count < curCount)
        {
            // Fewer entries than rows: surplus rows are removed from the last one backward.
            // Example: 5 rows and 2 entries visit child indexes 4, 3 and 2, removing each from the
            // dictionary and pushing it to the pool.
            for (int i = curCount - list.Count - 1; i >= 0; --i)
            {
                item = assistItemParent.GetChild(list.Count + i).GetComponent<GuildAssistItem>();
                GameObject go = item.gameObject;
                dicGuildAssistItems.Remove(item.Index);
                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_GuildAssistItem, go);
            }
        }

        // Each remaining child is opened with the entry at its position, and the dictionary is
        // re-keyed from Index read after Open.
        for (int i = 0; i < assistItemParent.childCount; ++i)
        {
            item = assistItemParent.GetChild(i).GetComponent<GuildAssistItem>();
            item.Open(list[i]);
            if (!dicGuildAssistItems.ContainsKey(item.Index))
            {
                dicGuildAssistItems.Add(item.Index, item);
            }
            else
            {
                dicGuildAssistItems[item.Index] = item;
            }
        }

        subAssistPanel.SetActive(true);
    }

    private void OnMutualRecordChange(
        RecordMode mode,
        int key,
        GuildMutualRecordItem item)
    {
        // Only updates for rows currently shown are handled; the row redraws and shows its system
        // tip.
        if (mode == RecordMode.UPDATE && dicGuildAssistItems.ContainsKey(key))
        {
            dicGuildAssistItems[key].Refresh(true);
            dicGuildAssistItems[key].ShowSystemTips();
        }
    }
    /// <summary>
    /// 求助次数变化
    /// </summary>
    /// <param name="sceneObj"></param>
    private void OnAssistTimesChange(IGameSceneObject obj)
    {
        int getCount = 0;
        // Reads the used count from the role property, ignoring the argument.
        ObjectManager.mRole.mDataObject.QueryPropInt("GuildMutualTimes", ref getCount);
        RefreshAssistTimesPart(getCount);
    }
    /// <summary>
    /// 下次可以求助时间改变
    /// </summary>
    /// <param name="obj"></param>
    private void OnAssistNextTimeChange(IGameSceneObject obj)
    {
        long lastTime = 0;
        ObjectManager.mRole.mDataObject.QueryPropInt64("GuildLastIssueMutualTimes", ref lastTime);
        // Wait = last issue time + configured interval - now. Example: 1000 + 3600 - 2000 leaves
        // 2600 seconds, so release stays disabled.
        long needWait = lastTime + GameConfigManager.GetIntVal("GuildAssistTime") - UtilTools.GetTotleSeconds();
        if (needWait > 0)
        {
            textNextAssistTime.gameObject.SetActive(true);
            btnRelease.interactable = false;
            // The callback relabels every tick and re-enables release when it reports a count of
            // 1.
            TimerManager.AddTimerCount(GUILDTIMEKEYASSISTNEXT, needWait,
                (count, args) =>
                {
                    BindText(textNextAssistTime, UtilTools.ConvertSecsToHours(count));
                    if (count == 1)
                    {
                        textNextAssistTime.gameObject.SetActive(false);
                        btnRelease.interactable = true;
                    }
                });
        }
        else
        {
            textNextAssistTime.gameObject.SetActive(false);
            btnRelease.interactable = true;
        }
    }
    /// <summary>
    /// 排序
    /// </summary>
    /// <param name="list"></param>
    private void SortList(ref List<GuildAssistInfo> list)
    {
        // Three buckets: entries not in local mutual records first, then those in records, then
        // full ones where curGetCount equals maxGetCount; order inside each bucket is kept.
        List<GuildAssistInfo> noInLocalList = new List<GuildAssistInfo>();
        List<GuildAssistInfo> inLocalList = new List<GuildAssistInfo>();
        List<GuildAssistInfo> maxGetList = new List<GuildAssistInfo>();
        for (int i = 0; i < list.Count; ++i)
        {
            // Full entries go last regardless of local records. Example: A full, B recorded, C
            // neither gives C, B, A.
            if (list[i].curGetCount == list[i].maxGetCount)
            {
                maxGetList.Add(list[i]);
                continue;
            }
            if (ObjectManager.mRole.guildMutualRecordData.HasKey(list[i].index))
            {
                inLocalList.Add(list[i]);
            }
            else
            {
                noInLocalList.Add(list[i]);
            }
        }
        list.Clear();
        for (int i = 0; i < noInLocalList.Count; i++)
        {
            list.Add(noInLocalList[i]);
        }
        for (int i = 0; i < inLocalList.Count; ++i)
        {
            list.Add(inLocalList[i]);
        }
        for (int i = 0; i < maxGetList.Count; ++i)
        {
            list.Add(maxGetList[i]);
        }
    }
    #endregion

    #region 工会求助排行榜
    private void InitGuildAssistRank()
    {
        listGuildAssistRankInfos = new List<GuildAssistInfo>();
        subAssistRankPanel = gameObject.FindChild("AllPanel/Extra/AssistRankPanel");
        subAssistRankScrollRect = gameObject.FindChild<LoopVerticalScrollRect>("BG/Scroll View", subAssistRankPanel);
        // Both the close button and the panel background hide the rank panel.
        subAssistRankPanel.FindChild<Button>("BG/CloseBtn").BindButton(() =>
        {
            subAssistRankPanel.SetActive(false);
        }, UIBase.ButtonAniType.shake);
        subAssistRankPanel.GetComponent<Button>().BindButton(() =>
        {
            subAssistRankPanel.SetActive(false);
        }, UIBase.ButtonAniType.shake);
        // Starts with 0 rows; OnS2CAssistRank sets the real count.
        InitGuildAssistRankLoopScrollRect(0);
    }

    private void CloseGuildAssistRank()
    {
        LoopScrollManager.Clear(subAssistRankScrollRect);
    }

    private void ShowGuildAssistRank()
    {
        // Cleared before the request so stale rows cannot draw while waiting; the reply replaces
        // the list anyway.
        listGuildAssistRankInfos.Clear();
        MessageHandler.OnLogicRequestGuildAssistRankList();
    }
    private void InitGuildAssistRankLoopScrollRect(int count)
    {
        LoopScrollManager.Start(subAssistRankScrollRect, count, RefreshGuildAssistRankItem, (item, index) =>
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_GuildAssistRankItem, item.gameObject);
        }, () =>
        {
            return PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_GuildAssistRankItem);
        });
    }
    private void RefreshGuildAssistRankItem(GameObject item, int index, bool bRefresh)
    {
        if (index >= listGuildAssistRankInfos.Count)
        {
            return;
        }
        // Rank rows carry no component of their own; they are filled through child lookups by
        // name.
        Text textIndex = item.FindChild<Text>("Text");
        UGUISprite imageRank = item.FindChild<UGUISprite>("RankIcon");
        item.FindChild<Text>("NameStr").text = listGuildAssistRankInfos[index].playerName;
        // The contribute column shows maxGetCount, the same value the rank sort uses.
        item.FindChild<Text>("ContributeStr/Value").text = listGuildAssistRankInfos[index].maxGetCount.ToString();
        // The first three ranks show an icon, index 0 to 2 giving "Rank_01" to "Rank_03"; index 3
        // onward shows the number, index 3 showing "4".
        if (index >= 3)
        {
            textIndex.gameObject.SetActive(true);
            imageRank.gameObject.SetActive(false);
            textIndex.text = (index + 1).ToString();
        }
        else
        {
            textIndex.gameObject.SetActive(false);
            imageRank.gameObject.SetActive(true);
            imageRank.spriteName = "Rank_0" + (index + 1);
        }
        item.SetActive(true);
    }

    private void SetGuildAssistRankLoopScrollRect(int count)
    {
        // A count of 0 clears the cells; otherwise the total is set; both redraw.
        if (count == 0)
        {
            subAssistRankScrollRect.ClearCells();
        }
        else
        {
            subAssistRankScrollRect.totalCount = count;
        }
        LoopScrollManager.RefreshData(subAssistRankScrollRect);
    }

    public void OnS2CAssistRank(List<GuildAssistInfo> list)
    {
        if (list == null)
        {
            return;
        }
        // The server's list replaces the field and is sorted in place, descending by maxGetCount.
        listGuildAssistRankInfos = list;
        listGuildAssistRankInfos.Sort(SortAssistRank);
        SetGuildAssistRankLoopScrollRect(listGuildAssistRankInfos.Count);
        subAssistRankPanel.SetActive(true);
    }

    private int SortAssistRank(GuildAssistInfo member1, GuildAssistInfo member2)
    {
        return member2.maxGetCount.CompareTo(member1.maxGetCount);
    }
    #endregion

    #region 公会求助道具选择界面
    private void InitGuildAssistSelect()
    {
        // Fresh list each init; CloseGuildAssistSelect closes and clears its items.
        listAssistSelectItems = new List<GuildAssistSelectItem>();
        subAssistSelectPanel = gameObject.FindChild("AllPanel/Extra/AssistSelectPanel");
        assistSelectItemParent = gameObject.FindChild<Transform>("BG/Scroll View/Viewport/Content", subAssistSelectPanel);
        subAssistSelectPanel.GetComponent<Button>().BindButton(HideGuildAssistSelect);
        subAssistSelectPanel.FindChild<Button>("BG/ReleaseBtn").BindButton(OnClickSelectReleaseBtn,UIBase.ButtonAniType.shake,2);
        subAssistSelectPanel.FindChild<Button>("CloseBtn").BindButton(HideGuildAssistSelect);
        subAssistSelectPanel.GetComponent<Button>().BindButton(HideGuildAssistSelect);
    }
    private void CloseGuildAssistSelect()
    {
        if (listAssistSelectItems != null && listAssistSelectItems.Count > 0)
        {
            for (int i = 0; i < listAssistSelectItems.Count; ++i)
            {
                listAssistSelectItems[i].Close();
            }
            listAssistSelectItems.Clear();
        }
    }
    private void ShowGuildAssistSelect()
    {
        // Items are generated on the first show only; later shows just reactivate the panel.
        if (!bOpenAS)
        {
            GenerateAssistSelectItems();
            bOpenAS = true;
        }
        subAssistSelectPanel.SetActive(true);
    }
    private void HideGuildAssistSelect()
    {
        subAssistSelectPanel.SetActive(false);
    }
    /// <summary>
    /// 刷新属性选择显示
    /// </summary>
    private void GenerateAssistSelectItems()
    {
        GuildAssistSelectItem item = null;
        // One item per GuildMutualItemTpl row; each item gets the panel reference so it can report
        // selection through SetSelectAssistItem.
        GuildMutualItemTpl[] data = TemplateManager.GetTemplateData<GuildMutualItemData>().data;
        for (int i = 0; i < data.Length; ++i)
        {
            item = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_GuildAssistSelectItem).GetComponent<GuildAssistSelectItem>();
            item.Init();
            item.guildInfoPanel = this;
            item.Open(data[i]);
            listAssistSelectItems.Add(item);
            item.transform.AttachTo(assistSelectItemParent);
        }
    }

    /// <summary>
    /// 发布求助；
    /// </summary>
    private void OnClickSelectReleaseBtn()
    {
        if (string.IsNullOrEmpty(curSelectAssistItemID))
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("GuildInfoPanel_AssistSelectNone"));
            return;
        }
        // The panel is hidden right after sending; the current selection stays set.
        MessageHandler.OnLogicReleaseGuildWish(curSelectAssistItemID);
        HideGuildAssistSelect();
    }

    /// <summary>
    /// 设置选中的求助；
    /// </summary>
    /// <param name="itemID"></param>
    /// <param name="item"></param>
    public void SetSelectAssistItem(string itemID, GuildAssistSelectItem item)
    {
        // Only the previously selected item is deselected here before the new item and ID are
        // stored.
        if (curSelectAssistItem != null)
        {
            curSelectAssistItem.SetSelect(false);
        }
        curSelectAssistItem = item;
        curSelectAssistItemID = itemID;
    }
    #endregion
    #region 公会BOSS
    /// <summary>
    /// 公会Boss进入界面
    /// </summary>
    private void InitGuildBossEnter()
    {
        if (listBossAwards == null)
        {
            listBossAwards = new List<NormalItem>();
        }

        // Boss nodes are found under this sub-panel, except textBossLevel, which is searched from
        // the panel root.
        mSubBossEnterPanel = gameObject.FindChild("AllPanel/Extra/GuildBossEnterPanel");
        textGuildBossEnter = mSubBossEnterPanel.FindChild<Text>("Root/Bottom/btnEnter/Text");
        textGuildBossName = mSubBossEnterPanel.FindChild<Text>("Root/Middle/BossDesc/BossName");
        bossAwardsParent = mSubBossEnterPanel.FindChild<Transform>("Root/Middle/BossDesc/Scroll View/Viewport/Content");
        imageBossShow = mSubBossEnterPanel.FindChild<RawImage>("Root/Middle/BossModelShow");
        textGuildBossDesc = mSubBossEnterPanel.FindChild<Text>("Root/Middle/BossDesc/Text");
        sliderBossExp = mSubBossEnterPanel.FindChild<Slider>("Root/Middle/BossExpBG/Slider");
        textBossExp = sliderBossExp.gameObject.FindChild<Text>("GuildExp");
        textBossLevel = gameObject.FindChild<Text>("Root/Middle/BossExpBG/Text");
        btnBossEnter = mSubBossEnterPanel.FindChild<Button>("Root/Bottom/btnEnter");

        mSubBossEnterPanel.FindChild<Button>("Root/Up/btnClose").BindButton(() =>
        {
            mSubBossEnterPanel.SetActive(false);
        }, UIBase.ButtonAniType.shake);
        // The enter button's behaviour depends on the boss activity state; see
        // OnClickGuildBossEnterBtn.
        btnBossEnter.BindButton(OnClickGuildBossEnterBtn);

        mSubBossEnterPanel.FindChild<Button>("Root/Middle/BossExpBG/BtnHelp").BindButton(OnClickBossHelpBtn);
    }

    public void ShowGuildBossEnter()
    {
        // Shown first, then filled from the current boss template.
        mSubBossEnterPanel.SetActive(true);
        RefreshGuildBossEnter();
    }

    private void CloseGuildBossEnter()
    {
        // After this InitGuildBossEnter must run again; clearing curBossModelID makes the next
        // refresh create a new model.
        mSubBossEnterPanel = null;
        curBossModelID = string.Empty;
        if (uiModel != null)
        {
            ModelUIFactory.DestroryUIModel(uiModel);
        }
        uiModel = null;
        // Reward slots go back to the NormalItem pool and the list is set to null;
        // InitGuildBossEnter recreates it.
        if (listBossAwards != null && listBossAwards.Count > 0)
        {
            for (int i = 0; i < listBossAwards.Count; ++i)
            {
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, listBossAwards[i].gameObject);
            }
            listBossAwards = null;
        }
    }

    private void RefreshGuildBossEnter()
    {
        // The template is keyed by guildInfo.bossID; with none the panel keeps its previous
        // contents.
        GuildBossLevelTpl tpl = TemplateManager.GetTemplateData<GuildBossLevelData>().GetTemplate(ObjectManager.mRole.guildInfo.bossID);
        if (tpl == null)
        {
            return;
        }
        // Fill ratio of boss experience. Example: 300 of 1200 gives 0.25.
        sliderBossExp.value = (float)ObjectManager.mRole.guildInfo.bossExp / (float)tpl.Exp;
        // The boss whose NpcID equals the configured maximum ID shows the max-level text instead
        // of numbers.
        if (tpl.NpcID == GameConfigManager.GetStrVal("GuildBossMaxID"))
        {
            BindText(textBossExp, TextManager.GetUIString("GuildInfoBossMaxLevel"));
        }
        else
        {
            BindText(textBossExp, ObjectManager.mRole.guildInfo.bossExp + "/" + tpl.Exp);
        }
        BindText(textBossLevel, string.Format((TextManager.GetUIString("CharacterPanel_Lv")), tpl.Level));
        // A model is created only when none is loaded or the model ID changed; the callback stores
        // the created model when it is non-null.
        if (string.IsNullOrEmpty(curBossModelID) || (curBossModelID != tpl.Model))
        {
            curBossModelID = tpl.Model;
            RoleModel info = new RoleModel();
            info.needAssemble = false;
            info.modelId = tpl.Model;
            info.path = ResourceDefine.NPCPath;
            ModelUIFactory.CreateUIModel("RenderTextureModel", imageBossShow.gameObject, imageBossShow.gameObject, info, false,
        uiModel, (uInfo) => { if (uInfo != null)uiModel = uInfo; });
        }
        BindText(textGuildBossName, TextManager.GetNameString(tpl.NpcID));
        BindText(textGuildBossDesc, TextManager.GetUIString(tpl.NpcID + "Desc"));

        // Activity state sets the button: NonMeet and NonOpen disable it, Open enables it, End
        // disables it; other states leave it as it was.
        switch (ObjectManager.mRole.guildInfo.dicGuildActivityState[GuildActivityMode.BOSS])
        {
            case GuildActivitysState.NonMeet:
            case GuildActivitysState.NonOpen:
                BindText(textGuildBossEnter, TextManager.GetUIString("GuildActivity_NotOpenActivityBtn"));
                btnBossEnter.interactable = false;
                break;
            case GuildActivitysState.Open:
                BindText(textGuildBossEnter, TextManager.GetUIString("GuildActivity_EnterAcitivity"));
                btnBossEnter.interactable = true;
                break;
            case GuildActivitysState.End:
                BindText(textGuildBossEnter, TextManager.GetUIString("GuildActivity_EndActivity"));
                btnBossEnter.interactable = false;
                break;

        }

        // Awards are a comma-separated string in the template, parsed in RefreshAwardItems.
        RefreshAwardItems(tpl.Awards);
    }

    /// <summary>
    /// 刷新奖励
    /// </summary>
    /// <param name="awards"></param>
    private void RefreshAwardItems(string awards)
    {
        List<ItemInfo> listItems = new List<ItemInfo>();
        // Each comma-separated piece becomes one ItemInfo, in order.
        string[] items = awards.Split(',');
        for (int i = 0; i < items.Length; ++i)
        {
            listItems.Add(UtilsProp.GetItemInfo(items[i]));
        }
        // slotDiff is the number of award slots to add (when positive) or to recycle (when negative).
        // For example, 3 awards with 5 slots gives -2.
        int slotDiff = listItems.Count - listBossAwards.Count;
        for (int i = 0; i < Mathf.Abs(slotDiff); ++i)
        {
            if (slotDiff > 0)
            {
                NormalItem curItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
                curItem.Init();
                curItem.gameObject.SetActive(true);
                curItem.transform.AttachTo(bossAwardsParent);
                listBossAwards.Add(curItem);
            }
            else if (slotDiff < 0)
            {
                NormalItem curItem = listBossAwards[i];
                listBossAwards.RemoveAt(i);
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, curItem.gameObject);
            }
        }
        // Fills slots in order; the second overload writes to listBossAwards by the same index as
        // the award list.
        RefreshAwardItems(listItems);
    }

    /// <summary>
    /// 刷新奖励
    /// </summary>
    /// <param name="listAwards"></param>
    private void RefreshAwardItems(List<ItemInfo> listAwards)
    {
        for (int i = 0; i < listAwards.Count; ++i)
        {
            // Award slots open with tips enabled so tapping one shows the item tip.
            NormalItem.NormalItemParam awardParam = new NormalItem.NormalItemParam
            {
                itemInfo = listAwards[i],
                showTip = true
            };
            listBossAwards[i].Open(awardParam);
        }
    }

    private void OnEnable()
    {
        // Keeps the boss model's root object active state in step with this panel when a model
        // exists.
        if (uiModel != null && uiModel.oRoot != null)
        {
            uiModel.oRoot.SetActive(true);
        }
    }

    private void OnDisable()
    {
        if (uiModel != null && uiModel.oRoot != null)
        {
            uiModel.oRoot.SetActive(false);
        }
    }
    /// <summary>
    /// 点击进入Boss界面
    /// </summary>
    private void OnClickGuildBossEnterBtn()
    {
        // Open, KillEnd, DancesNoOpen and DancesOpen go to the station; NonOpen and End show the
        // open-boss tip; DancesEnd shows the end tip; other states do nothing.
        switch (ObjectManager.mRole.guildInfo.dicGuildActivityState[GuildActivityMode.BOSS])
        {
            case GuildActivitysState.NonOpen:
                SystemText.ShowNoneSystemText(TextManager.GetUIString("GuildActivity_Tips_OpenGuildBoss"));
                break;
            case GuildActivitysState.Open:
                OnClickEnterStationBtn();
                break;
            case GuildActivitysState.End:
                SystemText.ShowNoneSystemText(TextManager.GetUIString("GuildActivity_Tips_OpenGuildBoss"));
                break;
            case GuildActivitysState.KillEnd:
            case GuildActivitysState.DancesNoOpen:
                OnClickEnterStationBtn();
                break;
            case GuildActivitysState.DancesOpen:
                OnClickEnterStationBtn();
                break;
            case GuildActivitysState.DancesEnd:
                SystemText.ShowNoneSystemText(TextManager.GetUIString("GuildActivity_EndActivity"));
                break;
        }
    }

    private void OnClickBossHelpBtn()
    {
        ShowHelpPanel("GuildInfoPanel_BossExpTip");
    }
    #endregion

    #region 商店
    #region 物品选择界面

    /// <summary>
    /// 兑换界面初始化
    /// </summary>
    private void InitBuyItemPanel()
    {
        // The buy part lives inside the shop panel; its buttons adjust buyCount and send
        // purchases.
        exChangeView = gameObject.FindChild("AllPanel/Extra/ShopPanel/Root/BuyPart");
        ex_imageBuyItem = exChangeView.FindChild<Image>("imageItem");
        ex_textBuyNum = exChangeView.FindChild<Text>("textBuyCount");
        ex_textContrib = exChangeView.FindChild<Text>("textDonateValue");
        ex_textCostNum = exChangeView.FindChild<Text>("textTotalCost");
        textShopItemDesc = exChangeView.FindChild<Text>("textItemDesc");
        imageItemFrame = exChangeView.FindChild<UGUISprite>("imageItembg");
        exChangeView.FindChild<Button>("btnAddCount").BindButton(OnClickAddCountBtn);
        exChangeView.FindChild<Button>("btnSubCount").BindButton(OnClickSubCountBtn);
        exChangeView.FindChild<Button>("btnMax").BindButton(OnClickMaxBtn);
        exChangeView.FindChild<Button>("btnConfirmBuy").BindButton(OnClickConfirmBuyItem, UIBase.ButtonAniType.none, 1);
        // Tapping the count label opens a number input limited by the item's member limit.
        ex_textBuyNum.GetComponent<Button>().BindButton(OnClickNumInputBtn, UIBase.ButtonAniType.none);
    }

    private void CloseBuyItemPanel()
    {
        // Clearing the selection makes UpdateBuyView and the count buttons return early until an
        // item is chosen again.
        curSelectShopItem = null;
        exChangeView = null;
        ex_imageBuyItem = null;
        ex_textBuyNum = null;
        ex_textContrib = null;
        ex_textCostNum = null;
    }
    /// <summary>
    /// 更新购买界面信息
    /// </summary>
    private void UpdateBuyView()
    {
        if (curSelectShopItem == null)
        {
            return;
        }
        ItemInfo info = UtilsProp.GetItemInfo(curSelectShopItem.itemID);

        BindImage(ex_imageBuyItem, UtilsProp.GetItemIconPath(info));

        // Frame sprite names follow color levels 0 to 4; anything outside falls back to "0".
        // Example: 3 gives "3", 7 gives "0".
        imageItemFrame.spriteName = info.iColorLevel < 0 || info.iColorLevel > 4 ? "0" : info.iColorLevel.ToString();
        BindText(textShopItemDesc, TextManager.GetPropsString(curSelectShopItem.itemID + "_desc"));

        // Null checks matter because CloseBuyItemPanel drops these label references.
        if (ex_textBuyNum != null) BindText(ex_textBuyNum, buyCount.ToString() + string.Empty);
        if (ex_textContrib != null) BindText(ex_textContrib, ObjectManager.mRole.guildInfo.contribution.ToString() + string.Empty);
        // Total cost is buyCount times NeedContrib. Example: 3 times 60 shows 180.
        if (ex_textCostNum != null) BindText(ex_textCostNum, (buyCount * curSelectShopItem.GeTpl().NeedContrib).ToString() + string.Empty);
    }
    /// <summary>
    /// 点击物品
    /// </summary>
    /// <param name="_data"></param>
    public void ShowBuyItemPanel(GuildShopUnit _data)
    {
        // Each new selection starts at a quantity of 1.
        curSelectShopItem = _data;
        buyCount = 1;
        UpdateBuyView();
    }

    /// <summary>
    /// 点击增加购买数量
    /// </summary>
    private void OnClickAddCountBtn()
    {
        if (curSelectShopItem == null)
        {
            return;
        }
        // At or past the member limit the count is clamped to the limit and a message shown.
        if (buyCount >= curSelectShopItem.GeTpl().MemberLimit)
        {
            buyCount = curSelectShopItem.GeTpl().MemberLimit;
            SystemText.ShowNoneSystemText(TextManager.GetUIString("GuildInfoPanel_Err_BuyLimit"));
            return;
        }
        else if ((buyCount + 1) * curSelectShopItem.GeTpl().NeedContrib > ObjectManager.mRole.guildInfo.contribution)
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("GuildInfoPanel_Err_Contribute"));
            return;
        }
        ++buyCount;
        UpdateBuyView();
    }
    /// <summary>
    /// 点击减少购买数量
    /// </summary>
    private void OnClickSubCountBtn()
    {
        if (curSelectShopItem == null)
        {
            return;
        }
        // The minus button never goes below 1.
        if (buyCount <= 1)
        {
            return;
        }
        --buyCount;
        UpdateBuyView();
    }
    /// <summary>
    /// 点击最大值
    /// </summary>
    private void OnClickMaxBtn()
    {
        if (curSelectShopItem == null)
        {
            return;
        }
        // The most affordable count, capped by the member limit. Example: contribution 250 and
        // NeedContrib 60 give 4; a limit of 3 caps it at 3. Less than one item's cost gives 0.
        buyCount = ObjectManager.mRole.guildInfo.contribution / curSelectShopItem.GeTpl().NeedContrib;
        buyCount = (buyCount > curSelectShopItem.GeTpl().MemberLimit) ? curSelectShopItem.GeTpl().MemberLimit : buyCount;
        UpdateBuyView();
    }
    /// <summary>
    /// 点击购买
    /// </summary>
    private void OnClickConfirmBuyItem()
    {
        if (curSelectShopItem == null)
        {
            return;
        }
        // The slot's remaining stock limits the purchase before the zero check.
        if (buyCount > curSelectShopItem.num)
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("GuildInfoPanel_Err_BuyLimit"));
            return;
        }
        if (buyCount <= 0)
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("GuildInfoPanel_Err_BuyZero"));
        }
        else
        {
            // Sends the slot index and count; the result arrives in OnBuyGuildShopItem.
            MessageHandler.OnLogicBuyGuildShopItem(curSelectShopItem.index, buyCount);
        }
    }
    /// <summary>
    /// 点击进入输入框输入购买数量
    /// </summary>
    private void OnClickNumInputBtn()
    {
        // Limits input to 0 through MemberLimit; the callback writes buyCount and the count label
        // only, and the other labels update on the next UpdateBuyView.
        NumInputPanel.ShowInputPanel(0,
            curSelectShopItem.GeTpl().MemberLimit,
            (int count) =>
            {
                buyCount = count;
                ex_textBuyNum.text = count.ToString();
            }
            , false);
    }
    #endregion
    #endregion

    #region 公会宣言

    private void InitGuildDeclaration()
    {
        mGuildDeclarationPanel = this.gameObject.FindChild("AllPanel/Extra/GuildDeclarationPanel");
        inputFileldDeclaration = this.gameObject.FindChild<InputField>("Root/InputField", mGuildDeclarationPanel);

        // The close button only hides the panel; mDeclaration keeps its value until the next show.
        this.gameObject.FindChild<Button>("btnClose", mGuildDeclarationPanel).BindButton(() =>
        {
            mGuildDeclarationPanel.SetActive(false);
        }, UIBase.ButtonAniType.shake);

        this.gameObject.FindChild<Button>("btnDeclarationComfirm", mGuildDeclarationPanel).BindButton(OnClickSendBtn, UIBase.ButtonAniType.shake);
    }

    private void ShowGuildDeclaration()
    {
        mGuildDeclarationPanel.SetActive(true);

        // An empty stored declaration is replaced by the text behind the configured default key.
        mDeclaration = ObjectManager.mRole.guildInfo.declaration;
        if (string.IsNullOrEmpty(mDeclaration))
        {
            mDeclaration = TextManager.GetString(GameConfigManager.GetStrVal("GuildDefaultDeclaration"));
        }
        inputFileldDeclaration.text = mDeclaration;
    }

    private void CloseGuildDeclaration()
    {
        mGuildDeclarationPanel = null;
        inputFileldDeclaration = null;
    }

    private void OnClickSendBtn()
    {
        // Rejects empty text, text equal to what was shown on open, and text longer than the
        // configured length.
        if (string.IsNullOrEmpty(inputFileldDeclaration.text))
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("GuildInfoPanel_Err_WordLess"));
            return;
        }
        if (inputFileldDeclaration.text == mDeclaration)
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("GuildInfoPanel_Err_WordSame"));
            return;
        }
        if (inputFileldDeclaration.text.Length > GameConfigManager.GetIntVal("GuildDeclarationLength"))
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("GuildInfoPanel_Err_WordMore"));
            return;
        }
        string value = inputFileldDeclaration.text;
        // Filtered by reference on a copy before sending; the panel hides at once and the reply
        // arrives in OnGuildDeclarationModify.
        FilterManager.FilterWords(ref value);
        MessageHandler.OnLogicQueryModifyGuildDeclaration(WideStr.Make(value));
        mGuildDeclarationPanel.SetActive(false);
    }

    private void OnGuildDeclarationModify(params object[] args)
    {
        if (args == null || args.Length != 2)
        {
            return;
        }
        VarList varList = args[0] as VarList;
        if (varList == null)
        {
            return;
        }
        int offset = (int)args[1];
        int result = varList.GetInt32(offset++);
        // Result 1 stores the new declaration from the reply; other results leave it unchanged.
        if (result == 1)
        {
            string declaration = varList.GetWideStr(offset++);
            ObjectManager.mRole.guildInfo.declaration = declaration;
            RefreshGuildInfo();
        }
    }

    #endregion
    #region   公会捐献部分

    /// <summary>
    /// 公会捐献的初始化
    /// </summary>
    private void InitGuildDonate()
    {
        if (donateLogList == null)
        {
            donateLogList = new List<GuildLogUnit>();
        }
        if (donateItemList == null)
        {
            donateItemList = new List<GuildItemDonate>();
        }

        mGuildDonatePanel = gameObject.FindChild("AllPanel/Extra/GuildDonatePanel");
        mGuildDonateItemParent = gameObject.FindChild<Transform>("Root/Bottom/ScrollView/Viewport/Content", mGuildDonatePanel);
        textDonateGuildLevel = gameObject.FindChild<Text>("Root/Mid/Level", mGuildDonatePanel);
        sliderDonateExp = gameObject.FindChild<Slider>("Root/Mid/expSlider", mGuildDonatePanel);
        textDonateExp = sliderDonateExp.gameObject.FindChild<Text>("GuildExp");
        // Template donation item under the content node; GenerateGuildDonateItems clones it three
        // times.
        mDonateItem = gameObject.FindChild("GuildItemDonate", mGuildDonateItemParent.gameObject);
        textCopper = mGuildDonatePanel.FindChild<Text>("Root/Top2/Copper/Text");
        textSliver = mGuildDonatePanel.FindChild<Text>("Root/Top2/YuanBao/Text");
        textCurDonateTime = mGuildDonatePanel.FindChild<Text>("Root/Top2/Time");
        textTradeSliver = mGuildDonatePanel.FindChild<Text>("Root/Top2/Silver/Text");

        gameObject.FindChild<Button>("btnClose", mGuildDonatePanel).BindButton(() =>
        {
            mGuildDonatePanel.SetActive(false);
        }, UIBase.ButtonAniType.shake);
        // Copper and trade silver plus buttons open the exchange panel for that currency; the yuan
        // bao button opens the charge shop and hides this panel.
        mGuildDonatePanel.FindChild<Button>("Root/Top2/Copper/btnAddCount").BindButton(() =>
        {
            UIManager.CreatePanel<ExchangePanel>(true, MoneyRecordData.CapitalType.CAPITAL_COPPER);
        }, UIBase.ButtonAniType.shake);

        mGuildDonatePanel.FindChild<Button>("Root/Top2/Silver/btnAddCount").BindButton(() =>
        {
            UIManager.CreatePanel<ExchangePanel>(true, MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER);
        }, UIBase.ButtonAniType.shake);

        mGuildDonatePanel.FindChild<Button>("Root/Top2/YuanBao/btnAddCount").BindButton(() =>
        {
            UIManager.CreatePanel<PayShoppingPanel>(true, ShopPanelTab.Charge);
            HideSelf(true);
        }, UIBase.ButtonAniType.shake);
        if (ObjectManager.mRole != null)
        {
            // Keeps the three currency labels current; the gold callback writes textSliver.
            // CloseGuildDonate removes all three.
            ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, OnChangeCopper, true);
            ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_Gold, OnChangeSliver, true);
            ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, OnChangeTradeSliver, true);
        }
    }

    /// <summary>
    /// 显示公会捐献面板
    /// </summary>
    private void ShowGuildDonate()
    {
        // The state query is sent before the panel is shown; items are built when the state reply
        // reaches RefreshGuildDonateItems.
        MessageHandler.OnLogicQueryGuildDonateState();
        mGuildDonatePanel.SetActive(true);
    }

    /// <summary>
    /// 关闭公会捐献界面
    /// </summary>
    private void CloseGuildDonate()
    {
        // Drops references and lists; InitGuildDonate must run again before the donate panel can
        // be used.
        mGuildDonatePanel = null;
        mGuildDonateItemParent = null;
        textDonateGuildLevel = null;
        textDonateExp = null;
        sliderDonateExp = null;
        mDonateItem = null;
        donateLogList = null;
        donateItemList = null;
        if (ObjectManager.mRole != null)
        {
            ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, OnChangeCopper);
            ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_Gold, OnChangeSliver);
            ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, OnChangeTradeSliver);
        }
    }

    /// <summary>
    /// 生成捐献条目
    /// </summary>
    private void GenerateGuildDonateItems()
    {
        // Always three items, taken from template rows 0 to 2, so GuildDonateData needs at least
        // three rows.
        for (int i = 0; i < 3; ++i)
        {
            GameObject go = GameObject.Instantiate(mDonateItem) as GameObject;
            GuildItemDonate item = go.AddComponent<GuildItemDonate>();
            item.Init();
            item.UpdateDonateItem(TemplateManager.GetTemplateData<GuildDonateData>().data[i]);
            item.transform.AttachTo(mGuildDonateItemParent);
            go.SetActive(true);
            donateItemList.Add(item);

        }
    }

    /// <summary>
    /// 刷新捐献次数
    /// </summary>
    private void RefreshDonateTimes()
    {
        BindText(textCurDonateTime, string.Format(TextManager.GetUIString("GuildInfoPanel_DonateTimes"), ObjectManager.mRole.guildDonateTimes));
    }

    /// <summary>
    /// 刷新捐献条目
    /// </summary>
    private void RefreshGuildDonateItems(bool b = false)
    {
        // Items are created on the first refresh, then updated in place.
        if (donateItemList.Count == 0)
        {
            GenerateGuildDonateItems();
        }
        for (int i = 0; i < 3; ++i)
        {
            GuildDonateTpl tpl = TemplateManager.GetTemplateData<GuildDonateData>().data[i];
            // b true marks every item donated on the shared template object; otherwise the role
            // flag is copied onto it.
            if (b)
            {
                tpl.bGuildDonate = true;
            }
            else
            {
                tpl.bGuildDonate = ObjectManager.mRole.bGuildDonate;
            }
            donateItemList[i].UpdateDonateItem(tpl);
        }
    }
    /// <summary>
    /// 刷新公会捐献面板公会部分
    /// </summary>
    private void RefreshDonateGuildInfo()
    {
        // Labels can be null after CloseGuildDonate, so each is checked before writing.
        if (ObjectManager.mRole.guildInfo == null)
        {
            return;
        }
        if (textDonateGuildLevel != null)
        {
            textDonateGuildLevel.text = ObjectManager.mRole.guildInfo.level.ToString();
        }
        if (textDonateExp != null)
        {
            textDonateExp.text = UtilTools.StringBuilder(ObjectManager.mRole.guildInfo.exp, "/", ObjectManager.mRole.guildInfo.maxExp);
        }
        if (sliderDonateExp != null)
        {
            // Experience ratio for the slider. Example: exp 300 and maxExp 1200 give 0.25.
            sliderDonateExp.value = (float)ObjectManager.mRole.guildInfo.exp / (float)ObjectManager.mRole.guildInfo.maxExp;
        }
    }
    /// <summary>
    /// 收到公会捐献成功时刷新捐献界面
    /// </summary>
    /// <param name="args"></param>
    private void OnGuildDonate(params object[] args)
    {
        if (args == null || args.Length != 2)
        {
            return;
        }
        VarList varList = args[0] as VarList;
        if (varList == null)
        {
            return;
        }
        int offset = (int)args[1];
        int result = varList.GetInt32(offset++);
        if (result == 1)
        {
            // The level comes first; a changed level updates guildInfo and re-requests guild
            // skills.
            int level = varList.GetInt32(offset++);
            if (level != ObjectManager.mRole.guildInfo.level)
            {
                ObjectManager.mRole.guildInfo.level = level;
                // From level 2 upward activities, shop selection rows and the shop max count are
                // refreshed, the max count reloading its template for the new level.
                if (level >= 2)
                {
                    RefreshAllActivityItems();
                    RefreshShopSelectItems();
                    RefreshShopMaxCount(true);
                }
                MessageHandler.OnLogicRequestGuildSkills();
            }
            // The remaining fields are read in order: exp, maxExp, contribution, maxContribution,
            // bossID and bossExp.
            ObjectManager.mRole.guildInfo.exp = varList.GetInt32(offset++);
            ObjectManager.mRole.guildInfo.maxExp = varList.GetInt32(offset++);
            ObjectManager.mRole.guildInfo.contribution = varList.GetInt32(offset++);
            ObjectManager.mRole.guildInfo.maxContribution = varList.GetInt32(offset++);
            ObjectManager.mRole.guildInfo.bossID = varList.GetString(offset++);
            ObjectManager.mRole.guildInfo.bossExp = varList.GetInt32(offset++);
            ObjectManager.mRole.bGuildDonate = true;

            // Passing true marks all donation items as done; the state query sent at the end
            // resyncs the real state.
            RefreshGuildDonateItems(true);
            RefreshDonateTimes();
            RefreshDonateGuildInfo();
            RefreshGuildMoneyValue();
            RefreshGuildInfo();
            ShowGuildMember();
            UpdateBuyView();
            MessageHandler.OnLogicQueryGuildDonateState();
        }
    }
    /// <summary>
    /// 收到捐献状态
    /// </summary>
    /// <param name="args"></param>
    private void OnGuildDonateState(params object[] args)
    {
        if (args == null || args.Length != 2)
        {
            return;
        }
        VarList varList = args[0] as VarList;
        if (varList == null)
        {
            return;
        }
        int offset = (int)args[1];
        // Result comes first, then the donation count; result 1 means the role has donated.
        int result = varList.GetInt32(offset++);
        ObjectManager.mRole.guildDonateTimes = varList.GetInt32(offset++);
        ObjectManager.mRole.bGuildDonate = (result == 1);
        RefreshGuildDonateItems();
        RefreshDonateTimes();

    }


    private void OnChangeCopper(long value)
    {
        // The label may be null after close, so the callback writes only when it exists.
        if (textCopper != null)
        {
            BindText(textCopper, value.ToString());
        }
    }

    private void OnChangeTradeSliver(long value)
    {
        if (textTradeSliver != null)
        {
            BindText(textTradeSliver, value.ToString());
        }
    }
    private void OnChangeSliver(long value)
    {
        if (textSliver != null)
        {
            BindText(textSliver, value.ToString());
        }
    }
    #endregion

    #region 公会弹劾
    /// <summary>
    /// 公会弹劾初始化
    /// </summary>
    private void InitGuildImpeach()
    {
        mGuildImpeachPanel = gameObject.FindChild("AllPanel/Extra/GuildImpeachPanel");
        btnImpeach = gameObject.FindChild<Button>("Root/btnImpeach", mGuildImpeachPanel);
        // The impeach button checks gold before confirming; see OnClickImpeachImpeachBtn.
        btnImpeach.BindButton(OnClickImpeachImpeachBtn);
        mGuildImpeachPanel.FindChild<Button>("btnClose").BindButton(() =>
        {
            mGuildImpeachPanel.SetActive(false);
        }, UIBase.ButtonAniType.shake);
        mGuildImpeachPanel.FindChild<Button>("Root/btnClose").BindButton(() =>
        {
            mGuildImpeachPanel.SetActive(false);
        }, UIBase.ButtonAniType.shake);
    }
    /// <summary>
    /// 显示公会弹劾
    /// </summary>
    /// <param name="count">次数</param>
    /// <param name="state">发起状态</param>
    private void ShowGuildImpeach(int count, int state)
    {
        mGuildImpeachPanel.SetActive(true);
    }

    /// <summary>
    /// 隐藏公会弹劾
    /// </summary>
    private void HideGuildImpeach()
    {
        mGuildImpeachPanel.SetActive(false);
    }

    /// <summary>
    /// 关闭公会弹劾
    /// </summary>
    private void CloseGuildImpeach()
    {
        mGuildImpeachPanel = null;
        btnImpeach = null;
    }

    /// <summary>
    /// 根据现在的情况简单处理面板
    /// </summary>
    private void RefreshGuildImpeachPanel()
    {
        //弹劾面板的显示不需要像其他面板那样来回切换(切换面板的时候不用都显示）
        //根据弹劾状态显示或隐藏弹劾面板
        if (ObjectManager.mRole.guildInfo.impeachState == 1)
        {
            // State 1 requests impeachment progress; the response panel appears when that reply
            // arrives, and the impeach panel hides.
            ShowGuildResponceImpeach();
            HideGuildImpeach();
        }
        else if (ObjectManager.mRole.guildInfo.impeachState == -1)
        {
            //不正确
            SystemText.ShowNoneSystemText(TextManager.GetUIString("GuildInfoPanel_Tips_ImpeachUnable"));
            // State -1 shows the unable tip and hides both impeachment panels.
            HideGuildImpeach(); 
			HideGuildResponceImpeach();
        }
        else
        {
            // Any other state shows the panel for starting an impeachment.
            ShowGuildImpeach(ObjectManager.mRole.guildInfo.impeachNum, ObjectManager.mRole.guildInfo.impeachState);
            HideGuildResponceImpeach();
        }
    }

    private void OnClickImpeachImpeachBtn()
    {
        // Without enough gold for the configured cost nothing further happens here; with enough, a
        // confirmation leads to QueryGuildImpeachOpen.
        if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_Gold, GameConfigManager.GetIntVal("GuildImpeachCost")))
        {
            SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetUIString("GuildInfoPanel_Tips_ImpeachSure"), PromptType.Style.CANCEL_OK, QueryGuildImpeachOpen);
        }
    }

    private void QueryGuildImpeachOpen(PromptType data)
    {
        MessageHandler.OnLogicQueryGuildImpeachOpen();
    }

    /// <summary>
    /// 接收请求弹劾成功
    /// </summary>
    /// <param name="args"></param>
    private void OnImpeachSucess(params object[] args)
    {
        // After a successful start the panel hides and the impeachment state is requested again.
        mGuildImpeachPanel.SetActive(false);
        MessageHandler.OnLogicQueryGuildImpeachInfo();
    }
    /// <summary>
    /// 公会会长弹劾撤回
    /// </summary>
    /// <param name="args"></param>
    private void OnUnDoImpeach(params object[] args)
    {
        if (ObjectManager.mRole.guildInfo != null)
        {
            // Marks impeachment state 1 locally before requesting the state again from the server.
            ObjectManager.mRole.guildInfo.impeachState = 1;
        }
        MessageHandler.OnLogicQueryGuildImpeachInfo();
    }


    /// <summary>
    /// 收到公会弹劾状态
    /// </summary>
    /// <param name="args"></param>
    private void OnGuildImpeachState(params object[] args)
    {
        if (args == null || args.Length != 2)
        {
            return;
        }
        VarList varList = args[0] as VarList;
        if (varList == null)
        {
            return;
        }
        int offset = (int)args[1];
        // A missing guildInfo is created so the state can be stored.
        if (ObjectManager.mRole.guildInfo == null)
        {
            ObjectManager.mRole.guildInfo = new GuildInfo();
        }
        ObjectManager.mRole.guildInfo.impeachState = varList.GetInt32(offset++);
        ObjectManager.mRole.guildInfo.impeachNum = varList.GetInt32(offset++);
        RefreshGuildImpeachPanel();
    }
    #endregion

    #region 工会日志部分
    /// <summary>
    /// 看公会日志部分
    /// </summary>
    private void InitGuildLog()
    {
        if (listLog == null)
        {
            listLog = new List<GuildLogUnit>();
        }

        mGuildLogScrollRect = gameObject.FindChild<LoopScrollRect>("AllPanel/Left/GuildLogPanel/Root/TabScrollView");
        noLogGo = gameObject.FindChild("AllPanel/Left/GuildLogPanel/None");
        // Subscribes to log replies; CloseGuildLog removes the handler.
        ObjectManager.mRole.guildLogCallBack.AppendCalls(OnGuildLog);

        InitGuildLogScrollRect();
    }

    /// <summary>
    /// 关闭公会日志界面
    /// </summary>
    private void CloseGuildLog()
    {
        // Clears the scroll list, unsubscribes and empties the log list; InitGuildLog must run
        // again.
        LoopScrollManager.Clear(mGuildLogScrollRect);
        ObjectManager.mRole.guildLogCallBack.RemoveCalls(OnGuildLog);
        mGuildLogScrollRect = null;
        if (listLog != null)
        {
            listLog.Clear();
        }
    }

    /// <summary>
    /// 公会日志的滑动初始化
    /// </summary>

    private void InitGuildLogScrollRect()
    {
        // Starts with 0 rows; SetGuildLogScrollRect raises the count as pages arrive.
        LoopScrollManager.Start(mGuildLogScrollRect, 0, RefreshGuildLogItem, (item, index) =>
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_GuildLogItem, item.gameObject);
        }, () =>
        {
            return PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_GuildLogItem);
        });
    }

    /// <summary>
    /// 设置公会日志的滑动列表
    /// </summary>

    private void SetGuildLogScrollRect(int count)
    {
        // A count of 0 shows the placeholder and clears cells; otherwise the count is set, rows
        // redrawn and the placeholder hidden.
        if (count == 0)
        {
            noLogGo.SetActive(true);
            mGuildLogScrollRect.ClearCells();
        }
        else
        {
            mGuildLogScrollRect.totalCount = count;
            LoopScrollManager.RefreshData(mGuildLogScrollRect);
            noLogGo.SetActive(false);
        }
    }
    /// <summary>
    /// 刷新公会日志条目
    /// </summary>
    /// <param name="go">游戏物件</param>
    /// <param name="index">索引号</param>
    /// <param name="bRefresh">是否是刷新</param>
    private void RefreshGuildLogItem(GameObject item, int index, bool bRefresh)
    {
        item.GetComponent<GuildItemLog>().Init();
        // Each pooled row is reinitialized, then filled with the entry and its index.
        item.GetComponent<GuildItemLog>().UpdateLogItem(listLog[index],index);               // 设置显示
        // A page value of 0 from the server stops further requests.
        if (logPage == 0)
        {
            return;
        }
        // Requests the next page near the end of loaded rows. Example: 20 per page and 1 request
        // sent give 20 - 3 = 17, so drawing index 18 requests more and raises logCount to 2.
        if (index > logQueryCount * logCount - 3)
        {
            if (MessageHandler.OnLogicQueryGuildLog(logPage))
            {
                ++logCount;
            }

        }
    }
    /// <summary>
    /// 显示日志
    /// </summary>
    private void ShowGuildLog()
    {
        // Resets to -1 to request the first page; logCount rises only when the request was
        // actually sent.
        logPage = -1;
        if (MessageHandler.OnLogicQueryGuildLog(logPage))
        {
            ++logCount;
        }
    }

    /// <summary>
    /// Called by every tab action except Log, so returning to the log tab starts from the first
    /// page.
    /// </summary>
    private void OnHideGuildLog()
    {
        if (mGuildLogScrollRect != null)
        {
            mGuildLogScrollRect.ClearCells();
        }
        if (listLog != null)
        {
            listLog.Clear();
        }
        logPage = -1;
        logCount = 0;
    }

    /// <summary>
    /// 收到公会日志
    /// </summary>
    /// <param name="args"></param>
    private void OnGuildLog(params object[] args)
    {
        if (args == null || args.Length != 2)
        {
            return;
        }
        VarList varList = args[0] as VarList;
        if (varList == null)
        {
            return;
        }
        if (listLog == null)
        {
            return;
        }
        int offset = (int)args[1];
        // The page value from the reply header replaces logPage and drives RefreshGuildLogItem's
        // paging.
        logPage = varList.GetInt32(offset++);
        int logEntryCount = varList.GetInt32(offset++);
        // Three fields per entry: type, time, content; entries are appended, and the scroll
        // updates only when entries arrived.
        if (logEntryCount > 0)
        {
            for (int i = 0; i < logEntryCount; ++i)
            {
                GuildLogUnit unit = new GuildLogUnit();
                unit.type = (GuildLogType)varList.GetInt32(offset++);
                unit.time = varList.GetInt64(offset++);
                unit.content = varList.GetWideStr(offset++);
                listLog.Add(unit);
            }
            SetGuildLogScrollRect(listLog.Count);
        }
    }
    #endregion

    #region 公会响应弹劾
    private void InitGuildResponceImpeach()
    {
        GuildResponceImpeachPanel = gameObject.FindChild("AllPanel/Extra/GuildResponceImpeachPanel");
        textCaptainName = gameObject.FindChild<Text>("Root/textCaptainName", GuildResponceImpeachPanel);
        textInitiator = gameObject.FindChild<Text>("Root/textInitiator", GuildResponceImpeachPanel);
        textResponseNum = gameObject.FindChild<Text>("Root/textResponseNum", GuildResponceImpeachPanel);
        textLastTime = gameObject.FindChild<Text>("Root/textLastTime", GuildResponceImpeachPanel);
        btnImpeachCancel = gameObject.FindChild<Button>("Root/btnImpeachCancel", GuildResponceImpeachPanel);
        btnImpeachReponse = gameObject.FindChild<Button>("Root/btnImpeachReponse", GuildResponceImpeachPanel);
        btnReponseCanel = gameObject.FindChild<Button>("Root/btnReponseCancel", GuildResponceImpeachPanel);


        // The cancel-impeach button is for the initiator; respond and cancel-response are for
        // other members.
        btnImpeachCancel.BindButton(OnClickImpeachCanelBtn);
        btnImpeachReponse.BindButton(OnClickReponseBtn);
        btnReponseCanel.BindButton(OnClickCanelReponseBtn);

        GuildResponceImpeachPanel.FindChild<Button>("btnClose").BindButton(() =>
        {
            GuildResponceImpeachPanel.SetActive(false);
        }, UIBase.ButtonAniType.shake);

        // Tapping the panel background hides it.
        GuildResponceImpeachPanel.GetComponent<Button>().BindButton(() =>
        {
            GuildResponceImpeachPanel.SetActive(false);
        }, UIBase.ButtonAniType.none);
    }

    private void ShowGuildResponceImpeach()
    {
        // Only requests progress; OnResponseImpeachInfoCallBack shows the panel when time remains.
        MessageHandler.OnLogicQueryGuildImpeachProgressInfo();
    }

    private void HideGuildResponceImpeach()
    {
        GuildResponceImpeachPanel.SetActive(false);
    }

    private void CloseGuildResponceImpeach()
    {
        GuildResponceImpeachPanel = null;
        textCaptainName = null;
        textInitiator = null;
        textResponseNum = null;
        textLastTime = null;
        btnImpeachCancel = null;
        btnImpeachReponse = null;
        btnReponseCanel = null;
        impeachData = null;
        // Stops the impeachment countdown started in RefreshReponceImpeachUI.
        TimerManager.Destroy("UpdateImpeachTimeDown");
    }
    /// <summary>
    /// 刷新响应弹劾界面
    /// </summary>
    private void RefreshReponceImpeachUI()
    {
        bool bCaptain = false;
        //不管是不是会长先判断是否是发起人
        if (ObjectManager.mRole != null)
        {
            if (!string.IsNullOrEmpty(impeachData.initiator) && !string.IsNullOrEmpty(ObjectManager.mRole.Name))
            {
                if (ObjectManager.mRole.Name.Equals(impeachData.initiator))
                {
                    bCaptain = true;
                }
                // If the own name equals the captain's, a tip is shown and the method returns
                // before showing the panel or starting the countdown.
                if (ObjectManager.mRole.Name.Equals(impeachData.captainName))
                {
                    SystemText.ShowNoneSystemText(TextManager.GetUIString("GuildInfoPanel_ImpeachNow"));
                    return;

                }
            }
        }

        // bCaptain is true when the own name equals the initiator; the initiator sees only the
        // cancel-impeach button.
        if (bCaptain)
        {
            //弹劾发起人
            btnImpeachReponse.gameObject.SetActive(false);
            btnReponseCanel.gameObject.SetActive(false);
            btnImpeachCancel.gameObject.SetActive(true);
        }
        else
        {
            btnImpeachReponse.gameObject.SetActive(true);
            btnReponseCanel.gameObject.SetActive(true);
            btnImpeachCancel.gameObject.SetActive(false);

            // Other members get the respond and cancel buttons, with cancel disabled once they
            // have already responded.
            if (impeachData.bImpeached)
            {
                btnReponseCanel.interactable = false;
            }
            else
            {
                btnReponseCanel.interactable = true;
            }
        }
        BindText(textCaptainName, impeachData.captainName);
        BindText(textInitiator, impeachData.initiator);
        BindText(textResponseNum, UtilTools.BuildConsumeString(impeachData.impeachNum, impeachData.impeachMaxNum));
        BindText(textLastTime, UtilTools.ConvertSecsToHours(impeachData.impeachLastTimer));

        // Any running countdown is destroyed before a new one starts, so only one timer with this
        // key exists.
        if (TimerManager.IsHaveTimer("UpdateImpeachTimeDown"))
        {
            TimerManager.Destroy("UpdateImpeachTimeDown");
        }
        TimerManager.AddTimerCount("UpdateImpeachTimeDown", impeachData.impeachLastTimer, UpdateResponceImpeachCountdown);
        GuildResponceImpeachPanel.SetActive(true);
    }

    private void UpdateResponceImpeachCountdown(int count, params object[] args)
    {
        BindText(textLastTime, UtilTools.ConvertSecsToHours(count));
        // When the countdown reaches 0 the panel hides and guild info and impeachment state are
        // requested again.
        if (count <= 0)
        {
            GuildResponceImpeachPanel.SetActive(false);

            MessageHandler.OnLogicQueryGuildInfo();
            MessageHandler.OnLogicQueryGuildImpeachInfo();
        }
    }

    private void OnClickImpeachCanelBtn()
    {
        // The undo request is sent only after the player confirms.
        SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetUIString("GuildInfoPanel_Tips_CanelImpeach"), PromptType.Style.CANCEL_OK, CancelImpeachEvent);
    }

    private void OnClickReponseBtn()
    {
        // ButtonCoolTimerManager limits clicks to one per second; a member who already responded
        // just closes the panel.
        if (Instance.Get<ButtonCoolTimerManager>().Click(btnImpeachReponse.gameObject, 1.0f))
        {
            if (impeachData.bImpeached)
            {
                GuildResponceImpeachPanel.SetActive(false);
                return;
            }
            MessageHandler.OnLogicQueryGuildPrespondImpeach();
        }
    }

    private void OnClickCanelReponseBtn()
    {
        GuildResponceImpeachPanel.SetActive(false);
    }
    private void CancelImpeachEvent(PromptType data)
    {
        MessageHandler.OnLogicQueryGuildImpeachUnDo();
    }
    private void OnResponseImpeachInfoCallBack(params object[] args)
    {
        if (args == null || args.Length != 2)
        {
            return;
        }
        VarList varList = args[0] as VarList;
        if (varList == null)
        {
            return;
        }
        int offset = (int)args[1];
        // Six fields in order: initiator, captain name, response count, remaining seconds,
        // required count and a responded flag where 1 means true.
        impeachData = new GuildImpeachUnit();
        impeachData.initiator = varList.GetWideStr(offset++);
        impeachData.captainName = varList.GetWideStr(offset++);
        impeachData.impeachNum = varList.GetInt32(offset++);
        impeachData.impeachLastTimer = varList.GetInt32(offset++);
        impeachData.impeachMaxNum = varList.GetInt32(offset++);
        impeachData.bImpeached = varList.GetInt32(offset++) == 1;
        // The panel is drawn only while time remains.
        if (impeachData.impeachLastTimer > 0)
        {
            RefreshReponceImpeachUI();
        }
    }

    private void OnResponseImpeachRepeatCallBack(params object[] args)
    {
        // A repeat reply also marks the member as responded, which disables the cancel-response
        // button.
        if (impeachData != null)
        {
            impeachData.bImpeached = true;
        }
        if (impeachData != null && impeachData.bImpeached)
        {
            btnReponseCanel.interactable = false;
        }
        else
        {
            btnReponseCanel.interactable = true;
        }
    }
    private void OnResponseImpeachSuccessCallBack(params object[] args)
    {
        if (impeachData != null)
        {
            impeachData.bImpeached = true;
        }
        if (impeachData != null && impeachData.bImpeached)
        {
            btnReponseCanel.interactable = false;
        }
        else
        {
            btnReponseCanel.interactable = true;
        }
        // After a successful response the progress is requested again so the count updates.
        MessageHandler.OnLogicQueryGuildImpeachProgressInfo();
    }
    #endregion

    #region 公会商店选择界面
    private void InitGuildShopSelect()
    {
        listGuildGuildShopItems = new List<GuildShopItem>();
        curSelectShopItems = new List<string>();
        lastSelectShopItems = new List<string>();

        subShopItemSelect = gameObject.FindChild("AllPanel/Extra/ShopSelectPanel");
        shopSelectItemParent = gameObject.FindChild<Transform>("BG/Middle/Up/Scroll View/Viewport/Content", subShopItemSelect);
        textShopMaxCount = gameObject.FindChild<Text>("BG/Middle/Down/TimesStr/Value", subShopItemSelect);
        textShopSelectCost = gameObject.FindChild<Text>("BG/Middle/Down/ConsumeStr/Value", subShopItemSelect);
        masterGo = gameObject.FindChild("BG/Middle/Down", subShopItemSelect);
        // Release checks count, capital and change before sending; see
        // OnClickShopSelectReleaseBtn.
        gameObject.FindChild<Button>("BG/Middle/Down/ReleaseBtn", subShopItemSelect).BindButton(OnClickShopSelectReleaseBtn, UIBase.ButtonAniType.shake);
        subShopItemSelect.GetComponent<Button>().BindButton(HideGuildShopSelect);
        gameObject.FindChild<Button>("CloseBtn", subShopItemSelect).BindButton(HideGuildShopSelect);
    }

    private void CloseGuildShopSelect()
    {
        if (listGuildGuildShopItems != null && listGuildGuildShopItems.Count > 0)
        {
            for (int i = 0; i < listGuildGuildShopItems.Count; ++i)
            {
                listGuildGuildShopItems[i].Close();
            }
            listGuildGuildShopItems.Clear();
        }
        if (lastSelectShopItems != null)
        {
            lastSelectShopItems.Clear();
        }
    }
    private void ShowGuildShopSelect()
    {
        // Both lists are emptied so OnS2CShopSelectList can fill them fresh from the server's
        // selection.
        curSelectShopItems.Clear();
        lastSelectShopItems.Clear();
        MessageHandler.OnLogicGuildShopSelectList();
        // Only positions 1 or lower see the release area.
        RefreshSelectShopMasterGo();
    }
    private void HideGuildShopSelect()
    {
        subShopItemSelect.SetActive(false);
    }
    /// <summary>
    /// 刷新商店选择界面显示
    /// </summary>
    private void RefreshShopSelectItems(List<string> openList = null)
    {
        // Item IDs come from the shop template; the first call creates one pooled row per ID.
        string[] itemArr = TemplateManager.GetTemplateData<GuildShopData>().GetItemIDArr();
        if (itemArr != null)
        {
            if (listGuildGuildShopItems.Count == 0)
            {
                GuildShopItem item = null;
                for (int i = 0; i < itemArr.Length; ++i)
                {
                    item = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_GuildShopItem).GetComponent<GuildShopItem>();
                    item.Init();
                    item.guildInfoPanel = this;
                    item.transform.AttachTo(shopSelectItemParent);
                    listGuildGuildShopItems.Add(item);
                }
            }
            // Each row gets a new unit holding only the item ID, with the second flag true when
            // that ID is in openList.
            for (int i = 0; i < listGuildGuildShopItems.Count; ++i)
            {
                GuildShopUnit unit = new GuildShopUnit();
                unit.itemID = itemArr[i];
                if (openList != null && openList.Contains(itemArr[i]))
                {
                    listGuildGuildShopItems[i].Open(new object[] { unit, true, false });
                }
                else
                {
                    listGuildGuildShopItems[i].Open(new object[] { unit, false, false });
                }
            }
        }
    }
    /// <summary>
    /// 刷新最大项显示数量
    /// </summary>
    private void RefreshShopMaxCount(bool bLevelChange = false)
    {
        // The template is reloaded when the level changed or none is cached; otherwise the cached
        // one is reused.
        if (bLevelChange || guildShopTpl == null)
        {
            guildShopTpl = TemplateManager.GetTemplateData<GuildMutualTimesData>().GetTemplate(ObjectManager.mRole.guildInfo.level);
        }
        if (guildShopTpl != null)
        {
            // Shows the selected count against the maximum, for example 2 and 4 passed to
            // BuildConsumeString.
            BindText(textShopMaxCount, UtilTools.BuildConsumeString(curSelectShopItems.Count, guildShopTpl.ShopMaxCount));
            BindText(textShopSelectCost, guildShopTpl.ShopSelectCost.ToString());
        }
    }
    /// <summary>
    /// 刷新物品列表上边公会战长刷新
    /// </summary>
    private void RefreshSelectShopMasterGo()
    {
        masterGo.SetActive((ObjectManager.mRole.miGuildPosition <= 1));
    }
    /// <summary>
    /// 选择完成点击发布
    /// </summary>
    private void OnClickShopSelectReleaseBtn()
    {
        // Release requires exactly ShopMaxCount selections, enough guild capital for
        // ShopSelectCost, and a selection different from the server's last one.
        if (curSelectShopItems != null && guildShopTpl != null && curSelectShopItems.Count == guildShopTpl.ShopMaxCount)
        {
            if (ObjectManager.mRole.guildInfo.guildCapital >= guildShopTpl.ShopSelectCost)
            {
                // CheckListChange returns true for an unchanged list, so only a changed list is
                // sent.
                if (!CheckListChange())
                {
                    MessageHandler.OnLogicApplyGuildShopSelectList(curSelectShopItems);
                    HideGuildShopSelect();
					// Guild info is requested after sending so capital and shop state update.
					MessageHandler.OnLogicQueryGuildInfo();
                }
                else
                {
                    SystemText.ShowNoneSystemText(TextManager.GetUIString("GuildInfoItemEqual"));
                }
            }
            else
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("GuildInfoMoneyLess"));
            }
        }
        else
        {
            // Shows how many selections are missing. Example: max 4 with 2 selected shows 2.
            SystemText.ShowNoneSystemText(string.Format(TextManager.GetUIString("GuildInfoPanel_SelectShopItemCountLess"), guildShopTpl.ShopMaxCount - (curSelectShopItems.Count)));
        }

    }

    public void OnS2CShopSelectList(List<string> list)
    {
        if (list == null || listGuildGuildShopItems == null)
        {
            return;
        }
        RefreshShopSelectItems(list);
        // The server's selection seeds both the baseline and the working list before the panel
        // opens.
        for (int i = 0; i < list.Count; ++i)
        {
            lastSelectShopItems.Add(list[i]);
            curSelectShopItems.Add(list[i]);
        }
        RefreshShopMaxCount();
        subShopItemSelect.SetActive(true);
    }

    /// <summary>
    /// 移除一个选中的Item
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool RemoveShopSelectItem(string id)
    {
        // Removing an ID not in the list returns false and changes nothing.
        if (curSelectShopItems != null && curSelectShopItems.Contains(id))
        {
            curSelectShopItems.Remove(id);
            RefreshShopMaxCount();
            return true;
        }

        return false;
    }
    /// <summary>
    /// 添加一个选中的ITEM;
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool AddShopSelectItem(string id)
    {
        // Adds only a new ID while below the maximum; a duplicate or full list both show the
        // max-count message.
        if (curSelectShopItems != null && !curSelectShopItems.Contains(id) && curSelectShopItems.Count < guildShopTpl.ShopMaxCount)
        {
            curSelectShopItems.Add(id);
            RefreshShopMaxCount();
            return true;
        }
        SystemText.ShowNoneSystemText(TextManager.GetUIString("GuildShopSlectItemCountMax"));

        return false;
    }
    /// <summary>
    /// 检查列表是否与上次相同
    /// </summary>
    /// <returns>列表未改变返回true</returns>
    private bool CheckListChange()
    {
        // True when both lists have the same size and every old ID is in the new list. Example:
        // old [a, b] and new [b, a] give true; old [a, b] and new [a, c] give false.
        bool result = true;
        if (lastSelectShopItems.Count == curSelectShopItems.Count)
        {
            for (int i = 0; i < lastSelectShopItems.Count; ++i)
            {
                result &= curSelectShopItems.Contains(lastSelectShopItems[i]);
            }
            return result;
        }
        return false;
    }
    #endregion
    #endregion

    protected override void OnInit()
    {
        base.OnInit();

        // The close button hides the panel; OnClose handles teardown.
        BindButton("BG_Closed/ClosedBtn", HideSelf, UIBase.ButtonAniType.shake);
        mImgTabActive = gameObject.FindChild<Transform>("AllPanel/Right/ActiveTabImg");
        mImgTabActive.gameObject.SetActive(true);
        textCallHelpChance = gameObject.FindChild<Text>("AllPanel/Left/InfoPanel/CallHelpChance");
        mInfoPanel = gameObject.FindChild("AllPanel/Left/InfoPanel");
        mApplyPanel = gameObject.FindChild("AllPanel/Left/ApprovalPanel");
        mShopPanel = gameObject.FindChild("AllPanel/Extra/ShopPanel");
        mSkillPanel = gameObject.FindChild("AllPanel/Left/SkillPanel");
        mActivityPanel = gameObject.FindChild("AllPanel/Left/ActivityPanel");
        mTabApply = gameObject.FindChild("AllPanel/Right/TabGrid/Approval");
        helpPanel = gameObject.FindChild("AllPanel/Extra/HelpPanel");
        textHelpContent = gameObject.FindChild<Text>("Image/TipText", helpPanel);
        btnCallHelp = gameObject.FindChild<Button>("AllPanel/Left/InfoPanel/CallHelp");
        btntTabInfo = gameObject.FindChild<Button>("AllPanel/Right/TabGrid/Info");
        btnTabActivity = gameObject.FindChild<Button>("AllPanel/Right/TabGrid/Activity");
        btnTabApply = gameObject.FindChild<Button>("AllPanel/Right/TabGrid/Approval");
        btnTabSkill = gameObject.FindChild<Button>("AllPanel/Right/TabGrid/Skill");
        btnTabLog = gameObject.FindChild<Button>("AllPanel/Right/TabGrid/Log");
        // Tab actions are built after the tab buttons and panels are found, because each ToggleTab
        // captures them.
        mTabActions = InitTabsDic();

        helpPanel.GetComponent<Button>().BindButton(() =>
        {
            if (helpPanel != null)
            {
                helpPanel.SetActive(false);
            }
        }, UIBase.ButtonAniType.shake);

        helpPanel.FindChild<Button>("btnClose").BindButton(() =>
        {
            if (helpPanel != null)
            {
                helpPanel.SetActive(false);
            }
        }, UIBase.ButtonAniType.shake);


        // RefreshFuncBtn uses btnCallHelp and textCallHelpChance found above; pools are created
        // before InitPanels so lists can pop rows; callbacks and property bindings come last, once
        // the fields they write are initialized.
        RefreshFuncBtn();
        CreateUIItemPool();
        InitPanels();
        ResgitCallBack();
        BindRoleProp();
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // showParams[0] is a boxed int mode; with no parameters the info tab opens.
        if (showParams.Length > 0)
        {
            int curMode = (int)showParams[0];
            // Any mode other than 0 requests guild info; mode 0 relies on the info tab's
            // ShowGuildInfo for that.
            if (curMode != 0)
            {
                MessageHandler.OnLogicQueryGuildInfo();
            }
            // Modes 0 to 4 call the matching tab action; modes 6 to 9 open a sub-panel over the
            // info tab; mode 5 or above 9 matches no branch.
            if (curMode < 5)
            {
                mTabActions[curMode]();
            }
            else if (curMode == 6)//弹劾部分
            {
                OnClickGuildImpeachBtn();
                mTabActions[0]();
            }
            else if (curMode == 7)//公会捐献
            {
                ShowGuildDonate();
                mTabActions[0]();
            }
            else if (curMode == 8)//公会商店
            {
                ShowGuildShop();
                mTabActions[0]();
            }
            else if (curMode == 9)//公会活动
            {
                ShowGuildActivity();
                mTabActions[0]();
            }
        }
        else
        {
            mTabActions[0]();
        }
    }

    protected override void OnClose(bool pushSelf)
    {
        // Callbacks and property bindings are removed first so later replies do not reach sections
        // being torn down; pools are destroyed last, after sections have returned their rows.
        base.OnClose(pushSelf);
        UnResgitCallBack();
        UnBindRoleProp();
        CloseGuildMemeber();
        CloseGuildApply();
        CloseGuildShop();
        CloseGuildInfo();
        CloseBuyItemPanel();
        CloseGuildActivity();
        CloseGuildDonate();
        CloseGuildDeclaration();
        CloseGuildLog();
        CloseGuildResponceImpeach();
        CloseGuildBossEnter();
        ClearRedPoint();
        CloseGuildSkill();
        CloseGuildAssist();
        CloseGuildAssistRank();
        CloseGuildAssistSelect();
        CloseGuildShopSelect();
        CloseGuildImpeach();
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_GuildMemberItem);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_GuildApplyMemberItem);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_GuildLogItem);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_GuildAssistItem);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_GuildAssistRankItem);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_GuildAssistSelectItem);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_GuildShopItem);
    }

    private List<Action> InitTabsDic()
    {
        // Slots are assigned by enum value, so array positions follow GuildInfoTab order
        // regardless of the order written here.
        ToggleTab[] tabs = new ToggleTab[5];
        tabs[(int)GuildInfoTab.Info] = new ToggleTab
        {
            m_TabBtn = btntTabInfo,
            m_TabPanel = mInfoPanel,
            m_ToggleAction = () =>
            {
                SetSelect(btntTabInfo.transform);
                ShowGuildInfo();
                // Every tab except Log resets log paging when selected.
                OnHideGuildLog();
            }
        };
        tabs[(int)GuildInfoTab.Approval] = new ToggleTab
        {
            m_TabBtn = btnTabApply,
            m_TabPanel = mApplyPanel,
            m_ToggleAction = () =>
            {
                SetSelect(btnTabApply.transform);
                ShowGuildApply();
                OnHideGuildLog();
            }
        };
        tabs[(int)GuildInfoTab.Activity] = new ToggleTab
        {
            m_TabBtn = btnTabActivity,
            m_TabPanel = mActivityPanel,
            m_ToggleAction = () =>
            {
                SetSelect(btnTabActivity.transform);
                ShowGuildActivity();
                OnHideGuildLog();
            }
        };
        tabs[(int)GuildInfoTab.Skill] = new ToggleTab
        {
            m_TabBtn = btnTabSkill,
            m_TabPanel = mSkillPanel,
            m_ToggleAction = () =>
            {
                SetSelect(btnTabSkill.transform);
                ShowGuildSkill();
                OnHideGuildLog();
            }
        };
        tabs[(int)GuildInfoTab.Log] = new ToggleTab
        {
            m_TabBtn = btnTabLog,
            m_TabPanel = gameObject.FindChild("AllPanel/Left/GuildLogPanel"),
            m_ToggleAction = () =>
            {
                SetSelect(btnTabLog.transform);
                // Selecting the log tab starts paging from the first page through ShowGuildLog.
                OnClickBtnGuildLog();
            }
        };
        return BindTab(tabs);
    }
    /// <summary>
    /// 检测是否可以使用驻地
    /// </summary>
    /// <returns></returns>
    public bool CheckCanGetInStation()
    {
        // Compares the guild level with the configured minimum; when the level is lower or no role
        // exists a message shows the level needed.
        int Level = UtilTools.IntParse(GameConfigManager.GetConfigDataById("OpenStationGuildLevel"));
        if (ObjectManager.mRole != null && ObjectManager.mRole.guildInfo.level >= Level)
        {
            return true;
        }

        SystemText.ShowNoneSystemText(string.Format(TextManager.GetString("GuildInfoPanel_ActivityOpenLevel"), Level));
        return false;
    }
    private void InitPanels()
    {
        // Each section finds its nodes and subscribes; InitRedPoint runs last because it can
        // request states that write to red point objects.
        InitGuildLog();
        InitBuyItemPanel();
        InitGuildDonate();
        InitGuildInfo();
        InitGuildActivity();
        InitGuildShop();
        InitGuildApply();
        InitGuildDeclaration();
        InitGuildImpeach();
        InitGuildResponceImpeach();
        InitGuildBossEnter();
        InitGuildSkill();
        InitGuildAssist();
        InitGuildAssistRank();
        InitGuildAssistSelect();
        InitGuildShopSelect();
        InitRedPoint();
    }

    private void CreateUIItemPool()
    {
        // Each template row found in the hierarchy gets its component added before the object is
        // registered as a pool prefab.
        GameObject go = gameObject.FindChild("GuildItemMember");
        if (go != null)
        {
            go.AddComponent<GuildItemMember>(); 
            PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_GuildMemberItem, go);
        }
        go = gameObject.FindChild("GuildItemApplyMember");
        if (go != null)
        {
            go.AddComponent<GuildItemApplyMember>(); 
            PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_GuildApplyMemberItem, go);
        }
        go = gameObject.FindChild("GuildItemLog");
        if (go != null)
        {
            go.AddComponent<GuildItemLog>(); 
            PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_GuildLogItem, go);
        }
        go = gameObject.FindChild("AssistItem");
        if (go != null)
        {
            go.AddComponent<GuildAssistItem>();
            PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_GuildAssistItem, go);
        }
        go = gameObject.FindChild("AssistRankItem");
        // Rank rows get no component; RefreshGuildAssistRankItem fills them by child lookups.
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_GuildAssistRankItem, go);

        go = gameObject.FindChild("AssistSelectItem");
        go.AddComponent<GuildAssistSelectItem>();
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_GuildAssistSelectItem, go);

        go = gameObject.FindChild("GuildShopItem");
        go.AddComponent<GuildShopItem>();
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_GuildShopItem, go);
    }

    private void OnGuildTABChange()
    {
        // The approval tab shows only for positions 1 or lower.
        if (ObjectManager.mRole.miGuildPosition <= 1)
        {
            mTabApply.SetActive(true);
        }
        else
        {
            mTabApply.SetActive(false);
        }
    }

    private void ResgitCallBack()
    {
        // Each AppendCalls here has a matching RemoveCalls in UnResgitCallBack; a new handler
        // needs both.
        ObjectManager.mRole.guildInfoCallBack.AppendCalls(OnGuildInfo);
        ObjectManager.mRole.guildMemberInfoCallBack.AppendCalls(OnGuildMemberList);
        ObjectManager.mRole.guildApplyerListCallBack.AppendCalls(OnGuildApplyerList);
        ObjectManager.mRole.guildAcceptApplyerCallBack.AppendCalls(OnAcceptApplyer);
        ObjectManager.mRole.guildRefuseApplyerCallBack.AppendCalls(OnRefuseApplyer);
        ObjectManager.mRole.guildNoticeModifyCallBack.AppendCalls(OnGuildNoticeModify);
        ObjectManager.mRole.guildDeclarationCallBack.AppendCalls(OnGuildDeclarationModify);

        ObjectManager.mRole.quitGuildSuccessCallBack.AppendCalls(OnQuitGuild);
        ObjectManager.mRole.guildFireMemberCallBack.AppendCalls(OnFireGuildMember);
        ObjectManager.mRole.guildMemberUpAndDownPositionCallBack.AppendCalls(OnUpOrDownMemberGuildPosition);
        ObjectManager.mRole.guildShopListCallBack.AppendCalls(OnGuildShopList);
        ObjectManager.mRole.guildBuyShopItemCallBack.AppendCalls(OnBuyGuildShopItem);
        ObjectManager.mRole.guildCaptainTransferCallBack.AppendCalls(OnCaptainTransfer);
        // guildDonateCallBack carries donation state, while guildDonateSuccessCallBack below
        // carries the successful donation result.
        ObjectManager.mRole.guildDonateCallBack.AppendCalls(OnGuildDonateState);

        ObjectManager.mRole.guildImpeachStateInfoCallBack.AppendCalls(OnGuildImpeachState);

        ObjectManager.mRole.guildDonateSuccessCallBack.AppendCalls(OnGuildDonate);

        ObjectManager.mRole.guildResponseImpeachInfoCallBack.AppendCalls(OnResponseImpeachInfoCallBack);
        ObjectManager.mRole.guildResponseImpeachRepeatCallBack.AppendCalls(OnResponseImpeachRepeatCallBack);
        ObjectManager.mRole.guildResponseImpeachSuccessCallBack.AppendCalls(OnResponseImpeachSuccessCallBack);

        ObjectManager.mRole.guildOpenImpeachSuccessCallBack.AppendCalls(OnImpeachSucess);
        ObjectManager.mRole.guildUndoImpeachSuccessCallBack.AppendCalls(OnUnDoImpeach);
        ObjectManager.mRole.guildActivityStateCallBack.AppendCalls(RefreshBossActivityItem);
        ObjectManager.mRole.guildDestineCallBack.AppendCalls(OnActivityDestineCallBack);
    }

    private void UnResgitCallBack()
    {
        ObjectManager.mRole.guildInfoCallBack.RemoveCalls(OnGuildInfo);
        ObjectManager.mRole.guildMemberInfoCallBack.RemoveCalls(OnGuildMemberList);
        ObjectManager.mRole.guildApplyerListCallBack.RemoveCalls(OnGuildApplyerList);
        ObjectManager.mRole.guildAcceptApplyerCallBack.RemoveCalls(OnAcceptApplyer);
        ObjectManager.mRole.guildRefuseApplyerCallBack.RemoveCalls(OnRefuseApplyer);
        ObjectManager.mRole.guildNoticeModifyCallBack.RemoveCalls(OnGuildNoticeModify);
        ObjectManager.mRole.guildDeclarationCallBack.RemoveCalls(OnGuildDeclarationModify);

        ObjectManager.mRole.quitGuildSuccessCallBack.RemoveCalls(OnQuitGuild);
        ObjectManager.mRole.guildFireMemberCallBack.RemoveCalls(OnFireGuildMember);
        ObjectManager.mRole.guildMemberUpAndDownPositionCallBack.RemoveCalls(OnUpOrDownMemberGuildPosition);
        ObjectManager.mRole.guildShopListCallBack.RemoveCalls(OnGuildShopList);
        ObjectManager.mRole.guildBuyShopItemCallBack.RemoveCalls(OnBuyGuildShopItem);
        ObjectManager.mRole.guildCaptainTransferCallBack.RemoveCalls(OnCaptainTransfer);
        ObjectManager.mRole.guildDonateCallBack.RemoveCalls(OnGuildDonateState);

        ObjectManager.mRole.guildImpeachStateInfoCallBack.RemoveCalls(OnGuildImpeachState);

        ObjectManager.mRole.guildDonateSuccessCallBack.RemoveCalls(OnGuildDonate);

        ObjectManager.mRole.guildResponseImpeachInfoCallBack.RemoveCalls(OnResponseImpeachInfoCallBack);
        ObjectManager.mRole.guildResponseImpeachRepeatCallBack.RemoveCalls(OnResponseImpeachRepeatCallBack);
        ObjectManager.mRole.guildResponseImpeachSuccessCallBack.RemoveCalls(OnResponseImpeachSuccessCallBack);

        ObjectManager.mRole.guildOpenImpeachSuccessCallBack.RemoveCalls(OnImpeachSucess);
        ObjectManager.mRole.guildUndoImpeachSuccessCallBack.RemoveCalls(OnUnDoImpeach);
        ObjectManager.mRole.guildActivityStateCallBack.RemoveCalls(RefreshBossActivityItem);
        ObjectManager.mRole.guildDestineCallBack.RemoveCalls(OnActivityDestineCallBack);
    }

    private void BindRoleProp()
    {
        // GuildName is bound only when the role is in a guild; UnBindRoleProp unbinds it
        // regardless.
        BindPropManager.BindProp(ObjectManager.mRole, "GuildPosition", OnPlayerGuildPostChanged, false);
        if (ObjectManager.mRole.IsJionGuild())
        {
            BindPropManager.BindProp(ObjectManager.mRole, "GuildName", OnGuildNameChanged, true);
        }
        BindPropManager.BindProp(ObjectManager.mRole, "GuildCallNum", RegistNationCallLeftNum, true);

    }

    private void UnBindRoleProp()
    {
        BindPropManager.UnBindProp(ObjectManager.mRole, "GuildPosition", OnPlayerGuildPostChanged);
        BindPropManager.UnBindProp(ObjectManager.mRole, "GuildName", OnGuildNameChanged);
        BindPropManager.UnBindProp(ObjectManager.mRole, "GuildCallNum", RegistNationCallLeftNum);
    }

    private void RegistNationCallLeftNum(IGameSceneObject sceneObj)
    {
        int guildNum = 0;
        sceneObj.QueryPropInt("GuildCallNum", ref guildNum);
        // Remaining calls are the configured total minus used calls. Example: total 3 and 1 used
        // show 2.
        textCallHelpChance.text = string.Format(TextManager.GetString("CallHelp_GuildChance"), GameConfigManager.GetIntVal("GuildHelpCampTotleChance") - guildNum);
    }

    private void OnGuildNameChanged(IGameSceneObject sceneObj)
    {
        string name = string.Empty;
        ObjectManager.mRole.mDataObject.QueryPropWideStr("GuildName", ref name);
        // An empty guild name closes this panel and opens the guild list, hiding any open copy
        // first.
        if (string.IsNullOrEmpty(name))
        {

            if (UIManager.HasPanel<GuildListPanel>())
            {
                UIManager.HidePanel(UIManager.GetPanelScript<GuildListPanel>());
            }
            HideSelf();
            UIManager.CreatePanel<GuildListPanel>();
        }
    }

    public void ShowHelpPanel(string content)
    {
        BindText(textHelpContent, TextManager.GetUIString(content));
        helpPanel.SetActive(true);
    }

    private void SetSelect(Transform tab)
    {
        // The arrow moves under the chosen tab as its first child, then tweens its anchored x to 9
        // over 0.1 seconds.
        mImgTabActive.AttachTo(tab);
        mImgTabActive.SetAsFirstSibling();
        mImgTabActive.GetComponent<RectTransform>().DOAnchorPosX(9f, 0.1f);
    }

    private void RefreshFuncBtn()
    {
        // Stores the own name in the field that OnBuyGuildShopItem uses to find the own member
        // row.
        ObjectManager.mRole.mDataObject.QueryPropWideStr("Name", ref playerName);
        // The captain gets the call-help button and remaining-count label; everyone else gets the
        // impeach button.
        bool bCaptain = playerName.Equals(ObjectManager.mRole.guildInfo.captainName);
        textCallHelpChance.gameObject.SetActive(bCaptain);
        if (bCaptain)
        {
            btnCallHelp.gameObject.FindChild<Text>("Text").text = TextManager.GetUIString("TeamSummon");
            btnCallHelp.BindButton(OnClickCallHelpBtn);
        }
        else
        {
            btnCallHelp.gameObject.FindChild<Text>("Text").text = TextManager.GetUIString("GuildInfoPanel_Impeach");
            btnCallHelp.BindButton(OnClickGuildImpeachBtn);
        }
    }

    private void OnClickCallHelpBtn()
    {
        int guildNum = 0;
        ObjectManager.mRole.mDataObject.QueryPropInt("GuildCallNum", ref guildNum);
        // No remaining calls shows a message and stops before the cooldown check.
        if (GameConfigManager.GetIntVal("GuildHelpCampTotleChance") - guildNum <= 0)
        {
            SystemText.ShowMsgTips(string.Format(TextManager.GetString("CallHelp_NoChance")),
                  PromptType.Style.OK);
            return;
        }
        // A remaining cooldown on skill ID 220 blocks the call and shows the remaining time.
        float time = ObjectManager.mRole.skillCDData.GetSkillCd(220);
        if (time > 0)
        {
            SystemText.ShowMsgTips(string.Format(TextManager.GetString("CallHelp_CD"), time),
                PromptType.Style.OK);
            return;
        }

        int cost = GameConfigManager.GetIntVal("GuildHelpCampCost");


        // The gold check runs only after the player confirms the cost; without enough gold no
        // request is sent.
        SystemPrompt.ShowMsgBox(string.Empty, string.Format(TextManager.GetString("CallHelp_GuildCost"), cost), PromptType.Style.CANCEL_OK, (PromptType args1) =>
        {
            if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_Gold, cost))
                MessageHandler.OnLogicRequestCallHelp(CallTypeDefine.CALL_TYPE_GUILD_OFFICE);
        });
    }

    private void OnClickGuildImpeachBtn()
    {
        if (ObjectManager.mRole == null)
        {
            return;
        }
        // Position 0 shows the cannot-impeach-self tip; every other position requests the
        // impeachment state.
        if (ObjectManager.mRole.miGuildPosition != 0)
        {
            MessageHandler.OnLogicQueryGuildImpeachInfo();
        }
        else
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("GuildInfoPanel_Tip_ImpeachSelf"));
        }
    }
}
