/*
 * Shows the arena lobby: the player's currencies, rank and fight power, plus up to three opponents
 * drawn as 3D models with name, power and rank labels. OnInit looks up the widgets once. OnOpen
 * subscribes to role data callbacks and then asks the server for arena and opponent data. The
 * replies arrive through RefreshBaseInfo and RefreshChallengeObjInfo, and the second one builds
 * the opponent models. OnClose removes those subscriptions. Two separate countdowns run: the
 * challenge cooldown, shown by OnCountDownHandler, and a three-second lock on the refresh button,
 * drawn as a fill mask by Update.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class ArenaPanel : PanelLogic
{
    /// <summary>
    /// Key for the refresh-button lock timer. The timer is started in BindAllBtn, ended in
    /// OnRefreshHandler and also destroyed in OnClose if it is still running.
    /// </summary>
    const string refreshTimer = "ChallengeRefreshTimer";

    Text coinLab;
    Text silverLab;
    Text moneyLab;
    Button moneyAddBtn;
    Button silverAddBtn;

    Button closeBtn;
    Button helpBtn;
    Button shopBtn;
    Button rankingBtn;
    Button reportBtn;
    Button rankingRewardBtn;

    Text rewardResetLab;
    Text mineFightPowerLab;
    Text mineRankingLab;

    RawImage renderTex;
    GameObject[] otherObjs;
    Text[] otherNameLabs;
    Text[] otherFightPowerLabs;
    Text[] otherRankingLabs;
    Button[] challengeBtns;

    Text challengeCDLab;
    Text freeChangeNumLab;
    Button buyChangeBtn;
    Button refreshBtn;
    Button clearCDBtn;
    Image cdMask;

    GameObject challengeCD;


    ModelUIFactory.UIModelsInfo modelLoader;

    /// <summary>
    /// Total challenge chances from the server. Remaining free chances are this total minus
    /// baseinfo.challengeNumUsed, and the buy dialog uses it to pick the price tier.
    /// </summary>
    int totalChanceNum = 0;
    /// <summary>
    /// Last arena info received. RefreshChallengeObjInfo compares opponent ranks against it, and
    /// RefreshChallengeNumLeft reads its used count.
    /// </summary>
    CRoleObject.ArenaInfo baseinfo;
    /// <summary>
    /// False while the refresh lock is running, so repeated clicks inside three seconds send no
    /// extra requests.
    /// </summary>
    bool canRefresh = true;

    UnityEngine.Camera uiCamera;
    RectTransform leftRoot = null;
    RectTransform rightRoot = null;

    List<CRoleObject.ArenaChallengeObjInfo> challengeObjInfoList;
    /// <summary>
    /// Screen positions for the opponent info blocks. They are computed once from the model scene's
    /// flag points and then cached for the panel's lifetime.
    /// </summary>
    Vector3[] flagPos;
    /// <summary>
    /// Remaining and total seconds of the refresh lock. Update counts curCD down each frame and
    /// stops once it is no longer positive.
    /// </summary>
    float curCD;
    float totalCD;

    public ArenaPanel(string prefabId)
        : base("ArenaPanel")
    {

    }

    protected override void OnInit()
    {
        // Needed to turn model-camera viewport points back into UI-space positions in
        // SelfAdaptionChallengeObjsIntro.
        uiCamera = GameObject.FindWithTag("UICamera").GetComponent<Camera>();

        GameObject allNode = gameObject.FindChild("AllPanel");
        //	大厅界面
        coinLab = gameObject.FindChild<Text>("Root/Top/Coin/Text", allNode);
        moneyLab = gameObject.FindChild<Text>("Root/Top/Money/Text", allNode);
        silverLab = gameObject.FindChild<Text>("Root/Top/Silver/Text", allNode);
        moneyAddBtn = gameObject.FindChild<Button>("Root/Top/Money/btnAddCount", allNode);
        silverAddBtn = gameObject.FindChild<Button>("Root/Top/Silver/btnAddCount", allNode);

        closeBtn = gameObject.FindChild<Button>("Root/Top/ClosedBtn", allNode);
        helpBtn = gameObject.FindChild<Button>("Root/Help", allNode);
        shopBtn = gameObject.FindChild<Button>("Side/Left/ShopBtn", allNode);
        rankingBtn = gameObject.FindChild<Button>("Side/Left/RankingBtn", allNode);
        reportBtn = gameObject.FindChild<Button>("Side/Left/ReportBtn", allNode);
        rankingRewardBtn = gameObject.FindChild<Button>("Side/Left/RewardBtn", allNode);

        rewardResetLab = gameObject.FindChild<Text>("Side/Right/RewardResetLab", allNode);
        mineFightPowerLab = gameObject.FindChild<Text>("Side/Right/MineFightPower/MineFightPowerValueLab", allNode);
        mineRankingLab = gameObject.FindChild<Text>("Side/Right/MineRanking/MineRankingValueLab", allNode);

        //----自适应
        leftRoot = gameObject.FindChild<RectTransform>("AllPanel/Side/Left");
        rightRoot = gameObject.FindChild<RectTransform>("AllPanel/Side/Right");
        //----

        renderTex = gameObject.FindChild<RawImage>("Root/Mid/RenderTex", allNode);
        // Three fixed opponent slots. Each one is found under Infos/1 to Infos/3, and the same
        // index is used for labels, buttons and flag points.
        otherObjs = new GameObject[3];
        otherNameLabs = new Text[3];
        otherFightPowerLabs = new Text[3];
        otherRankingLabs = new Text[3];
        challengeBtns = new Button[3];
        for (int i = 0; i < 3; ++i)
        {
            otherObjs[i] = gameObject.FindChild(UtilTools.StringBuilder("AllPanel/Root/Mid/Infos/", i + 1));
            otherNameLabs[i] = gameObject.FindChild<Text>("NameLab", otherObjs[i]);
            otherFightPowerLabs[i] = gameObject.FindChild<Text>("FightPowerLab", otherObjs[i]);
            otherRankingLabs[i] = gameObject.FindChild<Text>("Ranking/RankingLab", otherObjs[i]);
            challengeBtns[i] = gameObject.FindChild<Button>("ChallengeBtn", otherObjs[i]);
        }

        challengeCDLab = gameObject.FindChild<Text>("Side/Right/ChallengeCD/ChallengeCDLab", allNode);
        freeChangeNumLab = gameObject.FindChild<Text>("Side/Right/FreeChangeLab", allNode);
        buyChangeBtn = gameObject.FindChild<Button>("Side/Right/BuyChangeBtn", allNode);
        refreshBtn = gameObject.FindChild<Button>("Side/Right/RefreshBtn", allNode);
        clearCDBtn = gameObject.FindChild<Button>("Side/Right/ChallengeCD/ClearCDBtn", allNode);
        cdMask = gameObject.FindChild<Image>("CD", refreshBtn.gameObject);

        challengeCD = gameObject.FindChild("Side/Right/ChallengeCD", allNode);
        canRefresh = true;

        // Clicking the coin icon shows the item tip for the currency whose balance coinLab shows.
        BindButton(gameObject.FindChild<Button>("AllPanel/Root/Top/Coin/Image"), () =>
        {
            ItemInfo itemInfo = UtilsProp.GetItemInfo("CapitalBattleSoul");
            if (itemInfo != null)
            {
                Instance.Get<ShowTip>().ShowItemTip(itemInfo, ShowTip.OpenType.Others, 0, false, true);
            }
        });

        // Subscribed here rather than in OnOpen. The panel hides itself whenever the scene-change
        // event reports an exit.
        GameSceneManager.mSceneChanged.AppendCalls(OnExitCallback);

        // 特殊屏幕适配
        StartSpecialScreenFit();
    }

    protected override void OnOpen(object[] showParams)
    {
        // The loading overlay stays up until the opponent models finish loading in
        // RefreshChallengeObjInfo's model callback.
        UIManager.OpenUILoadingPanel(string.Empty);

        // The callbacks are registered before the two requests below are sent, so the replies
        // reach this panel's handlers.
        ObjectManager.mRole.getArenaInfoCallback.AppendCalls(RefreshBaseInfo);
        ObjectManager.mRole.getChallengeObjInfoCallback.AppendCalls(RefreshChallengeObjInfo);
        ObjectManager.mRole.refreshChallengeNumLeftCallback.AppendCalls(RefreshChallengeNumLeft);
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_BATTLE_SOUL, RefreshCoin);
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, RefreshSilver);
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_Gold, RefreshMoney);
        MessageHandler.GetArenaInfo();
        MessageHandler.GetChallengeObjInfos();

        // Only starts the countdown when a cooldown remains; otherwise the cooldown row stays
        // hidden from the start.
        float time = SkillControl.GetSkillCD(216);
        if (time > 0)
        {
            TimerManager.AddTimerCount("COOLDOWN_ARENA_CHALLENGE", SkillControl.GetSkillCD(216), OnCountDownHandler);
        }
        else
        {
            challengeCD.SetActive(false);
        }

        ArenaData arenaData = TemplateManager.GetTemplateData<ArenaData>();
        // Template id 1 is the arena configuration row that every lookup in this panel reads.
        ArenaTpl arenaTpl = arenaData.GetTemplate(1);
        rewardResetLab.text = string.Format(TextManager.GetUIString("ArenaPanel_RewardReset"), arenaTpl.RankRewardTime);

        BindAllBtn();
    }


    protected override void OnClose(bool pushSelf)
    {
        ObjectManager.mRole.getArenaInfoCallback.RemoveCalls(RefreshBaseInfo);
        ObjectManager.mRole.getChallengeObjInfoCallback.RemoveCalls(RefreshChallengeObjInfo);
        ObjectManager.mRole.refreshChallengeNumLeftCallback.RemoveCalls(RefreshChallengeNumLeft);
		GameSceneManager.mSceneChanged.RemoveCalls(OnExitCallback);

        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_BATTLE_SOUL, RefreshCoin);
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_Gold, RefreshMoney);
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, RefreshSilver);
        // Frees the opponent models created through CreateUIModels.
        ModelUIFactory.DestroryUIModel(modelLoader);

        if (TimerManager.IsHaveTimer(refreshTimer))
        {
            TimerManager.Destroy(refreshTimer);
        }
        // 特殊屏幕适配
        EndSpecialScreenFit();
    }
    #region EventCallBack
    public void RefreshBaseInfo(params object[] args)
    {
        // Expects the ArenaInfo object as the first argument. Example: a total of 5 and 2 used
        // shows 3 free chances.
        CRoleObject.ArenaInfo info = (CRoleObject.ArenaInfo)args[0];
        baseinfo = info;
        totalChanceNum = info.challengeNumTotel;
        UIHelp.ShowSelfPower(mineFightPowerLab);
        mineRankingLab.text = info.ranking.ToString();
        freeChangeNumLab.text = string.Format(TextManager.GetUIString("ArenaPanel_FreeChanceNum"), info.challengeNumTotel - info.challengeNumUsed);
    }

    public void RefreshChallengeObjInfo(params object[] args)
    {
        // The list is reused across refreshes and cleared each time. At most three entries are
        // taken from args, and slots with no argument are hidden.
        if (challengeObjInfoList == null)
        {
            challengeObjInfoList = new List<CRoleObject.ArenaChallengeObjInfo>();
        }
        challengeObjInfoList.Clear();

        for (int i = 0; i < 3; ++i)
        {
            if (i >= args.Length)
            {
                otherObjs[i].SetActive(false);
                continue;
            }
            CRoleObject.ArenaChallengeObjInfo objInfo = (CRoleObject.ArenaChallengeObjInfo)args[i];
            challengeObjInfoList.Add(objInfo);
        }

        // With no opponents there is nothing to build, so no models are requested.
        if (challengeObjInfoList.Count == 0)
        {
            return;
        }

        // Ascending by rank number, so slot 0 shows the best-ranked opponent and the models line
        // up with the labels in that order.
        challengeObjInfoList.Sort((x, y) => { return x.ranking.CompareTo(y.ranking); });

        RoleModel[] roleModels = new RoleModel[challengeObjInfoList.Count];
        for (int i = 0; i < challengeObjInfoList.Count; ++i)
        {
            CRoleObject.ArenaChallengeObjInfo objInfo = challengeObjInfoList[i];
            roleModels[i] = objInfo.modelInfo;
            otherNameLabs[i].text = objInfo.name;
            UIHelp.ShowPower(otherFightPowerLabs[i], objInfo.fightPower, "ArenaPanel_OtherFightPower");
            otherRankingLabs[i].text = objInfo.ranking.ToString();

            // An opponent can be challenged only when their rank number is lower than the
            // player's. Example: with the player at rank 50, a rank-45 opponent gets a button and
            // a rank-60 one does not. A player rank of 0 or less shows every button.
            if (objInfo.ranking >= baseinfo.ranking && baseinfo.ranking > 0)
            {
                challengeBtns[i].gameObject.SetActive(false);
            }
            else
            {
                challengeBtns[i].gameObject.SetActive(true);
                // objInfo is declared inside the loop, so each closure keeps its own opponent.
                // Clicking during cooldown offers the clear-cooldown dialog instead of sending a
                // challenge.
                BindButton(challengeBtns[i], () =>
                {
                    float time = SkillControl.GetSkillCD(216);
                    if (time > 0)
                    {
                        NeedClearCD();
                    }
                    else
                    {
                        MessageHandler.ChallengeSomeone(objInfo.name);
                    }
                });
            }
        }

        // Passes the previous loader in and stores the new one in the callback. Only after loading
        // does it hide the overlay, place the info blocks, turn on the flag effects and show the
        // filled slots.
        ModelUIFactory.CreateUIModels("RenderTextureModelWithThree", renderTex.gameObject, null, roleModels, false, modelLoader, (uInfo) =>
        {
            modelLoader = uInfo;
            UIManager.HideUILoadingPanel();
            SelfAdaptionChallengeObjsIntro();
            playEffect();
            for (int i = 0; i < challengeObjInfoList.Count; ++i)
            {
                otherObjs[i].SetActive(true);
            }
        });
    }

    public void RefreshChallengeNumLeft(params object[] args)
    {
        // Replaces the total from the server push. The used count still comes from the last
        // baseinfo.
        totalChanceNum = (int)args[0];
        freeChangeNumLab.text = string.Format(TextManager.GetUIString("ArenaPanel_FreeChanceNum"), totalChanceNum - baseinfo.challengeNumUsed);
    }

    public void RefreshCoin(long value)
    {
        // The balance arrives as a long and is shown after casting to int. RefreshSilver and
        // RefreshMoney work the same way.
        coinLab.text = ((int)value).ToString();
    }

    public void RefreshSilver(long value)
    {
        silverLab.text = ((int)value).ToString();
    }
    public void RefreshMoney(long value)
    {
        moneyLab.text = ((int)value).ToString();
    }
    #endregion

    void FightResultTipChange(int index, bool real)
    {
        GameObject obj = reportBtn.gameObject.FindChild("RedPoint");
        if (obj != null)
        {
            obj.SetActive(real);
        }
    }

    void playEffect()
    {
        // Turns on the effect under flagPoint_N for each loaded model, with N running from 1 to
        // the model count.
        for (int i = 0; i < modelLoader.oModels.Length; ++i)
        {
            GameObject effect = modelLoader.oRoot.FindChild(UtilTools.StringBuilder("flagPoint_", i + 1, "/effect"));
            effect.SetActive(true);
        }
    }

    /// <summary>
    /// 计算自适应的对手名称位置
    /// </summary>
    void SelfAdaptionChallengeObjsIntro()
    {
        // Runs only after models exist, because the flag points live inside the model scene.
        if (modelLoader == null)
        {
            return;
        }
        if (flagPos == null)
        {
            flagPos = new Vector3[otherObjs.Length];
            for (int i = 0; i < otherObjs.Length; ++i)
            {
                GameObject flagPoint = modelLoader.oRoot.FindChild(UtilTools.StringBuilder("flagPoint_", i + 1));
                // Projects each flag point from the model camera's view into UI world space. It
                // keeps the info block's own z so its depth is unchanged.
                Vector3 viewPortPos = modelLoader.camera.WorldToViewportPoint(flagPoint.transform.position);
                flagPos[i] = uiCamera.ViewportToWorldPoint(viewPortPos);
                flagPos[i].z = otherObjs[i].transform.position.z;
                otherObjs[i].transform.position = flagPos[i];
            }
        } 
    }

    void BindAllBtn()
    {
        BindButton(helpBtn, () =>
        {
            UIManager.CreatePanel<SystemTips>(true, TextManager.GetUIString("ArenaPanel_Desc001"), TextManager.GetUIString("ArenaPanel_Desc002"));
        });

        BindButton(shopBtn, () =>
        {
            UIManager.CreatePanel<ShopPanel>(true, ShopTab.AthleticsShop);
            HideSelf(true);
        });

        BindButton(rankingBtn, () =>
        {
            UIManager.CreatePanel<RankPanel>(true, "arena_rank_list");
            HideSelf(true);
        });

        BindButton(moneyAddBtn, () =>
        {
            UIManager.CreatePanel<PayShoppingPanel>(true, ShopPanelTab.Charge);
        });

        BindButton(silverAddBtn, () =>
        {
            UIManager.CreatePanel<ExchangePanel>(true, MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER);
        });

        BindButton(closeBtn, () =>
        {

            HideSelf();
        });

        BindButton(refreshBtn, () =>
        {
            if (canRefresh)
            {
                // Locks the button for three seconds and requests a fresh opponent list. The reply
                // comes back through RefreshChallengeObjInfo, and the timer's final tick unlocks
                // the button.
                canRefresh = false;
                refreshBtn.interactable = canRefresh;
                totalCD = 3f;
                curCD = totalCD;
                MessageHandler.GetChallengeObjInfos();
                TimerManager.AddTimerCount(refreshTimer, totalCD, OnRefreshHandler);
            }

        });

        BindButton(buyChangeBtn, () =>
        {
            string moneyNum;
            ArenaData Configdata = TemplateManager.GetTemplateData<ArenaData>();
            ArenaTpl arenaTpl = Configdata.GetTemplate(1);

            // Chances bought so far select the fee tier, and the last fee is reused beyond the end
            // of the array. Example: with FreeChance 5 and a total of 7, the fee at index 2 is
            // used.
            int buyChanceTime = totalChanceNum - arenaTpl.FreeChance;
            if (buyChanceTime < arenaTpl.chanceFeeArray.Length)
            {
                moneyNum = arenaTpl.chanceFeeArray[buyChanceTime];
            }
            else
            {
                moneyNum = arenaTpl.chanceFeeArray.LastOrDefault();
            }

            string showText = string.Empty;
            // The limit shown is the base BuyChanceLimit plus the VIP bonus for the player's VIP
            // level.
            showText = string.Format(TextManager.GetSysString("ui_form_arena_buy_1"), moneyNum, buyChanceTime.ToString(), ObjectManager.mRole.VipLevel, arenaTpl.BuyChanceLimit + TemplateManager.GetTemplateData<VipRightData>().GetVipMaxTimes("buy_challenge_times", ObjectManager.mRole.VipLevel));

            SystemPrompt.ShowMsgBox(TextManager.GetSysString("UI30108"), showText, PromptType.Style.CANCEL_OK, (data) =>
            {
                // The fee string is parsed to an int, and an empty fee counts as 0. The lambda
                // passed to HaveEnoughMoney sends the same buy command. When the check returns
                // true the command is sent right here; otherwise the panel hides.
                if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, string.IsNullOrEmpty(moneyNum) ? 0 : int.Parse(moneyNum), true, () =>
                {
                    GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_BUY_INFO, (int)NetCustomBuyType.BUY_ARENA_CHALLENGE_TIMES);

                }))
                {
                    //金钱足够  直接扣
                    GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_BUY_INFO, (int)NetCustomBuyType.BUY_ARENA_CHALLENGE_TIMES);
                }

                else
                {
                    HideSelf();
                }

            });
        });

        BindButton(clearCDBtn, () =>
            {
                NeedClearCD();
            });

        BindButton(rankingRewardBtn, () =>
            {
                UIManager.CreatePanel<RankRewardPanel>(true, RankRewardType.Arena, baseinfo.ranking);
            });

        BindButton(reportBtn, () =>
        {
            UIManager.CreatePanel<ArenaFightResultPanel>(true);
        });
    }

    private void OnRefreshHandler(int count, params object[] args)
    {
        // A count of 0 is the timer's last tick. That is when the refresh button becomes usable
        // again.
        if (count == 0)
        {
            canRefresh = true;
            refreshBtn.interactable = canRefresh;
            if (TimerManager.IsHaveTimer(refreshTimer))
            {
                TimerManager.Destroy(refreshTimer);
            }
        }
    }


    void OnCountDownHandler(int count, params object[] args)
    {
        if (challengeCDLab != null)
        {
            // Shows the remaining seconds only while both the timer count and the cooldown are
            // above zero. Otherwise it hides the row and ends the timer.
            if (count > 0)
            {
                float time = SkillControl.GetSkillCD(216);
                if (time > 0)
                {
                    challengeCDLab.text = string.Format(TextManager.GetUIString("ArenaPanel_ChanceCD"), UtilTools.TimeFormatWithoutHour(count));
                    challengeCD.SetActive(true);
                }
                else
                {
                    challengeCD.SetActive(false);
                    TimerManager.Destroy("COOLDOWN_ARENA_CHALLENGE");
                }
            }
            else
            {
                challengeCD.SetActive(false);
                TimerManager.Destroy("COOLDOWN_ARENA_CHALLENGE");
            }
        }
    }

    void OnExitCallback(params object[] args)
    {
        // The scene-change event's first argument is a bool, and the panel closes only when it is
        // true.
        bool isExit = (bool)args[0];
        if (isExit)
        {
            HideSelf();
        }
    }

    void NeedClearCD()
    {
        ArenaData configData = TemplateManager.GetTemplateData<ArenaData>();
        ArenaTpl baseInfo = configData.GetTemplate(1);
        // The fee comes from template 1's ClearCDFee, and the same value is checked against the
        // player's silver. As with buying chances, the lambda and the direct branch both send the
        // clear-cooldown request.
        string showStr = string.Format(TextManager.GetSysString("ui_form_arena_buy_2"), baseInfo.ClearCDFee);
        SystemPrompt.ShowMsgBox(TextManager.GetSysString("UI30108"), showStr, PromptType.Style.CANCEL_OK, (data) =>
        {
            if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, baseInfo.ClearCDFee, true, () =>
            {
                MessageHandler.ClearArenaCD();
            }))
            {
                //金钱足够
                MessageHandler.ClearArenaCD();
            }

        });
    }

    void Update()
    {
        // Drains the refresh lock each frame and shrinks the mask in step. Example: 1.5 seconds
        // into a 3-second lock, fillAmount is 0.5.
        if (curCD > 0f)
        {
            curCD -= Time.deltaTime;
            if (cdMask != null)
            {
                cdMask.fillAmount = curCD / totalCD;
            }
        }
    }

    //--锁定是界面的固定位置--
    void StartSpecialScreenFit()
    {
        // Only one device type gets the fixed side-root layout. It is registered under the key
        // "ArenaPanel", which EndSpecialScreenFit later clears.
        if (ResolutionConstrain.Instance.CheckMDeviceType() == DeviceSpace.I_PHONE_X)
        {
            Instance.Get<SpecialScreen>().AddToScreenFitDic("ArenaPanel", new RectTransform[] { leftRoot }, new RectTransform[] { rightRoot });
            Instance.Get<SpecialScreen>().OnScreenRotate();
        }
    }

    void EndSpecialScreenFit()
    {
        if (ResolutionConstrain.Instance.CheckMDeviceType() == DeviceSpace.I_PHONE_X)
        {
            Instance.Get<SpecialScreen>().ClearScreenFitDic("ArenaPanel");
        }
    }
}
