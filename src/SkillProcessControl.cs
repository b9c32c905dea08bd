/*
 * Works out where a skill hit lands and how each struck object reacts. OnSkillHit takes the range
 * from an effect entry; CalculateDamage then either applies the hit straight to a given target
 * when an NPC casts, or gathers enemies in a sector, rectangle or circle, trimmed to the skill's
 * hit count. PlayObjActionDamage knocks back type-1 NPCs hit by the role and passes every live
 * target to PlayDamageAction, which picks a reaction animation from the range's attackedT and the
 * target's state. For the local role, hits are reported to the server together with Uid.
 */
using Galletro.Client.Core.Util;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkillProcessControl
{
	/// <summary>
	/// Sent as the uid of each hit report from CalculateDamage.
	/// </summary>
	private long mUid;

	public long Uid
	{
		get
		{
			return this.mUid;
		}
		set
		{
			this.mUid = value;
		}
	}

	/// <summary>
	/// Reads info.Effects[playEffectInfoIndex] before any check, so callers must pass a non-null
	/// info that has that index.
	/// </summary>
	public void OnSkillHit(CGameObject cobj, CGameObject targetObj, SkillInfo skillInfo, int hitIndex, Vector3 destPos, PlayEffectInfo info = null, int playEffectInfoIndex = 0)
	{
		SkillRangeInfo skillRange = info.Effects[playEffectInfoIndex].skillRange;
		if (skillRange != null)
		{
			this.CalculateDamage(skillRange, hitIndex, cobj, targetObj, destPos, skillInfo);
		}
	}

	/// <summary>
	/// Returns when effectInfo is null or index is past the end. A missing skill asset is logged,
	/// but damage is still calculated.
	/// </summary>
	public void OnSkillHit(CGameObject cobj, CGameObject targetObj, int index, int hitIndex, PlayEffectInfo effectInfo, Vector3 destPos)
	{
		if (effectInfo == null)
		{
			return;
		}
		int effectCount = effectInfo.Effects.Length;
		if (index >= effectCount)
		{
			return;
		}
		EffectVo effectVo = effectInfo.Effects[index];
		SkillRangeInfo skillRange = effectVo.skillRange;
		SkillInfo skillInfo = Instance.Get<SkillControl>().GetSkillInfo(effectInfo.skillId);
		if (skillRange != null)
		{
			if (skillInfo == null)
			{
				LogSystem.LogError(new object[]
				{
					"Error:Not Found Skill Asset .skillId:" + effectInfo.skillId
				});
			}
			this.CalculateDamage(skillRange, hitIndex, cobj, targetObj, destPos, skillInfo);
		}
	}

	/// <summary>
	/// Skips NPCs whose miBornState is not 0; non-NPC targets are always processed.
	/// </summary>
	public void PlayObjActionDamage(List<CGameObject> listGo, SkillInfo skillInfo, SkillRangeInfo rangeInfo, CGameObject cObj)
	{
		if (listGo == null)
		{
			return;
		}
		for (int i = 0; i < listGo.Count; i++)
		{
			CNpcObject cNpcObject = listGo[i] as CNpcObject;
			if (cNpcObject == null || cNpcObject.miBornState == 0)
			{
				this.PlayObjActionDamage(cObj, listGo[i], rangeInfo);
			}
		}
	}

	/// <summary>
	/// Knockback applies only when the role hits a type-1 NPC that has a dynamic unit. The repel
	/// point is stored in atkRepelDis so that SendMsgToServer can report it. Every live target gets
	/// the damage reaction, even with a null rangeInfo.
	/// </summary>
	public void PlayObjActionDamage(CGameObject cObj, CGameObject bcObj, SkillRangeInfo rangeInfo)
	{
		if (bcObj != null && !bcObj.Dead)
		{
			if (rangeInfo != null)
			{
				if (bcObj is CNpcObject)
				{
					CNpcObject cNpcObject = bcObj as CNpcObject;
					if (cNpcObject != null && cNpcObject.mNpcInfo != null && cObj is CRoleObject && cNpcObject.mNpcInfo.NpcType == 1 && cNpcObject.mDynamicUnit != null)
					{
						Vector3 repelDist = this.GetRepelDist(rangeInfo.attackedDistance, cNpcObject, cObj);
						cNpcObject.mDynamicUnit.Stop();
						cNpcObject.mDynamicUnit.moving = false;
						// A time of 0 uses a fixed speed of 15; otherwise speed is |distance| /
						// time, so 3 units over 0.5 seconds gives 6.
						if (rangeInfo.time == 0f)
						{
							cNpcObject.mBeReachSpeed = 15f;
						}
						else
						{
							cNpcObject.mBeReachSpeed = Mathf.Abs(rangeInfo.attackedDistance) / rangeInfo.time;
						}
						cNpcObject.mDynamicUnit.MoveToPos(repelDist, cNpcObject.mBeReachSpeed);
						cNpcObject.atkRepelDis = repelDist;
					}
				}
			}
			this.PlayDamageEffect(bcObj, cObj, rangeInfo);
		}
	}

	public void PlayDamageEffect(CGameObject cObj, CGameObject attackerObj, SkillRangeInfo rangeInfo)
	{
		this.PlayDamageAction(cObj, attackerObj, rangeInfo);
	}

	public void PlayDamageAction(CGameObject cObj, CGameObject attackerObj, SkillRangeInfo rangeInfo)
	{
		if (cObj == null || cObj.mDynamicUnit == null)
		{
			return;
		}
		// With no range info, the reaction starts as None and action stays 0.
		AttackedEffT attackedEffT = (rangeInfo != null) ? (AttackedEffT)rangeInfo.attackedT : AttackedEffT.None;
		bool isNpc = cObj is CNpcObject;
		bool isBattleNpc = false;
		// NPCs with the BattleNpc script follow the player rules below instead of the NPC rules.
		if (isNpc && (cObj as CNpcObject).mstrScript.Equals("BattleNpc"))
		{
			isBattleNpc = true;
			isNpc = false;
		}
		bool isPlayer = cObj is CPlayerObject;
		bool isRole = cObj is CRoleObject;
		bool isOnMount = cObj.isOnMount;
		// On the first hit this only adds ObjectFlash; later hits call Flash on the existing
		// component.
		if (cObj.mFBX != null)
		{
			ObjectFlash objectFlash = cObj.mFBX.GetComponent<ObjectFlash>();
			if (objectFlash == null)
			{
				cObj.mFBX.AddComponent<ObjectFlash>();
			}
			else
			{
				objectFlash.Flash();
			}
		}
		int action = 0;
		if (rangeInfo != null)
		{
			if (isNpc)
			{
				CNpcObject cNpcObject = cObj as CNpcObject;
				// NPC types 3 and 2, and any NPC in a SingleCampBattleScene, get no reaction, and
				// a recovering one returns at once. Other NPCs switch to Float only when playing
				// Fly or Float with bFloat set.
				if (cNpcObject.mNpcInfo.NpcType == 3 || cNpcObject.mNpcInfo.NpcType == 2 || GameSceneManager.GetSceneMode() == SceneMode.SingleCampBattleScene)
				{
					if (cObj.bHitRecover)
					{
						return;
					}
					attackedEffT = AttackedEffT.None;
				}
				else if (cObj.IsPlayingAnimState("Fly") || cObj.IsPlayingAnimState("Float"))
				{
					if (cObj.bFloat)
					{
						attackedEffT = AttackedEffT.Float;
					}
				}
			}
			else if (isPlayer || isRole || isBattleNpc)
			{
				// A role ignores hits from its own partner. Any target still in hit recovery
				// ignores hits.
				if (isRole && ((CRoleObject)cObj).mPartner == attackerObj)
				{
					return;
				}
				if (cObj.bHitRecover)
				{
					return;
				}
				// Unless the range forces its effect outside SingleCampBattleScene, the reaction
				// becomes Normal. It drops to None while the target is casting, jump-flying, hung
				// up, mounted, escorting or playing a MoveTag animation.
				if (!rangeInfo.bForcePlayEffect || GameSceneManager.GetSceneMode() == SceneMode.SingleCampBattleScene)
				{
					attackedEffT = AttackedEffT.Normal;
					if (isRole || isPlayer)
					{
						if (isRole)
						{
							ObjectManager.mRole.BreakCaiJi(true);
						}
						if (cObj.IsPlaySkill || cObj.bJumpFly || HangUpManager.Hangup || isOnMount || cObj.isOnEscort)
						{
							attackedEffT = AttackedEffT.None;
						}
						if (cObj.ap != null && cObj.ap.IsPlayingAnimTag("MoveTag"))
						{
							attackedEffT = AttackedEffT.None;
						}
					}
				}
				// Against a player, role or BattleNpc attacker, this overrides everything above:
				// the reaction is None when GaintVal is positive, and the range's own attackedT
				// otherwise.
				if (attackerObj is CPlayerObject || attackerObj is CRoleObject || (attackerObj is CNpcObject && ((CNpcObject)attackerObj).mstrScript.Equals("BattleNpc")))
				{
					int giantVal = 0;
					cObj.mDataObject.QueryPropInt("GaintVal", ref giantVal);
					if (giantVal > 0)
					{
						attackedEffT = AttackedEffT.None;
					}
					else
					{
						attackedEffT = (AttackedEffT)rangeInfo.attackedT;
					}
				}
			}
			// Any reaction above None interrupts the target's current skill and dismounts it.
			if (attackedEffT > AttackedEffT.None)
			{
				if (cObj.frameEvt != null)
				{
					cObj.frameEvt.BreakCurrentSkill();
				}
				if (cObj.isOnMount || cObj.isOnEscort)
				{
					cObj.DownMount(true);
				}
			}
			// HitFly, HitDown and Float set bHitRecover, which makes the early returns above skip
			// further hits. ConvoyNpc-script NPCs take a plain damage reaction instead of flying.
			// Any other value, None included, returns without an animation or hit effect.
			switch (attackedEffT)
			{
			case AttackedEffT.Normal:
			case AttackedEffT.HitBack:
				action = ActionName.AC_DAMAGE;
				break;
			case AttackedEffT.HitFly:
				if (cObj is CNpcObject && "ConvoyNpc".Equals(((CNpcObject)cObj).mNpcInfo.Script))
				{
					action = ActionName.AC_DAMAGE;
				}
				else
				{
					action = ActionName.AC_Fly;
				}
				cObj.bHitRecover = true;
				break;
			case AttackedEffT.HitDown:
				action = ActionName.AC_Down;
				cObj.bHitRecover = true;
				break;
			case AttackedEffT.Float:
				action = ActionName.AC_Float;
				cObj.bHitRecover = true;
				break;
			case AttackedEffT.Hit_Left:
				action = ActionName.AC_Hit_Left;
				break;
			case AttackedEffT.Hit_Right:
				action = ActionName.AC_Hit_Right;
				break;
			default:
				return;
			}
		}
		// Switches to battle idle and run animations unless the target is fast-running, mounted or
		// escorting.
		if (cObj.runT != RunType.FastRun && !isOnMount && !cObj.isOnEscort)
		{
			cObj.AnimatorStateChange(IdleType.BattleIdle, RunType.BattleRun);
		}
		cObj.DoAction(action);
		// The shared hit effect plays only while no sequence is running.
		if (!Instance.Get<SequenceControl>().isTotlePlaying)
		{
			PlayEffectContorl playEffectContorl = Instance.Get<PlayEffectContorl>();
			if (playEffectContorl != null)
			{
				PlayEffectInfo effectInfo = playEffectContorl.GetEffectInfo("M4100001Hit");
				playEffectContorl.OnPlayEffect(0, effectInfo, cObj, null);
			}
		}
	}

	/// <summary>
	/// Pushes the target dist along the line from attacker to target; attacker (0,0,0), target
	/// (3,0,4) and dist 2 give (4.2,0,5.6). A negative dist pulls the target toward the attacker.
	/// </summary>
	public Vector3 GetRepelDist(float dist, CGameObject bcObj, CGameObject cObj)
	{
		if (cObj == null && bcObj == null)
		{
			return bcObj.Position;
		}
		Vector3 direction = bcObj.Position - cObj.Position;
		Vector3 repelOffset = direction.normalized * dist;
		return bcObj.Position + repelOffset;
	}

	/// <summary>
	/// Type-1 NPCs are sent with ID, repel X and Z, and speed; all other targets are sent with ID
	/// only. Null entries go out with an empty ident. When multiple is false both counts are 0, and
	/// otherwise listGo must be non-null.
	/// </summary>
	public void SendMsgToServer(string skillID, long uid, int hitNum, List<CGameObject> listGo, CGameObject cObj = null, bool multiple = true)
	{
		VarList repelTargets = VarList.GetVarList();
		VarList otherTargets = VarList.GetVarList();
		int repelCount = 0;
		int otherCount = 0;
		if (multiple)
		{
			for (int i = 0; i < listGo.Count; i++)
			{
				string strVal = string.Empty;
				if (listGo[i] != null)
				{
					strVal = listGo[i].mstrIdent;
				}
				if (listGo[i] is CNpcObject && (listGo[i] as CNpcObject).mNpcInfo.NpcType == 1)
				{
					CNpcObject cNpcObject = (CNpcObject)listGo[i];
					repelTargets.AddObject(ObjectID.FromString(strVal));
					repelTargets.AddFloat(cNpcObject.atkRepelDis.x);
					repelTargets.AddFloat(cNpcObject.atkRepelDis.z);
					repelTargets.AddFloat(cNpcObject.mBeReachSpeed);
					repelCount++;
				}
				else
				{
					otherTargets.AddObject(ObjectID.FromString(strVal));
					otherCount++;
				}
			}
		}
		// The hit index is sent one-based, so hitNum 0 is reported as 1.
		GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_USE_SKILL_BY_CLIENT, new object[]
		{
			skillID,
			uid,
			hitNum + 1,
			otherCount,
			otherTargets,
			repelCount,
			repelTargets
		});
		// The pooled lists are returned only after sending.
		repelTargets.Collect();
		otherTargets.Collect();
	}

	private void CalculateDamage(SkillRangeInfo sRangeInfo, int index, CGameObject cobj, CGameObject targetObj, Vector3 casterPos, SkillInfo skillInfo)
	{
		// An NPC caster with an explicit target hits only that target, with no area search and no
		// report.
		if (targetObj != null && cobj is CNpcObject)
		{
			this.PlayObjActionDamage(cobj, targetObj, sRangeInfo);
			return;
		}
		// The role's hit is reported by its skill's ID, so a skill with no asset goes no further.
		if (skillInfo == null && cobj is CRoleObject)
		{
			return;
		}
		// The area is measured from casterPos, facing the caster's Forward.
		List<CGameObject> skillTarget = this.GetSkillTarget(sRangeInfo, casterPos, cobj.Forward, skillInfo, cobj);
		this.PlayObjActionDamage(skillTarget, skillInfo, sRangeInfo, cobj);
		if (cobj is CRoleObject)
		{
			// Only the role reports hits. The hit sound plays only when at least one target was
			// found.
			this.SendMsgToServer(skillInfo.ID, this.mUid, index, skillTarget, null, skillTarget != null);
			if (skillTarget != null && skillTarget.Count > 0)
			{
				Instance.Get<PlayEffectContorl>().PlaySound(cobj, "4100015", true);
			}
		}
	}

	/// <summary>
	/// Dispatches on the range type and returns null for any other type. The result keeps the first
	/// iHitCount entries in enemy-list order: five found with iHitCount 3 keeps the first three.
	/// </summary>
	public List<CGameObject> GetSkillTarget(SkillRangeInfo sRange, Vector3 casterPos, Vector3 casterForward, SkillInfo skillInfo, CGameObject cObj)
	{
		if (sRange == null)
		{
			return null;
		}
		List<CGameObject> list = null;
		HitRangT strHitRangeType = sRange.strHitRangeType;
		if (strHitRangeType != HitRangT.ForCircular)
		{
			if (strHitRangeType != HitRangT.ForRectRange)
			{
				if (strHitRangeType == HitRangT.ForCircleRadius)
				{
					list = this.GetCricleInCricle(sRange, casterPos, skillInfo, cObj);
				}
			}
			else
			{
				list = this.GetCricleInRectangle(sRange, skillInfo, cObj);
			}
		}
		else
		{
			list = this.GetCricleInSector(sRange, skillInfo, casterPos, casterForward, cObj);
		}
		if (skillInfo != null)
		{
			if (list != null)
			{
				if (list.Count > skillInfo.iHitCount)
				{
					list = list.GetRange(0, skillInfo.iHitCount);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// The sector test uses a point fDistance ahead along the caster's forward and each enemy's
	/// collision size. Enemies 3.5 or more units above or below the caster are skipped.
	/// </summary>
	private List<CGameObject> GetCricleInSector(SkillRangeInfo sRange, SkillInfo skillInfo, Vector3 currentPos, Vector3 currentForward, CGameObject currentObj)
	{
		List<CGameObject> enemyList = SkillDetermination.GetEnemyList(currentObj);
		if (enemyList == null)
		{
			return null;
		}
		List<CGameObject> list = new List<CGameObject>();
		if (sRange == null)
		{
			return list;
		}
		Vector3 targetPos = currentPos + sRange.HitRangeCylinder.fDistance * currentForward;
		for (int i = 0; i < enemyList.Count; i++)
		{
			CGameObject cGameObject = enemyList[i];
			float heightDiff = Mathf.Abs(cGameObject.Position.y - currentObj.Position.y);
			bool closeInHeight = heightDiff < 3.5f;
			if (cGameObject != null && closeInHeight)
			{
				Vector3 position = enemyList[i].Position;
				if (cGameObject.mDynamicUnit != null && ShapeCollision.CheckCricleInSector(currentPos, targetPos, currentForward, position, cGameObject.mDynamicUnit.collisionSize, sRange.HitRangeCylinder))
				{
					list.Add(cGameObject);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// The rectangle is centred fDistance ahead, with its axis being forward flattened onto XZ and
	/// its size taken from iWidth and iHeight. Each enemy is tested as a circle of its collision
	/// size, with the same 3.5-unit height limit.
	/// </summary>
	private List<CGameObject> GetCricleInRectangle(SkillRangeInfo sRange, SkillInfo skillInfo, CGameObject currentObj)
	{
		List<CGameObject> enemyList = SkillDetermination.GetEnemyList(currentObj);
		if (enemyList == null)
		{
			return null;
		}
		Vector3 position = currentObj.Position;
		List<CGameObject> list = new List<CGameObject>();
		if (sRange == null)
		{
			return list;
		}
		Vector3 forward = currentObj.Forward;
		Vector3 rectCenter = position + forward * sRange.HitRangeRectangular.fDistance;
		forward.y = 0f;
		forward.Normalize();
		Vector2 center = Vector2.zero;
		center.x = rectCenter.x;
		center.y = rectCenter.z;
		Vector2 axis = Vector2.zero;
		axis.x = forward.x;
		axis.y = forward.z;
		Rectangle2D rectangle = new Rectangle2D(center, axis, (float)sRange.HitRangeRectangular.iWidth, (float)sRange.HitRangeRectangular.iHeight);
		for (int i = 0; i < enemyList.Count; i++)
		{
			CGameObject cGameObject = enemyList[i];
			float heightDiff = Mathf.Abs(cGameObject.Position.y - currentObj.Position.y);
			bool closeInHeight = heightDiff < 3.5f;
			if (cGameObject != null && closeInHeight)
			{
				Vector3 targetPos = cGameObject.Position;
				if (cGameObject.mDynamicUnit != null)
				{
					Vector2 targetCenter = Vector2.zero;
					targetCenter.x = targetPos.x;
					targetCenter.y = targetPos.z;
					Cricle2D c = new Cricle2D(targetCenter, cGameObject.mDynamicUnit.collisionSize);
					if (ShapeCollision.CheckCricleInRectangle(c, rectangle))
					{
						list.Add(cGameObject);
					}
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Compares XZ distances only against iHitRangePosCylinder, ignoring height and target size.
	/// Unlike the other shapes, it does not require a dynamic unit.
	/// </summary>
	private List<CGameObject> GetCricleInCricle(SkillRangeInfo sRange, Vector3 casterPos, SkillInfo skillInfo, CGameObject cObj = null)
	{
		List<CGameObject> enemyList = SkillDetermination.GetEnemyList(cObj);
		if (enemyList == null)
		{
			return null;
		}
		List<CGameObject> list = new List<CGameObject>();
		for (int i = 0; i < enemyList.Count; i++)
		{
			CGameObject cGameObject = enemyList[i];
			if (cGameObject != null)
			{
				Vector3 position = enemyList[i].Position;
				Vector2 targetPoint = Vector2.zero;
				targetPoint.x = position.x;
				targetPoint.y = position.z;
				Vector2 casterPoint = Vector2.zero;
				casterPoint.x = casterPos.x;
				casterPoint.y = casterPos.z;
				if (ShapeCollision.CheckPointToPointLessDist(targetPoint, casterPoint, (float)sRange.iHitRangePosCylinder))
				{
					list.Add(cGameObject);
				}
			}
		}
		return list;
	}
}
