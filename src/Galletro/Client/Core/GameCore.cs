/*
 * Holds the client's copy of server state and routes network traffic to it. The On* methods update
 * one current GameScene, whose objects are keyed by ObjectID strings, and a separate
 * GameObjectManager of views keyed by view id strings. GetGameObject picks between scene object,
 * view, view item and the scene itself by a flag, so the property and record handlers share one
 * lookup. Net id 0 is the main connection, wired in the constructor to a ServerHandle and a
 * Requester; other ids live in a dictionary, and OnMessage dispatches by id, firing
 * SysEventUnHandleMsg when no listener takes a message. Update must be called regularly to process
 * the main network and run its heartbeat check.
 */
using System.Collections.Generic;
using Galletro.Client.Core.Net;
using Galletro.Client.Core.Protocol;
using Galletro.Client.Core.Util;

namespace Galletro.Client.Core
{
	/// <summary>
	/// The constructor passes this instance to ServerHandle.SetServerData and to the Requester, so
	/// both reach the scene, view and network state held here.
	/// </summary>
	public class GameCore : IGameCore, INetMessageDispatcher, IServerData
	{
		/// <summary>
		/// Set by OnServerRoleList and null until then; GetRoleCount and GetRole treat null as an
		/// empty list.
		/// </summary>
		private List<RoleData> m_Roles;
		/// <summary>
		/// Set by OnServerMenuist and null until the first call; ResetGame empties the list in
		/// place rather than dropping it.
		/// </summary>
		private List<MenuData> m_Menus;
		/// <summary>
		/// Replaced by NewScene and set to null by ResetGame, after which every scene-object lookup
		/// returns null.
		/// </summary>
		private GameScene m_Scene;
		/// <summary>
		/// The string form of the ObjectID given to OnEntryScene; IsPlayer and GetCurrentPlayer
		/// compare against it.
		/// </summary>
		private string m_strMyIdent = string.Empty;

		/// <summary>
		/// Views keyed by view id as a decimal string. They are kept apart from the scene, so they
		/// survive NewScene and are cleared only by ResetGame.
		/// </summary>
		private GameObjectManager m_views = new GameObjectManager();

		/// <summary>
		/// Per-connection bundle of a network and its two listener tables. An entry can exist with
		/// a null Network when listeners were registered before the connection was set.
		/// </summary>
		public class NetInfo
		{
			public IClientNetwork Network;
			/// <summary>
			/// Listeners for protocol messages, keyed by message id; OnMessage dispatches into this
			/// table.
			/// </summary>
			public TIntCallback<IMessage> Dispatcher = new TIntCallback<IMessage>();
			/// <summary>
			/// Listeners for custom messages, keyed by custom id, which receive their arguments as
			/// a VarList.
			/// </summary>
			public TIntCallback<VarList> Customer = new TIntCallback<VarList>();
		}

		/// <summary>
		/// Main connection, net id 0; its listener tables are passed to the ServerHandle in the
		/// constructor.
		/// </summary>
		private NetInfo m_mainNetInfo = new NetInfo();
		private ServerHandle m_mainHandle = new ServerHandle();

		/// <summary>
		/// Extra connections keyed by a caller-chosen id. GetNetInfo maps id 0 to the main
		/// connection, so OnMessage never reaches an entry stored here under 0.
		/// </summary>
		private Dictionary<int, NetInfo> m_dictExtraNets = new Dictionary<int, NetInfo>();

		private Requester m_mainRequester;

		#region 公开接口

		public GameCore()
		{
			// The handle is given its dispatchers and server data before RegisterHandler runs.
			m_mainHandle.SetDispatcher(m_mainNetInfo.Dispatcher)
				.SetCustomDispatcher(m_mainNetInfo.Customer)
				.SetServerData(this);
			m_mainHandle.RegisterHandler();
			// Built last with this instance; GetMainRequester returns this same object.
			m_mainRequester = new Requester(this);
		}

		/// <summary>
		/// 获取角色数量
		/// </summary>
		/// <returns></returns>
		public int GetRoleCount()
		{
			// A role list exists only after OnServerRoleList; before that the count is 0.
			if (m_Roles != null)
			{
				return m_Roles.Count;
			}

			return 0;
		}

		/// <summary>
		/// 获取角色数据
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public RoleData GetRole(int index)
		{
			if (m_Roles == null)
			{
				return null;
			}

			// Out-of-range indexes return null instead of throwing, e.g. index 3 when there are
			// three roles.
			if (index < 0 || index >= m_Roles.Count)
			{
				return null;
			}

			return m_Roles[index];
		}

		/// <summary>
		/// 获取PropertyTable的MD5
		/// </summary>
		/// <returns></returns>
		public string GetPropertyTableMd5()
		{
			// Read from the shared PropertyTables singleton, not from state on this instance.
			return PropertyTables.Instance().GetMd5();
		}

		/// <summary>
		/// 获取RecordTable的MD5
		/// </summary>
		/// <returns></returns>
		public string GetRecordTableMd5()
		{
			return RecordTables.Instance().GetMd5();
		}

		/// <summary>
		/// 获取菜单数量
		/// </summary>
		/// <returns></returns>
		public int GetMenuCount()
		{
			return m_Menus == null ? 0 : m_Menus.Count;
		}

		/// <summary>
		/// 获取菜单
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public MenuData GetMenu(int index)
		{
			if (m_Menus == null)
			{
				return null;
			}

			if (index < 0 || index >= m_Menus.Count)
			{
				return null;
			}

			return m_Menus[index];
		}

