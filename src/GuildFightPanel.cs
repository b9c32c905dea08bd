/*
 * Drives the guild cross-fight window. A row of tab buttons each opens a sub-panel in the lower
 * area, and a lock strip shows who holds the team-adjust lock along with a countdown. OpenSubUI
 * builds each sub-panel the first time it is needed, caches it in subUIStates by its SubUIType
 * value, and OnClose closes and drops them all. While the window is open, the panel listens to the
 * role's match-state and lock-adjust callbacks. On each one it rebuilds the lock strip and call
 * button from the role's guild position, enrollment status and lock holder. Registration in OnOpen
 * and removal in OnClose must stay paired so the handlers do not outlive the window.
 */
using DG.Tweening;
using LH;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Galletro.Client.Core;
using Galletro.Client.Core.Common;
using Galletro.Protocol;
using Galletro.Protocol.HorizonGVG;


public class GuildFightPanel : PanelLogic
{
	/// <summary>
	/// The numeric values double as indices into subUIStates, so the array must have one slot for
	/// each value up to the highest, GloryAuraInfo at 6.
	/// </summary>
	public enum SubUIType
	{
		BaseInfo = 0,
		TeamInfo = 1,
		IntroduceInfo = 2,
		CourtInfo = 3,
		ChooseTeam = 4,
		CallMembers = 5,
		GloryAuraInfo = 6,
	};

	/// <summary>
	/// Holds the actions returned by BindTab for the tabs built in BindTabs; OnOpen calls entry 0
	/// to select the first tab.
	/// </summary>
	private List<Action> tabActions;
	private Button btnLock;
	private GameObject lockPart;

	private Text textTimeDown;
	private Text textLockState;
	private Button btnCall;

	public SubPanelLogic[] subUIStates;

	public GuildFightPanel() : base("GuildFightPanel")
	{ }

	protected override void OnInit()
	{
		base.OnInit();

		subUIStates = new SubPanelLogic[6];
		tabActions = BindTabs();

		// The lock button, countdown, lock-state text and call button are all looked up under this
		// one child, so hiding lockPart hides all of them together.
		lockPart = this.gameObject.FindChild("Root/BG/Up/LockPart");
		btnLock = lockPart.FindChild<Button>("Lock");
		textTimeDown = lockPart.FindChild< Text>("TimeDown");
		textLockState = lockPart.FindChild<Text>("LockState");
		btnCall = lockPart.FindChild<Button>("BtnCall");


		BindButton("CloseBtn", HideSelf, UIBase.ButtonAniType.shake);
		BindButton(btnLock, OnClickLockBtn, UIBase.ButtonAniType.shake);

	}


	protected override void OnOpen(object[] showParams)
	{
		base.OnOpen(showParams);

		// The array is rebuilt on each open because OnClose sets it to null; sizing it from the
		// enum gives one slot per SubUIType.
		subUIStates = new SubPanelLogic[Enum.GetValues(typeof(SubUIType)).Length];
		// Runs the first tab's action, whose toggle opens the BaseInfo sub-panel, so the window
		// always starts on match info.
		tabActions[0]();

		RegistPanelCallBack();
	}

	protected override void OnClose(bool pushSelf)
	{
		base.OnClose(pushSelf);

		// Only sub-panels that were actually opened have a filled slot; null slots are skipped.
		for (int i = 0; i < subUIStates.Length; ++i)
		{
			if (subUIStates[i] != null)
			{
				subUIStates[i].Close();
			}
		}
		subUIStates = null;

		UnRegistPanelCallBack();
		// Stops the lock countdown so its callback no longer writes to textTimeDown after the
		// window closes.
		TimerManager.Destroy("GCFTeamLock");
	}

	/// <summary>
	/// Timer callback for the "GCFTeamLock" key: count is the remaining seconds, formatted by
	/// ConverLocSecsToTime into the countdown text.
	/// </summary>
	private void GCFTeamLockTimeDown(int count, params object[] args)
	{
		BindText(textTimeDown, UtilTools.ConverLocSecsToTime((long)count));
	}

	public void UpdateCallRightPart()
	{
		if (ObjectManager.mRole == null)
			return;

		// Positions are compared numerically against the configured GCFLockAdjustPos threshold; a
		// position equal to the threshold still passes.
		int positionNum = ObjectManager.mRole.GetGuildCrossConst(GuildCrossConsts.GCFLockAdjustPos);
		if (ObjectManager.mRole.miGuildPosition > positionNum) //行会权限低的不显示按钮
		{
			btnCall.gameObject.SetActive(false);
			return;
		}

		GuildMemberData gmd = ObjectManager.mRole.guildMemberData;
		if (gmd.enrollmentStatus == 2)//参战状态显示按钮
		{
			btnCall.gameObject.SetActive(true);
		}
		else
		{
			btnCall.gameObject.SetActive(false);
		}
	}

