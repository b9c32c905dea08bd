/*
 * Drives the main HUD for several modes: tower floors, wanted tasks with their help calls, the
 * welfare red point and the world boss section. Each mode switches groups of HUD objects on or off
 * and rebinds the shared exitActive and teamDPSBtn buttons, so the mode entered last decides what
 * those buttons do. Countdowns run as TimerManager timers under fixed string keys; any old timer
 * under the key is destroyed before a new one is added, so each key has at most one timer. The
 * tower and wanted countdowns both write into fightTimeText. Server messages, record callbacks and
 * scene events are hooked in the Init and Open methods, and ExitWorldBoss, CloseWorldBossPart and
 * CorrectTime remove their own hooks again.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Galletro.Client.Logic.Data;

public partial class PlayerMainPanel : PanelLogic
{
	/// <summary>
	/// Shows a speech bubble over a listed team member for 2 seconds and ignores names missing from
	/// teamMemberDic. The bubble is the measured text plus 20 of width and 10 of height padding,
	/// and its width is capped at tsOrgWidth + 20. For example, with tsOrgWidth 200 a text measured
	/// at 80 wide gives a bubble 100 wide, and one measured at 250 gives 220.
	/// </summary>
	public void SetMemberSpeak(string memberName, string content)
	{
		if (teamMemberDic.ContainsKey(memberName))
		{
			float textWidth = 0f;
			float textHeight = 0f;
			GameObject speakItem = Extensions.FindChild(teamMemberDic[memberName].gameObject, "SpeakLocation/MemberSpeak", null);
			TextPic speakText = Extensions.FindChild(speakItem, "Text", null).GetComponent<TextPic>();
			RectTransform bubble = Extensions.FindChild<RectTransform>(speakItem, "Image", null);
			// The converted string is both measured and assigned below, so the bubble size matches
			// what is actually displayed.
			string speakContent = ChatModule.GenerateExpressionCode(content, 16, 1f);
			TextPic.GetPicTextContent(speakText, speakContent, tsOrgWidth, tsOrgHeigth, 16f, ref textWidth, ref textHeight, false);
			// Only the height follows the measurement; the text keeps its prefab width.
			speakText.GetComponent<RectTransform>().sizeDelta = new Vector2(speakText.GetComponent<RectTransform>().sizeDelta.x, textHeight);
			if (textWidth <= tsOrgWidth)
			{
				bubble.sizeDelta = new Vector2(textWidth + 20f, textHeight + 10f);
			}
			else
			{
				bubble.sizeDelta = new Vector2(tsOrgWidth + 20f, textHeight + 10f);
			}
			speakText.text = speakContent;
			speakItem.SetActive(true);
			// The key is per member, so a new message from the same member restarts that member's
			// 2-second hide timer instead of adding a second one. The key is appended to
			// listTeamMemberSpeakTimer on every call, repeats included.
			string timerKey = TIMERTEAMSPEAK + memberName;
			if (TimerManager.IsHaveTimer(timerKey))
			{
				TimerManager.Destroy(timerKey);
			}
			TimerManager.AddDelayTimer(timerKey, 2f, args =>
			{
				speakItem.SetActive(false);
			}, new object[0]);
			listTeamMemberSpeakTimer.Add(timerKey);
		}
	}

	/// <summary>
	/// Switches the HUD into tower mode: it hides the usual panels, shows the floor index and the
	/// fight timer, and blocks the qinggong button. ExitTowerScene undoes these steps except for
	/// RightTopElem, btnFuncPre and activityPart, which it does not touch.
	/// </summary>
	public void EnterTowerScene()
	{
		RightTopElem.gameObject.SetActive(false);
		btnFuncPre.gameObject.SetActive(false);
		ShowFuncActivityPreBtn(false);
		towerIndex.gameObject.SetActive(true);
		fightTimeRoot.SetActive(true);
		rightTopBtnContainer.SetActive(false);
		taskContainer.SetActive(false);
		LeftElem.gameObject.SetActive(false);
		RefreshRideBtn();
		hideTopBtn.gameObject.SetActive(false);
		SetQinggongBtnState(QinggongBtnState.NoCanUse);
		activityPart.gameObject.SetActive(false);
		// exitActive is also bound by StartWantedTask and OpenWorldBossPart. Here it asks for
		// confirmation before leaving the tower.
		BindButton(exitActive, () =>
		{
			SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetUIString("ExitTower"), PromptType.Style.CANCEL_OK, prompt =>
			{
				OnClickExitBtn();
			}, null, null, null, string.Empty, string.Empty, true, 0, null, PromptType.LimitTimeType.Sure);
		}, UIBase.ButtonAniType.shake, true, 0f, 118);
	}

	private void OnClickExitBtn()
	{
		UIManager.ResetSnapShotPanel("PolishTowerPanel", null, true);
		// Resets the PolishTowerPanel snapshot first and then sends the tower custom message with
		// argument 4.
		GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_WORLD_TOWER, new object[] { 4 });
	}

	/// <summary>
	/// Hides the combat HUD and the joystick, then points the camera rig at a spot 2 units above
	/// the role and slides it in. For a role at the origin facing +z, the target is (0,2,0), the
	/// rig starts at (0,2,10) and moves to (0,2,5) over 2 seconds. Because it moves along the line
	/// through the target, the rig keeps facing it without calling LookAt again.
	/// </summary>
	public void SetTowerOverCameraPosition()
	{
		fightTimeRoot.SetActive(false);
		RightBottomElem.gameObject.SetActive(false);
		BottomElem.gameObject.SetActive(false);
		RightTopElem.gameObject.SetActive(false);
		UIManager.SetJoyStickState(false);
		if (ObjectManager.mRole != null)
		{
			ObjectManager.mRole.mRoleControl.AbleFirstCameraControl(false);
			Vector3 lookTarget = ObjectManager.mRole.mVisualTrans.transform.position + ObjectManager.mRole.mVisualTrans.up * 2f;
			Transform cameraRoot = GameSceneManager.scene.mainCamera.transform.parent;
			if (cameraRoot != null)
			{
				cameraRoot.position = lookTarget + ObjectManager.mRole.mVisualTrans.forward * 10f;
				cameraRoot.LookAt(lookTarget);
				cameraRoot.DOMove(lookTarget + ObjectManager.mRole.mVisualTrans.forward * 5f, 2f, false);
				Camera.main.cullingMask = GameLayer.GetOverPanelMask(Camera.main.cullingMask);
			}
		}
	}

	/// <summary>
	/// Undoes the camera and HUD part of SetTowerOverCameraPosition. It reads ObjectManager.mRole
	/// without the null check used there.
	/// </summary>
	public void StartTowerChallenge()
	{
		fightTimeRoot.SetActive(true);
		Instance.Get<FirstPersonCameraControl>().InitCamera();
		RightBottomElem.gameObject.SetActive(true);
		BottomElem.gameObject.SetActive(true);
		UIManager.SetJoyStickState(true);
		ObjectManager.mRole.mRoleControl.AbleFirstCameraControl(true);
	}

	public void RefreshTowerIndex(int floor)
	{
		// The floor number fills placeholder {0} of the TowerIndex string.
		towerIndex.text = string.Format(TextManager.GetUIString("TowerIndex"), floor);
	}

	public void ExitTowerScene()
	{
		SetQinggongBtnState(QinggongBtnState.CanUse);
		towerIndex.gameObject.SetActive(false);
		fightTimeRoot.SetActive(false);
		rightTopBtnContainer.SetActive(true);
		bordScore.SetActive(false);
		taskContainer.SetActive(true);
		LeftElem.gameObject.SetActive(true);
		ShowFuncActivityPreBtn(true);
		RefreshRideBtn();
		hideTopBtn.gameObject.SetActive(true);
		// Also stops the pass countdown, so it no longer writes into fightTimeText after the tower
		// is left.
		if (TimerManager.IsHaveTimer("TowerPassKey"))
		{
			TimerManager.Destroy("TowerPassKey");
		}
	}

	/// <summary>
	/// Restarts the TowerPassKey countdown from leftTime. The value is used as it is, unlike
	/// CheckWantedTime, which divides its input by 1000.
	/// </summary>
	public void PassTimeCountDown(int leftTime)
	{
		if (TimerManager.IsHaveTimer("TowerPassKey"))
		{
			TimerManager.Destroy("TowerPassKey");
		}
		TimerManager.AddTimerCount("TowerPassKey", leftTime, PassCountDown, new object[0]);
	}

	private void PassCountDown(int count, params object[] args)
	{
		// Only positive counts are displayed; at zero the timer is destroyed and the text keeps
		// showing the last positive value.
		if (count > 0)
		{
			fightTimeText.text = UtilTools.ConvertSecsToMinute(count);
		}
		else if (TimerManager.IsHaveTimer("TowerPassKey"))
		{
			TimerManager.Destroy("TowerPassKey");
		}
	}

	/// <summary>
	/// Caches the wanted-task controls and binds their buttons. It also registers
	/// ShowHelpWantedCallBack for server CALLHELP messages and hooks CorrectTime to the time
	/// correction event, which CorrectTime later removes itself. synTime is reset to false so that
	/// the next correction runs CorrectTime once.
	/// </summary>
	private void InitWantedUI()
	{
		fireworkID = GameConfigManager.GetStrVal("FireworksID");
		synTime = false;
		wantedHelpList = new List<WantedHelpData>();
		wantedHelpBtn = Extensions.FindChild<Button>(gameObject, "WantedHelp", null);
		helpWantedBtn = Extensions.FindChild<Button>(gameObject, "HelpWanted", null);
		btnWantedPanel = Extensions.FindChild<Button>(gameObject, "wanted", null);
		BindButton(btnWantedPanel, () =>
		{
			UIManager.CreatePanel<WantedPanel>(true, new object[] { 0 });
		}, UIBase.ButtonAniType.shake, true, 0f, 118);
		rewardTask = Extensions.FindChild(gameObject, "RewardTask", null);
		txtRewardContent = rewardTask.GetComponentInChildren<Text>();
		btnRewardTask = rewardTask.GetComponent<Button>();
		InitWantedRecord();
		// Server help calls fill wantedHelpList, and helpWantedBtn passes that list to
		// WantedHelpListPanel.
		Instance.Get<Galletro.Client.Logic.Game>().GetCore().SetMainCustomListener(CallbackDefine.SERVER_CUSTOMMSG_CALLHELP, new Galletro.Client.Core.TIntCallback<Galletro.Client.Core.Util.VarList>.FnCallBack(ShowHelpWantedCallBack), null);
		BindButton(wantedHelpBtn, () =>
		{
			// The SystemPrompt panel is created first if missing, so that CallPanelFunc has a
			// panel to hand to WantedHelpHint.
			if (!UIManager.HasPanel<SystemPrompt>())
			{
				UIManager.CreatePanel<SystemPrompt>(true, new object[0]);
			}
			UIManager.CallPanelFunc<SystemPrompt>(WantedHelpHint, new object[0]);
		}, UIBase.ButtonAniType.shake, true, 0f, 118);
		BindButton(helpWantedBtn, () =>
		{
			UIManager.CreatePanel<WantedHelpListPanel>(true, new object[] { wantedHelpList });
		}, UIBase.ButtonAniType.shake, true, 0f, 118);
		BindButton(btnRewardTask, () =>
		{
			// Every click sends a new track request and replaces callBackWantedTrack; the lambda
			// then handles the target data it receives.
			MessageHandler.OnLogicWantedRequsetTaskTrackTarget();
			ObjectManager.mRole.callBackWantedTrack = trackData =>
			{
				// Null data is dropped silently. Otherwise auto hang-up is closed before any map
				// or travel step.
				if (trackData == null)
				{
					return;
				}
				HangUpManager.CloseHangup(new object[0]);
				// If the target is in the current scene, the map opens and OnCallMapPanelViewPanel
				// passes it the target position.
				if (trackData.sceneId == GameSceneManager.sceneID)
				{
					UIManager.CreatePanel<MapPanel>(true, new object[0]);
					UIManager.CallPanelFunc<MapPanel>(OnCallMapPanelViewPanel, new object[] { trackData.pos });
				}
				else
				{
					// A target in another scene is refused when its id is above 500. For Nation 1
					// it is also refused for scenes 52, 55 and 56, and for any other nation for
					// scenes 2, 5 and 6. For example, a Nation 2 role tracking a target in scene 5
					// gets the EnemyScene text. Only targets that pass these checks reach
					// CrossSceneTip.
					if (trackData.sceneId > 500)
					{
						SystemText.ShowNoneSystemText("AntiScene_NotTransfer", true);
						return;
					}
					if (ObjectManager.mRole.Nation == 1)
					{
						if (trackData.sceneId == 52 || trackData.sceneId == 55 || trackData.sceneId == 56)
						{
							SystemText.ShowNoneSystemText("EnemyScene", true);
							return;
						}
					}
					else if (trackData.sceneId == 2 || trackData.sceneId == 5 || trackData.sceneId == 6)
					{
						SystemText.ShowNoneSystemText("EnemyScene", true);
						return;
					}
					MapPanel.CrossSceneTip(trackData.sceneId);
				}
			};
		}, UIBase.ButtonAniType.shake, true, 0.8f, 118);
		UtilTools.CorrectionTime.AppendCalls(CorrectTime);
	}

	/// <summary>
	/// Enters wanted-task mode: it starts hang-up and shows the fight timer. exitActive is rebound
	/// so that confirming ends the task locally and then sends the team message with argument 4.
	/// </summary>
	public void StartWantedTask()
	{
		HangUpManager.SetHangUp();
		fightTimeRoot.SetActive(true);
		BindButton(exitActive, () =>
		{
			SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetUIString("TeamPanel_ExitTeam"), PromptType.Style.CANCEL_OK, prompt =>
			{
				EndWantedTask();
				GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, new object[] { 4 });
			}, null, null, null, string.Empty, string.Empty, true, 0, null, PromptType.LimitTimeType.Sure);
		}, UIBase.ButtonAniType.shake, true, 0f, 118);
		ShowFuncActivityPreBtn(false);
		teamDPSBtn.gameObject.SetActive(true);
		// teamDPSBtn toggles the DPS panel from its current state, using the teamDpsPanelOpen
		// flag.
		BindButton(teamDPSBtn, () =>
		{
			TeamDpsPanelOpen(!teamDpsPanelOpen);
		}, UIBase.ButtonAniType.shake, true, 0f, 118);
	}

	/// <summary>
	/// Reverses StartWantedTask and also stops the CheckWantedTime countdown that CheckWantedTime
	/// started.
	/// </summary>
	public void EndWantedTask()
	{
		HangUpManager.CloseHangup(new object[0]);
		ShowFuncActivityPreBtn(true);
		teamDPSBtn.gameObject.SetActive(false);
		TeamDpsPanelOpen(false);
		fightTimeRoot.SetActive(false);
		if (TimerManager.IsHaveTimer("CheckWantedTime"))
		{
			TimerManager.Destroy("CheckWantedTime");
		}
	}

	/// <summary>
	/// Runs once per InitWantedUI: the first correction sets the reward task button from
	/// myRewardItemList, unhooks itself and sets synTime. Any later call returns early.
	/// </summary>
	private void CorrectTime(params object[] args)
	{
		if (synTime)
		{
			return;
		}
		SetWantedTaskState(ObjectManager.mRole.myRewardItemList.Count);
		UtilTools.CorrectionTime.RemoveCalls(CorrectTime);
		synTime = true;
	}

	/// <summary>
	/// Sends the team-offer message with argument 2 only if all of these hold: a leader exists, the
	/// role is following, the role has offer-type tasks, and the leader is in the current scene.
	/// </summary>
	private void SwitchSceneTeamOffer()
	{
		TeamMemeberRecordItem leader = ObjectManager.mRole.teamMemberRecordData.GetTeamLeader();
		if (leader != null && CRoleObject.followState && ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_OFFER).Count > 0 && leader.roleSceneId == GameSceneManager.sceneID)
		{
			GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAMOFFER, new object[] { 2 });
		}
	}

	/// <summary>
	/// Reads the fields strictly in order, since index advances on every read: name, three ignored
	/// ints, scene id, call type and uid. Only item, nation office and guild office calls are kept,
	/// and calls carrying the player's own name are dropped. Repeated calls are appended again and
	/// are not merged.
	/// </summary>
	private void ShowHelpWantedCallBack(int nid, Galletro.Client.Core.Util.VarList args, object context)
	{
		int index = 0;
		WantedHelpData helpData = new WantedHelpData();
		helpData.name = args.GetWideStr(index++, string.Empty);
		args.GetInt32(index++, 0);
		args.GetInt32(index++, 0);
		args.GetInt32(index++, 0);
		helpData.sceneID = args.GetInt32(index++, 0);
		helpData.type = (CallTypeDefine)args.GetInt32(index++, 0);
		helpData.uid = args.GetInt64(index++, 0L);
		if (helpData.type == CallTypeDefine.CALL_TYPE_ITEM || helpData.type == CallTypeDefine.CALL_TYPE_NATION_OFFICE || helpData.type == CallTypeDefine.CALL_TYPE_GUILD_OFFICE)
		{
			if (helpData.name.Equals(ObjectManager.mRole.Name))
			{
				return;
			}
			wantedHelpList.Add(helpData);
			ShowHelpBtnState();
		}
	}

	/// <summary>
	/// Finds the button lazily if it is not cached yet, and shows it only while at least one help
	/// call is listed.
	/// </summary>
	public void ShowHelpBtnState()
	{
		if (helpWantedBtn == null)
		{
			helpWantedBtn = Extensions.FindChild<Button>(gameObject, "HelpWanted", null);
		}
		helpWantedBtn.gameObject.SetActive(wantedHelpList.Count > 0);
	}

	/// <summary>
	/// Fills a pooled PromptType for the SystemPrompt panel. On OK, the help button is hidden and
	/// the item-type help request is sent only if the role has at least one fireworkID item.
	/// </summary>
	private void WantedHelpHint(PanelLogic view, params object[] args)
	{
		SystemPrompt systemPrompt = view as SystemPrompt;
		PromptType prompt = PoolManagerUtils.PopObject<PromptType>(PoolManagerUtils.PoolKey.Object_PromptType);
		prompt.layer = 3;
		prompt.title = TextManager.GetString("WantedPanel_HelpTitle");
		prompt.content = TextManager.GetUIString("WantedPanel_Help");
		prompt.style = PromptType.Style.CANCEL_OK;
		prompt.callback_ok = result =>
		{
			if (ObjectManager.mRole.HaveEnoughItem(fireworkID, 1, true, null))
			{
				wantedHelpBtn.gameObject.SetActive(false);
				MessageHandler.OnLogicRequestCallHelp(CallTypeDefine.CALL_TYPE_ITEM);
			}
		};
		systemPrompt.UpdateContent(prompt);
	}

	/// <summary>
	/// Does nothing for a null view or a panel that is not a MapPanel. args[0] must be a boxed
	/// Vector3, or the unboxing cast throws.
	/// </summary>
	private static void OnCallMapPanelViewPanel(PanelLogic view, params object[] args)
	{
		if (view != null)
		{
			MapPanel mapPanel = view as MapPanel;
			if (mapPanel != null)
			{
				mapPanel.SetWantedUI((Vector3)args[0]);
			}
		}
	}

	/// <summary>
	/// Registers HuntListner on the track records and, if records already exist, requests the track
	/// target at once, without waiting for a change.
	/// </summary>
	private void InitWantedRecord()
	{
		ObjectManager._mRole.wantedTrackRecordData.RegistCallback(new RecordCallbac<int, WantedTrackRecordItem>(HuntListner));
		if (ObjectManager._mRole.wantedTrackRecordData.GetAllData().Count > 0)
		{
			MessageHandler.OnLogicWantedRequsetTaskTrackTarget();
		}
	}

	/// <summary>
	/// Ignores changes while PlayerMainPanel is not open. After a change, any remaining record
	/// triggers a new target request, and an empty record set clears the wanted task; mode and
	/// itemKey are not used.
	/// </summary>
	private void HuntListner(RecordMode mode, int itemKey, WantedTrackRecordItem ItemData)
	{
		if (!UIManager.HasPanel<PlayerMainPanel>())
		{
			return;
		}
		if (ObjectManager._mRole.wantedTrackRecordData.GetAllData().Count >= 1)
		{
			MessageHandler.OnLogicWantedRequsetTaskTrackTarget();
		}
		else
		{
			ObjectManager.mRole.ClearWantedTask();
		}
	}

	/// <summary>
	/// With track records present, the label shows the offline text when sceneId is -1, and
	/// otherwise the nation and scene name plus the target name. It then registers
	/// SetWantedTaskState as callback 5 and requests the reward list. The button is only hidden
	/// here; showing it is left to SetWantedTaskState.
	/// </summary>
	public void UpdateWantedTrackTaskButton()
	{
		if (ObjectManager._mRole.wantedTrackRecordData.GetAllData().Count > 0)
		{
			if (ObjectManager.mRole.WantedTrackData != null)
			{
				if (ObjectManager.mRole.WantedTrackData.sceneId == -1)
				{
					txtRewardContent.text = string.Format(TextManager.GetUIString("WantedPanel_Offline"), ObjectManager.mRole.WantedTrackData.targetName);
				}
				else
				{
					txtRewardContent.text = string.Format(TextManager.GetUIString("WantedPanel_FastReward"), MapConfigManager.GetNationNameAndSceneNameBySceneId(ObjectManager.mRole.WantedTrackData.sceneId), ObjectManager.mRole.WantedTrackData.targetName);
				}
			}
			ObjectManager.mRole.RegistCallback(5, new CRoleObject.WantedCallback(SetWantedTaskState));
			MessageHandler.OnLogicWantedRequestMyRewardList();
		}
		else
		{
			rewardTask.SetActive(false);
		}
	}

	public void ShowHelpBtn()
	{
		wantedHelpBtn.gameObject.SetActive(true);
		if (TimerManager.IsHaveTimer("WantedHelpBtn"))
		{
			TimerManager.Destroy("WantedHelpBtn");
		}
		// Every call restarts the 60-second timer, so the button hides 60 seconds after the most
		// recent call.
		TimerManager.AddDelayTimer("WantedHelpBtn", 60f, args =>
		{
			wantedHelpBtn.gameObject.SetActive(false);
		}, new object[0]);
	}

	/// <summary>
	/// Returns early before InitWantedUI has cached rewardTask. A positive count is taken to mean
	/// myRewardItemList has an element 0, and the button is shown only while that first item has
	/// time left.
	/// </summary>
	public void SetWantedTaskState(int count)
	{
		if (rewardTask == null)
		{
			return;
		}
		if (count > 0)
		{
			rewardTask.SetActive(ObjectManager.mRole.myRewardItemList[0].GetRemainTime() > 0L);
		}
		else
		{
			rewardTask.SetActive(false);
		}
	}

	public void CheckWantedTime(int sec)
	{
		if (TimerManager.IsHaveTimer("CheckWantedTime"))
		{
			TimerManager.Destroy("CheckWantedTime");
		}
		// The input is divided by 1000 with integer division, so 90500 starts a 90-second
		// countdown.
		TimerManager.AddTimerCount("CheckWantedTime", sec / 1000, CheckWantedTimeCountDown, new object[0]);
	}

	private void CheckWantedTimeCountDown(int count, params object[] args)
	{
		// Unlike PassCountDown, a count of zero is still displayed before the timer stops.
		if (count >= 0)
		{
			fightTimeText.text = UtilTools.ConvertSecsToMinute(count);
		}
		else if (TimerManager.IsHaveTimer("CheckWantedTime"))
		{
			TimerManager.Destroy("CheckWantedTime");
		}
	}

	/// <summary>
	/// Finds the welfare nodes by full hierarchy path. The cycle award button hides any open
	/// SevenDayAwardPanel before creating a new one.
	/// </summary>
	public void InitWelfarePart()
	{
		welfareRedPoint = Extensions.FindChild(gameObject, "RootNode/Root/RightTopPanel/HideRightTop/ActivityBtnContainer/GridLayerOut/DynamicActivity/redPoint", null);
		btnCycleAward = Extensions.FindChild<Button>(gameObject, "RootNode/Root/RightTopPanel/HideRightTop/ActivityBtnContainer/GridLayerOut/CycleAward", null);
		imageCycle = Extensions.FindChild<UGUISprite>(gameObject, "RootNode/Root/RightTopPanel/HideRightTop/ActivityBtnContainer/GridLayerOut/CycleAward/Image/icon", null);
		BindButton(btnCycleAward, () =>
		{
			SevenDayAwardPanel awardPanel = UIManager.GetPanelScript<SevenDayAwardPanel>();
			if (awardPanel != null)
			{
				awardPanel.HideSelf();
			}
			UIManager.CreatePanel<SevenDayAwardPanel>(true, new object[0]);
		}, UIBase.ButtonAniType.shake, true, 0f, 118);
		IniWelfareRedPoint();
	}

	/// <summary>
	/// Rebuilds the flag map on each call with both watched types set to false, then registers for
	/// server red point updates.
	/// </summary>
	public void IniWelfareRedPoint()
	{
		redObjDic = new Dictionary<ServerRedPointType, bool>();
		redObjDic.Add(ServerRedPointType.NEW_NOTIFY_MONTHSIGN, false);
		redObjDic.Add(ServerRedPointType.NEW_NOTIFY_ACTIVITY, false);
		ServerRedPointManager.RedPointRegist(ShowRedPointCallBack);
	}

	/// <summary>
	/// Only updates with exactly two arguments, an int type and a bool, are used. The dot shows if
	/// either watched flag is set; for example, MONTHSIGN true and ACTIVITY false shows it. An
	/// unwatched type is stored by the indexer but does not affect the dot.
	/// </summary>
	private void ShowRedPointCallBack(params object[] args)
	{
		if (args.Length == 2)
		{
			ServerRedPointType pointType = (ServerRedPointType)(int)args[0];
			bool isShow = (bool)args[1];
			redObjDic[pointType] = isShow;
			welfareRedPoint.SetActive(redObjDic[ServerRedPointType.NEW_NOTIFY_MONTHSIGN] || redObjDic[ServerRedPointType.NEW_NOTIFY_ACTIVITY]);
		}
	}

	/// <summary>
	/// Binds the Boss button to index 0 and Monster1 to Monster4 to indexes 1 to 4.
	/// textMonsterState[0..3] are the labels of Monster1 to Monster4, which is why
	/// FreshSingleMonsterState uses index - 1.
	/// </summary>
	private void InitWorldBossPart()
	{
		worldBossPart = Extensions.FindChild(gameObject, "RootNode/Root/LeftCenterPanel/LeftCenterPanelTweenNode/LeftBtnAni/WorldBossMoudle", null);
		btnWorldBoss = Extensions.FindChild(worldBossPart, "Boss", null);
		BindButton(btnWorldBoss.GetComponent<Button>(), () =>
		{
			OnClickWorldMonsterBtn(0);
		}, UIBase.ButtonAniType.shake, true, 0f, 118);
		BindButton(Extensions.FindChild<Button>(worldBossPart, "Monster1", null), () =>
		{
			OnClickWorldMonsterBtn(1);
		}, UIBase.ButtonAniType.shake, true, 0f, 118);
		BindButton(Extensions.FindChild<Button>(worldBossPart, "Monster2", null), () =>
		{
			OnClickWorldMonsterBtn(2);
		}, UIBase.ButtonAniType.shake, true, 0f, 118);
		BindButton(Extensions.FindChild<Button>(worldBossPart, "Monster3", null), () =>
		{
			OnClickWorldMonsterBtn(3);
		}, UIBase.ButtonAniType.shake, true, 0f, 118);
		BindButton(Extensions.FindChild<Button>(worldBossPart, "Monster4", null), () =>
		{
			OnClickWorldMonsterBtn(4);
		}, UIBase.ButtonAniType.shake, true, 0f, 118);
		textMonsterState = new Text[4];
		textMonsterState[0] = Extensions.FindChild<Text>(worldBossPart, "Monster1/BossName", null);
		textMonsterState[1] = Extensions.FindChild<Text>(worldBossPart, "Monster2/BossName", null);
		textMonsterState[2] = Extensions.FindChild<Text>(worldBossPart, "Monster3/BossName", null);
		textMonsterState[3] = Extensions.FindChild<Text>(worldBossPart, "Monster4/BossName", null);
		monsterState = new Dictionary<int, bool>();
	}

	/// <summary>
	/// Restarts the WorldBossCountDown timer; each tick writes into the countDown text found under
	/// the boss button. It stops only when CloseWorldBossPart destroys the timer.
	/// </summary>
	private void StartWorldBossCallBack(int time)
	{
		Text countDown = Extensions.FindChild<Text>(btnWorldBoss, "countDown", null);
		if (TimerManager.IsHaveTimer("WorldBossCountDown"))
		{
			TimerManager.Destroy("WorldBossCountDown");
		}
		TimerManager.AddTimerCount("WorldBossCountDown", time, (count, args) =>
		{
			countDown.text = UtilTools.ConvertCountDown(count);
		}, new object[0]);
	}

	/// <summary>
	/// Hooks ExitWorldBoss to the next scene change and then shows the boss section. Each monster
	/// label is set from WorldBossManager.monsterState with the flag inverted: state[0] true shows
	/// Monster1 as go-to, false as killed.
	/// </summary>
	public void OpenWorldBossPart()
	{
		GameSceneManager.mSceneChanged.AppendCalls(ExitWorldBoss);
		worldBossPart.SetActive(true);
		if (WorldBossManager.monsterState != null)
		{
			for (int i = 0; i < 4; i++)
			{
				FreshSingleMonsterState(i + 1, !WorldBossManager.monsterState[i]);
			}
		}
		ShowRightBottomElem(true);
		SetLeftFuncTabState(true);
		ShowFuncActivityPreBtn(false);
		RefreshRideBtn();
		mDicFunBtnData[FunBtnDefine.CampBattle].btn.gameObject.SetActive(false);
		deadMonsterNum = 0;
		((Galletro.Client.Core.GameScene)GameSceneManager.mScene).gameSceneListener.RegistPropChange("WorldBossVisitFlag", new Galletro.Client.Core.GameSceneListener.OnPropChange(WorldBossStateChanged));
		// Called once right after registering, so the current WorldBossVisitFlag value is applied
		// without waiting for a change.
		WorldBossStateChanged("WorldBossVisitFlag");
		ObjectManager.mRole.SetRoleArrowTarget(new Vector3(17.4f, 0f, 11.5f), DirectionArrowForWorld.ArrowDirType.WithY);
		InitBossRankInfo();
		RefreshWorldBossPartInfo();
		fightTimeRoot.SetActive(true);
		teamDPSBtn.gameObject.SetActive(true);
		rankCloseBtn.gameObject.SetActive(false);
		BindButton(teamDPSBtn, OnClickDemageRankToggle, UIBase.ButtonAniType.shake, true, 0f, 118);
		BindButton(exitActive, () =>
		{
			WorldBossManager.BossButtonEventExit();
		}, UIBase.ButtonAniType.shake, true, 0f, 118);
		OnClickDemageRankToggle();
		// Each call adds one subscription to each event and CloseWorldBossPart removes one, so
		// every open needs a matching close.
		BossSceneMonsterCallBack += FreshSingleMonsterState;
		WorldBossManager.QueryBossBaseInfo += OnBossBaseInfoChange;
		// EndTime is a comma-separated list with at least two entries. The countdown targets the
		// first end still ahead of now, and nothing starts if both have passed. For example, with
		// now 100 and ends 80 and 200, the countdown runs 100.
		if (UtilTools.ActivityIsOpen(4))
		{
			TplActivityTime activityTime = TemplateManager.GetTemplateData<ActivityTimeData>().GetTemplate(4);
			string[] endTimes = activityTime.EndTime.Split(new char[] { ',' });
			int now = UtilTools.GetLocalTotleSecond();
			int firstEnd = (int)UtilTools.GetSecondByFormate(endTimes[0]);
			int secondEnd = (int)UtilTools.GetSecondByFormate(endTimes[1]);
			if (firstEnd > now)
			{
				StartWorldBossCallBack(firstEnd - now);
			}
			else if (secondEnd > now)
			{
				StartWorldBossCallBack(secondEnd - now);
			}
		}
	}

	/// <summary>
	/// Removes itself from the scene change event, so it runs once per OpenWorldBossPart. It then
	/// hides tab 8 and restores the activity preview button.
	/// </summary>
	private void ExitWorldBoss(params object[] args)
	{
		GameSceneManager.mSceneChanged.RemoveCalls(ExitWorldBoss);
		fightTimeRoot.SetActive(false);
		rankCloseBtn.gameObject.SetActive(true);
		if (leftTabs[8] != null && leftTabs[8].m_TabBtn != null)
		{
			leftTabs[8].m_TabBtn.gameObject.SetActive(false);
		}
		ShowFuncActivityPreBtn(true);
		CloseWorldBossPart();
	}

	private void CloseWorldBossPart()
	{
		if (TimerManager.IsHaveTimer("WorldBossCountDown"))
		{
			TimerManager.Destroy("WorldBossCountDown");
		}
		BossSceneMonsterCallBack -= FreshSingleMonsterState;
		WorldBossManager.QueryBossBaseInfo -= OnBossBaseInfoChange;
	}

	private void RefreshWorldBossPartInfo()
	{
		BossInfo bossInfo = WorldBossManager.curBossInfo;
		// Keeps the current icon and name while no boss info is loaded.
		if (bossInfo == null)
		{
			return;
		}
		Extensions.FindChild<UGUISprite>(btnWorldBoss, "Icon", null).spriteName = bossInfo.tplBoss.IconPath;
		Extensions.FindChild<Text>(btnWorldBoss, "BossName", null).text = TextManager.GetNameString(bossInfo.tplBoss.Name);
	}

	/// <summary>
	/// Shows tab 8 when show is true and every other tab when it is false. leftTabFunc[8] is
	/// invoked on every call, whatever the value of show. Tabs without a button are skipped.
	/// </summary>
	private void SetLeftFuncTabState(bool show)
	{
		for (int i = 0; i < leftTabs.Length; i++)
		{
			if (leftTabs[i].m_TabBtn != null)
			{
				if (i == 8)
				{
					leftTabs[8].m_TabBtn.gameObject.SetActive(show);
					leftTabFunc[8].Invoke();
				}
				else
				{
					leftTabs[i].m_TabBtn.gameObject.SetActive(!show);
				}
			}
		}
	}

	/// <summary>
	/// The single-argument form used by BossSceneMonsterCallBack, which always marks the monster as
	/// killed.
	/// </summary>
	private void FreshSingleMonsterState(int index)
	{
		FreshSingleMonsterState(index, true);
	}

	/// <summary>
	/// The monster name comes from config only for indexes 1 to 4, and the killed or go-to suffix
	/// is then appended. For example, index 2 with dead false writes the name of WorldBossMosnter2
	/// plus WorldBoss_ClickGoto to Monster2's label.
	/// </summary>
	private void FreshSingleMonsterState(int index, bool dead)
	{
		string stateText = string.Empty;
		if (index > 0 && index <= textMonsterState.Length)
		{
			stateText = TextManager.GetNameString(GameConfigManager.GetStrVal("WorldBossMosnter" + index));
		}
		if (dead)
		{
			stateText += TextManager.GetUIString("WorldBoss_Killed");
		}
		else
		{
			stateText += TextManager.GetUIString("WorldBoss_ClickGoto");
		}
		textMonsterState[index - 1].text = stateText;
	}

	/// <summary>
	/// Reads the position config for the index, so the Boss button reads WorldBossMonsterPostion0.
	/// A missing or empty entry does nothing. Otherwise the path is found in the current scene,
	/// with HangUpManager.SetHangUp passed as the callback.
	/// </summary>
	private void OnClickWorldMonsterBtn(int index)
	{
		string positionConfig = GameConfigManager.GetConfigDataById("WorldBossMonsterPostion" + index);
		if (string.IsNullOrEmpty(positionConfig))
		{
			return;
		}
		Vector3 targetPosition = UtilTools.ParseVector3(positionConfig);
		FindRoadTool.FindPath(GameSceneManager.sceneID.ToString(), targetPosition, 0f, HangUpManager.SetHangUp, null, 0f, true);
	}

	/// <summary>
	/// The info argument is not used; the refresh reads WorldBossManager.curBossInfo again.
	/// </summary>
	private void OnBossBaseInfoChange(BossInfo info)
	{
		RefreshWorldBossPartInfo();
	}
}
