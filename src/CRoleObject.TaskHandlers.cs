/*
 * Drives the role's task-related movement and reacts to changes in its task records. Most handlers
 * split a comma-separated task url and look up a TargetPosition template by one of its entries.
 * They evaluate the template's scene expression into a whole-number scene id string and pass
 * FindRoadTool.FindPath a callback that runs on arrival: hang-up, a dialog, a server notice or a
 * stage panel. Callbacks added by RegistTaskEventCallback filter record events by mode and refresh
 * panels, NPC head markers in npcsHeadState, collectable highlighting in collectItem and the steal
 * target. Shared state includes stealTarget, fireTarget with fireEndAction, answerTime, and named
 * timers such as "HangUpKey" and "WaitChapterOpen", which are destroyed before being re-added or
 * once their work is done.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;
using Galletro.Template;
using Galletro.Client;
using Galletro.Client.Core.Util;
using Galletro.QuestSystem;
using Galletro.QuestSystem.TaskType;
/// <summary>
/// CRoleObject 角色对象，包括玩家自身控制单位，队友，宠物，镖车等动态单位
/// </summary>
public partial class CRoleObject : CGameObject
{
    /// <summary>
	/// 当为杀怪任务 且有路可寻 做主动寻路
    /// </summary>
    /// <param name="url">URL.</param>
    /// <param name="taskVo">Task vo.</param>
	private void OnToFindMonster(string url, Task taskVo)
	{
		// A null or empty url means there is no destination, so the method returns before the team
		// checks below.
		if (string.IsNullOrEmpty(url))
			return;
        // Type 7 tasks go through a team check. If the role is missing from the team record, or is
        // a non-captain while isByServer is false, it does not pathfind; it only switches the main
        // panel into follow state (when not already following) and returns. A non-captain who is
        // already following also returns. Only a captain, or a server-directed non-captain who is
        // not following, reaches the pathfinding below.
        if (taskVo.Type == 7)
        {
            TeamMemeberRecordItem item = ObjectManager.mRole.teamMemberRecordData.QueryMemByName(ObjectManager.mRole.Name);
            //服务器指示跟随自动寻路，打开状态
            if (item == null || (item.teamDuty != (int)TraitsType.ROLE_TEAM_DUTY.CAPTAIN && !isByServer))
            {
                PlayerMainPanel mainPanel = UIManager.GetPanelScript<PlayerMainPanel>();
                if (mainPanel != null && !followState)
                {
                    mainPanel.SetFollowState(true);
                }
                return;
            }
            else if (item != null
                     && item.teamDuty != (int)TraitsType.ROLE_TEAM_DUTY.CAPTAIN
                     && followState)
            {
                return;
            }
        }

		// Only a url with exactly one entry is navigated. For example, "a,b" splits into two
		// entries and nothing happens.
		string[] tArr = url.Split (',');
		if (tArr.Length == 1) {
			// An id with no TargetPosition template ends the method silently.
			TargetPosition target = TemplateManager.GetTemplateData<TargetPositionData>().GetTemplate(tArr[0]);
			if (target == null) {
				return;
			}
			// Expression.Express turns SceneID into a float, and "F0" formats it with no decimals,
			// so 1001.0 becomes "1001", the scene string FindPath takes. The lambda runs once the
			// path is done.
			FindRoadTool.FindPath (Expression.Express (target.SceneID).ToString ("F0"), target.position, distance: 4f, 
				callBack:()=>
				{
                    // nGroupID starts at -1, and the intro CG only plays while it is still -1
                    // after the property query.
                    int nGroupID = -1;
					ObjectManager.mRole.mDataObject.QueryPropInt("GroupID", ref nGroupID);
                    if (taskVo.IntroduceNPCCG > 0 && nGroupID == -1)
                    {
                        // The CG plays first. The server notice and hang-up are deferred to the
                        // CG-complete callback list instead of running right away.
                        Instance.Get<SequenceControl>().StarCG(SequenceControl.CGMode.LocalCG, new System.Object[] { taskVo.IntroduceNPCCG });
                        Instance.Get<SequenceControl>().onCGCompleteCallbacks.AppendCalls((object[] o) =>
                        {
                            CheckNoticeServer(taskVo);
                            // Any pending "HangUpKey" timer is destroyed before a new one is
                            // added, so repeated arrivals leave a single hang-up pending 0.5
                            // seconds later.
                            if (TimerManager.IsHaveTimer("HangUpKey"))
                            {
                                TimerManager.Destroy("HangUpKey");
                            }
                            TimerManager.AddDelayTimer("HangUpKey", 0.5f, delegate(object[] args)
                            {
                                HangUpManager.SetHangUp();//当寻路到达目的地后进入挂机
                            });
                            // ClearCalls empties the whole shared CG-complete list, so this
                            // callback fires once and any other callbacks queued there are dropped
                            // too.
                            Instance.Get<SequenceControl>().onCGCompleteCallbacks.ClearCalls();
                        });
                    }
                    else
                    {
                        CheckNoticeServer(taskVo);
                        if (TimerManager.IsHaveTimer("HangUpKey"))
                        {
                            TimerManager.Destroy("HangUpKey");
                        }
                        TimerManager.AddDelayTimer("HangUpKey", 0.5f, HangUpCallBack);//当寻路到达目的地后进入挂机
                    }

				});
		}

	}

    /// <summary>
    /// Named form of the delayed hang-up, used on the branch without a CG. Its signature matches
    /// the timer delegate.
    /// </summary>
    private void HangUpCallBack(params System.Object[] args)
    {
        HangUpManager.SetHangUp();
    }

    /// <summary>
	/// 当为组队杀怪任务 且有路可寻 做主动寻路 拿下服务器推送 准备移除ChangeFindRoadPath
    /// </summary>
    /// <param name="url">URL.</param>
    /// <param name="taskVo">Task vo.</param>
	private void OnToFindFrontierMonster(string url, Task taskVo)
	{
		// Uses the same single-entry url parsing as OnToFindMonster, but with no team check, CG or
		// server notice. Arrival only enters hang-up.
		if (string.IsNullOrEmpty(url))
			return;
		string[] tArr = url.Split (',');
		if (tArr.Length == 1) {
			TargetPosition target = TemplateManager.GetTemplateData<TargetPositionData>().GetTemplate(tArr[0]);
			if (target == null) {
				return;
			}
			FindRoadTool.FindPath (Expression.Express (target.SceneID).ToString ("F0"), target.position, distance: 4f, 
				callBack:()=>
				{
                    HangUpManager.SetHangUp();//当寻路到达目的地后进入挂机
				});
		}

	}

    /// <summary>
    /// 导航到不会生成NPC物体的NPC的所在地；
    /// 参数：任务url， 任务对象
    /// </summary>
    /// <param name="url"></param>
    /// <param name="taskVo"></param>
    private void OnTalkNotCreateNpc(string url, Task taskVo)
    {
        // The server is notified before the template lookup, so the notice is sent even when no
        // path is started afterwards.
        string[] tempArr = url.Split(',');
        CheckNoticeServer(taskVo);
        if (tempArr.Length == 1)
        {
            // The task is held in a local so the arrival closure keeps a stable reference to it.
            var tempTask = taskVo;
            TargetPosition target = TemplateManager.GetTemplateData<TargetPositionData>().GetTemplate(tempArr[0]);
            if (target == null)
            {
                return;
            }
            float sceneId = Expression.Express(target.SceneID);
            FindRoadTool.FindPath(sceneId.ToString("F0"), target.position, 4f,
                () =>
                {
                    // On arrival, if DLCManager reports that the role cannot continue (queried
                    // with -1), CheckAndUpdate runs and the dialog is skipped.
                    if(!DLCManager.CanRoleContinueGame(-1))
                    {
                        DLCManager.CheckAndUpdate(-1);
                        return;
                    }
                    // Tasks with an intro CG play it through DialogControl. Others start the task
                    // dialog keyed by the target template id.
                    if (tempTask.IntroduceNPCCG > 0)
                    {
                        Instance.Get<DialogControl>().PlayIntroduceCG(tempTask);
                    }
                    else
                    {
                        Instance.Get<DialogControl>().StartTaskDialog(tempTask, target.id);
                    }
                }, null, 4f, true
                );
        }
        else if (tempArr.Length == 2)
        {
            // For a two-entry url, the first entry is the position template id, and both entries
            // are passed to StartTaskDialog. The dialog opens only if the task has not already
            // been completed when the role arrives.
            var tempTask = taskVo;
            TargetPosition target = TemplateManager.GetTemplateData<TargetPositionData>().GetTemplate(tempArr[0]);
            if (target == null)
            {
                return;
            }
            FindRoadTool.FindPath(Expression.Express(target.SceneID).ToString("F0"), target.position, 4f,
                () =>
                {
                    if (!DLCManager.CanRoleContinueGame(-1))
                    {
                        DLCManager.CheckAndUpdate(-1);
                        return;
                    }
                    if (MessageHandler.CheckTaskHadDone(taskVo.ID) == false)
                    {
                        Instance.Get<DialogControl>().StartTaskDialog(tempTask, tempArr[0],tempArr[1]);
                    }
                }, null, 4f, true
                );
        }
    }

    /// <summary>
    /// The url lists one target per progress step, and the task record's curProgress is parsed as
    /// the index. For example, url "a,b,c" with curProgress "1" walks to b; a progress of "3" or a
    /// negative value returns without moving.
    /// </summary>
    private void OnStealInfo(string url, Task taskVo)
    {
        if (string.IsNullOrEmpty(url))
            return;
        string[] tArr = url.Split(',');
        if (tArr.Length >= 1)
        {
            TaskRecordItem tRiber = taskRecordData.GetTaskById(taskVo.ID);
            int tindex = UtilTools.IntParse(tRiber.curProgress);
            if (tindex < 0 || tindex >= tArr.Length)
                return;
            TargetPosition target = TemplateManager.GetTemplateData<TargetPositionData>().GetTemplate(tArr[tindex]);
            if (target == null)
            {
                return;
            }
            FindRoadTool.FindPath(Expression.Express(target.SceneID).ToString("F0"), target.position, distance: 4f,
                callBack: () =>
                {
                    // Completion is re-checked on arrival because the task can finish during the
                    // walk. The CheckPos registered for this task id is then invoked with itself
                    // as the argument.
                    if (taskVo != null && MessageHandler.CheckTaskHadDone(taskVo.ID) == false)
                    {
                        CheckPos checkPos = CheckPosManager.GetCheckPos(taskVo.ID);
                        if (checkPos != null)
                        {
                            checkPos.callFunction(checkPos);
                        }
                    }
                });
        }
    }

    /// <summary>
    /// Picks the target by progress index as OnStealInfo does, but also requires linkNPC. On
    /// arrival it plays the TalkID dialog, and when that dialog ends it reports the escort event
    /// with the task number and target id.
    /// </summary>
    private void OnEscortTriger(string url, Task taskVo)
    {
        if (string.IsNullOrEmpty(url))
            return;
        string[] tArr = url.Split(',');
        if (tArr.Length >= 1)
        {
            TaskRecordItem tRiber = taskRecordData.GetTaskById(taskVo.ID);
            int tindex = UtilTools.IntParse(tRiber.curProgress);
            if (tindex < 0 || tindex >= tArr.Length)
                return;
            TargetPosition target = TemplateManager.GetTemplateData<TargetPositionData>().GetTemplate(tArr[tindex]);
            if (target == null)
            {
                return;
            }
            // Without a linked NPC, no pathfinding starts at all.
            if (linkNPC == null)
                return;
            FindRoadTool.FindPath(Expression.Express(target.SceneID).ToString("F0"), target.position, 4f,
                () =>
                {
                    Instance.Get<DialogControl>().StartCommonDialog(taskVo.TalkID, target.id, taskVo.Sound, () =>
                    {
                        MessageHandler.OnLogicTigerEscortEvent(tRiber.taskNo, target.id);
                    });
                    
                }, null, 0f, false);
        }
    }
    /// <summary>
    /// Expects exactly one argument, a Vector3, and moves the hang-up point there. Any other
    /// argument count is ignored.
    /// </summary>
    private void OnGuradSecetLocation(params object[] args)
    {
        if (args.Length == 1)
        {
            HangUpManager.Machine.UpdateHangupPoint((Vector3)args[0]);
        }
    }
    /// <summary>
    /// 当为镖车在接收镖车位置信息前或是保护队伍 且有路可寻 做主动寻路
    /// </summary>
    /// <param name="url"></param>
    /// <param name="taskvo"></param>
    private void OnConvoyPathFinding(string url,Task taskvo)
    {
            // Only a single-entry url is handled, as in the other handlers.
            string[] tArr = url.Split(',');
            if (tArr.Length == 1)
            {
                TargetPosition target = TemplateManager.GetTemplateData<TargetPositionData>().GetTemplate(tArr[0]);
                if (target == null)
                {
                    return;
                }
                FindRoadTool.FindPath(Expression.Express(target.SceneID).ToString("F0"), target.position, distance: 4f,
                    callBack: () =>
                    {
                        // OnGuradSecetLocation is registered on arrival, so secret-location
                        // updates received afterwards move the hang-up point. Hang-up starts and
                        // the server is notified in the same callback.
                        RegistOnSecretLocation(OnGuradSecetLocation);
                        HangUpManager.SetHangUp();//当寻路到达目的地后进入挂机
                        CheckNoticeServer(taskvo);
                    });
            }
    }
    /// <summary>
    /// 当为杀怪 守护 有路可寻 做主动寻路
    /// </summary>
    /// <param name="url"></param>
    /// <param name="taskvo"></param>
	private void OnEscortPathFinding(string url,Task taskvo)
	{
		// Once the convoy location has been received, the role follows the convoy NPC instead of
		// walking to the template position.
		if (haveReceiveconvoyLocation) {
			followConvoy = true;
			OnFindConvoyNPCClick ();
		} else {
			string[] tArr = url.Split (',');
			if (tArr.Length == 1) {
				TargetPosition target = TemplateManager.GetTemplateData<TargetPositionData>().GetTemplate(tArr[0]);
				if (target == null) {
					return;
				}
                FindRoadTool.FindPath(Expression.Express(target.SceneID).ToString("F0"), target.position, 4f,
                      () =>
                      {
                          CheckNoticeServer(taskvo);
                      }, null, 0f, false);
			}
		}

	}

	/// <summary>
	/// npcsHeadState keeps one stage per NPC id, and a later call overwrites the earlier one. The
	/// head panel is refreshed only if it is open. An empty id changes nothing.
	/// </summary>
	public void UpdateNpcTaskStage(string npcId, TaskStages stage)
	{
		if (string.IsNullOrEmpty (npcId))
			return;
		
		if (!npcsHeadState.ContainsKey (npcId)) {
			npcsHeadState.Add (npcId, stage);
		} else {
			npcsHeadState [npcId] = stage;
		}

		PlayerHeadPanel avhPanel = UIManager.GetPanelScript<PlayerHeadPanel> ();
		if (avhPanel != null) {
			avhPanel.UpdateTaskStage (npcId, stage);
		}
	}

	/// <summary>
	/// The panel is told TASK_STAGE_NOTASK even when the id is empty or was never in the
	/// dictionary; only the dictionary removal is guarded.
	/// </summary>
	public void RemoveNpcTaskStage(string npcId)
	{
		if (!string.IsNullOrEmpty (npcId) && npcsHeadState.ContainsKey (npcId)) {
			npcsHeadState.Remove (npcId);
		}

		PlayerHeadPanel avhPanel = UIManager.GetPanelScript<PlayerHeadPanel> ();
		if (avhPanel != null) {
			avhPanel.UpdateTaskStage (npcId, TaskStages.TASK_STAGE_NOTASK);
		}
	}

    private void OnChangeTaskStage(string url, Task taskVo, TaskStages stage)
    {
        // The single url entry is the NPC id. Other entry counts do nothing.
        string[] tArr = url.Split(',');
        if (tArr.Length == 1)
        {
            string _npcId = tArr[0];
            // With an empty NPC id, a LOCK stage and ActiveTaskNpc equal to "N", the task is
            // activated immediately without walking. The lookup below then decides whether a walk
            // follows.
            if(string.IsNullOrEmpty(_npcId) && stage == TaskStages.TASK_STAGE_LOCK 
                && "N".Equals(taskVo.ActiveTaskNpc))
            {
                MessageHandler.OnLogicActiveTask(taskVo.ID);
            }
            TargetPosition target = TemplateManager.GetTemplateData<TargetPositionData>().GetTemplate(_npcId);
            if (target == null)
            {
                return;
            }
            // This handler uses 6 as the path distance, where the other handlers use 4.
            FindRoadTool.FindPath(Expression.Express(target.SceneID).ToString("F0"), target.position, 6f,
                () =>
                {
                    // Arrival branches, checked in order: LOCK with "N" activates the task; LOCK
                    // with an activation dialog plays that dialog and then opens the stage panel;
                    // SUBMIT with a submit dialog does the same with the submit dialog; otherwise,
                    // if no stage panel is open, the fallback below runs.
                    if (stage == TaskStages.TASK_STAGE_LOCK
                        && "N".Equals(taskVo.ActiveTaskNpc)) {
                        //启动
                        MessageHandler.OnLogicActiveTask(taskVo.ID);
                    }
                    else if (stage == TaskStages.TASK_STAGE_LOCK &&  !string.IsNullOrEmpty(taskVo.ActiveTaskDialog))
                    {
                        Instance.Get<DialogControl>().StartCommonDialog(taskVo.ActiveTaskDialog, target.id, taskVo.Sound, () =>
                        {
                            // The panel is created only if none is open, so a second arrival does
                            // not stack panels. Its arguments are false, the task id, the stage
                            // and the NPC id.
                            if (!UIManager.HasPanel<TaskStagePanel>())
                            {
                                object[] show = new object[4] { false, taskVo.ID, stage, _npcId };
                                UIManager.CreatePanel<TaskStagePanel>(true, show);
                            }
                        });
                    }
                    else if (stage == TaskStages.TASK_STAGE_SUBMIT && !string.IsNullOrEmpty(taskVo.SubmitTaskDialog))
                    {
                        Instance.Get<DialogControl>().StartCommonDialog(taskVo.SubmitTaskDialog, target.id, taskVo.Sound, () =>
                        {
                            if (!UIManager.HasPanel<TaskStagePanel>())
                            {
                                object[] show = new object[4] { false, taskVo.ID, stage, _npcId };
                                UIManager.CreatePanel<TaskStagePanel>(true, show);
                            }
                        });
                    }
                    else if (!UIManager.HasPanel<TaskStagePanel>())
                    {
                        object[] show = new object[4] { false, taskVo.ID, stage, _npcId };
                        // Type 18 tasks are submitted directly instead of showing the stage panel.
                        if (taskVo.Type == 18)
                        {
                            MessageHandler.OnLogicSubmitTask(taskVo.ID);
                        }
                        else
                        {
                            UIManager.CreatePanel<TaskStagePanel>(true, show);
                        }
                    }
                    //任务完成寻路到Npc，递交完成
                }, null, 4f, true);
        }
    }
    /// <summary>
    /// NPC弹出答题
    /// </summary>
    /// <param name="url"></param>
    /// <param name="taskitem"></param>
    public void OnAnswerTask(string url, Task taskitem)
    {
        string[] tArr = url.Split(',');
        if (tArr.Length == 1)
        {
            TargetPosition target = TemplateManager.GetTemplateData<TargetPositionData>().GetTemplate(tArr[0]);
            if (target == null)
            {
                return;
            }
            // Arrival only asks the server to start the answer session for this task.
            FindRoadTool.FindPath(Expression.Express(target.SceneID).ToString("F0"), target.position, distance: 4f,
                callBack: () =>
                {
                    MessageHandler.OnLogicStartAnswer(taskitem.ID);
                });
        }
    }

    /// <summary>
    /// Sends the camp selection for the task straight away, with no movement.
    /// </summary>
    public void OnSelectRankTask(Task taskitem)
    {
        MessageHandler.OnLogicSelectCamp(taskitem.ID);
    }
    /// <summary>
    /// 开启活动寻路
    /// </summary>
    /// <param name="actType"></param>
    /// <param name="nation"></param>
    /// <param name="action"></param>
    public void OnActivityPathFinding(TaskType.SubType actType,int nation,Action action = null)
    {
        //从活动对应的模板获取相应npc
        ActivityFindPath afp = TemplateManager.GetTemplateData<ActivityFindPathData>()
            .Query(tempData =>
            {
                // Matches the template whose ActivityType and Nation both equal the requested
                // values.
                if (tempData.ActivityType == (int)actType && tempData.Nation == nation)
                {
                    return true;
                }
                return false;
            });
        if(afp==null)
        {
            LogSystem.LogWarningFormat("ActivityFindPath hasn't {0}", actType.ToString());
            return;
        }
        string guideNpcUrl = afp.GuideNpcUrl;

        string[] tArr = guideNpcUrl.Split(',');
        // GuideNpcUrl must have exactly four entries: scene, x, y, z. For example,
        // "1001,12.5,0,-3" walks to (12.5, 0, -3) in scene "1001"; any other length does nothing.
        // The shared tempPos field holds the position.
        if (tArr.Length == 4)
        {
            //如：挖矿寻路
            string sceneId=tArr[0];
            tempPos.x = UtilTools.FloatParse(tArr[1]);
            tempPos.y = UtilTools.FloatParse(tArr[2]);
            tempPos.z = UtilTools.FloatParse(tArr[3]);
            FindRoadTool.FindPath(sceneId, tempPos, distance: 4f,
                callBack: () =>
                {
                    // Only the escort activity type runs the action on arrival, and it calls the
                    // action without a null check, so escort callers must pass one.
                    switch (actType)
                    {
                        case TaskType.SubType.CRITERIA_TYPE_ESCORT:
                            action();
                            break;

                        default:
                            break;
                    }
                });
        }
    }
    /// <summary>
    /// Registers five callbacks on the same record data, and each filters by RecordMode itself.
    /// UnRegistTaskEventCallback removes the same five, so the two calls should be used as a pair.
    /// </summary>
    private void RegistTaskEventCallback()
    {
        taskRecordData.RegistCallback(OnNewMainTask);
        taskRecordData.RegistCallback(OnUpdateMainTask);
        taskRecordData.RegistCallback(OnCompleteMainTask);
        taskRecordData.RegistCallback(OnRemoveMainTask);
        taskRecordData.RegistCallback(SetCompleteTaskArrow);
    }
    
    private void UnRegistTaskEventCallback()
    {
        taskRecordData.UnRegistCallback(OnNewMainTask);
        taskRecordData.UnRegistCallback(OnUpdateMainTask);
        taskRecordData.UnRegistCallback(OnCompleteMainTask);
        taskRecordData.UnRegistCallback(OnRemoveMainTask);
        taskRecordData.UnRegistCallback(SetCompleteTaskArrow);
    }

    /// <summary>
    /// Runs only for ADD records. It refreshes the panels, then updates chapter, head-marker,
    /// collectable and steal state from the task template.
    /// </summary>
    private void OnNewMainTask(RecordMode mode, int key, TaskRecordItem data)
    {
        if (mode != RecordMode.ADD)
            return;

        PlayerMainPanel avhPanel = UIManager.GetPanelScript<PlayerMainPanel>();
        if (avhPanel != null)
        {
            avhPanel.RefreshTaskInfo(data);
            if (GameSceneManager.bStationScene)
                avhPanel.RefrshGuildTaskItem();
        }
        TaskPanel taskPanel = UIManager.GetPanelScript<TaskPanel>();
        if (taskPanel != null)
        {
            taskPanel.SelectCurrentTask();
        }
        Task task = TemplateManager.GetTemplateData<TaskData>().GetTemplate(data.taskNo);

        if(task == null)
        {
            return;
        }

        if(task.Chapter != 0)
        {
            // A task with a chapter starts a repeating 0.5-second poll that carries the chapter id
            // and task id. WaitChapterOpen stops the poll itself.
            TimerManager.AddTimerRepeat("WaitChapterOpen", 0.5f, WaitChapterOpen, new object[]{task.Chapter,task.ID});
        }

        string sceneId = string.Empty;
        Vector3 pos = new Vector3();
        // Head markers are only touched when the task's destination is in the current scene.
        if (GetDistPos(task, ref sceneId, ref pos))
        {
            if (sceneId.Equals(GameSceneManager.sceneID.ToString()))
            {
                // LOCK marks the activating NPC. ACTIVE and SUBMIT move the marker from the
                // activating NPC to the submitting NPC. FREE_SUBMIT only clears the activating
                // NPC.
                switch ((TaskStages)data.taskStage)
                {
                    case TaskStages.TASK_STAGE_LOCK:
                        ObjectManager.mRole.UpdateNpcTaskStage(task.ActiveTaskNpc, TaskStages.TASK_STAGE_LOCK);
                        break;
                    case TaskStages.TASK_STAGE_ACTIVE:
                        ObjectManager.mRole.RemoveNpcTaskStage(task.ActiveTaskNpc);
                        ObjectManager.mRole.UpdateNpcTaskStage(task.SubmitTaskNpc, TaskStages.TASK_STAGE_ACTIVE);
                        break;
                    case TaskStages.TASK_STAGE_SUBMIT:
                        ObjectManager.mRole.RemoveNpcTaskStage(task.ActiveTaskNpc);
                        ObjectManager.mRole.UpdateNpcTaskStage(task.SubmitTaskNpc, TaskStages.TASK_STAGE_SUBMIT);
                        break;
                    case TaskStages.TASK_STAGE_FREE_SUBMIT:
                        ObjectManager.mRole.RemoveNpcTaskStage(task.ActiveTaskNpc);
                        break;
                    default:
                        break;
                }
            }
        }

        // collectItem keeps each collectable item id once, and the id is added only in the LOCK
        // stage. Every loaded NPC whose config id matches gets the collect effect and its name
        // shown.
        if (!string.IsNullOrEmpty(task._taskItem) && collectItem.Contains(task._taskItem) == false && data.taskStage == (int)TaskStages.TASK_STAGE_LOCK)
        {
            collectItem.Add(task._taskItem);
            foreach (var item in ObjectManager.mObjects)
            {
                if(item.Value is CNpcObject && ((CNpcObject)item.Value).mNpcInfo != null && ((CNpcObject)item.Value).mNpcInfo.ID == task._taskItem && item.Value.mFBX != null)
                {
					((CNpcObject)item.Value).SetCollectEff();
                    ((CNpcObject)item.Value).ShowObjName();
                }
            }
        }

        if (task.CriteriaType == (int)TaskType.SubType.CRITERIA_TYPE_STEAL_INFO)
        {
            // The steal targets come from the url value inside the task's SimpleDesc text.
            // curProgress picks the current entry, and out-of-range progress leaves the target
            // unchanged.
            string npcStr = UtilTools.GetUrlValue(TaskManager.GetString(task.SimpleDesc));
            string[] npcArr = npcStr.Split(',');
            int index = UtilTools.IntParse(data.curProgress);
            if (index >= 0 && index < npcArr.Length)
            {
                SetStealTarget(npcArr[index]);
            }
        }
    }

    /// <summary>
    /// Each tick does nothing until the role is ready. Then, if the ChapterID property differs from
    /// the task id in args[1], it reports the chapter end and opens the chapter panel with the
    /// chapter id from args[0]. The timer is destroyed either way, so the check runs once after
    /// readiness.
    /// </summary>
    private void WaitChapterOpen( params object[] args)
    {
        if(IsRoleReady)
        {
            int chapterId = 0;
            mDataObject.QueryPropInt("ChapterID", ref chapterId);
            int taskId = (int)args[1];
            if(taskId != chapterId)
            {
                MessageHandler.OnLogicChapterEnd(taskId);
                UIManager.CreatePanel<ChapterOpenPanel>(true, new System.Object[1]{ (int)args[0] });
            }
            TimerManager.Destroy("WaitChapterOpen");
        }
    }

    /// <summary>
    /// Runs only for UPDATE records. It mirrors the marker logic of OnNewMainTask but skips the
    /// chapter and collectable handling, and it sets the steal target only while the task has not
    /// ENDED.
    /// </summary>
    private void OnUpdateMainTask(RecordMode mode, int key, TaskRecordItem data)
    {
        if (mode != RecordMode.UPDATE)
            return;
        PlayerMainPanel avhPanel = UIManager.GetPanelScript<PlayerMainPanel>();
        if (avhPanel != null)
        {
            avhPanel.RefreshTaskInfo(data);
            if (GameSceneManager.bStationScene)
                avhPanel.RefrshGuildTaskItem();
        }
        TaskPanel taskPanel = UIManager.GetPanelScript<TaskPanel>();
        if (taskPanel != null)
        {
            taskPanel.SelectCurrentTask();
        }

        Task task = TemplateManager.GetTemplateData<TaskData>().GetTemplate(data.taskNo);

        string sceneId = string.Empty;
        Vector3 pos = new Vector3();
        if (GetDistPos(task, ref sceneId, ref pos))
        {
            if (sceneId.Equals(GameSceneManager.sceneID.ToString()))
            {
                switch ((TaskStages)data.taskStage)
                {
                    case TaskStages.TASK_STAGE_LOCK:
                        ObjectManager.mRole.UpdateNpcTaskStage(task.ActiveTaskNpc, TaskStages.TASK_STAGE_LOCK);
                        break;
                    case TaskStages.TASK_STAGE_ACTIVE:
                        ObjectManager.mRole.RemoveNpcTaskStage(task.ActiveTaskNpc);
                        ObjectManager.mRole.UpdateNpcTaskStage(task.SubmitTaskNpc, TaskStages.TASK_STAGE_ACTIVE);
                        break;
                    case TaskStages.TASK_STAGE_SUBMIT:
                        ObjectManager.mRole.RemoveNpcTaskStage(task.ActiveTaskNpc);
                        ObjectManager.mRole.UpdateNpcTaskStage(task.SubmitTaskNpc, TaskStages.TASK_STAGE_SUBMIT);
                        break;
                    case TaskStages.TASK_STAGE_FREE_SUBMIT:
                        ObjectManager.mRole.RemoveNpcTaskStage(task.ActiveTaskNpc);
                        break;
                    default:
                        break;
                }
            }
        }
        if (task.CriteriaType == (int)TaskType.SubType.CRITERIA_TYPE_STEAL_INFO && data.status != (int)TaskNetStatus.ENDED)
        {
            string npcStr = UtilTools.GetUrlValue(TaskManager.GetString(task.SimpleDesc));
            string[] npcArr = npcStr.Split(',');
            int index = UtilTools.IntParse(data.curProgress);
            if (index >= 0 && index < npcArr.Length)
            {
                SetStealTarget(npcArr[index]);
            }
        }
    }

    /// <summary>
    /// Acts only on UPDATE records whose status is ENDED. A task with no submitting NPC hides the
    /// role arrow, and tasks with isShow 0 play the panel's completion effect.
    /// </summary>
    private void OnCompleteMainTask(RecordMode mode, int key, TaskRecordItem data)
    {
        if (mode != RecordMode.UPDATE)
            return;
        if (data.status == (int)TaskNetStatus.ENDED)
        {
            TaskPanel taskPanel = UIManager.GetPanelScript<TaskPanel>();
            if (taskPanel != null)
            {
                taskPanel.SelectCurrentTask();
            }
            Task task = TemplateManager.GetTemplateData<TaskData>().GetTemplate(data.taskNo);
            if (string.IsNullOrEmpty(task.SubmitTaskNpc))
                HideRoleArrow();
            PlayerMainPanel avhPanel = UIManager.GetPanelScript<PlayerMainPanel>();
            if (avhPanel != null && task.isShow == 0)
            {
                avhPanel.PlayerTaskOverEff();
            }
            //ui面板上的任务完成特效（暂时只有第一章用到了）
            if (!string.IsNullOrEmpty(task.ExtraCompleteUIEff))
            {
                UIManager.CreatePanel<TaskCompleteEffPanel>(true, new System.Object[1] { task.ExtraCompleteUIEff });
            }
            if(task == null)
            {
                return;
            }
            // Reverses the highlighting from OnNewMainTask: matching NPCs finish their collect
            // state and lose their name, and then the id leaves collectItem.
            if (!string.IsNullOrEmpty(task._taskItem) && collectItem.Contains(task._taskItem))
            {
                foreach (var item in ObjectManager.mObjects)
                {
                    if (item.Value is CNpcObject && ((CNpcObject)item.Value).mNpcInfo != null && ((CNpcObject)item.Value).mNpcInfo.ID == task._taskItem && item.Value.mFBX != null)
                    {
                        ((CNpcObject)item.Value).OnCollectOver(true);
                        ((CNpcObject)item.Value).RemoveName();
                    }
                }
                collectItem.Remove(task._taskItem);
            }
            if (task.CriteriaType == (int)TaskType.SubType.CRITERIA_TYPE_STEAL_INFO)
            {
                // Passing null clears stealTarget without notifying listeners.
                SetStealTarget(null);
            }
            //如果护送任务完成，且未交付，则显示交付提示
            if (task.Type == (int)TaskType.Type.QUEST_TYPE_ESCORT && task.CriteriaType == (int)TaskType.SubType.CRITERIA_TYPE_ESCORT)
            {
                // A zero-interval repeating timer polls the UnSubmitEscort property. When it
                // becomes non-zero, the task is run once, the timer is destroyed and the field is
                // reset to 0.
                TimerManager.AddTimerRepeat("WaitEscortDoTask", 0, delegate(object[] args)
                {
                    ObjectManager.mRole.mDataObject.QueryPropInt("UnSubmitEscort", ref unSubmitEscort);
                    if (unSubmitEscort != 0)
                    {
                        DoTask(task.ID, false);
                        TimerManager.Destroy("WaitEscortDoTask");
                        unSubmitEscort = 0;
                    }
                });
            }

        }
    }

    private void OnRemoveMainTask(RecordMode mode, int key, TaskRecordItem data)
    {
        // Runs only for REMOVE records. Removing a spy-type task triggers the detail request in
        // OnCompleteSpyTask.
        if (mode != RecordMode.REMOVE)
            return;

        PlayerMainPanel avhPanel = UIManager.GetPanelScript<PlayerMainPanel>();
        if (avhPanel != null)
        {
            avhPanel.RemoveTaskInfo(data.taskNo.ToString());
            if (GameSceneManager.bStationScene)
                avhPanel.DestroyGuildTaskItem();
        }
        TaskPanel taskPanel = UIManager.GetPanelScript<TaskPanel>();
        if (taskPanel != null)
        {
            taskPanel.SelectCurrentTask();
        }
        Task task = TemplateManager.GetTemplateData<TaskData>().GetTemplate(data.taskNo);
        if (task != null && task.Type == (int)TaskType.Type.QUEST_TYPE_SPY)
        {
            OnCompleteSpyTask();
        }
    }

    /// <summary>
    /// 完成刺探任务，接收（1/3）详细信息
    /// </summary>
    private void OnCompleteSpyTask()
    {
        // The request is sent first and the reply handler is appended afterwards. The reply
        // arrives through taskInfoCallBack.
        MessageHandler.OnLogicRequestDetialInfo(TaskType.Type.QUEST_TYPE_SPY);
        ObjectManager.mRole.taskInfoCallBack.AppendCalls(OnSpyTaskInfoCallBack);
    }

    /// <summary>
    /// args[0] is the reply VarList and args[1] is the read index. The subtype, current progress
    /// and minimum progress are read in sequence. For example, current 1 and minimum 3 shows a
    /// prompt with 2 remaining, and confirming it opens SpyPanel.
    /// </summary>
    private void OnSpyTaskInfoCallBack(params System.Object[] args)
    {
        if (args == null)
            return;
        VarList tempMsg = args[0] as VarList;
        if (tempMsg == null)
            return;
        int index = (int)args[1];
        int subtype = tempMsg.GetInt32(index++);
        if (subtype == (int)TaskType.Type.QUEST_TYPE_SPY)
        {
            int curprogress = tempMsg.GetInt32(index++);
            int minprogress = tempMsg.GetInt32(index++);
            if (curprogress < minprogress)
            {
                SystemPrompt.ShowMsgBox(TextManager.GetUIString("SystemPrompt_UI00031"), String.Format(TextManager.GetUIString("SpySuccess_Goon"), minprogress - curprogress), PromptType.Style.CANCEL_OK, delegate(PromptType data)
                {
                    UIManager.CreatePanel<SpyPanel>(true, new object[0]);
                });
            }
            // The handler removes itself only when the reply is of spy type, so replies of other
            // types leave it registered.
            ObjectManager.mRole.taskInfoCallBack.RemoveCalls(OnSpyTaskInfoCallBack);
        }
    }

    /// <summary>
    /// The new listener is called at once with the current target, so it starts in sync with the
    /// others.
    /// </summary>
    public void RegistOnStealTargetChange(UserDelegate.OnCallBack t)
    {
        OnStealTargetChange.AppendCalls(t);
        t(stealTarget);
    }
    public void UnRegistOnStealTargetChange(UserDelegate.OnCallBack t)
    {
        OnStealTargetChange.RemoveCalls(t);
    }

    /// <summary>
    /// Listeners fire only for a non-empty id that differs from the current one. Setting the same
    /// id twice fires once, and clearing fires nothing.
    /// </summary>
    private void SetStealTarget(string npcID)
    {
        if (!string.IsNullOrEmpty(npcID) && !npcID.Equals(stealTarget))
        {
            OnStealTargetChange.ExecuteCalls(npcID);
        }
        stealTarget = npcID;
    }

    /// <summary>
    /// Equals is called on npcId, so callers must pass a non-null id.
    /// </summary>
    public bool CheckIsStealTarget(string npcId)
    {
        return npcId.Equals(stealTarget);
    }

    public void OnAnswer(VarList args, int index)
    {
        VarList tempMsg = args.Clone();

        // The entry at index holds the message kind. A countdown carries its time at index + 2;
        // any other kind carries an answer template id at index + 1.
        if (tempMsg.GetInt32(index) == (int)AnswerMsg.ANSWER_MSG_COUNTDOWN)
        {
            answerTime = tempMsg.GetInt32(index + 2);
            // The count timer keeps answerTime updated through OnAnswerTimeCountDownHandler. The
            // answer panel is opened and filled only when more than one second remains.
            TimerManager.AddTimerCount("AnswerTimeCountDown", answerTime, OnAnswerTimeCountDownHandler);
            if (answerTime > 1)
            {
                if (!UIManager.HasPanel<AnswerPanel>())
                {
                    UIManager.CreatePanel<AnswerPanel>(true);
                }
                tempMsg.SetInt(index + 2, answerTime);
                UIManager.CallPanelFunc<AnswerPanel>(OnShowAnswerPandelSystemPrompt, tempMsg, index);
            }
        }
        else
        {
            int id = tempMsg.GetInt32(index + 1);
            Answer ansTemplate = TemplateManager.GetTemplateData<AnswerData>().GetTemplate(id);
            // Question-type answers go to AnswerPanel. Every other game type opens TaskGamePanel
            // with the template.
            if (ansTemplate.gameType == (byte)ANSWER_GAME_TYPE.QUESTION)
            {
                if(!UIManager.HasPanel<AnswerPanel>())
                {
                    UIManager.CreatePanel<AnswerPanel>(true);
                }
                UIManager.CallPanelFunc<AnswerPanel>(OnShowAnswerPandelSystemPrompt, tempMsg, index);
            }
            else
            {
                UIManager.CreatePanel<TaskGamePanel>(true, ansTemplate);
            }
        }
    }

    /// <summary>
    /// 检查是否要播放拾取特效
    /// </summary>
    private void CheckAndPlayCollectEff(Task _task)
    {
        // Looks for a scene NPC whose config id equals the task item. If none exists, the self
        // effect is loaded instead, and showSelfCollectEff gates attaching it when the load
        // completes.
        CGameObject tempNpcObj = null;
        foreach (var item in ObjectManager.mObjects)
        {
            // This check does not test mNpcInfo for null, unlike the loops in the record handlers.
            if (item.Value is CNpcObject && ((CNpcObject)item.Value).mNpcInfo.ID == _task._taskItem)
            {
                tempNpcObj = item.Value;
                break;
            }
        }
        if (tempNpcObj == null)
        {
            showSelfCollectEff = true;
            Instance.Get<EffectControl>().LoadEffectAsset("EModel_TaskItemSelf", OnSelfCollectEffLoaded, true);
        }
    }

    public void OnSelfCollectEffLoaded(System.Object[] args)
    {
        // The effect is attached to the role model only if the flag is still set when the
        // asynchronous load returns.
        if (showSelfCollectEff)
        {
            selfCollectEff = (GameObject)args[0];
            selfCollectEff.transform.AttachTo(mFBX.transform);
        }
    }

    private void OnAnswerTimeCountDownHandler(int count, params System.Object[] args)
    {
        // Stores the remaining count from each timer tick.
        answerTime = count;
    }

    /// <summary>
    /// args must hold the message VarList and a start index. Three consecutive ints are read: the
    /// function type and two values for SetAnswerInfo.
    /// </summary>
    private static void OnShowAnswerPandelSystemPrompt(PanelLogic view, params System.Object[] args)
    {
        if (view == null)
        {
            return;
        }
        if (args != null && args.Length >= 2)
        {
            AnswerPanel answerPanel = view as AnswerPanel;
            VarList tempMsg = args[0] as VarList;
            if (answerPanel != null && tempMsg != null)
            {
                int index = (int)args[1];
                answerPanel.SetAnswerInfo((Answer_FunctionTypes)tempMsg.GetInt32(index++), tempMsg.GetInt32(index++), tempMsg.GetInt32(index++));
            }
        }
    }

    public void DoFire(Task task, CheckPosManager.TaskUseItemFunc callFunc, TaskRecordItem taskdata, string itemId)
    {
        // Plays the throw animation and saves the completion callback in fireEndAction, to be run
        // when the projectile lands.
        DoAction(ActionName.Throw);

        fireEndAction = delegate() { callFunc(taskdata, itemId); };
        string objid = "";
        // BRAND tasks target the first QuestItem id, and BATTLE tasks target the first NpcList id.
        if (task.CriteriaType == (int)TaskType.SubType.CRITERIA_TYPE_BRAND)
            objid = task.QuestItem.Split(',')[0];
        else if (task.CriteriaType == (int)TaskType.SubType.CRITERIA_TYPE_BATTLE)
            objid = task.NpcList.Split(',')[0];
        fireTarget = ObjectManager.FindObjectByConfig(objid);
        if(fireTarget != null)
        {
            mDynamicUnit.LookAt(fireTarget.Position);
            // If a target is found, the role faces it, and after 0.5 seconds the firebrand effect
            // is loaded and passed to DoFireEff.
            TimerManager.AddDelayTimer("DelayPlayerFirebrand", 0.5f, delegate(System.Object[] args)
            {
                Instance.Get<EffectControl>().LoadEffectAsset("EModel_Firebrand", DoFireEff, true);
            });
        }
    }

    /// <summary>
    /// The effect starts at the right-hand bone and tweens to fireTarget over 2 seconds. On
    /// completion it runs fireEndAction, destroys the effect and plays the burning effect on the
    /// target. If the bone is missing, nothing moves and fireEndAction is not run.
    /// </summary>
    public void DoFireEff(params System.Object[] args)
    {
        GameObject eff = args[0] as GameObject;
        GameObject rightHandBind = mFBX.FindChild("Bip001 R Hand");
        if (rightHandBind != null)
        {
            eff.transform.position = rightHandBind.transform.position;
            eff.transform.DOMove(fireTarget.Position, 2.0f)
                .OnComplete(() =>
                {
                    fireEndAction();
                    EffectControl.DestroyEffect(eff);
                    Instance.Get<EffectControl>().PlayEffect("EModel_Burning01", fireTarget);
                });
        }
    }

    /// <summary>
    /// 更改寻路状态
    /// </summary>
    /// <param name="state"></param>
    public void ChangeFindRoadState(int state)
    {
        // Forwards the requested auto-walk state to the server.
        MessageHandler.OnLogicSetAutoWalkState(state);
    }

}