		/// <summary>
		/// 角色列表消息
		/// </summary>
		/// <param name="roles"></param>
		public void OnServerRoleList(List<RoleData> roles)
		{
			// ResetGame clears views, the scene, the player ident and the previous role and menu
			// lists first, so a new role list always starts a session with no scene or views.
			ResetGame();
			m_Roles = roles;
		}

		/// <summary>
		/// 菜单命令消息
		/// </summary>
		/// <param name="menuList"></param>
		public void OnServerMenuist(List<MenuData> menuList)
		{
			// Replaces the menu list without resetting anything else.
			m_Menus = menuList;
		}

		/// <summary>
		/// 进入场景(游戏开始或服务器切换)
		/// </summary>
		/// <param name="playerId"></param>
		/// <param name="nPropCount"></param>
		/// <param name="loadAr"></param>
		/// <returns></returns>
		public IGameScene OnEntryScene(ref ObjectID playerId, int nPropCount, LoadArchive loadAr)
		{
			// This string becomes both the scene's playerIdent and this core's player ident
			// through NewScene.
			string newPlayerIdent = playerId.ToString();
			// NewScene clears the previous scene's objects before the new scene's properties load.
			GameScene scene = NewScene(newPlayerIdent);
			if (scene == null)
			{
				SysLogHelper.OnLog(LogType.Error, "create scene failed.");
				return scene;
			}

			// A property load failure is only logged; the new scene stays current and is still
			// returned.
			if (!ServerDataHelper.LoadProperty(scene, loadAr, nPropCount, false))
			{
				SysLogHelper.OnLog(LogType.Error, "load scene property failed.");
			}

			return scene;
		}

		/// <summary>
		/// 添加对象并设置对象属性
		/// </summary>
		/// <param name="objid"></param>
		/// <param name="post"></param>
		/// <param name="dest"></param>
		/// <param name="nPropCount"></param>
		/// <param name="loadAr"></param>
		/// <returns></returns>
		public IGameObject OnAddObject(ref ObjectID objid, OuterPost post, OuterDest dest,
			int nPropCount, LoadArchive loadAr)
		{

			//查找场景
			IGameScene scene = GetCurrentScene();
			// Objects can only be added after OnEntryScene has created a scene.
			if (scene == null)
			{
				SysLogHelper.OnLog(LogType.Error, "not found current scene when add new object.");
				return null;
			}

			//构建对象
			GameSceneObject newObj = new GameSceneObject();
			// The ident is the ObjectID string, the same key that OnRemoveObject, GetSceneObject
			// and the record handlers use.
			newObj.SetObjId(objid);
			newObj.SetIdent(objid.ToString());
			// Location and destination come from separate structures, so an object can arrive
			// already heading for a target.
			newObj.SetLocation(post.x, post.y, post.z, post.orient);
			newObj.SetDestination(dest.x, dest.y, dest.z, dest.orient, dest.MoveSpeed, dest.RotateSpeed, dest.JumpSpeed, dest.Gravity);
			newObj.SetMode(dest.Mode);
			//加载对象属性
			if (!ServerDataHelper.LoadProperty(newObj, loadAr, nPropCount, false))
			{
				// On a property failure the object is discarded before it reaches the scene.
				SysLogHelper.OnLog(LogType.Error, "load new object property failed");
				return null;
			}

			//添加到场景中
			if (!scene.AddObject(newObj.GetIdent(), newObj))
			{
				// An add whose ident is already in the scene is rejected, and the method returns
				// null.
				SysLogHelper.OnLog(LogType.Error, "repeat add new object:" + newObj.GetIdent());
				return null;
			}

			return newObj;
		}

		/// <summary>
		/// 移除当前场景的游戏对象
		/// </summary>
		/// <param name="objid"></param>
		public void OnRemoveObject(ref ObjectID objid)
		{
			IGameScene scene = GetCurrentScene();
			if (scene == null)
			{
				SysLogHelper.OnLog(LogType.Error, "not found current scene when remove object.");
				return;
			}

			// The result of RemoveObject is ignored, so removing an unknown id is silent.
			scene.RemoveObject(objid.ToString());
		}

		/// <summary>
		/// 设置场景属性
		/// </summary>
		/// <param name="loadAr"></param>
		public void OnSceneProperty(LoadArchive loadAr)
		{
			// A null archive returns silently, unlike a missing scene, which is logged.
			if (loadAr == null)
			{
				return;
			}

			IGameScene scene = GetCurrentScene();
			if (scene == null)
			{
				SysLogHelper.OnLog(LogType.Error, "not found current scene when set scene property.");
				return;
			}

			int iPropCount = 0;
			// The property count is read from the archive as a 16-bit value ahead of the
			// properties; if that read fails, nothing is loaded or logged.
			if (!loadAr.ReadInt16(ref iPropCount))
			{
				return;
			}

			// The last argument is true here and on the other update paths, and false when a
			// scene, object or view is first created.
			if (!ServerDataHelper.LoadProperty(scene, loadAr, iPropCount, true))
			{
				SysLogHelper.OnLog(LogType.Error, "load scene property occur error.");
			}
		}

