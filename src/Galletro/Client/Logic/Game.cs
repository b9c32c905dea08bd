/*
 * Acts as the client's central hub: it owns the game core, a table of logic modules keyed by type,
 * a list of per-frame updaters, and a heartbeat loop that measures latency and detects a stalled
 * connection. The constructor reads network timeout settings, subscribes to system events and
 * registers the login logic. After that, the host is expected to call Step every frame. Scene
 * entry and exit events switch a repeating ping timer on and off. Each tick sends a heartbeat
 * event, and server trace replies reset the wait state and update PingValue. UI prompts, logging
 * and visual effects pass through optional tip, logger and visual-controller objects and do
 * nothing when those are unset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Galletro.Client.Core;


namespace Galletro.Client.Logic
{
	public class Game 
	{
        /// <summary>
        /// Holds at most one logic module per EmLogicType; AddLogic refuses a second module with
        /// the same key.
        /// </summary>
        private Dictionary<EmLogicType, LogicBase> m_dictLogics = new Dictionary<EmLogicType, LogicBase>();

        /// <summary>
        /// Name under which the repeating ping timer is registered with TimerManager, so EnbalePing
        /// can check whether the timer already exists.
        /// </summary>
        private const string M_STR_PING_TIMER = "__PingTimer__";
        /// <summary>
        /// Number of ping ticks without a reply after which OnPingTimer checks the last receive
        /// time and treats the network as blocked.
        /// </summary>
        private const int M_F_PING_TIMER_VALUE = 3;
        /// <summary>
        /// Heartbeat period in milliseconds, replaced from the "PingInterval" setting and raised to
        /// at least 500.
        /// </summary>
        private int m_nPingInterval = 1000;
        /// <summary>
        /// Counts timer ticks since the last heartbeat was sent or the last reply arrived; several
        /// paths reset it to 0.
        /// </summary>
        private int m_nPingCounter = 0;
        /// <summary>
        /// Counts consecutive threshold checks in which nothing was received for NetTimeOut ms;
        /// reaching NetMaxTimeOutCount closes the socket.
        /// </summary>
        private int m_nNetTimeoutCount = 0;
        /// <summary>
        /// True while a heartbeat has been sent and no server trace reply has come back yet.
        /// </summary>
        private bool m_bPinging = false;
        /// <summary>
        /// Gate checked at the start of every ping tick; disabling only clears this flag and leaves
        /// the timer registered.
        /// </summary>
        private bool m_bPingEnabled = false;
        /// <summary>
        /// Id of the "bad network" loading panel, or -1 when no panel is shown; -1 is also what
        /// ShowLoadding returns without a tip window.
        /// </summary>
        private int m_nWifiLoaddingId = -1;

        private GameCore m_gameCore;
        /// <summary>
        /// Updaters live in m_curUpdater, and removals are queued in m_removesUpdater until the
        /// start of the next Step.
        /// </summary>
        private List<IUpdater> m_curUpdater = new List<IUpdater>();
        private List<IUpdater> m_removesUpdater = new List<IUpdater>();
        private TimerCounter m_perTimerCounter = new TimerCounter();
        /// <summary>
        /// DateTime ticks taken at the end of the last Step, used to offset slow heartbeat replies.
        /// </summary>
        private long m_nLaststamp = 0;

        private IGameTipWindow m_tip = null;
        private IGameLogger m_logger = null;
        private IGameVisualController m_visualController;
        /// <summary>
        /// The constructor can throw if the per-frame timer counter fails to start; see
        /// OnInitilize.
        /// </summary>
        public Game()
		{
            m_gameCore = new GameCore();
            OnInitilize();
        }

        public IGameTipWindow GameTip
        {
            set
            {
                m_tip = value;
            }

            get
            {
                return m_tip;
            }
        }

        public IGameLogger Logger
        {
            set
            {
                m_logger = value;
            }

            get
            {
                return m_logger;
            }
        }

        public IGameVisualController VisualController
        {
            set
            {
                m_visualController = value;
            }

            get
            {
                return m_visualController;
            }
        }

        public int GetLocalNumberVersion()
        {
            return Config.packageInfo.versionCode;
        }

        public string GetDeviceUID()
        {
            return Config.GetMacAddress();
        }

        public int GetPlatform()
        {
            return PlatformInfo.GetCurPlatform();
        }

        /// <summary>
        /// Returns "scene,x,y,z,angle" for the local role, or an empty string when there is no
        /// role. The position comes from the visual transform when one exists; otherwise it comes
        /// from the role's destination and data orientation.
        /// </summary>
        public string GetLastRoleInfo()
        {
            string strInfo = string.Empty;
            if (ObjectManager.mRole != null)
            {
                float x = 0;
                float y = 0;
                float z = 0;
                float angle = 0;
                int nScene = GameSceneManager.sceneID;
                Transform trans = ObjectManager.mRole.mVisualTrans;
                if (trans != null)
                {
                    x = trans.position.x;
                    y = trans.position.y;
                    z = trans.position.z;
                    // Divides the Euler yaw in degrees by the degrees-per-radian factor, so 90
                    // degrees gives about 1.5708.
                    angle = (ObjectManager.mRole.Rotation.eulerAngles.y / 57.2957802f);
                }
                else
                {
                    // With no visual transform, this falls back to the logical destination
                    // position and the orientation stored on the data object.
                    CRoleObject obj = ObjectManager.mRole;
                    x = obj.mDestPos.x;
                    y = obj.mDestPos.y;
                    z = obj.mDestPos.z;
                    angle = obj.mDataObject.GetOrient();
                }

                // Example: scene 3 at (1.5, 0, 2) facing 0 gives "3,1.5,0,2,0".
                strInfo = nScene + "," + x + "," + y + "," + z + "," + angle;
            }

            return strInfo;
        }

        public bool ShowFps
        {
            set;
            get;
        }

        public bool ShowNetFps
        {
            set;
            get;
        }

        public bool ShowCGFps
        {
            set;
            get;
        }

        public string ServerNetInfo
        {
            set;
            get;
        }

        public int NetTimeOut
        {
            set;
            get;
        }

        public int NetMaxTimeOutCount
        {
            set;
            get;
        }

        private void OnInitilizeLogic()
        {
            // The module is added before Initilize runs, so GetLogic can already find it by type
            // during its own initialization.
            LogicLogin logic1 = new LogicLogin();
            AddLogic(logic1);
            logic1.Initilize(this);
        }

        private void OnReleaseLogic ()
        {

            // Calls Release on every registered module and then empties the table.
            foreach ( var kv in m_dictLogics )
            {
                kv.Value.Release();
            }
            
            m_dictLogics.Clear();
        }

        public bool AddLogic(LogicBase logic)
        {
            // A duplicate type returns false and keeps the module already registered.
            if (m_dictLogics.ContainsKey(logic.GetLogicType()))
                return false;

            m_dictLogics.Add(logic.GetLogicType(), logic);
            return true;
        }
        public LogicBase RemoveLogic(EmLogicType eLogic)
        {
            LogicBase logic = null;
            // Only detaches the module and does not call Release, so the caller becomes
            // responsible for it.
            if (m_dictLogics.TryGetValue(eLogic,out logic))
            {
                m_dictLogics.Remove(eLogic);
                return logic;
            }
            return null;
        }
        public LogicBase GetLogic(EmLogicType eLogic)
        {
            LogicBase logic = null;
            if (m_dictLogics.TryGetValue(eLogic, out logic))
                return logic;

            return null;
        }

        public T GetLogic<T>(EmLogicType eLogic) where T:LogicBase
        {
            LogicBase logic = GetLogic(eLogic);
            // A missing module passes through as null; a module of another class makes the cast
            // throw InvalidCastException.
            return (T)logic;
        }

        private void OnInitlizeSysEvents()
        {
            // Subscribes this instance to network, scene and termination events; scene entry and
            // exit drive EnbalePing.
            Events<SysEventUnHandleMsg>.AddListener(OnEventUhandleMsg);
            Events<SysEventNetErrMessage>.AddListener(OnEventNetErr);
            Events<SysEventServerTerinate>.AddListener(OnEventServerTerminate);
            Events<SysEventServerMsgTracert>.AddListener(OnEventServerMsgTracert);
            Events<SysEventServerEntryScene>.AddListener(OnEntryScene);
            Events<SysEventServerExitScene>.AddListener(OnExitScene);
            Events<GameEventTerminate>.AddListener(OnGameTerminate);

            m_nPingInterval = GameConfigManager.GetIntVal("PingInterval");
            // Example: a configured value of 200 is raised to 500.
            if (m_nPingInterval < 500) m_nPingInterval = 500;
        }

        private void OnEventUhandleMsg(SysEventUnHandleMsg evt)
        {
            if (m_logger != null)
            {
                m_logger.TraceLog((int)EMLoggerType.EM_LOG_TYPE_NET, "[OnEventUhandleMsg] Net:{0} MsgId:{1}", evt.NetId, evt.MsgId);
            }
        }

        private void OnEventNetErr(SysEventNetErrMessage evt)
        {
            if (m_logger != null)
            {
                m_logger.TraceLog((int)EMLoggerType.EM_LOG_TYPE_ERROR, "[OnEventNetTip] {0}", evt.Msg);
            }
        }

        private void OnGameTerminate(GameEventTerminate term)
        {
            // Runs when TerminateGame(false) fires GameEventTerminate: it clears the game state
            // and resets the core.
            GameState = EmGameState.EM_GAME_STATE_NONE;
            m_gameCore.ResetGame();
        }

        private void OnEventServerTerminate(SysEventServerTerinate term)
        {
            GameEndTip(PropmtTipText.PROPMT_TIP_UI_TITLE, PropmtTipText.PROPMT_TIP_SERVER_TERMINATE, true);
        }

        private void OnEventServerMsgTracert(SysEventServerMsgTracert tracert)
        {
            // Any server reply means the link is alive again, so a bad-network panel that is
            // showing is closed.
            if (m_nWifiLoaddingId != -1)
            {
                TraceLog((int)EMLoggerType.EM_LOG_TYPE_LOADDING, "hide wifi loadding panel");
                HideLoadding(m_nWifiLoaddingId);
                m_nWifiLoaddingId = -1;
            }

            // Ends the wait for this heartbeat, so the next tick can send a new one and the
            // timeout count starts over.
            m_bPinging = false;
            m_nNetTimeoutCount = 0;
            m_nPingCounter = 0;
            // For slow replies, the time since the last Step is subtracted and the result is held
            // at 200 or more. Example: CostTime 1500 with Step 400 ms ago gives 1100; CostTime
            // 1100 with Step 1000 ms ago gives 200.
            if (tracert.CostTime > 1000)
            {
                long currStamp = DateTime.Now.Ticks;
                long offTime = (currStamp - m_nLaststamp)/ 10000;
                PingValue = Math.Max(200, tracert.CostTime - offTime);
            }
            else
            {
                PingValue = tracert.CostTime;
            }
        }

        private void OnEntryScene(SysEventServerEntryScene entry)
        {
            EnbalePing(true);
        }

        private void OnExitScene(SysEventServerExitScene exit)
        {
            EnbalePing(false);
        }

        /// <summary>
        /// Runs once per timer period. While waiting for a reply it raises PingValue by one
        /// interval per tick. After the threshold it checks the receive timeout and may close the
        /// socket or show a bad-network panel. Whenever no reply is pending, it may send a new
        /// heartbeat.
        /// </summary>
        private void OnPingTimer(params object[] args)
        {
            if (!m_bPingEnabled) return;

            var clientNet = m_gameCore.GetMainNet();
            if (clientNet != null && clientNet.IsConnected())
            {
                // 加1判定
                // 如果网络阻塞, 每次增加值为 m_nPingInterval
                // 因为OnNetTracert返回的值为服务器的响应间隔, 不含网络传输时间
                m_nPingCounter++;

                // Example with interval 1000 and no reply: ticks 1, 2 and 3 set PingValue to 1000,
                // 2000 and 3000, and tick 3 reaches the threshold check.
                if (m_bPinging)
                {
                    //其他端网络出现阻塞(如果是自己则返回的值应为 m_nPingInterval)
                    PingValue = m_nPingInterval * m_nPingCounter;                   
                   
                    // 达到阻塞临界值
                    // m_nPingCounter为加1值, 如果连着两次达到临界值，则为阻塞
                    if (m_nPingCounter >= M_F_PING_TIMER_VALUE)
                    {
                        // The last receive time is multiplied by 1000 before being compared with
                        // the current time in milliseconds (Ticks / 10000).
                        long nLastTime = clientNet.GetLastRecvTime();
                        long nSysTime = DateTime.Now.Ticks / 10000;
                        long nOffTime = nSysTime - nLastTime * 1000;
                        if (nOffTime >= NetTimeOut)
                        {
                            // Only silent periods of at least NetTimeOut ms count; a recent
                            // receive leaves m_nNetTimeoutCount unchanged.
                            m_nNetTimeoutCount++;
                            // 无任何回复
                            if (m_nNetTimeoutCount >= NetMaxTimeOutCount)
                            {
                                m_nNetTimeoutCount = 0;
								
								if(Config.useLoginLog)
								{
									LoginLogicLog.GetInstance().StartLog(LoginLogicLog.LogType.Login_net_broken);
								}

                                // After NetMaxTimeOutCount silent checks, the socket is closed
                                // with the heartbeat-timeout reason and pinging stops before any
                                // new heartbeat is sent.
                                clientNet.Close(Core.Net.EmSocketReason.EM_SOCKET_CLOSE_HB_TIMEOUT);
                                EnbalePing(false);
                                return;
                            }
                        }

                        //有网络回复
                        //认为当前网络阻塞(网络阻塞的值可能计算的比较大,可结合OnSockReason的值来判定已经超时并瞬时阻塞)
                        m_nPingCounter = 0;
                        // Data is still arriving, so the link is treated as slow rather than dead.
                        // The wait is cleared so a fresh heartbeat goes out below in this same
                        // tick, and the panel opens only if it is not already showing.
                        m_bPinging = false;
                        if (m_nWifiLoaddingId == -1)
                        {
                            //弹出loadding窗口
                            m_nWifiLoaddingId = ShowLoadding(PropmtTipText.LOADDING_TIP_WIFI_BAD, true);
                            TraceLog((int)EMLoggerType.EM_LOG_TYPE_LOADDING, "open wifi loadding panel(loadding id:{0})", m_nWifiLoaddingId);
                        }
                    }
                }

                if (!m_bPinging)
                {
                    //发送ping
                    bool canSend = true;
                    // When latency is above one second, a heartbeat goes out only on even tick
                    // counts. After a reply resets the counter, tick 1 is skipped and tick 2
                    // sends, which halves the rate.
                    if (PingValue > 1000 && m_nPingCounter % 2 != 0)
                    {
                        canSend = false;
                    }

                    if (canSend)
                    {
                        // The pooled heartbeat event is created, fired synchronously and returned
                        // to the pool, so listeners must not keep a reference to it.
                        var info = TEventsPool<SysEventNetHeartbeat>.Instance().Create();
                        info.HeartType = (uint) CommonHelper.EmPingType.EM_PING_TYPE_REQ;
                        info.NetId = 0;
                        Events<SysEventNetHeartbeat>.Fire(info);
                        TEventsPool<SysEventNetHeartbeat>.Instance().Destory(info);

                        // The counter restarts at 0, so the next ticks measure how long this
                        // heartbeat waits for its reply.
                        m_bPinging = true;
                        m_nPingCounter = 0;
                    }
                }
            }
            else
            {
                // With no main connection or a closed one, pinging is switched off until the next
                // scene entry enables it again.
                EnbalePing(false);
            }
        }

        /// <summary>
        /// Switches pinging on or off and always resets the wait state, the counters and any
        /// bad-network panel. The timer is created at most once and stays registered, with
        /// m_bPingEnabled alone gating the ticks.
        /// </summary>
        private void EnbalePing(bool bEnable)
        {
            m_bPingEnabled = bEnable;
            if (m_bPingEnabled && !TimerManager.IsHaveTimer(M_STR_PING_TIMER))
            {
                // Integer division: 1500 gives 1 and 500 gives 0, which the next line raises to 1
                // second.
                float duration = m_nPingInterval / 1000;
                if (duration <= 0) duration = 1;
                TimerManager.AddTimerRepeat(M_STR_PING_TIMER, duration, OnPingTimer);
            }

            m_bPinging = false;
            if (m_nWifiLoaddingId != -1)
            {
                TraceLog((int)EMLoggerType.EM_LOG_TYPE_LOADDING, "hide wifi loadding panel(loadding id:{0})", m_nWifiLoaddingId);
                HideLoadding(m_nWifiLoaddingId);
                m_nWifiLoaddingId = -1;
            }

            m_nPingCounter = 0;
            m_nNetTimeoutCount = 0;
        }

        private void OnInitilize()
        {
            // NetTimeOut is in milliseconds and defaults to 5000; the maximum timeout count
            // defaults to 4 when its setting is 0 or negative.
            int nTimeOut = GameConfigManager.GetIntVal("NET_HB_TIME_OUT");
            if(nTimeOut > 0)
            {
                NetTimeOut = nTimeOut;
            }
            else
            {
                NetTimeOut = 5000;
            }

            int nMaxTime = GameConfigManager.GetIntVal("NET_HB_CONTINUE_COUNT");
            if(nMaxTime > 0)
            {
                NetMaxTimeOutCount = nMaxTime;
            }
            else
            {
                NetMaxTimeOutCount = 4;
            }
            
            // Events are subscribed before the login logic is created, and the timer counter is
            // started last.
            OnInitlizeSysEvents();
            OnInitilizeLogic();

            // A failed start aborts construction with an exception.
            if (!m_perTimerCounter.Start())
                throw new Exception("start per timer counter error");
        }

        public TimerCounter PerTimerCounter
        {
            get
            {
                return m_perTimerCounter;
            }
        }

        public EmGameState GameState
        {
            set;
            get;
        }

        public long PingValue
        {
            get;
            set;
        }

        public void AddUpdater(IUpdater updater)
        {
            // Adds directly to the live list, so an updater added during Step is updated in that
            // same pass because the loop rereads Count. Adding the same updater twice makes it
            // update twice.
            m_curUpdater.Add(updater);
        }

        /// <summary>
        /// Removal is deferred, so the updater keeps running until the start of the next Step. This
        /// lets updaters remove themselves during Update.
        /// </summary>
        public void RemoveUpdater(IUpdater updater)
        {
            m_removesUpdater.Add(updater);
        }

        public IGameCore GetCore()
        {
            return m_gameCore;
        }

        /// <summary>
        /// Runs one frame: queued async events first, then the core, then pending updater removals,
        /// the updaters, the timestamp and the timer counter.
        /// </summary>
        public void Step(int nTick)
        {
            EventAsyncHelper.OnUpdate();
            m_gameCore.Update();

            // List.Remove drops only the first match, and entries that are not in the list are
            // ignored.
            for (int i = 0; i < m_removesUpdater.Count; i++)
            {
                m_curUpdater.Remove(m_removesUpdater[i]);
            }
            m_removesUpdater.Clear();

            for (int i = 0; i < m_curUpdater.Count; i++)
            {
                m_curUpdater[i].Update(nTick);
            }

            // Taken after all updaters, so OnEventServerMsgTracert measures time elapsed since the
            // frame finished.
            m_nLaststamp = DateTime.Now.Ticks;
            m_perTimerCounter.Tick(nTick);
        }

        //是否让服务器保持连接
        public void ShowMessageTip(string title, string content, int nFlag, int style = 1)
        {

            // Each prompt fires ClientEventConnectEnd before showing anything, and it is fired
            // even when no tip window is set.
            var evt = TEventsPool<ClientEventConnectEnd>.Instance().Create();
            Events<ClientEventConnectEnd>.Fire(evt);
            TEventsPool<ClientEventConnectEnd>.Instance().Destory(evt);
			
            if(m_tip != null)
			{
				m_tip.ShowMessageTip(title,content,nFlag,style);
			}
        }

        //是否让服务器保持连接
        public void ShowMessageBox(string title, string content, int nFlag, Action<int> handler, int style = 1)
        {
            var evt = TEventsPool<ClientEventConnectEnd>.Instance().Create();
            Events<ClientEventConnectEnd>.Fire(evt);
            TEventsPool<ClientEventConnectEnd>.Instance().Destory(evt);

            if (m_tip != null)
            {
                m_tip.ShowMessageBox(title,content,nFlag,handler,style);
            }
        }

        //自定义按钮
        //是否让服务器保持连接
        public void ShowMessageBoxEx(string title, string content, List<TipBtnInfo> btns, Action<int> handler, int style = 1)
        {
            var evt = TEventsPool<ClientEventConnectEnd>.Instance().Create();
            Events<ClientEventConnectEnd>.Fire(evt);
            TEventsPool<ClientEventConnectEnd>.Instance().Destory(evt);

            if (m_tip != null)
            {
                m_tip.ShowMessageBoxEx(title,content,btns,handler,style);
            }
        }

        /// <remarks>
        ///  输出日至信息
        /// </remarks>
        /// <param name="nLogType">目前UI模块支持的内建类型包含 EM_LOG_TYPE_SOCKET/EM_LOG_TYPE_ERROR/EM_LOG_TYPE_STUCK
        ///                                                    EM_LOG_TYPE_NET/EM_LOG_TYPE_LOADDING/EM_LOG_TYPE_UI</param>
        /// <param name="format">跟踪信息</param>
        /// <returns>void</returns>       
        public void TraceLog(int nLogType, string format, params object[] args)
        {
            if (m_logger != null)
            {
                m_logger.TraceLog(nLogType,format,args);
            }
        }

        /// <remarks>
        ///  显示UI加载进度条
        /// </remarks>
        /// <param name="strMsg">显示信息内容.</param>
        /// <returns>int 返回加载进度ID</returns>       
        public int ShowLoadding(string strMsg, bool bTranslateText = false, int style = 0)
        {
            // Returns -1 without a tip window, which callers such as OnPingTimer treat as "no
            // panel shown".
            if (m_tip != null)
            {
                return m_tip.ShowLoadding(strMsg, bTranslateText, style);
            }
            return -1;
        }

        /// <remarks>
        ///  隐藏UI加载进度条
        /// </remarks>
        /// <param name="nLoadingId">加载进度ID.</param>
        /// <returns>无</returns>       
        public void HideLoadding(int nLoadingId)
        {
            if (m_tip != null)
            {
                m_tip.HideLoadding(nLoadingId);
            }
        }
	
        /// <remarks>
        ///  显示UI加载进度条
        /// </remarks>
        /// <param name="nMinValue">进度条最小值.</param>
        /// <param name="nMaxValue">进度条最大值.</param>
        /// <param name="strMsg">显示信息内容.</param>
        /// <returns>int 返回加载进度ID</returns>       
        public int ShowProcess(int nMinValue, int nMaxValue, string strMsg, bool bTranslateText = false, int style = 0)
        {
            if (m_tip != null)
            {
                return m_tip.ShowProcess(nMinValue, nMaxValue, strMsg, bTranslateText, style);
            }
            return -1;
        }

        /// <remarks>
        ///  更新UI加载进度条
        /// </remarks>
        /// <param name="nProcessId">进度条ID.</param>
        /// <param name="nValue">进度值.</param>
        /// <returns>无</returns>  
        public void UpdateProcess(int nProcessId, int nValue)
        {
            if (m_tip != null)
            {
                m_tip.UpdateProcess(nProcessId, nValue);
            }
        }

        /// <remarks>
        ///  隐藏UI加载进度条
        /// </remarks>
        /// <param name="nProcessId">进度条ID.</param>
        /// <returns>无</returns>  
        public void HideProcess(int nProcessId)
        {
            if (m_tip != null)
            {
                m_tip.HideProcess(nProcessId);
            }
        }

        /// <remarks>
        ///  呈现动画表现形式
        /// </remarks>
        /// <param name="nControlId">动画节点ID.</param>
        /// <param name="nFlag">标记位.</param>
        /// <param name="nDuration">呈现时间.</param>
        /// <param name="bAppendText">文本类型.</param>
        /// <returns>无</returns>
        public void OnSetUIState(int nControlId, int nFlag, int nDuration = 0, bool bAppendText = false)
        {
            if (m_visualController != null)
            {
                m_visualController.OnSetUIState(nControlId, nFlag, nDuration, bAppendText);
            }
        }

        /// <remarks>
        ///  呈现动画表现形式
        /// </remarks>
        /// <param name="strName">动画节点名称.</param>
        /// <param name="nFlag">标记位.</param>
        /// <param name="nDuration">呈现时间.</param>
        /// <param name="bAppendText">文本类型.</param>
        /// <returns>无</returns>
        public void OnSetUIState(string strName, int nFlag, int nDuration = 0, bool bAppendText = false)
        {
            if (m_visualController != null)
            {
                m_visualController.OnSetUIState(strName, nFlag, nDuration, bAppendText);
            }
        }

        /// <remarks>
        ///  切换可视控制器行为
        /// </remarks>
        /// <param name="nVisualId">可视化节点ID.</param>
        /// <param name="nBehaviorId">行为ID.</param>
        /// <param name="args">行为携带参数.</param>
        /// <returns>无</returns>
        public void OnVisualObjectBehavior(int nVisualId, int nBehaviorId, IGameBehaviorArgs args)
        {
            if (m_visualController != null)
            {
                m_visualController.OnVisualObjectBehavior(nVisualId, nBehaviorId, args);
            }
        }

        /// <remarks>
        ///  切换可视控制器行为
        /// </remarks>
        /// <param name="strName">可视化节点名称.</param>
        /// <param name="nBehaviorId">行为ID.</param>
        /// <param name="args">行为携带参数.</param>
        /// <returns>无</returns>
        public void OnVisualObjectBehavior(string strName, int nBehaviorId, IGameBehaviorArgs args)
        {
            if (m_visualController != null)
            {
                m_visualController.OnVisualObjectBehavior(strName, nBehaviorId, args);
            }
        }

        /// <summary>
        /// 游戏结束提示
        /// </summary>
        /// <param name="titile"></param>
        /// <param name="content"></param>
        /// <param name="isTransText"></param>
        public void GameEndTip(string titile, string content, bool isTransText)
        {
            var evt = TEventsPool<ClientEventConnectEnd>.Instance().Create();
            Events<ClientEventConnectEnd>.Fire(evt);
            TEventsPool<ClientEventConnectEnd>.Instance().Destory(evt);

            // Passed as the style argument: 4, or 12 when isTransText sets bit 8.
            int nFlag = 4;
            if (isTransText)
            {
                nFlag |= 8;
            }
            GameState = EmGameState.EM_GAME_STATE_NONE;
            // Whichever button is pressed, the callback logs out through the platform layer.
            ShowMessageBox(titile, content, (int)EMMessageTip.MSG_TIP_CONNECT_SERVER_FLAG, (id) =>
            {
                PlatformUtils.instance.Logout(string.Empty);
            }, nFlag);
        }

        public void GameVersionLowerTip()
        {
            var evt = TEventsPool<ClientEventConnectEnd>.Instance().Create();
            Events<ClientEventConnectEnd>.Fire(evt);
            TEventsPool<ClientEventConnectEnd>.Instance().Destory(evt);

            int nFlag = 4;

            // The download button reuses the connect-server id and the exit button uses the
            // two-button id; the callback below branches on these ids.
            List<TipBtnInfo> btns = new List<TipBtnInfo>();

            TipBtnInfo info1 = new TipBtnInfo();
            info1.ID = (int)EMMessageTip.MSG_TIP_CONNECT_SERVER_FLAG;
            info1.BtnText = Config.GetUdpateLangage("DownloadBtn");
            btns.Add(info1);

            TipBtnInfo info2 = new TipBtnInfo();
            info2.ID = (int)EMMessageTip.MSG_TIP_TWO_BTN;
            info2.BtnText = Config.GetUdpateLangage("ExitBtn");
            btns.Add(info2);
           
            string titile = TextManager.GetUIString(PropmtTipText.PROPMT_TIP_UI_TITLE);

            string content = Config.GetUdpateLangage(PropmtTipText.PROPMT_TIP_APP_VER_LOWER);

            GameState = EmGameState.EM_GAME_STATE_NONE;
            ShowMessageBoxEx(titile, content, btns, (id) =>
            {
                // Both choices terminate the game first; the download choice then opens the app
                // URL, and any other id quits the application.
                if (id == (int)EMMessageTip.MSG_TIP_CONNECT_SERVER_FLAG)
                {
                    TerminateGame(false);
                    Application.OpenURL(Config.appUrl);
                }
                else
                {
                    TerminateGame(false);
                    Application.Quit();
                }
            }, nFlag);
        }

        /// <summary>
        /// param: 是否回到登录
        /// </summary>
        public void TerminateGame(bool back = false)
        {
            // With back false, this fires GameEventTerminate, which OnGameTerminate handles by
            // clearing the state and resetting the core. With back true, it marks a forced return
            // to login and exits the current role.
            if (false == back)
            {
                GameEventTerminate term = TEventsPool<GameEventTerminate>.Instance().Create();
                Events<GameEventTerminate>.Fire(term);
                TEventsPool<GameEventTerminate>.Instance().Destory(term);
            }
            else
            {
                LogicLogin.ForceBackLogin = true;
                // The login module is looked up through the global Instance registry rather than
                // through this object.
                LogicLogin login = Instance.Get<Galletro.Client.Logic.Game>().GetLogic<LogicLogin>(EmLogicType.EM_LOGIC_TYPE_LOGIN);
                login.ExitRole();
            }
        } 
    }	
}
