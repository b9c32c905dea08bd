/*
 * Drives the activity parts of the player's main HUD: fixed left-side entry buttons with named
 * countdown timers, right-side activity items cloned from a template, an arena fight mode, and a
 * battle-guide mode that hides the HUD and unlocks skill slots as tasks arrive. Left buttons are
 * looked up through mDicFunBtnData and right items through dicActivityTimeDonw, so InitActivityBtn
 * must build both before any show or hide call. The activity countdowns run through TimerManager
 * under string keys, and they destroy any timer under the same key before adding a new one. Each
 * tick callback updates the item's text and hides or removes the item when the count reaches zero.
 * Arena and guide modes subscribe to role and scene-change callbacks on entry and remove those
 * subscriptions themselves later.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using System.Collections.Generic;
using System.Text;

public partial class PlayerMainPanel : PanelLogic
{
    #region Activity
    public List<Action<CampBattlePanel>> campBattleCallBack = new List<Action<CampBattlePanel>>();
    private string PMPRedPacketDealy = string.Empty;
    private string minPetID = string.Empty;
    public static string activityTipID = "ActivityTipID";
    private Dictionary<string, GameObject> leftCampFlagDic = new Dictionary<string, GameObject>();
    private bool animationEnd = true;
    public UserDelegate onHideFucPanel = new UserDelegate();
    public float updateInterval = 0.5f;
    private Dictionary<string, DropItem> dropItemDic = new Dictionary<string, DropItem>();
    #endregion

    public PlayerMainPanel(string name) : base(name) { }

    #region 活动
    /// <summary>
    /// Must run before VisialActivityBtn or VisialRightActivityBtn. A missing mDicFunBtnData only
    /// makes lookups return null, but VisialRightActivityBtn calls ContainsKey on
    /// dicActivityTimeDonw without checking it first.
    /// </summary>
    private void InitActivityBtn()
    {
        CreateActivityBtn();
        CreateRightActivityBtn();
    }

    /// <summary>
    /// 创建左边功能按钮
    /// </summary>
    void CreateActivityBtn()
    {
        // Each FunBtnData pairs a button with its time label and, once a countdown starts, the
        // TimerManager key kept in strTimer.
        mDicFunBtnData = new DictionaryEx<FunBtnDefine, FunBtnData>();

        //阵营战入口
        FunBtnData data = new FunBtnData();
        data.btn = gameObject.FindChild<Button>("RootNode/Root/RightTopPanel/HideRightTop/ActivityBtnContainer/GridLayerOut02/CampBattle");
        // The battle is joined only from the prompt's callback, after the player confirms the
        // CANCEL_OK box.
        BindButton(data.btn, () =>
        {
            SystemPrompt.ShowMsgBox("UI_Tips", TextManager.GetString("CampBattle_CampStartTip2"),
                PromptType.Style.CANCEL_OK,
                (PromptType tipData) =>
                {
                    MessageHandler.OnLogicJoinBattle();
                });
        }, UIBase.ButtonAniType.shake, true, 0.5f, 119);
        data.text = gameObject.FindChild<Text>("RootNode/Root/RightTopPanel/HideRightTop/ActivityBtnContainer/GridLayerOut02/CampBattle/Time");
        mDicFunBtnData.Add(FunBtnDefine.CampBattle, data);

        //勇者阵营转职
        data = new FunBtnData();
        data.btn = gameObject.FindChild<Button>("RootNode/Root/RightTopPanel/HideRightTop/ActivityBtnContainer/GridLayerOut02/Selection");
        BindButton(data.btn, () =>
        {
            UIManager.CreatePanel<CampSelectionPanel>();
        }, UIBase.ButtonAniType.shake, true, 0.5f, 119);
        data.text = gameObject.FindChild<Text>("RootNode/Root/RightTopPanel/HideRightTop/ActivityBtnContainer/GridLayerOut02/Selection/Time");
        mDicFunBtnData.Add(FunBtnDefine.Selection, data);

        //副本入侵
        data = new FunBtnData();
        data.btn = gameObject.FindChild<Button>("RootNode/Root/RightTopPanel/HideRightTop/ActivityBtnContainer/GridLayerOut02/bossInvade");
        BindButton(data.btn, () =>
        {
            SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetUIString(string.Empty),
                PromptType.Style.CANCEL_OK,
                (PromptType tipData) =>
                {
                    // The target scene depends on today's local day of the month, for example
                    // GetBossInvadeScene(15) on the 15th. The entry position is then looked up for
                    // the route from the current scene to that scene before pathfinding starts.
                    int bossScene = GameConfigManager.GetBossInvadeScene((UtilTools.GetLocalDataTime()).Day);
                    string sceneID = bossScene.ToString();
                    Vector3 pos = TemplateManager.GetTemplateData<CrossSceneInfoData>().GetScenePos(GameSceneManager.sceneID.ToString(), sceneID);
                    FindRoadTool.FindPath(sceneID, pos);
                });
        }, UIBase.ButtonAniType.shake, true, 0.5f, 119);
        data.text = gameObject.FindChild<Text>("RootNode/Root/RightTopPanel/HideRightTop/ActivityBtnContainer/GridLayerOut02/Selection/Time");
        mDicFunBtnData.Add(FunBtnDefine.BossInvade, data);
    }

    /// <summary>
    /// Returns null both when the dictionary was never built and when the key is absent, so every
    /// caller null-checks the result.
    /// </summary>
    private FunBtnData GetActivityBtnData(FunBtnDefine btnDef)
    {
        FunBtnData data = null;
        if (mDicFunBtnData != null && mDicFunBtnData.TryGetValue(btnDef, out data))
        {
            return data;
        }

        return null;
    }

    /// <summary>
    /// Message-style entry point. args must hold the button id unboxable as int, the seconds left
    /// as int, and the show flag as bool, or the casts throw. A null array is ignored.
    /// </summary>
    public void VisialActivityBtn(object[] args)
    {
        if (args == null) return;

        FunBtnDefine def = (FunBtnDefine)(int)args[0];
        int iLeftTime = (int)args[1];
        bool show = (bool)args[2];

        VisialActivityBtn(def, iLeftTime, show);
    }

    /// <summary>
    /// Showing goes through StartActivityTimer. Hiding destroys the timer and deactivates the
    /// button whatever leftTime is.
    /// </summary>
    public void VisialActivityBtn(FunBtnDefine btnDef, int leftTime, bool isShow = true)
    {
        if (isShow)
        {
            StartActivityTimer(btnDef, leftTime);
        }
        else
        {
            DestroyActivityCountDown(btnDef);
        }
    }

    /// <summary>
    /// Only CampBattle gets a countdown with text updates. Selection and BossInvade are just made
    /// visible, so leftTime is ignored for them, and any other definition does nothing.
    /// </summary>
    private void StartActivityTimer(FunBtnDefine btnDef, int leftTime)
    {
        switch (btnDef)
        {
            case FunBtnDefine.CampBattle:
                StartActivity(leftTime, btnDef, CampBattleCountDownPrompt);
                break;
            case FunBtnDefine.Selection:
            case FunBtnDefine.BossInvade:
                StartActivity(btnDef);
                break;
        }
    }

    /// <summary>
    /// Visibility only, with no timer key assigned, so a later DestroyActivityCountDown finds no
    /// timer and just hides the button.
    /// </summary>
    private void StartActivity(FunBtnDefine btnDef)
    {
        FunBtnData btnData = GetActivityBtnData(btnDef);
        if (btnData != null)
        {
            btnData.btn.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 开始活动倒计时
    /// </summary>
    private void StartActivity(int nLeftTime, FunBtnDefine btnDef, UpdateCallback callback)
    {
        // A non-positive time or a missing role skips everything, leaving the button in its
        // current state.
        if (nLeftTime <= 0) return;
        if (ObjectManager.mRole == null) return;

        if (callback != null)
        {
            // The callback runs once at once, so the label shows the full time (for example 90
            // seconds) before the first timer tick.
            callback(btnDef, nLeftTime);
        }

        FunBtnData btnData = GetActivityBtnData(btnDef);
        if (btnData != null)
        {
            btnData.btn.gameObject.SetActive(true);

            // An existing key is reused and its old timer destroyed, so one countdown runs per
            // button. Otherwise the key comes from the same UtilTools.StringBuilder call that
            // DestroyActivityCountDown uses, so both address the same timer.
            if (!string.IsNullOrEmpty(btnData.strTimer))
            {
                if (TimerManager.IsHaveTimer(btnData.strTimer))
                {
                    TimerManager.Destroy(btnData.strTimer);
                }
            }
            else
            {
                btnData.strTimer = UtilTools.StringBuilder("CharacterActivity_", (int)btnDef);
            }
        }

        // The trailing arguments become OnActivityTimerUpdate's args: button id, callback and
        // starting time. The third entry is what lets that handler's length check pass.
        TimerManager.AddTimerCount(btnData.strTimer, nLeftTime, OnActivityTimerUpdate, btnDef, callback, nLeftTime);
    }

    /// <summary>
    /// 销毁倒计时
    /// </summary>
    private void DestroyActivityCountDown(FunBtnDefine btnDef)
    {
        // The key is recomputed instead of read from strTimer, so the timer is found even after
        // strTimer was cleared.
        string strTimer = UtilTools.StringBuilder("CharacterActivity_", (int)btnDef);
        if (TimerManager.IsHaveTimer(strTimer))
        {
            TimerManager.Destroy(strTimer);
        }

        FunBtnData btnData = GetActivityBtnData(btnDef);
        if (btnData != null)
        {
            // Clearing strTimer makes the next StartActivity build the key again.
            btnData.strTimer = string.Empty;
            btnData.btn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 活动倒计时更新
    /// </summary>
    private void OnActivityTimerUpdate(int count, params object[] args)
    {
        // Needs at least three args. Only the id and the callback are read here; the third entry
        // exists only to satisfy this guard.
        if (args.Length > 2)
        {
            FunBtnDefine param1 = (FunBtnDefine)(int)args[0];
            UpdateCallback callback = (UpdateCallback)args[1];
            FunBtnData btnData = GetActivityBtnData(param1);
            if (btnData != null)
            {
                // At zero the button hides, but strTimer keeps its key, so a later start destroys
                // any timer still registered under it.
                if (count <= 0)
                {
                    btnData.btn.gameObject.SetActive(false);
                }
            }

            if (callback != null)
            {
                // The callback also runs on the final tick, so the label is updated with the zero
                // count.
                callback(param1, count);
            }
        }
    }

    /// <summary>
    /// 阵营战3个状态
    /// </summary>
    private void CampBattleCountDownPrompt(params object[] args)
    {
        // Receives the button id and seconds from StartActivity or OnActivityTimerUpdate. The
        // indexer below needs the id to be in mDicFunBtnData.
        if (args == null || args.Length < 2) return;

        FunBtnDefine param1 = (FunBtnDefine)(int)args[0];
        int time = (int)args[1];

        Text txt = mDicFunBtnData[param1].text;

        if (txt != null)
        {
            // PREPARE picks the start text, COUNTDOWN the over text and START the in-battle text,
            // each formatted with the remaining seconds. In any other state the label keeps its
            // previous text.
            if (ObjectManager.mRole.campBattleState == MessageDefine.BattleState.BATTLE_STATE_PREPARE)
            {
                txt.text = string.Format(TextManager.GetString("PlayerMainPanel_Start"), UtilTools.ConvertSecsToHours(time));
            }
            else if (ObjectManager.mRole.campBattleState == MessageDefine.BattleState.BATTLE_STATE_COUNTDOWN)
            {
                txt.text = string.Format(TextManager.GetString("PlayerMainPanel_Over"), UtilTools.ConvertSecsToHours(time));
            }
            else if (ObjectManager.mRole.campBattleState == MessageDefine.BattleState.BATTLE_STATE_START) 
            {
                txt.text = string.Format(TextManager.GetString("PlayerMainPanel_InBattle"), UtilTools.ConvertSecsToHours(time));
            }
        }
    }

    /// <summary>
    /// 活动按钮
    /// </summary>
    private void CreateRightActivityBtn()
    {
        // The template item found here is cloned once per right-side activity, and
        // dicActivityTimeDonw maps each activity type to its clone.
        dicActivityTimeDonw = new Dictionary<ATDSDefine, ActivityTimeDownUnit>();
        rightActivityItem = gameObject.FindChild("RootNode/Root/RightTopPanel/HideRightTop/ActivityBtnContainer/GridLayerOut02/ActivityPanel/Activity");
    }

    /// <summary>
    /// 显示右边功能
    /// </summary>
    public void VisialRightActivityBtn(ATDSDefine activity, int leftTime, ATDState state, UnityAction timerEnd, UnityAction onClickEvent)
    {
        // For an existing entry, the same state returns early even if leftTime differs, so
        // repeated calls do not restart the countdown. A new state replaces the time, the end
        // callback and the click handler.
        ActivityTimeDownUnit unit = null;
        if (dicActivityTimeDonw.ContainsKey(activity))
        {
            unit = dicActivityTimeDonw[activity];

            if (state == unit.state)
                return;

            unit.state = state;
            unit.leftTime = leftTime;
            unit.onRightTimerEndDelegate = timerEnd;
            // Old listeners are removed first, so the new handler replaces the previous one
            // instead of stacking with it.
            unit.timeDonwItem.GetComponent<Button>().onClick.RemoveAllListeners();

            if (onClickEvent != null)
            {
                unit.timeDonwItem.GetComponent<Button>().onClick.AddListener(onClickEvent);
            }

            // The timer key comes from the unit's type name, and StartRightActivity destroys any
            // timer under it before adding a new one.
            unit.timerStr = unit.type + "RightActivityTimeDown";
        }
        else
        {
            // On first use the hidden template is cloned and attached under the template's own
            // parent, so it lays out beside the other items.
            GameObject item = UnityEngine.Object.Instantiate<GameObject>(rightActivityItem);

            item.transform.AttachTo(rightActivityItem.transform.parent, true);
            item.SetActive(true);

            unit = new ActivityTimeDownUnit(activity, item, leftTime, state, timerEnd, onClickEvent);
            dicActivityTimeDonw.Add(activity, unit);
        }

        // Both branches end here, so an update reapplies the icon, name and timer.
        StartRightActivity(unit);
    }

    /// <summary>
    /// The unit is closed before removal. Unknown types are ignored.
    /// </summary>
    public void DestroyRightActivityTimeDown(ATDSDefine type)
    {
        if (dicActivityTimeDonw.ContainsKey(type))
        {
            dicActivityTimeDonw[type].Close();
            dicActivityTimeDonw.Remove(type);
        }
    }

    private void StartRightActivity(ActivityTimeDownUnit activityUnit)
    {
        // An expired countdown is removed unless the state is Opening, which shows fixed text with
        // no timer. For example, leftTime 0 with Prepare removes the item, while leftTime 0 with
        // Opening keeps it. A missing role also removes the item.
        if ((activityUnit.leftTime <= 0 && activityUnit.state != ATDState.Opening) || ObjectManager.mRole == null)
        {
            DestroyRightActivityTimeDown(activityUnit.type);
            return;
        }

        activityUnit.timeDonwItem.SetActive(true);

        UGUISprite icon = activityUnit.timeDonwItem.FindChild<UGUISprite>("Image");
        Text name = activityUnit.timeDonwItem.FindChild<Text>("Name");

        DateTime dt = UtilTools.GetLocalDataTime();
        // The icon and name come from today's weekday entry for this type, with Sunday cast as 0.
        // Without an entry, config values keyed by the type name plus "Icon" or "Name" are used.
        ActivityUnit data = TemplateManager.GetTemplateData<ActivityTimeDownData>().GetActivityUnit((int)dt.DayOfWeek, (int)activityUnit.type);

        if (data != null)
        {
            icon.spriteName = data.IconName;
            name.text = TextManager.GetUIString(data.ActivityName);
        }
        else
        {
            icon.spriteName = GameConfigManager.GetStrVal(activityUnit.type + "Icon");
            name.text = TextManager.GetUIString(GameConfigManager.GetStrVal(activityUnit.type + "Name"));
        }

        // The old timer is destroyed in every state, so switching to Opening stops a running
        // countdown.
        if (TimerManager.IsHaveTimer(activityUnit.timerStr))
        {
            TimerManager.Destroy(activityUnit.timerStr);
        }

        if (activityUnit.state == ATDState.Opening)
        {
            Text timeText = activityUnit.timeDonwItem.FindChild<Text>("Time");
            if (timeText != null)
            {
                timeText.text = TextManager.GetString("PlayerMainPanel_Opening");
            }
        }
        else
        {
            // The unit itself is the only tick argument, and ActivityTimeCountDown reads it back
            // from args[0].
            TimerManager.AddTimerCount(activityUnit.timerStr, activityUnit.leftTime, ActivityTimeCountDown, activityUnit);
        }
    }

    private void ActivityTimeCountDown(int count, params object[] args)
    {
        if (args == null || args.Length < 1) return;

        ActivityTimeDownUnit param = (ActivityTimeDownUnit)args[0];

        if (param == null)
            return;

        string strText = string.Empty;

        Text timeText = param.timeDonwItem.FindChild<Text>("Time");
        if (timeText != null)
        {
            // Only Prepare and RestTime choose a format text. For other states strText stays
            // empty, so the label gets no time.
            switch (param.state)
            {
                case ATDState.Prepare:
                    strText = TextManager.GetString("PlayerMainPanel_Start");
                    break;
                case ATDState.RestTime:
                    strText = TextManager.GetString("PlayerMainPanel_Over");
                    break;
            }

            timeText.text = string.Format(strText, UtilTools.ConvertSecsToHours(count));
        }

        // At zero the end callback runs first, then the unit is closed and removed, then the role
        // refreshes its activity timers.
        if (count <= 0)
        {
            if (param.onRightTimerEndDelegate != null)
            {
                param.onRightTimerEndDelegate();
            }

            DestroyRightActivityTimeDown(param.type);

            if (ObjectManager.mRole != null)
            {
                ObjectManager.mRole.ForceRefreshActivityTimer();
            }
        }

        // For these two types, the role's activtiyTime mirrors each tick's count, including the
        // final zero.
        if (param.type == ATDSDefine.CentreCity || param.type == ATDSDefine.CampActivity2)
        {
            ObjectManager.mRole.activtiyTime = count;
        }
    }
    #endregion

    #region 3v3
    public void EntryArena()
    {
        // These three subscriptions are removed in FightEnd, while the scene-change subscription
        // is removed in ExitArena, so both must run to undo EntryArena.
        ObjectManager.mRole.arenaFightReadyCallback.AppendCalls(FightReady);
        ObjectManager.mRole.arenaFightStartCallback.AppendCalls(FightStart);
        ObjectManager.mRole.arenaFightEndCallback.AppendCalls(FightEnd);

        mainPanel.gameObject.SetActive(false);
        LeftElem.gameObject.SetActive(false);

        GameSceneManager.mSceneChanged.AppendCalls(ExitArena);

        BindButton(exitActive, () =>
        {
            MessageHandler.GiveUpArena();
        }, UIBase.ButtonAniType.shake, true, 0, 118);

        HangUpManager.SetHangUp();

        fightTimeRoot.gameObject.SetActive(true);
        RightTopElem.gameObject.SetActive(false);
    }

    void ExitArena(params object[] args)
    {
        // Scene changes with a false flag are ignored, so the arena HUD stays until a change that
        // passes true.
        bool isSameScene = (bool)args[0];
        if (!isSameScene) return;

        fightTimeText.text = string.Empty;
        fightTimeRoot.gameObject.SetActive(false);

        GameSceneManager.mSceneChanged.RemoveCalls(ExitArena);

        hangUpObj.gameObject.SetActive(true);
        // The main panel returns only if the role's Mail function check passes.
        mainPanel.gameObject.SetActive(ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Mail, false));
        LeftElem.gameObject.SetActive(true);

        RightTopElem.gameObject.SetActive(true);
        // Running tweens are killed before the slide back to y 0 over 0.2 seconds, so an earlier
        // tween cannot pull against this one.
        RightTopElem.GetComponent<RectTransform>().DOKill();
        RightTopElem.GetComponent<RectTransform>().DOAnchorPosY(0, 0.2f);
    }

    public void FightReady(params object[] args)
    {
        int time = (int)args[0];
        // args[0] is the number of seconds handed to CountDownPanel in ready mode.
        UIManager.CreatePanel<CountDownPanel>(true, time, CountDownPanel.CountDownType.ready);
    }

    public void FightStart(params object[] args)
    {
        int time = (int)args[0];
        // The key is the panel name plus "fightTime". FightEnd destroys the same key, and
        // OnCountDownHandler receives each tick.
        TimerManager.AddTimerCount(UtilTools.StringBuilder(name, "fightTime"), time, OnCountDownHandler);
    }

    public void FightEnd(params object[] args)
    {
        // After this, a new arena needs EntryArena to subscribe again.
        ObjectManager.mRole.arenaFightReadyCallback.RemoveCalls(FightReady);
        ObjectManager.mRole.arenaFightStartCallback.RemoveCalls(FightStart);
        ObjectManager.mRole.arenaFightEndCallback.RemoveCalls(FightEnd);

        TimerManager.Destroy(UtilTools.StringBuilder(name, "fightTime"));
    }
    #endregion

    #region Guide
    public void InitBattleGuide()
    {
        // This task id is compared in OnNewTaskQG to trigger the dodge guide.
        battleGuideShanBiTask = GameConfigManager.GetIntVal("BattleGuideShanBiTask");

        GameSceneManager.mSceneChanged.AppendCalls(OnSceneChangeBattleGuide);
        SetPanelState(false);
        rideBtn.gameObject.SetActive(false);

        // Runs after the HUD is hidden. Its calls pass withEff false, so it never touches
        // openingSkill, which is created just below.
        InitBattleGuideSkillBtn();

        openingSkill = new List<GameObject>();
        // skillIndex walks openingSkill as unlock effects finish loading.
        skillIndex = 0;

        StartLightning();
    }

    private void SetPanelState(bool show)
    {
        RightTopElem.gameObject.SetActive(show);
        CenterElem.gameObject.SetActive(show);
        LeftElem.gameObject.SetActive(show);
        BottomElem.gameObject.SetActive(show);
        TopElem.gameObject.SetActive(show);
        expSlider.gameObject.SetActive(show);

        // The camera control's reset flag is toggled together with the reset button.
        Instance.Get<FirstPersonCameraControl>().bShowResetCam = show;
        btnResetCam.gameObject.SetActive(show);
        buffMainContainer.SetActive(show);
        LeftTopElem.gameObject.SetActive(show);
    }

    private void OnSceneChangeBattleGuide(params object[] args)
    {
        bool isSameScene = (bool)args[0];
        // One-shot: the first same-scene change undoes the guide layout and then unsubscribes
        // itself.
        if (!isSameScene) return;

        StopLightning();

        SetPanelState(true);
        rideBtn.gameObject.SetActive(true);
        // Assumes RightBottomElem has at least seven children; GetChild throws otherwise.
        for (int i = 0; i < 7; i++)
        {
            RightBottomElem.GetChild(i).gameObject.SetActive(true);
        }

        GameSceneManager.mSceneChanged.RemoveCalls(OnSceneChangeBattleGuide);
    }

    /// <summary>
    /// 初始化战场引导相关技能按钮
    /// </summary>
    private void InitBattleGuideSkillBtn()
    {
        // Every slot is hidden first, so only slots unlocked by the task records below become
        // visible.
        for (int i = 0; i < RightBottomElem.childCount; i++)
        {
            RightBottomElem.GetChild(i).gameObject.SetActive(false);
        }

        // Completed and current tasks both reopen slots without an effect. The byCompleteTask flag
        // is passed along, but the switch never reads it.
        foreach (var item in ObjectManager.mRole.taskCompleteRecordData.GetAllData())
        {
            OpenSkillByTask(item.Value.taskId, false, true);
        }
        foreach (var item in ObjectManager.mRole.taskRecordData.GetAllData())
        {
            OpenSkillByTask(item.Value.taskNo, false, false);
        }
    }

    private void StartLightning()
    {
        Instance.Get<EffectControl>().PlayEffect("EScene_Lightning01", null, (GameObject args) =>
        {
            eScene_Lightning01 = args;
            // Once the effect loads, every 5 seconds a delay timer of 1 to 3 whole seconds fires a
            // strike, because Random.Range with ints excludes the upper bound. If the effect
            // object is gone, both timers stop.
            eScene_Lightning01.transform.position = new Vector3(-87, -47, -85);

            TimerManager.AddTimerRepeat("StartLightning", 5, (args2) => 
            {
                TimerManager.AddDelayTimer("StartLightningDelay", UnityEngine.Random.Range(1, 4), (args3) =>
                {
                    if (eScene_Lightning01 == null)
                    {
                        StopLightning();
                        return;
                    }

                    LightningCurve lightningCurve = eScene_Lightning01.GetComponent<LightningCurve>();
                    if (lightningCurve != null)
                    {
                        lightningCurve.StartLighning();
                    }
                });
            });

        });
    }

    private void StopLightning()
    {
        if (eScene_Lightning01 != null)
        {
            EffectControl.DestroyEffect(eScene_Lightning01);
        }

        // These keys match the ones added in StartLightning.
        TimerManager.Destroy("StartLightning");
        TimerManager.Destroy("StartLightningDelay");
    }

    public void OnNewTaskQG(RecordMode mode, int key, TaskRecordItem item)
    {
        // Only ADD records react. Unlocking runs with its default effect, so slots animate in.
        if (mode != RecordMode.ADD)
            return;
        OpenSkillByTask(item.taskNo);
        Task taskData = TemplateManager.GetTemplateData<TaskData>().GetTemplate(item.taskNo);
        if (!string.IsNullOrEmpty(taskData.ShowQG))
        {
            QinggongShowControl qCtr = Instance.Get<QinggongShowControl>();
            if (qCtr == null)
            {
                ObjectManager.mRole.InitQGShow();
                qCtr = Instance.Get<QinggongShowControl>();
            }
            if (qCtr != null)
            {
                // The show data name is ShowQG followed by the role's job. If no control exists,
                // the role creates one before the second lookup.
                qCtr.SetDatas(UtilTools.StringBuilder(taskData.ShowQG, (RoleJob)ObjectManager.mRole.job),QinggongShowControl.QingGongMode.Guide);
                // When the show ends, this callback restores joystick control, opens the six basic
                // slots, fixes the camera and clicks the main task after 0.3 seconds. The lines
                // after the Showtime call unlock qinggong and set the camera to Free.
                qCtr.Showtime(delegate {
                    ObjectManager.mRole.JoyControl = true;
                    SetAllSkills(true);
                    SystemSetting.CameraView = EnumView.Fixed;
                    TimerManager.AddDelayTimer("AutoFindRoad", 0.3f, (data) =>
                    {
                        if (ObjectManager.mRole.mPlayerMainPanel != null)
                        {
                            PlayerMainPanel.FastTaskInfo taskInfo = GetMainTaskInfo();
                            if (taskInfo != null)
                                taskInfo.OnClick();
                        }
                    });
                });
                ObjectManager.mRole.UnLockQinggong();
                SystemSetting.CameraView = EnumView.Free;
            }
        }
        if (item.taskNo == battleGuideShanBiTask)
        {
            ShanBiGuide();
        }
    }

    /// <summary>
    /// 根据已完成任务开启技能格
    /// </summary>
    /// <param name="taskID"></param>
    /// <param name="withEff"></param>
    private void OpenSkillByTask(int taskID, bool withEff = true, bool byCompleteTask = false)
    {
        // Maps specific task ids to slot indices. One id opens slots 2 to 5 together, and any
        // other id does nothing.
        switch (taskID)
        {
            case 309004:
                ShowSkillPanel(0, withEff,true);
                break;
            case 309005:
                ShowSkillPanel(1, withEff, true);
                break;
            case 309006:
                ShowSkillPanel(2, withEff, true);
                ShowSkillPanel(3, withEff, true);
                ShowSkillPanel(4, withEff, true);
                ShowSkillPanel(5, withEff, true);
                break;
            case 309009:
                break;
        }
    }

    public void ShanBiGuide()
    {
        ShowShanbiBtn();
    }

    /// <summary>
    /// 开启影击
    /// </summary>
    /// <param name="obj"></param>
    public void ShowYingJiSkill(CGameObject obj)
    {
        // Slot 8 is opened with an effect, which is skipped if fewer than nine children exist.
        // Guide 19 step 1 is then attached, and its finish callback removes and clears
        // yingJiGuide.
        ShowSkillPanel(8, true, true);
        GuideStep guideStep = TemplateManager.GetTemplateData<GuideData>().Query((GuideStep tempData) =>
        {
            if (tempData.GuideID == 19 && tempData.Step == 1)
                return true;
            return false;
        });
        if (guideStep != null)
        {
            yingJiGuide = new GuideStepContainer(guideStep, () =>
            {
                if (yingJiGuide != null)
                {
                    yingJiGuide.OnRemove();
                    yingJiGuide = null;
                }
            });
        }
    }

    /// <summary>
    /// 设置6个技能格的开启状态
    /// </summary>
    public void SetAllSkills(bool state)
    {
        // Opens or closes slots 0 to 5 without an effect.
        for (int i = 0; i < 6; i++)
        {
            ShowSkillPanel(i, false, state);
        }
    }

    public void ShowShanbiBtn()
    {
        // ShowShanbiBtn and ShowQGGuide share shanbiGuide, so a newer guide replaces the stored
        // reference.
        ShowSkillPanel(5, true, true);
        GuideStep guideStep = TemplateManager.GetTemplateData<GuideData>().Query((GuideStep tempData) =>
        {
            if (tempData.GuideID == 8 && tempData.Step == 1)
                return true;
            return false;
        });
        if (guideStep != null)
        {
            shanbiGuide = new GuideStepContainer(guideStep, () =>
            {
                if (shanbiGuide != null)
                {
                    shanbiGuide.OnRemove();
                    shanbiGuide = null;
                }
            });
        }
    }

    /// <summary>
    /// 显示轻功相应阶段引导
    /// </summary>
    /// <param name="stage"></param>
    public void ShowQGGuide(QinggongStage stage)
    {
        currentStage = stage;
        GuideStep guideStep = TemplateManager.GetTemplateData<GuideData>().Query((GuideStep tempData) =>
        {
            // The guide step is the stage value minus 3; for example, a stage value of 4 selects
            // guide 8 step 1. A miss logs that computed step.
            if (tempData.GuideID == 8 && tempData.Step == (int)currentStage - 3)
                return true;
            return false;
        });
        if (guideStep != null)
        {
            shanbiGuide = new GuideStepContainer(guideStep, () =>
            {
                if (shanbiGuide != null)
                {
                    shanbiGuide.OnRemove();
                    shanbiGuide = null;
                }
            });
        }
        else
        {
            LogSystem.LogError("QingGongStage:" + ((int)currentStage - 3));
        }

        // With withEff false, index 6 turns on btnQingGongShow instead of a bottom-right child.
        ShowSkillPanel(6, false, true);
    }

    /// <summary>
    /// 显示已解鎖的技能按鈕
    /// </summary>
    /// <param name="index">需要显示的技能索引</param>
    /// <param name="withEff">是否需要播放开启技能格的特效</param>
    private void ShowSkillPanel(int index, bool withEff = true,bool isOpen = true)
    {
        // An out-of-range index is ignored. With an effect, the slot is queued and activated later
        // by OpenSkill, ignoring isOpen. Without one, isOpen sets visibility, except index 6,
        // which always shows btnQingGongShow.
        if (index >= RightBottomElem.childCount)
        {
            return;
        }

        if (withEff)
        {
            openingSkill.Add(RightBottomElem.GetChild(index).gameObject);
            Instance.Get<EffectControl>().LoadEffectAsset("EUI_Unlock003", OnEffectedLoaded);
        }
        else
        {
            if(index == 6)
            {
                btnQingGongShow.gameObject.SetActive(true);
                return;
            }
            RightBottomElem.GetChild(index).gameObject.SetActive(isOpen);
        }
    }

    void OnEffectedLoaded(params object[] args)
    {
        // Each loaded effect is placed at the next queued slot in callback order, because
        // skillIndex only grows. For example, the task that queues slots 2 to 5 places four
        // effects on them in that order.
        GameObject go = args[0] as GameObject;
        if (openingSkill == null) return;

        // A one-second delay under the "openingSkill" key then activates the queued slots.
        TimerManager.AddDelayTimer("openingSkill", 1, OpenSkill);
        go.transform.position = openingSkill[skillIndex].transform.position;
        skillIndex++;
    }

    void OpenSkill(params object[] args)
    {
        // Every queued slot is activated. The list keeps its entries, so later calls activate
        // earlier slots again.
        for (int i = 0; i < openingSkill.Count; i++)
        {
            openingSkill[i].SetActive(true);
        }
    }
    #endregion
}