		/// <summary>
		/// 设置对象属性
		/// </summary>
		/// <param name="isView"></param>
		/// <param name="objid"></param>
		/// <param name="loadAr"></param>
		public bool OnObjectProperty(int isView, ref ObjectID objid, LoadArchive loadAr)
		{
			if (loadAr == null)
			{
				return false;
			}

			int iPropCount = 0;
			// Uses the same 16-bit count prefix as OnSceneProperty; here a failed read returns
			// false.
			if (!loadAr.ReadInt16(ref iPropCount))
			{
				return false;
			}

			try
			{
				// isView selects which store is searched; GetGameObject holds the flag mapping.
				IGameObject obj = GetGameObject(ref objid, isView);
				if (obj != null)
				{
					// True is returned only on this path, when the object was found and
					// LoadProperty succeeded.
					if (!ServerDataHelper.LoadProperty(obj, loadAr, iPropCount, true))
					{
						SysLogHelper.OnLog(LogType.Warning, "load object property occur error. objid:" + obj.GetIdent());
						return false;
					}
					else
					{
						return true;
					}
				}

				// Reached only when the lookup returned null; it falls through to return false.
				SysLogHelper.OnLog(LogType.Warning, "load object property don't found object. objid:" + objid.ToString());
			}
			catch (System.Exception e)
			{
				// An exception from the lookup or the load is logged and turns into a false
				// result.
				SysLogHelper.OnLog(LogType.Error, "load object property don't found object. objid:" + objid.ToString()
					+ " Flag:" + isView.ToString() + " exception:"
					+ e.ToString());
			}

			return false;
		}

		/// <summary>
		/// 插入表格行
		/// </summary>
		/// <param name="objid"></param>
		/// <param name="nIndex"></param>
		/// <param name="nRow"></param>
		/// <param name="nRows"></param>
		/// <param name="loadAr"></param>
		public void OnRecordAddRow(int isView, ref ObjectID objid, int nIndex, int nRow, int nRows, LoadArchive loadAr)
		{
			// Failures and exceptions are only logged; the caller gets no result.
			try
			{
				IGameObject obj = GetGameObject(ref objid, isView);
				if (obj != null)
				{
					// Row insertion for record nIndex is handed to ServerDataHelper with the row
					// position, the row count and the archive.
					if (!ServerDataHelper.AddObjectTableRow(obj, nIndex, nRow, nRows, loadAr))
					{
						SysLogHelper.OnLog(LogType.Warning, "record add row occur error. objid:" + obj.GetIdent());
					}
				}
				else
				{
					SysLogHelper.OnLog(LogType.Warning, "record add row don't found object. objid:" + objid.ToString() + " view flag:" + isView);
				}
			}
			catch (System.Exception e)
			{
				SysLogHelper.OnLog(LogType.Error, "record add row don't exception. objid:" + objid.ToString() +
					" view flag:" + isView.ToString() + " exception:" + e.ToString());
			}
		}

		/// <summary>
		/// 删除指定行
		/// </summary>
		/// <param name="objid"></param>
		/// <param name="nIndex"></param>
		/// <param name="nRow"></param>
		public void OnRecordDelRow(int isView, ref ObjectID objid, int nIndex, int nRow)
		{
			try
			{
				IGameObject obj = GetGameObject(ref objid, isView);
				if (obj != null)
				{
					RecData rec = null;
					// nIndex indexes the shared RecordTables definitions. It is resolved to the
					// record name, which is how tables are keyed on an object.
					if (!RecordTables.Instance().GetRecByIndex(nIndex, ref rec))
					{
						SysLogHelper.OnLog(LogType.Error, "not found record by index:" + nIndex + " when del row");
						return;
					}
					// A table can be missing on this object even when the definition exists; that
					// case is logged, not created, unlike in OnRecordClear.
					GameTable tb = obj.GetTable(rec.strName);
					if (tb != null)
					{
						// A successful delete returns without logging; a false result is logged
						// with the record name.
						if (tb.DeleteRow(nRow))
						{
							return; //do success return
						}
						SysLogHelper.OnLog(LogType.Warning, "delete row failed record name:" + rec.strName);
					}
					else
					{
						SysLogHelper.OnLog(LogType.Warning, "not found record by index:" + nIndex + " name:" + (rec.strName != null ? rec.strName : string.Empty) + " when del row");
					}
				}
				else
				{
					SysLogHelper.OnLog(LogType.Warning, "not found object:" + objid.ToString() + " when del row");
				}
			}
			catch (System.Exception e)
			{
				SysLogHelper.OnLog(LogType.Error, "del row exception. objid:" + objid.ToString() +
					" flag:" + isView + " exception:" + e.ToString());
			}
		}

		/// <summary>
		/// 修改整列
		/// </summary>
		/// <param name="objid"></param>
		/// <param name="nIndex"></param>
		/// <param name="nCount"></param>
		/// <param name="loadAr"></param>
		public void OnRecordGrid(int isView, ref ObjectID objid, int nIndex, int nCount, LoadArchive loadAr)
		{
			// Uses the same object, definition and table lookup chain as OnRecordDelRow, but logs
			// a missing definition as a warning and exceptions at Exception level.
			try
			{
				//查找对象
				IGameObject obj = GetGameObject(ref objid, isView);
				if (obj != null)
				{
					//查找record定义
					RecData rec = null;
					if (!RecordTables.Instance().GetRecByIndex(nIndex, ref rec))
					{
						SysLogHelper.OnLog(LogType.Warning, "not found record by index:" + nIndex + " when record grid change");
						return;
					}

					//查找表
					GameTable tb = obj.GetTable(rec.strName);
					if (tb != null)
					{
						// ServerDataHelper reads nCount grid values from the archive and applies
						// them using the record definition.
						if (ServerDataHelper.LoadTableGridData(tb, nCount, loadAr, rec))
						{
							return;
						}
						SysLogHelper.OnLog(LogType.Warning, "change grid value failed record name:" + rec.strName);
					}
					else
					{
						SysLogHelper.OnLog(LogType.Warning, "not found record by index:" + nIndex
							+ " name:" + (rec.strName != null ? rec.strName : string.Empty)
							+ " when record grid change");
					}
				}
				else
				{
					SysLogHelper.OnLog(LogType.Warning, "not found object:" + objid.ToString() + " when record grid change");
				}
			}
			catch (System.Exception e)
			{
				SysLogHelper.OnLog(LogType.Exception, string.Format(" occur exception when record grid change(objid:{0} flag{1} record index:{2}), exception:{3}",
					objid.ToString(),
					isView,
					nIndex,
					e.ToString()));
			}
		}

