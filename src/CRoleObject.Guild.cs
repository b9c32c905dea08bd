/*
 * Handles the player role's feature gating, the newbie and battle guides, guild data and the
 * guild-fight group list. Function unlocks arrive from the server as two 64-bit masks.
 * ShowFuncActivity fills mActivityFuncDic and mFuncSpriteDic from them, and
 * CheckFuncActivityByPanelName and SetChildFuncTab later read that state to allow panels or show
 * tabs. Guide progress flows from guideRecordData callbacks into doingGuides, keyed
 * "guideID_step", and RegistGuideEvents must run before any record changes are seen. Guild state
 * lives in guildInfo, which InitGuild creates and ClearGuild drops, while SetGuildInfo and
 * SetGuildActivityState recreate it if it is missing. ClearGroupData rebuilds groupList through
 * InitGCFGroupData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Galletro.Client.Core.Util;
using Galletro.Framework;
using Galletro.GameData;
using Galletro.GameFramework;
using Galletro.Modules;
using Galletro.Modules.CMC;
using Galletro.Modules.Network;
using Galletro.Modules.NIM;
using LanguageList = System.Collections.Generic.List<string>;

using UnityObject = UnityEngine.Object;


public partial class CRoleObject : CGameObject
{
    /// <summary>
    /// Gathers the IDs of every FuncRecData row whose UIPanel equals panelName and whose
    /// FuncActivity flag is set. The panel counts as open if any of those IDs passes
    /// CheckFuncActivity. If the template table is missing or no row gates this panel, it returns
    /// true at once without a prompt. For example, with two matching rows where only the second is
    /// unlocked, the result is true.
    /// </summary>
    public bool CheckFuncActivityByPanelName(string panelName)
    {
        var allFuncData = TemplateManager.GetTemplateData<FuncRecData>();
        if (null == allFuncData)
            return true;
        var funcIDList = new List<string>();
        for (int i = 0; i < allFuncData.data.Length; i++)
        {
            if (allFuncData.data[i].UIPanel == panelName && allFuncData.data[i].FuncActivity)
            {
                funcIDList.Add(allFuncData.data[i].ID);
            }
            else
            {
                continue;
            }
        }
        // No row gates this panel, so it is open by default and no lock message is shown.
        if (0 == funcIDList.Count)
            return true;

        var isActivity = false;
        for (int j = 0; j < funcIDList.Count; j++)
        {
            // The loop stops at the first unlocked ID, so row order changes only how many checks
            // run, not the result.
            isActivity = CheckFuncActivity(funcIDList[j], false);
            if (isActivity)
                break;
        }

        // MountPanel has an extra rule: even with its function unlocked, the result is forced to
        // false while MountDataView has no active remote mount.
        if (panelName == "MountPanel" && Instance.Get<MountDataView>().GetActiveRemoteMount() == null)
        {
            isActivity = false;
        }

        // The lock message box is raised here, only on the false path, so callers should not show
        // their own.
        if (!isActivity)
        {
            SystemPrompt.ShowMsgBox(TextManager.GetUIString("SystemPrompt_UI00031"), TextManager.GetUIString("SystemPrompt_FuncLock")
                , PromptType.Style.OK, null);
        }
        return isActivity;
    }

    #region TAB页权限控制

    /// <summary>
    /// 对TAB页功能进行解锁
    /// </summary>
    /// <param name="tabs">需要进行权限控制的TAB数组</param>
    public void SetChildFuncTab<T>(ToggleTab[] tabs) where T : UIBase
    {
        // Maps each row's ChildParam (the tab index) to its template. If two rows share a
        // ChildParam, the later row wins.
        Dictionary<int, FuncRecTpl> sonFuncIds = new Dictionary<int, FuncRecTpl>();
        FuncRecTpl[] funDatas = TemplateManager.GetTemplateData<FuncRecData>().GetAll();
        for (int i = 0; i < funDatas.Length; i++)
        {
            // typeof(T).ToString() gives the full type name, namespace included, so UIPanel must
            // hold that exact string to match.
            if (funDatas[i].UIPanel.Equals(typeof(T).ToString()))
            {
                sonFuncIds[funDatas[i].ChildParam] = funDatas[i];
            }
        }

        // A tab becomes visible only if its row's ID is a key in mFuncSpriteDic. ShowFuncActivity
        // adds those keys from _spriteName, so the two fields must hold equal strings. Tabs with
        // no mapped row keep their current active state.
        for (int j = 0; j < tabs.Length; j++)
        {
            if (sonFuncIds.ContainsKey(j))
            {
                tabs[j].m_TabBtn.gameObject.SetActive(mFuncSpriteDic.ContainsKey(sonFuncIds[j].ID));
            }
        }
    }
    #endregion

    #region 功能开启
    /// <summary>
    /// args carries two Int64 masks, the function bits before and after a change. For each template
    /// of the player's Nation, or whose Nation is 8, it records the template in a group keyed by
    /// Value. It picks the template whose ActivityFunction bit went from 1 to 0. If several do, the
    /// last one scanned wins. That template's whole Value group is then registered as active.
    /// </summary>
    public void ShowFuncActivity(int nid, VarList args, object context)
    {
        // funcsWithSameLV is rebuilt from scratch on every call, so the groups reflect only the
        // current template table.
        funcsWithSameLV.Clear();
        int index = 0;
        long before = args.GetInt64(index++, 0);
        long after = args.GetInt64(index++, 0);
        FuncActivityTpl funcActivityTpl = null;
        FuncActivityData funcActivityData = TemplateManager.GetTemplateData<FuncActivityData>();
        if (null == funcActivityData) return;
        List<FuncActivityTpl> sameLVFunc = null;
        for (int i = 0; i < funcActivityData.data.Length; i++)
        {
            FuncActivityTpl funcActivity = funcActivityData.data[i];
            if (Nation != funcActivity.Nation && funcActivity.Nation != 8) continue;
            //check funcsWithSameLV
            if (funcsWithSameLV.TryGetValue(funcActivity.Value, out sameLVFunc))
            {
                // Contains keeps a template from being listed twice in its group.
                if (!sameLVFunc.Contains(funcActivity))
                    sameLVFunc.Add(funcActivity);
            }
            else
            {
                sameLVFunc = new List<FuncActivityTpl>();
                sameLVFunc.Add(funcActivity);
                funcsWithSameLV.Add(funcActivity.Value, sameLVFunc);
            }

            // Shift binds tighter than &, so this is (before >> ActivityFunction) & 1. For before
            // = 4 and ActivityFunction = 2, the result is 1.
            long tempBefore = (before >> funcActivity.ActivityFunction & 1);
            long tempAfter = (after >> funcActivity.ActivityFunction & 1);

            // Only a 1-to-0 change selects a template, and a 0-to-1 change is ignored. With before
            // = 4, after = 0 and ActivityFunction = 2, tempBefore is 1 and tempAfter is 0, so this
            // template is chosen.
            if (tempBefore == 1 && tempBefore != tempAfter)
            {
                funcActivityTpl = funcActivity;
            }
        }
        // A non-null funcActivityTpl means at least one group was added, so this check reduces to
        // whether any bit flipped.
        if (funcsWithSameLV.Count > 0 && funcActivityTpl != null)
        {
            // Reassigns sameLVFunc to the chosen template's group, replacing whatever the loop
            // left in it.
            funcsWithSameLV.TryGetValue(funcActivityTpl.Value, out sameLVFunc);
            if (null != sameLVFunc)
            {
                for (int i = 0; i < sameLVFunc.Count; i++)
                {
                    FuncActivityTpl func = sameLVFunc[i];
                    // Existing keys are skipped, so a function type or sprite name already
                    // registered keeps its first template.
                    if (!mActivityFuncDic.ContainsKey((CRoleObject.FuncType)func._funcType))
                        mActivityFuncDic.Add((CRoleObject.FuncType)func._funcType, func);      

                    if(!mFuncSpriteDic.ContainsKey(func._spriteName))
                        mFuncSpriteDic.Add(func._spriteName, func);
                }
            }
        }

        // Listeners are called on every message, with null as the single argument when no bit
        // flipped.
        onFunctionOpen.ExecuteCalls(new object[] { funcActivityTpl});

        // sameLVFunc may still hold the group of the last template scanned, because the loop
        // reuses the variable, so the success UI waits for a bit that flipped.
        if (null != mPlayerMainPanel && null != sameLVFunc && null != funcActivityTpl)
        {
            // When funcActivityTpl is set, sameLVFunc is the group assigned above, so every
            // template of that Value is shown together.
            mPlayerMainPanel.ShowFuncActivitySuccessUIs(sameLVFunc);
        }
        
    }
    #endregion

    #region 新手引导
    /// <summary>
    /// 监听新手引导记录
    /// </summary>
    public void RegistGuideEvents()
    {
        // Both handlers go on the same record data, and each one filters by RecordMode itself.
        // Pair this with UnRegistGuideEvents so the handlers are not added twice.
        guideRecordData.RegistCallback(OnGuideDataAdd);
        guideRecordData.RegistCallback(OnGuideDataRemove);
        guideRecordData.onGuideRecordDataClear.AppendCalls(OnGuideDataClear);
    }
    public void UnRegistGuideEvents()
    {
        guideRecordData.UnRegistCallback(OnGuideDataAdd);
        guideRecordData.UnRegistCallback(OnGuideDataRemove);
        guideRecordData.onGuideRecordDataClear.RemoveCalls(OnGuideDataClear);
    }
    /// <summary>
    /// On UPDATE, it first drops the running container for the same guideID and then starts the new
    /// step. On ADD, only step 1 starts a guide. For example, if "12_2" is running and the record
    /// updates guide 12 to step 3, "12_2" gets OnRemove and is removed, and "12_3" is added if
    /// GuideData has guide 12 step 3.
    /// </summary>
    private void OnGuideDataAdd(RecordMode mode, int key, GuideRecordItem item)
    {
        if (mode == RecordMode.ADD || mode == RecordMode.UPDATE)
        {
            //如果是更新
            if (mode == RecordMode.UPDATE)
            {
                string mapKey = string.Empty;

                for (int i = 0; i < doingGuides.mList.Count; i++)
                {
                    // Compares the part before the first '_' with guideID as text. Guide 12
                    // therefore matches "12_2" but not "120_1". Only the first match is removed.
                    if (doingGuides.mList[i].Split('_')[0].Equals(item.guideID.ToString()))
                    {
                        mapKey = doingGuides.mList[i];//已经进行的某个引导
                        break;
               
                    }
                }
  
                //根据引导Key删除以前的引导内容
                if (!string.IsNullOrEmpty(mapKey))
                {
                    // OnRemove is called before the key is removed so the container can release
                    // what it holds while still reachable.
                    doingGuides[mapKey].OnRemove();
                    doingGuides.Remove(mapKey);
                }
            }
            //如果是增加，引导的步骤必须是1
            if (mode == RecordMode.ADD)
            {
                // An added record at a later step does not start a guide here. CheckGuideStep
                // deals with such records.
                if (item.guideStep != 1)
                {
                    return;
                }
            }
            //如果已经开始了当前的引导，不进行再次初始化
            if (doingGuides.ContainsKey(BuildGuideKey(item)))
            {
                return;
            }

            // Looks for the GuideData row with this guide ID and step. If none exists, nothing is
            // added.
            var step = TemplateManager.GetTemplateData<GuideData>().Query(tempData =>
            {
                if (tempData.GuideID == item.guideID && tempData.Step == item.guideStep)
                {
                    return true;
                }
                return false;
            });

            //如果名称理论有数据
            if (step != null)
            {
                //这步需要加入引导
                doingGuides.Add(BuildGuideKey(item), new GuideStepContainer(step, 
                    ()=> {
                        // The container is given this callback, which sends the guide custom
                        // message with 1 and the guide ID.
                        GameCommand.SendCustom(
                        CustomHeader.CLIENT_CUSTOMMSG_GUIDE,
                        1,
                        step.GuideID);
                    }));
            }
        }
    }
    /// <summary>
    /// 检测所有引导步骤，强制重置额外步骤
    /// </summary>
    public void CheckGuideStep()
    {
        // For every guide record past step 1 that has a matching template, it sends the guide
        // message with 2 if the template's DontReset is empty, or with 0 otherwise. Records at
        // step 1, or with no matching template, send nothing.
        var itemList = guideRecordData.GetAllData().Values.ToList();
        for (var i = 0; i < itemList.Count; i++)
        {
            var item = itemList[i];
            var step = TemplateManager.GetTemplateData<GuideData>().Query(tempData =>
            {
                if (tempData.GuideID == item.guideID)
                    if (tempData.Step == item.guideStep)
                    {
                        return true;
                    }
                return false;
            });
            if (item.guideStep != 1 && step != null)
            {
                if (string.IsNullOrEmpty(step.DontReset))
                {
                    GameCommand.SendCustom(
                    CustomHeader.CLIENT_CUSTOMMSG_GUIDE,
                    2,
                    item.guideID);
                }
                else
                {
                    GameCommand.SendCustom(
                    CustomHeader.CLIENT_CUSTOMMSG_GUIDE,
                    0,
                    item.guideID);
                }
            }
        }
    }

    private void OnGuideDataRemove(RecordMode mode, int key, GuideRecordItem item)
    {
        if (mode != RecordMode.REMOVE) return;
        // Only a REMOVE for exactly "guideID_step" ends a container. A record of the same guide at
        // another step leaves it running.
        if (doingGuides.ContainsKey(BuildGuideKey(item)))
        {
            doingGuides[BuildGuideKey(item)].OnRemove();
            doingGuides.Remove(BuildGuideKey(item));
        }
    }
    private void OnGuideDataClear(params object[] args)
    {
        // Every container gets OnRemove inside the loop. Clear runs afterwards because the
        // dictionary cannot change while foreach is iterating it.
        foreach (var container in doingGuides)
        {
            container.Value.OnRemove();
        }

        doingGuides.Clear();
    }
    /// <summary>
    /// 创建引导信息的key
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public static string BuildGuideKey(GuideRecordItem item)
    {
        // Both overloads build the same "ID_step" text, for example 12 and 3 give "12_3". This
        // lets record keys and template keys match.
        return UtilTools.StringBuilder(item.guideID, "_", item.guideStep);
    }
    public static string BuildGuideKey(GuideStep item)
    {

        return UtilTools.StringBuilder(item.GuideID, "_", item.Step);
    }
    //引导结束后等待2秒玩家跳转新场景
    public void CancelWarningSkillStop()
    {
        // Two named timers run in order. At 1 s, the optional CancelWarningSkillStopAction runs.
        // At 2 s, the start-scene message is sent with 0.
        TimerManager.AddDelayTimer("CancelWarningSkillStop", 1.0f, (args) =>
        {
            if (CancelWarningSkillStopAction != null)
            {
                CancelWarningSkillStopAction();
            }
        });
        TimerManager.AddDelayTimer("CancelWarningSkillStop2", 2.0f, (args) =>
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_STARTSCENE,
                0);
        });
    }
    //取消客户端控制BOSS行为
    public void CancelControlHpStop()
    {
        // Sends the start-scene custom message with sub-value 1.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_STARTSCENE,
                1);
    }
    //战场输赢引导逻辑
    #region 战场输赢引导逻辑

    private void BattleGuideInit()
    {
        // Subscribes to task completion changes, then calls the handler once with a default item
        // so the mark's scale matches the current state straight away.
        taskCompleteRecordData.RegistCallback(CheckGuideMark);
        CheckGuideMark(RecordMode.ADD, 0, default(TaskCompleteRecordItem));
    }

    private void CheckGuideMark(RecordMode mode, int key, TaskCompleteRecordItem item)
    {
        // When the item's Values is not valid, mMarkNodeTrans is looked up again as the "MarkNode"
        // child of mFBX.
        if (!item.Values.IsValid())
        {
            mMarkNodeTrans = mFBX.transform.FindChild("MarkNode");
        }
        // Once the task named by config BattleGuideOpenTask is complete, the mark is scaled by the
        // active mark's runScale. For example, 1.5 gives (1.5, 1.5, 1.5). Before that, it is
        // scaled to zero, which hides it.
        if (taskCompleteRecordData.CheckTaskComplete(GameConfigManager.GetIntVal("BattleGuideOpenTask")))
        {
            if (moMark != null)
            {
                moMark.transform.localScale = Vector3.one * GetMarkByID(ObjectManager.mRole.activeMarkID).runScale;
            }
        }
        else
        {
            if (moMark != null)
            {
                moMark.transform.localScale = Vector3.zero;
            }
        }
    }

    public void ShowBattleGuideShanbiEff()
    {
        // Loading is asynchronous. The loaded object reaches GuideShanbiEff as args[0].
        Instance.Get<EffectControl>().LoadEffectAsset(GameConfigManager.GetConfigDataById("BattleGuideShanWarning"), GuideShanbiEff, true);
    }

    private void GuideShanbiEff(object[] args)
    {
        guideShanbiEff = args[0] as GameObject;
        // Destroys the first DestroyForTime found in the effect's children so it does not remove
        // itself on that timer. It is kept in guideShanbiEff and placed at the role's current
        // Position.
        DestroyForTime dfTime = guideShanbiEff.GetComponentInChildren<DestroyForTime>();
        if (dfTime != null)
        {
            UnityObject.Destroy(dfTime);
        }
        guideShanbiEff.transform.position = Position;
    }

    public void SkipBattleGuide()
    {
        // Sends the start-scene custom message with sub-value 5.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_STARTSCENE,
                5);
    }

    public void GuideQingGongEnd()
    {
        // Sends the start-scene custom message with sub-value 4.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_STARTSCENE,
                4);
    }

    #endregion

    #endregion

    #region 行会数据
    public int GuildLevel
    {
        get
        {
            return mGuildLevel;
        }
    }
    public void ClearGuild()
    {
        // Empties every guild-related callback list so panels from the old session stop receiving
        // events.
        towerPanelDataCallBack.ClearCalls();
        towerPlayerGoldCallBack.ClearCalls();
        GuildActivityDiffCallBack.ClearCalls();
        TrapCoolTimeCallBack.ClearCalls();
        towerDefenseFinishCallBack.ClearCalls();
        GuildActivityOpenPromptCallBack.ClearCalls();
        towerPromptCallBack.ClearCalls();
        createGuildCallBack.ClearCalls(); ;
        searchGuildCallBack.ClearCalls(); ;
        applyJoinGuildCallBack.ClearCalls(); ;
        applyQuitGuildCallBack.ClearCalls(); ;
        guildInfoCallBack.ClearCalls(); ;
        guildMemberInfoCallBack.ClearCalls(); ;
        guildApplyerListCallBack.ClearCalls(); ;
        guildAcceptApplyerCallBack.ClearCalls(); ;
        guildRefuseApplyerCallBack.ClearCalls(); ;
        guildNoticeModifyCallBack.ClearCalls(); ;
        quitGuildSuccessCallBack.ClearCalls(); ;
        guildFireMemberCallBack.ClearCalls(); ;
        guildDonateSuccessCallBack.ClearCalls(); ;
        guildMemberUpAndDownPositionCallBack.ClearCalls(); ;
        guildShopListCallBack.ClearCalls(); ;
        guildBuyShopItemCallBack.ClearCalls(); ;
        guildCaptainTransferCallBack.ClearCalls(); ;
        guildLogCallBack.ClearCalls(); ;
        guildDonateLogCallBack.ClearCalls();
        guildDeclarationCallBack.ClearCalls();
        guildDonateCallBack.ClearCalls();
        guildImpeachStateInfoCallBack.ClearCalls();
        guildResponseImpeachInfoCallBack.ClearCalls();
        guildResponseImpeachRepeatCallBack.ClearCalls();
        guildOpenImpeachSuccessCallBack.ClearCalls();
        guildUndoImpeachSuccessCallBack.ClearCalls();
        guildAnswerCallBack.ClearCalls();
        guildDrinkCallBack.ClearCalls();
        guildCurStepCallBack.ClearCalls();
        guildResponseImpeachSuccessCallBack.ClearCalls();
        guildRedPointDonateCallBack.ClearCalls();
        guildRedPointBossDonateCallBack.ClearCalls();
        guildRedPointApplyCallBack.ClearCalls();
        guildActivityStateCallBack.ClearCalls();
        guildCapitalCallBack.ClearCalls();
        guildContributeCallBack.ClearCalls();
        guildDestineCallBack.ClearCalls();
        // Resets the drink tracking. SetCurDrinkPlayerCount only accepts counts above
        // curDrinkPlayerCount, so this reset must happen before counts can start again.
        curDrinkPlayerCount = 0;
        curDrinkLevel = 0;
        // After this, guildInfo stays null until InitGuild, SetGuildInfo or SetGuildActivityState
        // creates it. GetActivityState reads it directly.
        guildInfo = null;
    }
    /// <summary>
    /// Reads the level from ObjectManager.mRole's guildInfo, not from this instance. The checks run
    /// in order: a negative level gives UnKnow, a level below unLockLv gives NonMeet, and no
    /// schedule for today gives NonOpen. After that, the current time decides the result.
    /// </summary>
    public GuildActivityState GetActivityState(GuildActivityMode mode, int unLockLv)
    {
        if (ObjectManager.mRole.guildInfo.level < 0) return GuildActivityState.UnKnow;
        if (ObjectManager.mRole.guildInfo.level < unLockLv) return GuildActivityState.NonMeet;
            
        DateTime date = UtilTools.GetLocalDataTime();
        WeekDayUnit tempUnit = GetActivityUnit(mode, date.DayOfWeek);
        if (tempUnit == null) return GuildActivityState.NonOpen;

        // Counts seconds since local midnight. For example, 20:30:00 is 73800. With start 72000
        // and end 75600, that is Open, and at 75600 or later it is End.
        int seconds = date.Hour * 3600 + date.Minute * 60 + date.Second;
        if (seconds < tempUnit.start)
            return GuildActivityState.NonOpen;
        if (seconds < tempUnit.end)
            return GuildActivityState.Open;
        return GuildActivityState.End;
    }

    public WeekDayUnit GetActivityUnit(GuildActivityMode mode, DayOfWeek week)
    {
        GuildLocalActivityTpl tempData = null;
        tempData = TemplateManager.GetTemplateData<GuildLocalActivityData>().GetTemplate((int)mode);
        // Returns the first unit whose Week equals the .NET DayOfWeek number, where Sunday is 0
        // and Saturday is 6. It returns null if that day has no unit.
        for (int i = 0; i < tempData.Units.Count; i++)
        {
            if (tempData.Units[i].Week == (int)week)
            {
                return tempData.Units[i];
            }
        }
        return null;
    }

    public string GetActivityList(GuildActivityMode mode)
    {
        List<WeekDayUnit> tempUnits = TemplateManager.GetTemplateData<GuildLocalActivityData>().GetTemplate((int)mode).Units;
        int count = tempUnits.Count;
        string timeStr = string.Empty;
        if (count <= 0) return timeStr;
        // A schedule with seven units is treated as daily and shown as one line.
        // GetActivityDetailTime indexes Units by weekday number, so this reads
        // Units[tempUnits[0].Week], and the list must be ordered Sunday first for that to be unit
        // 0.
        if (count == 7)/*如果是每天开启的活动则弹窗特殊显示*/
            timeStr = UtilTools.StringBuilder(string.Format(TextManager.GetUIString("GuildActivity_Tips1"), TextManager.GetUIString("GuildActivity_Tips2")),
                string.Format(TextManager.GetString("GuildActivity_Tips3"), GetActivityDetailTime(mode, (DayOfWeek)tempUnits[0].Week)));
        else
        {
            // Otherwise each unit becomes one line from GetActivityTime, followed by "\n". The
            // trailing newline is trimmed below. An empty list returns an empty string.
            for (int j = 0; j < count; j++)
            {
                if(tempUnits[j] != null)
                timeStr = UtilTools.StringBuilder(timeStr, GetActivityTime(mode, j), "\n");
            }
        }
        if (timeStr.EndsWith("\n")) timeStr = timeStr.Remove(timeStr.Length - 1);
        return timeStr;
    }

    /// <summary>
    /// 判断职位是否开启该活动
    /// </summary>
    /// <returns></returns>
    public bool OpenActivity(GuildPosition position, GuildActivityMode mode)
    {
        var needLevel = TemplateManager.GetTemplateData<GuildLocalActivityData>().GetTemplate((int)mode);
        // When SpeOpen is -1, only OpenPosition matters. Otherwise positions up to OpenPosition
        // always pass. Other positions pass only on a day whose unit has spe above 0, only between
        // spe and end, and only if the position is up to SpeOpen.
        if (needLevel.SpeOpen != -1)
        {
            if (position <= (GuildPosition)needLevel.OpenPosition)
            {
                return true;
            }
            DateTime date = UtilTools.GetLocalDataTime();
            WeekDayUnit tempUnit = GetActivityUnit(mode, date.DayOfWeek);
            if (tempUnit == null) return false;
            if(tempUnit.spe > 0)
            {
                int curTime = UtilTools.GetLocalTotleSecond();
                // Example: OpenPosition 1, SpeOpen 3, spe 72000, end 75600. Position 2 passes at a
                // curTime of 73000 and fails at 71000 or at 75600.
                if (curTime < tempUnit.end && curTime >= tempUnit.spe)
                {
                    return position <= (GuildPosition)needLevel.SpeOpen;
                }
                else
                    return false;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return position <= (GuildPosition)needLevel.OpenPosition;
        }
    }

    /// <summary>
    /// 判断职位是否进入该活动
    /// </summary>
    /// <returns></returns>
    public bool EnterActivity(GuildPosition position, GuildActivityMode mode)
    {
        var needLevel = TemplateManager.GetTemplateData<GuildLocalActivityData>().GetTemplate((int)mode);
        // Positions compare as enum values, so any position at or below EnterPosition may enter.
        return position <= (GuildPosition)needLevel.EnterPosition;
    }

    public string GetActivityTime(GuildActivityMode mode, int index)
    {
        WeekDayUnit unit = TemplateManager.GetTemplateData<GuildLocalActivityData>().GetTemplate((int)mode).Units[index];
        // An all-day unit shows the weekday text, from a "Day" + Week key such as "Day3", followed
        // by the Tips4 text. Other units show the day plus "(start--end)", each converted by
        // ConvertSecsToMinute.
        if (AllDay(unit)) return UtilTools.StringBuilder(TextManager.GetString("Day" + unit.Week), TextManager.GetUIString("GuildActivity_Tips4"));
        return UtilTools.StringBuilder(
                string.Format(TextManager.GetString("GuildActivity_Tips1"), TextManager.GetString("Day" + unit.Week)),
                string.Format(TextManager.GetString("GuildActivity_Tips3"), UtilTools.StringBuilder("(", UtilTools.ConvertSecsToMinute(unit.start), "--", UtilTools.ConvertSecsToMinute(unit.end), ")")));
    }

    public string GetActivityDetailTime(GuildActivityMode mode, DayOfWeek day)
    {
        GuildLocalActivityTpl tempUnit = TemplateManager.GetTemplateData<GuildLocalActivityData>().GetTemplate((int)mode);
        // Returns an empty string for an all-day unit, so the daily popup shows no time range.
        if (AllDay(tempUnit.Units[(int)day])) return string.Empty;
        return UtilTools.StringBuilder("(", UtilTools.ConvertSecsToMinute(tempUnit.Units[(int)day].start), "--", UtilTools.ConvertSecsToMinute(tempUnit.Units[(int)day].end), ")");
    }
    public int GetSurplusDrinkTimes()
    {
        int dailyDrinkTimes = 0;
        // If the property query fails, the used count stays 0 and the full maximum is returned.
        mDataObject.QueryPropInt("DailyDrinkTimes", ref dailyDrinkTimes);
        // Remaining = GuildDineMaxStep minus the times used today. For example, 3 minus 1 gives 2.
        // The result is not clamped at zero.
        dailyDrinkTimes = UtilTools.IntParse(TemplateManager.GetTemplateData<GameConfigData>().GetTemplate("GuildDineMaxStep").Value) - dailyDrinkTimes;
        return dailyDrinkTimes;
    }
    private static bool AllDay(WeekDayUnit data)
    {
        // A span of 86399 seconds or more counts as all day, so start 0 and end 86399 (23:59:59)
        // qualifies.
        if (data.end - data.start >= 86399) return true;
        return false;
    }
    public bool IsJionGuild(ref string name)
    {
        if (this == null) return false;
        // True only when the GuildName property can be read and is not empty. The value read is
        // written into name even when false is returned.
        if (mDataObject.QueryPropWideStr("GuildName", ref name))
        {
            if (string.IsNullOrEmpty(name)) return false;
            else return true;
        }
        return false;
    }

    /// <summary>
    /// Same test as the overload above, with the name discarded.
    /// </summary>
    public bool IsJionGuild()
    {
        if (this == null) return false;
        string name = string.Empty;
        if (mDataObject.QueryPropWideStr("GuildName", ref name))
        {
            if (string.IsNullOrEmpty(name)) return false;
            else return true;
        }
        return false;
    }
    /// <summary>
    /// Builds a donation log line from three arguments: the age of the entry, then the two
    /// comma-separated parts of content. It returns empty for a null unit, empty content, a part
    /// count other than two, or a type other than the three donate types.
    /// </summary>
    public string ParseSimpleDonateLog(GuildLogUnit unit)
    {
        string result = string.Empty;
        if (unit != null)
        {
            if (string.IsNullOrEmpty(unit.content))
            {
                return string.Empty;
            }
            LanguageList argS = new LanguageList();

            DateTime modif = UtilTools.ConvertSecsToDateTime(unit.time);
            DateTime cur = UtilTools.GetLocalDataTime();
            int timeCount = 0;
            string type = string.Empty;
            // The age comes from the first calendar field, from year down, where now is larger
            // than the log time, not from the elapsed time. Log 10:50 and now 12:10 on the same
            // day give 2 hours. Log on Dec 31 and now on Jan 1 give 1 year.
            if (cur.Year > modif.Year)
            {
                timeCount = cur.Year - modif.Year;
                type = TextManager.GetUIString("Year");
            }
            else if (cur.Month > modif.Month)
            {
                timeCount = cur.Month - modif.Month;
                type = TextManager.GetUIString("Mouth");
            }
            else if (cur.Day > modif.Day)
            {
                timeCount = cur.Day - modif.Day;
                type = TextManager.GetUIString("Day");
            }
            else if (cur.Hour > modif.Hour)
            {
                timeCount = cur.Hour - modif.Hour;
                type = TextManager.GetUIString("Hour");
            }
            else if (cur.Minute > modif.Minute)
            {
                timeCount = cur.Minute - modif.Minute;
                // The minute and second branches never report less than 1.
                if (timeCount <= 0) timeCount = 1;
                type = TextManager.GetUIString("Minute");
            }
            else
            {
                timeCount = cur.Second - modif.Second;
                if (timeCount <= 0) timeCount = 1;
                type = TextManager.GetUIString("Second");
            }
            argS.Add(UtilTools.StringBuilder(timeCount, type));

            string[] nameAndWeapon = unit.content.Split(',');
            if (nameAndWeapon == null || nameAndWeapon.Length <= 0) return string.Empty;
            if (nameAndWeapon.Length != 2) return string.Empty;
            for (int i = 0; i < 2; i++)
            {
                argS.Add(nameAndWeapon[i]);
            }


            if (unit.type == GuildLogType.GUILD_LOG_TYPE_DONATE_COPPER)
            {
                result = TextManager.GetString("guild_D_log_01", argS.ToArray());
            }
            else if (unit.type == GuildLogType.GUILD_LOG_TYPE_DONATE_SILVER)
            {
                result = TextManager.GetString("guild_D_log_02", argS.ToArray());
            }
            else if (unit.type == GuildLogType.GUILD_LOG_TYPE_DONATE_TRADE_SILVER)
            {
                result = TextManager.GetString("guild_D_log_03", argS.ToArray());
            }
        }
        return result;
    }

    /// <summary>
    /// The text key is "guild_log_" plus the numeric type. Month, day and the hour-and-minute from
    /// ConvertSecsToMinute always come first. The content parts are appended after them according
    /// to the type. With empty content, only those three date arguments are passed.
    /// </summary>
    public string ParseLogUnit(GuildLogUnit unit)
    {
        string strResult = string.Empty;
        if (unit != null)
        {
            DateTime modif = UtilTools.ConvertSecsToDateTime(unit.time);
            LanguageList argS = new LanguageList();
            argS.Add(modif.Month.ToString());
            argS.Add(modif.Day.ToString());
            argS.Add(UtilTools.ConvertSecsToMinute(modif.Hour * 3600 + modif.Minute * 60));
            if (!string.IsNullOrEmpty(unit.content))
            {
                string[] args = unit.content.Split(',');
                if (args != null && args.Length > 0)
                {
                    switch (unit.type)
                    {
                        case GuildLogType.GUILD_LOG_TYPE_PROMOTION_NEW:
                        case GuildLogType.GUILD_LOG_TYPE_DEMOTION_NEW:
                            {
                                // Promotion and demotion logs need exactly three parts. Part 0 is
                                // used as is, and parts 1 and 2 are text keys that get localized.
                                if (args.Length != 3) return string.Empty;
                                argS.Add(args[0]);
                                argS.Add(TextManager.GetString(args[1]));
                                argS.Add(TextManager.GetString(args[2]));
                                break;
                            }
                        case GuildLogType.GUILD_LOG_TYPE_DEC_DONATE:
                            {
                                // Donation-cut logs need five parts. Parts 0 and 3 are passed as
                                // is, and part 1 picks one of three type texts. A value outside 0
                                // to 2 adds no third argument.
                                if (args.Length != 5) return string.Empty;
                                argS.Add(args[0]);
                                argS.Add(args[3]);
                                switch (UtilTools.IntParse(args[1]))
                                {
                                    case 0:
                                        argS.Add(TextManager.GetUIString("GuildInfoPanel_DecDonateType1"));
                                        break;
                                    case 1:
                                        argS.Add(TextManager.GetUIString("GuildInfoPanel_DecDonateType2"));
                                        break;
                                    case 2:
                                        argS.Add(TextManager.GetUIString("GuildInfoPanel_DecDonateType3"));
                                        break;
                                }
                                break;
                            }
                        case GuildLogType.GUILD_LOG_TYPE_BOSS_LEVEL_UP:
                            {
                                // Boss level-up logs use only the first part and ignore any
                                // others.
                                argS.Add(args[0]);
                                break;
                            }
                        default:
                            {
                                for (int i = 0; i < args.Length; i++)
                                {
                                    argS.Add(args[i]);
                                }
                                break;
                            }
                    }
                }
            }
            strResult = TextManager.GetString("guild_log_" + (int)unit.type, argS.ToArray());
        }
        return strResult;
    }

    public void SetCurDrinkPlayerCount(int count, string uid)
    {
        var tempData = TemplateManager.GetTemplateData<GuildDineLevelData>().data;
        // Counts that do not exceed the current one are ignored, so the count only rises until
        // ClearGuild resets it.
        if (tempData == null || curDrinkPlayerCount >= count) return;
        curDrinkPlayerCount = count;
        curDrinkNpcUid = uid;
        // curDrinkLevel becomes the NeedNumber of the tier whose range holds the count, which
        // requires NeedNumber to ascend. With tiers 5, 10 and 20, a count of 12 gives 10, and a
        // count of 25 reaches the last row and gives 20.
        for (int i = 0; i < tempData.Length; i++)
        {
            if (i + 1 == tempData.Length)
            {
                curDrinkLevel = tempData[i].NeedNumber;
                break;
            }
            if (curDrinkPlayerCount >= tempData[i].NeedNumber && curDrinkPlayerCount < tempData[i + 1].NeedNumber)
            {
                curDrinkLevel = tempData[i].NeedNumber;
                break;
            }
        }
        // The NPC is updated only if its uid is currently loaded in ObjectManager.mObjects.
        if (ObjectManager.mObjects.ContainsKey(curDrinkNpcUid))
        {
            var npc = ObjectManager.mObjects[curDrinkNpcUid] as CNpcObject;
            npc.SetDrinkNpcState(curDrinkNpcUid, curDrinkLevel);
        }
    }
    public void InitGuild()
    {
        // Resetting requestGuildImp lets SetGuildImpState set the impeach button again for this
        // session.
        bGuildDonate = false;
        requestGuildImp = false;
        bTimerCurrent = false;
        guildInfo = new GuildInfo();
        MessageHandler.OnLogicQueryGuildInfo();
        MessageHandler.OnLogicQueryGuildImpeachInfo();//主动发送一次弹劾信息
    }
    public void SetGuildImpState(VarList args, int index)
    {
        if (ObjectManager.mRole.guildImpeachStateInfoCallBack != null)
            ObjectManager.mRole.guildImpeachStateInfoCallBack.ExecuteCalls(args, index);
        if (!requestGuildImp)
        {
            // Only the first message per session reads the flag at index. If the main panel is
            // missing, the flag stays unset so a later message retries.
            int canImp = args.GetInt32(index++);
            if (mPlayerMainPanel == null) return;
            mPlayerMainPanel.SetFastBtnState("GuildImp", canImp == 1);//为1时才能弹劾
            requestGuildImp = true;
        }
    }

    /// <summary>
    /// args must be exactly [VarList, start index]. Twenty fields are read in a fixed order that
    /// has to match the server message. The same args are then passed on to guildInfoCallBack.
    /// </summary>
    public void SetGuildInfo(params object[] args)
    {
        if (args == null || args.Length != 2) return;
        VarList varl = args[0] as VarList;
        if (varl == null) return;
        int index = (int)args[1];
        if (guildInfo == null) guildInfo = new GuildInfo();
        guildInfo.guildName = varl.GetWideStr(index++);
        guildInfo.captainName = varl.GetWideStr(index++);
        guildInfo.level = varl.GetInt32(index++);
        guildInfo.num = varl.GetInt32(index++);
        guildInfo.maxNum = varl.GetInt32(index++);
        guildInfo.exp = varl.GetInt32(index++);
        guildInfo.maxExp = varl.GetInt32(index++);
        guildInfo.Announcement = varl.GetWideStr(index++);
        guildInfo.contribution = varl.GetInt32(index++);
        guildInfo.maxContribution = varl.GetInt32(index++);
        guildInfo.applyNum = varl.GetInt32(index++);
        guildInfo.selfGuildPosition = varl.GetInt32(index++);
        guildInfo.rank = varl.GetInt32(index++);
        guildInfo.declaration = varl.GetWideStr(index++);
        guildInfo.guildPower = varl.GetInt32(index++);
        guildInfo.bossID = varl.GetString(index++);
        guildInfo.bossExp = varl.GetInt32(index++);
        guildInfo.autoAgree = varl.GetInt32(index++);
        guildInfo.guildCapital = varl.GetInt32(index++);
        guildInfo.danceDestine = varl.GetInt32(index++);
        guildInfoCallBack.ExecuteCalls(args);
    }

    public void SetGuildActivityState(params object[] args)
    {
        // Expects [mode, state, time] as boxed ints. The state is stored only if
        // dicGuildActivityState already has that mode, so new modes are not added. Listeners get
        // the mode and time.
        if (args.Length != 3) return;
        GuildActivityMode guildActivityMode = (GuildActivityMode)(int)args[0];
        GuildActivitysState state = (GuildActivitysState)(int)args[1];
        int time = (int)args[2];
        if (guildInfo == null) guildInfo = new GuildInfo();
        if (guildInfo.dicGuildActivityState.ContainsKey(guildActivityMode))
        {
            guildInfo.dicGuildActivityState[guildActivityMode] = state;
        }
        if (guildActivityStateCallBack != null) guildActivityStateCallBack.ExecuteCalls(guildActivityMode, time);
    }

    public static void OnGuildActivityTimerEnd()
    {
        // With no guild name, it opens the guild list instead. In the station scene it does
        // nothing. Elsewhere, a confirm prompt is shown, and its callback enters the guild
        // station, after the transfer slider when a main panel exists.
        if (string.IsNullOrEmpty(ObjectManager.mRole.mstrGuildName))
        {
            UIManager.CreatePanel<GuildListPanel>();
            return;
        }
        if (!GameSceneManager.bStationScene)
        {
            SystemPrompt.ShowMsgBox("UI_Tips", TextManager.GetString("GuildDrinkPanel_StartDrink"), PromptType.Style.CANCEL_OK,
                (data) =>
                {
                    if (ObjectManager.mRole != null && ObjectManager.mRole.mPlayerMainPanel != null)
                        ObjectManager.mRole.mPlayerMainPanel.ShowTransferSlider(() =>
                        {
                            MessageHandler.OnLogicEnterGuildStation();
                        });
                    else
                    {
                        MessageHandler.OnLogicEnterGuildStation();
                    }
                });
        }
    }
    #endregion

    #region 公会争霸数据逻辑

    /// <summary>
    /// 初始化组数据，软件启动时初始化待服务器开启运营的组；然后初始化已开启的组数据
    /// 分组数量查询：通过客户端导表字段查询（GCFMaxGroupNum）
    /// </summary>
   
    private void InitGCFGroupData()
    {
        // Builds maxGroup closed entries of type 0, opens entry 0, then appends one type-1 entry
        // at index maxGroup. For example, 3 gives indices 0 to 2 plus index 3. It appends to
        // groupList, so groupList should be cleared first, as ClearGroupData does.
        int maxGroup = GetGuildCrossConst(GuildCrossConsts.GCFMaxGroupNum);
        for (int i = 0; i < maxGroup; i++)
        {
            GroupData data = new GroupData();
            data.openStatus = false;
            data.groupType = 0;
            data.groupIndex = i;
            groupList.Add(data);
        }

        groupList[0].openStatus = true;//分组0已开启

        /** 最后一个分组（type:1）为待服务器开启运营的组：比如：服务器已有1、2、3三个分组，下一个待开启分组即为4，
         * list[0].groupID = 1 ,1] = 2, [2] = 3,  groupList[3] = 4
         * (其中0：已开启待连接；1：待连接并未开启；2：已开放 )
        **/
        GroupData newData = new GroupData();
        newData.groupType = 1;
        newData.groupIndex = maxGroup;
        groupList.Add(newData);
    }

    /// <summary>
    /// 公会争霸清除数据
    /// </summary>
    public void ClearGCFData()
    {
        // Each list is null-checked before ClearCalls, so this can run before the guild-fight
        // callbacks exist.
        if (gloryAuraChooseCallBack != null) gloryAuraChooseCallBack.ClearCalls();
        if (GCFMapObjectPromptCallBack != null) GCFMapObjectPromptCallBack.ClearCalls();
        if (GCFCountDownCallBack != null) GCFCountDownCallBack.ClearCalls();
        if (GCFPlayerInfoCallBack != null) GCFPlayerInfoCallBack.ClearCalls();
        if (GCFCampInfoCallBack != null) GCFCampInfoCallBack.ClearCalls();
        if (GCFTroopsSortieCallBack != null) GCFTroopsSortieCallBack.ClearCalls();
        if (GCFTroopsEnhanceCallBack != null) GCFTroopsEnhanceCallBack.ClearCalls();
        if (GCFMainInfoCallBack != null) GCFMainInfoCallBack.ClearCalls();
        if (GCFStatePushCallBack != null) GCFStatePushCallBack.ClearCalls();
        if (GCFSignUpInfoCallBack != null) GCFSignUpInfoCallBack.ClearCalls();
        if (GCFCallListCallBack != null) GCFCallListCallBack.ClearCalls();
        if (GCFCallRequestCallBack != null) GCFCallRequestCallBack.ClearCalls();
        if (GCFCallResultCallBack != null) GCFCallResultCallBack.ClearCalls();
        if (GCFSyncSignUpCallBack != null) GCFSyncSignUpCallBack.ClearCalls();
        if (GCFSyncAdjustCallBack != null) GCFSyncAdjustCallBack.ClearCalls();
        if (GCFNewGroupCallBack != null) GCFNewGroupCallBack.ClearCalls();
        if (GCFIsLockAdjust != null) GCFIsLockAdjust.ClearCalls();
        if (GCFExitCallBack != null) GCFExitCallBack.ClearCalls();
    }

    public void ClearGroupData()
    {
        // Resets the loaded flag and the current group, then rebuilds the default group list from
        // the config.
        dataInited = false;
        groupList.Clear();
        mGroupData = null;     
        InitGCFGroupData();
    }
    #endregion
}
