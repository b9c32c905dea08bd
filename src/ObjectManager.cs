/*
 * Keeps the client-side registry of scene objects and keeps it in step with server events.
 * Initialize subscribes handlers for add, remove, move, location, link and grid events, then
 * starts loading the qinggong table and applies the current shadow settings. OnAddObject and
 * CallAddObject build a role, player or NPC wrapper from the core scene object and register it in
 * several lookup maps. The remove handlers, RemovePlayerAll and Release take entries back out of
 * those maps. Every field is static, so Release must run before Initialize is called again, or
 * each handler ends up subscribed twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Galletro.Client.Base;
using Galletro.Client.Core;
using Galletro.Client.Logic;
using Galletro.Log;

public class ObjectManager
{
	/// <summary>
	/// Called with { object, true } after a registration and with { object, false } after a server
	/// removal; Release drops every subscriber.
	/// </summary>
	public static UserDelegate ObjAddOrRemoveChange = new UserDelegate();

	/// <summary>
	/// Primary map, keyed by the server object id as a string. Every event handler looks objects up
	/// here.
	/// </summary>
	public static DictionaryEx<string, CGameObject> mObjects = new DictionaryEx<string, CGameObject>();

	/// <summary>
	/// Holds only objects that already had a dynamic unit when AddObject ran, keyed by miCreateID.
	/// FindObjectsByPos scans this map, not mObjects.
	/// </summary>
	public static DictionaryEx<int, CGameObject> mUnitObjects = new DictionaryEx<int, CGameObject>();

	/// <summary>
	/// Maps a visual Transform back to its wrapper, which lets hit tests and raycasts resolve a
	/// scene object. UpdateShadowQuality also walks this map.
	/// </summary>
	public static Dictionary<Transform, CGameObject> mObjTrans = new Dictionary<Transform, CGameObject>();

	public static Dictionary<RoleJob, List<QinggongInfo>> qInggongInfoMap = new Dictionary<RoleJob, List<QinggongInfo>>();

	/// <summary>
	/// Target list kept by AddOrRemoveObjForAttack. It holds no duplicates.
	/// </summary>
	public static List<CGameObject> CanBeAttackObjects = new List<CGameObject>();

	public static CRoleObject _mRole = null;

	public static CRoleObject mRole
	{
		get
		{
			return _mRole;
		}
		set
		{
			// Clearing the role also detaches the first-person camera, so the camera does not keep
			// following a released object.
			if (value == null)
			{
				FirstPersonCameraControl firstPersonCameraControl = Instance.Get<FirstPersonCameraControl>();
				if (firstPersonCameraControl != null)
				{
					firstPersonCameraControl.target = null;
				}
			}
			_mRole = value;
		}
	}

	public static IGameSceneObject GetRoleDataObj()
	{
		if (mRole != null)
		{
			return mRole.mDataObject;
		}
		return null;
	}

	/// <summary>
	/// A duplicate id is logged and then overwritten, so the newest wrapper wins. Subscribers to
	/// ObjAddOrRemoveChange are notified last, once the wrapper can be found through both maps.
	/// </summary>
	public static void AddObject(string strIdent, CGameObject o)
	{
		if (o == null) { return; }

		if (mObjects.ContainsKey(strIdent))
		{
			LogSystem.Log("Add Object Already Exist");
		}

		mObjects[strIdent] = o;

		if (o.mDynamicUnit != null)
		{
			mUnitObjects[o.miCreateID] = o;
		}
		else
		{
			LogSystem.LogFormat(".............." );
		}
		
		ObjAddOrRemoveChange.ExecuteCalls(new object[] { o, true });
	}

	/// <summary>
	/// Dictionary.Add throws on a duplicate key, so each transform may be registered only once
	/// until OnRemoveObjectBefore or a clear removes it.
	/// </summary>
	public static void AddObject(Transform trans, CGameObject o)
	{
		if (trans == null || o == null) { return; }

		mObjTrans.Add(trans, o);
	}

	/// <summary>
	/// Shared scratch list reused by FindObjectsByPos. Calls are not reentrant, and the list is
	/// overwritten on every call.
	/// </summary>
	private static List<CGameObject> findObjList = new List<CGameObject>();

	public static CGameObject FindObject(string strIdent)
	{
		CGameObject val;
		if (mObjects.TryGetValue(strIdent, out val))
		{
			return val;
		}
		return null;
	}

	/// <summary>
	/// Linear scan that returns the first match in enumeration order. Null comes back when nothing
	/// matches.
	/// </summary>
	public static CGameObject FindObjectByConfig(string config)
	{
		foreach (KeyValuePair<string, CGameObject> obj in mObjects)
		{
			if (obj.Value.mConfig.Equals(config))
			{
				return obj.Value;
			}
		}
		return null;
	}

	/// <summary>
	/// Despite the name, this looks up by creation id in mUnitObjects.
	/// </summary>
	public static CGameObject FindObjectByName(int iCreateID)
	{
		CGameObject val;
		if (mUnitObjects.TryGetValue(iCreateID, out val))
		{
			return val;
		}
		return null;
	}

	/// <summary> 获取pos附近的obj列表，可以指定返回的objNum个数
	/// 在range范围内寻找
	/// </summary>
	public static CGameObject[] FindObjectsByPos(Vector3 pos, float range, int objNum)
	{
		// Only players and battle NPCs within the 2D range are gathered. The method returns null
		// when none qualify, instead of an empty array.
		findObjList.Clear();
		Vector3 objPos = Vector3.zero;
		foreach (KeyValuePair<int, CGameObject> i in mUnitObjects)
		{
			objPos = i.Value.Position;
			if (MathUtils.Distance2DLessEqual(pos, objPos, range))
			{
				if (i.Value is CPlayerObject || CNpcObject.bBattleNpc(i.Value))
				{
					findObjList.Add(i.Value);
				}
			}
		}

		if (findObjList.Count <= 0)
		{
			return null;
		}

		// Sorts by descending distance, so the farthest candidate comes first. With distances 3, 1
		// and 2, the order becomes 3, 2, 1.
		findObjList.Sort(delegate(CGameObject x, CGameObject y)
		{
			float ret1, ret2;
			ret1 = MathUtils.Distance2D(pos, x.Position);
			ret2 = MathUtils.Distance2D(pos, y.Position);
			if (ret1 == ret2)
			{
				return 0;
			}

			// 大的靠前, n descend, A < B return 1; A > B return -1;
			if (ret1 > ret2)
			{
				return -1;
			}
			else
			{
				return 1;
			}
		});

		//取出来，给客户端攻击列表
		CGameObject[] targets = new CGameObject[objNum];
		for (int i = 0; i < targets.Length; i++)
		{
			if (i < findObjList.Count)
			{
				targets[i] = findObjList[i];
			}
		}

		return targets;
	}

	public static CGameObject FindObject(Transform trans)
	{
		if (trans == null)
		{
			return null;
		}
		CGameObject val;
		if (mObjTrans.TryGetValue(trans, out val))
		{
			return val;
		}
		return null;
	}

	public static CGameObject FindObjectByName(string name)
	{
		foreach (KeyValuePair<string, CGameObject> obj in mObjects)
		{
			if (obj.Value.Name.Equals(name))
			{
				return obj.Value;
			}
		}
		return null;
	}

	/// <summary>
	/// Undoes Initialize by clearing all registries and unsubscribing every server event handler
	/// and the quality callback. Setting mRole to null also clears the camera target.
	/// </summary>
	public static void Release()
	{
		mRole = null;
		ObjAddOrRemoveChange.ClearCalls();
		CanBeAttackObjects.Clear();
		mObjects.Clear();
		mUnitObjects.Clear();
		mObjTrans.Clear();
		Events<SysEventServerAddObject>.RemoveListener(OnAddObject);
		Events<SysEventServerRemoveObject>.RemoveListener(OnRemoveObject);
		Events<SysEventServerRemoveObjectBefore>.RemoveListener(OnRemoveObjectBefore);
		Events<SysEventServerMoving>.RemoveListener(OnMoving);
		Events<SysEventServerLocation>.RemoveListener(OnLocation);
		Events<SysEventServerLinkTo>.RemoveListener(OnLinkTo);
		Events<SysEventServerUnLink>.RemoveListener(OnUnLink);
		Events<SysEventServerLocationGrid>.RemoveListener(OnLocationGrid);
		SystemSetting.imageQualityCallback.RemoveCalls(UpdateShadowQuality);
	}

	public static void Initialize()
	{
		Events<SysEventServerAddObject>.AddListener(OnAddObject);
		Events<SysEventServerRemoveObject>.AddListener(OnRemoveObject);
		Events<SysEventServerRemoveObjectBefore>.AddListener(OnRemoveObjectBefore);
		Events<SysEventServerMoving>.AddListener(OnMoving);
		Events<SysEventServerLocation>.AddListener(OnLocation);
		Events<SysEventServerLinkTo>.AddListener(OnLinkTo);
		Events<SysEventServerUnLink>.AddListener(OnUnLink);
		Events<SysEventServerLocationGrid>.AddListener(OnLocationGrid);
		LoadQinggongInfos();
		SystemSetting.imageQualityCallback.AppendCalls(UpdateShadowQuality);
		// Applies the current image quality right away, instead of waiting for the next settings
		// change.
		UpdateShadowQuality(new object[] { SystemSetting.ImageQuality });
	}

	public static void OnLocationGrid(SysEventServerLocationGrid obj)
	{
		string strObjId = obj.ObjID.ToString();
		CGameObject gameObj = ObjectManager.FindObject(strObjId);
		if (gameObj != null)
		{
			gameObj.on_location_grid();
		}
	}

	private static AssetCallBack alw;

	/// <summary>
	/// Returns early while the game or its core is unavailable. For the local player it also closes
	/// the login, create-role and choose-role panels, because entering the scene ends those flows.
	/// </summary>
	public static void OnAddObject(SysEventServerAddObject obj)
	{
		Game game = Instance.Get<Game>();
		if (game == null || game.GetCore() == null)
		{
			return;
		}

		if (game.GetCore().IsPlayer(obj.ObjID.ToString()))
		{
			CallAddRoleObject(new object[] { obj.ObjID.ToString() });

			//判断是不是要关闭界面？
			if (UIManager.HasPanel<LoginPanel>())
			{
				UIManager.HidePanel(UIManager.GetPanelScript<LoginPanel>(), true);
			}
			
			if (UIManager.HasPanel<CreateRolePanel>())
			{
				UIManager.HidePanel(UIManager.GetPanelScript<CreateRolePanel>(), true);
			}

			if (UIManager.HasPanel<ChooseRolePanel>())
			{
				UIManager.HidePanel(UIManager.GetPanelScript<ChooseRolePanel>(), true);
			}
		}
		else
		{
			CallAddObject(obj.ObjID.ToString());
		}
	}

	public static void CallAddRoleObject(params object[] args)
	{
		string strIdent = args[0] as string;
		CallAddObject(strIdent);
	}

	/// <summary>
	/// Builds the wrapper from the core scene object. The Type property chooses the class, and any
	/// other type is ignored. Exceptions are caught and logged, so a bad object cannot stop event
	/// dispatch.
	/// </summary>
	public static void CallAddObject(string strIdent)
	{
		try
		{
			Game game = Instance.Get<Game>();
			if (game == null || game.GetCore() == null)
			{
				return;
			}

			IGameSceneObject obj = game.GetCore().GetSceneObject(strIdent);

			if (obj == null)
			{
				return;
			}

			CGameObject gameObj = null;

			int objType = 0;
            
            //获取类型
            if (obj.QueryPropInt("Type", ref objType))
			{
				string szRes = string.Empty;
				CGameObject.OBJECT_TYPES_ENUM eType = (CGameObject.OBJECT_TYPES_ENUM)objType;
				switch (eType)
				{
					case CGameObject.OBJECT_TYPES_ENUM.TYPE_PLAYER: //角色
						{
							obj.QueryPropString("Resource", ref szRes);

							CGameObject el;
							// Skips re-adding a player whose registered model matches the current
							// Resource. If the model differs, a fresh wrapper replaces the old
							// one.
							if (mObjects.TryGetValue(strIdent.ToString(), out el) && el != null && el.mstrModel == szRes)
							{
								LogSystem.LogWarning("CallAddObject：object add error!!!");
								return;
							}

							//判断是不是自己的角色
							if (game.GetCore().IsPlayer(strIdent))
							{
								gameObj = new CRoleObject();
								mRole = gameObj as CRoleObject;
							}
							else
							{
								gameObj = new CPlayerObject();
							}
						}
						break;
					case CGameObject.OBJECT_TYPES_ENUM.TYPE_NPC:	//npc
						{
							string szConfig = string.Empty;
							if (!obj.QueryPropString("Config", ref szConfig))
							{
								LogSystem.Log("could not get Config: ", strIdent);
							}

							// An NPC with no Config is not created at all.
							if (string.IsNullOrEmpty(szConfig))
							{
								return;
							}

							string szScript = string.Empty;
							if (!obj.QueryPropString("Script", ref szScript))
							{
								LogSystem.Log("could not get Script: ", strIdent);
							}

							// A guide-door NPC is dropped once the current player's GuideFinish
							// property equals 1, so the tutorial door disappears after the guide
							// is complete.
							if(szScript == "GuideDoorNpc")
							{
								IGameSceneObject gsoRole = game.GetCore().GetCurrentPlayer();
								if(gsoRole != null)
								{
									int iGff = 0;
									gsoRole.QueryPropInt("GuideFinish", ref iGff);

									if(iGff == 1)
									{
										return;
									}
								}
							}

							NpcClientTpl npcInfo = NPCManager.GetObjectInfo(szScript, szConfig);

							CNpcObject gmnpc = new CNpcObject();
							gameObj = gmnpc;

							if (npcInfo != null)
							{
								string szModel = string.Empty;
								obj.QueryPropString("Resource", ref szModel);

								if (!string.IsNullOrEmpty(szModel))
								{
									// Pet models get the role model path prefix. A pet that
									// belongs to the local role is registered as its partner.
									if (szScript.Equals("PetNpc"))
									{
										szModel = UtilTools.StringBuilder(ResourceDefine.RoleModelPath, szModel);

										if (CNpcObject.bIsPetAndOfRole(gameObj))
										{
											mRole.SetMyPartner(gameObj);
										}
									}
									npcInfo.Resource = szModel;
								}

								szRes = npcInfo.Resource;
							}
							else
							{
								// A missing template is only logged. The NPC is still created, and
								// its model stays empty.
								LogSystem.LogError("NPCError: not found ", szScript, " ", szConfig, TextManager.GetString("NpcError"));
							}

							gmnpc.mNpcInfo = npcInfo;
						}
						break;
					default:
						{
							return;
						}
				}

				if (gameObj != null)
				{
					gameObj.miType = eType; //对象类型
					gameObj.mDataObject = obj;
					// The wrapper becomes the data listener before on_add_object runs, so property
					// changes fired during setup reach it.
					obj.SetDataListener(gameObj);

					gameObj.mstrRes = UtilTools.StringBuilder(ResourceDefine.OtherPath, "RoleRoot");
					gameObj.mstrModel = szRes;
					gameObj.mstrIdent = strIdent;
					gameObj.on_add_object();
					AddObject(strIdent, gameObj);

					// Tells every registered object that this id has appeared, which lets pending
					// links bind. Objects escorting this id also get the ride callback.
					foreach (var obligObj in mObjects)
					{
						obligObj.Value.onlinkdelegate.ExecuteCalls(strIdent);

						if (strIdent.Equals(obligObj.Value.id_escort.ToString()))
						{
							obligObj.Value.ride_escort_obj_delegate.ExecuteCalls(strIdent);
						}
					}
				}
			}
			else
			{
				LogSystem.Log("could not find type: ", strIdent);
				return;
			}

		}
		catch (Exception ex)
		{
			LogSystem.LogError("on_add_object catch error", ex.ToString());
		}
	}

	/// <summary>
	/// Drops the object from both id maps and from the attack list. The transform mapping is
	/// removed earlier, in OnRemoveObjectBefore.
	/// </summary>
	public static void OnRemoveObject(SysEventServerRemoveObject args)
	{
		string sIdent = args.ObjID.ToString();
		CGameObject gameObj = FindObject(sIdent);

		if (gameObj != null)
		{
			mObjects.Remove(sIdent);
			mUnitObjects.Remove(gameObj.miCreateID);
			ObjAddOrRemoveChange.ExecuteCalls(new object[] { gameObj, false });

			AddOrRemoveObjForAttack(gameObj, false);
		}
	}

	public static void OnRemoveObjectBefore(SysEventServerRemoveObjectBefore obj)
	{
		string strIdent = obj.ObjID.ToString();
		CGameObject gameObj;
		if (mObjects.TryGetValue(strIdent, out gameObj))
		{
			if (gameObj != null)
			{
				// Runs while the wrapper can still be found: prop bindings and the transform entry
				// are cleared first, then the object tears itself down.
				BindPropManager.UnBindAllProp(strIdent);

				if (gameObj.mVisualTrans != null)
				{
					mObjTrans.Remove(gameObj.mVisualTrans);
				}

				gameObj.OnRemoveObjectBefore(false);
			}
		}
	}

	public static void OnMoving(SysEventServerMoving obj)
	{
		string strIdent = obj.ObjID.ToString();
		CGameObject gameObj;
		if (mObjects.TryGetValue(strIdent, out gameObj) && gameObj != null)
		{
			gameObj.OnMoving();
		}
		else
		{
			LogSystem.LogWarning("Recive on_moving , but ", strIdent, " you can't find in mObjects");
		}
	}

	public static void OnLocation(SysEventServerLocation obj)
	{
		string strIdent = obj.ObjID.ToString();
		CGameObject gameObj;
		if (mObjects.TryGetValue(strIdent, out gameObj))
		{
			if (gameObj != null)
			{
				gameObj.OnLocation();
			}
		}
	}

	public static void OnLinkTo(SysEventServerLinkTo obj)
	{
		string sSelfId = obj.Self.ToString();
		string sOtherId = obj.Target.ToString();

		// Packs position into xyz and orientation into w for OnLinkTo.
		Vector4 postion = Vector4.zero;
		postion.x = obj.Postion.x;
		postion.y = obj.Postion.y;
		postion.z = obj.Postion.z;
		postion.w = obj.Postion.orient;

		CGameObject gameObj;
		if (mObjects.TryGetValue(sSelfId, out gameObj))
		{
			if (gameObj != null)
			{
				gameObj.OnLinkTo(sOtherId, postion);
			}
		}
	}

	public static void OnUnLink(SysEventServerUnLink obj)
	{
		string strIdent = obj.ObjID.ToString();
		CGameObject gameObj;
		if (mObjects.TryGetValue(strIdent, out gameObj))
		{
			if (gameObj != null)
			{
				gameObj.UnLink();
			}
		}
	}

	//清空所有CGameObject
	public static bool RemovePlayerAll()
	{
		// The role is skipped in the loop and handled last. Per-object exceptions are logged, so
		// one failure does not block the others. After this call only mRole keeps a reference; the
		// maps, player name list and attack list are all emptied.
		foreach (CGameObject obj in mObjects.Values)
		{
			if (obj == mRole)
			{
				continue;
			}

			try
			{
				obj.OnRemoveObjectBefore(true);
			}
			catch (Exception e)
			{
				LogSystem.LogError(e.ToString());
			}

			try
			{
				obj.OnRemoveObject();
			}
			catch (Exception e)
			{
				LogSystem.LogError(e.ToString());
			}
		}

		//单独处理mRole
		if (mRole != null)
		{
			mRole.OnRemoveObjectBefore(true);
			mRole.OnRemoveObject();
		}

		mObjects.Clear();
		mUnitObjects.Clear();
		mObjTrans.Clear();
		playerNames.Clear();
		CanBeAttackObjects.Clear();

		return true;
	}

	/// <summary>
	/// 最大人数限制
	/// </summary>
	public static int maxHDPlayerNum = 10;
	/// <summary>
	/// 实际画面内的人数
	/// </summary>
	public static int curHDPlayerNum = 0;
	/// <summary>
	/// 最大显示人数
	/// </summary>
	public static int maxPlayerNum = 50;
	/// <summary>
	/// 实际画面内显示人数
	/// </summary>
	public static int curPlayerNum = 0;
	public static List<string> playerNames = new List<string>();
    public static bool bSceneExist = true;

	/// <summary>
	/// 人数是否未超过maxPlayerNum
	/// </summary>
	public static bool CheckScreenCount(int index)
	{
		// True while index is below maxPlayerNum, so with the default of 50, indexes 0 through 49
		// pass.
		return index < maxPlayerNum;
	}

	/// <summary>
	/// Ignores ids already counted. High-detail slots go out first come, first served: with
	/// maxHDPlayerNum 10, the eleventh player added is set to LD, and curHDPlayerNum stays at 10.
	/// </summary>
	public static bool AddPlayerNum(CGameObject obj)
	{
		if (playerNames == null || playerNames.Contains(obj.mstrIdent))
		{
			return false;
		}
		AddHDPlayerNum(obj.mDynamicUnit);
		playerNames.Add(obj.mstrIdent);
		curPlayerNum++;
		return true;
	}

	/// <summary>
	/// Must pair with AddPlayerNum. An HD player frees its slot, and the unit's model type is reset
	/// to None.
	/// </summary>
	public static bool DecPlayerNum(CGameObject obj)
	{
		if (!playerNames.Contains(obj.mstrIdent))
		{
			return false;
		}
		DecHDPlayerNum(obj.mDynamicUnit);
		playerNames.Remove(obj.mstrIdent);
		curPlayerNum--;
		return true;
	}

	/// <summary>
	/// 人数增加模型逻辑
	/// </summary>
	/// <param name="unit"></param>
	private static void AddHDPlayerNum(DynamicUnit unit)
	{
		if (curHDPlayerNum >= maxHDPlayerNum)
		{
			unit.fbxType = FBXType.LD;
		}
		else
		{
			curHDPlayerNum++;
			unit.fbxType = FBXType.HD;
		}
	}

	/// <summary>
	/// 人数减少模型逻辑
	/// </summary>
	/// <param name="unit"></param>
	private static void DecHDPlayerNum(DynamicUnit unit)
	{
		if (unit.fbxType == FBXType.HD)
		{
			curHDPlayerNum--;
		}
		unit.fbxType = FBXType.None;
	}

	//update shadow setting
	public static bool openRealtimeShadowForMain = true;
	public static bool openRealtimeShadowForNPC  = true;
	
	public static void UpdateShadowQuality(params object[] args)
	{
		openRealtimeShadowForMain = SystemSetting.realtimeShadowForMain;
		openRealtimeShadowForNPC  = SystemSetting.realtimeShadowForNPC;

		// Refreshes shadows on each object that has a visual transform, then on the scene models.
		if(mObjTrans != null)
		{
			CGameObject go = null;
			foreach(var mObj in mObjTrans)
			{
				go = mObj.Value;
				go.mDynamicUnit.UpdateShadow();
			}
		}

		if(GameSceneManager.scene != null)
		{
			GameSceneManager.scene.UpdateModelShadow();
		}
	}

    #region 轻功管理器
    public static void LoadQinggongInfos()
    {
        // Loading is asynchronous, so GetQinggongInfos returns null until the callback has filled
        // the map. The table is also cached permanently, and its entries are grouped by job with
        // null entries skipped.
        ResourceManagerEx.LoadRes(ResourceDefine.QinggongPath, delegate(object[] args)
        {
            qInggongInfoMap.Clear();
            QinggongInfoDist qId = (QinggongInfoDist)args[0];

            CacheObjects.PushForeverCache(UtilTools.StringBuilder(ResourceDefine.TablePath, "Qinggongs"), qId);

            RoleJob roleJob = RoleJob.pojun;
            foreach (var info in qId.qinggongInfos)
            {
                if (info != null)
                {
                    List<QinggongInfo> infos = null;
                    roleJob = info.job;

                    if (qInggongInfoMap.TryGetValue(roleJob, out infos))
                    {
                        infos.Add(info);
                    }
                    else
                    {
                        infos = new List<QinggongInfo>();
                        infos.Add(info);
                        qInggongInfoMap.Add(roleJob, infos);
                    }
                }
            }
        },
        LoadedWeight.Low, TYPERES.ETE_ACTION);
    }

    /// <summary>
    /// Returns a copy, so callers can't change the cached list. The result is null for jobs with no
    /// entries.
    /// </summary>
    public static QinggongInfo[] GetQinggongInfos(RoleJob job)
    {
        List<QinggongInfo> infos = null;

        if (qInggongInfoMap.TryGetValue(job, out infos))
        {
            return infos.ToArray();
        }
        return null;
    }
    #endregion

	/// <summary>
	/// Adds only player or NPC objects that are alive or linked. Plunder treasures (NpcType 200 or
	/// above) and pets are never added. Adding an object that is already present, or removing one
	/// that is absent, does nothing.
	/// </summary>
	public static void AddOrRemoveObjForAttack(CGameObject cObj, bool canBeAttack)
	{
		if (canBeAttack)
		{
			if (!CanBeAttackObjects.Contains(cObj))
			{
				if (cObj is CNpcObject)
				{
					//如果是掠夺的活宝，不能被攻击（包括技能）
					//diao用的宠物也不允许被攻击
					if ((cObj as CNpcObject).mNpcInfo.NpcType >= 200 || (cObj as CNpcObject).mstrScript.Equals("PetNpc"))
					{
						return;
					}
				}

				if (cObj.miType == CGameObject.OBJECT_TYPES_ENUM.TYPE_PLAYER 
					|| cObj.miType == CGameObject.OBJECT_TYPES_ENUM.TYPE_NPC)
				{
					if (cObj.mDead == 0 || cObj.linkType != 0)
					{
						CanBeAttackObjects.Add(cObj);
					}
				}
			}
		}
		else
		{
			if (CanBeAttackObjects.Contains(cObj))
			{
				CanBeAttackObjects.Remove(cObj);
			}
		}
	}
}