		/// <summary>
		/// 清空表
		/// </summary>
		/// <param name="objid"></param>
		/// <param name="nIndex"></param>
		public void OnRecordClear(int isView, ref ObjectID objid, int nIndex)
		{
			try
			{
				//查找对象
				IGameObject obj = GetGameObject(ref objid, isView);
				if (obj != null)
				{
					//查找record定义
					RecData rec = null;
					if (!RecordTables.Instance().GetRecByIndex(nIndex, ref rec))
					{
						SysLogHelper.OnLog(LogType.Warning, "not found record by index:" + nIndex + " when clear record");
						return;
					}

					//查找表
					GameTable tb = obj.GetTable(rec.strName);
					// An existing table is emptied in place; a missing one is created from the
					// definition, so the table exists after a clear either way. Only a failed
					// creation is logged.
					if (tb != null)
					{
						tb.Clear();
					}
					else
					{
						//如果找不到则创建一个
						if (ServerDataHelper.AddObjectTable(obj, rec) == null)
						{
							SysLogHelper.OnLog(LogType.Warning, "not found record by index:" + nIndex
								+ " name:" + (rec.strName != null ? rec.strName : string.Empty)
								+ " and create record failed when record clear");
						}
					}
				}
				else
				{
					SysLogHelper.OnLog(LogType.Warning, "not found object:" + objid.ToString() + " when record clear");
				}
			}
			catch (System.Exception e)
			{
				SysLogHelper.OnLog(LogType.Exception, string.Format(" occur exception when record clear(objid:{0} flag{1} record index:{2}), exception:{3}",
					objid.ToString(),
					isView,
					nIndex,
					e.ToString()));
			}
		}

		/// <summary>
		/// 创建容器
		/// </summary>
		/// <param name="nViewId"></param>
		/// <param name="nCapacity"></param>
		/// <param name="nPropCount"></param>
		/// <param name="loadAr"></param>
		/// <returns></returns>
		public IGameView OnCreateView(uint nViewId, int nCapacity, int nPropCount, LoadArchive loadAr)
		{
			//如果容器已存在,先删除该容器
			if (DeleteView(nViewId.ToString()))
			{
				// Re-creating an existing view id first deletes the old view and fires
				// SysEventServerDelView, so listeners see the delete before the new view appears.
				SysEventServerDelView msg = TEventsPool<SysEventServerDelView>.Instance().Create();
				msg.ViewId = nViewId;
				Events<SysEventServerDelView>.Fire(msg);
				// The event object comes from TEventsPool and is handed back with Destory as soon
				// as Fire returns.
				TEventsPool<SysEventServerDelView>.Instance().Destory(msg);
			}

			//创建容器
			IGameView view = CreateView(nViewId.ToString(), nCapacity);
			if (view == null)
			{
				return null;
			}

			//加载属性
			if (!ServerDataHelper.LoadProperty(view, loadAr, nPropCount, false))
			{
				// A property failure is logged, but the new view is kept and returned.
				SysLogHelper.OnLog(LogType.Error, "load property failed when create view(view id:" + nViewId + ")");
			}

			return view;
		}

		/// <summary>
		/// 删除容器
		/// </summary>
		/// <param name="nViewId"></param>
		public void OnDeleteView(uint nViewId)
		{
			// Deleting an unknown view id is logged as an error; no event is fired here, unlike
			// the replacement path in OnCreateView.
			if (!DeleteView(nViewId.ToString()))
			{
				SysLogHelper.OnLog(LogType.Error, "delete view failed(view id:" + nViewId + ")");
			}
		}

		/// <summary>
		/// 更新容器属性
		/// </summary>
		/// <param name="nViewId"></param>
		/// <param name="nPropCount"></param>
		/// <param name="loadAr"></param>
		public void OnViewProperty(uint nViewId, int nPropCount, LoadArchive loadAr)
		{
			// An unknown view id is ignored without logging.
			IGameView obj = GetView(nViewId.ToString());
			if (obj != null)
			{
				if (!ServerDataHelper.LoadProperty(obj, loadAr, nPropCount, true))
				{
					SysLogHelper.OnLog(LogType.Error, "load property failed when change view property(view id:" + nViewId + ")");
				}
			}
		}

		/// <summary>
		/// 插入容器单位
		/// </summary>
		/// <param name="nViewId"></param>
		/// <param name="nItemIndex"></param>
		/// <param name="nPropCount"></param>
		/// <param name="loadAr"></param>
		public IGameObject OnViewObjectAdd(uint nViewId, int nItemIndex, int nPropCount, LoadArchive loadAr)
		{
			IGameView view = GetView(nViewId.ToString());
			if (view != null)
			{
				//创建容器单位
				GameViewObject newObj = new GameViewObject();
				// Items are keyed by their index within the view as a decimal string, which is how
				// OnViewObjectChangePos and OnViewObjectRemove address them.
				newObj.SetIdent(nItemIndex.ToString());
				// The owner is the view id cast to int.
				newObj.SetOwner((int)nViewId);
				// Unlike scene objects, view items are added before their properties load, so a
				// load failure leaves the item in the view, and it is still returned.
				if (!view.AddObject(newObj.GetIdent(), newObj))
				{
					SysLogHelper.OnLog(LogType.Error, "add view object failed(view id:" + nViewId + " index:" + nItemIndex + ")");
					return null;
				}

				//加载属性
				if (!ServerDataHelper.LoadProperty(newObj, loadAr, nPropCount, false))
				{
					SysLogHelper.OnLog(LogType.Error, "load property failed when add view object(view id:" + nViewId + " index:" + nItemIndex + ")");
				}

				return newObj;
			}

			return null;
		}