	public void UpdateLockState()
	{
		if (ObjectManager.mRole == null)
			return;

		int positionNum = ObjectManager.mRole.GetGuildCrossConst(GuildCrossConsts.GCFLockAdjustPos);
		if (ObjectManager.mRole.miGuildPosition > positionNum)//行会权限低的不显示锁定信息
		{
			lockPart.gameObject.SetActive(false);
			return;
		}

		GuildMemberData gmd = ObjectManager.mRole.guildMemberData;
		if (gmd.enrollmentStatus == 2)//参战状态显示按钮
		{
			lockPart.gameObject.SetActive(true);
			// A null or empty lockPeopleName means nobody holds the lock, so the unassigned tip is
			// shown; otherwise the holder's name fills the second tip's format slot.
			if (string.IsNullOrEmpty(ObjectManager.mRole.lockPeopleName))
			{
				BindText(textLockState, TextManager.GetUIString("GuildCrossFight_Assigned_Tips1"));
			}
			else
			{
				BindText(textLockState, string.Format(TextManager.GetUIString("GuildCrossFight_Assigned_Tips2"), ObjectManager.mRole.lockPeopleName));
			}

			long curTime = UtilTools.GetTotleSeconds();
			// Remaining lock time is derived from when the server value was saved: saveTime 1000,
			// remainSeconds 300 and a current time of 1100 give 200 seconds left.
			long time = (gmd.saveTime + gmd.remainSeconds - curTime);
			// The previous countdown is destroyed first so repeated pushes never run two timers
			// under one key; when time is zero or negative no new timer starts and the countdown
			// text keeps its last value.
			TimerManager.Destroy("GCFTeamLock");
			if (time > 0)
			{
				TimerManager.AddTimerCount("GCFTeamLock", time, GCFTeamLockTimeDown);
			}
		}
		else
		{
			lockPart.gameObject.SetActive(false);
		}
	}
	#region 功能函数
	/// <summary>
	/// Builds only four tabs; ChooseTeam, CallMembers and GloryAuraInfo have no tab here and open
	/// only through calls to the public OpenSubUI.
	/// </summary>
	private List<Action> BindTabs()
	{
		ToggleTab[] tabs = {
        new ToggleTab() {
            m_TabBtn = this.gameObject.FindChild<Button>("Root/BG/Up/TabMatchInfo"),
            m_ActiveObj = this.gameObject.FindChild("BG/Down/BaseInfoPanel"),
            m_ToggleAction = () => OpenSubUI(SubUIType.BaseInfo)
        },
        new ToggleTab() {
            m_TabBtn = this.gameObject.FindChild<Button>("Root/BG/Up/TabGroupInfo"),
            m_ActiveObj = this.gameObject.FindChild("BG/Down/TeamInfoPanel"),
            m_ToggleAction = () =>  OpenSubUI(SubUIType.TeamInfo)
        },
        new ToggleTab() {
            m_TabBtn = this.gameObject.FindChild<Button>("Root/BG/Up/TabIntroduceInfo"),
            m_ActiveObj = this.gameObject.FindChild("BG/Down/IntroduceInfoPanel"),
            m_ToggleAction = () => OpenSubUI(SubUIType.IntroduceInfo)
        },
        new ToggleTab() {
            m_TabBtn = this.gameObject.FindChild<Button>("Root/BG/Up/TabCourtInfo"),
            m_ActiveObj = this.gameObject.FindChild("BG/Down/CourtInfoPanel"),
            m_ToggleAction = () => OpenSubUI(SubUIType.CourtInfo)
        }
    };
		return BindTab(tabs);
	}

	/// <summary>
	/// Sends a lock request. If the role itself holds the lock, request 0 releases it; if another
	/// member holds it, only a notice naming that member is shown; if nobody holds it, request 1
	/// claims it. Nothing on screen changes here; the strip updates only when OnCrossIsLockAdjust
	/// or OnMatchStatePush runs.
	/// </summary>
	private void OnClickLockBtn()
	{
		if (ObjectManager.mRole == null)
			return;

		string lockName = ObjectManager.mRole.lockPeopleName;
		if (!string.IsNullOrEmpty(lockName))
		{
            // 是自己就解锁，和标签页还有点不一样，就是不管当前什么状态都能解锁掉
			if (lockName.Equals(ObjectManager.mRole.Name))
			{
                MessageHandler.OnLogicRequestGFCLockAdjust(0);
			}
			else
			{
				SystemText.ShowNoneSystemText(string.Format(TextManager.GetUIString("GuildCrossFightLocked"), lockName), true);
			}
		}
		else
		{
            MessageHandler.OnLogicRequestGFCLockAdjust(1);
        }
    }
    #endregion

