/*
 * Builds the player's main HUD panel, driven by the panel lifecycle of PanelLogic. OnInit first
 * caches child UI references by name or path, wires the two call-help buttons and the
 * weekly-activity button, then runs the feature initializers, registers the panel with the role
 * and subscribes to scene-change and activity-list callbacks. Open creates the companion head,
 * hurt-text and system-text panels, refreshes the display and starts a repeating map timer, while
 * OnOpen shows the background and money title panels. Clear resets a few input flags after a scene
 * change when the player died, and BindRedPoint attaches red-point indicators to three entry
 * buttons.
 */
using System;
using LC.ClientSidePrediction;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Plugins.Options;
using UnityUtil;

public partial class PlayerMainPanel : PanelLogic
{
    /// <summary>
    /// Called once before Open; every later method in this class relies on the references cached
    /// here, so new lookups must be placed before the Init call that first uses them.
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();
        // Cached before anything else so that later setup can read the panel's object component.
        mPMPO = gameObject.GetComponent<PlayerMainPanelObject>();
        onHideFucPanel = new UserDelegate();
        //主界面隐藏右上侧按钮
        isRightUpBtnsOpen = true;
        // Starting state for the panel's toggles: the left side starts expanded, and the welfare,
        // function-panel and loading-effect flags start cleared.
        isOpenWelfare = false;

        isLeftOpen = true;
        showingFunction = false;
        transEffectLoading = false;
        canvas = GetComponent<Canvas>();
        //主界面摇杆
        UIManager.m_joystick = gameObject.FindChild("AnalogJoystick");
        // funPanelMid's height is read further down, once all sub-initializers have run, to set
        // funcPanelHeight.
        funPanelMid = gameObject.FindChild<RectTransform>("RootNode/FunctionPanel/Mid");