		/// <summary>
		/// 改变容器单位位置
		/// </summary>
		/// <param name="nViewId"></param>
		/// <param name="nIndex"></param>
		/// <param name="nNewIndex"></param>
		public bool OnViewObjectChangePos(int nViewId, int nIndex, int nNewIndex)
		{
			IGameView obj = GetView(nViewId.ToString());
			if (obj != null)
			{
				// Swaps the items stored under the two index keys, so the items at 2 and 5 trade
				// keys. The result is SwapIdent's own, or false when the view is missing.
				return obj.SwapIdent(nIndex.ToString(), nNewIndex.ToString());
			}

			return false;
		}

		/// <summary>
		/// 删除容器单位
		/// </summary>
		/// <param name="nViewId"></param>
		/// <param name="nItemIndex"></param>
		public void OnViewObjectRemove(uint nViewId, int nItemIndex)
		{
			IGameView obj = GetView(nViewId.ToString());
			if (obj != null)
			{
				if (!obj.RemoveObject(nItemIndex.ToString()))
				{
					SysLogHelper.OnLog(LogType.Error, "remove view object failed(view id:" + nViewId + " index:" + nItemIndex + ")");
				}
			}
		}

		/// <summary>
		/// 对象瞬移
		/// </summary>
		/// <param name="objid"></param>
		/// <param name="pos"></param>
		public bool OnLocation(ref ObjectID objid, OuterPost pos)
		{
			IGameSceneObject obj = GetSceneObject(objid.ToString());
			if (obj != null)
			{
				// Location and destination are set to the same point with all speeds and gravity
				// at zero, which replaces any target set by an earlier OnMoving.
				obj.SetLocation(pos.x, pos.y, pos.z, pos.orient);
				obj.SetDestination(pos.x, pos.y, pos.z, pos.orient, 0.0f, 0.0f, 0.0f, 0.0f);
				return true;
			}

			SysLogHelper.OnLog(LogType.Error, "not found object when change location(objid:" + objid.ToString() + ")");
			return false;
		}

		/// <summary>
		/// 对象寻路
		/// </summary>
		/// <param name="objid"></param>
		/// <param name="pos"></param>
		public bool OnMoving(ref ObjectID objid, OuterDest pos)
		{
			IGameSceneObject obj = GetSceneObject(objid.ToString());
			if (obj != null)
			{
				// Only the target and mode change; the current location is left as it is.
				obj.SetDestination(pos.x, pos.y, pos.z, pos.orient, pos.MoveSpeed, pos.RotateSpeed,
					pos.JumpSpeed, pos.Gravity);
				obj.SetMode(pos.Mode);
				return true;
			}

			// A missing object is logged at Log level here, while the other movement handlers use
			// Error.
			SysLogHelper.OnLog(LogType.Log, "not found object when moving(objid:" + objid.ToString() + ")");
			return false;
		}

		/// <summary>
		/// 跳转
		/// </summary>
		/// <param name="self"></param>
		/// <param name="target"></param>
		/// <param name="pos"></param>
		public bool OnLinkTo(ref ObjectID self, ref ObjectID target, OuterPost pos)
		{
			IGameSceneObject obj = GetSceneObject(self.ToString());
			if (obj != null)
			{
				// The link is stored as the target's ident plus a position; OnUnLink clears only
				// the ident and leaves the last link position set.
				obj.SetLinkIdent(target.ToString());
				obj.SetLinkPos(pos.x, pos.y, pos.z, pos.orient);
				return true;
			}

			SysLogHelper.OnLog(LogType.Error, "not found object when link(objid:" + self.ToString() + ")");
			return false;
		}

		/// <summary>
		/// 取消跳转
		/// </summary>
		/// <param name="self"></param>
		public bool OnUnLink(ref ObjectID self)
		{
			IGameSceneObject obj = GetSceneObject(self.ToString());
			if (obj != null)
			{
				obj.SetLinkIdent(string.Empty);
				return true;
			}

			SysLogHelper.OnLog(LogType.Error, "not found object when link(objid:" + self.ToString() + ")");
			return false;
		}

		/// <summary>
		/// 对象格子瞬移
		/// </summary>
		/// <param name="ObjID"></param>
		/// <param name="nGridIndex"></param>
		/// <param name="fOrient"></param>
		/// <param name="speed"></param>
		/// <param name="mode"></param>
		/// <param name="isMoving"></param>
		public bool OnLocationGrid(ref ObjectID ObjID, uint nGridIndex, float fOrient, float speed, int mode, bool isMoving)
		{
			IGameSceneObject obj = GetSceneObject(ObjID.ToString());
			if (obj != null)
			{
				// The grid index is cast to int, which in an unchecked context turns values above
				// int.MaxValue negative.
				obj.SetLocation((int)nGridIndex, fOrient);
				obj.SetDestination((int)nGridIndex, fOrient, speed);
				// Mode is applied only when isMoving is set; otherwise the object keeps its
				// previous mode while its location and destination change.
				if (isMoving)
				{
					obj.SetMode(mode);
				}
				return true;
			}

			SysLogHelper.OnLog(LogType.Error, "not found object when OnLocationGrid(objid:" + ObjID.ToString() + ")");
			return false;
		}


		#endregion

		#region 场景序列化处理

		/// <summary>
		/// Overwrites the ident that IsPlayer and GetCurrentPlayer use without changing the scene's
		/// playerIdent.
		/// </summary>
		public void SetPlayerIdent(string value)
		{
			m_strMyIdent = value;
		}

