/*
 * Runs the client side of the escort activity and a few other role features. Server results such
 * as scan positions, help outcomes, rewards and cooldowns arrive here and become prompts, panels,
 * timers and map markers, while player choices go back as CLIENT_CUSTOMMSG_ESCORT sub-commands.
 * OnFindEscortNPC stores the escort NPC scene and position, and OnFindEscortNPCClick and
 * CheckAndFindEscort read them to pathfind; the followConvoy flag decides whether a new position
 * starts pathfinding again. currentEscortTaskId is set by OnTimeReceive and used by OnTaskClick
 * and the task guide button. The file also covers fashion checks, cross-map waypoints, friend and
 * enemy online notices, master-apprentice state, and function unlock checks.
 */
using UnityEngine;
using System.Collections.Generic;
using Galletro.Client.Core;
using DBDATA;
using Galletro.Client.Core.Wnet;
using Galletro.Client.Core.Util;
using System;

public partial class CRoleObject : CGameObject
{
    /// <summary>
    /// Both the OK callback and the timeout callback call EscortClimb(true), which starts
    /// pathfinding to the escort NPC. The cancel slot is null, so cancelling sends nothing.
    /// </summary>
    void GroupEscortCallResponseResult()
    {
        //弹窗口- 取消/同意 -10秒计时 默认同意 
        SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetString("Escort_response"), PromptType.Style.CANCEL_OK, (PromptType args) =>
        {
            EscortClimb(true);
        }, null, null, null, "NoticePanel_NoticeBtn", string.Empty, true, 10, () => { EscortClimb(true);  }, PromptType.LimitTimeType.Sure);
        
    }
    void GroupEscortScanResult(VarList args, int index)
    {
        // The list is replaced on every result. It is still filled when the map panel is closed
        // and is only drawn if the panel is open.
        escortScanInfos = new List<EscortScanInfo>();
        // The message holds a count followed by three values per entry (nation, x, z). For
        // example, a count of 2 consumes 1 + 6 values starting at index.
        int count = args.GetInt32(index++, 0);
        for (int i = 0; i < count; i++)
        {
            EscortScanInfo info = new EscortScanInfo();
            info.nation = args.GetInt32(index++, 0);
            info.x = args.GetFloat(index++, 0);
            info.z = args.GetFloat(index++, 0);
            escortScanInfos.Add(info);
        }
        MapPanel panel = UIManager.GetPanelScript<MapPanel>();
        if (panel != null)
        {
            panel.ShowEscortPoss(escortScanInfos);
        }
    }
    void GroupEscortShowHelp_Result(VarList args, int index)
    {
        // A leading 1 means success. Any other value stops auto-move and shows the failure box
        // instead.
        if (args.GetInt32(index++, 0) == 1)
        {
            int escortId  =args.GetInt32(index++, 0);
            // The field after the escort id is skipped unread, so percent comes from the slot
            // after it. This order must match the server's message layout.
            index++;
            float percent = args.GetFloat(index++, 0);
            Reward reward = TemplateManager.GetTemplateData<EscortRewardData>().GetTemplate(args.GetString(index++, string.Empty));
            List<PackDataViewBaseItem> items = AwardManager.ConvertToList(ObjectManager.mRole.GetReward(reward), true, percent);
            UIManager.CreatePanel<EscortAwardPanel>(true, TaskAwardPanel.AwardType.ZhuZhenSuccess, items, escortId);
        }
        else
        {
            BreakAutoMove();
            SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetString("GroupEscortPanel_MunmerFaild"), PromptType.Style.OK);
        }
    }
    void GroupEscortShowSubmitEscort(int escortId, int mumberCount, float percent)
    {
        Escort escortTpl = TemplateManager.GetTemplateData<EscortData>().GetTemplate(escortId);
        // GroupEscortPanel receives this array as its arguments, with the panel type award first
        // and then the template, member count and percent.
        object[] args = { GroupEscortPanel.GroupEscortPanelType.award, escortTpl, mumberCount, percent };
        UIManager.CreatePanel<GroupEscortPanel>(true, args);
    }
    void EscortShowTransmit()
    {
        //弹窗口- 取消/同意
        SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetString("EscortPanel_Transmit"), PromptType.Style.CANCEL_OK, (d) =>
        {
            // Sub-command 8 is sent only from the OK callback. Cancel passes no action.
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ESCORT, 8);
        }, null, null, null, string.Empty, string.Empty);
    }
    void OnTeamEscortInvite(string name)
    {
        // The team-chat format is filled with the name of the team type whose id comes from config
        // "EscortTeamId". A literal "{0}" is then appended, so the text still has a format slot
        // after this first Format.
        string chatText = string.Format(TextManager.GetUIString("TeamChat"), TextManager.GetUIString(TemplateManager.GetTemplateData<TeamTypeData>().GetTemplate(GameConfigManager.GetIntVal("EscortTeamId")).Name)) + "{0}";
        ChatModule.AddUrl(UrlAddWay.SendToServer, ChatUrl.UrlType.Team, chatText, UtilTools.StringBuilder(3, ",", name), TextManager.GetUIString("Team_ClickToJoin"), "#0036FF");
    }
    void OnTeamEscortConfirm()
    {
        UIManager.CreatePanel<GroupEscortPanel>(true, GroupEscortPanel.GroupEscortPanelType.munber);
    }
    public void OnAttackedStart(PanelLogic panel, params object[] args)
    {
        if (panel != null)
        {
            int state = 0;
            // EscortWork decides the last argument: it is true whenever the state is anything but
            // 1.
            mDataObject.QueryPropInt("EscortWork", ref state);
            ((PlayerMainPanel)panel).EnemyChallengeStart((int)args[0], () =>
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ESCORT, 3, 1, 3);  //1表示反抗，0表示不反抗

            }, state != 1
            );
        }
    }
    void OnSpeedUpCDReceive(int second)
    {
        // Each cooldown uses a named counting timer. Its handler destroys the timer by the same
        // name when the count reaches zero, so the names in these two places must match.
        TimerManager.AddTimerCount("EscortSpeedUpCD", second, OnEscortSpeedUpCDHandler);
    }
    void OnCallCDReceive(int second)
    {
        TimerManager.AddTimerCount("EscortCallCD", second, OnEscortCallCDHandler);
    }
    void OnScanCDReceive(int second)
    {
        TimerManager.AddTimerCount("EscortScanCD", second, OnEscortScanCDHandler);
    }
    void OnPsTipReceive(int camp, int color, int sceneID, float xPos, float zPos)
    {
        string nation = MapConfigManager.GetNationNameAndSceneNameBySceneId(sceneID);
        string campName = string.Empty;
        // A camp equal to the player's own nation is shown in blue and any other camp in red.
        if (camp == ObjectManager.mRole.Nation)
        {
            campName = LabelTool.BlueString(ObjectManager.mRole.GetCampName((CampType)camp));
        }
        else
        {
            campName = LabelTool.RedString(ObjectManager.mRole.GetCampName((CampType)camp));
        }
        // The NPC colour text comes from the key "EscortNPC_" followed by the colour number.
        string tipText = string.Format(TextManager.GetString("Escort_Tips_Pos"), nation, xPos, zPos, campName, TextManager.GetString("EscortNPC_" + color));
        ChatModule.AddSpeechInfos(ChatType.System, string.Empty, tipText, 0, string.Empty, 0, 0, 0, string.Empty, UtilTools.GetTotleSeconds(), 0, string.Empty, string.Empty, 0);
    }
    void OnHaveReleaseTaskReceive(int result, int escort)
    {
        // The cutscene id is read from config under a key built from the current scene. For
        // example, scene 1005 gives "EscortLiberateCG_1005".
        string sequence = "EscortLiberateCG_" + GameSceneManager.sceneID;
        if (!string.IsNullOrEmpty(sequence))
        {
            Instance.Get<SequenceControl>().StarCG(SequenceControl.CGMode.LocalCG, GameConfigManager.GetIntVal(sequence));
        }
    }
    void OnEscortSpeedUpCDHandler(int count, params object[] args)
    {
        // The main panel may be absent. The timer still runs down and is destroyed at zero.
        if (mPlayerMainPanel != null)
            mPlayerMainPanel.SetSpeedUpBtnCD(count);
        if (count <= 0)
        {
            TimerManager.Destroy("EscortSpeedUpCD");
        }
    }
    void OnLiberateTimeCountDownHandler(int count, params object[] args)
    {
        // This only caches the remaining count. No other method in this file reads liberateTime.
        liberateTime = count;
    }
    void OnEscortCallCDHandler(int count, params object[] args)
    {
        if (mPlayerMainPanel != null)
            mPlayerMainPanel.SetEscortCallBtnCD(count);
        if (count <= 0)
        {
            TimerManager.Destroy("EscortCallCD");
        }
    }
    void OnEscortScanCDHandler(int count, params object[] args)
    {
        // The scan cooldown updates the map panel, not the main panel. If the map is closed,
        // nothing is drawn but the timer is still destroyed at zero.
        MapPanel panel = UIManager.GetPanelScript<MapPanel>();
        if (panel != null)
            panel.SetEscortScanCDBtnCD(count);
        if (count <= 0)
        {
            TimerManager.Destroy("EscortScanCD");
        }
    }
    void OnSelectEscort(VarList args, int index)
    {
    }
    void OnFindEscortNPC(int sceneId, float x, float z)
    {
        // When the role is linked to an NPC, the method returns before storing the new scene or
        // position. continue_to_escort uses the opposite condition.
        ObjectManager.mRole.mDataObject.QueryPropObject("LinkNpc",ref LinkNpcId);
        if(!LinkNpcId.IsNull())
            return;
        escortNPCScene = sceneId;
        // Only x and z are overwritten. The y of escortNPCPos keeps whatever it held before.
        escortNPCPos.x = x;
        escortNPCPos.z = z;

        int id = 0;
        if (ObjectManager.mRole != null)
        {
            ObjectManager.mRole.SetRoleArrowTarget(escortNPCPos, DirectionArrowForWorld.ArrowDirType.WithY);
            ObjectManager.mRole.mDataObject.QueryPropInt("EscortID", ref id);
            // A non-zero EscortID means an escort is active. Only then are the escort buttons
            // shown and the task guide rebound to pathfind to the NPC.
            if (id != 0)
            {
                if (mPlayerMainPanel != null)
                {
                    mPlayerMainPanel.climbEscortBtn.gameObject.SetActive(true);
                    mPlayerMainPanel.ShowRightBottomElem(true);
                    mPlayerMainPanel.ShowRideBtnState(true);
                    // This binds the guide button to OnFindEscortNPCClick. RevertEscortPathFinding
                    // later binds it back to normal task pathfinding.
                    mPlayerMainPanel.ChangeTaskGuideAction(currentEscortTaskId.ToString(), () => { OnFindEscortNPCClick(true); }, false);
                }

                // followConvoy is set by an earlier OnFindEscortNPCClick and cleared by
                // EscortClimb(false). While it is set, each new position restarts pathfinding
                // without a prompt.
                if (followConvoy)
                {
                    OnFindEscortNPCClick(false);
                }
            }    
        }
    }

    public bool CheckAndFindEscort()
    {
        // A scene id of 0 means no escort NPC position has been received.
        if (escortNPCScene == 0) return false;

        // Pathfinding starts locally only when the NPC is in the current scene. Sub-command 13 is
        // sent and true returned in both cases.
        if (escortNPCScene == GameSceneManager.sceneID) OnFindEscortNPCClick(false);

        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ESCORT, 13);
        return true;
    }

    //获取自己的镖车位置
    public void RequestEscortPos(ObjectID ID)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ESCORT, 15, ID);
    }

    //扫描镖车位置
    public void RequesrScan()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ESCORT, 16);
    }

    //请求扫描镖车CD
    public void RequesrScanCD()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ESCORT, 17);
    }

    public void RevertEscortPathFinding()
    {
        PlayerMainPanel panel = UIManager.GetPanelScript<PlayerMainPanel>();
        if (panel != null)
        {
            // The final true here differs from the false used by OnFindEscortNPC when it binds the
            // guide to escort pathfinding.
            panel.ChangeTaskGuideAction(currentEscortTaskId.ToString(), () => { RevertTaskPathfind(currentEscortTaskId); }, true);
        }
    }
    void OnTimeReceive(int time, int taskSubType)
    {
        // Only the first task record of the given sub-type is considered.
        List<TaskRecordItem> cnt = ObjectManager.mRole.taskRecordData.GetTaskList((TaskType.Type)taskSubType);
        if (cnt.Count > 0)
        {
            Task task = TemplateManager.GetTemplateData<TaskData>().GetTemplate(cnt[0].taskNo);
            // The task becomes the current escort task only when its criteria type is 11 or 51.
            if (task.CriteriaType == 11 || task.CriteriaType == 51)
                currentEscortTaskId = cnt[0].taskNo;
        }

        // The countdown is added for the first task even when the criteria check failed. time /
        // 1000 converts milliseconds to whole seconds, for example 90500 becomes 90.
        if(cnt.Count > 0 && UIManager.HasPanel<PlayerMainPanel>())
            UIManager.GetPanelScript<PlayerMainPanel>().AddCountDownInfo(cnt[0].taskNo.ToString(), time/1000);
    }
    void OnFindEscortNPCClick(bool showPromit=true) 
    {  
        if (escortNPCScene == 0) return;
		// The click is ignored while a ready-ride action is in progress.
		if (ObjectManager.mRole.mReadyRide)return;
        // Within 20 units on the 2D plane, rideHorse is cleared and a mount request is sent if the
        // role is not already mounted.
        if (MathUtils.Distance2DLessEqual(ObjectManager.mRole.Position, escortNPCPos, 20f))
        {
            FindRoadBase.rideHorse = false;
            if (!ObjectManager.mRole.isOnMount) MessageHandler.OnMountRideUPDown(1);
        }
        // The arrival callback sends a stop at the current visual position with its yaw converted
        // to radians. It then sends sub-command 4.
        FindRoadTool.FindPath(escortNPCScene.ToString(), escortNPCPos, 4, () =>
        {
            if (mVisualTrans)
            {
                GameCommand.RequstStop(mVisualTrans.position.x, mVisualTrans.position.y, mVisualTrans.position.z, MathUtils.DegToRad(mVisualTrans.rotation.eulerAngles.y));
            }
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ESCORT, 4);
        }, null, 0f, showPromit);
        // The flag is set as soon as pathfinding is requested, not on arrival.
        followConvoy = true;
    }

    //接受远征NPC未押送奖励
    public void OnEscortReward(int result, float ratio, string rewardId, int rewardCoin, int leftChance, int totleChance)
    {
        //更新次数数据
        leftEscortChance = leftChance;
        totleEscortChance = totleChance;

        //更新界面数据
        Reward reward = TemplateManager.GetTemplateData<EscortRewardData>().GetTemplate(rewardId);
        // The coin entry is placed first. For example, rewardCoin 500 with reward text R gives
        // "Item2080002:500,R".
        string rewardItem = ObjectManager.mRole.GetReward(reward);
        rewardItem = string.Format("Item2080002:{0},{1}", rewardCoin, rewardItem);
        string[] cnt = rewardItem.Split(new char[] { ',' });
        float[] args = new float[cnt.Length];
        // Each comma-separated entry gets its own factor. For example, ratio 0.5 over
        // "Item2080002:500,X,Y" gives {1.0, 0.5, 0.5}.
        for (int i = 0; i < cnt.Length; i++)
        {
            args[i] = ratio;

            // This is a substring test, so any entry containing either id keeps a factor of 1.0
            // instead of ratio.
            if (cnt[i].Contains("Item_yaqiu_baoxiang") || cnt[i].Contains("Item2080002"))
            {
                args[i] = 1.0f;
            }
        }
        List<PackDataViewBaseItem> items = AwardManager.ConvertToList(rewardItem, true, ratio, args);

        // Results other than the four cases open no panel, but auto-move is still stopped below.
        switch ((EscortStates)result)
        {
            case EscortStates.ESCORT_STATE_SUCCESS:
                UIManager.CreatePanel<EscortAwardPanel>(true, TaskAwardPanel.AwardType.escortSuccess, items, leftEscortChance);
                break;
            case EscortStates.ESCORT_STATE_LOSE:
                UIManager.CreatePanel<EscortAwardPanel>(true, TaskAwardPanel.AwardType.escortOverTime, items, leftEscortChance);
                break;
            case EscortStates.ESCORT_STATE_ROB:
                // The robbed panel opens after a 3-second delay under a named timer. The items
                // list is captured by the closure.
                TimerManager.AddDelayTimer("ESCORT_STATE_ROB", 3f, (args1) =>
                {
                    UIManager.CreatePanel<EscortAwardPanel>(true, TaskAwardPanel.AwardType.escortBeDestory, items, leftEscortChance);
                });
                break;
            case EscortStates.ESCORT_STATE_FREE:
                UIManager.CreatePanel<EscortAwardPanel>(true, TaskAwardPanel.AwardType.escortFree, items, leftEscortChance);
                break;
        }
        // This runs for every result, including the delayed robbed case.
        FindRoadTool.BreakAutoMove();
    }

    public void OnEscortRobReward(float ratio, string rewardId)
    {
        Reward reward = TemplateManager.GetTemplateData<EscortRewardData>().GetTemplate(rewardId);
        // The robbed reward has no coin entry and applies the same ratio to every item. It is
        // shown in TaskAwardPanel, not EscortAwardPanel.
        List<PackDataViewBaseItem> items = AwardManager.ConvertToList(ObjectManager.mRole.GetReward(reward), true, ratio);
        UIManager.CreatePanel<TaskAwardPanel>(true, items, TaskAwardPanel.AwardType.escortRub, true);
    }

    public void OnColorImprove(int oldColor,int newColor)
    {
        UIManager.CreatePanel<EscortLevelUpPanel>(true, oldColor, newColor);
    }

    private void OnTaskClick()
    {
        // A task id of 0 or a missing template does nothing.
        if (currentEscortTaskId == 0) return;
        Task task = TemplateManager.GetTemplateData<TaskData>().GetTemplate(currentEscortTaskId);
        if (task == null) return;
        // The URL that drives the task is taken from the task's localized simple description.
        string url = UtilTools.GetUrlValue(TaskManager.GetString(task.SimpleDesc));
        ObjectManager.mRole.StartTask(url, currentEscortTaskId, TaskStages.TASK_STAGE_ACTIVE);
    }

    public void continue_to_escort()
    {
        ObjectManager.mRole.mDataObject.QueryPropObject("LinkNpc", ref LinkNpcId);
        // This resumes the task only while a linked NPC exists and EscortID is non-zero.
        if (!LinkNpcId.IsNull())
        {
            int id = 0;
            if (ObjectManager.mRole != null)
            {
                ObjectManager.mRole.mDataObject.QueryPropInt("EscortID", ref id);
                if (id != 0)
                {
                    OnTaskClick();
                }
            }
        }
    }

    void LiberateConfirm(bool isLiberate)
    {
        // This is the same sub-command 3 as OnAttackedStart, whose comment gives 1 as resisting
        // and 0 as not. Here the last value is 2 instead of 3.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ESCORT, 3, isLiberate?0:1, 2);
        if(!isLiberate)
            ObjectManager.mRole.continue_to_escort();
    }

    public void EscortClimb(bool isOn)
    {
        if (isOn)
        {
            OnFindEscortNPCClick(true);
        }
        else
        {
            FindRoadTool.BreakAutoMove();
            // Clearing followConvoy stops later OnFindEscortNPC calls from restarting pathfinding.
            followConvoy = false;
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ESCORT, 5);
            // The stop uses the current visual position and yaw in radians, the same as the
            // pathfinding arrival callback.
            if (mVisualTrans) GameCommand.RequstStop(mVisualTrans.position.x, mVisualTrans.position.y, mVisualTrans.position.z, MathUtils.DegToRad(mVisualTrans.rotation.eulerAngles.y));
        }
    }

    public void EscortSpeedUp()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ESCORT, 6);
    }

    //召唤他人镖车
    public void EscortCall()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ESCORT, 14);
    }

    //远征NPC播放表情
    public void PlayerEscortUpAction()
    {
        DoAction(ActionName.AC_ReadyRide1);
    }

    void PlayerEscortDownAction()
    {
    }

    //获得当前远征的奖励
    public List<PackDataViewBaseItem> GetCurrentEscortAward()
    {
        int escortId = 0;
        // UnSubmitEscort selects the escort template. RewardInccRate is an added rate, so the
        // scale passed on is rate + 1, for example 0.2 gives 1.2.
        mDataObject.QueryPropInt("UnSubmitEscort", ref escortId);
        float reInccRate = 0;
        mDataObject.QueryPropFloat("RewardInccRate", ref reInccRate);

        Escort escortTpl = TemplateManager.GetTemplateData<EscortData>().GetTemplate(escortId);
        string rewardId = string.Empty;
        // Only purple escorts choose by EscortWork. A value of 1 picks the success reward, help
        // picks the help reward, and any other value leaves rewardId empty.
        if (escortTpl.EscortColor == (int)EscortTeamType.Purple)
        {
            int work = 0;
            mDataObject.QueryPropInt("EscortWork", ref work);

            if (work == 1)
            {
                rewardId = escortTpl.SucceedReward;
            }
            else if (work == (int)EscortType.help)
            {
                rewardId = escortTpl.HelpReward;
            }
        }
        else
        {
            rewardId = escortTpl.SucceedReward;
        }
        Reward reward = TemplateManager.GetTemplateData<EscortRewardData>().GetTemplate(rewardId);
        return AwardManager.ConvertToList(ObjectManager.mRole.GetReward(reward), true, (reInccRate + 1));
    }

    void AddRefuseName(string name)
    {
        // refuseName works as a queue. Only the first name added shows a prompt, and later names
        // wait until RemoveRefuseName advances the queue.
        refuseName.Add(name);
        if (refuseName.Count == 1)
        {
            ShowRefuseSystemPrompt(name);
        }
    }
    void ShowRefuseSystemPrompt(string name)
    {
        //弹窗口- 取消/确定

        SystemPrompt.ShowMsgBox(string.Empty, string.Format(TextManager.GetString("GroupEscortPanel_RefuseEscort"),name), PromptType.Style.CANCEL_OK, 
        (PromptType data) => 
        {
            //踢出队伍
            ObjectManager.mRole.KickOtherByName(name);
            // OK kicks the named member and then advances the queue. The third callback slot also
            // advances, so each answer shows the next name.
            RemoveRefuseName(name);
        },
        null, (PromptType data) => 
        {
            RemoveRefuseName(name);
        });
    }

    void RemoveRefuseName(string name)
    {
        // Remove deletes only the first matching name. For example, with [A, B], answering A shows
        // B next.
        refuseName.Remove(name);
        if (refuseName.Count > 0)
        {
            ShowRefuseSystemPrompt(refuseName[0]);
        }
    }

    //获取当前远征的进度信息
    public string GetEscortVan()
    {
        return lastVan;
    }

    //检查时装是否符合
    public bool FashionIsSuit(int limit, int org)
    {
        // The limit is read as decimal digits from the hundreds place down to the units. For
        // example, limit 123 with org 2 gives 123/100 = 1, then 23/10 = 2, which returns true.
        const int base10 = 10;
        int base2 = 100;
        while (limit != 0)
        {
            // A limit below 100 gives 0 on the first pass, so an org of 0 matches it. A limit of
            // 1000 or more gives a multi-digit first part, such as 1234/100 = 12. A limit of 0
            // returns false at once.
            int leadingPart = limit / base2;
            if (leadingPart == org)
            {
                return true;
            }
            limit = limit % base2;
            base2 /= base10;
        }
        return false;
    }
    public bool CheckFashionIsSuit(int sex, int job, int camp)
    {
        if (ObjectManager.mRole == null)
        {
            return false;
        }
        // Sex and job use the digit-list check. Camp passes for NationType.ALL or the player's own
        // nation.
        return FashionIsSuit(sex, this.sex) && FashionIsSuit(job, this.job) && (camp == (int)DBDATA.NationType.ALL || camp == ObjectManager.mRole.Nation);
    }

    public Color GetFashionColor(int color)
    {
        // The UI string is expected to hold at least six hex characters as RRGGBB. For example,
        // "FF8000" gives (1, 0.502, 0). A missing string gives white.
        string strColor = TextManager.GetUIString("FashionPanel_Color" + color);
        if (string.IsNullOrEmpty(strColor))
        {
            return Color.white;
        }
        float fR = System.Convert.ToInt32(strColor.Substring(0, 2), 16) / 255.0f;
        float fG = System.Convert.ToInt32(strColor.Substring(2, 2), 16) / 255.0f;
        float fB = System.Convert.ToInt32(strColor.Substring(4, 2), 16) / 255.0f;
        return new Color(fR, fG, fB);
    }
    /// <summary>
    /// This list is static, so it is shared by all role objects. GetPath removes its first entry on
    /// each call.
    /// </summary>
    public static List<CrossMapControl.CrossPathInfo> cListPathInfo { get; set; }
    void AutoCrossMap()
    {
        if (mRoleControl == null) return;
        FindRoadTool.TryCrossFindRoad();

        if (cListPathInfo == null) return;
        // With more than two entries, the role moves to the next waypoint with no completion
        // callback. With exactly two, it is the last leg and mAutoCompleteBackFun runs on arrival.
        // With fewer, nothing moves.
        if (cListPathInfo.Count > 2)
        {
            Vector3 ve = GetPath(cListPathInfo);
            mRoleControl.AutoFindPath(ve, null);
        }
        else if (cListPathInfo.Count == 2)
        {
            Vector3 ve = GetPath(cListPathInfo);
            mRoleControl.AutoFindPath(ve, mAutoCompleteBackFun);
        }
    }
	public void BreakAutoMove()
	{
		if (mRoleControl != null && mRoleControl.mbAutoMove)
		{
			mRoleControl.BreakAutoMove();
		}
	}
    Vector3 GetPath(List<CrossMapControl.CrossPathInfo> ListPathInfo)
    {
        if (ListPathInfo.Count > 1)
        {
            // Element 1 holds the target and element 0 is dropped. For example, three entries move
            // to entry 1's toPos and leave two entries.
            CrossMapControl.CrossPathInfo pbj = ListPathInfo[1];
            Vector3 ve = pbj.toPos;
            cListPathInfo.RemoveAt(0);
            return ve;
        }
        // With one or no entries, the list is unchanged and the role's own position is returned.
        return Position;
    }
    void InitArrowRes()
    {
        // Both values load once, when RolesArrowRes is still empty. A config value that does not
        // parse gives 0 for UpperArrowGuidelines.
        if (string.IsNullOrEmpty(RolesArrowRes))
        {
            RolesArrowRes = GameConfigManager.GetConfigDataById("RolesArrowRes");
            string upperArrowGuide = GameConfigManager.GetConfigDataById("UpperArrowGuidelines");
            UpperArrowGuidelines = UtilTools.IntParse(upperArrowGuide, 0);
        }
    }

    public void InitSocial()
    {
        RegistPlayerOnlineChange();
    }
    public void ClearSocial()
    {
        // The handlers must be removed with the same delegates that InitSocial appended. Clearing
        // also empties the master-apprentice callback lists.
        UnRegistPlayerOnlineChange();
        ClearMasterAndApperntice();
    }
    public void RegistPlayerOnlineChange()
    {
        friendRecord.OnlineChange.AppendCalls(FriendOnlineChange);
        enemyRecord.OnlineChange.AppendCalls(EnemyOnlineChange);
    }
    public void UnRegistPlayerOnlineChange()
    {
        friendRecord.OnlineChange.RemoveCalls(FriendOnlineChange);
        enemyRecord.OnlineChange.RemoveCalls(EnemyOnlineChange);
    }
    void FriendOnlineChange(object[] args)
    {
        FriendRecordItem record = args[0] as FriendRecordItem;
        // Friends produce a notice only when they come online. Enemies below produce one for both
        // online and offline.
        if (record.online == 1)
        {
            SystemText.ShowMsgTips(string.Format(TextManager.GetString("FriendPanel_FriendOnline"), record.name), PromptType.Style.OK);
        }
    }
    void EnemyOnlineChange(object[] args)
    {
        FriendRecordItem record = args[0] as FriendRecordItem;
        var tipKey = record.online == 1 ? "FriendPanel_EnemyOnline" : "FriendPanel_EnemyOffline";
        SystemText.ShowMsgTips(string.Format(TextManager.GetString(tipKey), record.name), PromptType.Style.OK);
    }

    public void AddFriend(string name)
    {
        // The name is sent as a wide string with a trailing 0 on sub-command 1. Blacklisting uses
        // sub-command 5 and is sent only after confirmation.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_FRIEND, 1, WideStr.Make(name), 0);
    }
    public void AddBlackList(string name)
    {
        SystemPrompt.ShowMsgBox(null, string.Format(TextManager.GetString("FriendPanel_Title_ConfirmMoveToBlackList"), name), PromptType.Style.CANCEL_OK, (_data) =>
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_FRIEND, 5, WideStr.Make(name));
        });
    }

    public int GetTaskReleaseCost(MoneyRecordData.CapitalType type)
    {
        // Only copper and gold have a configured cost. Other types, and config values that do not
        // parse, give 0.
        if (type == MoneyRecordData.CapitalType.CAPITAL_COPPER)
        {
            return UtilTools.IntParse(GameConfigManager.GetConfigDataById("CopperTask"), 0);
        }
        else if (type == MoneyRecordData.CapitalType.CAPITAL_Gold)
        {
            return UtilTools.IntParse(GameConfigManager.GetConfigDataById("GoldTask"), 0);
        }
        return 0;
    }
    public MasterApprenticeCondition GetMasterPupilRela()
    {
        int rela = 0;
        // The MasterAprtc relation and the role's own level are passed to the overload below.
        mDataObject.QueryPropInt("MasterAprtc",ref rela);
        return GetMasterPupilRela(mLevel, rela);
    }
    public MasterApprenticeCondition GetMasterPupilRela(int lv, int rela)
    {
        string masterName = string.Empty;
        // The master name always comes from this role's data, even when another level is passed
        // in.
        mDataObject.QueryPropWideStr("MasterName", ref masterName);
        // Relation 0 is split by level. For example, with PupilMinLevel 20 and PupilMaxLevel 40,
        // level 30 gives MAY_PUPIL. Level 45 gives MAY_TEACHER if a master name exists, otherwise
        // NO_TEACHER. A missing level config parses to 0, so that level test is never below it for
        // non-negative levels.
        if (rela == 0)
        {
            if (lv < UtilTools.IntParse(GameConfigManager.GetConfigDataById("PupilMinLevel"), 0))
            {
                return MasterApprenticeCondition.NULL;
            }
            if (lv < UtilTools.IntParse(GameConfigManager.GetConfigDataById("PupilMaxLevel"), 0))
            {
                return MasterApprenticeCondition.MAY_PUPIL;
            }
            else
            {
                if (string.IsNullOrEmpty(masterName))
                {
                    return MasterApprenticeCondition.NO_TEACHER;
                }
                else
                {
                    return MasterApprenticeCondition.MAY_TEACHER;
                }
            }
        }
        else if (rela == 1)
        {
            // Relation 1 is a pupil, who can graduate from GraduationMinLevel upward.
            if (lv < UtilTools.IntParse(GameConfigManager.GetConfigDataById("GraduationMinLevel"), 0))
            {
                return MasterApprenticeCondition.PUPIL;
            }
            return MasterApprenticeCondition.MAY_GRADUATION;
        }
        else if (rela == 2)
        {
            // Relation 2 reports TEACHER only when a master name is set. Any relation above 2
            // gives NULL.
            if (string.IsNullOrEmpty(masterName))
            {
                return MasterApprenticeCondition.NO_TEACHER;
            }
            return MasterApprenticeCondition.TEACHER;
        }
        return MasterApprenticeCondition.NULL;
    }

    public void ClearMasterAndApperntice()
    {
        // Each callback list is cleared only if it exists, so a list never created is skipped.
        if (OnMAListCallBack != null) OnMAListCallBack.ClearCalls();
        if (OnMAApplyListOrPromptCallBack != null) OnMAApplyListOrPromptCallBack.ClearCalls();
        if (OnMAReciveCallBack != null) OnMAReciveCallBack.ClearCalls();
        if (OnMAReleaseTaskCallBack != null) OnMAReleaseTaskCallBack.ClearCalls();
        if (OnRemoveMARelaCallBack != null) OnRemoveMARelaCallBack.ClearCalls();
        if (OnSynchTaskListOrPrompyCallBack != null) OnSynchTaskListOrPrompyCallBack.ClearCalls();
        if (OnMasterAgreeTaskCallBack != null) OnMasterAgreeTaskCallBack.ClearCalls();

    }

    public void ShowMASystemBtnList(MAApplyMemberInfo data, List<SystemBtnItem> appendList = null)
    {
        List<SystemBtnItem> specialBtnList = new List<SystemBtnItem>();
        specialBtnList.Add(new SystemBtnItem(TextManager.GetUIString("GuildInfoPanel_MemberSee"), OnClickLookRoleBtn));
        specialBtnList.Add(new SystemBtnItem(TextManager.GetUIString("GuildInfoPanel_MemberChat"), OnClickPrivateChatBtn));
        // View and chat are always offered. Add-friend appears only when the friends function is
        // unlocked, and team invite only for the same nation. Any appended buttons come last.
        if (ObjectManager.mRole != null && ObjectManager.mRole.CheckFuncActivity(FuncType.Friends))
        {
            specialBtnList.Add(new SystemBtnItem(TextManager.GetUIString("FriendPanel_Title_AddFriend"), OnClickAddFriendListBtn));
        }
        if (data.nation == ObjectManager.mRole.Nation)
        {
            specialBtnList.Add(new SystemBtnItem(TextManager.GetUIString("FriendPanel_Title_GetTeam"), OnClickGetTeamBtn));
        }
        if (appendList !=null)
        {
            specialBtnList.AddRange(appendList);
        }
        Information info = new Information(data.name, 0, data.lv, data.guildName, data.sex, data.job, false);
        // data is handed to SystemBtnList and comes back as the object argument of each button
        // handler below.
        UIManager.CreatePanel<SystemBtnList>(true, specialBtnList, info, data);
    }

    public void ShowMASystemBtnList(MAMemberInfoItem data, List<SystemBtnItem> appendList = null)
    {
        // The member fields are copied into an applicant record, so both overloads share one code
        // path and the handlers can cast to a single type.
        MAApplyMemberInfo applicant = new MAApplyMemberInfo();
        applicant.uid = data.uid;
        applicant.name = data.name;
        applicant.sex = data.sex;
        applicant.job = data.job;
        applicant.lv = data.lv;
        applicant.content = data.content;
        applicant.nation = data.nation;
        applicant.fight = data.fight;
        applicant.guildName = data.guildName;
        ShowMASystemBtnList(applicant, appendList);
    }


    void OnClickGetTeamBtn(object data)
    {
        // Unlike the handlers below, this one has no null check before using the cast result.
        MAApplyMemberInfo applicant = data as MAApplyMemberInfo;
        TeamPanel.InviteFriendCreateTeam(applicant.name);
    }

    void OnClickLookRoleBtn(object data)
    {
        if (data != null)
        {
            MAApplyMemberInfo applicant = data as MAApplyMemberInfo;
            ThirdRolePanel.Show(applicant.name);
        }
    }
    void OnClickPrivateChatBtn(object data)
    {
        if (data != null)
        {
            MAApplyMemberInfo applicant = data as MAApplyMemberInfo;
            ChatModule.OpenChatForPrivate(applicant.name);
        }
    }
    void OnClickAddFriendListBtn(object data)
    {
        if (data != null)
        {
            MAApplyMemberInfo applicant = data as MAApplyMemberInfo;
            ObjectManager.mRole.AddFriend(applicant.name);
        }
    }

    public int GetShowFuncCount()
    {
        return mActivityFuncDic.Count;
    }
    public bool CheckFuncActivity(FuncType funcType, bool showTip = false)
    {
        FuncActivityData funcActivityData = TemplateManager.GetTemplateData<FuncActivityData>();
        // Functions are treated as unlocked when the unlock table is missing or has no row for the
        // type. Only listed functions are checked against mActivityFuncDic.
        if (funcActivityData == null)
        {
            return true;
        }
        int id = (int)funcType;

        FuncActivityTpl info = null;
        bool bFund = false;
        for (int i = 0; i < funcActivityData.data.Length; i++)
        {
            info = funcActivityData.data[i];
            if (info._funcType == id)
            {
                bFund = true;
                break;
            }
        }
        if (!bFund)
        {
            return true;
        }

        bFund = mActivityFuncDic.ContainsKey(funcType);

        if (!bFund && showTip)
        {
            // A locked function with showTip set shows its name and intro, formatted with the
            // unlock condition.
            SystemPrompt.ShowMsgBox(TextManager.GetUIString(info.FuncName), SystemEx.FormatEx(TextManager.GetUIString(info.FuncIntro), UIHelp.GetFuncUnLock(info)), PromptType.Style.OK);
        }

        return bFund;
    }
    public bool CheckFuncActivity(string funcID, bool showTip = false)
    {
        FuncActivityData funcActivityData = TemplateManager.GetTemplateData<FuncActivityData>();
        if (funcActivityData == null)
        {
            return true;
        }
        FuncType id = FuncType.None;

        FuncActivityTpl info = null;
        for (int i = 0; i < funcActivityData.data.Length; i++)
        {
            info = funcActivityData.data[i];
            // This overload matches rows by sprite name. No match leaves id as None, which returns
            // true.
            if (info._spriteName == funcID)
            {
                id = (FuncType)info._funcType;
                break;
            }
        }
        if (id == FuncType.None)
        {
            return true;
        }

        bool bFund = mActivityFuncDic.ContainsKey(id);

        if (!bFund && showTip)
        {
            // This tip uses level-limit text and passes info.Type == 1 as its last flag.
            SystemPrompt.ShowMsgBox(TextManager.GetUIString(info.FuncName), UIHelp.GetLimitLevelText(info.Value, true, info.FuncIntro, info.Type == 1), PromptType.Style.OK);
        }

        return bFund;
    }

    public bool IsContainFuncType(int type)
    {
        string[] funcTypeArray = Enum.GetNames(typeof(FuncType));
        FuncType funcType = (FuncType)type;
        // Names are compared, so an undefined value prints as its number and matches no name. For
        // example, a value missing from FuncType returns false.
        return Array.Exists(funcTypeArray, (string t) => t == funcType.ToString());
    }
}
