/*
 * Turns decoded server messages into client-side state changes and typed notifications. The fluent
 * setters supply four collaborators: a message dispatcher, a custom-command dispatcher, a network
 * object and a server-data store. RegisterHandler then binds every server message id to one
 * private handler, so the dispatcher must be set before that call. Most handlers cast the message
 * with GetMessage and apply it to the server-data store. They then take an event from its pool,
 * fill it, fire it and return it to the pool at once. For removals and view deletions, the event
 * is fired before the store changes, so listeners run while the item still exists there.
 */
namespace Galletro.Client.Core
{
    public class ServerHandle
    {
        /// <summary>
        /// Keyed by integer message id. RegisterHandler dereferences it without a null check, so it
        /// must be set first.
        /// </summary>
        private TIntCallback<Protocol.IMessage> m_dispatcher;
        /// <summary>
        /// Used only by OnServerCustom to forward custom commands by their Cmd value. It is
        /// dereferenced there without a null check.
        /// </summary>
        private TIntCallback<Util.VarList>      m_customDispatcher;
        /// <summary>
        /// Only the encode and message-version handlers touch this, and both test it for null
        /// first. Without it, encode settings and the version event still go through, but heartbeat
        /// and protocol settings are skipped.
        /// </summary>
        private Net.IClientNetwork              m_network;
        /// <summary>
        /// Most handlers call into this without a null check, so it must be set before any gameplay
        /// or login message arrives.
        /// </summary>
        private IServerData                     m_serverData;

        /// <summary>
        /// Leaves all four collaborators null. Wire them through the setters before RegisterHandler
        /// runs and before messages flow.
        /// </summary>
        public ServerHandle() { }

        /// <summary>
        /// Each setter stores its argument and returns this, so setup can be chained in a single
        /// expression.
        /// </summary>
        public ServerHandle SetDispatcher(TIntCallback<Protocol.IMessage> dispatcher)
        {
            m_dispatcher = dispatcher;
            return this;
        }

        public ServerHandle SetCustomDispatcher(TIntCallback<Util.VarList> dispatcher)
        {
            m_customDispatcher = dispatcher;
            return this;
        }

        public ServerHandle SetNetwork(Net.IClientNetwork network)
        {
            m_network = network;
            return this;
        }

        public ServerHandle SetServerData(IServerData srvdata)
        {
            m_serverData = srvdata;
            return this;
        }

        /// <summary>
        /// The getters hand back whatever the setters stored, which is null if a setter was never
        /// called.
        /// </summary>
        public TIntCallback<Protocol.IMessage> GetDispatcher()
        {
            return m_dispatcher;
        }

        public TIntCallback<Util.VarList> GetCustomDispatcher()
        {
            return m_customDispatcher;
        }

        public Net.IClientNetwork GetNetwork()
        {
            return m_network;
        }

        public IServerData GetServerData()
        {
            return m_serverData;
        }