		public string GetPlayerIdent()
		{
			return m_strMyIdent;
		}

		/// <summary>
		/// 新场景
		/// </summary>
		/// <param name="player_ident"></param>
		public GameScene NewScene(string player_ident)
		{
			//清除原有场景
			if (m_Scene != null)
			{
				m_Scene.ClearObjects();
			}

			//创建新场景
			m_Scene = new GameScene();
			// The core and the scene both record the player ident, so the two match after each new
			// scene.
			m_strMyIdent = player_ident;
			m_Scene.playerIdent = player_ident;
			return m_Scene;
		}

		/// <summary>
		/// 获取当前场景
		/// </summary>
		/// <returns></returns>
		public IGameScene GetCurrentScene()
		{
			return m_Scene;
		}

		/// <summary>
		/// 获取当前游戏玩家
		/// </summary>
		/// <returns></returns>
		public IGameSceneObject GetCurrentPlayer()
		{
			if (m_Scene == null)
			{
				return null;
			}

			// Returns null if the player is absent; the cast throws if the stored object does not
			// implement IGameSceneObject.
			return (IGameSceneObject)m_Scene.GetObject(m_strMyIdent);
		}

		#endregion

		#region 场景容器序列化处理

		/// <summary>
		/// 创建游戏容器
		/// </summary>
		/// <param name="viewid"></param>
		/// <param name="capacity"></param>
		/// <returns></returns>
		public GameView CreateView(string viewid, int capacity)
		{
			GameView vs = new GameView();
			vs.SetCapacity(capacity);
			// OnCreateView deletes any view with the same id before it calls this.
			m_views.AddObject(viewid, vs);
			return vs;
		}

		/// <summary>
		/// 销毁容器
		/// </summary>
		/// <param name="view_ident"></param>
		public bool DeleteView(string view_ident)
		{
			return m_views.RemoveObject(view_ident);
		}
		/// <summary>
		/// 是否是当前玩家
		/// </summary>
		/// <param name="ident"></param>
		/// <returns></returns>
		public bool IsPlayer(string ident)
		{
			if (m_Scene == null)
			{
				return false;
			}

			// Requires a current scene; with none, even a matching ident returns false.
			return ident == m_strMyIdent;
		}

		/// <summary>
		/// 获取场景对象
		/// </summary>
		/// <param name="ident"></param>
		/// <returns></returns>
		public IGameSceneObject GetSceneObject(string ident)
		{
			if (m_Scene == null)
			{
				return null;
			}

			// Same cast rule as GetCurrentPlayer.
			IGameSceneObject obj = (IGameSceneObject)m_Scene.GetObject(ident);
			return obj;
		}

		/// <summary>
		/// 获取容器
		/// </summary>
		/// <param name="ident"></param>
		/// <returns></returns>
		public IGameView GetView(string ident)
		{
			return (IGameView)m_views.GetObject(ident);
		}

		/// <summary>
		/// 获取容器单位
		/// </summary>
		/// <param name="view_ident"></param>
		/// <param name="item_ident"></param>
		/// <returns></returns>
		public IGameViewObject GetViewObject(string view_ident, string item_ident)
		{
			// Casts to the concrete GameView, while GetView uses the interface; the item lookup
			// uses as, so an item of the wrong type gives null instead of throwing.
			GameView view = (GameView)m_views.GetObject(view_ident);
			if (view == null)
			{
				return null;
			}

			IGameViewObject obj = view.GetObject(item_ident) as IGameViewObject;
			return obj;
		}

		/// <summary>
		/// 获取容器数量
		/// </summary>
		/// <returns></returns>
		public int GetViewCount()
		{
			return m_views.ObjectCount();
		}

		/// <summary>
		/// 获取容器ID列表
		/// </summary>
		/// <param name="retList"></param>
		public void GetViewList(ref VarList retList)
		{
			m_views.GetObjectKeys(ref retList);
		}

		/// <summary>
		/// 统计: writes the scene object and view counts to file_name
		/// </summary>
		public bool DumpStat(string file_name)
		{
			// With no scene the scene count is 0. Each call overwrites the file, and an I/O
			// exception from WriteAllText propagates because nothing here catches it.
			int sceneObjects = (m_Scene == null) ? 0 : m_Scene.ObjectCount();
			System.IO.File.WriteAllText(file_name, string.Format("scene objects: {0}\nviews: {1}\n", sceneObjects, m_views.ObjectCount()));
			return true;
		}

		/// <summary>
		/// 重置游戏
		/// </summary>
		/// <returns></returns>
		public bool ResetGame()
		{
			// Clears views, scene, player ident, roles and menus in that order; an exception stops
			// the remaining steps, is logged, and makes the method return false.
			try
			{
				//清除容器
				if (m_views != null)
				{
					m_views.ClearObjects();
				}

				//清除场景
				if (m_Scene != null)
				{
					m_Scene.ClearObjects();
					// Once the scene is dropped, the scene-object handlers fail until the next
					// OnEntryScene.
					m_Scene = null;
				}

				m_strMyIdent = string.Empty;

				//清除角色和菜单选项
				if (m_Roles != null)
				{
					// The role and menu lists are emptied in place, so any caller holding them
					// sees them empty.
					m_Roles.Clear();
				}

				if (m_Menus != null)
				{
					m_Menus.Clear();
				}
			}
			catch (System.Exception e)
			{
				SysLogHelper.OnLog(LogType.Exception, e.ToString());
				return false;
			}

			return true;
		}
		#endregion

		#region 网络控制

