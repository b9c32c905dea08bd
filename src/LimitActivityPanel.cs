/*
 * Runs a panel for time-limited activities: one tab button per limit activity, and a middle area
 * that shows one of three views (princess wish for id 16, the wish wheel for id 17, and an award
 * list for every other id). OnOpen asks the server for the activity list and subscribes to
 * MessageHandler events. ShowActivityListCallBack then builds the buttons and picks a starting
 * activity, and ShowActivityAwardCallBack fills the award list whenever award data arrives. The
 * wish and princess views are built lazily the first time ids 17 or 16 are selected, and their
 * server replies come back through role callbacks or the public Princess* methods. OnHide undoes
 * the subscriptions and returns pooled objects, and OnClose also destroys the pools.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Galletro.Client.Core.Util;

/// <summary>
/// Fields for the wish wheel and princess views stay null until OnInitPrayPanel or InitPrincesPanel
/// runs, so code touching them is reached only after id 17 or 16 has been selected.
/// </summary>
public class LimitActivityPanel : PanelLogic
{

    //关闭按钮
    private Button closeBtn;
    //帮助按钮
    private Button helpbtn;
    //福利界面
    private GameObject welfareObj;
    private UGUISprite title;
    //存储限时活动tab页相关内容的列表
    private List<Action> activityList;
    private GameObject welfareItem;
    //标签页容器
    private Transform btnContainer;
    //存储福利内容的字典
    private Dictionary<int, WelfareItem> itemList;
    //红点列表
    private Dictionary<int, GameObject> redPointDic;
    //开服活动列表
    private Dictionary<int, GameObject> btnList;
    /// <summary>
    /// Selection highlight that is reparented under whichever tab button is selected and returned
    /// to the panel root in OnHide.
    /// </summary>
    private Transform btnSelect;
    private Transform itemContainer;
    //公主界面
    private GameObject PrincessMiddle;
    //祈愿界面
    private GameObject WishMiddle;
    //福利界面
    private GameObject WelfareMiddle;
    //活动描述
    private Text activityDes;
    //总进度
    private Text progress;
    private Button princessHelpBtn;
    private Button wishHelpBtn;
    private Button welfareHelpBtn;
    private Text surplusTime;
    //tab标题
    private Text tab01;
    private Text tab02;
    private LoopVerticalScrollRect LoopScrollRect;
    //当前选中的标签
    private int selectID = 0;
    //存储tab数组
    private ToggleTab[] tabs;
    /// <summary>
    /// Activity whose awards are shown; it is null until the first ShowActivityAwardCallBack, and
    /// the sort, the cell fill and both tab actions read it.
    /// </summary>
    private WelfareInfo curSelectWelfareInfo;
    /// <summary>
    /// Number of wheel slots and highlight frames; the frames are looked up as Selected01 to
    /// Selected12.
    /// </summary>
    private int poolCapacity = 12;
    private Button oneTimeBtn;
    private Button tenTimeBtn;
    private Button exchangeBtn;
    private Text totalScoreLab;
    private Text oncePrice;
    private Text tenPrice;
    private Text oneTimeBtnText;
    private Text tenTimeBtnText;
    private RectTransform pointTrans;
    /// <summary>
    /// Pointer z angle captured when a single wish is sent; the spin target in WishCallback is
    /// built on top of it.
    /// </summary>
    private float offset = 0f;
    /// <summary>
    /// Degrees per wheel slot, 360 divided by the pool size, for example 12 items give 30.
    /// </summary>
    private float interval;//分度尺上最小单元的角度
    private List<CRoleObject.WishAwardItemInfo> awardPools;//道具池
    private List<NormalItem> itemInsList;
    private bool canWish = false;//抽奖动画播放中不能重复请求抽奖
    private GameObject[] highlights;//道具框高亮
    /// <summary>
    /// Holds Wish and is handed to the reward panel together with each draw result.
    /// </summary>
    private Action<int> wishFunc;
    private GameObject bestAwardEffectPrefab = null;
    private List<GameObject> bestAwardEffectList;
    private bool isOpenedWishPanel = false;
    private GameObject countDownObj;
    private GameObject announceSoonObj;
    private GameObject playersObj;
    private GameObject myAwardsObj;
    private GameObject notBuyTipObj;
    private Button buyWishBtn;
    private Button notBuyBtn;
    private Button getAwardBtn;
    private Button hadGotAwardBtn;
    private Text participationTxt;
    private Text needCount;
    private Text myCount;
    private Text countDownTxt;
    private Transform awardContent;
    private Image awardItemImg;
    private Text totalBuyCount;
    private Text LuckText;
    private Text BasicText;
    private Text priceTxt;
    public LoopVerticalScrollRect mLoopScrollRect;
    /// <summary>
    /// Purchase cap for princess wish, taken from needNum and used as the maximum in the purchase
    /// prompt.
    /// </summary>
    private int maxBuyCount;
    private int price;
    private int myBuyCount;
    private int luckyAward;
    private string[] players;
    /// <summary>
    /// Format templates read from the label text in InitPrincesPanel before the first string.Format
    /// overwrites the labels.
    /// </summary>
    private string tempNeedStr;
    private string tempMyCountStr;
    private string tempTotalBuyStr;
    private GameObject playAawrd;
    /// <summary>
    /// Claim state from PrincessWishInfo; the value 2 is treated as already claimed.
    /// </summary>
    private int getAwardState;
    /// <summary>
    /// Four slots for cumulative princess rewards, filled by PrincessWishConfigInfo and recycled in
    /// OnClosePrincePanel.
    /// </summary>
    private NormalItem[] normalItems;
    /// <summary>
    /// 标识是否已打开过公主祈愿面板
    /// </summary>
    private bool isOpened = false;

	/// <summary>
	/// The name argument is ignored and the base always receives "LimitActivityPanel".
	/// </summary>
	public LimitActivityPanel(string name):base("LimitActivityPanel")
	{
	}

    protected override void OnInit()
    {
        // Both lazy-build flags are cleared here and nowhere else, so the wish and princess views
        // are built again only after a fresh init.
        isOpened = false;
        isOpenedWishPanel = false;
        selectID = 0;
        redPointDic = new Dictionary<int, GameObject>();
        itemList = new Dictionary<int, WelfareItem>();
        btnList = new Dictionary<int, GameObject>();
        base.OnInit();
        surplusTime = gameObject.FindChild<Text>("surplusTime");

        tab01 = gameObject.FindChild<Text>("WorldRPBtn/Text");
        tab02 = gameObject.FindChild<Text>("CampRPBtn/Text");
        welfareObj = gameObject.FindChild("Tab01");

        closeBtn = gameObject.FindChild<Button>("CloseBtn");
        helpbtn = gameObject.FindChild<Button>("HelpBtn");
        btnContainer = gameObject.FindChild<Transform>("TabGrid");
        welfareItem = gameObject.FindChild("WelfareItem");
        btnSelect = gameObject.FindChild<Transform>("Tab01Selected");

        PrincessMiddle = gameObject.FindChild("PrincessMiddle");
        WishMiddle = gameObject.FindChild("WishMiddle");
        WelfareMiddle = gameObject.FindChild("WelfareMiddle");
        activityDes = gameObject.FindChild<Text>("activityDesc");
        progress = gameObject.FindChild<Text>("totalProgress");
        LoopScrollRect = gameObject.FindChild<LoopVerticalScrollRect>("WelfareMiddle/Scroll View");
        // Each middle view has its own help button, and each opens the help panel with a different
        // text key.
        princessHelpBtn = PrincessMiddle.FindChild<Button>("HelpBtn");
        wishHelpBtn = WishMiddle.FindChild<Button>("HelpBtn"); 
        welfareHelpBtn = WelfareMiddle.FindChild<Button>("HelpBtn"); 
        BindButton(closeBtn, HideSelf, UIBase.ButtonAniType.shake, soundIndex: UISoundData.buttonclickSounds);
        itemContainer = gameObject.FindChild<Transform>("awardList");
        BindButton(princessHelpBtn, () =>
        {
            UIManager.CreatePanel<HelpPromotePanel>(true, "PrincessWishPanel_Help");
        }, UIBase.ButtonAniType.shake, soundIndex: UISoundData.buttonclickSounds);

        BindButton(wishHelpBtn, () =>
        {
            UIManager.CreatePanel<HelpPromotePanel>(true, "WishPanel_HelpText");
        }, UIBase.ButtonAniType.shake, soundIndex: UISoundData.buttonclickSounds);

        BindButton(welfareHelpBtn, () =>
        {
            UIManager.CreatePanel<HelpPromotePanel>(true, "BattleRank_HelpText");
        }, UIBase.ButtonAniType.shake, soundIndex: UISoundData.buttonclickSounds);
    }

    /// <summary>
    /// Shows the wish tab's red point while free wishes remain (wishLastNum above 0); it only acts
    /// once a button for id 17 exists.
    /// </summary>
    private void GetWishTimesCallBack(params object[] args)
    {
        if (redPointDic.ContainsKey(17))
        {
            redPointDic[17].SetActive(ObjectManager.mRole.wishLastNum > 0);
        }
    }

    /// <summary>
    /// 兑换次数更新回调
    /// </summary>
    /// <param name="arg1"></param>
    /// <param name="arg2"></param>
    private void BuySuccessCallback(int arg1, int arg2)
    {
        // arg1 is an award ID and arg2 its new remaining count; only cells currently shown are
        // refreshed.
        if (itemList.TryGetValue(arg1, out WelfareItem item))
        {
            item.RefreshItemLimitNum(arg2);
        }
    }

    /// <summary>
    /// 当接到活动列表回调
    /// </summary>
    private void ShowActivityListCallBack()
    {
        //初始化所有活动的按钮
        foreach (var item in MessageHandler.welfareDic)
        {
            // Entries that are not limit activities get no button, though they stay in welfareDic.
            if (!MessageDefine.IsLimitActivity(item.Key))
            {
                continue;
            }
            // Buttons come from the pool created in OnOpen from the Tab01 template and are
            // recycled in OnHide.
            GameObject btnObj = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_LimitActivityBtn);
            btnObj.SetActive(true);
            btnObj.transform.AttachTo(btnContainer);
            btnList[item.Key] = btnObj;
            Button btn = btnObj.GetComponent<Button>();
            Text btnText = btnObj.FindChild<Text>("Text");
            GameObject redPoint = btnObj.FindChild("redPoint");
            // Button state 1 means the activity has something to claim, so the red point shows.
            redPoint.SetActive(ObjectManager.mRole.dynamicActivityRecordData.GetBtnState(item.Value.ID) == 1);
            redPointDic[item.Value.ID] = redPoint;
            // The name field is comma separated and its first part is the UI string key.
            btnText.text = TextManager.GetUIString(item.Value.name.Split(',')[0]);
            // Copied into locals so each button's closure captures its own ID and name.
            int activityId = item.Value.ID;
            string btnName = item.Value.name.Split(',')[0];
            BindButton(btn, () =>
            {
                btnSelect.transform.AttachTo(btnObj.transform);
                btnSelect.FindChild<Text>("ActiveText").text = TextManager.GetUIString(btnName);
                // Makes the highlight the button's second child, so later siblings draw above it.
                btnSelect.SetSiblingIndex(1);
                MessageHandler.OnLogicRequestWelfareState(activityId);
                OpenWishAndPrincePanel(activityId);
                // Activity 5 also asks the server for its ranking; the reply is shown through
                // ShowRankMySelf.
                if (activityId == 5)
                {
                    GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY, 5, activityId);
                }
                ShowPartUI(activityId);
                // For ranking activities 10, 11 and 12 the first tab is marked selected and the
                // second is cleared.
                if (activityId == 10 || activityId == 11 || activityId == 12)
                {
                    tabs[0].m_ActiveObj.SetActive(true);
                    tabs[1].m_ActiveObj.SetActive(false);
                }
            }, UIBase.ButtonAniType.none, soundIndex: UISoundData.buttonclickSounds);
        }

        //自动选中第一个活动的按钮
        List<int> activities = MessageHandler.welfareDic.Keys.Where(key => MessageDefine.IsLimitActivity(key)).ToList();
        //请求狂欢盛宴排名
        if (activities.Count > 0 && activities[0] == 5)
        {
            // Asks for the ranking up front when activity 5 is the one selected automatically.
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY, 5, MessageHandler.welfareDic.Keys.ToList()[0]);
        }
        // A requested ID is honoured only if it exists in welfareDic and has a button; otherwise a
        // not-open message is shown and the first limit activity is used, without calling
        // OpenWishAndPrincePanel.
        if (selectID > 0)
        {
            if (MessageHandler.welfareDic.TryGetValue(selectID, out WelfareInfo welfare) && btnList.TryGetValue(selectID, out GameObject btnObj))
            {
                btnSelect.transform.AttachTo(btnObj.transform);
                btnSelect.SetSiblingIndex(1);
                btnSelect.FindChild<Text>("ActiveText").text = TextManager.GetUIString(welfare.name.Split(',')[0]);
                MessageHandler.OnLogicRequestWelfareState(selectID);
                ShowPartUI(selectID);
                if (selectID == 10 || selectID == 11 || selectID == 12)
                {
                    tabs[0].m_ActiveObj.SetActive(true);
                    tabs[1].m_ActiveObj.SetActive(false);
                }
                OpenWishAndPrincePanel(selectID);
            }
            else
            {
                // With no limit activities, activities[0] throws here and in the branch below.
                var welfareInfo = MessageHandler.welfareDic[activities[0]];
                SystemText.ShowNoneSystemText(TextManager.GetUIString("WelfareActivityNotOpen"), true);
                btnSelect.transform.AttachTo(btnList[activities[0]].transform);
                btnSelect.SetSiblingIndex(1);
                btnSelect.FindChild<Text>("ActiveText").text = TextManager.GetUIString(welfareInfo.name.Split(',')[0]);
                ShowPartUI(activities[0]);
                MessageHandler.OnLogicRequestWelfareState(activities[0]);
            }
        }
        else
        {
            var welfareInfo = MessageHandler.welfareDic[activities[0]];
            ShowPartUI(activities[0]);
            btnSelect.transform.AttachTo(btnList[activities[0]].transform);
            btnSelect.SetSiblingIndex(1);
            btnSelect.FindChild<Text>("ActiveText").text = TextManager.GetUIString(welfareInfo.name.Split(',')[0]);
            MessageHandler.OnLogicRequestWelfareState(activities[0]);
            OpenWishAndPrincePanel(activities[0]);
        }
        // Requests wish info so the wish tab's red point can be set, and registers
        // GetWishTimesCallBack for the reply.
        MessageHandler.GetWishInfo();
        ObjectManager.mRole.getWishInfoCallback.AppendCalls(GetWishTimesCallBack);
    }

    /// <summary>
    /// 打开祈愿面板或者公主祈愿面板
    /// </summary>
    /// <param name="id"></param>
    private void OpenWishAndPrincePanel(int id)
    {
        // Each sub-view is built at most once per init, guarded by its flag; other IDs do nothing
        // here.
        if (id == 17)//17代表祈愿界面
        {
            if (!isOpenedWishPanel)
            {
                OnInitPrayPanel();
                OnOpenPayPanel();
            }
        }
        else if (id == 16 && !isOpened)//16代表公主祈愿界面
        {
            InitPrincesPanel();
            OpenPricePanel();
        }
    }

    /// <summary>
    /// 回收按钮列表
    /// </summary>
    private void RecycleBtnList()
    {
        // Returns every tab button to its pool and empties the map, so the next list callback
        // builds a fresh set.
        foreach (var item in btnList)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_LimitActivityBtn, item.Value);
        }
        btnList.Clear();
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        //请求限时活动列表
        MessageHandler.OnLogicRequestWelfareList(BelongType.BELONG_TYPE_LimitActivity);

        MessageHandler.buySuccessCallBack += BuySuccessCallback;
        MessageHandler.ShowActivityListCallBack += ShowActivityListCallBack;
        MessageHandler.ShowActivityAwardCallBack += ShowActivityAwardCallBack;
        ObjectManager.mRole.dynamicActivityRecordData.RegistStateChangedCallBack(BtnStateChangedCallBack);
        // Pool templates are the Tab01 and WelfareItem objects already in the panel.
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_LimitActivityBtn, welfareObj, false);
        UIManager.CreateUIPrefabPool<WelfareItem>(PoolManagerUtils.PoolKey.Prefab_LimitActivityItem, welfareItem);
        activityList = InitLimitActivityTabDic();
        // showParams[0] must be a boxed int activity ID.
        if (showParams.Length > 0)
        {
            selectID = (int)showParams[0];
        }
    }

    protected override void OnHide()
    {
        base.OnHide();
        // Detaches the highlight before the buttons go back to the pool, so it is not pooled along
        // with its parent button.
        btnSelect.transform.AttachTo(transform);
        RecycleBtnList();
        MessageHandler.buySuccessCallBack -= BuySuccessCallback;
        MessageHandler.ShowActivityListCallBack -= ShowActivityListCallBack;
        MessageHandler.ShowActivityAwardCallBack -= ShowActivityAwardCallBack;
        ObjectManager.mRole.getWishInfoCallback.RemoveCalls(GetWishTimesCallBack);
        ObjectManager.mRole.dynamicActivityRecordData.UnRegistStateChangedCallBack(BtnStateChangedCallBack);
        PoolManagerUtils.ClearPools(PoolManagerUtils.PoolKey.Prefab_LimitActivityBtn);
        PoolManagerUtils.ClearPools(PoolManagerUtils.PoolKey.Prefab_LimitActivityItem);
        // Sub-views are torn down only if they were built during this open.
        if (isOpened)
        {
            HidePrincePanel();
        }
        if (isOpenedWishPanel)
        {
            HideWishPanel();
        }
        RecycleWelfareItem();
        LoopScrollManager.Clear(LoopScrollRect);
        // Stops the activity countdown, whose timer names all start with "surplustime_".
        TimerManager.ClearTimerWithPrefix("surplustime_");
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        // Runs the full hide cleanup again before the pools are destroyed, including the player
        // award pool the princess view creates.
        OnHide();
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_LimitActivityBtn);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_LimitActivityItem);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_PlayerAward);
    }

    /// <summary>
    /// 回收福利项
    /// </summary>
    private void RecycleWelfareItem()
    {
        // Hands every shown award cell back to the item pool, then empties the map.
        for (int i = 0; i < itemList.Values.ToList().Count; i++)
        {
            UIManager.RecycleCommonUI<WelfareItem>(PoolManagerUtils.PoolKey.Prefab_LimitActivityItem, itemList.Values.ToList()[i].gameObject);
        }
        itemList.Clear();
    }

    /// <summary>
    /// 活动按钮状态发生改变的回调
    /// </summary>
    /// <param name="args"></param>
    private void BtnStateChangedCallBack(params object[] args)
    {
        // args[0] is a string key whose part before the first underscore is the activity ID, for
        // example "13_2" gives 13.
        string key = args[0] as string;
        int welfareId = int.Parse(key.Split('_')[0]);
        // Changes to any activity other than the one shown are ignored, including its red point.
        if (curSelectWelfareInfo == null || curSelectWelfareInfo.ID != welfareId)
        {
            return;
        }
        if (MessageHandler.welfareDic.ContainsKey(welfareId))
        {
            // Redraws the award list so the new claim states are re-sorted and shown.
            ShowActivityAwardCallBack(MessageHandler.welfareDic[welfareId]);
        }
        if (redPointDic.TryGetValue(welfareId, out GameObject redPoint))
        {
            redPoint.SetActive(ObjectManager.mRole.dynamicActivityRecordData.GetBtnState(welfareId) == 1);
        }
    }

    /// <summary>
    /// 根据活动的id显示对应的界面：公主祈愿或者福利
    /// </summary>
    /// <param name="ID"></param>
    private void ShowPartUI(int ID)
    {
        // ID 16 shows the princess view, ID 17 the wish view, and any other ID the award list
        // view; each object is toggled only when its state differs.
        if (ID == 16)
        {
            if (!PrincessMiddle.activeInHierarchy)
            {
                PrincessMiddle.SetActive(true);
            }
            if (WishMiddle.activeInHierarchy)
            {
                WishMiddle.SetActive(false);
            }
            if (WelfareMiddle.activeInHierarchy)
            {
                WelfareMiddle.SetActive(false);
            }
        }

        if (ID == 17)
        {
            if (PrincessMiddle.activeInHierarchy)
            {
                PrincessMiddle.SetActive(false);
            }
            if (!WishMiddle.activeInHierarchy)
            {
                WishMiddle.SetActive(true);
            }
            if (WelfareMiddle.activeInHierarchy)
            {
                WelfareMiddle.SetActive(false);
            }
        }

        if (ID != 16 && ID != 17)
        {
            if (PrincessMiddle.activeInHierarchy)
            {
                PrincessMiddle.SetActive(false);
            }
            if (WishMiddle.activeInHierarchy)
            {
                WishMiddle.SetActive(false);
            }
            if (!WelfareMiddle.activeInHierarchy)
            {
                WelfareMiddle.SetActive(true);
            }
        }
    }

    /// <summary>
    /// 初始化限时活动的标签页面
    /// </summary>
    /// <returns></returns>
	private List<Action> InitLimitActivityTabDic()
	{

        // Builds two tabs that switch between linked ranking activities: 10, 11, 12 and 18 pair
        // with 13, 14, 15 and 19.
        tabs = new ToggleTab[2];
        ToggleTab tab;
        int index;

        index = 0;
        tab = new ToggleTab();
        tab.m_TabBtn = gameObject.FindChild<Button>("WorldRPBtn");
        tab.m_ActiveObj = tab.m_TabBtn.gameObject.FindChild("Selected");
        // First tab: when a second-of-pair activity (13, 14, 15 or 19) is shown, it requests
        // awards for its partner (10, 11, 12 or 18).
        tab.m_ToggleAction = () => 
        {
            if (curSelectWelfareInfo.ID == 13)
            {
                MessageHandler.OnLogicRequestWelfareAwards(10);
            }
            if (curSelectWelfareInfo.ID == 14)
            {
                MessageHandler.OnLogicRequestWelfareAwards(11);
            }
            if (curSelectWelfareInfo.ID == 15)
            {
                MessageHandler.OnLogicRequestWelfareAwards(12);
            }
            if (curSelectWelfareInfo.ID == 19)
            {
                MessageHandler.OnLogicRequestWelfareAwards(18);
            }
        };
        tabs[index] = tab;

        index = 1;
        tab = new ToggleTab();
        tab.m_TabBtn = gameObject.FindChild<Button>("CampRPBtn");
        tab.m_ActiveObj = tab.m_TabBtn.gameObject.FindChild("Selected");
        // Second tab: when a first-of-pair activity is shown, it sends custom message 6 with the
        // partner ID, for example 10 sends 13.
        tab.m_ToggleAction = () =>
        {
            if (curSelectWelfareInfo.ID == 10)
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY, 6, 13);
            }
            if (curSelectWelfareInfo.ID == 11)
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY, 6, 14);
            }
            if (curSelectWelfareInfo.ID == 12)
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY, 6, 15);
            }
            if (curSelectWelfareInfo.ID == 18)
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY, 6, 19);
            }
        };
        tabs[index] = tab;
        // Both actions read curSelectWelfareInfo.ID, and the tab buttons are made visible only by
        // ShowWelfareUI after that field is set.
        return BindTab(tabs);
    }

    /// <summary>
    /// 排名活动
    /// </summary>
    /// <param name="args"></param>
    /// <param name="index"></param>
    public void ShowRankMySelf(VarList args, int index)
    {
        // Reads the welfare type at index and then the rank after it; only type 5 updates the
        // label, and rank 0 shows the no-rank text.
        int welfareType = args.GetInt32(index++);
        if (welfareType == 5)
        {
            int rank = args.GetInt32(index++);
            if (rank == 0)
            {
                progress.text = TextManager.GetUIString("NoRank");
            }
            else
            {
                progress.text = string.Format(TextManager.GetUIString("LimitActivityPanel_Rank"), rank);
            }
        }
    }

    private void ShowActivityAwardCallBack(WelfareInfo welfare)
    {
        // Must be set first because ShowWelfareUI, SortAward and ShowTypeActivity all read it.
        curSelectWelfareInfo = welfare;
        ShowWelfareUI();
        // Scrolls the list back to the top before the old cells are recycled and the new list
        // starts.
        itemContainer.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        RecycleWelfareItem();
        // Sorts welfare.awardList in place, which is the same list ShowTypeActivity indexes into
        // by cell position.
        welfare.awardList.Sort(SortAward);
        ShowTypeActivityList(welfare.awardList);
        //设置描述
        activityDes.text = TextManager.GetUIString(welfare.activityDesc);
        //设置进度
        if (!string.IsNullOrEmpty(welfare.progress))
        {
            // Progress is "key,value"; with fewer than two parts the label keeps its previous
            // text.
            string[] arr = welfare.progress.Split(',');
            if (arr.Length > 1)
            {
                // One key means a level requirement, and activity type 6 shows the player's power;
                // any other key is formatted with the value, for example "Key,30".
                if (arr[0] == "WelfarePanel_Button09_text2")
                {
                    UIHelp.ShowLevel(progress,false, arr[0]);
                }
                else
                {
                    if (welfare.type == 6)
                    {
                        UIHelp.ShowSelfPower(progress, arr[0]);
                    }
                    else
                    {
                        progress.text = string.Format(TextManager.GetUIString(arr[0]), arr[1]);
                    }
                }
            }
        }
        // Stops the previous activity's countdown so only the current one updates surplusTime.
        TimerManager.ClearTimerWithPrefix("surplustime_");
        //设置倒计时
        if (welfare.closeYear == 0)
        {
            return;
        }
        // The timer counts down from surplusTime seconds, and each tick writes the remaining time
        // followed by the ended-suffix text.
        TimerManager.AddTimerCount("surplustime_" + welfare.ID, welfare.surplusTime, (count, data) =>
        {
            surplusTime.text = UtilTools.ChangeSecsToTime(count) + UtilTools.StringBuilder(TextManager.GetUIString("LimitActivityOver"));
        });
    }

    private void ShowTypeActivityList(List<WelfareAward> list)
    {
        // The loop scroll creates list.Count cells, fills each with ShowTypeActivity, and takes
        // and returns cells through the item pool.
        LoopScrollManager.Start(LoopScrollRect,
            list.Count,
            ShowTypeActivity,
            (item, index) => UIManager.RecycleCommonUI<WelfareItem>(PoolManagerUtils.PoolKey.Prefab_LimitActivityItem, item.gameObject), 
            () => UIManager.LoadCommonUIs<WelfareItem>(PoolManagerUtils.PoolKey.Prefab_LimitActivityItem).gameObject);
    }

    /// <summary>
    /// 显示福利项
    /// </summary>
    /// <param name="item"></param>
    /// <param name="index"></param>
    /// <param name="bRefresh"></param>
    private void ShowTypeActivity(GameObject item, int index, bool bRefresh = false)
    {
        // index is the cell's position in the sorted awardList.
        WelfareAward award = curSelectWelfareInfo.awardList[index];
        WelfareItem itemScript = item.GetComponent<WelfareItem>();
        itemScript.transform.AttachTo(itemContainer);
        itemScript.Open(award, curSelectWelfareInfo);
        // A reused cell overwrites any earlier entry for the same award ID.
        itemList[award.ID] = itemScript;
    }

    private void ShowWelfareUI()
    {
        // Only the paired ranking activities (10 to 15, 18 and 19) show the two tabs, labelled
        // with the activity name plus a per-tab suffix.
        if (curSelectWelfareInfo.ID == 11 || curSelectWelfareInfo.ID == 10 ||curSelectWelfareInfo.ID == 12
            || curSelectWelfareInfo.ID == 15 || curSelectWelfareInfo.ID == 14 || curSelectWelfareInfo.ID == 13
            || curSelectWelfareInfo.ID == 18 || curSelectWelfareInfo.ID == 19)
        {
            for (int i = 0; i < tabs.Length; i++)
            {
                tabs[i].m_TabBtn.gameObject.SetActive(true);
            }
            tab01.text = UtilTools.StringBuilder(TextManager.GetUIString(curSelectWelfareInfo.name.Split(',')[0]), TextManager.GetUIString("LimitActivitPanel_Tab01"));
            tab02.text = UtilTools.StringBuilder(TextManager.GetUIString(curSelectWelfareInfo.name.Split(',')[0]), TextManager.GetUIString("LimitActivitPanel_Tab02"));
        }
        else
        {
            for (int i = 0; i < tabs.Length; i++)
            {
                tabs[i].m_TabBtn.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 设置可领取奖励的排序优先级
    /// </summary>
    /// <param name="award01"></param>
    /// <param name="award02"></param>
    /// <returns></returns>
    private int SortAward(WelfareAward award01, WelfareAward award02)
    {
        // Orders claim state 3 first, then state 1, then lower award IDs; for example A (id 5,
        // state 1) and B (id 2, state 3) put B first.
        int state01 = ObjectManager.mRole.dynamicActivityRecordData.GetAwardState(curSelectWelfareInfo.ID, award01.ID);
        int state02 = ObjectManager.mRole.dynamicActivityRecordData.GetAwardState(curSelectWelfareInfo.ID, award02.ID);
        if (state01 == 3 && state02 != 3)
        {
            return -1;
        }
        if (state02 == 3 && state01 != 3)
        {
            return 1;
        }
        if (state01 == 1 && state02 != 1)
        {
            return -1;
        }
        if (state01 != 1 && state02 == 1)
        {
            return 1;
        }
        if (award01.ID < award02.ID)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// 初始化许愿面板
    /// </summary>
    private void OnInitPrayPanel()
    {
        // Sets the flag first so OpenWishAndPrincePanel will not build this view again before the
        // next OnInit.
        isOpenedWishPanel = true;
        pointTrans = gameObject.FindChild<RectTransform>("SelectedPointer");
        oneTimeBtn = gameObject.FindChild<Button>("OneBtn");
        tenTimeBtn = gameObject.FindChild<Button>("TenBtn");
        exchangeBtn = gameObject.FindChild<Button>("ExchangeBtn");
        oneTimeBtnText = gameObject.FindChild<Text>("OneBtn/Text");
        tenTimeBtnText = gameObject.FindChild<Text>("TenBtn/Text");
        oncePrice = gameObject.FindChild<Text>("OnceWish/Cost");
        tenPrice = gameObject.FindChild<Text>("TenWish/Cost");
        totalScoreLab = gameObject.FindChild<Text>("TotalScore/Num");

        //初始化道具池
        poolCapacity = 12;
        bestAwardEffectPrefab = gameObject.FindChild("BestAwardEffect/EUI_Unlock006");
        if (bestAwardEffectPrefab != null)
        {
            UIDepth uiDepth = bestAwardEffectPrefab.GetComponent<UIDepth>();
            if (uiDepth != null)
            {
                // Gives the best-award effect the panel's own UI order so its clones draw at the
                // panel's depth.
                uiDepth.order = this.uiFlag;
            }
        }
        // The array is reused if it exists, but OnClosePrayPanel nulls it, so after a close it is
        // allocated again here.
        if (highlights == null)
        {
            highlights = new GameObject[poolCapacity];
        }
        for (int i = 0; i < poolCapacity; i++)
        {
            // The D2 format pads the slot number, so i = 0 looks up
            // "SelectedHighLight/Selected01".
            highlights[i] = gameObject.FindChild<RectTransform>(UtilTools.StringBuilder("SelectedHighLight/Selected", (i +1).ToString("D2"))).gameObject;
        }
        // Also rebinds closeBtn, which OnInit already bound.
        BindAllBtn();
    }

    /// <summary>
    /// 打开许愿面板后
    /// </summary>
    private void OnOpenPayPanel()
    {
        // Draws stay blocked until RefreshWishAwardItemPool has built the wheel and sets canWish
        // back to true.
        canWish = false;
        ObjectManager.mRole.mbShowaFastUse = false;
        ObjectManager.mRole.getWishInfoCallback.AppendCalls(RefreshWishInfoCallback);
        ObjectManager.mRole.getWishAwardItemCallback.AppendCalls(RefreshWishAwardItemPool);
        ObjectManager.mRole.wishCallback.AppendCalls(WishCallback);
        // Wish score changes update the total score label.
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_WISH, UpdateTotalScore, true);
        //请求祈愿信息
        MessageHandler.GetWishInfo();
        // The loading panel stays up until a wish info or item pool reply hides it.
        UIManager.OpenUILoadingPanel(string.Empty);
    }

    /// <summary>
    /// 关闭祈愿界面
    /// </summary>
    private void HideWishPanel()
    {
        OnClosePrayPanel();
    }

    /// <summary>
    /// 关闭祈愿界面
    /// </summary>
    private void OnClosePrayPanel()
    {
        // Reverses every registration from OnOpenPayPanel and stops any running pointer spin
        // before the slots are freed.
        ObjectManager.mRole.mbShowaFastUse = true;
        ObjectManager.mRole.getWishInfoCallback.RemoveCalls(RefreshWishInfoCallback);
        ObjectManager.mRole.getWishAwardItemCallback.RemoveCalls(RefreshWishAwardItemPool);
        ObjectManager.mRole.wishCallback.RemoveCalls(WishCallback);
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_WISH, UpdateTotalScore);
        if (pointTrans != null)
        {
            pointTrans.DOKill();
        }
        if (itemInsList != null)
        {
            for (int i = 0; i < itemInsList.Count; i++)
            {
                if (itemInsList[i] == null)
                {
                    continue;
                }
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, itemInsList[i].gameObject);
            }
            itemInsList.Clear();
            itemInsList = null;
        }

        if (bestAwardEffectList != null)
        {
            for (int i = 0; i < bestAwardEffectList.Count; i++)
            {
                UnityEngine.Object.Destroy(bestAwardEffectList[i]);
            }
        }
        bestAwardEffectPrefab = null;

        // Clearing the pool and highlights makes GetAwardItemIndex return 0 and ShowHighLight do
        // nothing until the view is rebuilt.
        awardPools = null;
        highlights = null;
    }

    /// <summary>
    /// 刷新祈愿数据回调
    /// </summary>
    /// <param name="args"></param>
    private void RefreshWishInfoCallback(params object[] args)
    {
        // The loading panel is hidden even when args do not have the expected shape.
        UIManager.HideUILoadingPanel(true);
        if (args != null && args.Length == 2)
        {
            // args are [free draws left, total score], and the item pool is loaded afterwards.
            int lastNum = (int)args[0];
            int totalScore = (int)args[1];
            UpdateTotalScore(totalScore);

            UpdateBtnText(lastNum);
            redPointDic[17].SetActive(ObjectManager.mRole.wishLastNum > 0);
            InitWishAwardItemPool();
        }
    }

    /// <summary>
    /// 刷新道具池回调
    /// </summary>
    /// <param name="args"></param>
    private void RefreshWishAwardItemPool(params object[] args)
    {
        if (args != null && args.Length == 2)
        {
            // args are [price per draw, item pool]; interval comes from the pool size, for example
            // 12 items give 30 degrees per slot.
            int wishPrize = (int)args[0];
            awardPools = (List<CRoleObject.WishAwardItemInfo>)args[1];
            interval = 360f / awardPools.Count;
            UpdateWishAwardItemPool(awardPools);
            UpdatePrice(wishPrize);
            UIManager.HideUILoadingPanel(true);
            // The only place outside a draw result where drawing is re-enabled.
            canWish = true;
        }
    }

    /// <summary>
    /// 祈愿成功回调
    /// </summary>
    /// <param name="args"></param>
    private void WishCallback(params object[] args)
    {
        UIManager.HideUILoadingPanel(true);
        if (args != null && args.Length == 3)
        {
            // args are [free draws left, award string, score gained]; the award string is parsed
            // into an item-to-count map.
            int lastNum = (int)args[0];
            string awardsStr = (string)args[1];
            Dictionary<string, int> awardsDic = UtilTools.FormatKeyNumberDot2(awardsStr);
            int scoreAddNum = (int)args[2];

            UpdateBtnText(lastNum);

            List<string> itemIdList = awardsDic.Keys.ToList();
            redPointDic[17].SetActive(ObjectManager.mRole.wishLastNum > 0);
            // A single award spins the pointer to its slot before the reward panel opens; a
            // multi-award draw skips the spin.
            if (itemIdList.Count == 1)
            {
                string itemId = itemIdList[0];
                int index = GetAwardItemIndex(itemId);
                // The target adds three full turns (1080) and a random angle inside the slot to
                // the captured offset; for offset 45, slot 3 and interval 30 the added angle lies
                // between 1190 and 1210 degrees about the back axis.
                var endEulerAngles = Vector3.back * (offset + 1080f + GetEndWishRandom(index));
                //先单次后10连
                WishEffect(endEulerAngles, 3f, RotateMode.WorldAxisAdd, Ease.OutCirc, () =>
                {
                    this.canWish = true;
                    var item = UtilsProp.GetItemInfo(GameConfigManager.GetStrVal("WishItemID"), 0);
                    List<PackDataViewBaseItem> itemIdAndNumList = AwardManager.ConvertToList(awardsStr, true, 1f, null, true);
                    // The score gained is shown first, as the WishItemID item with scoreAddNum as
                    // its count.
                    itemIdAndNumList.Insert(0, new PackDataViewBaseItem() { itemInfo = UtilsProp.GetItemInfo(GameConfigManager.GetStrVal("WishItemID"), 0), stackNumber = scoreAddNum });
                    var objs = new object[]
                    {
                        itemIdAndNumList,
                        wishFunc,
                        ObjectManager.mRole.wishPrize,
                        0
                    };
                    ShowLuckyRewardPanel(objs);
                    ShowHighLight(index);
                });
            }
            else
            {
                // With no animation to wait for, drawing is re-enabled at once.
                this.canWish = true;
                List<PackDataViewBaseItem> itemIdAndNumList = AwardManager.ConvertToList(awardsStr, true, 1f, null, true);
                itemIdAndNumList.Insert(0, new PackDataViewBaseItem() { itemInfo = UtilsProp.GetItemInfo(GameConfigManager.GetStrVal("WishItemID"), 0), stackNumber = scoreAddNum });
                var objs = new object[]
                {
                    itemIdAndNumList,
                    wishFunc,
                    ObjectManager.mRole.wishPrize,
                    1
                };
                ShowLuckyRewardPanel(objs);
            }
        }
    }

    /// <summary>
    /// 更新价格
    /// </summary>
    /// <param name="price"></param>
    private void UpdatePrice(int price)
    {
        if (oncePrice != null)
        {
            oncePrice.text = price.ToString();
        }
        if (tenPrice != null)
        {
            // A ten draw costs ten single prices, for example 50 gives 500.
            tenPrice.text = (price * 10).ToString();
        }
    }

    /// <summary>
    ///更新按钮文案 
    /// </summary>
    /// <param name="lastNum"></param>
    private void UpdateBtnText(int lastNum)
    {
        if (oneTimeBtnText != null)
        {
            GameObject redPoint = null;
            if (oneTimeBtn != null)
            {
                redPoint = oneTimeBtn.gameObject.FindChild("redPoint");
            }
            // With free draws left, the single button reads as free and shows its red point.
            if (lastNum > 0)
            {
                if (redPoint != null)
                {
                    redPoint.SetActive(true);
                }
                oneTimeBtnText.text = TextManager.GetUIString("WishPanel_Free");
            }
            else
            {
                if (redPoint != null)
                {
                    redPoint.SetActive(false);
                }
                oneTimeBtnText.text = TextManager.GetUIString("WishPanel_OneBuy");
            }
        }
        if (tenTimeBtnText != null)
        {
            tenTimeBtnText.text = TextManager.GetUIString("WishPanel_TenBuy");
        }
    }

    /// <summary>
    /// 更新许愿积分总数
    /// </summary>
    /// <param name="score"></param>
    private void UpdateTotalScore(long score)
    {
        // Takes a long so it can be registered directly as the wish money callback.
        if (totalScoreLab != null)
        {
            totalScoreLab.text = score.ToString();
        }
    }

    /// <summary>
    /// 更新道具池
    /// </summary>
    /// <param name="list"></param>
    private void UpdateWishAwardItemPool(List<CRoleObject.WishAwardItemInfo> list)
    {
        if (list == null)
        {
            return;
        }
        // Sorts by slot index ascending so the items are created in slot order.
        list.Sort((CRoleObject.WishAwardItemInfo x, CRoleObject.WishAwardItemInfo y) =>
        {
            if (x.index == y.index)
            {
                return 0;
            }
            if (x.index < y.index)
            {
                return -1;
            }
            return 1;
        });
        if (bestAwardEffectList == null)
        {
            bestAwardEffectList = new List<GameObject>();
        }
        // Old item cells and best-award effects are removed before rebuilding, so repeated pool
        // replies do not stack duplicates.
        if (itemInsList != null)
        {
            for (int i = 0; i < itemInsList.Count; i++)
            {
                if (itemInsList[i] != null)
                {
                    UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, itemInsList[i].gameObject);
                }
            }
            itemInsList.Clear();
        }
        for (int i = 0; i < bestAwardEffectList.Count; i++)
        {
            UnityEngine.Object.Destroy(bestAwardEffectList[i]);
        }
        bestAwardEffectList.Clear();
        for (int i = 0; i < list.Count; i++)
        {
            CreateWishAwardItem(list[i]);
        }
    }

    /// <summary>
    /// 生成许愿奖品
    /// </summary>
    /// <param name="awardItemInfo"></param>
    private void CreateWishAwardItem(CRoleObject.WishAwardItemInfo awardItemInfo)
    {
        // Slot paths use the item's D2 index, for example index 3 gives
        // "SelectedItems/Item03/Num".
        Text lab = gameObject.FindChild<Text>(UtilTools.StringBuilder("SelectedItems/Item", awardItemInfo.index.ToString("D2"), "/Num"));
        lab.text = awardItemInfo.num.ToString();
        RectTransform parent = gameObject.FindChild<RectTransform>(UtilTools.StringBuilder("SelectedItems/Item", awardItemInfo.index.ToString("D2"), "/MaskBg/Item"));
        // Best-level awards get a clone of the effect at the slot's position, except in slot 11.
        if (bestAwardEffectPrefab != null && awardItemInfo.lv == CRoleObject.WishAwardLv.WAL_BEST && awardItemInfo.index != 11)
        {
            GameObject effect = UnityEngine.Object.Instantiate(bestAwardEffectPrefab);
            effect.transform.parent = bestAwardEffectPrefab.transform.parent;
            effect.transform.position = parent.position;
            effect.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            effect.SetActive(true);
            effect.GetComponent<UIDepth>().Reset();
            bestAwardEffectList.Add(effect);
        }
        var itemInfo = UtilsProp.GetItemInfo(awardItemInfo.itemId, awardItemInfo.num);
        // The count label is set even when no item info is found, but no item cell is created
        // then.
        if (itemInfo != null)
        {
            NormalItem item = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            NormalItem.NormalItemParam normalItemParam = new NormalItem.NormalItemParam()
            {
                itemInfo = itemInfo,
                showTip = true,
            };
            item.Open(normalItemParam);
            item.transform.AttachTo(parent);
            if (itemInsList == null)
            {
                itemInsList = new List<NormalItem>();
            }
            itemInsList.Add(item);
        }
    }

    private void ShowHighLight(int index)
    {
        if (highlights == null)
        {
            return;
        }
        // index is 1-based as stored in the pool, so slot 3 lights highlights[2]; index 0 becomes
        // -1 and turns every frame off.
        index -= 1;
        for (int i = 0; i < highlights.Length; i++)
        {
            if (highlights[i] == null)
            {
                continue;
            }
            if (i == index)
            {
                if (!highlights[i].activeInHierarchy)
                {
                    highlights[i].SetActive(true);
                }
            }
            else
            {
                if (highlights[i].activeInHierarchy)
                {
                    highlights[i].SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// 绑定所有按钮
    /// </summary>
    private void BindAllBtn()
    {
        // Both draw buttons check canWish, so a second request is refused with a tip while a draw
        // is pending or spinning.
        wishFunc = Wish;
        BindButton(closeBtn, () =>
        {
            base.HideSelf();
        }, UIBase.ButtonAniType.shake, soundIndex: UISoundData.buttonclickSounds);
        BindButton(oneTimeBtn, () =>
        {
            if (canWish)
            {
                Wish(0);
            }
            else
            {
                SystemText.ShowMsgTips(TextManager.GetUIString("WishPanel_WaitForTime"), PromptType.Style.OK);
            }
        }, UIBase.ButtonAniType.shake, soundIndex: UISoundData.buttonclickSounds);
        BindButton(tenTimeBtn, () =>
        {
            if (canWish)
            {
                Wish(1);
            }
            else
            {
                SystemText.ShowMsgTips(TextManager.GetUIString("WishPanel_WaitForTime"), PromptType.Style.OK);
            }
        }, UIBase.ButtonAniType.shake, soundIndex: UISoundData.buttonclickSounds);
        BindButton(exchangeBtn, () =>
        {
            UIManager.CreatePanel<ShopPanel>(true, ShopTab.CreditShop);
        }, UIBase.ButtonAniType.shake, soundIndex: UISoundData.buttonclickSounds);
    }

    private void InitWishAwardItemPool()
    {
        // Uses the role's cached pool if there is one; otherwise it asks the server, and the reply
        // comes back through getWishAwardItemCallback.
        if (ObjectManager.mRole.wishAwardItemPool != null)
        {
            RefreshWishAwardItemPool(ObjectManager.mRole.wishPrize, ObjectManager.mRole.wishAwardItemPool);
        }
        else
        {
            MessageHandler.GetWishAwardItemPool();
        }
    }

    /// <summary>
    /// Returns the slot index of the pool entry with this item ID, or 0 when the pool is missing,
    /// the ID is empty or no entry matches.
    /// </summary>
    private int GetAwardItemIndex(string itemId)
    {
        if (awardPools == null || string.IsNullOrEmpty(itemId))
        {
            return 0;
        }
        for (int i = 0; i < awardPools.Count; i++)
        {
            var info = awardPools[i];
            if (info.itemId == itemId)
            {
                return info.index;
            }
        }
        return 0;
    }

    /// <summary>
    /// 请求祈愿
    /// </summary>
    /// <param name="type"></param>
    private void Wish(int type)//0:单抽；1:10连抽
    {
        // A single draw with free draws left is sent without a money check; every other case
        // checks gold for the price, or ten times the price for type 1.
        if (ObjectManager.mRole.wishLastNum > 0 && type == 0)
        {
            UIManager.OpenUILoadingPanel(string.Empty);
            canWish = false;
            MessageHandler.Wish(type);
            // The pointer angle is recorded only for single draws, since only single results spin.
            offset = pointTrans.localRotation.eulerAngles.z;
        }
        else if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_Gold, type == 0 ? ObjectManager.mRole.wishPrize : ObjectManager.mRole.wishPrize * 10, true, () =>
        {
            UIManager.OpenUILoadingPanel(string.Empty);
            canWish = false;
            MessageHandler.Wish(type);
            if (type == 0)
            {
                offset = pointTrans.localRotation.eulerAngles.z;
            }
        }, true))
        {
            UIManager.OpenUILoadingPanel(string.Empty);
            canWish = false;
            MessageHandler.Wish(type);
            if (type == 0)
            {
                offset = pointTrans.localRotation.eulerAngles.z;
            }
        }
        else
        {
            // Not enough gold: the loading panel is hidden and drawing stays enabled.
            UIManager.HideUILoadingPanel(true);
            canWish = true;
        }
    }

    private float GetEndWishRandom(int index)
    {
        // For slot index 1 or above, the range is that slot's arc with 5 degrees trimmed from each
        // edge, for example interval 30 and index 2 give 35 to 55.
        return UnityEngine.Random.Range(index == 0 ? 0f : (index - 1) * interval + 5f, index * interval - 5f);
    }

    private void WishEffect(Vector3 end, float duration, RotateMode mode, Ease ease, TweenCallback callback)
    {
        // Without a pointer no tween runs and the callback is never called.
        if (pointTrans == null)
        {
            return;
        }
        // The completion callback runs after the tween finishes, which is where WishCallback
        // re-enables drawing.
        pointTrans.DOLocalRotate(end, duration, mode).OnComplete(callback).SetEase(ease);
    }

    private void ShowLuckyRewardPanel(params object[] objs)
    {
        // Reuses an open reward panel instead of creating another one.
        LuckyRewardPanel panel = UIManager.GetPanelScript<LuckyRewardPanel>();
        if (panel != null)
        {
            panel.Open(objs);
        }
        else
        {
            UIManager.CreatePanel<LuckyRewardPanel>(true, objs);
        }
    }

    private void InitPrincesPanel()
    {
        // Sets the flag so this view is built only once per init and is torn down in OnHide.
        isOpened = true;
        normalItems = new NormalItem[4];
        mLoopScrollRect = gameObject.FindChild("PlayerAwards").GetComponentInChildren<LoopVerticalScrollRect>();
        awardItemImg = gameObject.FindChild<Image>("AwardItem");
        notBuyBtn = gameObject.FindChild<Button>("NotInvolvedBtn");
        buyWishBtn = gameObject.FindChild<Button>("InvolveBtn");
        getAwardBtn = gameObject.FindChild<Button>("GetAwardsBtn");
        hadGotAwardBtn = gameObject.FindChild<Button>("HadGotBtn");
        awardContent = gameObject.FindChild<Transform>("AwardContent");
        needCount = gameObject.FindChild<Text>("NeedTimes");
        myCount = gameObject.FindChild<Text>("MyTimes");
        // Keeps the label text as a format template before PrincessWishInfo overwrites it.
        tempNeedStr = needCount.text;
        tempMyCountStr = myCount.text;
        countDownTxt = gameObject.FindChild<Text>("CountDownTime");
        playAawrd = gameObject.FindChild("PlayerAward");
        totalBuyCount = gameObject.FindChild<Text>("TotalBuyCount");
        tempTotalBuyStr = totalBuyCount.text;
        LuckText = gameObject.FindChild<Text>("LuckText");
        BasicText = gameObject.FindChild<Text>("BasicText");
        priceTxt = gameObject.FindChild<Text>("PriceTxt");
        countDownObj = gameObject.FindChild("InvolveCountdown");
        announceSoonObj = gameObject.FindChild("AnnounceSoon");
        myAwardsObj = gameObject.FindChild("MyAwards");
        playersObj = gameObject.FindChild("PlayerScrollView ");
        notBuyTipObj = gameObject.FindChild("Ranlottery02");

        // The purchase prompt gets the title, unit price, minimum 1, maximum maxBuyCount and
        // SureBuyWish as its confirm action.
        BindButton(buyWishBtn, () =>
        {
            Action<int> action = SureBuyWish;
            object[] objs = new object[] 
            {
                TextManager.GetString("buyWish"),
                price,
                1,
                maxBuyCount,
                action,
                1
            };
            UIManager.CreatePanel<PurchasePromptPanel>(true, objs);
        }, UIBase.ButtonAniType.shake, soundIndex: UISoundData.buttonclickSounds);
        BindButton(closeBtn, () =>
        {
            base.HideSelf();
        }, UIBase.ButtonAniType.shake, soundIndex: UISoundData.buttonclickSounds);
        BindButton(getAwardBtn, () =>
        {
            MessageHandler.OnClientGetReward();
        }, UIBase.ButtonAniType.shake, soundIndex: UISoundData.buttonclickSounds);
    }

    private void OpenPricePanel()
    {
        // The PlayerAward template goes into the existing pool, or a new pool is created from it,
        // before the player list needs cells.
        if (PoolManagerUtils.HasPool(PoolManagerUtils.PoolKey.Prefab_PlayerAward))
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_PlayerAward, playAawrd);
        }
        else
        {
            PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_PlayerAward, playAawrd);
        }
        // Replies arrive through PrincessWishInfo and PrincessWishConfigInfo.
        MessageHandler.OnClientQueryMyBlessInfo();
        MessageHandler.OnClientQueryBlessConfigInfo();
        isOpened = true;
    }

    private void SureBuyWish(int buyCount)
    {
        MessageHandler.OnClientBuyBlees(buyCount);
    }

    public void PrincessWishConfigInfo(int state, int seconds, long start, long end, int players, int price, string bigAwardInfo, string normalAwardInfo)
    {
        this.price = price;
        // State 1 is the buying period with a countdown, and state 2 switches to the results
        // through GetAward.
        if (state == 1)
        {
            float startSeconds = seconds;
            // The timer is named after the panel; if it already exists its callback is replaced
            // instead of a second one being added.
            if (!TimerManager.IsHaveTimer(panelName))
            {
                TimerManager.AddTimerCount(panelName, startSeconds, CountDownTime);
            }
            else
            {
                TimerManager.RefreshTimer(panelName, delegate (object[] args)
                {
                    CountDownTime((int)args[0], args);
                });
            }
            buyWishBtn.gameObject.SetActive(true);
            needCount.gameObject.SetActive(true);
            myCount.gameObject.SetActive(true);
            countDownObj.SetActive(true);
            announceSoonObj.SetActive(true);
            playersObj.SetActive(false);
            myAwardsObj.SetActive(false);
            getAwardBtn.gameObject.SetActive(false);
            notBuyBtn.gameObject.SetActive(false);
        }
        else if (state == 2)
        {
            GetAward();
        }
        priceTxt.text = string.Format(TextManager.GetUIString("PrincessWishPanel_SingleCost"), price);
        //设置大奖
        var bigAwardArr = bigAwardInfo.Split(':');
        string bigAwardId = bigAwardArr[0];
        ItemInfo awardItemInfo = UtilsProp.GetItemInfo(bigAwardId, 0);
        this.BindImage(awardItemImg, UtilsProp.GetItemIconPath(awardItemInfo));
        Button btn = awardItemImg.GetComponent<Button>();
        BindButton(btn, () =>
        {
            // Sets colour level 4 on the item info before showing its tip.
            awardItemInfo.iColorLevel = 4;
            UIManager.CreatePanel<ItemTipPanel>(true, awardItemInfo);
        }, UIBase.ButtonAniType.shake, soundIndex: UISoundData.buttonclickSounds);
        //设置累积奖励
        var normalAwards = normalAwardInfo.Split(',');
        int index = 0;
        foreach (var normalAward in normalAwards)
        {
            var items = normalAward.Split(':');
            string itemId = items[0];
            int count = int.Parse(items[1]);
            NormalItem normalItem = normalItems[index];
            if (normalItem == null)
            {
                normalItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
                normalItems[index] = normalItem;
            }
            else
            {
                // An entry whose slot is already filled is skipped without advancing index, so
                // once slot 0 is filled every entry is skipped.
                continue;
            }
            var itemInfo = UtilsProp.GetItemInfo(itemId, 0);
            NormalItem.NormalItemParam param = new NormalItem.NormalItemParam()
            {
                num = count,
                itemInfo = itemInfo,
                btnAction = () =>
                {
                    UIManager.CreatePanel<ItemTipPanel>(true, itemInfo);
                }
            };
            normalItem.Open(param);
            normalItem.transform.AttachTo(awardContent);
            index++;
        }
    }

    /// <summary>
    /// 定时器倒计时时间
    /// </summary>
    /// <param name="count"></param>
    /// <param name="args"></param>
    private void CountDownTime(int count, params object[] args)
    {
        // At zero the countdown timer is removed and the label shows the settling text.
        if (count <= 0)
        {
            TimerManager.ClearTimerWithPrefix(panelName);
            countDownTxt.text = TextManager.GetString("PrincessWishPanel_ServerSettlingText");
            return;
        }
        countDownTxt.text = UtilTools.TimeFormatWithoutHour(count);
    }

    public void GetAward()
    {
        // Requests the reward player list (arguments 0 and 5), which arrives through GetAwardList.
        MessageHandler.OnClientQueryRewardList(0, 5);
        myAwardsObj.SetActive(true);
        playersObj.SetActive(true);
        // The claim button is hidden once the claim state is 2.
        if (getAwardState != 2)
        {
            getAwardBtn.gameObject.SetActive(true);
        }
        else
        {
            getAwardBtn.gameObject.SetActive(false);
        }
        buyWishBtn.gameObject.SetActive(false);
        needCount.gameObject.SetActive(false);
        myCount.gameObject.SetActive(false);
        countDownObj.SetActive(false);
        announceSoonObj.SetActive(false);
        notBuyBtn.gameObject.SetActive(false);
        LuckText.text = luckyAward.ToString();
        // Basic count is the purchases minus the lucky awards, for example 7 bought and 2 lucky
        // gives 5.
        BasicText.text = (myBuyCount - luckyAward).ToString();
        // Formats from the template captured at init, so repeated calls do not reformat already
        // formatted text.
        totalBuyCount.text = string.Format(tempTotalBuyStr ?? totalBuyCount.text, myBuyCount);
        // With no purchases both counts show 0 and the not-bought button and tip replace the claim
        // button.
        if (myBuyCount == 0)
        {
            LuckText.text = "0";
            BasicText.text = "0";
            getAwardBtn.gameObject.SetActive(false);
            notBuyBtn.gameObject.SetActive(true);
            notBuyTipObj.SetActive(true);
        }
    }

    public void PrincessWishInfo(int buyCount, int needNum, int state,int luck, string basic)
    {
        // Stores the counts that GetAward and the buy prompt read later.
        maxBuyCount = needNum;
        luckyAward = luck;
        myBuyCount = buyCount;
        needCount.text = string.Format(tempNeedStr, needNum);
        myCount.text = string.Format(tempMyCountStr, buyCount);
        getAwardState = state;
        // Claim state 2 leaves only the claimed button, and the main panel is told about the state
        // if it is open.
        if (getAwardState == 2)
        {
            hadGotAwardBtn.gameObject.SetActive(true);
            notBuyBtn.gameObject.SetActive(false);
            getAwardBtn.gameObject.SetActive(false);
            buyWishBtn.gameObject.SetActive(false);
            if (UIManager.HasPanel<PlayerMainPanel>())
            {
                UIManager.GetPanelScript<PlayerMainPanel>().ShowPricnessWish(getAwardState);
            }
        }
    }

    public void GetAwardList(string[] players)
    {
        this.players = players;
        // A null array leaves the current list as it is.
        if (players != null)
        {
            ClearGrid();
            LoopScrollManager.Start(mLoopScrollRect, players.Length,
                LoopScrollRectCallBack,
                (item, index) => PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_PlayerAward, item.gameObject),
                () => PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_PlayerAward));
        }
    }

    private void HidePrincePanel()
    {
        OnClosePrincePanel();
        ClearGrid();
    }

    private void LoopScrollRectCallBack(GameObject item, int index, bool bRefresh)
    {
        // Fills a reused player cell with the name at its position, ignoring indexes past the
        // array.
        if (players != null && index < players.Length)
        {
            gameObject.FindChild<UIText>("Text", item).text = players[index];
        }
    }

    private void OnClosePrincePanel()
    {
        // Recycles the reward cells and nulls the array, so InitPrincesPanel must run again before
        // PrincessWishConfigInfo can fill them.
        for (int i = 0; i < normalItems.Length; i++)
        {
            if (normalItems[i] != null)
            {
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, normalItems[i].gameObject);
            }
        }
        normalItems = null;
        ClearGrid();
        // Removes the countdown timer, which is named after the panel.
        TimerManager.ClearTimerWithPrefix(panelName);
    }

    private void ClearGrid()
    {
        if (mLoopScrollRect != null)
        {
            LoopScrollManager.Clear(mLoopScrollRect);
        }
    }

    public enum TargetType
    {
        Target,
        Purchase
    }
}
