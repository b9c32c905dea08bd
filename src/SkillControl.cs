/*
 * Keeps the client's skill table, keyed by skill ID and filled once from the "Skill" table
 * resource after Start, and turns the local role's skill requests into effects, lock-on targeting
 * and USE_SKILL messages to the server. Static helpers map a skill ID to its cooldown category and
 * read remaining or total cooldown from the role's skillCDData record. Cooldown changes come back
 * through OnCDInfoChanged once AddEventListener has registered it. CastSkill(string) checks the
 * role's state and picks a target or an aerial variant, then CastSkill(SkillInfo) aims, handles
 * sprint displacement, plays the effect and reports the cast. The lock target and its marker
 * effect are shared by FindLockTarget, Update and CancelLockTarget.
 */
using Galletro.Client.Core.Util;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkillControl : MonoBehaviour
{
	/// <summary>
	/// Absolute end time of the shared public cooldown, in Time.realtimeSinceStartup seconds; 0
	/// means it was never set. PlaySkill writes it for role skills, and GetbPublicCD and
	/// HangUpCastSkill read it.
	/// </summary>
	private float mPublicCD;

	public SkillInfo mLastSkillInfo;

	/// <summary>
	/// The target currently locked on. FindLockTarget replaces it, and Update or CancelLockTarget
	/// clear it once it is out of LockDistance, dead or has no model.
	/// </summary>
	private CGameObject currentLock;

	/// <summary>
	/// Seconds added up from Time.deltaTime toward the 30-second server-time request in Update.
	/// </summary>
	private float time;

	/// <summary>
	/// Filled by initData with each SkillInfo stored under its ID.
	/// </summary>
	private Dictionary<string, SkillInfo> mSkills = new Dictionary<string, SkillInfo>();

	/// <summary>
	/// Lock marker instance, created asynchronously the first time a lock needs it. It is
	/// reparented to each new lock and only hidden when a lock ends; DestroyLockEffect is what
	/// actually destroys it.
	/// </summary>
	public GameObject targetEffect
	{
		get;
		private set;
	}

	public CGameObject CurrentLock
	{
		get
		{
			return this.currentLock;
		}
	}

	private void Start()
	{
		// Registers before loading so that the static helpers can reach this instance through
		// Instance.Get. The table fills only when the load callback runs, so lookups made before
		// then return null.
		Instance.Set<SkillControl>(this);
		this.initData();
	}

	/// <summary>
	/// An empty or unknown ID yields 0, the same value as a skill whose cooldown has finished.
	/// </summary>
	public static float GetSkillCD(string skillID)
	{
		SkillInfo skillInfo = Instance.Get<SkillControl>().GetSkillInfo(skillID);
		if (skillInfo == null)
		{
			return 0f;
		}
		return SkillControl.GetSkillCD(skillInfo.iCoolDownCategory);
	}

	public static float GetSkillTotalCD(string skillID)
	{
		SkillInfo skillInfo = Instance.Get<SkillControl>().GetSkillInfo(skillID);
		if (skillInfo == null)
		{
			return 0f;
		}
		return SkillControl.GetSkillTotalCD(skillInfo.iCoolDownCategory);
	}

	/// <summary>
	/// Skills with the same category share one cooldown entry, so this value applies to all of
	/// them.
	/// </summary>
	public static float GetSkillCD(int iCoolDownCategory)
	{
		return ObjectManager.mRole.skillCDData.GetSkillCd(iCoolDownCategory);
	}

	public static float GetSkillTotalCD(int iCoolDownCategory)
	{
		return ObjectManager.mRole.skillCDData.GetSkillTotalCd(iCoolDownCategory);
	}

	/// <summary>
	/// Returns -1 for an empty or unknown ID.
	/// </summary>
	public static int GetCDCategory(string skillID)
	{
		SkillInfo skillInfo = Instance.Get<SkillControl>().GetSkillInfo(skillID);
		if (skillInfo == null)
		{
			return -1;
		}
		return skillInfo.iCoolDownCategory;
	}

	/// <summary>
	/// The result is not clamped once the end time has passed: with an end of 100.0 and a current
	/// time of 101.5 it returns -1.5, so callers test for &lt;= 0.
	/// </summary>
	public float GetbPublicCD()
	{
		if (this.mPublicCD <= 0f)
		{
			return 0f;
		}
		return this.mPublicCD - Time.realtimeSinceStartup;
	}

	public SkillInfo GetSkillInfo(string skillID)
	{
		if (string.IsNullOrEmpty(skillID))
		{
			return null;
		}
		SkillInfo result;
		if (this.mSkills.TryGetValue(skillID, out result))
		{
			return result;
		}
		return null;
	}

	/// <summary>
	/// Linear scan over all skills that returns the first whose iPassiveSkill matches, or null if
	/// none does. If several skills match, the one returned depends on dictionary enumeration
	/// order.
	/// </summary>
	public SkillInfo GetSkillInfoByPSkillID(int iPassiveSkill)
	{
		using (Dictionary<string, SkillInfo>.ValueCollection.Enumerator enumerator = this.mSkills.Values.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				SkillInfo current = enumerator.Current;
				if (current.iPassiveSkill == iPassiveSkill)
				{
					return current;
				}
			}
		}
		return null;
	}

	public void initData()
	{
		// The load is asynchronous, and the table is pinned in the forever cache. Null entries are
		// skipped; a duplicate ID makes Dictionary.Add throw, which ends the loop.
		ResourceManagerEx.LoadRes(ResourceDefine.TablePath + "Skill", delegate(object[] args)
		{
			SkillDataDict skillDataDict = (SkillDataDict)args[0];
			CacheObjects.PushForeverCache(ResourceDefine.TablePath + "Skill", skillDataDict);
			foreach (SkillInfo skill in skillDataDict.skills)
			{
				if (skill != null)
				{
					this.mSkills.Add(skill.ID, skill);
				}
			}
		}, LoadedWeight.Low, TYPERES.ETE_ACTION);
	}

	public void AddEventListener()
	{
		// Besides registering the cooldown callback, this clears any lock left over from before.
		ObjectManager.mRole.skillCDData.RegistCallback(new RecordCallbac<int, SkillCDRecordItem>(this.OnCDInfoChanged));
		this.currentLock = null;
	}

	public void RemoveEventListener()
	{
		ObjectManager.mRole.skillCDData.UnRegistCallback(new RecordCallbac<int, SkillCDRecordItem>(this.OnCDInfoChanged));
	}

	/// <summary>
	/// On any change other than a removal, this freezes the virtual keys for the changed cooldown
	/// category and updates hang-up slots. The check on this uses Unity's overloaded equality, so a
	/// callback that arrives after the component is destroyed does nothing.
	/// </summary>
	private void OnCDInfoChanged(RecordMode mode, int key, SkillCDRecordItem item)
	{
		if (mode != RecordMode.REMOVE)
		{
			if (this != null)
			{
				if (item.Values.IsValid())
				{
					float skillCd = 0f;
					skillCd = item.GetSkillCd();
					if (skillCd > 0f)
					{
						Instance.Get<VirtualKeyControl>().FreezeKey(item.miCooldownType, skillCd);
					}
					if (ObjectManager.mRole.currentData == null)
					{
						return;
					}
					// Walks the role's skill list except its last two entries. Each slot whose
					// skill is in the changed category passes its index i and the cooldown to
					// HangUpManager.CastSkill, even when the cooldown is 0.
					for (int i = 0; i < ObjectManager.mRole.currentData.skillList.Count - 2; i++)
					{
						SkillInfo skillInfo = this.GetSkillInfo(ObjectManager.mRole.currentData.skillList[i]);
						if (skillInfo != null && skillInfo.iCoolDownCategory == item.miCooldownType)
						{
							HangUpManager.CastSkill(i, skillCd);
						}
					}
				}
			}
		}
	}

	public void PlaySkill(string strSkillName, CGameObject cObj, CGameObject target, Vector3 dest)
	{
		SkillInfo skillInfo = this.GetSkillInfo(strSkillName);
		this.PlaySkill(skillInfo, cObj, target, dest);
	}

	/// <summary>
	/// Marks the caster as playing a skill. A role casting a Skill-type skill starts the public
	/// cooldown; any other caster with a target turns toward it first. The effect plays in every
	/// case once cObj and info are non-null.
	/// </summary>
	public void PlaySkill(SkillInfo info, CGameObject cObj, CGameObject target, Vector3 dest)
	{
		if (cObj == null || info == null)
		{
			return;
		}
		string effect = info.Effect;
		cObj.IsPlaySkill = true;
		if (cObj is CRoleObject)
		{
			if (info.Type == SkillT.Skill)
			{
				float effectPublicCD = Instance.Get<PlayEffectContorl>().GetEffectPublicCD(effect);
				Instance.Get<VirtualKeyControl>().FreezePublicCDKey(effectPublicCD, info.ID);
				// For example, at a current time of 50.0 with an effect public cooldown of 0.8,
				// mPublicCD becomes 50.8.
				this.mPublicCD = Time.realtimeSinceStartup + effectPublicCD;
			}
		}
		else if (target != null)
		{
			Vector3 position = default(Vector3);
			position.x = target.Position.x;
			// The look point uses the target's X and Z with the caster's own height plus
			// MessageDefine.ROLE_HIGHT.
			position.y = cObj.Position.y + MessageDefine.ROLE_HIGHT;
			position.z = target.Position.z;
			Vector3 lookAtPos = position;
			if (cObj.mDynamicUnit != null)
			{
				cObj.mDynamicUnit.LookAt(lookAtPos);
			}
		}
		Instance.Get<PlayEffectContorl>().PlayEffect(effect, cObj, target, dest, info);
	}

	/// <summary>
	/// Prefers the HitSkill of the last cast skill and otherwise falls back to the skill bound to
	/// the Attack1 key.
	/// </summary>
	public string GetHitSkillName()
	{
		if (this.mLastSkillInfo != null && !string.IsNullOrEmpty(this.mLastSkillInfo.HitSkill))
		{
			return this.mLastSkillInfo.HitSkill;
		}
		return Instance.Get<VirtualKeyControl>().GetSkillNameByKeyCode(CustomKeyCode.Attack1);
	}

	/// <summary>
	/// The gates run in order: the role must be alive and allowed to use skills, the skill must be
	/// known, and it must not be blocked by silence.
	/// </summary>
	public void CastSkill(string strSkillName)
	{
		CRoleObject mRole = ObjectManager.mRole;
		if (mRole == null || mRole.Dead || !mRole.CanUseSkill)
		{
			return;
		}
		SkillInfo skillInfo = this.GetSkillInfo(strSkillName);
		if (skillInfo == null)
		{
			return;
		}
		if (mRole.miSilent == 1 && !skillInfo.canUseSkillInSilent)
		{
			return;
		}
		// Skill "10000" skips targeting and effects. It sends USE_SKILL directly, with the role's
		// position as both source and target, and only when HP is below maximum.
		if (strSkillName.Equals("10000"))
		{
			if (mRole != null && mRole.mHp < mRole.mMaxHP)
			{
				GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_USE_SKILL, new object[]
				{
					strSkillName,
					mRole.Position.x,
					mRole.Position.y,
					mRole.Position.z,
					mRole.Position.x,
					mRole.Position.z,
					ObjectID.FromString(mRole.mstrIdent),
					0,
					-1
				});
			}
			return;
		}
		// During QingGong movement, only a downward attack is allowed, and it is cast as the "02"
		// variant of the skill with no target.
		if (mRole.mDynamicUnit.yMoveControl.CheckQingGonging())
		{
			if (!mRole.mDynamicUnit.yMoveControl.CanAttackDown())
			{
				return;
			}
			string strSkillID = string.Empty;
			if (strSkillName.Contains("Mark"))
			{
				// Names containing "Mark" take the role's first skill slot as the base. Replace
				// swaps every occurrence of the two characters at index 3, so "ABC01X" becomes
				// "ABC02X".
				strSkillID = ObjectManager.mRole.currentData.skillList[0].Replace(ObjectManager.mRole.currentData.skillList[0].Substring(3, 2), "02");
			}
			else
			{
				strSkillID = strSkillName.Replace(strSkillName.Substring(3, 2), "02");
			}
			SkillInfo info = this.GetSkillInfo(strSkillID);
			if (info == null)
			{
				return;
			}
			this.CastSkill(info, null);
		}
		else if (mRole.CanAttack)
		{
			CGameObject atkObj = null;
			this.CheckAtkobj(skillInfo, ref atkObj);
			this.CastSkill(skillInfo, atkObj);
		}
	}

	/// <summary>
	/// Keeps the current lock unless it is missing, dead, has no model, lies beyond LockDistance
	/// from the caster, or cg has a higher priority; a lock with priority 1 gives way to a cg with
	/// priority 2. The marker is created only once, and its callback attaches it when it is ready.
	/// </summary>
	private CGameObject FindLockTarget(CGameObject cObj, CGameObject cg)
	{
		if (this.currentLock == null || this.currentLock.Dead || this.currentLock.mFBX == null || MathUtils.Distance2D(cObj.Position, this.currentLock.Position) > (float)GameConfigManager.GetIntVal("LockDistance") || cg.priority > this.currentLock.priority)
		{
			this.currentLock = cg;
		}
		if (this.currentLock != null && this.currentLock.mFBX != null)
		{
			if (this.targetEffect == null)
			{
				Instance.Get<EffectControl>().PlayPosEffect("EModel_Locking", Vector3.zero, -1, delegate(GameObject args)
				{
					this.targetEffect = args;
					this.SetLockEffect();
				}, this.currentLock.mFBX.transform, 0f);
			}
			else
			{
				this.SetLockEffect();
			}
		}
		return this.currentLock;
	}

	/// <summary>
	/// Reactivates the marker, moves it under the lock's model, and resets its local scale and
	/// position so it sits at the model's origin.
	/// </summary>
	private void SetLockEffect()
	{
		if (this.targetEffect != null)
		{
			if (!this.targetEffect.activeSelf)
			{
				this.targetEffect.SetActive(true);
			}
			if (this.currentLock != null && this.currentLock.mFBX != null)
			{
				this.targetEffect.transform.SetParent(this.currentLock.mFBX.transform);
			}
			this.targetEffect.transform.localScale = Vector3.one;
			this.targetEffect.transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// Clearing the field makes the next FindLockTarget create a new marker.
	/// </summary>
	public void DestroyLockEffect()
	{
		if (this.targetEffect != null)
		{
			EffectControl.DestroyEffect(this.targetEffect);
			this.targetEffect = null;
		}
	}

	/// <summary>
	/// Search range is SprintDis when it is positive and AtkDistance otherwise. Friend skills leave
	/// obj untouched, Enemy skills search for an attackable object, and any other type sets obj to
	/// null.
	/// </summary>
	public void CheckAtkobj(SkillInfo info, ref CGameObject obj)
	{
		float distance = 0f;
		if (info.SprintDis > 0f)
		{
			distance = info.SprintDis;
		}
		else
		{
			distance = info.AtkDistance;
		}
		if (info.TargetType == EnumTargetType.Friend)
		{
		}
		else if (info.TargetType == EnumTargetType.Enemy)
		{
			obj = SkillDetermination.FindCanAttackObj(distance);
		}
		else
		{
			obj = null;
		}
	}

	/// <summary>
	/// Uses ObjectManager.mRole without a null check, so callers must make sure the role exists.
	/// Once the method is entered it always returns true.
	/// </summary>
	public bool CastSkill(SkillInfo info, CGameObject cg = null)
	{
		CRoleObject mRole = ObjectManager.mRole;
		string targetIdent = string.Empty;
		Vector3 position = mRole.Position;
		Vector3 targetPos = position;
		mRole.StopMove();
		if (cg != null)
		{
			cg = this.FindLockTarget(mRole, cg);
			targetPos = cg.Position;
			Vector3 lookAtPoint = cg.Position;
			// Sets the look point to the role's own height before turning, then copies the
			// resulting rotation to the dynamic unit.
			lookAtPoint.y = mRole.Position.y;
			mRole.mVisualTrans.LookAt(lookAtPoint);
			mRole.mDynamicUnit.SetRotation(mRole.Rotation);
			targetIdent = cg.mstrIdent;
			// When a skill without AttackMove hits an NPC closer than 2 units, NPC types 3, 2 and
			// 8 turn attack movement off. Every other case turns it on.
			if (cg is CNpcObject && !info.AttackMove && MathUtils.Distance2D(mRole.Position, cg.Position) < 2f)
			{
				CNpcObject cNpcObject = cg as CNpcObject;
				if (cNpcObject.mNpcInfo.NpcType == 3 || cNpcObject.mNpcInfo.NpcType == 2 || cNpcObject.mNpcInfo.NpcType == 8)
				{
					mRole.SetAttackMove(false);
				}
				else
				{
					mRole.SetAttackMove(true);
				}
			}
			else
			{
				mRole.SetAttackMove(true);
			}
		}
		else
		{
			mRole.SetAttackMove(true);
		}
		mRole.CaseSkill();
		bool useAddEffect = false;
		// Sprint skills against a target beyond AtkDistance dash to a point SprintSpacing short of
		// it, and that point becomes the position sent to the server. If the AddEffect skill is
		// off cooldown, it replaces info and sets useAddEffect.
		if (info.SprintDis > 0f)
		{
			if (cg != null)
			{
				if (!MathUtils.Distance2DLessEqual(mRole.Position, cg.Position, info.AtkDistance))
				{
					bool foundDashPoint = this.GetDisplacePoint(mRole, cg.Position, info.SprintSpacing, out position);
					mRole.telporationPos = position;
					if (!string.IsNullOrEmpty(info.AddEffect))
					{
						if (SkillControl.GetSkillCD(info.AddEffect) <= 0f)
						{
							useAddEffect = true;
							info = this.GetSkillInfo(info.AddEffect);
							if (HangUpManager.Hangup)
							{
								HangUpManager.Skill.Reset(true);
								HangUpManager.Machine.target.skillID = info.ID;
							}
						}
					}
				}
				else
				{
					mRole.telporationPos = mRole.Position;
				}
			}
			else
			{
				// Without a target, the dash point is offset by SprintDis along world +Z
				// (Vector3.forward).
				mRole.telporationPos = ObjectManager.mRole.Position + Vector3.forward * info.SprintDis;
			}
		}
		// position is the role's position unless GetDisplacePoint replaced it with the dash point
		// above.
		this.PlaySkill(info, mRole, cg, position);
		this.mLastSkillInfo = info;
		string skillId = info.ID;
		int battleFlag = mRole.battleFlag;
		GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_USE_SKILL, new object[]
		{
			skillId,
			position.x,
			position.y,
			position.z,
			targetPos.x,
			targetPos.z,
			ObjectID.FromString(targetIdent),
			useAddEffect ? 1 : 0,
			battleFlag
		});
		// battleFlag goes out with one cast only and is then reset to -1.
		mRole.battleFlag = -1;
		return true;
	}

	/// <summary>
	/// Drops a lock that moved out of range, died or lost its model, hiding the marker for reuse.
	/// Every 30 seconds of accumulated frame time it asks the server for the time; the counter
	/// resets to 0, so any excess such as 0.02 of 30.02 is discarded.
	/// </summary>
	public void Update()
	{
		if (this.currentLock != null && ObjectManager.mRole != null)
		{
			if (MathUtils.Distance2D(ObjectManager.mRole.Position, this.currentLock.Position) > (float)GameConfigManager.GetIntVal("LockDistance") || this.currentLock.Dead || this.currentLock.mFBX == null)
			{
				this.currentLock = null;
				if (this.targetEffect != null)
				{
					this.targetEffect.SetActive(false);
					this.targetEffect.transform.localScale = Vector3.one;
				}
			}
		}
		if ((this.time += Time.deltaTime) > 30f)
		{
			this.time = 0f;
			GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GET_SERVERTIME, new object[0]);
		}
	}

	/// <summary>
	/// During QingGong movement, once the public cooldown has ended, this casts the "02" variant.
	/// On the ground it records a normal-attack click with the current time instead.
	/// </summary>
	public void PressSkill(string strSkillName = "")
	{
		CRoleObject mRole = ObjectManager.mRole;
		if (mRole != null && mRole.mDead != 1)
		{
			if (!(mRole.mDynamicUnit == null))
			{
				if (mRole.mDynamicUnit.yMoveControl != null && mRole.mDynamicUnit.yMoveControl.CheckQingGonging())
				{
					if (mRole.mDynamicUnit.yMoveControl.CanAttackDown() && this.GetbPublicCD() <= 0f)
					{
						// Replaces characters 3-4 with "02", e.g. "ABC01X" becomes
						// "ABC02X"; a name shorter than 5 characters casts nothing.
						if (strSkillName.Length < 5)
						{
							return;
						}
						string variantSkillId = strSkillName.Substring(0, 3) + "02" + strSkillName.Substring(5);
						SkillInfo info = this.GetSkillInfo(variantSkillId);
						if (info == null)
						{
							return;
						}
						this.CastSkill(info, null);
					}
				}
				else
				{
					if (mRole.frameEvt != null)
					{
						mRole.frameEvt.ClickNormalAtk(Time.realtimeSinceStartup);
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns false while there is no target, while the public or category cooldown is running, or
	/// when the skill is unknown. Otherwise it returns the result of CastSkill. An unknown ID has a
	/// cooldown of 0 and is rejected by the null check.
	/// </summary>
	public bool HangUpCastSkill(string strSkillName, CGameObject target)
	{
		if (target == null)
		{
			return false;
		}
		float realtimeSinceStartup = Time.realtimeSinceStartup;
		if (realtimeSinceStartup < this.mPublicCD)
		{
			return false;
		}
		if (SkillControl.GetSkillCD(strSkillName) > 0f)
		{
			return false;
		}
		SkillInfo skillInfo = this.GetSkillInfo(strSkillName);
		return !(skillInfo == null) && this.CastSkill(skillInfo, target);
	}

	/// <summary>
	/// Computes a point dis short of pos and lets the dynamic unit try to move there; for a role at
	/// (0,0,0), pos (10,0,0) and dis 2, the target point is (8,0,0). If the role is already within
	/// dis, the result is its own position and true. Without a dynamic unit it returns false.
	/// </summary>
	public bool GetDisplacePoint(CRoleObject mRole, Vector3 pos, float dis, out Vector3 point)
	{
		point = Vector3.zero;
		if (mRole == null || mRole.mDynamicUnit == null)
		{
			if (mRole != null)
			{
				point = mRole.Position;
			}
			return false;
		}
		Vector3 normalized = (pos - mRole.Position).normalized;
		float moveDistance = MathUtils.Distance2D(mRole.Position, pos) - dis;
		if (moveDistance <= 0f)
		{
			point = mRole.Position;
			return true;
		}
		Vector3 targetPosition = moveDistance * normalized + mRole.Position;
		bool canMove = false;
		bool blockedTurn = false;
		point = mRole.mDynamicUnit.TryMove(targetPosition, out canMove, out blockedTurn, true, false);
		return canMove;
	}

	/// <summary>
	/// Hides the marker instead of destroying it, so FindLockTarget can show it again.
	/// </summary>
	public void CancelLockTarget()
	{
		this.currentLock = null;
		if (this.targetEffect != null)
		{
			this.targetEffect.SetActive(false);
			this.targetEffect.transform.localScale = Vector3.one;
		}
	}
}