		public void Update()
		{
			// Only the main connection is processed and heartbeat-checked here, under net id 0.
			if (m_mainNetInfo.Network != null)
			{
				m_mainNetInfo.Network.Process();
				ProcessHeartbeat(0, m_mainNetInfo.Network);
			}
		}

		public IClientNetwork GetMainNet()
		{
			return m_mainNetInfo.Network;
		}

		public void SetMainNet(IClientNetwork net)
		{
			m_mainNetInfo.Network = net;
			// The network is also handed to the ServerHandle, so both use the same connection.
			m_mainHandle.SetNetwork(net);
		}

		public IClientNetwork GetExtraNet(int nExtraId)
		{
			NetInfo netInfo = null;
			if (m_dictExtraNets.TryGetValue(nExtraId, out netInfo))
			{
				return netInfo.Network;
			}

			return null;
		}

		public void SetExtraNet(int nExtraId, IClientNetwork net)
		{
			// Reusing an existing entry keeps listeners registered earlier through
			// SetExtraListener or SetExtraCustomListener.
			if (m_dictExtraNets.ContainsKey(nExtraId))
			{
				m_dictExtraNets[nExtraId].Network = net;
			}
			else
			{
				NetInfo netInfo = new NetInfo();
				netInfo.Network = net;
				m_dictExtraNets.Add(nExtraId, netInfo);
			}
		}

		public bool SendMainMessage(IMessage msg)
		{
			// Returns false without sending while no main network is set.
			if (m_mainNetInfo.Network == null)
			{
				return false;
			}

			return m_mainNetInfo.Network.Send(msg);
		}

		public bool SendExtraMessage(int nExtraId, IMessage msg)
		{
			// False when the id is unknown or its entry has no network yet.
			IClientNetwork network = GetExtraNet(nExtraId);
			if (network == null)
			{
				return false;
			}

			return network.Send(msg);
		}

		public Requester GetMainRequester()
		{
			return m_mainRequester;
		}

		/// <summary>
		/// 添加主网络消息监听
		/// </summary>
		/// <param name="nMsgId"></param>
		/// <param name="callback"></param>
		/// <param name="context"></param>
		public void SetMainListener(int nMsgId, TIntCallback<IMessage>.FnCallBack callback, System.Object context = null)
		{
			m_mainNetInfo.Dispatcher.RegistListener(nMsgId, callback, context);
		}

		/// <summary>
		/// 添加主网络自定义消息监听
		/// </summary>
		/// <param name="nCustomId"></param>
		/// <param name="callback"></param>
		/// <param name="context"></param>
		public void SetMainCustomListener(int nCustomId, TIntCallback<VarList>.FnCallBack callback, System.Object context = null)
		{
			m_mainNetInfo.Customer.RegistListener(nCustomId, callback, context);
		}

		/// <summary>
		/// 添加辅助网络消息监听
		/// </summary>
		/// <param name="nExtraId"></param>
		/// <param name="nMsgId"></param>
		/// <param name="callback"></param>
		/// <param name="context"></param>
		public void SetExtraListener(int nExtraId, int nMsgId, TIntCallback<IMessage>.FnCallBack callback, System.Object context = null)
		{
			NetInfo netInfo = null;
			// An unknown id gets an empty NetInfo, so listeners can be registered before
			// SetExtraNet supplies the network.
			if (!m_dictExtraNets.TryGetValue(nExtraId, out netInfo))
			{
				netInfo = new NetInfo();
				m_dictExtraNets.Add(nExtraId, netInfo);
			}
			netInfo.Dispatcher.RegistListener(nMsgId, callback, context);
		}

		/// <summary>
		/// 添加辅助网络自定义消息监听
		/// </summary>
		/// <param name="nExtraId"></param>
		/// <param name="nCustomId"></param>
		/// <param name="callback"></param>
		/// <param name="context"></param>
		public void SetExtraCustomListener(int nExtraId, int nCustomId, TIntCallback<VarList>.FnCallBack callback, System.Object context = null)
		{
			NetInfo netInfo = null;
			if (!m_dictExtraNets.TryGetValue(nExtraId, out netInfo))
			{
				netInfo = new NetInfo();
				m_dictExtraNets.Add(nExtraId, netInfo);
			}
			netInfo.Customer.RegistListener(nCustomId, callback, context);
		}

		/// <summary>
		/// 删除主网络消息监听
		/// </summary>
		/// <param name="nMsgId"></param>
		/// <param name="callback"></param>
		public void RemoveMainListener(int nMsgId, TIntCallback<IMessage>.FnCallBack callback)
		{
			m_mainNetInfo.Dispatcher.RemoveListener(nMsgId, callback);
		}

		/// <summary>
		/// 删除主网络自定义消息监听
		/// </summary>
		/// <param name="nCustomId"></param>
		/// <param name="callback"></param>
		public void RemoveMainCustomListener(int nCustomId, TIntCallback<VarList>.FnCallBack callback)
		{
			m_mainNetInfo.Customer.RemoveListener(nCustomId, callback);
		}

		/// <summary>
		/// 删除辅助网络消息监听
		/// </summary>
		/// <param name="nExtraId"></param>
		/// <param name="nMsgId"></param>
		/// <param name="callback"></param>
		public void RemoveExtraListener(int nExtraId, int nMsgId, TIntCallback<IMessage>.FnCallBack callback)
		{
			NetInfo netInfo = null;
			// Unknown ids are ignored; removing a listener never creates an entry.
			if (m_dictExtraNets.TryGetValue(nExtraId, out netInfo))
			{
				netInfo.Dispatcher.RemoveListener(nMsgId, callback);
			}
		}

