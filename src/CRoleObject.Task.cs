/*
 * Implements skill lookups, footstep sound choice, convoy and prisoner message handling, and task
 * starting for a role object. Server messages arrive as a VarList that each handler reads in order
 * by advancing a local index, and the first int picks the sub case. DoTask looks up the task
 * template and the role's record, builds a stage key from SimpleDesc and taskStage, and turns it
 * into a comma-separated target string through TaskManager.GetString and UtilTools.GetUrlValue.
 * StartTask then branches on stage, task Type and CriteriaType into helpers that resolve the first
 * field to a TargetPosition and call FindRoadTool.FindPath. Arrival callbacks notify the server or
 * run a CheckPos. Shared fields such as convoyLocation, followConvoy, tempPos and isByServer carry
 * state between these calls.
 */
using System.Collections.Generic;
using GameData;
using LegoMap;
using UnityEngine;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
	
public partial class CRoleObject : CGameObject
{	
	/// <summary>
	/// True for HP_SKILL_ID or for any entry in currentData.skills whose oldSkillID matches; Equals
	/// is an ordinal, case-sensitive compare, and a null id throws because Equals is called on it.
	/// </summary>
	public bool IsMainRoleSkill(string id)
	{
		if (id.Equals(HP_SKILL_ID))
		{
			return true;
		}
		for (int i = 0; i < currentData.skills.Count; i++)
		{
			if (id.Equals(currentData.skills[i].oldSkillID))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The same linear scan as IsMainRoleSkill, but without accepting HP_SKILL_ID.
	/// </summary>
	public bool IsMainSkill(string id)
	{		
		for (int i = 0; i < currentData.skills.Count; i++)
		{
			if (id.Equals(currentData.skills[i].oldSkillID))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A null item yields null; otherwise the template index and the current level are forwarded,
	/// so the result describes the next level.
	/// </summary>
	public SkillLvUpTemplate GetSkillUpGradeInfo(SkillDataViewObjectItem info)
	{
		if (info == null)
		{
			return null;
		}
		return GetSkillUpGradeInfo(info.skillTpl.index, info.level);
	}

	public SkillLvUpTemplate GetSkillUpGradeInfo(int index, int lv)
	{
		// Looks up the row for the next level: index 12 at level 3 builds the key from 12, "_" and
		// 4; the result is null when the SkillLvUpData table is absent or has no such key.
		lv = lv + 1;
		string key = UtilTools.StringBuilder(index, "_", lv);
		SkillLvUpData skillUpData = TemplateManager.GetTemplateData<SkillLvUpData>();
		if (skillUpData!= null && skillUpData.HasTemplate(key))
		{
			return skillUpData.GetTemplate(key);
		}
		return null;
	}

	/// <summary>
	/// Fills a skill description's {0}, {1}... with the pack's values in key order (the order
	/// PropPack.Sort leaves, as in the skill panel). Without values the text is returned as it is.
	/// </summary>
	public string ShowSkillDes(string desc, PropPack pack)
	{
		if (pack == null || pack.mProps == null || pack.mProps.Count == 0)
		{
			return desc;
		}
		// Sorting first makes the copied values line up with the numbered placeholders; a
		// placeholder index past the number of values makes string.Format throw FormatException.
		pack.Sort();
		object[] args = new object[pack.mProps.Count];
		pack.mProps.Values.CopyTo(args, 0);
		return string.Format(desc, args);
	}

    public void OnSnatchTreasureAward(VarList args, int index)
	{
		// The award string defaults to empty when absent; the increment only changes the local
		// copy of index, so the caller's position does not move.
		string awardStr = args.GetString(index++, string.Empty);
		if (snatchTreasureAwardCallback != null)
		{
			snatchTreasureAwardCallback.ExecuteCalls(awardStr);
		}
	}

	private string GetFootSoundId()
	{
		// The sound id is built as role kind, "_", area, "_", FOOT; the area is the scene type
		// unless the dynamic unit is underwater, in which case it becomes WATER.
		string an = GameSceneManager.strSceneType;
		if (this.mDynamicUnit != null && this.mDynamicUnit.underwater)
		{
			an = WATER;
		}
		string rn = ROLE;
		// The mount template's strType replaces ROLE only when a mount and its skin both exist and
		// the template is found; otherwise the plain role kind stays.
		if (mMount != null && mMountSkinVo != null)
		{
			MountClientTpl tpl = TemplateManager.GetTemplateData<MountClientData>().GetMountClient(mMountSkinVo.mountID);
			if (tpl != null)
			{
				rn = tpl.strType;
			}
		}
		//玩法过程中，脚步声设置为NoSound, 以屏蔽玩法过程中的跑步声
		if (ObjectManager.mRole != null && !string.IsNullOrEmpty(ObjectManager.mRole.mstrTaskResource))
		{
			return NOSOUND;
		}
		return UtilTools.StringBuilder(rn, "_", an, "_", FOOT);
	}

	/// <summary>
	/// Plays foot audio only while the unit is moving and no skill is playing; every other case,
	/// including a missing dynamic unit, stops it on the same audio source.
	/// </summary>
	public void PlayFootSound()
	{
		if (this.mDynamicUnit != null && this.mDynamicUnit.moving && !IsPlaySkill)
		{
			Instance.Get<GameUnity>().mSoundControl.PlayObjectFootAudio(this.mAudioSource, GetFootSoundId());
			return;
		}
		Instance.Get<GameUnity>().mSoundControl.StopObjectFootAudio(this.mAudioSource);
	}

	public override void StopAudio()
	{
		base.StopAudio();
		// Foot audio has its own stop call, so it is stopped here after the base audio stop.
		Instance.Get<SoundControl>().StopObjectFootAudio(mAudioSource);
	}
	#region 任务相关

	private bool bInActivityScene()
	{
		// True in either camp battle mode, when the main role reports a closed camera, or inside a
		// world boss scene; it reads ObjectManager.mRole rather than this object.
		return GameSceneManager.GetSceneMode() == SceneMode.CampBattle
			|| GameSceneManager.GetSceneMode() == SceneMode.SingleCampBattleScene
			|| ObjectManager.mRole.CheckCloseCamera()
			|| WorldBossManager.BInWorldBossScene();
	}

	//完任务
	public void SetCompleteTaskArrow(RecordMode mode, int key, TaskRecordItem recordItem)
	{
		// Only record removals matter; additions and updates return without touching the NPC stage
		// marker or the arrow.
		if (mode != RecordMode.REMOVE)
		{
			return;
		}

		Task taskTpl = TemplateManager.GetTemplateData<TaskData>().GetTemplate(recordItem.taskNo);
		if (taskTpl == null)
		{
			return;
		}
		// The stage marker is cleared from the submit NPC before the arrow is hidden.
		RemoveNpcTaskStage(taskTpl.SubmitTaskNpc);
		HideRoleArrow();
	}

	/// <summary> 返回任务目的地信息 </summary>
	public bool GetDistPos(Task task, ref string strScene, ref Vector3 dist)
	{
		TaskRecordItem item = taskRecordData.GetTaskById(task.ID);
        // Stage 0 uses SimpleDesc alone as the key; stage 2 uses SimpleDesc, "_", 2. DoTask and
        // GetTaskUrl build the same key.
        string strStage = TaskManager.GetString(item.taskStage == 0 ? UtilTools.StringBuilder(task.SimpleDesc) : UtilTools.StringBuilder(task.SimpleDesc, '_', item.taskStage));
		string url = UtilTools.GetUrlValue(strStage);

		switch(task.CriteriaType)
		{
		// Criteria types 1 and 3 turn the world guide point off, 4 turns it on, and 7 leaves it
		// unchanged; this happens even when resolving then fails, and any other type returns false
		// without resolving.
		case 1:                    //任务状态为类型为击杀类型时候获取
            DirectionArrowForWorld.showGuidePoint = false;
			if (ResolveStr(url, ref strScene, ref dist))
			{
				return true;
			}
			break;
		case 3:                    //任务状态为护送状态时获取
			DirectionArrowForWorld.showGuidePoint = false;
            if (ResolveStr(url, ref strScene, ref dist))
            {
                return true;
            }
            break;
        case 4:                    //任务状态为类型为采集时
            DirectionArrowForWorld.showGuidePoint = true;
            if (ResolveStr(url, ref strScene, ref dist))
            {
                return true;
            }
			break;
		case 7:                    //任务状态为类型为触发类型时获取
			if (ResolveStr(url, ref strScene, ref dist))
			{
				return true;
			}
			break;
		}
		return false;
	}

	/// <summary>
	/// Resolves only the first comma-separated field as a TargetPosition id and ignores any others.
	/// strScene and dist are written only when true is returned.
	/// </summary>
	private bool ResolveStr(string url, ref string strScene, ref Vector3 dist)
	{
		if (string.IsNullOrEmpty(url))
		{
			return false;
		}
		string[] strs = url.Split(new[] { ',' });
		if (strs == null)
		{
			return false;
		}
		if (strs.Length >= 1)
		{
			string targetPositionID = strs[0];
			TargetPosition targetPosition = TemplateManager.GetTemplateData<TargetPositionData>().GetTemplate(targetPositionID);
			if (targetPosition == null)
			{
				return false;
			}
			dist = targetPosition.position;
			// The scene id comes from evaluating the template's SceneID and formatting it with no
			// decimal places, the same form FindPath gets elsewhere in this class.
			strScene = Expression.Express(targetPosition.SceneID).ToString("F0");
			return true;
		}
		return false;
	}

	public void BreakFollowConvoy()
	{
		// Cancels any automatic movement and clears followConvoy, so later convoy location updates
		// no longer re-path the role.
		FindRoadTool.BreakAutoMove();
		followConvoy = false;
	}

    public void RegistOnSecretLocation(UserDelegate.OnCallBack callback)
    {
        // If OnLocationReceiveSecret is null the callback is dropped without notice; registered
        // callbacks get convoyLocation on each type 0 location message.
        if (OnLocationReceiveSecret != null)
        {
            OnLocationReceiveSecret.AppendCalls(callback);
        }
    }

    public void UnRegistOnSecretLocation(UserDelegate.OnCallBack callback)
    {
        if (OnLocationReceiveSecret != null)
        {
            OnLocationReceiveSecret.RemoveCalls(callback);
        }
    }
	
	/// <summary>
	/// 护送/帮派守护 收到服务器下发的坐标信息
	/// </summary>
	public void OnLocationReceive(int nid, VarList args, object text)
	{
		// Type 0 carries x, z and a task id, and type 1 carries only a task id; the fields must be
		// read in this order because index advances on each read.
		int index = 0;
		int type = args.GetInt32(index++);
		switch (type)
		{
		case 0:
			{
				haveReceiveconvoyLocation = true;
				convoyLocation.x = args.GetFloat(index++);
				convoyLocation.z = args.GetFloat(index++);
				// The height is sampled from the terrain at truncated coordinates, so x 12.7
				// samples column 12; the arrow is retargeted only when the role is more than 5
				// units away.
				convoyLocation.y = GameSceneManager.scene.SampleHeight((int)convoyLocation.x, (int)convoyLocation.z);

				if (ObjectManager.mRole != null && (Vector3.Distance(ObjectManager.mRole.Position, convoyLocation) > 5))
				{
					ObjectManager.mRole.SetRoleArrowTarget(convoyLocation, DirectionArrowForWorld.ArrowDirType.WithY);
				}

                if (OnLocationReceiveSecret != null)
                {
                    OnLocationReceiveSecret.ExecuteCalls(convoyLocation);
                }

				// A task id of 0, or a missing main panel, skips the follow and guide-button logic
				// below.
				int taskId = args.GetInt32(index++);
				if ( taskId != 0 && UIManager.HasPanel<PlayerMainPanel>())
				{
                    var _task = ObjectManager.mRole.taskRecordData.GetTaskById(taskId);
					//镖车跟随下的点击寻镖车，则同样先传送到镖车处（跨地图的话）再进行走定位点操作
					if (followConvoy)
					{
                        OnFindConvoyNPCClick();
                        // Within the configured 2D distance the role moves at the configured close
                        // speed; farther away it moves at its own mfMoveSpeed. The path is
                        // re-requested on every update while following.
                        if(MathUtils.Distance2DLessEqual(ObjectManager.mRole.Position, convoyLocation, UtilTools.IntParse(GameConfigManager.GetConfigDataById("ConvoyChangeRoleSpeedDis"), 0)))
                        {
                            ObjectManager.mRole.mDynamicUnit.speed = UtilTools.IntParse(GameConfigManager.GetConfigDataById("ConvoyCloseRoleSpeed"), 0);
                        }
                        else
                        {
                            ObjectManager.mRole.mDynamicUnit.speed = ObjectManager.mRole.mfMoveSpeed;
                        }
                    }

                    if (_task.Values.IsValid())
					{
                        // The guide button now starts convoy following, so the followConvoy branch
                        // above keeps re-pathing the role on each later update.
                        UIManager.GetPanelScript<PlayerMainPanel>().ChangeTaskGuideAction(_task.taskNo.ToString(), () =>
					    {
						    followConvoy = true;
						    OnFindConvoyNPCClick();
					    });
                    }
				}
			}
			break;
		case 1:
			{
				// Type 1 ends tracking: the flag is cleared, hang-up closes, the arrow is hidden,
				// and the guide button goes back to normal task pathing.
				haveReceiveconvoyLocation = false;

				HangUpManager.CloseHangup();
				if (ObjectManager.mRole != null)
				{
					ObjectManager.mRole.HideRoleArrow();
				}

				int taskId = args.GetInt32(index++);
				if (taskId != 0 && UIManager.HasPanel<PlayerMainPanel>())
				{
					TaskRecordItem _task = ObjectManager.mRole.taskRecordData.GetTaskById(taskId);
					if (_task.Values.IsValid())
					{
						UIManager.GetPanelScript<PlayerMainPanel>().ChangeTaskGuideAction(_task.taskNo.ToString(), () =>
						{
							RevertTaskPathfind(_task.taskNo);
						},true);
					}
				}
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Prisoner messages for the treat panel. The first int is the sub id, matching the requests
	/// sent with CLIENT_CUSTOMMSG_PRISONER: 0 the prisoner list, 1 a plead succeeded (name, seconds
	/// taken off), 2 an insult succeeded (name), 3 a prisoner left (name), which closes the panel
	/// when it shows him. Ignored while the panel is not open.
	/// </summary>
	public void OnProsonerMsgReceive(int nid, VarList args, object context)
	{
		TreatPanel panel = UIManager.GetPanelScript<TreatPanel>();
		if (panel == null)
		{
			return;
		}
		int index = 0;
		switch (args.GetInt32(index++))
		{
		case 0:
			// Case 0 passes the current index so that the panel reads the rest of the list itself.
			panel.OnPrisonersDataReceive(index, args);
			break;
		case 1:
			{
				// The name must be read before the seconds, since both reads advance index.
				string name = args.GetWideStr(index++);
				panel.PleadSuccess(name, args.GetInt32(index++));
			}
			break;
		case 2:
			panel.InsultSuccess(args.GetWideStr(index++));
			break;
		case 3:
			panel.CheckClose(args.GetWideStr(index++));
			break;
		default:
			break;
		}
	}

	private void OnFindConvoyNPCClick()
	{
        // Paths inside the current scene to the last received convoy position, with a 4 unit stop
        // distance and no arrival action.
        FindRoadTool.FindPath(GameSceneManager.sceneID.ToString(), convoyLocation, 4.0f, () => { });
	}
	
	//把点击的图标变为继续上一次的任务寻路
	private void RevertTaskPathfind(int _taskID)
	{
		// Only checks that the template exists; the main role then redoes the task with byServer
		// false, so cross-scene waiting is turned off.
		Task taskVo = TemplateManager.GetTemplateData<TaskData>().GetTemplate(_taskID);
		if (taskVo == null)
		{
			return;
		}
		ObjectManager.mRole.DoTask(_taskID, false);
	}

	public void OnTaskRecive(int nid, VarList args, object text)
	{
		// The sound plays for every message, including unknown types and ones that return early.
		SoundControl.PlayUIAudio(138);
		int index = 0;
		int type = args.GetInt32(index++, 0);
		
		switch (type)
		{
		case 3:
			{
				// Types 3, 4, 7 and 9 carry a task id next; type 10 hands the args and the current
				// index to taskInfoCallBack for the rest.
				int taskId = args.GetInt32(index++);
				Task taskVo = TemplateManager.GetTemplateData<TaskData>().GetTemplate(taskId);
				// No CG starts while a sequence is already playing or the task is unknown, and it
				// starts only when the task's CG id exists in CGData.
				if (Instance.Get<SequenceControl>().isPlaying || taskVo == null)
				{
					return;
				}
				if (TemplateManager.GetTemplateData<CGData>().HasTemplate(taskVo.CG))
				{
					Instance.Get<SequenceControl>().StarCG(SequenceControl.CGMode.TaskCG, taskId);
				}
			}
			break;
		case 4:
			{
				// A server-initiated start: byServer true makes StartTask wait for the server on
				// cross-scene paths, except for Type 7 tasks.
				DoTask(args.GetInt32(index++), true);
			}
			break;
		case 9:
			{
				int taskId = args.GetInt32(index++);
				Task taskVo = TemplateManager.GetTemplateData<TaskData>().GetTemplate(taskId);
				if (taskVo == null)
				{
					return;
				}

				if (!string.IsNullOrEmpty(taskVo.TalkID))
				{
					// The shared dialogue object is reconfigured each time; callFunction is reset
					// to null so a callback from an earlier dialogue is not reused.
					Dialogue dialogue = Dialogue.getInstance();
					dialogue.talkId = taskVo.TalkID;
					dialogue.sound = taskVo.Sound;
					dialogue.b_TaskAuto = taskVo.ClientAutoDo == 1;
					dialogue.callFunction = null;
					UIManager.CreatePanel<TaskDialoguePanel>(true, dialogue);
				}
            }
            break;
        case 10:
            {
                if (taskInfoCallBack != null)
                {
                    taskInfoCallBack.ExecuteCalls(args, index);
                }
            }
            break;
		case 7: //开始读条
			{
				int taskID = args.GetInt32(index++);
				Task task = TemplateManager.GetTemplateData<TaskData>().GetTemplate(taskID);
				if (task == null)
				{
					return;
				}

				if (!string.IsNullOrEmpty(task.TaskTip))
				{
					// The tip is shown only when the main panel is open.
					if (UIManager.GetPanelScript<PlayerMainPanel>() != null)
					{
						TaskTipPanel.ShowTaskTip(task.TaskTip, null, task.AutoTip, task.DelayTaskTip);
					}
				}
			}
			break;
		default:
			break;
		}
	}
	#endregion 任务相关

	//显示护送阵营光效
	public void ShowChangeGroupEff(bool bInGroup, bool ignor = false/*忽略清除npc的Layer*/)
	{
		// The effect loads asynchronously while the NPC layer changes at once, unless ignor is
		// set; the layer flag passed is the inverse of bInGroup.
		Instance.Get<EffectControl>().LoadEffectAsset("EUI_Conversion02", OnConversionEffectLoaded, true);
		if (!ignor)
			SpecialCullingManager.ChangeTaskNpcLayer(!bInGroup);
	}
	private void OnConversionEffectLoaded(object[] args)
	{
		// The loaded effect is parented to the main panel only if the panel exists when loading
		// finishes.
		GameObject effectObject = args[0] as GameObject;
		if (UIManager.GetPanelScript<PlayerMainPanel>() == null)
		{
			return;
		}
		effectObject.transform.AttachTo(UIManager.GetPanelScript<PlayerMainPanel>().transform, true);
	}

	public void DoMainTask()
	{
		// Starts the first main-quest record in the order GetTaskList returns and does nothing
		// when there is none.
		List<TaskRecordItem> integer = taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_MAIN);
		if (integer != null && integer.Count > 0)
		{
			DoTask(integer[0].taskNo);
		}
	}

	public void DoTask(int taskId, bool byServer = false)
	{
		// isByServer is stored before any check, so it changes even when the task is unknown or
		// its record is invalid.
		isByServer = byServer;
		Task taskVo = TemplateManager.GetTemplateData<TaskData>().GetTemplate(taskId);
		if (taskVo != null)
		{
			TaskRecordItem item = taskRecordData.GetTaskById(taskId);
			if (!item.Values.IsValid())
			{
				return;
			}
            string strStage = TaskManager.GetString(item.taskStage == 0 ? UtilTools.StringBuilder(taskVo.SimpleDesc) : UtilTools.StringBuilder(taskVo.SimpleDesc, '_', item.taskStage));
            string url = UtilTools.GetUrlValue(strStage);

			// In effect crossPathFind is byServer, except for Type 7 tasks, which always start
			// with it false.
			if (taskVo.Type == 7)
			{
				StartTask(url, taskId, (TaskStages)item.taskStage);
			}
			else if (byServer)
			{
				StartTask(url, taskId, (TaskStages)item.taskStage, true);
			}
			else
			{
				StartTask(url, taskId, (TaskStages)item.taskStage);
			}
		}
	}

    /// <summary>
    /// Returns an empty string when the template is missing or the record is invalid; otherwise the
    /// same stage url DoTask would use.
    /// </summary>
    public string GetTaskUrl(int taskId)
    {
        Task taskVo = TemplateManager.GetTemplateData<TaskData>().GetTemplate(taskId);
        var url = string.Empty;
        if (taskVo != null)
        {
            TaskRecordItem item = taskRecordData.GetTaskById(taskId);
            if (!item.Values.IsValid())
            {
                return url;
            }
            
            url = UtilTools.GetUrlValue(TaskManager.GetString(item.taskStage == 0 ? 
                UtilTools.StringBuilder(taskVo.SimpleDesc) : UtilTools.StringBuilder(taskVo.SimpleDesc, '_', item.taskStage)));
        }
        return url;
    }

	public void StartTask(string url, int taskId, TaskStages stage = 0, bool crossPathFind = false)
    {
		//在跨地图的情况下寻路的时候判断是否等待服务器发送logicMove, 防止出现视野里没有关卡的情况
		FindRoadTool.canCrossScene = crossPathFind;
		// The cross-scene flag is set before this early return, so it stays changed even when
		// CheckQingGonging stops the start.
		if (mDynamicUnit.yMoveControl != null)
        {
            if (mDynamicUnit.yMoveControl.CheckQingGonging())
            {
                return;
            }
        }
		HangUpManager.CloseHangup();
		Task taskVo = TemplateManager.GetTemplateData<TaskData>().GetTemplate(taskId);
		if (taskVo == null)
		{
			return;
		}
		// Stage checks run before type checks: lock and submit stages go to OnChangeTaskStage, a
		// free-submit stage opens TaskStagePanel, and neither reaches the criteria switch.
		if (stage == TaskStages.TASK_STAGE_LOCK || stage == TaskStages.TASK_STAGE_SUBMIT)
		{
			OnChangeTaskStage(url, taskVo, stage);
			return;
		}
		else if (stage == TaskStages.TASK_STAGE_FREE_SUBMIT)
		{
			SoundControl.PlayUIAudio(139);
			object[] param = new object[] {false,taskVo.ID,3};
			UIManager.CreatePanel<TaskStagePanel>(true, param);
			return;
		}
		//拜师任务人数判断
		else if (taskVo.Type == 14)
		{
			// If the partner is not in the team, a team-invite prompt appears for each relation
			// that matches; both may appear, and the start is abandoned even when neither matches.
			TaskRecordItem item = taskRecordData.GetTaskById(taskId);
			if (teamMemberRecordData.QueryMemByName(item.partnerName) == null)
			{
				if (ObjectManager.mRole.masterApprenticeReccord.IsApprentice(item.partnerName))
				{
					SystemPrompt.ShowMsgBox(string.Empty, string.Format(TextManager.GetString("TaskPanel_PROBATION_NeedApprenrice"), item.partnerName), PromptType.Style.CANCEL_OK, data =>
					{
						TeamPanel.InviteFriendCreateTeam(item.partnerName);
					});
				}
				if (ObjectManager.mRole.masterApprenticeReccord.IsMyMaster(item.partnerName))
				{
					SystemPrompt.ShowMsgBox(string.Empty, string.Format(TextManager.GetString("TaskPanel_PROBATION_NeedMaster"), item.partnerName), PromptType.Style.CANCEL_OK, data =>
					{
						TeamPanel.InviteFriendCreateTeam(item.partnerName);
					});
				}
				return;
			}
		}
		//师门考验人数判断
		else if (taskVo.Type == 12)
		{
			TaskRecordItem item = taskRecordData.GetTaskById(taskId);
			// With no partner recorded, the role's MasterName property, if set, is offered as the
			// invite target, and the task does not start.
			if (string.IsNullOrEmpty(item.partnerName))
			{
				string masterName = string.Empty;
				ObjectManager.mRole.mDataObject.QueryPropString("MasterName", ref masterName);
				if (!string.IsNullOrEmpty(masterName))
				{
					SystemPrompt.ShowMsgBox(string.Empty, string.Format(TextManager.GetUIString("TaskPanel_MASTER_NeedSynchronize"), masterName), PromptType.Style.CANCEL_OK, data =>
						{
							TeamPanel.InviteFriendCreateTeam(masterName);
						});
				}
				return;
			}
			if (teamMemberRecordData.QueryMemByName(item.partnerName) == null)
			{
				if (ObjectManager.mRole.masterApprenticeReccord.IsApprentice(item.partnerName))
				{
					SystemPrompt.ShowMsgBox(string.Empty, string.Format(TextManager.GetString("TaskPanel_MASTER_NeedApprenrice"), item.partnerName), PromptType.Style.CANCEL_OK, data =>
					{
						TeamPanel.InviteFriendCreateTeam(item.partnerName);
					});
				}
				if (ObjectManager.mRole.masterApprenticeReccord.IsMyMaster(item.partnerName))
				{
					SystemPrompt.ShowMsgBox(string.Empty, string.Format(TextManager.GetString("TaskPanel_MASTER_NeedMaster"), item.partnerName), PromptType.Style.CANCEL_OK, data =>
					{
						TeamPanel.InviteFriendCreateTeam(item.partnerName);
					});
				}
				return;
			}
		}

        //看是否有transformResource, 如果有则需要做特殊处理，跳过默认的触发玩法
        if (!string.IsNullOrEmpty(taskVo.TransformResource))
        {
            string taskResourse = string.Empty;
            ObjectManager.mRole.mDataObject.QueryPropString("TaskResource", ref taskResourse);
            // The transform path applies only while the role has no TaskResource. url is
            // overwritten before it is checked, so an empty or multi-field lookup lets the
            // criteria switch below run with this new value.
            if (string.IsNullOrEmpty(taskResourse))
            {
                url = UtilTools.GetUrlValue(TaskManager.GetString(UtilTools.StringBuilder(taskVo.SimpleDesc, "_TransformResource")));
                if (!string.IsNullOrEmpty(url))
                {
                    string[] strs = url.Split(new[] { ',' });
                    if (strs.Length == 1)
                    {
                        string targetPositionID = strs[0];
                        TargetPosition targetPosition = TemplateManager.GetTemplateData<TargetPositionData>().GetTemplate(targetPositionID);
                        if(targetPosition == null)
                        {
                            return;
                        }
                        // On arrival within 5 units the transfer slider runs for CDTime and then
                        // requests the transform; the criteria switch is skipped.
                        FindRoadTool.FindPath(Expression.Express(targetPosition.SceneID).ToString("F0"), targetPosition.position, 5, delegate()
                        {
                            if (mPlayerMainPanel != null)
                            {
                                mPlayerMainPanel.ShowTransferSlider(delegate()
                                {
                                    MessageHandler.OnLogicRequestTransform(taskVo.ID);
                                }, false, taskVo.CDTime);
                            }
                        });
                        return; 
                    }
                }
            }
        }
		// CriteriaType picks the handler; types not listed fall to the TaskLink lookup in default.
		switch ((TaskType.SubType)taskVo.CriteriaType)
		{
		case TaskType.SubType.CRITERIA_TYPE_KILL_NPC:
			{
				OnToFindMonster(url, taskVo);
			}
			break;
		case TaskType.SubType.CRITERIA_TYPE_TALK:
			{
				OnTalkNotCreateNpc(url, taskVo);
			}
			break;
		case TaskType.SubType.CRITERIA_TYPE_USE_ITEM:
			{
			}
			break;
		case TaskType.SubType.CRITERIA_TYPE_FIND_PATH:
		case TaskType.SubType.CRITERIA_TYPE_REVENGE_THROW_EGG:
		case TaskType.SubType.CRITERIA_TYPE_REVENGE_MERCY:
			{
				OnFindRoadTask(url, taskVo);
			}
			break;
		case TaskType.SubType.CRITERIA_TYPE_CONVOY:
			{
				OnConvoyPathFinding(url, taskVo);
			}
			break;
        case TaskType.SubType.CRITERIA_TYPE_ESCORT:
            {
                // Escort tasks notify the server before pathing; the other path handlers notify on
                // arrival.
                CheckNoticeServer(taskVo);
                OnEscortPathFinding(url, taskVo);
            }
            break;
		case TaskType.SubType.CRITERIA_TYPE_GATHER:
			{
				OnGatherTask(url, taskVo);
			}
			break;
		case TaskType.SubType.CRITERIA_TYPE_ENTRY_SCENE:
		case TaskType.SubType.CRITERIA_TYPE_SINGLE_CAMP_BATTLE:
			{
				// int.Parse throws if the evaluated scene is not a whole number; the value is
				// formatted with no decimals first.
				int mapId = int.Parse(Expression.Express(taskVo.Scene).ToString("F0"));
				MessageHandler.Transfer(mapId, taskVo.ID);
			}
			break;
		case TaskType.SubType.CRITERIA_TYPE_DESTORY:
			{
				OnDestoryTask(url, taskVo);
			}
			break;
		case TaskType.SubType.CRITERIA_TYPE_RISE_FLAG:
			{
				// Rise-flag tasks use the same arrival handler as destroy tasks.
				OnDestoryTask(url, taskVo);
			}
			break;
		case TaskType.SubType.CRITERIA_TYPE_ANSWER:
			{
				OnAnswerTask(url, taskVo);
			}
			break;
		case TaskType.SubType.CRITERIA_TYPE_SELECT_CAMP:
			{
				OnSelectRankTask(taskVo);
			}
			break;
		case TaskType.SubType.CRITERIA_TYPE_FRONTIER_SCORE:
			{
				OnToFindFrontierMonster(url, taskVo);
			}
			break;
		case TaskType.SubType.CRITERIA_TYPE_PLAY_CG:
			{
				MessageHandler.OnLogicRequestPlayCG(taskVo.ID);
			}
			break;
		case TaskType.SubType.CRITERIA_TYPE_LEVEL_UPGRADE:
			{
				UIManager.CreatePanel<ActivityPanel>();
			}
			break;
		case TaskType.SubType.CRITERIA_TYPE_FINISH_ESCORT:
			{
				OnFinishEscortClick();
			}
			break;
		case TaskType.SubType.CRITERIA_TYPE_STEAL_INFO:
			{
				OnStealInfo(url, taskVo);
			}
			break;
		case TaskType.SubType.CRITERIA_TYPE_PASS_SECRET:
			{
				OpenSecretPanel(url);
			}
            break;
        case TaskType.SubType.CRITERIA_TYPE_PASS_ANY_SECRET:
            {
                OpenSecretPanel(url);
            }
            break;
		case TaskType.SubType.CRITERIA_TYPE_ESCORT_EVENT_TRIGER:
			{
				OnEscortTriger(url, taskVo);
			}
			break;
		case TaskType.SubType.CRITERIA_TYPE_DESTORY_REPAIR_BUILDING:
			{
				OnDestoryRepairBuildingTask(url, taskVo);
			}
			break;
		case TaskType.SubType.CRITERIA_TYPE_ARENA_SUCCESS:
			{
				UIManager.CreatePanel<ArenaPanel>(true);
			}
			break;
		case TaskType.SubType.CRITERIA_TYPE_ARENA_JOIN:
			{
				UIManager.CreatePanel<ArenaPanel>(true);
			}
			break;
		//炼妖塔通天塔调用对应的panel
		case TaskType.SubType.CRITERIA_TYPE_TOWER_SUCCESS:
			{
				UIManager.CreatePanel<PolishTowerPanel>();
			}
			break;
		default:
			// The TaskLink table is keyed by the criteria type; with no row, nothing happens.
			TaskLink criteriaLink = TemplateManager.GetTemplateData<TaskLinkData>().GetTemplate(taskVo.CriteriaType);
			if (criteriaLink != null)
			{
				GotoLinkTarget(criteriaLink.LinkID);
			}
			break;
		}
	}

	//完成护送
	private void OnFinishEscortClick()
	{
		// With no escort task the escort panel opens; otherwise the first escort task restarts
		// through DoTask with byServer false.
		List<TaskRecordItem> tasklist = taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_ESCORT);
		if (tasklist.Count == 0)
		{
			UIManager.CreatePanel<EscortPanel>();
			return;
		}
		DoTask(tasklist[0].taskNo);
	}

	private void OpenSecretPanel(string url)
	{
		// The first field is taken as a scene id; the panel gets both the secret template and the
		// clone record for that scene.
		string[] strs = url.Split(new[] { ',' });
		if (strs.Length >= 1)
		{
			int sceneId = UtilTools.IntParse(strs[0]);
			CloneSceneRecordItem cloneSceneRecordItem = ObjectManager.mRole.cloneSceneRecordData.QueryCloneSceneDataBySceneID(sceneId);
			SecretItemTpl data = ObjectManager.mRole.GetDataBySceneID(sceneId.ToString());
			UIManager.CreatePanel<SecretCloneEnterPanel>(true, data, cloneSceneRecordItem);
		}
	}

	public void GotoLinkTarget(string id)
	{
		// Two lookups are chained: link id to LinkTpl, then its UIPanel to FuncRecTpl; if either
		// is missing, nothing happens.
		LinkTpl linkTemplate = TemplateManager.GetTemplateData<LinkData>().GetTemplate(id);
		if (linkTemplate == null)
		{
			return;
		}
		FuncRecTpl funcRecTemplate = TemplateManager.GetTemplateData<FuncRecData>().GetTemplate(linkTemplate.UIPanel);
		if (funcRecTemplate == null)
		{
			return;
		}
		string goParams = linkTemplate.Params;
		GoToEvent(null, funcRecTemplate.UIPanel, string.Empty, goParams);
	}

	/// <summary> 寻路改阵营标记，告诉服务器执行寻路操作 </summary>
	private void CheckNoticeServer(Task taskvo)
	{
		if (taskvo != null)
		{
			// A team leader on a Type 7 task asks the team to switch group; everyone else,
			// including non-leaders on Type 7, switches alone only when GroupID is non-zero.
			// Leadership is decided by comparing names.
			TeamMemeberRecordItem leaderItem = ObjectManager.mRole.teamMemberRecordData.GetTeamLeader();
			if (taskvo.Type == 7 && leaderItem != null && leaderItem.memName == ObjectManager.mRole.Name)
			{
				// 哪怕已经是这个阵营，服务器也会验证是否要给技能效果
				MessageHandler.TeamOfferSwitchGroup();
			}
			else if (taskvo.GroupID != 0)
			{
				MessageHandler.OnLogicSwitchGroup(taskvo.ID);
			}
		}
	}
	/// <summary> 寻找护送NPC </summary>
	private void OnEscortTask(string url, Task taskVo)
	{
		// Needs exactly four fields: a scene expression, then x, y and z. The parsed coordinates
		// are used only while escortPos is zero, and only that path notifies the server on
		// arrival.
		string[] strs = url.Split(new[] { ',' });
		if (strs.Length == 4)
		{
			string targetPositionID = Expression.Express(strs[0]).ToString("F0");
			if (escortPos == Vector3.zero)
			{
				// tempPos is a shared field, so each call overwrites the previous target.
				tempPos.x = UtilTools.FloatParse(strs[1]);
				tempPos.y = UtilTools.FloatParse(strs[2]);
				tempPos.z = UtilTools.FloatParse(strs[3]);
				FindRoadTool.FindPath(targetPositionID, tempPos, 4f, delegate()
				{
					CheckNoticeServer(taskVo);
				});
			}
			else
			{
				FindRoadTool.FindPath(targetPositionID, escortPos, 4f);
			}
		}
	}

	private void OnDestoryTask(string url, Task taskVo)
	{
		string[] strs = url.Split(new[] { ',' });
		// Needs a single-field url; on arrival the CheckPos registered for the task id runs, and
		// the server is not notified from here.
		if (strs.Length == 1)
		{
			string targetPositionId = strs[0];
			TargetPosition targetPosition = TemplateManager.GetTemplateData<TargetPositionData>().GetTemplate(targetPositionId);
			if (targetPosition == null)
			{
				return;
			}
			FindRoadTool.FindPath(Expression.Express(targetPosition.SceneID).ToString("F0"), targetPosition.position, 4f, delegate()
			{
				if (taskVo != null)
				{
					CheckPos checkpos = CheckPosManager.GetCheckPos(taskVo.ID);
					if (checkpos != null)
					{
						checkpos.callFunction(checkpos);
					}
				}
			}, null, 5f);
		}
	}

	private void OnRiseFlagTask(string url, Task taskVo)
	{
		string[] strs = url.Split(new[] { ',' });
		if (strs.Length == 1)
		{
			string targetPositionId = strs[0];
			TargetPosition targetPosition = TemplateManager.GetTemplateData<TargetPositionData>().GetTemplate(targetPositionId);
			if (targetPosition == null)
			{
				return;
			}
			FindRoadTool.FindPath(Expression.Express(targetPosition.SceneID).ToString("F0"), targetPosition.position, 4f, delegate()
			{
				// On arrival the destroy-complete request is sent with the task id.
				MessageHandler.OnLogicDestoryTaskComplete(taskVo.ID);
			});
		}
	}

	private void OnChangeModelTask(string url, Task taskVo)
	{
		string[] strs = url.Split(new[] { ',' });
		if (strs.Length == 1)
		{
			string targetPositionId = strs[0];
			TargetPosition targetPosition = TemplateManager.GetTemplateData<TargetPositionData>().GetTemplate(targetPositionId);
			if (targetPosition == null)
			{
				return;
			}

			FindRoadTool.FindPath(Expression.Express(targetPosition.SceneID).ToString("F0"), targetPosition.position, 4f, delegate()
			{
				MessageHandler.OnLogicRequestTransform(taskVo.ID);
			}, null, targetPosition.id.Contains("npc") ? 2 : 0);
		}
	}

	private void OnFindRoadTask(string url, Task taskVo)
	{
		string[] strs = url.Split(new[] { ',' });
		if (strs.Length == 1)
		{
			string targetPositionId = strs[0];
			TargetPosition targetPosition = TemplateManager.GetTemplateData<TargetPositionData>().GetTemplate(targetPositionId);
			if (targetPosition == null)
			{
				return;
			}
			FindRoadTool.FindPath(Expression.Express(targetPosition.SceneID).ToString("F0"), targetPosition.position, 4f, delegate()
			{
				// On arrival CheckNoticeServer may switch the role's group.
				CheckNoticeServer(taskVo);
			}, null, targetPosition.id.Contains("npc") ? 2 : 0);
		}
	}

	private void OnFindSingleRoadTask(string url, Task taskVo)
	{
		//英灵战场跨场景的提示，不需要寻路
		MapPanel.CrossSceneTip(UtilTools.IntParse(Expression.Express(taskVo.Scene).ToString("F0"), 0));
	}

	private void OnUsePropsTask(string url, Task taskVo)
	{
		string[] strs = url.Split(new[] { ',' });
		// Needs exactly five fields, but only the scene and the x, y, z coordinates are read.
		if (strs.Length == 5)
		{
			string targetPositionId = Expression.Express(strs[0]).ToString("F0");
			tempPos.x = UtilTools.FloatParse(strs[1]);
			tempPos.y = UtilTools.FloatParse(strs[2]);
			tempPos.z = UtilTools.FloatParse(strs[3]);
			FindRoadTool.FindPath(targetPositionId, tempPos, 4f, delegate()
			{
				CheckNoticeServer(taskVo);
			});
		}
	}

	private void OnGatherTask(string url, Task taskVo)
	{
		string[] strs = url.Split(new[] { ',' });
		// Needs exactly two fields, but only the first is used as the target position id.
		if (strs.Length == 2)
		{
			string targetPositionId = strs[0];
			TargetPosition targetPosition = TemplateManager.GetTemplateData<TargetPositionData>().GetTemplate(targetPositionId);
			if (targetPosition == null)
			{
				return;
			}

			FindRoadTool.FindPath(Expression.Express(targetPosition.SceneID).ToString("F0"), targetPosition.position, 4f, delegate()
			{
				// Work at the target runs only if the task is not already done; CheckNoticeServer
				// below runs either way.
				if (taskVo != null && !MessageHandler.CheckTaskHadDone(taskVo.ID, false))
				{
					CheckPos checkpos = CheckPosManager.GetCheckPos(taskVo.ID);
					if (checkpos != null)
					{
						checkpos.callFunction(checkpos);
					}

					if (taskVo.ClientAutoDo == 1 && mPlayerMainPanel != null)
					{
						if (mPlayerMainPanel.autoCollection != null)
						{
							mPlayerMainPanel.autoCollection();
							mPlayerMainPanel.autoCollection = null;
						}
						else
						{
							// If autoCollection is not set yet, a repeating timer with interval 0
							// polls until it is, runs it once, clears it and destroys the timer.
							TimerManager.AddTimerRepeat("WaitAutoCollection", 0f, args =>
							{
								if (mPlayerMainPanel.autoCollection != null)
								{
									mPlayerMainPanel.autoCollection();
									mPlayerMainPanel.autoCollection = null;
									TimerManager.Destroy("WaitAutoCollection");
								}
							});
						}
					}
                }

                CheckNoticeServer(taskVo);
            });
		}
	}

	private void OnDestoryRepairBuildingTask(string url, Task taskVo)
	{
		string[] strs = url.Split(new[] { ',' });
		// Needs exactly two fields; only the first selects the target, and arrival triggers
		// nothing further.
		if (strs.Length == 2)
		{
			string targetPositionId = strs[0];
			TargetPosition targetPosition = TemplateManager.GetTemplateData<TargetPositionData>().GetTemplate(targetPositionId);
			if (targetPosition == null)
			{
				return;
			}

			FindRoadTool.FindPath(Expression.Express(targetPosition.SceneID).ToString("F0"), targetPosition.position, 4f, delegate()
			{
			});
		}
	}
}
