/*
 * Mirrors server-side NPC properties onto a client game object and decides how each kind of NPC
 * looks, collides, talks and behaves. Property changes arrive through OnPropChangeCallBack, which
 * sends each name to its own handler. RegistPropsChange runs every handler once to pull in the
 * current values. Most behaviour depends on mNpcInfo's Script string or numeric NpcType, tested
 * through the static predicates that share CObjAsCNpc. on_add_object registers the NPC with
 * scene-wide services such as buttons, talk, safe areas and collision, and OnRemoveObjectBefore
 * undoes those registrations before mNpcInfo is cleared.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CSProtocol;
using UnityEngine;
using Galletro.Client.Core.Util;
using OrbCreationExtensions;

public class CNpcObject : CGameObject
{
	/// <summary>
	/// Numeric NPC categories matching mNpcInfo.NpcType; most of the class compares the raw numbers
	/// (2, 3, 8, 121, 257, 301 and so on) rather than these names.
	/// </summary>
	public enum NpcType
	{
		NONE = 0,
		NOMAL = 1,
		Elite = 2,
		BOSS = 3,
		WorldBOSS = 8,
		PartnerNPC = 4,
		SceneNPC = 5,
		FightSceneBuff = 202,
		CollectedNPC = 203,
		InnNPC = 204,
		Door1 = 255,
		Door2 = 256,
		WarWeapon = 301,
		Flag = 120,
		MirrorNpc = 121,
		ConvoyNpc = 122,
		FunctionNpc = 200,
		SecretGuardNpcAIT = 17,
		ShowStreet = 257,
		KneelNPC = 258,
		GuildDrinkNPC = 10,
		/// <summary>
		/// StaticNpc and GuildBreakNpc share the value 300, so the case 300 in
		/// OnPropIsFightingChange matches both names.
		/// </summary>
		StaticNpc = 300,
		GuildBreakNpc = 300,
	}

	/// <summary>
	/// Nation value for an NPC with no nation; AddObjName skips the HP bar when Nation equals it.
	/// </summary>
	private const int NPC_HASNOT_NATION = 99;

	public string mstrScript = string.Empty;

	/// <summary>
	/// String form of the Master ObjectID, compared against the main role's mstrIdent to decide
	/// ownership; it stays empty until a Master property is read.
	/// </summary>
	public string mstrMaster = string.Empty;

	public string mstrSkillName = string.Empty;

	public int miBornState;

	/// <summary>
	/// Last grid id passed to SetMapCollision; 0 means none was applied, so removal only clears
	/// custom collision when it is non-zero.
	/// </summary>
	private int miMapGridID;

	public int beWorshipNum;

	public EmWorshipType worshipType = EmWorshipType.EM_WORSHIP_TYPE_ARENA;

	public CNpcTalk cNpcTalk;

	private GameObject collectGameObject;

	public NpcClientTpl mNpcInfo;

	public float mBeReachSpeed;

	/// <summary>
	/// Makes PlayTrapNpc load the resource model once per object.
	/// </summary>
	private bool bLoadedSkillNpc;

	/// <summary>
	/// Last flag passed to OnActive; the model-swapping handlers only rebuild the model immediately
	/// while this is true.
	/// </summary>
	private bool mbCanActive;

	private MonsterWarningArea mNpcWarningArea;

	/// <summary>
	/// Set while the collect effect is loading asynchronously, so a second SetCollectEff call does
	/// not start another load.
	/// </summary>
	private bool isloading;

	public GameObject convoyProsoner;

	private ModelLoader.AssembleRoleForUI convoyProsonerAssem;

	public CNpcObject()
	{
	}

	/// <summary>
	/// Calls every property handler once with an empty name so the object reflects the values it
	/// already holds; the handlers do not use the name argument.
	/// </summary>
	public override void RegistPropsChange()
	{
		base.RegistPropsChange();
		OnPropScriptChange(string.Empty);
		OnPropMasterChange(string.Empty);
		OnPropOwnSkillsChange(string.Empty);
		OnPropBornStateChange(string.Empty);
		OnPropMasterNameChange(string.Empty);
		OnPropMapGridIDChange(string.Empty);
		OnPropConvoyPlayerChange(string.Empty);
		SpyDamageValueChangeCallBack(string.Empty);
		OnPropIsFightingChange(string.Empty);
		OnPropBeWorshipChange(string.Empty);
		OnPropWorshipTypeChange(string.Empty);
		OnPropIsTalkChange(string.Empty);
		OnPropTruePrisonerChange(string.Empty);
		BattleBuildingResChangeCallBack(string.Empty);
	}

	/// <summary>
	/// Sends each changed property to its handler after the base class has processed it; names
	/// without a case here are handled by the base only.
	/// </summary>
	protected override void OnPropChangeCallBack(string propName)
	{
		base.OnPropChangeCallBack(propName);
		switch (propName)
		{
			case "Script":
				OnPropScriptChange(propName);
				break;
			case "Master":
				OnPropMasterChange(propName);
				break;
			case "OwnSkills":
				OnPropOwnSkillsChange(propName);
				break;
			case "BornState":
				OnPropBornStateChange(propName);
				break;
			case "MasterName":
				OnPropMasterNameChange(propName);
				break;
			case "MapGridID":
				OnPropMapGridIDChange(propName);
				break;
			case "ConvoyPlayer":
				OnPropConvoyPlayerChange(propName);
				break;
			case "SpyDamageValue":
				SpyDamageValueChangeCallBack(propName);
				break;
			case "IsFighting":
				OnPropIsFightingChange(propName);
				break;
			case "WorshipValue":
				OnPropBeWorshipChange(propName);
				break;
			case "WorshipType":
				OnPropWorshipTypeChange(propName);
				break;
			case "IsTalk":
				OnPropIsTalkChange(propName);
				break;
			case "TruePrisoner":
				OnPropTruePrisonerChange(propName);
				break;
			case "BuildingRes":
				BattleBuildingResChangeCallBack(propName);
				break;
		}
	}

	protected override void OnPropNationChange(string strPropName)
	{
		base.OnPropNationChange(strPropName);
		// Only BattleNpc scripts take their enemy, camp and collider flags from nation; a
		// different nation from the main role makes it an enemy and solid, the same nation makes
		// it camp and passable.
		if (null != mDynamicUnit && this.mstrScript == "BattleNpc")
		{
			bool isEnemy = ObjectManager.mRole.Nation != Nation;
			mDynamicUnit.isEnemy = isEnemy;
			mDynamicUnit.isCamp = !isEnemy;
			mDynamicUnit.isCollider = isEnemy;
		}
	}

	protected override void OnPropDeadChange(string strPropName)
	{
		base.OnPropDeadChange(strPropName);
		// On death, a positive NpcDeadTime slows global time to 0.3 and schedules RecoverTimeScale
		// after a 2-second delay, keyed by object id.
		if (1 == mDead)
		{
			int deadTime = 0;
			mDataObject.QueryPropInt("NpcDeadTime", ref deadTime);
			if (0 < deadTime)
			{
				UnityEngine.Time.timeScale = 0.3f;
				TimerManager.AddDelayTimer("Test" + mDataObject.GetObjId(), 2.0f, RecoverTimeScale, new object[0]);
			}
			// A dying PuppetNpc plays two position effects and a sound on the main role, then
			// sends a hit event built from effect info "10313" with intParameter 3 to the
			// frame-event handler.
			if (this.mstrScript.Equals("PuppetNpc"))
			{
				Instance.Get<EffectControl>().PlayPosEffect("EM1020104_Skill3_03", Position, -1, null, null, 0f);
				Instance.Get<EffectControl>().PlayPosEffect("EM1020104_Skill3_04", Position, -1, null, null, 0f);
				CRoleObject cr = ObjectManager.mRole;
				Instance.Get<PlayEffectContorl>().PlaySound(cr, "Snd_Fan01_S3_03", true);
				PlayEffectInfo effectInfo = Instance.Get<PlayEffectContorl>().GetEffectInfo("10313");
				if (effectInfo != null)
				{
					UnityEngine.AnimationEvent events = new UnityEngine.AnimationEvent();
					events.objectReferenceParameter = effectInfo;
					events.intParameter = 3;
					if (frameEvt != null)
					{
						frameEvt.OnSkillHit(events);
					}
				}
			}
		}
	}

	protected override void OnPropCantBeAttackChange(string strPropName)
	{
		base.OnPropCantBeAttackChange(strPropName);
		SetCantBeAtkEffect();
	}

	public void OnPropScriptChange(string strPropName)
	{
		// Caches the Script string in mstrScript, which removal and the nation handler test later.
		mDataObject.QueryPropString("Script", ref mstrScript);
		if (mstrScript.Equals("PetNpc"))
		{
			mDynamicUnit.isPartner = true;
			// A pet owned by the main role becomes the role's mPartner and sets the role's
			// isMainPartner flag; every PetNpc is then passed to AddOrRemoveObjForAttack with
			// false.
			if (bIsPetAndOfRole(this))
			{
				ObjectManager.mRole.mPartner = this;
				if (ObjectManager.mRole.mDynamicUnit != null)
				{
					ObjectManager.mRole.mDynamicUnit.isMainPartner = true;
				}
			}
			ObjectManager.AddOrRemoveObjForAttack(this, false);
		}
		else
		{
			mDynamicUnit.isPartner = false;
		}
		if (null != mPlayerHeadPanel)
		{
			mPlayerHeadPanel.RefreshName(mstrIdent);
			mPlayerHeadPanel.RefreshSlider(mstrIdent);
		}
	}

	public void OnPropMasterChange(string strPropName)
	{
		ObjectID objIdMaster = ObjectID.zero;
		// mstrMaster keeps its previous value when the Master query fails.
		if (mDataObject.QueryPropObject("Master", ref objIdMaster))
		{
			mstrMaster = objIdMaster.ToString();
		}
		// Master can arrive after Script, so pet ownership is checked here as well as in
		// OnPropScriptChange.
		if (bIsPetAndOfRole(this))
		{
			ObjectManager.mRole.mPartner = this;
			if (ObjectManager.mRole.mDynamicUnit != null)
			{
				ObjectManager.mRole.mDynamicUnit.isMainPartner = true;
			}
		}
		// Runs the one-time resource load here so that it happens whether the master or the
		// activation arrives first.
		PlayTrapNpc();
	}

	public void OnPropOwnSkillsChange(string strPropName)
	{
		mDataObject.QueryPropString("OwnSkills", ref mstrSkillName);
	}

	public void OnPropBornStateChange(string strPropName)
	{
		mDataObject.QueryPropInt("BornState", ref miBornState);
		// BornState 1 activates only once template info exists and plays the Born animation; any
		// other state activates at once.
		if (1 == miBornState)
		{
			if (mNpcInfo != null)
			{
				OnActive(true);
			}
			if (null != mAnimator)
			{
				mAnimator.Play("Born");
			}
		}
		else
		{
			OnActive(true);
		}
	}

	public void OnPropMasterNameChange(string strPropName)
	{
		if (null != mPlayerHeadPanel)
		{
			mPlayerHeadPanel.RefreshName(mstrIdent);
		}
	}

	public void OnPropMapGridIDChange(string strPropName)
	{
		int _mapGridId = 0;
		// Reapplies collision only when the query succeeds and the id differs from the cached one,
		// so repeated updates with the same grid do nothing.
		if (mDataObject.QueryPropInt("MapGridID", ref _mapGridId) && this.miMapGridID != _mapGridId)
		{
			this.miMapGridID = _mapGridId;
			this.SetMapCollision(this.miMapGridID);
		}
	}

	public void OnPropConvoyPlayerChange(string strPropName)
	{
		if (null != mPlayerHeadPanel)
		{
			mPlayerHeadPanel.RefreshName(mstrIdent);
		}
	}

	public void SpyDamageValueChangeCallBack(string strPropName)
	{
		// Spy NPCs pick their model from the template by NPC id and current damage value. When the
		// object is already active and the path changes, the old model is deleted and rebuilt.
		// Otherwise only mstrModel is updated for the next activation.
		if (mNpcInfo != null && mNpcInfo.Script.Equals("SpyNpc"))
		{
			int spyDamage = 0;
			mDataObject.QueryPropInt("SpyDamageValue", ref spyDamage);
			if (mbCanActive && this.mstrModel != TemplateManager.GetTemplateData<SpyNpcModelData>().GetSpyModelPath(mNpcInfo.ID, spyDamage))
			{
				DeleteObjModel();
				this.mstrModel = TemplateManager.GetTemplateData<SpyNpcModelData>().GetSpyModelPath(mNpcInfo.ID, spyDamage);
				base.OnActive(true);
			}
			this.mstrModel = TemplateManager.GetTemplateData<SpyNpcModelData>().GetSpyModelPath(mNpcInfo.ID, spyDamage);
		}
	}

	public void BattleBuildingResChangeCallBack(string strPropName)
	{
		// Building NPCs take their model path straight from BuildingRes and ignore an empty value;
		// an active object with a different path is rebuilt, otherwise the path is just stored.
		if (mNpcInfo != null && mNpcInfo.Script.Equals("BuildingNpc"))
		{
			string buildingRes = string.Empty;
			mDataObject.QueryPropString("BuildingRes", ref buildingRes);
			if (!string.IsNullOrEmpty(buildingRes))
			{
				if (mbCanActive && this.mstrModel != buildingRes)
				{
					DeleteObjModel();
					this.mstrModel = buildingRes;
					base.OnActive(true);
				}
				this.mstrModel = buildingRes;
			}
		}
	}

	public void OnPropIsFightingChange(string strPropName)
	{
		if (mNpcInfo == null)
		{
			return;
		}
		// Type 300 NPCs ignore IsFighting. Others with a warning area show it only while
		// IsFighting is not 1 and the NPC is alive. For example, IsFighting 1 hides it, and
		// IsFighting 0 on a dead NPC also hides it.
		switch (mNpcInfo.NpcType)
		{
			case 300:
				break;
			default:
				if (null == mNpcWarningArea)
				{
					return;
				}
				int _fighting = 0;
				mDataObject.QueryPropInt("IsFighting", ref _fighting);
				mNpcWarningArea.SetWarningArea(_fighting != 1 && !Dead);
				break;
		}
	}

	private void OnPropBeWorshipChange(string strPropName)
	{
		mDataObject.QueryPropInt("WorshipValue", ref beWorshipNum);
	}

	private void OnPropWorshipTypeChange(string strPropName)
	{
		int worshipTypeValue = 0;
		mDataObject.QueryPropInt("WorshipType", ref worshipTypeValue);
		worshipType = (EmWorshipType)worshipTypeValue;
	}

	private void OnPropIsTalkChange(string strPropName)
	{
		int talk = 0;
		mDataObject.QueryPropInt("IsTalk", ref talk);
		if (talk != 0 && cNpcTalk != null)
		{
			cNpcTalk.ShowTalk(talk % 3);
		}
	}

	private void OnPropTruePrisonerChange(string strPropName)
	{
		int truePrisoner = 0;
		mDataObject.QueryPropInt("TruePrisoner", ref truePrisoner);
		// Needs the model to be loaded and runs the prisoner setup once, since convoyProsonerAssem
		// is only assigned here; before assembly this does nothing, which is why OnAssembleReady
		// calls it again.
		if (null != mFBX && convoyProsonerAssem == null)
		{
			GameObject prefabsRootGO = mFBX.FindFirstChildWithName("DefaultPrisoner");
			if (null != prefabsRootGO)
			{
				// TruePrisoner 0 shows the built-in default prisoner; any other value hides it.
				prefabsRootGO.SetActive(truePrisoner == 0);
			}
			GameObject child = mFBX.FindRecursively("M5000136", false);
			if (null != child)
			{
				child.SetActive(truePrisoner != 1);
			}
			// A true prisoner is built from a player model chosen by PrisJob and PrisSex through
			// RoleInfoData and loaded asynchronously; the callback below finishes the setup.
			if (1 == truePrisoner)
			{
				RoleModel roleModel = new RoleModel();
				int job = 0;
				int sex = 0;
				mDataObject.QueryPropInt("PrisSex", ref sex);
				mDataObject.QueryPropInt("PrisJob", ref job);
				RoleInfoTpl _tpl = TemplateManager.GetTemplateData<RoleInfoData>().GetModelInfo(job, sex);
				roleModel.modelId = _tpl.Id;
				roleModel.path = "Prefabs/MainRole/";
				convoyProsonerAssem = new ModelLoader.AssembleRoleForUI();
				convoyProsonerAssem.strModel = roleModel.modelId;
				convoyProsonerAssem.weaponId = roleModel.weapenModel;
				convoyProsonerAssem.clothId = roleModel.clothModel;
				convoyProsonerAssem.path = roleModel.path;
				convoyProsonerAssem.sex = (EnumSex)sex;
				convoyProsonerAssem.needCombine = true;
				convoyProsonerAssem.markerId = roleModel.markId;
				convoyProsonerAssem.callFunc = delegate(ModelLoader.AssembleRoleForUI convoyProsonerAssemble)
				{
					// When loading finishes, the prisoner is attached to the PrisonerPoint bone,
					// put on the monster layer and given an AnimatorProxy. Kneel registration is
					// deferred by one frame through OnAnimatorProxyAddCallback.
					this.convoyProsoner = this.convoyProsonerAssem.fbxObj;
					Transform parent = this.mFBX.transform.FindRecursively("PrisonerPoint");
					this.convoyProsoner.transform.AttachTo(parent, true);
					this.convoyProsoner.layer = GameLayer.Layer_Monster;
					AnimatorProxy _priap = this.convoyProsonerAssem.fbxObj.GetComponent<AnimatorProxy>();
					if (null == _priap)
					{
						_priap = this.convoyProsonerAssem.fbxObj.AddComponent<AnimatorProxy>();
					}
					AsyncTrigger.CreateFrameTrigger(1, this.OnAnimatorProxyAddCallback, new object[]
					{
						_priap
					});
				};
				ModelLoader.LoadModelForUI(convoyProsonerAssem, false, true);
			}
		}
	}

	public static bool bObjIsPickUpBox(CGameObject cobj)
	{
		CNpcObject cnpcInfo = CObjAsCNpc(cobj);
		if (cnpcInfo == null)
		{
			return false;
		}
		// Safe to read mNpcInfo here because CObjAsCNpc returns null whenever it is missing; the
		// other predicates below rely on the same check.
		return cnpcInfo.mNpcInfo.Script.Equals("PickUpBoxNpc");
	}

	public static bool bObjIsPet(CGameObject cobj)
	{
		CNpcObject cnpcInfo = CObjAsCNpc(cobj);
		if (cnpcInfo == null)
		{
			return false;
		}
		return cnpcInfo.mNpcInfo.Script.Equals("PetNpc");
	}

	public static bool bIsPetAndOfRole(CGameObject cobj)
	{
		if (ObjectManager.mRole == null)
		{
			return false;
		}
		if (bObjIsPet(cobj))
		{
			CNpcObject cnpc = cobj as CNpcObject;
			// Ownership is a string comparison of the pet's master id with the main role's
			// identity.
			return cnpc.mstrMaster == ObjectManager.mRole.mstrIdent;
		}
		return false;
	}

	public static bool bNpcOfRole(CNpcObject cnpcobj)
	{
		if (ObjectManager.mRole == null || cnpcobj == null)
		{
			return false;
		}
		return cnpcobj.mstrMaster == ObjectManager.mRole.mstrIdent;
	}

	/// <summary>
	/// True for NPCs the main role owns, for NPC_SKILLNPC types and for type 301; false for null
	/// objects and for others without template info.
	/// </summary>
	public static bool bIgnoreWeight(CNpcObject cnpcobj)
	{
		if (cnpcobj == null)
		{
			return false;
		}
		if (bNpcOfRole(cnpcobj))
		{
			return true;
		}
		if (cnpcobj.mNpcInfo == null)
		{
			return false;
		}
		if (cnpcobj.mNpcInfo.NpcType == NPC_SKILLNPC)
		{
			return true;
		}
		if (cnpcobj.mNpcInfo.NpcType == 301)
		{
			return true;
		}
		return false;
	}

	public static bool bTrapNpc(CGameObject cobj)
	{
		CNpcObject cinfo = CObjAsCNpc(cobj);
		if (cinfo == null)
		{
			return false;
		}
		return cinfo.mNpcInfo.Script.Equals("TrapNpc");
	}

	/// <summary>
	/// Shared gate for the static predicates: returns null for null, non-NPC objects and NPCs
	/// without template info, including those already removed, since OnRemoveObject clears
	/// mNpcInfo.
	/// </summary>
	public static CNpcObject CObjAsCNpc(CGameObject cobj)
	{
		if (cobj == null || !(cobj is CNpcObject))
		{
			return null;
		}
		CNpcObject cnpcinfo = cobj as CNpcObject;
		if (cnpcinfo == null || cnpcinfo.mNpcInfo == null)
		{
			return null;
		}
		return cnpcinfo;
	}

	public static bool bReviveNpc(CGameObject cobj)
	{
		CNpcObject cNpcObject = CObjAsCNpc(cobj);
		if (cNpcObject == null)
		{
			return false;
		}
		return cNpcObject.mNpcInfo.Script == "GuideNationBattleAIReviveNpc" || cNpcObject.mNpcInfo.Script == "ReviveNpc";
	}

	public static bool bConvoyNpc(CGameObject cobj)
	{
		CNpcObject cNpcObject = CObjAsCNpc(cobj);
		if (cNpcObject == null)
		{
			return false;
		}
		return cNpcObject.mNpcInfo.Script == "ConvoyNpc" || cNpcObject.mNpcInfo.Script == "EscortNpc";
	}

	public static bool bSecretNpc(CGameObject cobj)
	{
		CNpcObject cNpcObject = CObjAsCNpc(cobj);
		if (cNpcObject == null)
		{
			return false;
		}
		return cNpcObject.mNpcInfo.Script == "SecretNpc";
	}

	public static bool bRoleConvoyNpc(CGameObject cobj)
	{
		if (ObjectManager.mRole == null)
		{
			return false;
		}
		// A convoy NPC belongs to the main role when its ConvoyPlayer wide string equals the
		// role's Name; without a data object the name stays empty.
		if (bConvoyNpc(cobj))
		{
			string roleName = string.Empty;
			if (cobj.mDataObject != null)
			{
				cobj.mDataObject.QueryPropWideStr("ConvoyPlayer", ref roleName);
			}
			return ObjectManager.mRole.Name == roleName;
		}
		return false;
	}

	public static bool bCheckBoss(CGameObject cobj)
	{
		CNpcObject cNpcObject = CObjAsCNpc(cobj);
		if (cNpcObject == null)
		{
			return false;
		}
		// Types 3 and 8 (BOSS and WorldBOSS) both count as bosses.
		return cNpcObject.mNpcInfo.NpcType == 3 || cNpcObject.mNpcInfo.NpcType == 8;
	}

	public static bool bCheckElite(CGameObject cobj)
	{
		CNpcObject cNpcObject = CObjAsCNpc(cobj);
		if (cNpcObject == null)
		{
			return false;
		}
		return cNpcObject.mNpcInfo.NpcType == 2;
	}

	public static bool bCheckShowStreet(CGameObject cobj)
	{
		CNpcObject cNpcObject = CObjAsCNpc(cobj);
		if (cNpcObject == null)
		{
			return false;
		}
		return cNpcObject.mNpcInfo.NpcType == 257;
	}

	public static bool bCheckKneelNPC(CGameObject cobj)
	{
		CNpcObject cNpcObject = CObjAsCNpc(cobj);
		if (cNpcObject == null)
		{
			return false;
		}
		return cNpcObject.mNpcInfo.NpcType == 258;
	}

	public static bool bGuildDrinkNpc(CGameObject cobj)
	{
		CNpcObject cNpcObject = CObjAsCNpc(cobj);
		if (cNpcObject == null)
		{
			return false;
		}
		return cNpcObject.mNpcInfo.ID == "npc0003011";
	}

	public static bool bBattleNpc(CGameObject cobj)
	{
		CNpcObject cNpcObject = CObjAsCNpc(cobj);
		if (cNpcObject == null)
		{
			return false;
		}
		return cNpcObject.mNpcInfo.Script == "BattleNpc";
	}

	public static bool bTaskNpc(CGameObject cobj)
	{
		CNpcObject cNpcObject = CObjAsCNpc(cobj);
		if (cNpcObject == null)
		{
			return false;
		}
		return IsContainTaskNpc(cNpcObject.mNpcInfo.ID);
	}

	/// <summary>
	/// Linear search of the current scene's function NPC list by template id; returns false when
	/// the scene has no list.
	/// </summary>
	private static bool IsContainTaskNpc(string id)
	{
		List<TplSceneFuncNpc> list = TemplateManager.GetTemplateData<SceneFuncNpcData>().GetSceneFuncNpcList(GameSceneManager.sceneID);
		if (list == null)
		{
			return false;
		}
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].id == id)
			{
				return true;
			}
		}
		return false;
	}

	public static bool bCustomNpc(CGameObject cobj)
	{
		CNpcObject cNpcObject = CObjAsCNpc(cobj);
		if (cNpcObject == null)
		{
			return false;
		}
		return cNpcObject.mNpcInfo.Script == "CustomNpc";
	}

	public static bool bFroTower(CGameObject cobj)
	{
		CNpcObject cNpcObject = CObjAsCNpc(cobj);
		if (cNpcObject == null)
		{
			return false;
		}
		return cNpcObject.mNpcInfo.Script == "FroTower";
	}

	public static bool bPrisonerNpc(CGameObject cobj)
	{
		CNpcObject cNpcObject = CObjAsCNpc(cobj);
		if (cNpcObject == null)
		{
			return false;
		}
		return cNpcObject.mNpcInfo.Script == "Prisoner";
	}

	public static bool bWorshipNpc(CGameObject cobj)
	{
		CNpcObject cNpcObject = CObjAsCNpc(cobj);
		if (cNpcObject == null)
		{
			return false;
		}
		return cNpcObject.mNpcInfo.Script == "WorshipNpc";
	}

	public static bool bPuppetNpc(CGameObject cobj)
	{
		CNpcObject cNpcObject = CObjAsCNpc(cobj);
		if (cNpcObject == null)
		{
			return false;
		}
		return cNpcObject.mNpcInfo.Script == "PuppetNpc";
	}

	public static bool bAltarNpc(CGameObject cobj)
	{
		CNpcObject cNpcObject = CObjAsCNpc(cobj);
		if (cNpcObject == null)
		{
			return false;
		}
		return cNpcObject.mNpcInfo.Script == "FrontierAltar";
	}

	public override void on_add_object()
	{
		base.on_add_object();
		if (this.mNpcInfo != null)
		{
			if (null != this.mDynamicUnit)
			{
				// Collision radius comes from the template; the unit computes no collision itself,
				// and isCollider below decides whether others are blocked.
				this.mDynamicUnit.dontComputeCollision = true;
				this.mDynamicUnit.collisionSize = (float)this.mNpcInfo.CollideRadius;
				// Because && binds tighter than ||, a ProtectBossNpc is never a collider. Other
				// NPCs are colliders only for types 2, 3, 8 and 121 or the WorshipNpc and
				// BuilderNpc scripts. For example, a type 3 boss with script ProtectBossNpc ends
				// up non-colliding.
				if (this.mNpcInfo.NpcType != 2 && this.mNpcInfo.NpcType != 3 && this.mNpcInfo.NpcType != 8 && this.mNpcInfo.NpcType != 121 && !(this.mNpcInfo.Script == "WorshipNpc") && !(this.mNpcInfo.Script == "BuilderNpc") || this.mNpcInfo.Script == "ProtectBossNpc")
				{
					this.mDynamicUnit.isCollider = false;
				}
				else
				{
					this.mDynamicUnit.isCollider = true;
				}
				this.mDynamicUnit.moveListener = new DynamicUnit.MoveListener(this.MoveState);
			}
			// Must run before InitYMoveControl reads job, because only the RandomAssemble setter
			// assigns it.
			this.NeedRandomAssemble();
			if (this.mNpcInfo.Script == "FrontierAltarBoss")
			{
				base.RegistPropChange("Nation", new CGameObject.OnPropChange(this.OnNationChange));
			}
			if (this.mNpcInfo.Script == "DoorNpc" || this.mNpcInfo.Script == "SafeAreaNpc" || this.mNpcInfo.ID == "npc1402020")
			{
				this.mDynamicUnit.isDoorOrSafeNpc = true;
			}
			else
			{
				this.mDynamicUnit.isDoorOrSafeNpc = false;
			}
			// Safe-area NPCs register a circle on the main role, centred on the destination's x
			// and z with SpringRange as radius, keyed by this object's identity so removal can
			// drop it.
			if (this.mNpcInfo.Script.Equals("SafeAreaNpc"))
			{
				CRoleObject mainRole = ObjectManager.mRole;
				if (null != mainRole)
				{
					UnityEngine.Vector2 centerPos = UnityEngine.Vector2.zero;
					centerPos.x = this.mDestPos.x;
					centerPos.y = this.mDestPos.z;
					Cricle2D circleArea = new Cricle2D(centerPos, (float)this.mNpcInfo.SpringRange);
					mainRole.AddSafeArea(this.mstrIdent, circleArea);
				}
			}
			if (this.mNpcInfo.Script.Equals("EscortNpc"))
			{
				this.mDynamicUnit.dynamicUnitType = DynamicUnitType.Other;
			}
			// ButtonName is either a plain button text or "expression,text". In the second form
			// the expression is evaluated and formatted with no decimals to give the scene key,
			// and the text after the comma becomes the button. Worship NPCs register under their
			// object identity with a fixed 8-unit distance instead of the template id.
			if (!string.IsNullOrEmpty(this.mNpcInfo.ButtonName))
			{
				if (bAltarNpc(this))
				{
					CheckPosManager.CheckNpcIsAdd(this.mNpcInfo.ID, Position, this.mNpcInfo.ButtonName, GameSceneManager.sceneID.ToString(), true, this.mstrIdent, this.mNpcInfo.CallBtnDis);
				}
				else if (bBattleNpc(this))
				{
					CheckPosManager.CheckNpcIsAdd(this.mNpcInfo.ID, Position, this.mNpcInfo.ButtonName, GameSceneManager.sceneID.ToString(), false, this.mstrIdent, this.mNpcInfo.CallBtnDis);
				}
				else if (bWorshipNpc(this))
				{
					string[] callInfo = this.mNpcInfo.ButtonName.Split(',');
					if (callInfo.Length > 1)
					{
						CheckPosManager.CheckNpcIsAdd(this.mstrIdent, Position, callInfo[1], Expression.Express(callInfo[0]).ToString("F0"), false, this.mstrIdent, 8f);
					}
					else
					{
						CheckPosManager.CheckNpcIsAdd(this.mstrIdent, Position, callInfo[0], GameSceneManager.sceneID.ToString(), false, this.mstrIdent, this.mNpcInfo.CallBtnDis);
					}
				}
				else
				{
					string[] callInfo2 = this.mNpcInfo.ButtonName.Split(',');
					if (callInfo2.Length > 1)
					{
						CheckPosManager.CheckNpcIsAdd(this.mNpcInfo.ID, Position, callInfo2[1], Expression.Express(callInfo2[0]).ToString("F0"), false, this.mstrIdent, this.mNpcInfo.CallBtnDis);
					}
					else
					{
						CheckPosManager.CheckNpcIsAdd(this.mNpcInfo.ID, Position, callInfo2[0], GameSceneManager.sceneID.ToString(), false, this.mstrIdent, this.mNpcInfo.CallBtnDis);
					}
				}
			}
			// Talk templates of NpcType 2 go to the shared CNpcTalkControl; others get their own
			// CNpcTalk, and removal undoes whichever was used.
			if (TemplateManager.GetTemplateData<NpcTalkData>().HasTemplate(this.mNpcInfo.ID))
			{
				if (!CheckNpcTalkType(this.mNpcInfo.ID))
				{
					this.cNpcTalk = new CNpcTalk(this);
					this.cNpcTalk.StartTalk(this.mstrIdent);
				}
				else
				{
					AddToTalkControl(this);
				}
			}
		}
	}

	public override bool RandomAssemble
	{
		get
		{
			return this.randomAssemble;
		}
		// Re-rolls appearance only when the value actually changes. Random.Range with ints
		// excludes the upper bound, so job is 1 to 3, vipLevel 0 to 5 and sex 1 to 2. A template
		// whose Resource contains "VIP" or "Sex" randomizes that attribute; otherwise it uses the
		// template's value.
		set
		{
			if (this.randomAssemble != value)
			{
				this.job = UnityEngine.Random.Range(1, 4);
				if (this.mNpcInfo != null)
				{
					if (this.mNpcInfo.Resource.Contains("VIP"))
					{
						this.vipLevel = UnityEngine.Random.Range(0, 6);
					}
					else
					{
						this.vipLevel = this.mNpcInfo.VIP;
					}
					if (this.mNpcInfo.Resource.Contains("Sex"))
					{
						this.sex = UnityEngine.Random.Range(1, 3);
					}
					else
					{
						this.sex = this.mNpcInfo.Sex;
					}
				}
				else
				{
					this.vipLevel = UnityEngine.Random.Range(0, 6);
					this.sex = UnityEngine.Random.Range(1, 3);
				}
			}
			this.randomAssemble = value;
		}
	}

	protected override void CreateState(bool flag)
	{
		// A warning-area component is added only on creation and only for templates with a
		// non-zero WarningAreaAngle, before the base creates the rest of the state.
		if (flag && null != this.mNpcInfo && 0 != this.mNpcInfo.WarningAreaAngle)
		{
			this.mNpcWarningArea = base.mVisualTrans.gameObject.AddComponent<MonsterWarningArea>();
		}
		base.CreateState(flag);
	}

	protected override void AddBoxCollider()
	{
		if (null == this.mFBX)
		{
			return;
		}
		BoxCollider _bcol = this.mFBX.GetComponent<BoxCollider>();
		if (_bcol == null)
		{
			_bcol = this.mFBX.AddComponent<BoxCollider>();
		}
		// A fixed 1x3x1 box centred 1.5 up, so its bottom sits at the model origin; it is enabled
		// only for BattleNpc.
		_bcol.size = new UnityEngine.Vector3(1f, 3f, 1f);
		_bcol.center = new UnityEngine.Vector3(0f, 1.5f, 0f);
		_bcol.enabled = bBattleNpc(this);
	}

	public void SetCollectEff()
	{
		// Shows the task-item effect only when the main role's collect list contains this template
		// id. The first call starts the load, and later calls re-enable the loaded effect.
		if (ObjectManager.mRole.collectItem.Contains(mNpcInfo.ID))
		{
			if (collectGameObject == null && !isloading)
			{
				isloading = true;
				Instance.Get<EffectControl>().LoadEffectAsset("EModel_TaskItem", OnColloctTargetEffect, true);
			}
			else if ((collectGameObject != null))
			{
				collectGameObject.SetActive(true);
			}
		}
	}

	public override void OnAssembleReady()
	{
		base.OnAssembleReady();
		// The model exists at this point, so the convoy prisoner setup that was skipped earlier
		// can now run.
		if (bConvoyNpc(this))
		{
			OnPropTruePrisonerChange(string.Empty);
		}
	}

	private void OnAnimatorProxyAddCallback(params object[] args)
	{
		AnimatorProxy _priap = args[0] as AnimatorProxy;
		if (null != _priap)
		{
			// The kneel trigger is registered as an animator callback, so it plays once the
			// proxy's animator is ready rather than immediately.
			_priap.RegisterAnimatorCall(delegate
			{
				_priap.PlayAnim(ActionName.Kneel, AnimatorControllerParameterType.Trigger);
			});
		}
	}

	/// <summary>
	/// Destroys the collect effect; with hideModel the NPC model is also hidden and shown again by
	/// a timer after 2 seconds. Nothing happens when no effect is loaded.
	/// </summary>
	public void OnCollectOver(bool hideModel = false)
	{
		if (collectGameObject != null)
		{
			EffectControl.DestroyEffect(collectGameObject);
			collectGameObject = null;
			if (hideModel)
			{
				mFBX.SetActive(false);
				TimerManager.AddDelayTimer("OnCollectOverHideModel", 2f, CollecteShowModel, new object[0]);
			}
		}
	}

	private void CollecteShowModel(object[] args)
	{
		if (null != mFBX)
		{
			mFBX.SetActive(true);
		}
	}

	/// <summary>
	/// Load callback for SetCollectEff: stores the effect, clears the loading flag and places it at
	/// the NPC position.
	/// </summary>
	private void OnColloctTargetEffect(object[] args)
	{
		collectGameObject = args[0] as GameObject;
		isloading = false;
		collectGameObject.transform.position = Position;
	}

	protected override void AddObjName()
	{
		CRoleObject mainRole = ObjectManager.mRole;
		if (null == mainRole || null == mNpcInfo)
		{
			return;
		}
		// Border scenes always show names. Elsewhere BattleNpc, types 4, 5 and 200 and above, and
		// convoy NPCs show a name. Types 2, 3, 8, 121 and 122, and AITemplate 17, also show HP
		// unless their nation is the no-nation value 99.
		if (GameSceneManager.GetSceneMode() == SceneMode.Border)
		{
			ShowObjName();
		}
		else
		{
			if (bBattleNpc(this) || mNpcInfo.NpcType == 5 || mNpcInfo.NpcType >= 200 || bConvoyNpc(this) || mNpcInfo.NpcType == 4)
			{
				ShowObjName();
			}
			if (mNpcInfo.NpcType == 121 || mNpcInfo.NpcType == 2 || mNpcInfo.NpcType == 3 || mNpcInfo.NpcType == 122 || mNpcInfo.NpcType == 8 || mNpcInfo.AITemplate == 17)
			{
				ShowObjName();
				if (this.Nation != NPC_HASNOT_NATION)
				{
					ShowObjHP();
				}
			}
		}
	}

	protected override void OnActive(bool flag)
	{
		// Returns before anything, including mbCanActive, changes while the visual transform is
		// missing.
		if (mVisualTrans == null)
		{
			return;
		}
		if (flag)
		{
			SetCollectEff();
		}
		else
		{
			OnCollectOver();
		}
		mbCanActive = flag;
		bool trap = bTrapNpc(this);
		// Trap NPCs skip the normal activation and load through PlayTrapNpc with an 18-unit
		// culling distance; all other NPCs go through the base.
		if (mbCanActive)
		{
			if (trap)
			{
				PlayTrapNpc();
				if (null != mDynamicUnit)
				{
					mDynamicUnit.SetCullingDistance(18f);
				}
			}
			else
			{
				base.OnActive(flag);
			}
			if (cNpcTalk != null)
			{
				cNpcTalk.OnShow();
			}
			// ShowStreet NPCs play their street action once the animator is ready and raise the
			// head point to 6.4 so the head panel clears the taller model.
			if (bCheckShowStreet(this))
			{
				if (null != ap)
				{
					ap.RegisterAnimatorCall(delegate()
					{
						DoAction(ActionName.Showstreets);
					});
				}
				if (null != headpoint)
				{
					headpoint.transform.localPosition = new UnityEngine.Vector3(0f, 6.4f, 0f);
				}
			}
			if (bCheckKneelNPC(this) && null != ap)
			{
				ap.RegisterAnimatorCall(delegate()
				{
					DoAction(ActionName.Kneel);
				});
			}
			// Convoy NPCs make an already built prisoner kneel again on reactivation, then refresh
			// the QC effect.
			if (bConvoyNpc(this))
			{
				if (null != convoyProsoner)
				{
					AnimatorProxy _priap = convoyProsoner.GetComponent<AnimatorProxy>();
					if (null != _priap)
					{
						_priap.RegisterAnimatorCall(delegate()
						{
							_priap.PlayAnim(ActionName.Kneel, AnimatorControllerParameterType.Trigger);
						});
					}
				}
				CheckQCEffect();
			}
		}
		else
		{
			base.OnActive(flag);
			if (cNpcTalk != null)
			{
				cNpcTalk.OnHide();
			}
		}
	}

	protected override void InitYMoveControl()
	{
		base.InitYMoveControl();
		// NPCs can never use qinggong or swim. Movement control is initialized from the job's
		// qinggong info only when RandomAssemble has set a job; job 0 keeps the base setup.
		mDynamicUnit.canQinggong = false;
		mDynamicUnit.canSwim = false;
		if (this.job == 0)
		{
			return;
		}
		mDynamicUnit.InitYMoveControl(ObjectManager.GetQinggongInfos((RoleJob)this.job), false);
	}

	private void PlayTrapNpc()
	{
		// Waits until the object is active and has a master, and then runs once; called from both
		// OnActive and OnPropMasterChange so either order of arrival works.
		if (!mbCanActive || string.IsNullOrEmpty(this.mstrMaster))
		{
			return;
		}
		if (this.bLoadedSkillNpc)
		{
			return;
		}
		if (mNpcInfo != null)
		{
			// The model path is read from the Resource property, and the base activation runs only
			// when it is non-empty. The loaded flag is set even when nothing was activated.
			mDataObject.QueryPropString("Resource", ref mstrModel);
			if (!string.IsNullOrEmpty(mstrModel))
			{
				base.OnActive(true);
			}
		}
		bLoadedSkillNpc = true;
	}

	protected void NeedRandomAssemble()
	{
		// Only CustomNpc scripts get a random appearance.
		this.RandomAssemble = bCustomNpc(this);
	}

	protected override void MoveState(bool flag)
	{
		// Movement state is ignored while a HurtTag animation plays, so a hit reaction is not
		// overridden by run or idle; a mount mirrors the run state.
		if (!IsPlayingAnimTag("HurtTag"))
		{
			base.MoveState(flag);
			if (null != this.mMountBehaviour)
			{
				this.mMountBehaviour.PlayAnim(ActionName.AC_MOUNT_RUN, AnimatorControllerParameterType.Bool, mMoveState);
			}
		}
	}

	public void AddCampBattleFlagObjs()
	{
		if (null != this.mFBX)
		{
			// GetBuildingId returns -1 for templates that are not battle buildings; for others the
			// model is stored or replaced under that id and recoloured.
			int id = TemplateManager.GetTemplateData<BattleBuildingData>().GetBuildingId(this.mNpcInfo.ID);
			if (id != -1)
			{
				if (ObjectManager.mRole.campBattleFlags.ContainsKey(id))
				{
					ObjectManager.mRole.campBattleFlags[id] = mFBX;
				}
				else
				{
					ObjectManager.mRole.campBattleFlags.Add(id, mFBX);
				}
				ObjectManager.mRole.ChangeFlagColor(id, true);
			}
		}
	}

	public void AddMultiNpcObjs()
	{
		if (null != this.mFBX)
		{
			// Indexer assignment keeps one entry per server id, replacing any earlier object.
			ObjectManager.mRole.multiObjNpcDic[this.serverID] = this;
			ChangeColorObj(this.serverID);
		}
	}

	public void ChangeColorObj(int serverID)
	{
		if (!ObjectManager.mRole.multiObjNpcDic.ContainsKey(serverID))
		{
			return;
		}
		GameObject go = ObjectManager.mRole.multiObjNpcDic[serverID].mFBX;
		if (null == go)
		{
			return;
		}
		GameObject whiteFlag = Extensions.FindChild(go, "Zhanqi_bai", null);
		GameObject redFlag = Extensions.FindChild(go, "Zhanqi_hong", null);
		GameObject blueFlag = Extensions.FindChild(go, "Zhanqi_lan", null);
		// All three flag children must exist; exactly one is shown, chosen by GetColor.
		if (whiteFlag != null && redFlag != null && blueFlag != null)
		{
			int color = GetColor();
			whiteFlag.SetActive(color == 0);
			redFlag.SetActive(color == 1);
			blueFlag.SetActive(color == 2);
		}
	}

	/// <summary>
	/// Nations 1 and 2 give red (1) when they match the main role and blue (2) otherwise; any other
	/// nation gives white (0). For example, an NPC of nation 2 seen by a nation-1 role shows blue.
	/// </summary>
	private int GetColor()
	{
		if (this.Nation == 1 || this.Nation == 2)
		{
			if (this.Nation == ObjectManager.mRole.Nation)
			{
				return 1;
			}
			return 2;
		}
		return 0;
	}

	private void SetCantBeAtkEffect()
	{
		if (mDataObject != null)
		{
			mDataObject.QueryPropInt("CantBeAttack", ref mCantBeAttack);
		}
		// The configured effect is chosen by script (revive, BIStage or ProtectBoss). It is played
		// while CantBeAttack is false and removed while it is true; other scripts build an empty
		// string and nothing is done.
		if (!CantBeAttack)
		{
			if (null == this.mVisualTrans)
			{
				return;
			}
			StringBuilder sb = new StringBuilder();
			if (bReviveNpc(this))
			{
				sb.Append(GameConfigManager.GetConfigDataById("ReviveNpcCantBeAttackEffect"));
			}
			else if (this.mNpcInfo.Script == "BIStageNpc")
			{
				sb.Append(GameConfigManager.GetConfigDataById("BIStageNpcCantBeAttackEffect"));
			}
			else if (this.mNpcInfo.Script == "ProtectBossNpc")
			{
				sb.Append(GameConfigManager.GetConfigDataById("ProtectBossNpcCantBeAttackEffect"));
			}
			if (sb.Length > 0)
			{
				Instance.Get<EffectControl>().PlayEffect(sb.ToString(), this, -1f, 1f, 0f, null);
			}
		}
		else
		{
			StringBuilder sb2 = new StringBuilder();
			if (bReviveNpc(this))
			{
				sb2.Append(GameConfigManager.GetConfigDataById("ReviveNpcCantBeAttackEffect"));
			}
			else if (this.mNpcInfo.Script == "BIStageNpc")
			{
				sb2.Append(GameConfigManager.GetConfigDataById("BIStageNpcCantBeAttackEffect"));
			}
			else if (this.mNpcInfo.Script == "ProtectBossNpc")
			{
				sb2.Append(GameConfigManager.GetConfigDataById("ProtectBossNpcCantBeAttackEffect"));
			}
			if (sb2.Length > 0)
			{
				EffectControl.RemoveEffectGo(this, sb2.ToString(), true);
			}
		}
	}

	private void SetMapCollision(int imapGridID)
	{
		MapCollision info = MapCollisionManager.GetMapCollisionInfo(imapGridID);
		if (info == null || null == mDynamicUnit)
		{
			return;
		}
		// The collision record's grid string is parsed into integers and handed to the unit as
		// custom collision.
		this.mDynamicUnit.grids = TemplateUtilTools.ParseInts(info.mapCollision);
		this.mDynamicUnit.SetCustomCollision(true);
	}

	protected override void BornAction()
	{
		if (bCheckShowStreet(this))
		{
			ap.RegisterAnimatorCall(delegate()
			{
				DoAction(ActionName.Showstreets);
			});
			headpoint.transform.localPosition = new UnityEngine.Vector3(0f, 6.4f, 0f);
		}
		if (bCheckKneelNPC(this))
		{
			ap.RegisterAnimatorCall(delegate()
			{
				DoAction(ActionName.Kneel);
			});
		}
		if (bGuildDrinkNpc(this))
		{
			SetDrinkNpcState(ObjectManager.mRole.curDrinkNpcUid, ObjectManager.mRole.curDrinkLevel);
		}
		// BornState 1 plays the Born animation plus any template birth effect; any other state
		// fades the model in. The attackability effect is applied afterwards in both cases.
		if (this.miBornState == 1)
		{
			mAnimator.Play("Born");
			if (!string.IsNullOrEmpty(this.mNpcInfo.BornEffect))
			{
				Instance.Get<EffectControl>().PlayEffect(this.mNpcInfo.BornEffect, this, -1f, 1f, 0f, null);
			}
		}
		else
		{
			TweenAlpha(SetAlpha.FadeType.FadeIn, null);
		}
		SetCantBeAtkEffect();
	}

	public override void OnRemoveObjectBefore(bool bImmediatelyDelete = false)
	{
		if (mNpcInfo == null)
		{
			return;
		}
		// Undoes on_add_object's button registration; runs before the base so mNpcInfo and the
		// identity are still available.
		CheckPosManager.RemoveNpc(mNpcInfo.ID, mstrIdent);
		if (null != mDynamicUnit && 0 != miMapGridID)
		{
			mDynamicUnit.SetCustomCollision(false);
		}
		if (this.mstrScript.Equals("TrapNpc") && null != mVisualTrans)
		{
			// Destroys every child effect under a trap NPC's visual transform, walking from the
			// last child to the first.
			for (int i = mVisualTrans.childCount - 1; 0 <= i; i--)
			{
				Transform tsChild = mVisualTrans.GetChild(i);
				if (null != tsChild)
				{
					EffectControl.DestroyEffect(tsChild.gameObject);
				}
			}
		}
		if (this.mstrScript.Equals("SafeAreaNpc"))
		{
			CRoleObject mainRole = ObjectManager.mRole;
			if (null != mainRole)
			{
				mainRole.RemoveSafeArea(this.mstrIdent);
			}
		}
		if (bGuildDrinkNpc(this))
		{
			Instance.Get<EffectControl>().DestroyObjectEffect(this);
		}
		// An NPC without its own CNpcTalk may have been added to the shared talk control, so it is
		// removed there instead.
		if (cNpcTalk != null)
		{
			cNpcTalk.StopTalk(this);
		}
		else
		{
			DelFormTalkControl(this);
		}
		base.OnRemoveObjectBefore(bImmediatelyDelete);
	}

	public override void OnRemoveObject()
	{
		base.OnRemoveObject();
		// Clearing the template info after base removal makes every static predicate return false
		// for this object from now on.
		mNpcInfo = null;
	}

	public override void OnMoving()
	{
		if (mDataObject == null)
		{
			return;
		}
		int _mode = mDataObject.GetMode();
		// Movement updates are dropped when there is no dynamic unit, or when its MoveType is 1
		// and the data object's mode is anything other than 257.
		if (mDynamicUnit == null || (mDynamicUnit.MoveType == 1 && _mode != 257))
		{
			return;
		}
		base.OnMoving();
	}

	public override void OnLocation()
	{
		base.OnLocation();
	}

	/// <summary>
	/// Registered only for FrontierAltarBoss scripts in on_add_object, so their flag colours follow
	/// nation changes.
	/// </summary>
	public void OnNationChange(string strPropName)
	{
		ChangeColorObj(this.serverID);
	}

	/// <summary>
	/// Timer callback from OnPropDeadChange that restores normal game speed.
	/// </summary>
	private void RecoverTimeScale(object[] args)
	{
		UnityEngine.Time.timeScale = 1f;
	}

	public void TweenAlpha(SetAlpha.FadeType type, Action cb = null)
	{
		// Missing template info or model logs an error, but the callback still runs so callers
		// waiting on the fade are not left hanging.
		if (null == mNpcInfo || null == mFBX)
		{
			if (null != cb)
			{
				cb();
			}
			LogSystem.LogError(new object[]
			{
				string.Format("Npc createId {0} tween alpha faild ! mNpcInfo {1} null, mFBX {2} null !", this.miCreateID, (null != this.mNpcInfo) ? "isn't" : "is", (null != this.mFBX) ? "isn't" : "is")
			});
			return;
		}
		// These scripts never fade; their callback runs immediately.
		if (mNpcInfo.Script == "BuildingNpc" || mNpcInfo.Script == "FrontierAltarBoss" || mNpcInfo.Script == "BattleNpc" || mNpcInfo.Script == "CustomNpc" || mNpcInfo.Script == "PuppetNpc")
		{
			if (null != cb)
			{
				cb();
			}
		}
		else
		{
			SetAlpha m_setAlpha = mFBX.GetComponent<SetAlpha>();
			if (m_setAlpha == null)
			{
				m_setAlpha = mFBX.AddComponent<SetAlpha>();
			}
			// Adds a SetAlpha component on first use and fades the skinned mesh renderers in the
			// requested direction.
			m_setAlpha.StartAlphaTween(type, SkinnedMeshRenderers, false, cb);
		}
	}

	private bool CheckNpcTalkType(string id)
	{
		return TemplateManager.GetTemplateData<NpcTalkData>().HasTemplate(id) && TemplateManager.GetTemplateData<NpcTalkData>().GetTemplate(id).NpcType == 2;
	}

	private void AddToTalkControl(CNpcObject npc)
	{
		if (Instance.Contains<CNpcTalkControl>())
		{
			Instance.Get<CNpcTalkControl>().AddNpcToDic(npc);
		}
	}

	private void DelFormTalkControl(CNpcObject npc)
	{
		if (Instance.Contains<CNpcTalkControl>())
		{
			Instance.Get<CNpcTalkControl>().DelNpcFromDic(npc);
		}
	}

	public void PlayBossWarningSkill(string skill)
	{
		// Plays the animation tied to a skill's effect; an unknown skill or effect does nothing.
		SkillInfo sk = Instance.Get<SkillControl>().GetSkillInfo(skill);
		if (sk != null)
		{
			PlayEffectInfo pei = Instance.Get<PlayEffectContorl>().GetEffectInfo(sk.Effect);
			if (pei != null)
			{
				base.DoAction(pei.AnimHash);
			}
		}
	}

	public void SetDrinkNpcState(string uid, int curLevel)
	{
		if (ObjectManager.mRole == null)
		{
			return;
		}
		GuildDineLevelTpl tpl = TemplateManager.GetTemplateData<GuildDineLevelData>().GetTpl(curLevel);
		if (tpl == null)
		{
			return;
		}
		int buffId = tpl.DineAddProp;
		// Once the drink player count reaches curLevel the head panel shows the level's buff. At
		// exactly curLevel, a celebration effect plays on the player with uid. The dine level is
		// the ID of the last template whose NeedNumber equals curLevel; level 2 and level 3 each
		// use their own configured effect, and other levels leave the effect string empty.
		if (ObjectManager.mRole.curDrinkPlayerCount >= curLevel)
		{
			if (null != this.mPlayerHeadPanel)
			{
				this.mPlayerHeadPanel.SetGuildDrinkBuff(uid, buffId, 1);
			}
			if (ObjectManager.mRole.curDrinkPlayerCount == curLevel && ObjectManager.mObjects.ContainsKey(uid))
			{
				int dineLevel = 0;
				GuildDineLevelTpl[] dataArr = TemplateManager.GetTemplateData<GuildDineLevelData>().data;
				if (dataArr != null)
				{
					for (int i = 0; i < dataArr.Length; i++)
					{
						if (dataArr[i].NeedNumber == curLevel)
						{
							dineLevel = dataArr[i].ID;
						}
					}
				}
				string effect = string.Empty;
				if (dineLevel == 2)
				{
					effect = GameConfigManager.GetStrVal("GuildDineEffect1");
				}
				else if (dineLevel == 3)
				{
					effect = GameConfigManager.GetStrVal("GuildDineEffect2");
				}
				Instance.Get<EffectControl>().PlayEffect(effect, ObjectManager.mObjects[uid], -1f, 1f, 0f, null);
			}
		}
	}

	public override void AnimatorStateChange(IdleType idleT, RunType runT)
	{
		// Only CustomNpc scripts follow idle and run animator state changes.
		if (bCustomNpc(this))
		{
			base.AnimatorStateChange(idleT, runT);
		}
	}
}
