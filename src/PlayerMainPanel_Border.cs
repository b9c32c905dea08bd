/*
 * Runs the border-scene part of the player's main panel. InitBorderPanel looks up the widgets and
 * builds tabActions. BindBorderButtons relies on those fields to wire rank tabs, help,
 * path-finding and tower buttons. OnEnterBorderScene subscribes to task, score, altar and
 * execution updates, and OnExitBorderScene tears down the rank list and tab. Server data reaches
 * the labels through callbacks (SetBorderState, SetExcutedState, OnTaskInfoReceive) and named
 * TimerManager countdowns. Rank queries fill the shared rankData list, which InitScroll and
 * FreshRankItemsCallBack then render through a pooled loop scroll.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.Client.Logic;

public partial class PlayerMainPanel : PanelLogic
{
    /// <summary>
    /// Must run before BindBorderButtons and OnEnterBorderScene, since the widget fields and
    /// tabActions used there are assigned here.
    /// </summary>
    private void InitBorderPanel()
    {
        checkMyReaward  = this.FindChild<Button>("CheckMyReaward");
        borderPanel     = this.FindChild("BorderPanel");
        bordScore       = this.FindChild("BordScore");

        borderDailyCountDownTime = this.FindChild<Text>("TimeInfo/Desc");
        JZGFZDesc = this.FindChild<Text>("TimeInfo/JZGFZ");
        DFJTDesc        = this.FindChild<Text>("DFJT/Desc");
        DFJTNation      = this.FindChild("DFJT/Nation");
        DFJTDesc2       = this.FindChild<Text>("DFJT/Desc1");
        SHJTDesc        = this.FindChild<Text>("SHJT/Desc");
        SHJTNation      = this.FindChild("SHJT/Nation");
        SHJTDesc2       = this.FindChild<Text>("SHJT/Desc1");
        CTBossDesc      = this.FindChild<Text>("CTBoss/Desc");
        JHBossDesc      = this.FindChild<Text>("JHBoss/Desc");
        BorderTaskDesc  = this.FindChild<Text>("BorderTask/Desc");
        BorderTaskCount = this.FindChild<Text>("BorderTask/Count");
        borderTask      = this.FindChild<Button>("BorderTask");
        showJiangHuRank = this.FindChild<Button>("ShowJiangHuRank");
        showChaotingRank = this.FindChild<Button>("ShowChaotingRank");
        showAllRank = this.FindChild<Button>("ShowAllRank");
        JHScore = this.FindChild<Text>("JHScore");
        CTScore = this.FindChild<Text>("CTScore");
        
        borderRankPanel = this.FindChild("BorderRankPanel");
        m_BorderScrollRect  = this.FindChild<LoopVerticalScrollRect>("RankLoopGroup");
        // These two labels are searched under borderRankPanel rather than the whole panel, so they
        // resolve only inside the rank popup.
        myRankText          = borderRankPanel.FindChild<Text>("RankBG/MyRank/Num");
        lblMyHoner          = borderRankPanel.FindChild<Text>("RankBG/MyHoner/Num");

        borderCollectSlider = this.FindChild<Slider>("RootNode/Root/CenterBottom/FunctionBtns/Prisoner/CollectSlider");

        textExecuted = this.FindChild<Text>("RootNode/Root/LeftCenterPanel/LeftCenterPanelTweenNode/LeftBtnAni/BorderMoudle/BorderInfoGroup/TimeInfo/ZSHD");
        textJZGFZ = this.FindChild<Text>("RootNode/Root/LeftCenterPanel/LeftCenterPanelTweenNode/LeftBtnAni/BorderMoudle/BorderInfoGroup/TimeInfo/JZGFZ");

        jhjt                = this.FindChild<Slider>("JHJTHP");
        jhjtText            = jhjt.FindChild<Text>("Text");
        towerGoTo = this.FindChild("TowerGoTo");
        ctjt                = this.FindChild<Slider>("CTJTHP");      
        ctjtText            = ctjt.FindChild<Text>("Text");

        closeBorderHelp     = this.FindChild<Button>("CloseBorderHelp");
        
        // Kept as a format string; SetBorderDailyCountDownTime fills its placeholder with the
        // formatted seconds on every tick.
        borderDailyCountDownTimeTitle = TextManager.GetString("PlayerMainPanel_Border_LeftTime");
        // Each nation sees only one boss entry: the JH boss row for NationType_2 and the CT boss
        // row for NationType_1. SetBorderState applies the same rule again after every altar
        // update.
        JHBossDesc.transform.parent.gameObject.SetActive(ObjectManager.mRole.Nation == (int)ENationType.NationType_2);
        CTBossDesc.transform.parent.gameObject.SetActive(ObjectManager.mRole.Nation == (int)ENationType.NationType_1);
        
        // The RankItem template seeds the pool that InitScroll pops rows from and pushes recycled
        // rows back into. OnExitBorderScene clears it again.
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_BorderPanel_RankInfo, this.FindChild("RankItem"), false);

        // Gives the initial accepted or unaccepted text. UpdateBorderlimit and UpdateNationTask
        // later recompute the same choice.
        List<TaskRecordItem> taskList = ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_CAMP);
        if (taskList.Count > 0)
        {
            BorderTaskDesc.text = TextManager.GetString("BorderTaskDescAccepted");
        }
        else
        {
            BorderTaskDesc.text = TextManager.GetString("BorderTaskDescUnAccepted");
        }
        tabActions = InitTabDic();
    }

    private void BindBorderButtons()
    {
        // InitTabDic's tabs are the full rank, the CHAO camp, then the JIANG camp.
        BindButton(showJiangHuRank,
            delegate {
                tabActions[2].Invoke();
            },
            UIBase.ButtonAniType.shake, true, soundIndex: SoundInGame.effectUI_1);
        
        BindButton(showChaotingRank,
            delegate {
                tabActions[1].Invoke();
            },
            UIBase.ButtonAniType.shake, true, soundIndex: SoundInGame.effectUI_1);
        
        BindButton(showAllRank, delegate {
            // Indexing by the CampType.None value ties the full-rank tab to the same value
            // SelectRank treats as "no camp filter".
            tabActions[(int)CampType.None].Invoke();
        }, UIBase.ButtonAniType.shake, true, soundIndex: SoundInGame.effectUI_1);
        
        BindButton("CloseRank", delegate {
            // Both close buttons hide the popup and give back the joystick that InitScroll
            // disabled when the popup opened.
            borderRankPanel.SetActive(false);
            UIManager.SetJoyStickState(true);
        }, UIBase.ButtonAniType.shake ,soundIndex: SoundInGame.effectUI_1);
        BindButton("CloseRank2", delegate {
            borderRankPanel.SetActive(false);
            UIManager.SetJoyStickState(true);
        }, UIBase.ButtonAniType.shake ,soundIndex: SoundInGame.effectUI_1);
        BindButton(checkMyReaward, delegate {
            ShowMyReaward();
        },UIBase.ButtonAniType.shake, true, soundIndex: SoundInGame.effectUI_1);
        BindButton("OpenBorderHelp", delegate {
            UIManager.CreatePanel<BorderHelpPanel>();
            
        }, UIBase.ButtonAniType.shake,soundIndex: SoundInGame.effectUI_1);
        // Unlike the other bindings, this one has no button animation and passes no sound index.
        BindButton(closeBorderHelp, delegate {
            closeBorderHelp.gameObject.SetActive(false);
            
        }, UIBase.ButtonAniType.none, true);
        
        BindButton(borderTask, delegate {
            UIManager.CreatePanel<CampPanel>(true, CampPanel.CampTab.Border);
        }, UIBase.ButtonAniType.shake, true, soundIndex: SoundInGame.effectUI_1);

        // Tapping the time info block does the same as the reward button.
        BindButton("TimeInfo", delegate {
            ShowMyReaward();
        }, UIBase.ButtonAniType.shake, soundIndex: SoundInGame.effectUI_1);
        BindButton("DFJT", delegate {
            PathFinding(GameConfigManager.GetConfigDataById("DFJT"));

        }, UIBase.ButtonAniType.shake);
        BindButton("SHJT", delegate {
            PathFinding(GameConfigManager.GetConfigDataById("SHJT"));

        }, UIBase.ButtonAniType.shake);
        BindButton("CloseTowerGoto", delegate {
            towerGoTo.SetActive(false);

        }, UIBase.ButtonAniType.shake,soundIndex: SoundInGame.effectUI_1);
        BindButton("TowerInfo", delegate {
            towerGoTo.SetActive(true);
        
        }, UIBase.ButtonAniType.shake,soundIndex: SoundInGame.effectUI_1);
        
        BindButton("CTTower1", delegate {
            GotoTower("BorderCTTower1");
        }, UIBase.ButtonAniType.shake,soundIndex: SoundInGame.effectUI_1);
        BindButton("CTTower2", delegate {
            GotoTower("BorderCTTower2");
        }, UIBase.ButtonAniType.shake,soundIndex: SoundInGame.effectUI_1);
        BindButton("CTTower3", delegate {
            GotoTower("BorderCTTower3");
        }, UIBase.ButtonAniType.shake,soundIndex: SoundInGame.effectUI_1);
        BindButton("JHTower1", delegate {
            GotoTower("BorderJHTower1");
        }, UIBase.ButtonAniType.shake,soundIndex: SoundInGame.effectUI_1);
        BindButton("JHTower2", delegate {
            GotoTower("BorderJHTower2");
        }, UIBase.ButtonAniType.shake,soundIndex: SoundInGame.effectUI_1);
        BindButton("JHTower3", delegate {
            GotoTower("BorderJHTower3");
        }, UIBase.ButtonAniType.shake,soundIndex: SoundInGame.effectUI_1);

        
        // The boss id from config serves both as the path-finding template key and as the argument
        // passed to the boss popup.
        BindButton("JHBoss", delegate {
            string bossId = GameConfigManager.GetConfigDataById("BorderBossJH");
            PathFinding(bossId);
            OpenBossPopPanel(bossId);

        }, UIBase.ButtonAniType.shake);
        BindButton("CTBoss", delegate {
            string bossId = GameConfigManager.GetConfigDataById("BorderBossCT");
            PathFinding(bossId);
            OpenBossPopPanel(bossId);
        }, UIBase.ButtonAniType.shake);
        BindButton("Executed", delegate {
            HangUpManager.CloseHangup();
            // The template key is built from the role's nation, so nation 1 looks up "Executed1".
            // A missing template ends the handler after hang-up has already been closed.
            TargetPosition position = TemplateManager.GetTemplateData<TargetPositionData>().GetTemplate("Executed" + ObjectManager.mRole.Nation);
            if (position == null)
                return;
            // Unlike PathFinding, this passes an empty callback, so hang-up is not restarted after
            // this route.
            FindRoadTool.FindPath(Expression.Express(position.SceneID).ToString("F0"), position.position, 1, () => { }, null, 0, true);
        }, UIBase.ButtonAniType.shake);
    }
    /// <summary>
    /// The tower name is a config key whose value is the NPC id the role walks to. For example,
    /// "BorderCTTower1" resolves to whatever id that config entry holds.
    /// </summary>
    private void GotoTower(string _towerId)
    {
        string npcId = GameConfigManager.GetConfigDataById(_towerId);
        ObjectManager.mRole.GoToTargetPos(npcId);
    }
    /// <summary>
    /// Config values that fail to parse fall back to 0, which lets every level through. With a
    /// minimum of 30 and a level of 25, the button is disabled and the limit text shows 30.
    /// </summary>
    private void UpdateBorderlimit()
    {
        int mini = UtilTools.IntParse(GameConfigManager.GetConfigDataById("BorderTaskMinLevel"), 0);
        if (ObjectManager.mRole.mLevel < mini)
        {
            BorderTaskDesc.text = string.Format(TextManager.GetString("TaskPanel_BorderTaskLimit"), mini);
            // The used/total count is blanked while the role is below the level limit.
            BorderTaskCount.text = null;
            borderTask.interactable = false;
        }
        else
        {
            borderTask.interactable = true;
            List<TaskRecordItem> taskList = ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_CAMP);
            if (taskList.Count > 0)
            {
                BorderTaskDesc.text = TextManager.GetString("BorderTaskDescAccepted");
            }
            else
            {
                BorderTaskDesc.text = TextManager.GetString("BorderTaskDescUnAccepted");
            }
        }
    }
    /// <summary>
    /// Record changes in UPDATE mode are ignored, so only changes to the task list itself recompute
    /// the text.
    /// </summary>
    private void UpdateNationTask(RecordMode mode, int key, TaskRecordItem data)
    {
        if (mode == RecordMode.UPDATE)
            return;
        List<TaskRecordItem> taskList = ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_CAMP);
        if (taskList.Count > 0)
        {
            BorderTaskDesc.text = TextManager.GetString("BorderTaskDescAccepted");
        }
        else
        {
            BorderTaskDesc.text = TextManager.GetString("BorderTaskDescUnAccepted");
        }

        // A total of 0 means no task info has been received yet. The guard keeps the default 0 ==
        // 0 from showing "complete" too early.
        if (borderTaskTotle != 0)
        {
            if (borderTaskUsed == borderTaskTotle)
            {
                BorderTaskDesc.text = TextManager.GetString("BorderTaskDescComplete");
            }
        }
    }
    /// <summary>
    /// args[0] is the server VarList and args[1] the column where this record starts. Type, used
    /// and total are read from consecutive columns; starting at 3 gives the type at 3, used at 4
    /// and total at 5.
    /// </summary>
    private void OnTaskInfoReceive(object[] args)
    {
        VarList varList    = args[0] as VarList;
        int     startCount = (int)args[1];
        int     taskType   = varList.GetInt32(startCount++);
        if (taskType != (int)TaskType.Type.QUEST_TYPE_CAMP)
            return;
        // Stored in fields so that UpdateNationTask can apply the completed text after later
        // task-list changes.
        borderTaskUsed  = varList.GetInt32(startCount++);
        borderTaskTotle = varList.GetInt32(startCount++);
        if (borderTaskUsed == borderTaskTotle)
        {
            BorderTaskDesc.text = TextManager.GetString("BorderTaskDescComplete");
        }
        // Written as used/total, for example "2/5".
        BorderTaskCount.text = borderTaskUsed + "/" + borderTaskTotle;
    }
    /// <summary>
    /// Hang-up is closed before the lookup, so an unknown npcId still leaves hang-up off. The
    /// callback handed to FindPath turns hang-up back on.
    /// </summary>
    private void PathFinding(string npcId)
    {
        HangUpManager.CloseHangup();
        TargetPosition npc = TemplateManager.GetTemplateData<TargetPositionData>().GetTemplate( npcId);
        if (npc == null)
            return;
        Action callBack = delegate {
            HangUpManager.SetHangUp();
        };
        // The scene id is evaluated and then formatted with zero decimals, so the path tool gets
        // an integer-looking string.
        FindRoadTool.FindPath(Expression.Express(npc.SceneID).ToString("F0"), npc.position, 1, callBack, null, 0, true);

    }

    /// <summary>
    /// Any open BossPopPanel is hidden first, so the one created next starts with the new boss id.
    /// </summary>
    private void OpenBossPopPanel(string bossID)
    {
        BossPopPanel panelScript = UIManager.GetPanelScript<BossPopPanel>();
        if (panelScript != null)
        {
            panelScript.HideSelf();
        }
        UIManager.CreatePanel<BossPopPanel>(true, bossID);
    }

    public void OnEnterBorderScene()
    {
        // Set to true before OnHideTopBtnClick runs, so that handler starts from the open state.
        isRightUpBtnsOpen = true;
        OnHideTopBtnClick();
        ObjectManager._mRole.taskInfoCallBack.AppendCalls(OnTaskInfoReceive);
        ObjectManager._mRole.taskRecordData.RegistCallback(UpdateNationTask);
        borderPanel.SetActive(true);
        // Called directly once so the scores show current values before the change listeners below
        // are registered.
        OnFrontierScoreForJHChange("FrontierScoreForJH");
        OnFrontierScoreForCTChange("FrontierScoreForCT");
        ((Galletro.Client.Core.GameScene)Instance.Get<Game>().GetCore().GetCurrentScene()).gameSceneListener.RegistPropChange("FrontierScoreForJH", OnFrontierScoreForJHChange);
        ((Galletro.Client.Core.GameScene)Instance.Get<Game>().GetCore().GetCurrentScene()).gameSceneListener.RegistPropChange("FrontierScoreForCT", OnFrontierScoreForCTChange);
        ObjectManager.mRole.onAltarNationChange.AppendCalls(SetBorderState);
        ObjectManager.mRole.onExcutedStateChange.AppendCalls(SetExcutedState);
        // The request goes out after SetBorderState is appended, so the reply has a handler
        // waiting.
        ObjectManager.mRole.RequestAltarNationState();
        List<TaskRecordItem> conveyTaskList = ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_ESCORT);
        List<TaskRecordItem> spyTaskList = ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_SPY);
        if (conveyTaskList.Count == 0 && spyTaskList.Count == 0)
        {
            // With no escort or spy task loaded yet, WaitBorder switches to left tab 2 after 0.2
            // seconds.
            TimerManager.AddDelayTimer("WaitTaskLoad", 0.2f, WaitBorder);
        }
        // Left tab 2 is shown only while in the border scene; OnExitBorderScene hides it again.
        leftTabs[2].m_TabBtn.gameObject.SetActive(true);
    }
    
    private void WaitBorder(object[] args)
    {
        leftTabFunc[2].Invoke();
    }
    /// <summary>
    /// Both score handlers read through the shared tempInt field and then copy it straight into
    /// their label.
    /// </summary>
    private void OnFrontierScoreForJHChange(string strPropName)
    {
        GameSceneManager.mScene.QueryPropInt(strPropName, ref tempInt);
        JHScore.text = tempInt.ToString();
    }
    private void OnFrontierScoreForCTChange(string strPropName)
    {
        GameSceneManager.mScene.QueryPropInt(strPropName, ref tempInt);
        CTScore.text = tempInt.ToString();
    }
    public void OnExitBorderScene(params object[] args)
    {
        towerGoTo.SetActive(false);
        textExecuted.gameObject.SetActive(false);
        // The scroll is cleared before its pool, and rankData is reset to null so the next rank
        // reply starts a fresh list.
        LoopScrollManager.Clear(m_BorderScrollRect);
        PoolManagerUtils.ClearPools(PoolManagerUtils.PoolKey.Prefab_BorderPanel_RankInfo);
        borderPanel.SetActive(false);
        rankData = null;

        // Tab 2 is about to be hidden, so the panel falls back to tab 0 unless the Task tab is the
        // one selected.
        if (selected != EnumLeftFunc.Task)
        {
            leftTabFunc[0].Invoke();
        }
        leftTabs[2].m_TabBtn.gameObject.SetActive(false);
    }
    public void SetBorderDailyCountDownTime(int count)
    {
        if (borderDailyCountDownTime == null)
        {
            return;
        }
        // The daily countdown gives way to the other two timers: it shows only while neither the
        // JZGFZ label nor the executed label is active. Its text is still refreshed either way.
        if (!JZGFZDesc.gameObject.activeSelf
         && !textExecuted.gameObject.activeSelf)
        {
            borderDailyCountDownTime.gameObject.SetActive(true);
        }
        else
        {
            borderDailyCountDownTime.gameObject.SetActive(false);
        }
        borderDailyCountDownTime.text = string.Format(borderDailyCountDownTimeTitle, UtilTools.TimeFormatWithoutHour(count));
    }

    /// <summary>
    /// args[0] names a boss or altar and args[1] carries its value. For a boss that value is the
    /// seconds until respawn; for an altar it is the owning nation.
    /// </summary>
    public void SetBorderState(object[] args)
    {
        if (String.IsNullOrEmpty((string)args[0]))
            return;
        string name = (string)args[0];
        if (name.Equals(GameConfigManager.GetConfigDataById("BorderBossJH")))
        {
            int time = (int)args[1];
            if (time != 0)
            {
                // The boss name is passed as the timer argument, and OnJHBossCountDown reads it
                // back from args[0] to build its label.
                TimerManager.AddTimerCount("BorderBossJHCountDown", time, OnJHBossCountDown, (string)args[0]);
            }
            else
            {
                // A time of 0 means the boss is already up, so the label switches to the refreshed
                // text and the countdown timer is removed.
                JHBossDesc.text = string.Format(TextManager.GetString("PlayerMainPanel_Border_BossHasRefresh"), TextManager.GetNameString((string)args[0]));
                TimerManager.Destroy("BorderBossJHCountDown");
            }
            return;
        }
        if (name.Equals(GameConfigManager.GetConfigDataById("BorderBossCT")))
        {
            int time = (int)args[1];
            if (time != 0)
            {
                TimerManager.AddTimerCount("BorderBossCTCountDown", time, OnCTBossCountDown, (string)args[0]);
            }
            else
            {
                CTBossDesc.text = string.Format(TextManager.GetString("PlayerMainPanel_Border_BossHasRefresh"), TextManager.GetNameString((string)args[0]));
                TimerManager.Destroy("BorderBossCTCountDown");
            }
            return;
        }

        // Past the two boss checks, args[1] is read as the altar's owning nation.
        int nation = (int)args[1];

        string nationState = string.Empty;
        if (nation == (int)ENationType.NationType_1 || nation == (int)ENationType.NationType_2)
        {
            // Colour is relative to the viewer. If the role is nation 1 and the altar belongs to
            // nation 2, "Nation2" is shown in red; an altar held by the role's own nation is
            // green. Any other value shows "Nation0" in yellow.
            nationState = TextManager.GetString("Nation" + args[1]);
            if (nation != ObjectManager.mRole.Nation)
            {
                nationState = LabelTool.RedString(nationState);
            }
            else
            {
                nationState = LabelTool.GreenString(nationState);
            }
        }
        else
        {
            nationState = TextManager.GetString("Nation0");
            nationState = LabelTool.YellowString(nationState);
        }

        if (name.Equals(GameConfigManager.GetConfigDataById("DFJT")))
        {
            DFJTDesc.text = string.Format(TextManager.GetString("PlayerMainPanel_Border_jitan"), TextManager.GetNameString((string)args[0]), nationState);
            // Child 0 of the nation icon holder is the neutral icon, and children 1 and 2 match
            // the nation values (see SetNation).
            SetNation(DFJTNation, nation);
        }
        if (name.Equals(GameConfigManager.GetConfigDataById("SHJT")))
        {
            SHJTDesc.text = string.Format(TextManager.GetString("PlayerMainPanel_Border_jitan"), TextManager.GetNameString((string)args[0]), nationState);
            SetNation(SHJTNation, nation);
        }

        JHBossDesc.transform.parent.gameObject.SetActive(ObjectManager.mRole.Nation == (int)ENationType.NationType_2);
        CTBossDesc.transform.parent.gameObject.SetActive(ObjectManager.mRole.Nation == (int)ENationType.NationType_1);
    }
    
    private void SetExcutedState(object[] args)
    {
        // args[0] equal to 1 marks execution as open; any other value means closed. The countdown
        // text below says when the opposite state begins.
        bBorderExcutedOpen  = (int)args[0] == 1;
        borderCamp          = (int)args[1];
        string time         = args[2].ToString();
        string[] times      = time.Split(':');
        // The server time is an "HH:MM:SS" string turned into seconds and compared with the local
        // total. For example, "20:30:00" gives 73800; with a local total of 72000, dueTime is
        // 1800, a 30-minute countdown. A time already passed gives zero or less, and the label is
        // hidden.
        long dueTime        = UtilTools.IntParse(times[0]) * 3600 + UtilTools.IntParse(times[1]) * 60 + UtilTools.IntParse(times[2]) - UtilTools.GetLocalTotleSecond();
        if (dueTime > 0)
        {
            textExecuted.gameObject.SetActive(true);
            TimerManager.AddTimerCount("BorderExcutedTimeDown", dueTime, UpdateBorderExcutedTimeDown);
        }
        else
        {
            textExecuted.gameObject.SetActive(false);
        }
    }

    private void UpdateBorderExcutedTimeDown(int count, params object[] args)
    {
        if (textExecuted == null) return;
        // Camp 1 uses the NATION_1 name; every other camp value falls through to NATION_2.
        string campStr = borderCamp == (int) ENationType.NationType_1 ? TextManager.GetSysString("NATION_1") : TextManager.GetSysString("NATION_2");
        if (bBorderExcutedOpen)
        {
            BindText(textExecuted, campStr + string.Format(TextManager.GetUIString("PlayerMainPanel_Border_ExcutedClose"), UtilTools.ConvertSecsToMinute(count)));
        }
        else
        {
            BindText(textExecuted, campStr + string.Format(TextManager.GetUIString("PlayerMainPanel_Border_ExcutedOpen"), UtilTools.ConvertSecsToMinute(count)));
        }
        // The last tick (count 0) still writes its text before the timer is removed and the label
        // hidden.
        if (count <= 0)
        {
            TimerManager.Destroy("BorderExcutedTimeDown");
            textExecuted.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Inside the border scene this drives the on-panel JZGFZ countdown. Elsewhere, except in
    /// secret scenes, it drives the role's activity countdown instead.
    /// </summary>
    public void FreshJZGFZTime(Border_ACTIV_STATE state ,int _time)
    {
        SceneMode sceneMode = GameSceneManager.GetSceneMode();
        if (sceneMode == SceneMode.Border)
        {
            textJZGFZ.gameObject.SetActive(true);
            JZGFZTimeFormat = TextManager.GetString("JZGFZTimeFormatEnd");
            // The old timer is destroyed before the new one is added, so each call restarts the
            // countdown from _time.
            TimerManager.Destroy("BorderJZGFZCountDown");
            TimerManager.AddTimerCount("BorderJZGFZCountDown", _time, UpdateJZGFZTimeDown);
            // END undoes the setup just done: the label is hidden and the new timer removed.
            if (state == Border_ACTIV_STATE.FROTIER_TOWER_END)
            {
                textJZGFZ.gameObject.SetActive(false);
                TimerManager.Destroy("BorderJZGFZCountDown");
            }
            else if (state == Border_ACTIV_STATE.FROTIER_TOWER_BEGIN && ObjectManager.mRole.Nation != (int)ENationType.NationType_None)
            {
                SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetString("BorderJZGHZOpenTip"));
            }
        }
        else if (!GameSceneManager.IsSecretScene() && ObjectManager.mRole != null)
        {
            if (state == Border_ACTIV_STATE.FROTIER_TOWER_END)
            {
                ObjectManager.mRole.DestroyActivityTimeDown(ATDSDefine.Border);
            }
            else
            {
                // When the role's countdown finishes, it calls back here with END and 0. Outside
                // the border scene that destroys the same activity countdown.
                ObjectManager.mRole.StartAvtivityTimeDown(ATDSDefine.Border, _time, ATDState.RestTime, () => {
                    FreshJZGFZTime(Border_ACTIV_STATE.FROTIER_TOWER_END, 0);
                });
            }
        }
    }
    private void UpdateJZGFZTimeDown(int count, params object[] args)
    {
        if (textJZGFZ == null)
        {
            return;
        }
        // The label is re-shown on every tick. After the timer is removed at 0, the label stays
        // visible with its final text.
        this.textJZGFZ.gameObject.SetActive(true);
        BindText(textJZGFZ, string.Format(JZGFZTimeFormat, UtilTools.ConvertSecsToMinute(count)));
        if (count <= 0 )
        {
            TimerManager.Destroy("BorderJZGFZCountDown");
        }
    }
    #region UpdateTowerHP
    /// <summary>
    /// towerHP is a percentage. A value of 70 sets the slider to 0.7 and the label to "70%". Nation
    /// 1 drives the jhjt bar and nation 2 the ctjt bar; other nation values update neither bar.
    /// </summary>
    public void UpdateTowerHP(int nation, int towerHP)
    {
        if (nation == (int)ENationType.NationType_1)
        {
            jhjt.value = towerHP / 100f;
            jhjtText.text = towerHP + "%";
        }
        else if (nation == (int)ENationType.NationType_2)
        {
            ctjt.value = towerHP / 100f;
            ctjtText.text = towerHP + "%";
        }

        // The warning fires only for the role's own nation, at non-zero multiples of ten. A value
        // of 90 warns; 75 and 0 do not.
        if (ObjectManager.mRole.Nation == nation && towerHP != 0 && towerHP % 10 == 0)
        {
            SystemText.ShowMsgTips(string.Format(TextManager.GetString("JTHPWarning"), towerHP));
        }
    }
    /// <summary>
    /// Keeps exactly one child active: the child whose index equals the nation for 1 or 2,
    /// otherwise child 0. The holder therefore needs at least three children for both nations to
    /// show.
    /// </summary>
    private void SetNation(GameObject obj, int nation)
    {
        if (nation == (int)ENationType.NationType_1 || nation == (int)ENationType.NationType_2)
        {
            for (int i = 0; i < obj.transform.childCount; i++)
            {
                obj.transform.GetChild(i).gameObject.SetActive(i == nation);
            }
        }
        else
        {
            for (int i = 0; i < obj.transform.childCount; i++)
            {
                obj.transform.GetChild(i).gameObject.SetActive(i == 0);
            }
        }
    }
    private void OnJHBossCountDown(int count, params object[] args)
    {
        if (JHBossDesc != null)
        {
            JHBossDesc.text = string.Format(TextManager.GetUIString("PlayerMainPanel_Border_BossCountDown"), TextManager.GetNameString((string)args[0]), UtilTools.TimeFormatWithoutHour(count));
        }
    }
    private void OnCTBossCountDown(int count, params object[] args)
    {
        if (CTBossDesc != null)
        {
            CTBossDesc.text = string.Format(TextManager.GetUIString("PlayerMainPanel_Border_BossCountDown"), TextManager.GetNameString((string)args[0]), UtilTools.TimeFormatWithoutHour(count));
        }
    }
    #endregion
    /// <summary>
    /// Rows are created and recycled through the pool built in InitBorderPanel. The popup opens
    /// with the joystick disabled until a CloseRank button restores it.
    /// </summary>
    private void InitScroll(int maxcount)
    {
        LoopScrollManager.Start(m_BorderScrollRect, maxcount, FreshRankItemsCallBack
            , (item, index)=> { PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_BorderPanel_RankInfo, item.gameObject); }
            , ()=> { return PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_BorderPanel_RankInfo); }, null);
        borderRankPanel.SetActive(true);
        UIManager.SetJoyStickState(false);
    }

    private void FreshRankItemsCallBack(GameObject rankItem, int index, bool bRefresh)
    {
        // Indexes past the list or null entries leave the pooled row untouched. rankData must
        // already be assigned, which OnRankCallback does before it calls InitScroll.
        if (index >= rankData.Count || rankData[index] == null)
            return;

        rankItem.SetActive(true);
        rankItem.FindChild<Text>("RankText").text = rankData[index].localNum.ToString();
        rankItem.FindChild<Text>("PlayerName").text = rankData[index].roleName;
        rankItem.FindChild<Text>("Info").text = rankData[index].info.ToString();

        //国籍
        rankItem.FindChild("Nation1").SetActive(rankData[index].nation == (int)ENationType.NationType_1);
        rankItem.FindChild("Nation2").SetActive(rankData[index].nation == (int)ENationType.NationType_2);
    }

    /// <summary>
    /// Both branches page through the template "1008" ranking. The full view also sends a one-row
    /// query filtered on the role's own name, answered through OnRankSelfServerCallback. A camp
    /// view filters the page on player_nation with the camp's numeric value.
    /// </summary>
    private void SelectRank(CampType campType)
    {
        if (campType == CampType.None)
        {
            RankInfo info = TemplateManager.GetTemplateData<RankInfoData>().GetTemplate("1008");
            RankManager.QueryRankProp(1, info.RankName, info.Index + 1, info.Count, OnRankCallback);
            RankManager.QueryRankProp(2, info.RankName, info.Index + 1, 1, OnRankSelfServerCallback, 1, "player_name", WideStr.Make(ObjectManager.mRole.Name));
        }
        else
        {
            RankInfo info = TemplateManager.GetTemplateData<RankInfoData>().GetTemplate("1008");
            RankManager.QueryRankProp(1, info.RankName, info.Index + 1, info.Count, OnRankCallback, 1, "player_nation", (int)campType);
        }
    }

    /// <summary>
    /// Replies arriving after the main panel is gone are dropped. Each reply replaces rankData
    /// completely instead of appending to it.
    /// </summary>
    private void OnRankCallback(VarList args, int row, int col, int index, int start)
    {
        if (!UIManager.HasPanel<PlayerMainPanel>())
        {
            return;
        }
        if (rankData == null)
        {
            rankData = new List<RankData.RankInfo>();
        }
        else
        {
            rankData.Clear();
        }
        rankData = new List<RankData.RankInfo>();
        int i = 0;
        for (int n = 0; n < row; ++n)
        {
            RankData.RankInfo rank = new RankData.RankInfo();
            // Rows are col columns wide and begin at index, so with index 4 and col 6 the second
            // row starts at 10. Each row uses six columns, and the fifth is skipped.
            i = index + col * n;
            rank.totleNum = args.GetInt32(i++);
            rank.localNum = args.GetInt32(i++);
            rank.roleName = args.GetWideStr(i++);
            rank.info = args.GetInt32(i++);
            ++i;
            rank.nation = args.GetInt32(i++);
            rankData.Add(rank);
        }
        // List.Sort with no comparer uses RankData.RankInfo's own comparison, so the display order
        // depends on that type.
        rankData.Sort();
        InitScroll(rankData.Count);
    }
}
