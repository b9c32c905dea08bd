/*
 * Lets a mount carry several riders, each pinned to a seat point under the mount's transform.
 * SyncRidePosForRoleModle registers a rider and its seat, then calls UpMountEnd to set the rider's
 * animator state. Each UpdateRoleRidePoint call moves every rider's model onto its seat and keeps
 * its idle and run ints equal to the seat's stored values. UpdateSeats re-applies those values on
 * every tenth call, and DownMount removes the rider and restores normal movement.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public class HorseVanBehavior : MountBehaviour
{
	public class HorseVanData
	{
		public Transform fbxPoint;

		public int idleType;

		public int runType;
	}

	/// <summary>
	/// Maps each rider to its seat. Entries are added by SyncRidePosForRoleModle and removed by
	/// DownMount.
	/// </summary>
	private DictionaryEx<CGameObject, HorseVanBehavior.HorseVanData> mfbxs = new DictionaryEx<CGameObject, HorseVanBehavior.HorseVanData>();

	public List<CGameObject> mCacheFbxs = new List<CGameObject>();

	/// <summary>
	/// Starts at 10, so the first call refreshes seats at once. The count then resets to 0, and the
	/// tenth call after that refreshes again.
	/// </summary>
	private int tick = 10;

	private void OnDestroy()
	{
		this.mfbxs.Clear();
		this.mfbxs = null;
	}

	protected override void UpdateRoleRidePoint()
	{
		this.tick++;
		if (this.tick >= 10)
		{
			this.UpdateSeats();
			this.tick = 0;
		}
		foreach (KeyValuePair<CGameObject, HorseVanBehavior.HorseVanData> entry in this.mfbxs)
		{
			CGameObject passenger = entry.Key;
			HorseVanBehavior.HorseVanData seat = entry.Value;
			if (passenger != null && !(passenger.mFBX == null) && seat != null)
			{
				passenger.mFBX.transform.position = seat.fbxPoint.position;
				// PlayAnim is called only when an animator int differs from the seat value, not on
				// every call.
				if (passenger.ap != null && (passenger.ap.GetInt(ActionName.AC_IdleT) != seat.idleType || passenger.ap.GetInt(ActionName.AC_RunT) != seat.runType))
				{
					passenger.ap.PlayAnim(ActionName.AC_IdleT, AnimatorControllerParameterType.Int, seat.idleType);
					passenger.ap.PlayAnim(ActionName.AC_RunT, AnimatorControllerParameterType.Int, seat.runType);
				}
			}
		}
	}

	public override void PlayAnim(int animHash, [Optional, DefaultParameterValue(AnimatorControllerParameterType.Trigger)] AnimatorControllerParameterType type, bool val = false)
	{
	}

	public override void UpMountStart(CGameObject cObj, bool immediately = false)
	{
		// The rider is stored in cObj even when it is null. The ready animation plays only if it
		// has a model.
		this.cObj = cObj;
		if (cObj != null && cObj.mFBX != null)
		{
			cObj.DoAction(ActionName.AC_ReadyRide1);
		}
	}

	private void UpdateSeats()
	{
		foreach (KeyValuePair<CGameObject, HorseVanBehavior.HorseVanData> entry in this.mfbxs)
		{
			CGameObject passenger = entry.Key;
			if (passenger.IsEscortLeader())
			{
				passenger.AnimatorStateChange(IdleType.SitLeader, RunType.SitRunLeader);
				// UpdateRoleRidePoint compares these seat values with AC_IdleT and AC_RunT. The
				// branches match UpMountEnd: leader 3/4, member 4/5, any other rider 1/1.
				entry.Value.idleType = 3;
				entry.Value.runType = 4;
			}
			else if (passenger.IsEscortMumber())
			{
				passenger.AnimatorStateChange(IdleType.SitMumber, RunType.SitRunMumber);
				entry.Value.idleType = 4;
				entry.Value.runType = 5;
			}
			else
			{
				passenger.AnimatorStateChange(IdleType.RideIdle, RunType.RideRun);
				entry.Value.idleType = 1;
				entry.Value.runType = 1;
			}
		}
	}

	protected override void UpMountEnd(CGameObject obj)
	{
		HorseVanBehavior.HorseVanData horseVanData = null;
		// Does nothing for riders that are not in mfbxs, so SyncRidePosForRoleModle must register
		// the rider first.
		if (!this.mfbxs.TryGetValue(obj, out horseVanData))
		{
			return;
		}
		if (obj.IsEscortLeader())
		{
			obj.AnimatorStateChange(IdleType.SitLeader, RunType.SitRunLeader);
			horseVanData.idleType = 3;
			horseVanData.runType = 4;
		}
		else if (obj.IsEscortMumber())
		{
			obj.AnimatorStateChange(IdleType.SitMumber, RunType.SitRunMumber);
			horseVanData.idleType = 4;
			horseVanData.runType = 5;
		}
		else
		{
			obj.AnimatorStateChange(IdleType.RideIdle, RunType.RideRun);
			horseVanData.idleType = 1;
			horseVanData.runType = 1;
			// Of all the branches, only a non-escort rider that is a CRoleObject starts its escort
			// task.
			if (obj is CRoleObject)
			{
				((CRoleObject)obj).DoEscortTask();
			}
		}
		obj.ResetHeadPoint(true);
		if (obj.mDynamicUnit != null)
		{
			obj.mDynamicUnit.isRideMount = true;
		}
		base.RunEffect(obj, false);
	}

	public override void DownMount(CGameObject mCObj, bool immediately = false)
	{
		if (mCObj != null && mCObj.mFBX != null && mCObj.mDynamicUnit != null)
		{
			// Removing the entry stops UpdateRoleRidePoint from moving this rider's model.
			this.mfbxs.Remove(mCObj);
			mCObj.mstrAssembleMountSkin = string.Empty;
			mCObj.mDynamicUnit.isRideMount = false;
			mCObj.mDynamicUnit.UpdateRotationX(true);
			mCObj.ResetHeadPoint(false);
			this.bSyncRidePos = false;
			base.RunEffect(mCObj, true);
			// Resets the model's local pose, because while seated its world position was set
			// directly each frame.
			mCObj.mFBX.transform.localPosition = Vector3.zero;
			mCObj.mFBX.transform.localRotation = Quaternion.identity;
			mCObj.AnimatorStateChange(IdleType.NormalIdle, RunType.NormalRun);
			base.ShowRightBottomPanel(mCObj, true, false);
		}
	}

	public override void SyncRidePosForRoleModle(CGameObject obj)
	{
		if (obj == null || obj.mFBX == null)
		{
			return;
		}
		if (obj.linkNPC != null && obj is CRoleObject)
		{
			PlayerMainPanel playerMainPanel = ObjectManager.mRole.mPlayerMainPanel;
			if (playerMainPanel != null)
			{
				// The second argument is true unless the rider is an escort member.
				playerMainPanel.SetEscortSkillState(true, !obj.IsEscortMumber());
				playerMainPanel.SetSkillBtnState(false);
			}
		}
		obj.JoyControl = true;
		string escortRidePoint = obj.GetEscortRidePoint();
		// Only the first sync creates a seat. Later calls reuse it and just re-run UpMountEnd.
		if (!this.mfbxs.ContainsKey(obj))
		{
			HorseVanBehavior.HorseVanData horseVanData = new HorseVanBehavior.HorseVanData();
			horseVanData.fbxPoint = base.transform.FindRecursively(escortRidePoint);
			this.mfbxs.Add(obj, horseVanData);
			this.mCacheFbxs.Add(obj);
		}
		this.UpMountEnd(obj);
	}
}