        callHelpBtn = gameObject.FindChild<Button>("CallHelpBtn");
        // The main call-help button only toggles the container holding the guild and camp options;
        // the lambda reads callHelpBtns when clicked, so it is assigned before any click can
        // happen.
        BindButton(callHelpBtn, () =>
        {
            callHelpBtns.SetActive(!callHelpBtns.activeSelf);
        });
        guildCallHelp = gameObject.FindChild<Button>("GuildCallHelp");
        campCallHelp = gameObject.FindChild<Button>("CampCallHelp");
        callHelpBtns = gameObject.FindChild("CallHelps");
        // Runs only after the call-help button, both option buttons and their container have been
        // found.
        CheckCallHelpBtn();
        BindButton(guildCallHelp, () =>
        {
            // Guild help checks three things in order: remaining chances, then cooldown, then gold
            // cost confirmed in a prompt.
            int times = 0;
            ObjectManager.mRole.mDataObject.QueryPropInt("GuildCallNum", ref times);

            // GuildCallNum holds uses already spent, so remaining chances are the configured total
            // minus it; with a total of 3 and 3 used, 3 - 3 = 0 and the no-chance tip is shown.
            if ((GameConfigManager.GetIntVal("GuildHelpCampTotleChance") - times) <= 0)
            {
                SystemText.ShowMsgTips(string.Format(TextManager.GetString("CallHelp_NoChance")), PromptType.Style.OK);
                return;
            }

            // The guild call cooldown is kept in the role's skill cooldown data; any positive
            // value means it is still running and is formatted into the cooldown tip.
            float nCD = ObjectManager.mRole.skillCDData.GetSkillCd(220);
            if (nCD > 0)
            {
                SystemText.ShowMsgTips(string.Format(TextManager.GetString("CallHelp_CD"), nCD), PromptType.Style.OK);
                return;
            }

            int cost = GameConfigManager.GetIntVal("GuildHelpCampCost");
            // The cost is formatted into the confirmation text; the request is sent only from the
            // OK callback, and only if HaveEnoughMoney reports enough gold.
            SystemPrompt.ShowMsgBox(string.Empty, string.Format(TextManager.GetString("CallHelp_GuildCost"), cost), PromptType.Style.CANCEL_OK, args =>
            {
                if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_Gold, cost, true))
                {
                    MessageHandler.OnLogicRequestCallHelp(CallTypeDefine.CALL_TYPE_GUILD_OFFICE);
                }
            }, null);
            // Runs as soon as the prompt is opened, so the option list closes whether or not the
            // player confirms.
            callHelpBtns.SetActive(false);
        });
        BindButton(campCallHelp, () =>
        {
            int times = 0;
            // Unlike the guild branch, NationCallLeftNum already holds the remaining chances, so
            // it is compared with zero directly.
            ObjectManager.mRole.mDataObject.QueryPropInt("NationCallLeftNum", ref times);

            if (times <= 0)
            {
                SystemText.ShowMsgTips(string.Format(TextManager.GetString("CallHelp_NoChance")), PromptType.Style.OK);
                return;
            }

            // Same cooldown rule as the guild branch, read from a different entry in the skill
            // cooldown data.
            float nCD = ObjectManager.mRole.skillCDData.GetSkillCd(219);
            if (nCD > 0)
            {
                SystemText.ShowMsgTips(string.Format(TextManager.GetString("CallHelp_CD"), nCD), PromptType.Style.OK);
                return;
            }

            int cost = GameConfigManager.GetIntVal("CallHelpCampCost");
            // Reads its own cost key, CallHelpCampCost, and sends the nation office call type once
            // the gold check passes.
            SystemPrompt.ShowMsgBox(string.Empty, string.Format(TextManager.GetString("CallHelp_CampCost"), cost), PromptType.Style.CANCEL_OK, args =>
            {
                if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_Gold, cost, true))
                {
                    MessageHandler.OnLogicRequestCallHelp(CallTypeDefine.CALL_TYPE_NATION_OFFICE);
                }
            }, null);
            callHelpBtns.SetActive(false);
        });

        buffMainContainer = gameObject.FindChild("BuffMainContainer");

        callHelpBtns = gameObject.FindChild("CallHelps");

        hideRightTop = gameObject.FindChild("HideRightTop");
        hideLeftTop = gameObject.FindChild("HideLeftTop");

        towerIndex = gameObject.FindChild<Text>("TowerIndex");
        transferSlider = gameObject.FindChild<Slider>("TransferSlider");
        bossRankPanel = gameObject.FindChild("BossRankPanel");
        returnBtn = gameObject.FindChild<Button>("ReturnMain");
        rightTopBtnContainer = gameObject.FindChild("ActivityBtnContainer");
        taskContainer = gameObject.FindChild("LeftCenterPanelTweenNode");
        functionPanel = gameObject.FindChild("FunctionPanel");
        giftContainer = gameObject.FindChild("GiftList");
        welfareBtn = gameObject.FindChild<Button>("welfare");
        HangUpObj = gameObject.FindChild("HungUpObj");
        dynamicBtn = gameObject.FindChild<Button>("DynamicActivity");

        headBg = gameObject.FindChild<Button>("HideNode/headbg");

        bag = gameObject.FindChild<Button>("bag");
        bagTip = bag.gameObject.FindChild("BagTip");
        btnBagTip = bag.gameObject.FindChild<Button>("BagTip/BagTip/btnBagTip");
        hangUp = gameObject.FindChild<Button>("hangUpBtn");
        hangUping = gameObject.FindChild<Button>("hangUpingBtn");
        fightTimeRoot = gameObject.FindChild("FightTime");
        fightTimeText = gameObject.FindChild<Text>("CountDown");
        text_fps = gameObject.FindChild<Text>("FPSText");
        collectImage = gameObject.FindChild<UGUISprite>("CollectBtn");
        functionBtns = gameObject.FindChild("FunctionBtns");
        collectSlider = gameObject.FindChild<Slider>("CollectSlider");

        LeftTopElem = gameObject.FindChild<RectTransform>("LeftTopPanel");
        LeftElem = gameObject.FindChild<RectTransform>("LeftCenterPanel");
        TopElem = gameObject.FindChild<RectTransform>("CenterTop");
        RightTopElem = gameObject.FindChild<RectTransform>("RightTopPanel");
        activityPart = gameObject.FindChild<Transform>("RootNode/Root/RightTopPanel/HideRightTop/ActivityBtnContainer/GridLayerOut02/ActivityPanel");
        hangUpObj = gameObject.FindChild("HangUp");
        CenterElem = gameObject.FindChild<RectTransform>("Center");
        RightBottomElem = gameObject.FindChild<RectTransform>("RightBottomPanel");
        EscortControlPanel = gameObject.FindChild<RectTransform>("EscortControlPanel");
        BottomElem = gameObject.FindChild<RectTransform>("CenterBottom");
        LeftBottomElem = gameObject.FindChild<RectTransform>("LeftBottomPanel");

        // Depends on transferSlider, which was looked up above.
        sliderDes = transferSlider.gameObject.FindChild<Text>("des");
        
        root = gameObject.FindChild("Root");
        rootNode = gameObject.FindChild("RootNode");
        autoFindRoad = gameObject.FindChild("AutoFindPath");
        mapBtn = gameObject.FindChild<Button>("mapBtn");
        escortSpeedUp = gameObject.FindChild<Button>("EscortSpeedUp");
        escortSpeedUpCD = gameObject.FindChild<Text>("EscortSpeedUpCD");
        escortCallBtn = gameObject.FindChild<Button>("EscortCallBtn");
        escortCallBtnCD = gameObject.FindChild<Text>("EscortCallBtnCD");
        gridLayoutContainer = gameObject.FindChild<Transform>("ActivityBtnContainer/GridLayerOut");
        qingGongSlider = gameObject.FindChild<Image>("QingGongCao");
        wallUpImage = gameObject.FindChild("WallUp");
        hideTopBtn = gameObject.FindChild<Button>("HideTop/Icon");
        activityBtn = gameObject.FindChild<Button>("RootNode/Root/RightTopPanel/HideRightTop/activity");
        blankBtn = gameObject.FindChild<Button>("RootNode/Root/BlankBtn");
        blankBackBtn = gameObject.FindChild<Button>("BlankPart/BackBtn");
        blankPart = gameObject.FindChild("BlankPart");
        rideBtn = gameObject.FindChild<Button>("ride");
        leftBtnAni = gameObject.FindChild("LeftBtnAni");
        extendBtnArrow = gameObject.FindChild("ExtendBtnArrow");
        welfareTimeDown = gameObject.FindChild("WelfareTimeDown");
        extendBtn = gameObject.FindChild<Button>("ExtendBtn");
        btnResetCam = gameObject.FindChild<Button>("RootNode/Root/LeftBottomPanel/ResetCamera");
        btnChangeView = gameObject.FindChild<Button>("RootNode/Root/RightTopPanel/HideRightTop/ViewPanel/ChangeView");
        lblChangeView = gameObject.FindChild<Text>("RootNode/Root/RightTopPanel/HideRightTop/ViewPanel/ChangeView/Text");
        exitActive = gameObject.FindChild<Button>("QuitActivity");
        climbEscortBtn = gameObject.FindChild<Button>("ClimbEscortBtn");
        firstPayBtn = gameObject.FindChild<Button>("firstrecharge");
        // Whether the first-recharge gift effect is visible is decided here once, from the role's
        // cumulative-pay check.
        firstPayBtn.gameObject.FindChild("EUI_Gifts03").SetActive(ObjectManager.mRole.dynamicActivityRecordData.ShowCumulatePay());
        // Runs the role's total-pay handler once while the panel is being built.
        ObjectManager.mRole.OnPlayerTotalPayReal(string.Empty);
        monthCardBtn = gameObject.FindChild<Button>("MonthCard");
        payBtn = gameObject.FindChild<Button>("Charge");
        mallBtn = gameObject.FindChild<Button>("Mall");
        luckyBtn = gameObject.FindChild<Button>("RootNode/Root/RightTopPanel/HideRightTop/ActivityBtnContainer/GridLayerOut/Lucky");
        specialVipBtn = gameObject.FindChild<Button>("NotVIPDisplay");
        battleScrollRect = gameObject.FindChild<ScrollRect>("RootNode/Root/LeftCenterPanel/LeftCenterPanelTweenNode/LeftBtnAni/CampBattleMoudle/Scroll View");
        battleBaseItem = gameObject.FindChild("RootNode/Root/LeftCenterPanel/LeftCenterPanelTweenNode/LeftBtnAni/CampBattleMoudle/BaseItem");
        battleEff = gameObject.FindChild("RootNode/Root/LeftCenterPanel/LeftCenterPanelTweenNode/LeftBtnAni/CampBattleMoudle/EUI_CampBattle02");

        // Camp flag objects keyed by string; created empty here and filled later.
        leftCampFlagDic = new Dictionary<string, GameObject>();

        lblBattleKill = gameObject.FindChild<Text>("RootNode/Root/LeftCenterPanel/LeftCenterPanelTweenNode/LeftBtnAni/CampBattleMoudle/KillAndDie/Kill/Text");
        lblMaxBattleKill = gameObject.FindChild<Text>("RootNode/Root/LeftCenterPanel/LeftCenterPanelTweenNode/LeftBtnAni/CampBattleMoudle/KillAndDie/MaxKill/Text");

        boardBg = gameObject.FindChild("RootNode/Root/LeftCenterPanel/LeftCenterPanelTweenNode/LeftBtnAni/CampBattleMoudle/BroadcastBG");
        lblBoard = gameObject.FindChild<Text>("RootNode/Root/LeftCenterPanel/LeftCenterPanelTweenNode/LeftBtnAni/CampBattleMoudle/BroadcastBG/BroadcastTip");
        boardPoint1 = gameObject.FindChild<Transform>("RootNode/Root/LeftCenterPanel/LeftCenterPanelTweenNode/LeftBtnAni/CampBattleMoudle/BroadcastBG/point1");
        // Pending actions that each take a CampBattlePanel; the list starts empty.
        campBattleCallBack = new List<Action<CampBattlePanel>>();

        sevenDayBtn = gameObject.FindChild<Button>("SevenDay");

        limitAcivityBtn = gameObject.FindChild<Button>("limitBtn");
        wonderfulBtn = gameObject.FindChild<Button>("wonderfulBtn");
        limitGiftBtn = gameObject.FindChild<Button>("LimitGift");
        marryBtn = gameObject.FindChild<Button>("Marry");
        divineBtn = gameObject.FindChild<Button>("DivineWeapon");
        luckyBagBtn = gameObject.FindChild<Button>("LuckyBag");
        mountRecruitBtn = gameObject.FindChild<Button>("MountRecruit");
        flowerRankBtn = gameObject.FindChild<Button>("FlowerRank");

        hangUpBtn = gameObject.FindChild<Button>("HangUpBtn");

        // Red-point objects for the main-view entries; their order is fixed here, so code that
        // reaches them by array index depends on it.
        mainViewRedPoints = new GameObject[]{
            gameObject.FindChild("RootNode/Root/LeftTopPanel/HideNode/headbg/RedPoint"),
            gameObject.FindChild("RootNode/Root/RightTopPanel/Mail/RedPoint"),
            gameObject.FindChild("bag/RedPoint"),
            gameObject.FindChild("RootNode/Root/RightTopPanel/HideRightTop/ActivityBtnContainer/GridLayerOut/Mall/RedPoint"),
            gameObject.FindChild("SevenDay/redPoint"),
            gameObject.FindChild("RootNode/Root/RightTopPanel/HideRightTop/ActivityBtnContainer/GridLayerOut/limitBtn/redPoint"),
            gameObject.FindChild("RootNode/Root/RightTopPanel/HideRightTop/ActivityBtnContainer/GridLayerOut/wonderfulBtn/redPoint"),
            gameObject.FindChild("RootNode/Root/RightTopPanel/HideRightTop/activity/redPoint"),
            gameObject.FindChild("RootNode/Root/RightTopPanel/HideRightTop/ActivityBtnContainer/GridLayerOut/firstrecharge/redPoint"),
            gameObject.FindChild("RootNode/Root/RightTopPanel/HideRightTop/ActivityBtnContainer/GridLayerOut/CycleAward/redPoint"),
        };

        // Five pathfinding indicator objects, held in the order road01 to road05.
        autoFindRoadObj = new GameObject[]{
            gameObject.FindChild("road01"),
            gameObject.FindChild("road02"),
            gameObject.FindChild("road03"),
            gameObject.FindChild("road04"),
            gameObject.FindChild("road05"),
        };

        // Five hang-up indicator objects, held in the order hangup01 to hangup05.
        hangupArray = new GameObject[]{
            gameObject.FindChild("hangup01"),
            gameObject.FindChild("hangup02"),
            gameObject.FindChild("hangup03"),
            gameObject.FindChild("hangup04"),
            gameObject.FindChild("hangup05"),
        };

        btnWeeklyActivity = gameObject.FindChild<Button>("RootNode/Root/RightTopPanel/HideRightTop/activity/zhouhuodongBtn");
        // The weekly activity button starts hidden. When clicked, it creates ActivityPanel before
        // calling into it, because CallPanelFunc targets that panel.
        btnWeeklyActivity.gameObject.SetActive(false);
        BindButton(btnWeeklyActivity, () =>
        {
            UIManager.CreatePanel<ActivityPanel>();
            UIManager.CallPanelFunc<ActivityPanel>(OnCallPlayerMainViewPanel);
        });
        InitBossRank();
        InitWorldBossPart();
        bDestoryOnHide = false;

        // The feature initializers run after every cached reference above is set and before
        // funcPanelHeight is read below.
        InitLeftBtnFunc();
        InitSkillUI();                                                          
        InitFollowPanel();
        InitTaskUI();
        InitActivityBtn();
        InitSecretPanel();
        InitSelectPlayerUI();
        ModiUIScale();
        InitBorderPanel();
        InitGroupUI();
        InitWantedUI();
        InitFuncActivityPanel();
        InitGuildPanel();
        InitBossTab();
        InitNPCBtns();
        InitCharacter();
        InitChat();
        InitTeamComponent();
        InitMiniMap();
        // The role gets its reference to this panel partway through init, so the initializers
        // after this line can reach the panel through the role.
        ObjectManager._mRole.mPlayerMainPanel = this;
        InitWelfarePart();
        // Reads the function panel's height after the initializers above have run.
        funcPanelHeight = funPanelMid.sizeDelta.y;
        animationEnd = true;
        InitBossInvadePanel();
        InitPracticeBoss();
        // Clear receives the scene-change arguments; its first argument is read as a bool.
        GameSceneManager.mSceneChanged.AppendCalls(Clear);
        BindRedPoint();
        BindButtons();
        // Subscribes to the activity list callback so OnUpdateActivityShow runs whenever that
        // callback is raised.
        MessageHandler.ShowActivityListCallBack += OnUpdateActivityShow;

        // Screen fitting is the last step of init.
        StartSpecialScreenFit();
    }

    /// <summary>
    /// Runs every time the panel opens, unlike OnInit.
    /// </summary>
    public override void Open(params object[] showParams)
    {
        base.Open(showParams);
        UIManager.CreatePanel<PlayerHeadPanel>();
        UIManager.CreatePanel<HurtTextPanel>();
        UIManager.CreatePanel<SystemText>();
        RefreshAllInfo();

        // Starts a repeating timer under the key PlayerMapControlPanel_map with a 0 interval,
        // calling MapUpdate.
        TimerManager.AddTimerRepeat("PlayerMapControlPanel_map", 0f, MapUpdate);
        if (ObjectManager.mRole != null)
        {
            // When a role exists, runs its EscortID change handler with the current property name.
            ObjectManager.mRole.OnPropEscortIDChange("EscortID");
        }
        // Registers this panel with the role again each time it opens, in addition to the
        // registration made during init.
        ObjectManager.mRole.mPlayerMainPanel = this;
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // Shows the shared background and money title panels each time this panel opens.
        UIManager.ShowBackgroundPanel(true);
        UIManager.ShowMoneyTitlePanel(true);
    }
    /// <summary>
    /// Gives other code the bag button's transform, for example as a screen position target.
    /// </summary>
    public Transform GetBagBtnTransform()
    {
        return bag.transform;
    }

    /// <summary>
    /// Scene-change handler. args[0] must be a bool or the cast throws; when it is false nothing
    /// happens, and when it is true the press state clears and the right-top buttons are marked
    /// open again.
    /// </summary>
    void Clear(params object[] args)
    {
        bool bDead = (bool)args[0];
        if (!bDead)
        {
            return;
        }
        isPress = false;
        isRightUpBtnsOpen = true;
    }

    void BindRedPoint()
    {
        // The seven-day red point is bound only while the server start day count is below 9: day 8
        // binds it, day 9 and later do not. The day count is also passed to AddRedPoint.
        if (UtilTools.GetServerStartDays() < 9)
        {
            RedPointHelp.AddRedPoint(this, SevenDayAwardPanel.SubPanelType.SevenRank.ToString(), Vector2.zero, sevenDayBtn.gameObject, IsShowSevenDayRedPoint
                , UtilTools.GetServerStartDays(), true);
            // Any change in the seven-day record state refreshes this panel's red points.
            ObjectManager.mRole.sevenDayRecordData.StateChangedCallBack.AppendCalls((vars) =>
            {
                RedPointHelp.UpdateRedPoint(this);
            });
        }
        // The wonderful and month-card red points are bound every time, both placed at offset (-7,
        // -7); the month card uses PayShoppingPanel's static check.
        RedPointHelp.AddRedPoint(this, "wonderfulBtn", new Vector3(-7f, -7f), wonderfulBtn.gameObject, IsShowWonderBtnRedPoint);
        RedPointHelp.AddRedPoint(this, "MonthCard", new Vector3(-7f, -7f), monthCardBtn.gameObject, PayShoppingPanel.IsShowMonthCardRedPoint);
    }
}