		/// <summary>
		/// 删除辅助网络自定义消息监听
		/// </summary>
		/// <param name="nExtraId"></param>
		/// <param name="nCustomId"></param>
		/// <param name="callback"></param>
		public void RemoveExtraCustomListener(int nExtraId, int nCustomId, TIntCallback<VarList>.FnCallBack callback)
		{
			NetInfo netInfo = null;
			if (m_dictExtraNets.TryGetValue(nExtraId, out netInfo))
			{
				netInfo.Customer.RemoveListener(nCustomId, callback);
			}
		}

		#endregion

		#region 消息处理

		/// <summary>
		/// 消息排发
		/// </summary>
		/// <param name="nNetId"></param>
		/// <param name="nMsgId"></param>
		/// <param name="msg"></param>
		public void OnMessage(int nNetId, int nMsgId, IMessage msg)
		{
			NetInfo netInfo = GetNetInfo(nNetId);
			// A message is unhandled when no NetInfo exists for the id, when it has no dispatcher,
			// or when Dispatch returns false. SysEventUnHandleMsg then carries the net id, message
			// id and message.
			if (netInfo == null
				|| netInfo.Dispatcher == null
				|| !netInfo.Dispatcher.Dispatch(nMsgId, msg))
			{
				//没找到处理函数发送未处理消息事件
				SysEventUnHandleMsg e = TEventsPool<SysEventUnHandleMsg>.Instance().Create();
				e.NetId = nNetId;
				e.MsgId = nMsgId;
				e.Msg = msg;
				Events<SysEventUnHandleMsg>.Fire(e);
				// The pooled event is handed back right after Fire.
				TEventsPool<SysEventUnHandleMsg>.Instance().Destory(e);
			}
		}

		/// <summary>
		/// 获取辅助网络信息
		/// </summary>
		/// <param name="nExtraId"></param>
		/// <returns></returns>
		public NetInfo GetExtraNetInfo(int nExtraId)
		{
			NetInfo netInfo = null;
			if (m_dictExtraNets.TryGetValue(nExtraId, out netInfo))
			{
				return netInfo;
			}

			return null;
		}

		/// <summary>
		/// 根据网络id获取网络装置(0为主网络)
		/// </summary>
		/// <param name="nNetId"></param>
		/// <returns></returns>
		public NetInfo GetNetInfo(int nNetId)
		{
			NetInfo netInfo = null;
			if (nNetId == 0)
			{
				netInfo = m_mainNetInfo;
			}
			else
			{
				netInfo = GetExtraNetInfo(nNetId);
			}

			return netInfo;
		}
		#endregion

		#region 网络心跳

		/// <summary>
		/// EM_Scene looks up a scene object and EM_View looks up a view, both by the ObjectID
		/// string. EM_View_Obj takes M_nIdent as the view id and M_nSerial as the item index, and
		/// EM_Current returns the current scene. Any other flag gives null.
		/// </summary>
		public IGameObject GetGameObject(ref ObjectID objid, int nFlag)
		{
			IGameObject obj = null;

			if (nFlag == (int)ObjectEventArg.EM_Scene)
			{
				string objident = objid.ToString();
				obj = GetSceneObject(objident);
			}
			else if (nFlag == (int)ObjectEventArg.EM_View)
			{
				string objident = objid.ToString();
				obj = GetView(objident);
			}
			else if (nFlag == (int)ObjectEventArg.EM_View_Obj)
			{
				string view_ident = objid.M_nIdent.ToString();
				string item_ident = objid.M_nSerial.ToString();
				obj = GetViewObject(view_ident, item_ident);
			}
			else if (nFlag == (int)ObjectEventArg.EM_Current)
			{
				// The scene itself is the target, so property and record updates can reach
				// scene-level tables.
				obj = GetCurrentScene();
			}

			return obj;
		}

		/// <summary>
		/// Sends nothing itself: it fires SysEventNetHeartbeat for listeners and closes the
		/// connection on timeout, and both can happen in one call.
		/// </summary>
		public void ProcessHeartbeat(int nNetId, IClientNetwork network)
		{
			if (network.IsConnected() == false)
			{
				return;
			}
			uint nType = network.GetBeatType();
			// A beat type or interval of 0 disables both the heartbeat event and the timeout
			// check.
			if (nType > 0 && network.GetBeatIntval() > 0)
			{
				// Whole seconds taken from DateTime.Now ticks. The network's last send and receive
				// times must use the same scale for r and s to be seconds.
				long currTime = System.DateTime.Now.Ticks / System.TimeSpan.TicksPerSecond;
				uint nIntval = network.GetBeatIntval();
				uint nCheck = network.GetCheckVal();
				long lastRecv = network.GetLastRecvTime();
				long lastSend = network.GetLastSendTime();
				long r = currTime - lastRecv;
				long s = currTime - lastSend;

				// A heartbeat is due only when both receiving and sending have been idle for the
				// interval. With interval 10, now 1000, last receive 985 and last send 992, r is
				// 15 and s is 8, so nothing fires; with last send 988, s is 12 and the event
				// fires.
				if (r >= nIntval && s >= nIntval)
				{
					SysEventNetHeartbeat msg = TEventsPool<SysEventNetHeartbeat>.Instance().Create();
					msg.HeartType = nType;
					msg.NetId = nNetId;
					Events<SysEventNetHeartbeat>.Fire(msg);
					TEventsPool<SysEventNetHeartbeat>.Instance().Destory(msg);
				}

				// With check value 30, now 1000 and last receive 965, r is 35, so the connection
				// closes with the heartbeat-timeout reason.
				if (r >= nCheck)
				{
					network.Close(EmSocketReason.EM_SOCKET_CLOSE_HB_TIMEOUT, false);
				}
			}
		}

		#endregion
	}
}