        /// <summary>
        /// Each handler has the listener shape (message id, message, context). The ids come from
        /// three separate enums and are cast to int because the dispatcher keys listeners by int.
        /// Adding a message type means adding a line here and a matching handler below.
        /// </summary>
        public void RegisterHandler()
        {
            // Connection-level messages: verification, encoding, error codes and idle.
            m_dispatcher.RegistListener((int)Protocol.SERVER_MSG.SERVER_MSG_VERIFY, OnServerSetVerify);
            m_dispatcher.RegistListener((int)Protocol.SERVER_MSG.SERVER_MSG_ENCODE, OnServerSetEncode);
            m_dispatcher.RegistListener((int)Protocol.SERVER_MSG.SERVER_MSG_ERROR, OnServerErrorCode);
            m_dispatcher.RegistListener((int)Protocol.SERVER_MSG.SERVER_MSG_IDLE, OnServerIdle);

            // Login-stage messages: role list on success, world info, queue position and
            // termination.
            m_dispatcher.RegistListener((int)Login.SERVER_MSG.SERVER_MSG_LOGIN_SUCCEED, OnServreLoginSuccess);
            m_dispatcher.RegistListener((int)Login.SERVER_MSG.SERVER_MSG_WORLD_INFO, OnServerWorldInfo);
            m_dispatcher.RegistListener((int)Login.SERVER_MSG.SERVER_MSG_QUEUE, OnServerQueue);
            m_dispatcher.RegistListener((int)Login.SERVER_MSG.SERVER_MSG_TERMINATE, OnServerTerminate);

            // Gameplay messages: schema tables, scene and object lifecycle, records, views, chat,
            // movement, links and protocol settings.
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_PROP_TABLE, OnServerPropertyTable);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_RECORD_TABLE, OnServerRecordTable);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_ENTRY_SCENE, OnServerEntryScene);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_EXIT_SCENE, OnServerExitScene);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_ADD_OBJECT, OnServerAddObject);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_REMOVE_OBJECT, OnServerRemoveObject);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_SCENE_PROPERTY, OnServerSceneProperty);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_OBJECT_PROPERTY, OnServerObjectProperty);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_RECORD_ADD_ROW, OnServerRecordAddRow);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_RECORD_DEL_ROW, OnServerRecordDelRow);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_RECORD_GRID, OnServerRecordGrid);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_RECORD_CLEAR, OnServerRecordClear);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_CREATE_VIEW, OnServerCreateView);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_DELETE_VIEW, OnServerDeleteView);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_VIEW_PROPERTY, OnServerViewProperty);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_VIEW_ADD_OBJECT, OnServerViewAddObject);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_VIEW_REMOVE_OBJECT, OnSeverViewRemoveObject);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_SPEECH, OnServerSpeech);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_SYSTEM_INFO, OnServerSystemInfo);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_MENU, OnServerMenu);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_CLEAR_MENU, OnServerClearMenu);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_CUSTOM, OnServerCustom);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_LOCATION, OnServerLocation);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_MOVING, OnServerMoving);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_MUTIL_MOVING, OnServerMutilMoving);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_WARNING, OnServerWarning);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_GMCC, OnServerGmcc);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_LINKTO, OnServerLinkTo);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_UNLINK, OnServerUnLink);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_LINKMOVE, OnServerLinkMove);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_VIEW_OBJ_CHANGE_POS, OnServerViewObjectChangePos);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_MUTIL_OBJECT_PROP, OnServerMutiObjectProp);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_MUTIL_OBJECT_ADD, OnServerAddMoreObject);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_MUTIL_OBJECT_REMOVE, OnServerRemoveMoreObject);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_CHARGE_VALIDSTRING, recvChargeValidString);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_MSG_VERSION, OnServerMsgVersion);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_TRACE_RT, recvServerMsgTraceRT);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_LOCATION_GRID, OnServerLocationGrid);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_GRID_MOVING, OnServerGridMoving);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_MUTIL_GRID_MOVING, OnServerMutilGridMoving);
            m_dispatcher.RegistListener((int)Gameplay.SERVER_MSG.SERVER_MSG_VOICE_KEY, OnServerVoiceKey);
        }

        /// <summary>
        /// The explicit cast throws InvalidCastException when msg is of another type. Only a null
        /// msg reaches the branch that logs the target type name and returns default(T). Every
        /// handler tests that result for null and returns early.
        /// </summary>
        private T GetMessage<T>(Protocol.IMessage msg) where T : Protocol.IMessage
        {
            T message = (T)msg;
            if (null == message)
            {
                SysLogHelper.OnLog(LogKind.ERROR, string.Format("{0}convert error", typeof(T).Name));
                return default(T);
            }
            return message;
        }

        private void OnServerSetVerify(int nMsgId, Protocol.IMessage msg, object context)
        {
        }

        private void OnServerSetEncode(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerSetEncode cliMsg = GetMessage<Core.Protocol.MessageServerSetEncode>(msg);
            if (null == cliMsg)
                return;

            // The encode parameters go to fxVerify whether or not a network is wired. Only the
            // notification below depends on m_network.
            fxVerify.SetEncode(cliMsg.Info, cliMsg.DynamicKey, cliMsg.EncodeId, cliMsg.Address, cliMsg.Cond, cliMsg.Data);
            if (m_network != null)
            {
                // This is the pooled-event pattern every handler repeats. Create takes an
                // instance, Fire delivers it, and Destory hands it back right away. Listeners
                // should therefore copy what they need rather than keep a reference to the event
                // object.
                SysEventServerSetEncode sysEvent = TEventsPool<SysEventServerSetEncode>.Instance().Create();
                Events<SysEventServerSetEncode>.Fire(sysEvent);
                TEventsPool<SysEventServerSetEncode>.Instance().Destory(sysEvent);
            }
            else
            {
                SysLogHelper.OnLog(LogKind.ERROR, "not found network at ServerHandle");
            }
        }

        private void OnServerErrorCode(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerErrorCode cliMsg = GetMessage<Protocol.MessageServerErrorCode>(msg);
            if (null == cliMsg)
                return;

            // The event carries only the error code. Interpreting it is left to listeners.
            SysEventServerErrorCode sysEvent = TEventsPool<SysEventServerErrorCode>.Instance().Create();
            sysEvent.ErrorCode = cliMsg.ErrorCode;
            Events<SysEventServerErrorCode>.Fire(sysEvent);
            TEventsPool<SysEventServerErrorCode>.Instance().Destory(sysEvent);
        }

        private void OnServerIdle(int nMsgId, Protocol.IMessage msg, object context)
        {
        }

        private void OnServreLoginSuccess(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerLoginSucceed cliMsg = GetMessage<Protocol.MessageServerLoginSucceed>(msg);
            if (null == cliMsg)
                return;

            // The role list is stored before the event fires, so listeners can read the roles from
            // the server-data store while handling the event.
            m_serverData.OnServerRoleList(cliMsg.Roles);

            SysEventServerLoginSucceed sysEvent = TEventsPool<SysEventServerLoginSucceed>.Instance().Create();

            sysEvent.IsFree     = cliMsg.IsFree;
            sysEvent.Points     = cliMsg.Points;

            // The server time arrives as separate fields and is forwarded unchanged, without being
            // combined into a date value.
            sysEvent.Year       = cliMsg.Year;
            sysEvent.Month      = cliMsg.Month;
            sysEvent.Day        = cliMsg.Day;
            sysEvent.Hour       = cliMsg.Hour;
            sysEvent.Minute     = cliMsg.Minute;
            sysEvent.Second     = cliMsg.Second;

            sysEvent.DynamicKey = cliMsg.DynamicKey;
            sysEvent.RoleNum    = cliMsg.RoleNum;

            Events<SysEventServerLoginSucceed>.Fire(sysEvent);
            TEventsPool<SysEventServerLoginSucceed>.Instance().Destory(sysEvent);
        }

        private void OnServerWorldInfo(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerWorldInfo cliMsg = GetMessage<Protocol.MessageServerWorldInfo>(msg);
            if (null == cliMsg)
                return;
        }

        private void OnServerQueue(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerQueue cliMsg = GetMessage<Protocol.MessageServerQueue>(msg);
            if (null == cliMsg)
                return;

            SysEventServerQueue sysEvent = TEventsPool<SysEventServerQueue>.Instance().Create();

            // The queue id, position and prior count are forwarded as received, with no arithmetic
            // here.
            sysEvent.QueueId   = cliMsg.QueueId;
            sysEvent.Position  = cliMsg.Position;
            sysEvent.PriorCount = cliMsg.PriorCount;

            Events<SysEventServerQueue>.Fire(sysEvent);
            TEventsPool<SysEventServerQueue>.Instance().Destory(sysEvent);
        }

        private void OnServerTerminate(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerTerminate cliMsg = GetMessage<Protocol.MessageServerTerminate>(msg);
            if (null == cliMsg)
                return;

            // The event carries only the termination Result.
            SysEventServerTerinate sysEvent = TEventsPool<SysEventServerTerinate>.Instance().Create();
            sysEvent.Result = cliMsg.Result;

            Events<SysEventServerTerinate>.Fire(sysEvent);
            TEventsPool<SysEventServerTerinate>.Instance().Destory(sysEvent);
        }

        private void OnServerPropertyTable(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerPropTable cliMsg = GetMessage<Protocol.MessageServerPropTable>(msg);
            if (null == cliMsg)
                return;

            // The property schema is loaded into the PropertyTables singleton together with its
            // checksum. No event is fired, so later object-property messages depend on this table
            // already being in place.
            PropertyTables.Instance().Initilize(cliMsg.TableMd5, cliMsg.PropList);
        }

        private void OnServerRecordTable(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerRecordTable cliMsg = GetMessage<Protocol.MessageServerRecordTable>(msg);
            if (null == cliMsg)
                return;

            // Same as the property table, but for record definitions, which go into the
            // RecordTables singleton.
            RecordTables.Instance().Initilize(cliMsg.TableMd5, cliMsg.RecList);
        }

        private void OnServerEntryScene(int nMsgId, Protocol.IMessage msg, object context)
        {
            // Unless Config.isNorLogin is set, entering a scene requires the client DLC to be
            // complete. Otherwise the role is exited through the login logic and the message is
            // dropped before it is even cast.
            if(!Config.isNorLogin && !DLCManager.IsClientDLCCompleted())
            {                
                Logic.LogicLogin login = Instance.Get<Logic.Game>().GetLogic<Logic.LogicLogin>(Logic.EmLogicType.EM_LOGIC_TYPE_LOGIN);
                login.ExitRole();
                return;
            }

            Protocol.MessageServerEntryScene cliMsg = GetMessage<Protocol.MessageServerEntryScene>(msg);
            if (null == cliMsg)
                return;

            if(Config.useLoginLog)
            {
                // When login logging is on, the entry-scene stage is closed with the value 1.
                LoginLogicLog.GetInstance().EndLog(LoginLogicLog.LogType.Login_entry_scene, 1, null);
            }
            
            // PlayerId is passed by ref, so the event below carries its value after OnEntryScene
            // returns. The event fires only when a scene object came back; otherwise only an error
            // is logged.
            IGameScene scene = m_serverData.OnEntryScene(ref cliMsg.PlayerId, cliMsg.PropCount, cliMsg.LoadAr);
            if (null != scene)
            {
                SysEventServerEntryScene sysEvent = TEventsPool<SysEventServerEntryScene>.Instance().Create();
                sysEvent.PlayerID = cliMsg.PlayerId;

                Events<SysEventServerEntryScene>.Fire(sysEvent);
                TEventsPool<SysEventServerEntryScene>.Instance().Destory(sysEvent);
            }
            else
            {
                SysLogHelper.OnLog(LogKind.ERROR, "create scene failed.");
            }
        }

        private void OnServerExitScene(int nMsgId, Protocol.IMessage msg, object context)
        {
            // No cast and no store update happen here. The event has no payload and only signals
            // the exit.
            SysEventServerExitScene sysEvent = TEventsPool<SysEventServerExitScene>.Instance().Create();
            Events<SysEventServerExitScene>.Fire(sysEvent);
            TEventsPool<SysEventServerExitScene>.Instance().Destory(sysEvent);
        }

        private void OnServerAddObject(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerAddObject cliMsg = GetMessage<Protocol.MessageServerAddObject>(msg);
            if (null == cliMsg)
                return;

            // ObjID is passed by ref, and the event reports its value after the call. A null
            // result fires no event and logs nothing, unlike the view handlers.
            IGameObject gameObj = m_serverData.OnAddObject(ref cliMsg.ObjID, cliMsg.Post, cliMsg.Dest, cliMsg.PropCount, cliMsg.LoadAr);
            if (null != gameObj)
            {
                SysEventServerAddObject sysEvent = TEventsPool<SysEventServerAddObject>.Instance().Create();
                sysEvent.ObjID = cliMsg.ObjID;

                Events<SysEventServerAddObject>.Fire(sysEvent);
                TEventsPool<SysEventServerAddObject>.Instance().Destory(sysEvent);
            }
        }

        private void OnServerRemoveObject(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerRemoveObject cliMsg = GetMessage<Protocol.MessageServerRemoveObject>(msg);
            if (null == cliMsg)
                return;

            // Removal runs in three steps. A Before event fires while the object still exists in
            // the store, then the store removes it, then the after event fires. Listeners that
            // need the object's data must use the Before event.
            SysEventServerRemoveObjectBefore sysEventBefore = TEventsPool<SysEventServerRemoveObjectBefore>.Instance().Create();
            sysEventBefore.ObjID = cliMsg.ObjID;
            Events<SysEventServerRemoveObjectBefore>.Fire(sysEventBefore);
            TEventsPool<SysEventServerRemoveObjectBefore>.Instance().Destory(sysEventBefore);
            
            // ObjID is passed by ref, so the after event carries whatever value the store leaves
            // in it.
            m_serverData.OnRemoveObject(ref cliMsg.ObjID);

            SysEventServerRemoveObject sysEvent = TEventsPool<SysEventServerRemoveObject>.Instance().Create();
            sysEvent.ObjID = cliMsg.ObjID;
            Events<SysEventServerRemoveObject>.Fire(sysEvent);
            TEventsPool<SysEventServerRemoveObject>.Instance().Destory(sysEvent);
        }

        private void OnServerSceneProperty(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerSceneProperty cliMsg = GetMessage<Protocol.MessageServerSceneProperty>(msg);
            if (null == cliMsg)
                return;

            // The scene's property changes are read from the archive by the store. No event is
            // fired here.
            m_serverData.OnSceneProperty(cliMsg.LoadAr);
        }

        private void OnServerObjectProperty(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerObjectProperty cliMsg = GetMessage<Protocol.MessageServerObjectProperty>(msg);
            if (null == cliMsg)
                return;

            // IsView is passed straight through as the store's first argument, which selects how
            // ObjId is resolved. OnServerMutiObjectProp passes 0 in this position.
            m_serverData.OnObjectProperty(cliMsg.IsView, ref cliMsg.ObjId, cliMsg.LoadAr);
        }

        private void OnServerRecordAddRow(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerRecordAddRow cliMsg = GetMessage<Protocol.MessageServerRecordAddRow>(msg);
            if (null == cliMsg)
                return;

            // Record changes are addressed by ObjectFlag, ObjId and a record Index. Add-row also
            // carries the starting RowId, the row count and the archive holding the row data. None
            // of the record handlers fire an event.
            m_serverData.OnRecordAddRow(cliMsg.ObjectFlag, ref cliMsg.ObjId, cliMsg.Index, cliMsg.RowId, cliMsg.Rows, cliMsg.LoadAr);
        }

        private void OnServerRecordDelRow(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerRecordDelRow cliMsg = GetMessage<Protocol.MessageServerRecordDelRow>(msg);
            if (null == cliMsg)
                return;

            // A row delete carries no archive. Only the owner, record Index and RowId are needed.
            m_serverData.OnRecordDelRow(cliMsg.ObjectFlag, ref cliMsg.ObjId, cliMsg.Index, cliMsg.RowId);
        }

        private void OnServerRecordGrid(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerRecordGrid cliMsg = GetMessage<Protocol.MessageServerRecordGrid>(msg);
            if (null == cliMsg)
                return;

            // Count and the archive describe the grid cells to update in the addressed record.
            m_serverData.OnRecordGrid(cliMsg.ObjectFlag, ref cliMsg.ObjId, cliMsg.Index, cliMsg.Count, cliMsg.LoadAr);
        }

        private void OnServerRecordClear(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerRecordClear cliMsg = GetMessage<Protocol.MessageServerRecordClear>(msg);
            if (null == cliMsg)
                return;

            // Clears every row of the addressed record, identified the same way as the other
            // record operations.
            m_serverData.OnRecordClear(cliMsg.ObjectFlag, ref cliMsg.ObjId, cliMsg.Index);
        }

        private void OnServerCreateView(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerCreateView cliMsg = GetMessage<Protocol.MessageServerCreateView>(msg);
            if (null == cliMsg)
                return;

            // The view id is logged at verbose level before creation, so a failure logged below
            // can be matched to its start.
            SysLogHelper.OnLog(LogKind.VERB, string.Format("create view begin(view id:{0})", cliMsg.ViewId));
            IGameView gameView = m_serverData.OnCreateView(cliMsg.ViewId, cliMsg.Capacity, cliMsg.PropCount, cliMsg.LoadAr);
            if (null == gameView)
            {
                SysLogHelper.OnLog(LogKind.ERROR, string.Format("create view failed(view id:{0})", cliMsg.ViewId));
            }
            else
            {
                // The event fires only after the store has built the view, and it carries ViewId
                // and Capacity.
                SysEventServerCreateView sysEvent = TEventsPool<SysEventServerCreateView>.Instance().Create();
                sysEvent.ViewId   = cliMsg.ViewId;
                sysEvent.Capacity = cliMsg.Capacity;

                Events<SysEventServerCreateView>.Fire(sysEvent);
                TEventsPool<SysEventServerCreateView>.Instance().Destory(sysEvent);
            }
        }

        private void OnServerDeleteView(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerDelView cliMsg = GetMessage<Protocol.MessageServerDelView>(msg);
            if (null == cliMsg)
                return;

            // The order is the reverse of creation. The event fires first, then the store deletes
            // the view.
            SysEventServerDelView sysEvent = TEventsPool<SysEventServerDelView>.Instance().Create();
            sysEvent.ViewId = cliMsg.ViewId;
            Events<SysEventServerDelView>.Fire(sysEvent);
            TEventsPool<SysEventServerDelView>.Instance().Destory(sysEvent);
            
            m_serverData.OnDeleteView(cliMsg.ViewId);
        }

        private void OnServerViewProperty(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerViewProperty cliMsg = GetMessage<Protocol.MessageServerViewProperty>(msg);
            if (null == cliMsg)
                return;

            // Applies view-level property changes. No event is fired.
            m_serverData.OnViewProperty(cliMsg.ViewId, cliMsg.PropCount, cliMsg.LoadAr);
        }

        private void OnServerViewAddObject(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerViewAddObject cliMsg = GetMessage<Protocol.MessageServerViewAddObject>(msg);
            if (null == cliMsg)
                return;

            // Within a view, the message's ObjId goes to the store together with ViewId. The event
            // reports the same value as ItemIndex.
            IGameObject gameObj = m_serverData.OnViewObjectAdd(cliMsg.ViewId, cliMsg.ObjId, cliMsg.PropCount, cliMsg.LoadAr);
            if (null == gameObj)
            {
                SysLogHelper.OnLog(LogKind.ERROR, string.Format("create view object failed(view id:{0} obj id:{1})",
                    cliMsg.ViewId, cliMsg.ObjId));
            }
            else
            {
                SysEventServerViewAddObject sysEvent = TEventsPool<SysEventServerViewAddObject>.Instance().Create();
                sysEvent.ViewId    = cliMsg.ViewId;
                sysEvent.ItemIndex = cliMsg.ObjId;

                Events<SysEventServerViewAddObject>.Fire(sysEvent);
                TEventsPool<SysEventServerViewAddObject>.Instance().Destory(sysEvent);
            }
        }

        private void OnSeverViewRemoveObject(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerViewRemoveObject cliMsg = GetMessage<Protocol.MessageServerViewRemoveObject>(msg);
            if (null == cliMsg)
                return;

            // As with view deletion, listeners hear about the removal before the store removes the
            // item.
            SysEventServerViewRemoveObject sysEvent = TEventsPool<SysEventServerViewRemoveObject>.Instance().Create();
            sysEvent.ViewId    = cliMsg.ViewId;
            sysEvent.ItemIndex = cliMsg.ObjId;

            Events<SysEventServerViewRemoveObject>.Fire(sysEvent);
            TEventsPool<SysEventServerViewRemoveObject>.Instance().Destory(sysEvent);
            
            m_serverData.OnViewObjectRemove(cliMsg.ViewId, cliMsg.ObjId);
        }

        private void OnServerSpeech(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerSpeech cliMsg = GetMessage<Protocol.MessageServerSpeech>(msg);
            if (null == cliMsg)
                return;

            SysEventServerSpeech sysEvent = TEventsPool<SysEventServerSpeech>.Instance().Create();

            // Speaker and content are forwarded as received.
            sysEvent.Speecher = cliMsg.Speecher;
            sysEvent.Content  = cliMsg.Content;

            Events<SysEventServerSpeech>.Fire(sysEvent);
            TEventsPool<SysEventServerSpeech>.Instance().Destory(sysEvent);
        }

        private void OnServerSystemInfo(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerSysInfo cliMsg = GetMessage<Protocol.MessageServerSysInfo>(msg);
            if (null == cliMsg)
                return;

            SysEventServerSysInfo sysEvent = TEventsPool<SysEventServerSysInfo>.Instance().Create();

            // InfoType and Content are forwarded unchanged. Sorting by type is left to listeners.
            sysEvent.InfoType = cliMsg.InfoType;
            sysEvent.Content  = cliMsg.Content;

            Events<SysEventServerSysInfo>.Fire(sysEvent);
            TEventsPool<SysEventServerSysInfo>.Instance().Destory(sysEvent);
        }

        private void OnServerMenu(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerMenu cliMsg = GetMessage<Protocol.MessageServerMenu>(msg);
            if (null == cliMsg)
                return;

            // The store receives the menu list first. The event then carries the same Menus object
            // plus the ObjId it belongs to.
            m_serverData.OnServerMenuist(cliMsg.Menus);

            SysEventServerMenu sysEvent = TEventsPool<SysEventServerMenu>.Instance().Create();
            sysEvent.ObjId = cliMsg.ObjId;
            sysEvent.Menus = cliMsg.Menus;

            Events<SysEventServerMenu>.Fire(sysEvent);
            TEventsPool<SysEventServerMenu>.Instance().Destory(sysEvent);
        }

        private void OnServerClearMenu(int nMsgId, Protocol.IMessage msg, object context)
        {
            // Like scene exit, this does no cast and no store update. The event alone signals the
            // clear.
            SysEventServerMenuClear sysEvent = TEventsPool<SysEventServerMenuClear>.Instance().Create();

            Events<SysEventServerMenuClear>.Fire(sysEvent);
            TEventsPool<SysEventServerMenuClear>.Instance().Destory(sysEvent);
        }

        private void OnServerCustom(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerCustom cliMsg = GetMessage<Protocol.MessageServerCustom>(msg);
            if (null == cliMsg)
                return;

            // The custom command id selects a listener in the custom dispatcher, which receives
            // the argument list.
            m_customDispatcher.Dispatch(cliMsg.Cmd, cliMsg.Args);

            // Args is collected straight after dispatch, so custom listeners must not keep the
            // list once they return. A message without Args skips the collection.
            if (null != cliMsg.Args)
                cliMsg.Args.Collect();
        }

        private void OnServerLocation(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerLocation cliMsg = GetMessage<Protocol.MessageServerLocation>(msg);
            if (null == cliMsg)
                return;

            // The event fires only when the store reports the location as applied. With a false
            // result, the update is dropped silently.
            if (m_serverData.OnLocation(ref cliMsg.ObjID, cliMsg.Pos))
            {
                SysEventServerLocation sysEvent = TEventsPool<SysEventServerLocation>.Instance().Create();
                sysEvent.ObjID = cliMsg.ObjID;
                Events<SysEventServerLocation>.Fire(sysEvent);
                TEventsPool<SysEventServerLocation>.Instance().Destory(sysEvent);
            }
        }

        private void OnServerMoving(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerMoving cliMsg = GetMessage<Protocol.MessageServerMoving>(msg);
            if (null == cliMsg)
                return;

            // Same pattern as location: the store decides whether the move applies, and only then
            // is the event fired.
            if (m_serverData.OnMoving(ref cliMsg.ObjID, cliMsg.Dest))
            {
                SysEventServerMoving sysEvent = TEventsPool<SysEventServerMoving>.Instance().Create();
                sysEvent.ObjID = cliMsg.ObjID;
                Events<SysEventServerMoving>.Fire(sysEvent);
                TEventsPool<SysEventServerMoving>.Instance().Destory(sysEvent);
            }
        }

        private void OnServerMutilMoving(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerMutilMoving cliMsg = GetMessage<Protocol.MessageServerMutilMoving>(msg);
            if (null == cliMsg)
                return;

            // Each entry is handled on its own, with one move event per accepted entry. A rejected
            // entry does not stop the loop.
            for (int i = 0; i < cliMsg.MovingQueue.Count; ++i)
            {
                Protocol.MessageServerMutilMoving.MovingInfo moving = cliMsg.MovingQueue[i];
                if (m_serverData.OnMoving(ref moving.ObjID, moving.Dest))
                {
                    SysEventServerMoving sysEvent = TEventsPool<SysEventServerMoving>.Instance().Create();
                    sysEvent.ObjID = moving.ObjID;
                    Events<SysEventServerMoving>.Fire(sysEvent);
                    TEventsPool<SysEventServerMoving>.Instance().Destory(sysEvent);
                }
            }
        }

        private void OnServerWarning(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerWarning cliMsg = GetMessage<Protocol.MessageServerWarning>(msg);
            if (null == cliMsg)
                return;

            SysEventServerWarning sysEvent = TEventsPool<SysEventServerWarning>.Instance().Create();
            
            // Type and text are forwarded unchanged.
            sysEvent.WarningType = cliMsg.WarningType;
            sysEvent.WarningInfo = cliMsg.WarningInfo;

            Events<SysEventServerWarning>.Fire(sysEvent);
            TEventsPool<SysEventServerWarning>.Instance().Destory(sysEvent);
        }

        private void OnServerGmcc(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerGMCC cliMsg = GetMessage<Protocol.MessageServerGMCC>(msg);
            if (null == cliMsg)
                return;

            SysEventServerGMCC sysEvent = TEventsPool<SysEventServerGMCC>.Instance().Create();

            // Id, Name and Info are forwarded as received.
            sysEvent.Id  = cliMsg.Id;
            sysEvent.Name = cliMsg.Name;
            sysEvent.Info = cliMsg.Info;

            Events<SysEventServerGMCC>.Fire(sysEvent);
            TEventsPool<SysEventServerGMCC>.Instance().Destory(sysEvent);
        }

        private void OnServerLinkTo(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerLinTo cliMsg = GetMessage<Protocol.MessageServerLinTo>(msg);
            if (null == cliMsg)
                return;

            // Self and Target are passed by ref. The event carries their values after the store
            // has processed the link.
            if (m_serverData.OnLinkTo(ref cliMsg.Self, ref cliMsg.Target, cliMsg.Postion))
            {
                SysEventServerLinkTo sysEvent = TEventsPool<SysEventServerLinkTo>.Instance().Create();
                sysEvent.Self = cliMsg.Self;
                sysEvent.Target = cliMsg.Target;
                sysEvent.Postion = cliMsg.Postion;
                Events<SysEventServerLinkTo>.Fire(sysEvent);
                // The position reference is cleared before the instance goes back to the pool, so
                // the pooled event does not hold the message's position object.
                sysEvent.Postion = null;
                TEventsPool<SysEventServerLinkTo>.Instance().Destory(sysEvent);
            }
        }

        private void OnServerUnLink(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerUnlink cliMsg = GetMessage<Protocol.MessageServerUnlink>(msg);
            if (null == cliMsg)
                return;

            if (m_serverData.OnUnLink(ref cliMsg.ObjID))
            {
                SysEventServerUnLink sysEvent = TEventsPool<SysEventServerUnLink>.Instance().Create();
                sysEvent.ObjID = cliMsg.ObjID;
                Events<SysEventServerUnLink>.Fire(sysEvent);
                TEventsPool<SysEventServerUnLink>.Instance().Destory(sysEvent);
            }
        }

        private void OnServerLinkMove(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerLinMove cliMsg = GetMessage<Protocol.MessageServerLinMove>(msg);
            if (null == cliMsg)
                return;

            // Uses the same store call as OnServerLinkTo. Only the event type differs, and this
            // event carries no position.
            if (m_serverData.OnLinkTo(ref cliMsg.Self, ref cliMsg.Target, cliMsg.Postion))
            {
                SysEventServerLinkMove sysEvent = TEventsPool<SysEventServerLinkMove>.Instance().Create();
                sysEvent.Self    = cliMsg.Self;
                sysEvent.Target  = cliMsg.Target;
                Events<SysEventServerLinkMove>.Fire(sysEvent);
                TEventsPool<SysEventServerLinkMove>.Instance().Destory(sysEvent);
            }
        }

        private void OnServerViewObjectChangePos(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerViewObjectChangePos cliMsg = GetMessage<Protocol.MessageServerViewObjectChangePos>(msg);
            if (null == cliMsg)
                return;

            // The store reports whether the item moved from Index to NewIndex in the view. Only
            // then does the event fire, carrying all three values.
            if (m_serverData.OnViewObjectChangePos(cliMsg.ViewId, cliMsg.Index, cliMsg.NewIndex))
            {
                SysEventServerViewObjectChangePos sysEvent = TEventsPool<SysEventServerViewObjectChangePos>.Instance().Create();
                sysEvent.ViewId = cliMsg.ViewId;
                sysEvent.Index = cliMsg.Index;
                sysEvent.NewIndex = cliMsg.NewIndex;
                Events<SysEventServerViewObjectChangePos>.Fire(sysEvent);
                TEventsPool<SysEventServerViewObjectChangePos>.Instance().Destory(sysEvent);
            }
        }

        private void OnServerMutiObjectProp(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerMutilObjectProp cliMsg = GetMessage<Protocol.MessageServerMutilObjectProp>(msg);
            if (null == cliMsg)
                return;

            // The archive holds Count records, each an object id followed by property data that
            // OnObjectProperty reads from the same archive. Records are only reachable in
            // sequence, so a failed read or apply ends processing. For example, with Count = 3 and
            // a failure on the second id, only the first object is updated. No events are fired.
            try
            {
                Util.LoadArchive loadAr = cliMsg.LoadAr;
                if (null == loadAr)
                    return;

                for (int i = 0; i < cliMsg.Count; ++i)
                {
                    Util.ObjectID objid = Util.ObjectID.zero;
                    if (!loadAr.ReadObject(ref objid))
                        return;

                    // 0 fills the slot that OnServerObjectProperty fills from IsView.
                    if (!m_serverData.OnObjectProperty(0, ref objid, loadAr))
                    {
                        SysLogHelper.OnLog(LogKind.WARNING, "load mutil object prop failed.");
                        return;
                    }
                }
            }
            catch (System.Exception err)
            {
                // Any exception from archive reading or the store is logged rather than thrown
                // back to the dispatcher.
                SysLogHelper.OnLog(LogKind.EXCEPTION, err.ToString());
            }
        }

        private void OnServerAddMoreObject(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerMutilObjectAdd cliMsg = GetMessage<Protocol.MessageServerMutilObjectAdd>(msg);
            if (null == cliMsg)
                return;

            // Each record is laid out as an object id, post data, dest data, an Int16 property
            // count and then the properties. The fields are read in that order from one shared
            // archive.
            try
            {
                Util.LoadArchive loadAr = cliMsg.LoadAr;
                if (null == loadAr)
                    return;

                // One post and one dest instance are created up front. initOuterPost and
                // initOuterDest reinitialise them for every record.
                OuterPost outerPost = OuterPost.Create();
                OuterDest outerDest = OuterDest.Create();

                for (int i = 0; i < cliMsg.Count; ++i)
                {
                    Util.ObjectID objid = Util.ObjectID.zero;
                    // Failures use break rather than return, so the loop exits and the post and
                    // dest instances below still go back to their pools.
                    if (!loadAr.ReadObject(ref objid))
                        break;

                    if(!outerPost.initOuterPost(ref loadAr))
                        break;

                    if (!outerDest.initOuterDest(ref loadAr))
                        break;

                    int propCount = 0;
                    if (!loadAr.ReadInt16(ref propCount))
                        break;

                    // Unlike OnServerAddObject, no add event is fired for objects created here.
                    IGameObject obj = m_serverData.OnAddObject(ref objid, outerPost, outerDest, propCount, loadAr);
                    if (null == obj)
                    {
                        SysLogHelper.OnLog(LogKind.ERROR, "add mutil object prop failed.");
                        break;
                    }
                }

                OuterPost.Destory(outerPost);
                OuterDest.Destory(outerDest);
            }
            catch (System.Exception err)
            {
                SysLogHelper.OnLog(LogKind.EXCEPTION, err.ToString());
            }
        }

        private void OnServerRemoveMoreObject(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerMutilObjectRemove cliMsg = GetMessage<Protocol.MessageServerMutilObjectRemove>(msg);
            if (null == cliMsg)
                return;

            // Every listed id goes through the same steps as OnServerRemoveObject: a Before event,
            // removal from the store, then the after event. The after event reports the id taken
            // from the Removes list.
            foreach (Util.ObjectID objid in cliMsg.Removes)
            {
                SysEventServerRemoveObjectBefore sysEventBefore = TEventsPool<SysEventServerRemoveObjectBefore>.Instance().Create();
                sysEventBefore.ObjID = objid;
                Events<SysEventServerRemoveObjectBefore>.Fire(sysEventBefore);
                TEventsPool<SysEventServerRemoveObjectBefore>.Instance().Destory(sysEventBefore);
                
                m_serverData.OnRemoveObject(ref sysEventBefore.ObjID);

                SysEventServerRemoveObject sysEvent = TEventsPool<SysEventServerRemoveObject>.Instance().Create();
                sysEvent.ObjID = objid;
                Events<SysEventServerRemoveObject>.Fire(sysEvent);
                TEventsPool<SysEventServerRemoveObject>.Instance().Destory(sysEvent);

            }
        }

        private void recvChargeValidString(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerChargeValidString cliMsg = GetMessage<Protocol.MessageServerChargeValidString>(msg);
            if (null == cliMsg)
                return;
            
            SysEventServerChargeValidString sysEvent = TEventsPool<SysEventServerChargeValidString>.Instance().Create();
            // The valid string is forwarded unchanged.
            sysEvent.ValidString = cliMsg.ValidString;
            Events<SysEventServerChargeValidString>.Fire(sysEvent);
            TEventsPool<SysEventServerChargeValidString>.Instance().Destory(sysEvent);
        }

        private void OnServerMsgVersion(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerMsgVersion cliMsg = GetMessage<Protocol.MessageServerMsgVersion>(msg);
            if (null == cliMsg)
                return;

            if (null != m_network)
            {
                // The server dictates the heartbeat interval and type. They are applied only when
                // a network is wired.
                m_network.SetBeatIntval(cliMsg.BeatInterval);
                m_network.SetBeatType(cliMsg.BeatType);

                // A zero CheckInterval, or one equal to BeatInterval, is replaced with
                // BeatInterval + 5. For example, BeatInterval 10 with CheckInterval 0 becomes 15.
                // The adjusted value is written back into the message, so the event below reports
                // it too.
                if (cliMsg.CheckInterval <= 0 ||
                    cliMsg.CheckInterval == cliMsg.BeatInterval)
                {
                    cliMsg.CheckInterval = cliMsg.BeatInterval + 5;
                }

                // Multiplying before dividing keeps integer precision. 15 gives 30 / 3 = 10, 30
                // gives 20, and 16 gives 32 / 3 = 10 after truncation.
                uint checkIntval = cliMsg.CheckInterval * 2 / 3;
                m_network.SetCheckIntval(checkIntval);

                // Any nonzero MsgEncoder switches verification on, and zero switches it off.
                fxVerify.SetVerifyUse(0 != cliMsg.MsgEncoder);

                Net.INetDataProcesser dataproc = m_network.GetProcesser();
                if (null != dataproc)
                {
                    // A nonzero UseSimpleProtocal switches the data processor to the simple
                    // protocol. This is skipped when the network has no processor.
                    dataproc.SetSimpleProtocol(0 != cliMsg.UseSimpleProtocal);
                }
            }

            // The event fires whether or not a network was wired. Without one, it carries the
            // CheckInterval as received, unadjusted.
            SysEventServerMsgVersion sysEvent = TEventsPool<SysEventServerMsgVersion>.Instance().Create();
            sysEvent.UseSimpleProtocal = cliMsg.UseSimpleProtocal;
            sysEvent.BeatInterval = cliMsg.BeatInterval;
            sysEvent.CheckInterval = cliMsg.CheckInterval;
            sysEvent.MsgEncoder = cliMsg.MsgEncoder;
            sysEvent.BeatType = cliMsg.BeatType;
            sysEvent.VoiceAddr = cliMsg.VoiceAddr;
            sysEvent.RankAddr = cliMsg.RankAddr;
            Events<SysEventServerMsgVersion>.Fire(sysEvent);
            TEventsPool<SysEventServerMsgVersion>.Instance().Destory(sysEvent);
        }

        private void recvServerMsgTraceRT(int nMsgId, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerMsgTraceRT cliMsg = GetMessage<Protocol.MessageServerMsgTraceRT>(msg);
            if (null == cliMsg)
                return;

            SysEventServerMsgTracert sysEvent = TEventsPool<SysEventServerMsgTracert>.Instance().Create();
            // The trace fields are forwarded unchanged, including the TraceList reference.
            sysEvent.Timestamp = cliMsg.Timestamp;
            sysEvent.Type = cliMsg.Type;
            sysEvent.Serial = cliMsg.Serial;
            sysEvent.CostTime = cliMsg.CostTime;
            sysEvent.TraceList = cliMsg.TraceList;
            Events<SysEventServerMsgTracert>.Fire(sysEvent);
            TEventsPool<SysEventServerMsgTracert>.Instance().Destory(sysEvent);
        }

        private void OnServerLocationGrid(int msgid, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerLocationGrid cliMsg = GetMessage<Protocol.MessageServerLocationGrid>(msg);
            if (null == cliMsg)
                return;

            // GridInfo packs the grid id above bit 10 and the orientation in hundredths in the low
            // 10 bits. For example, 5434 = 5 * 1024 + 314 decodes to grid 5 and orientation 3.14.
            // The largest orientation that fits is 1023 / 100 = 10.23.
            uint gridid = cliMsg.GridInfo >> 10;
            float ori = (float)(cliMsg.GridInfo & 0x3FF) / 100.0f;

            // A plain location is passed to the store with speed 0, mode 0 and the moving flag
            // false. The event sets only ObjID, GridIndex and Orient.
            if(m_serverData.OnLocationGrid(ref cliMsg.ObjID, gridid, ori, 0.0f, 0, false))
            {
                SysEventServerLocationGrid sysEvent = TEventsPool<SysEventServerLocationGrid>.Instance().Create();
                sysEvent.ObjID = cliMsg.ObjID;
                sysEvent.GridIndex = gridid;
                sysEvent.Orient = ori;
                Events<SysEventServerLocationGrid>.Fire(sysEvent);
                TEventsPool<SysEventServerLocationGrid>.Instance().Destory(sysEvent);
            }
        }

        private void OnServerGridMoving(int msgid, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerGridMoving cliMsg = GetMessage<Protocol.MessageServerGridMoving>(msg);
            if (null == cliMsg)
                return;

            // Decoded the same way as OnServerLocationGrid, but here the packed value is the
            // destination.
            uint gridid = cliMsg.DestGridInfo >> 10;
            float ori = (float)(cliMsg.DestGridInfo & 0x3FF)/100.0f;
            // Speed and mode come from the message and the moving flag is true. The event reports
            // all of them once the store accepts the move.
            if(m_serverData.OnLocationGrid(ref cliMsg.ObjID, gridid, ori, cliMsg.MoveSpeed, cliMsg.MoveMode, true))
            {
                SysEventServerLocationGrid sysEvent = TEventsPool<SysEventServerLocationGrid>.Instance().Create();
                sysEvent.ObjID = cliMsg.ObjID;
                sysEvent.GridIndex = gridid;
                sysEvent.Orient = ori;
                sysEvent.Speed = cliMsg.MoveSpeed;
                sysEvent.Mode = cliMsg.MoveMode;
                sysEvent.IsMoving = true;
                Events<SysEventServerLocationGrid>.Fire(sysEvent);
                TEventsPool<SysEventServerLocationGrid>.Instance().Destory(sysEvent);
            }
        }

        private void OnServerMutilGridMoving(int msgid, Protocol.IMessage msg, object context)
        {
            Protocol.MessageServerMutilGridMoving cliMsg = GetMessage<Protocol.MessageServerMutilGridMoving>(msg);
            if (null == cliMsg)
                return;

            foreach(Protocol.MessageServerMutilGridMoving.GridInfo gridInfo in cliMsg.GridList)
            {
                // Each entry uses the same bit layout as the single grid messages and is processed
                // on its own. A rejected entry does not stop the loop.
                uint gridid = gridInfo.Dest >> 10;
                float ori = (float)(gridInfo.Dest & 0x3FF)/100.0f;
                // ObjID is copied into a local for the ref argument. The event reports
                // gridInfo.ObjID, not that local.
                Util.ObjectID tempObjId = gridInfo.ObjID;
                if(m_serverData.OnLocationGrid(ref tempObjId, gridid, ori, gridInfo.MoveSpeed,
                    gridInfo.MoveMode, true))
                {
                    SysEventServerLocationGrid sysEvent = TEventsPool<SysEventServerLocationGrid>.Instance().Create();
                    sysEvent.ObjID = gridInfo.ObjID;
                    sysEvent.GridIndex = gridid;
                    sysEvent.Orient = ori;
                    sysEvent.Speed = gridInfo.MoveSpeed;
                    sysEvent.Mode = gridInfo.MoveMode;
                    sysEvent.IsMoving = true;
                    Events<SysEventServerLocationGrid>.Fire(sysEvent);
                    TEventsPool<SysEventServerLocationGrid>.Instance().Destory(sysEvent);
                }
            }
        }

        private void OnServerVoiceKey(int msgid, Protocol.IMessage msg, object context)
        {
        }
    }
}