    #region 辅助函数
    /// <summary>
    /// On first use, creates the sub-panel by adding its component to a fixed child object and
    /// calling Init, then caches it in subUIStates. BaseInfo, TeamInfo, IntroduceInfo and
    /// ChooseTeam also get a back-reference to this panel; CourtInfo, CallMembers and GloryAuraInfo
    /// do not.
    /// </summary>
    public void OpenSubUI(SubUIType type, params object[] args)
	{
		if (subUIStates[(int)type] == null)
		{
			switch (type)
			{
				case SubUIType.BaseInfo: // 比赛信息
					SubBaseInfoPanel bip = this.gameObject.FindChild("BG/Down/BaseInfoPanel").AddComponent<SubBaseInfoPanel>();
					bip.Init();
					// The back-reference is set after Init, so code run inside Init cannot rely on
					// guildFightPanel.
					bip.guildFightPanel = this;
					subUIStates[(int)SubUIType.BaseInfo] = bip;
					break;

				case SubUIType.TeamInfo:
					SubTeamInfoPanel sop = this.gameObject.FindChild("BG/Down/TeamInfoPanel").AddComponent<SubTeamInfoPanel>();
					sop.Init();
					sop.guildFightPanel = this;
					subUIStates[(int)SubUIType.TeamInfo] = sop;
					break;

				case SubUIType.CourtInfo:
					SubCourtInfoPanel cip = this.gameObject.FindChild("BG/Down/CourtInfoPanel").AddComponent<SubCourtInfoPanel>();
					cip.Init();
					subUIStates[(int)SubUIType.CourtInfo] = cip;
					break;

				case SubUIType.IntroduceInfo:
					SubIntroduceInfoPanel iip = this.gameObject.FindChild("BG/Down/IntroduceInfoPanel").AddComponent<SubIntroduceInfoPanel>();
					iip.Init();
					iip.guildFightPanel = this;
					subUIStates[(int)SubUIType.IntroduceInfo] = iip;
					break;

				case SubUIType.ChooseTeam: // 选择队伍
					SubChooseTeamPanel sctp = this.gameObject.FindChild("ExtraPanel/ChooseTeamPanel").AddComponent<SubChooseTeamPanel>();
					sctp.Init();
					sctp.guildFightPanel = this;
					subUIStates[(int)SubUIType.ChooseTeam] = sctp;
					break;

				case SubUIType.CallMembers: // 召集成员
					SubCallMemberPanel scmp = this.gameObject.FindChild("ExtraPanel/CallMemberPanel").AddComponent<SubCallMemberPanel>();
					scmp.Init();
					subUIStates[(int)SubUIType.CallMembers] = scmp;
					break;

                case SubUIType.GloryAuraInfo: // 荣耀光环选择
                    SubGloryAuraInfoPanel sgaip = this.gameObject.FindChild("ExtraPanel/GloryAuraInfoPanel").AddComponent<SubGloryAuraInfoPanel>();
                    sgaip.Init();
                    subUIStates[(int)SubUIType.GloryAuraInfo] = sgaip;
                    break;
			}
		}
		// Open runs on every call, including for a cached panel, so new args also reach an
		// existing instance.
		subUIStates[(int)type].Open(args);
	}

	/// <summary>
	/// Dereferences ObjectManager.mRole with no null check, so the role must exist when the window
	/// opens.
	/// </summary>
	private void RegistPanelCallBack()
	{
		ObjectManager.mRole.GCFStatePushCallBack.AppendCalls(OnMatchStatePush);
		ObjectManager.mRole.GCFIsLockAdjust.AppendCalls(OnCrossIsLockAdjust);
	}

	private void UnRegistPanelCallBack()
	{
		ObjectManager.mRole.GCFStatePushCallBack.RemoveCalls(OnMatchStatePush);
		ObjectManager.mRole.GCFIsLockAdjust.RemoveCalls(OnCrossIsLockAdjust);
	}

	/// <summary>
	/// A match-state push can change both the enrollment status and the lock, so both the lock
	/// strip and the call button are rebuilt.
	/// </summary>
	private void OnMatchStatePush(params object[] args)
	{
		UpdateLockState();
		UpdateCallRightPart();
	}

	/// <summary>
	/// A lock change affects only the lock strip, so the call button is left unchanged.
	/// </summary>
	private void OnCrossIsLockAdjust(params object[] args)
	{
		UpdateLockState();
	}
    #endregion
}
