/*
 * Drives the client's connection sequence: a list-server request that yields a member address,
 * then a socket connection to the game or fight server, with timeouts, retries and reconnection
 * after drops. One shared state (current server type, connect state, retry count, switching and
 * reconnecting flags) is checked by every entry point and network callback, so late results from
 * an attempt that already timed out or was replaced are dropped. The list-server completion
 * callback moves on to ConnectGameServer, and socket results arrive through the IClientNetCallee
 * methods, which route to OnHandleConnected, OnHandleConnectFailed or OnHandleClosed. Failures
 * feed OnReconnHandle, which schedules delayed retries through TimerManager and falls back to a
 * message box. Initilize must run first so the list callback and the terminate listener are wired.
 */
using System;
using System.Collections.Generic;
using static LogSystem;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.Client.Core.Net;
using Galletro.Client.Core.Protocol;
using DG.Tweening;


namespace Galletro.Client.Logic
{
    /// <summary>
    /// 连接操作处理，包括连接列表服务器，连接游戏服务器
    /// </summary>
    public class ConnectHandler : HandlerBase<LogicLogin>, IClientNetCallee
    {
        /// <summary>
        /// Passed to each NetDataProcesser built in CreateNet.
        /// </summary>
        private const int m_nMaxRecvMsgSize = 4096;                                 /** 消息的最大缓冲区 */
        /// <summary>
        /// Read by OnReconnHandle to cap automatic retries and by OnHandleClosed's quick-drop
        /// check.
        /// </summary>
        private const int m_nMaxConnRetries = 3;                                        /** 服务器重连尝试的最大次数 */
        /// <summary>
        /// Each network and list callback compares its own server type with this before acting.
        /// </summary>
        private ServerType m_eCurrentSrvType = ServerType.ListServer;               /** 当前连接的服务器类型 */
        /// <summary>
        /// One Server record per type, created lazily by GetServer and reused across connects.
        /// </summary>
        private Dictionary<ServerType, Server> m_dictServerList = new Dictionary<ServerType, Server>();
        /// <summary>
        /// Goes from IDLE to CONNECTING when a request starts, to CONNECTED on success, to TIMEOUT
        /// from OnConnectTimeout, and back to IDLE on completion, failure, drop or reset.
        /// </summary>
        private EmConnectState m_eConnectState = EmConnectState.EM_CONNECT_STATE_IDLE;  /** 连接状态 */
        private GameNetwork m_gameNetwork;                                                                  /** 网络 */
        private GameNetwork m_fightNetwork;
        private PerformanceCounter m_counter = new PerformanceCounter();                                    /** 性能计数器 */
        private ServerMsgFactory m_msgFactory = new ServerMsgFactory();                                     /** 服务器消息工厂 */
        private ListServer m_listServer = new ListServer();                                                 /** 列表服务器请求对象 */
        /// <summary>
        /// Incremented for each list request and on a list reset, so replies carrying an older id
        /// are dropped.
        /// </summary>
        private int m_nListReqId = 0;                                                                       /** 列表服务器请求号 */
        private int m_nConnRetries = 0;                                                                     /** 服务器重连尝试次数 */
        /// <summary>
        /// Compared against the close time in OnHandleClosed to spot drops right after connecting.
        /// </summary>
        private long m_dtLastConnectedTime = DateTime.Now.Ticks;                                            /** 最近一次连接的时间 */
        private string m_strListServerTimerKey = "__Fx_List_Server_Conn__";                 /** 连接列表服务器的超时对象Key */
        private string m_strGameServerTimerKey = "__Fx_Game_Server_Conn__";                 /** 连接游戏服务器的超时对象Key */
        private string m_strReconnectingTimeKey = "__FX_Reconnecting_Timer__";             /** 掉线重连对象Key */
        /// <summary>
        /// Set from bSwitch by ConnectGameServer and ConnectFightServer, cleared on success and on
        /// reset.
        /// </summary>
        private bool m_bSwitchingServer = false;
        /// <summary>
        /// Set when OnReconnHandle schedules a delayed reconnect, cleared when it runs or on reset.
        /// </summary>
        private bool m_bReconnecting = false;

        public ConnectHandler() { }



        /// <summary>
        /// 得到服务器
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public Server GetServer(ServerType type)
        {
            /// 如果没有就创建一个
            if(m_dictServerList.ContainsKey(type)) {
                return m_dictServerList[type];
            }

            // A missing entry is created on first access and kept, so later calls for the same
            // type return the same Server whose SrvIP and SrvPort the connect methods overwrite.
            Server srv = new Server();
            srv.SrvType = type;
            m_dictServerList.Add(type, srv);

            return srv;

        }

        /// <summary>
        /// Only changes the type that callbacks compare against; connect state and networks are
        /// left as they are.
        /// </summary>
        public void SetCurServer(ServerType type)
        {
            m_eCurrentSrvType = type;
        }

        /// <summary>
        /// 得到当前服务器
        /// </summary>
        /// <returns></returns>
        public Server GetCurrentServer()
        {
            // Goes through GetServer, so a record for the current type is created if none exists
            // yet.
            return GetServer(m_eCurrentSrvType);
        }




        /// <summary>
        /// 初始化连接操作
        /// </summary>
        /// <returns></returns>
        public override bool Initilize(LogicBase logic)
        {
            if(!base.Initilize(logic)) {
                return false;
            }



            // The list-server result only reaches OnListServerCompleted once this is set, so
            // Initilize must run before ConnectListServer.
            m_listServer.Complected = OnListServerCompleted;    //列表服务器请求完成回调

            //注册游戏终止事件
            Events<GameEventTerminate>.AddListener(OnTerminate);
            return true;
        }

        /// <summary>
        /// Builds a fresh network on every call; its processor decodes incoming data with the
        /// shared message factory, hands messages to the core as dispatcher tagged with netId, and
        /// this handler becomes the callee for connect, fail, close and log notifications.
        /// </summary>
        private GameNetwork CreateNet(Galletro.Client.Core.EmNetId netId)
        {
            NetDataProcesser processer = new NetDataProcesser(m_nMaxRecvMsgSize, m_msgFactory);
            processer.Dispatcher = (INetMessageDispatcher)GetAppGame().GetCore();
            processer.NetID = (int)netId;

            GameNetwork network = new GameNetwork(128, 1024);
            network.SetCallee(this);
            network.SetProcesser(processer);

            return network;
        }

        /// <summary>
        /// 终止了游戏，那么应重置为初始状态
        /// </summary>
        /// <param name="rst"></param>
        private void OnTerminate(GameEventTerminate rst)
        {
            // Passing true also returns the handler to list-server mode and bumps m_nListReqId, so
            // a list reply still in flight is ignored.
            OnResetState(true);
        }





        /// <summary>
        /// 列表服务器请求回调
        /// </summary>
        /// <param name="nReqId"></param>
        /// <param name="eResult"></param>
        /// <param name="strListIP"></param>
        /// <param name="nListPort"></param>
        /// <param name="strMemberName"></param>
        /// <param name="strMemberAddr"></param>
        /// <param name="nMemberPort"></param>
        /// <param name="nLoad"> </param>
        private void OnListServerCompleted(int nReqId, EmListServerResult eResult, string strListIP, int nListPort, string strMemberName, string strMemberAddr, int nMemberPort, int nLoad)
        {


            //判断回调请求ID是否符合
            if(nReqId != m_nListReqId) { 
                // A reply carrying an older id belongs to a cancelled or superseded request;
                // ConnectListServer and OnResetState(true) both advance the id.
                return; 
            }

            //判断请求时服务器类型是否匹配
            if(m_eCurrentSrvType != ServerType.ListServer) {
                // Reached when a game or fight connection was started after this list request went
                // out.
                GetAppGame().TraceLog(EM_LOG_LEVEL.WARNING, "server connect type not match when list server completed");
                return;
            }


            //销毁连接列表的超时处理
            TimerManager.Destroy(m_strListServerTimerKey);
            // Timer removal and counter stop run before the state check, so they also happen for a
            // reply that arrives after the timeout.
            OnConnectEnd();

            //如果不是已连接状态
            if(m_eConnectState != EmConnectState.EM_CONNECT_STATE_CONNECTING) {
                // State is TIMEOUT here when OnConnectTimeout fired first and already showed the
                // game-end tip.
                GetAppGame().TraceLog(EM_LOG_LEVEL.INFO, "list server connect time out when list server completed");
                return;
            }

            //统计列表服务器用时
            if(Config.useLoginLog) {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                dict.Add("IP", strListIP);
                dict.Add("Port", nListPort.ToString());
                LoginLogicLog.GetInstance().EndLog(LoginLogicLog.LogType.Login_list_srv, 1, dict);
            }

            // Must be IDLE before ConnectGameServer, which refuses while the current type is
            // ListServer and the state is anything else.
            m_eConnectState = EmConnectState.EM_CONNECT_STATE_IDLE;
            

            if(eResult == EmListServerResult.EM_RESULT_SUCCESS) {    
                // On success the member address from the list reply becomes the game server
                // address.
                if(!ConnectGameServer(strMemberAddr, nMemberPort)) {
                    GetAppGame().GameEndTip(PropmtTipText.PROPMT_TIP_UI_TITLE, PropmtTipText.PROPMT_TIP_CONN_FAILED_END, true);
                }
            } else {
                GetAppGame().GameState = EmGameState.EM_GAME_STATE_NONE;
                //无法获取服务器或服务器地址和配置不一致，必须退出游戏
                if(eResult == EmListServerResult.EM_RESULT_DATA_ERROR || eResult == EmListServerResult.EM_RESULT_VERSION_ERROR) {
                    GetAppGame().GameEndTip(PropmtTipText.PROPMT_TIP_UI_TITLE, PropmtTipText.PROPMT_TIP_VER_LOWER, true);
                } else {
                    // Other failures offer a retry; a return of 4 reissues the list request with
                    // the same host and port, and any other return leaves the game state at NONE.
                    GetAppGame().ShowMessageBox(PropmtTipText.PROPMT_TIP_UI_TITLE, PropmtTipText.PROPMT_TIP_CONN_FAILED, 12,
                        (int nRet) => {
                        //点击了确定，重连
                        if(nRet == 4) {
                            //忽略返回结果，仅做连接动作
                            if(!ConnectListServer(strListIP, nListPort)) {
                                GetAppGame().GameEndTip(PropmtTipText.PROPMT_TIP_UI_TITLE, PropmtTipText.PROPMT_TIP_CONN_FAILED_END, true);
                            }
                        }
                    }, 12);
                }
            }
        }



        /// <summary>
        /// 当游戏服务器或战斗服务器连接网络成功时
        /// </summary>
        /// <param name="net"></param>
        public void OnNetConnected(IClientNetwork net)
        {
            // Counter and timer are cleared first so that even a late success stops them.
            OnConnectEnd();
            TimerManager.Destroy(m_strGameServerTimerKey);

            //如果不是已连接状态
            if(m_eConnectState != EmConnectState.EM_CONNECT_STATE_CONNECTING) {
                //统计游戏服务器用时
                if(Config.useLoginLog) {
                    // A success arriving outside CONNECTING, for example after OnConnectTimeout,
                    // is logged with result 0 and otherwise ignored.
                    LoginLogicLog.GetInstance().EndLog(LoginLogicLog.LogType.Login_game_srv, 0, null);
                }
                GetAppGame().TraceLog(EM_LOG_LEVEL.INFO, "game server connect time out when game connected");
                return;
            }

            
            //统计游戏服务器用时
            if(Config.useLoginLog) {
                LoginLogicLog.GetInstance().EndLog(LoginLogicLog.LogType.Login_game_srv, 1, null);
                LoginLogicLog.GetInstance().StartLog(LoginLogicLog.LogType.Login_msg_version, null, false, false,false);
            }

            // OnHandleClosed treats a drop within one second of this moment as a reason to skip
            // automatic retries.
            m_dtLastConnectedTime = DateTime.Now.Ticks;

            // Networks are told apart by reference: anything other than m_gameNetwork is handled
            // as the fight server.
            if(net == m_gameNetwork) {
                GetAppGame().TraceLog(EM_LOG_LEVEL.INFO, "[NET_MAIN] connected.");
                OnHandleConnected(ServerType.GameServer);
            } else {
                GetAppGame().TraceLog(EM_LOG_LEVEL.INFO, "[NET_FIGHT] connected.");
                OnHandleConnected(ServerType.FightServer);
            }
        }

        public void OnNetConnectFailed(IClientNetwork net, int nErrCode, string strErrMsg)
        {
            GetAppGame().TraceLog(EM_LOG_LEVEL.ERROR, "net connect failed(code:{0} msg:{1}", nErrCode, (strErrMsg == null)?"null":strErrMsg);
            TimerManager.Destroy(m_strGameServerTimerKey);

            OnConnectEnd();

          

            //如果不是已连接状态
            if(m_eConnectState != EmConnectState.EM_CONNECT_STATE_CONNECTING) {
                // Failures reported after a timeout are ignored because OnConnectTimeout already
                // ended the attempt.
                GetAppGame().TraceLog(EM_LOG_LEVEL.INFO, "game server connect time out when game connect failed");
                return;
            }
            

            GetAppGame().GameState = EmGameState.EM_GAME_STATE_NONE;

            if(net == m_gameNetwork) {
                GetAppGame().TraceLog(EM_LOG_LEVEL.INFO, "[NET_MAIN] connect failed.");
                OnHandleConnectFailed(ServerType.GameServer);
            } else {
                GetAppGame().TraceLog(EM_LOG_LEVEL.INFO, "[NET_FIGHT] connect failed.");
                OnHandleConnectFailed(ServerType.FightServer);
            }
        }

        /// <summary>
        /// 当游戏服务器或战斗服务器的网络掉线时
        /// </summary>
        /// <param name="net"></param>
        /// <param name="reason"></param>
        public void OnNetClosed(IClientNetwork net, EmSocketReason reason, int nErrCode)
        {
            TimerManager.Destroy(m_strGameServerTimerKey);
            
            OnConnectEnd();

            
            //如果不是已连接状态
            if(m_eConnectState != EmConnectState.EM_CONNECT_STATE_CONNECTED) {
                // Only an established connection counts as a drop; closes while connecting or
                // after a timeout stop here.
                GetAppGame().TraceLog(EM_LOG_LEVEL.INFO, "game server connect time out when game connect close");
                return;
            }
            
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("EmSocketReason", Enum.GetName(typeof(EmSocketReason), reason));
            dict.Add("EmSocketCode", nErrCode.ToString());
            // Posted on every drop that passes the state check, whatever Config.useLoginLog says.
            LoginLogicLog.GetInstance().PostToShenCe(LoginLogicLog.LogType.SocketClose, dict);

            if(net == m_gameNetwork) {
                GetAppGame().TraceLog(EM_LOG_LEVEL.INFO, "[NET_MAIN] closed by {0}.", Enum.GetName(typeof(EmSocketReason), reason));
                OnHandleClosed(ServerType.GameServer, reason, nErrCode);
            } else {
                GetAppGame().TraceLog(EM_LOG_LEVEL.INFO, "[NET_FIGHT]  closed by {0}.", Enum.GetName(typeof(EmSocketReason), reason));
                OnHandleClosed(ServerType.FightServer, reason, nErrCode);
            }
        }

        /// <summary>
        /// Prefixes network log text with a tag chosen by the same reference test used in
        /// OnNetConnected.
        /// </summary>
        public void OnNetLog(IClientNetwork net, string msg)
        {
            if(net == m_gameNetwork) {
                GetAppGame().TraceLog(EM_LOG_LEVEL.INFO, "[NET_MAIN] {0})", msg);
            } else {
                GetAppGame().TraceLog(EM_LOG_LEVEL.INFO, "[NET_FIGHT] {0})", msg);
            }
        }


        
        /// <summary>
        /// 当游戏服务器或者战斗服务器连接服务器成功时
        /// </summary>
        private void OnHandleConnected(ServerType eSrvType)
        {
            // Results for a type other than the current one come from a network that was replaced
            // and are only logged.
            if(m_eCurrentSrvType == eSrvType) {

                // Success clears the retry count, so the next drop starts again with the full
                // m_nMaxConnRetries.
                m_nConnRetries = 0;
                m_eConnectState = EmConnectState.EM_CONNECT_STATE_CONNECTED;
                GetAppGame().GameState = EmGameState.EM_GAME_STATE_LOGINING;
                AccountHandler accountHandler = m_logic.GetAccountHandler();
                if(accountHandler != null) {
                    // A login is continued only when an already logged-in account reconnects; a
                    // server switch starts a fresh login.
                    accountHandler.IsContinueLogin = !m_bSwitchingServer && accountHandler.IsLogined;
                } else {
                    GetAppGame().TraceLog(EM_LOG_LEVEL.ERROR, "not found account handler on connected(server type:{0})", Enum.GetName(typeof(ServerType), eSrvType));
                    GetAppGame().TerminateGame(false);
                }

                // Cleared after use so a later plain reconnect is not treated as a switch.
                m_bSwitchingServer = false;

            } else {
                GetAppGame().TraceLog(EM_LOG_LEVEL.WARNING, "current connect type not match when connected(server type:{0})", Enum.GetName(typeof(ServerType), eSrvType));
            }
        }

        private void OnHandleConnectFailed(ServerType eSrvType)
        {
            GetAppGame().GameState = EmGameState.EM_GAME_STATE_NONE;

            if(m_eCurrentSrvType == eSrvType) {

                // Passing the current switching flag keeps a failed switch a switch when it is
                // retried.
                OnReconnHandle(eSrvType, m_bSwitchingServer);

            } else {
                GetAppGame().TraceLog(EM_LOG_LEVEL.WARNING, "current connect type not match when connect failed(server type:{0})", Enum.GetName(typeof(ServerType), eSrvType));
            }
        }

        /// <summary>
        /// 网络关闭处理
        /// </summary>
        private void OnHandleClosed(ServerType eSrvType, EmSocketReason reason, int nErrCode)
        {
            if(m_eCurrentSrvType == eSrvType) {
                // Set before any early return so that a later connect call for this type is
                // accepted.
                m_eConnectState = EmConnectState.EM_CONNECT_STATE_IDLE;
                //由自己断开的连接，现有机制下，肯定有重连机制
                if(reason == EmSocketReason.EM_SOCKET_CLOSE_SELF) {
                    // Self-initiated closes come from this handler, which already decides what
                    // happens next.
                    return;
                }

                //如果游戏状态已经是无，那么不会有任何逻辑处理
                if(GetAppGame().GameState == EmGameState.EM_GAME_STATE_NONE) {
                    GetAppGame().TraceLog(EM_LOG_LEVEL.WARNING, "network closed, don't any processing, please determine whether in the game is running");
                    return;
                }

                GetAppGame().GameState = EmGameState.EM_GAME_STATE_NONE;

                // The pooled event is created, fired synchronously and returned to the pool in
                // that order; the other events here follow the same pattern.
                ClientEventNetBroken evt = TEventsPool<ClientEventNetBroken>.Instance().Create();
                Events<ClientEventNetBroken>.Fire(evt);
                TEventsPool<ClientEventNetBroken>.Instance().Destory(evt);

                if(reason == EmSocketReason.EM_SOCKET_CLOSE_PEER && m_logic.IsAnotherLogin) {
                    GetAppGame().TraceLog(LogSystem.EM_LOG_LEVEL.WARNING, "login by another place");

                    // A return of 4 reconnects to the same member server without switching; any
                    // other return logs out through the platform.
                    GetAppGame().ShowMessageBox(PropmtTipText.PROPMT_TIP_UI_TITLE, PropmtTipText.PROPMT_TIP_LOGIN_ANOTHER, 12,
                        (int nRet) => {
                        //点击了确定   重连
                        if(nRet == 4) {
                            //忽略返回结果，仅做连接动作
                            if(!ConnectMember(eSrvType,false)) {
                                GetAppGame().GameEndTip(PropmtTipText.PROPMT_TIP_UI_TITLE, PropmtTipText.PROPMT_TIP_CONN_FAILED_END, true);
                            }
                        }else { //退出登陆
                            PlatformUtils.instance.Logout(string.Empty);
                        }
                    }, 9);
                } else {
                    //如果是连了都连不上
                    if(nErrCode == (int)EmScoketError.WSAENETDOWN || nErrCode == (int)EmScoketError.WSAENETUNREACH
                        || nErrCode == (int)EmScoketError.WSAECONNRESET || nErrCode == (int)EmScoketError.WSAECONNREFUSED
                        || nErrCode == (int)EmScoketError.WSAEHOSTDOWN || nErrCode == (int)EmScoketError.WSAEHOSTUNREACH)
                    {                        
                        // These socket errors end the game at once with no retry.
                        GetAppGame().GameEndTip(PropmtTipText.PROPMT_TIP_UI_TITLE, PropmtTipText.PROPMT_TIP_CONN_FAILED_END, true);
                    } else {
                        // DateTime ticks are 100 ns, so 10000000 is one second; a drop 0.4 s after
                        // OnNetConnected sets retries to 3, and OnReconnHandle then skips the
                        // automatic retry and shows the message box.
                        if(DateTime.Now.Ticks - m_dtLastConnectedTime < 10000000) {
                            m_nConnRetries = m_nMaxConnRetries;
                        }
                        OnReconnHandle(eSrvType, false);
                    }
                }
            } else {
                GetAppGame().TraceLog(EM_LOG_LEVEL.WARNING, "current connect type not match when net close(server type:{0})", Enum.GetName(typeof(ServerType), eSrvType));
            }
        }



        /// <summary>
        /// 网络重连处理
        /// </summary>
        /// <param name="eSrvType"></param>
        private void OnReconnHandle(ServerType eSrvType, bool bSwitch)
        {
            // Forced to IDLE so the later ConnectMember is not refused with "previous not yet".
            m_eConnectState = EmConnectState.EM_CONNECT_STATE_IDLE;
            // With a maximum of 3 and a count starting at 0, failures one to three each schedule a
            // delayed retry (count 1, 2, 3), and the fourth shows the message box.
            if(m_nConnRetries < m_nMaxConnRetries) {
                m_nConnRetries++;
                m_bReconnecting = true;

                // Delay is m_logic.GameReconnectTimer; the server type and switch flag travel as
                // timer arguments and come back as args[0] and args[1] in OnReconnectServer.
                TimerManager.AddDelayTimer(m_strReconnectingTimeKey, m_logic.GameReconnectTimer, OnReconnectServer, eSrvType, bSwitch);
            } else {
                GetAppGame().ShowMessageBox(PropmtTipText.PROPMT_TIP_UI_TITLE, PropmtTipText.PROPMT_TIP_CONN_FAILED, 12,
                    (int nRet) => {
                    // The count restarts at zero once the user answers, whichever choice was made.
                    m_nConnRetries = 0;
                    //点击了确定，重连
                    if(nRet == 4) {
                        //忽略返回结果，仅做连接动作
                        if(!ConnectMember(eSrvType, bSwitch)) {
                            GetAppGame().GameEndTip(PropmtTipText.PROPMT_TIP_UI_TITLE, PropmtTipText.PROPMT_TIP_CONN_FAILED_END, true);
                        }
                    } else { //选择退出
                        GetAppGame().TerminateGame(false);
                    }
                }, 12);
            }

        }




        /// <summary>
        /// 服务器连接超时处理
        /// </summary>
        private void OnConnectTimeout(params object[] args)
        {
            //如果还是连接状态，则认定为 连接超时
            if(m_eConnectState == EmConnectState.EM_CONNECT_STATE_CONNECTING) {
                // TIMEOUT makes connect, fail and list callbacks that arrive later bail out; the
                // connect methods turn it back into IDLE.
                m_eConnectState = EmConnectState.EM_CONNECT_STATE_TIMEOUT;
                GetAppGame().GameState = EmGameState.EM_GAME_STATE_NONE;

                // Any type other than ListServer and GameServer falls through to the fight
                // network.
                if(m_eCurrentSrvType == ServerType.ListServer) {
                    // The pending list request is cancelled by its id; the socket branches close
                    // with CLOSE_SELF.
                    m_listServer.Cancel(m_nListReqId);
                } else if(m_eCurrentSrvType == ServerType.GameServer) {
                    if(m_gameNetwork != null) {
                        m_gameNetwork.Close(EmSocketReason.EM_SOCKET_CLOSE_SELF);
                    }
                } else {
                    if(m_fightNetwork != null) {
                        m_fightNetwork.Close(EmSocketReason.EM_SOCKET_CLOSE_SELF);
                    }
                }


                OnConnectEnd();
              
                GetAppGame().GameEndTip(PropmtTipText.PROPMT_TIP_UI_TITLE, PropmtTipText.PROPMT_TIP_CONN_TIME_OUT, true);
            }
        }



        /// <summary>
        /// 网络掉线后，进行的重连服务器操作
        /// </summary>
        private void OnReconnectServer(params object[] args)
        {
            // Set by OnReconnHandle and cleared by OnResetState, so a retry firing after a reset
            // does nothing; clearing it here makes each scheduled retry run once.
            if(m_bReconnecting) {
                m_bReconnecting = false;
                try {
                    // The try block turns a failed cast of the timer arguments, or an exception
                    // from ConnectMember, into the game-end tip.
                    ServerType type = (ServerType)(int)args[0];
                    bool bSwitch = (bool)args[1];
                    if(!ConnectMember(type,bSwitch)) {
                        GetAppGame().TraceLog(EM_LOG_LEVEL.ERROR, "reconnect member server failed(server type:{0})", Enum.GetName(typeof(ServerType), type));
                        GetAppGame().GameEndTip(PropmtTipText.PROPMT_TIP_UI_TITLE, PropmtTipText.PROPMT_TIP_CONN_FAILED_END, true);
                    }
                } catch(Exception e) {
                    GetAppGame().TraceLog(EM_LOG_LEVEL.FATAL, "reconnect member server exception(msg:{0})", e.Message);
                    GetAppGame().GameEndTip(PropmtTipText.PROPMT_TIP_UI_TITLE, PropmtTipText.PROPMT_TIP_CONN_FAILED_END, true);
                }
            }
        }

        /// <summary>
        /// 连接请求操作时
        /// </summary>
        private void OnConnectBegin()
        {
            ClientEventConnectBegin evt = TEventsPool<ClientEventConnectBegin>.Instance().Create();
            Events<ClientEventConnectBegin>.Fire(evt);
            TEventsPool<ClientEventConnectBegin>.Instance().Destory(evt);


            // The counter started here is read and stopped by OnConnectEnd.
            m_counter.Start();
        }

        /// <summary>
        /// 连接请求操作成功或失败时
        /// </summary>
        private void OnConnectEnd()
        {
            long lStopTick = m_counter.ElapsedTicks;
            // With TimeSpan.TicksPerMillisecond of 10,000, 3,500,000 ticks gives 350 ms, above
            // 200, and is logged; 1,500,000 ticks gives 150 ms and is not.
            long lMillisec = lStopTick / TimeSpan.TicksPerMillisecond;

            if(lMillisec > 200) {
                GetAppGame().TraceLog(EM_LOG_LEVEL.DEBUG, "request server '{0}' consume ticks: {1}({2}ms)", Enum.GetName(typeof(ServerType), m_eCurrentSrvType), lStopTick, lMillisec);
            }

            m_counter.Stop();
        }








        /// <summary>
        /// 连接列表服务器
        /// </summary>
        /// <param name="strHost"></param>
        /// <param name="nPort"></param>
        /// <returns></returns>
        public bool ConnectListServer(string strHost, int nPort)
        {
            // An empty host returns false without touching any state.
            if(string.IsNullOrEmpty(strHost)) {
                return false;
            }

            // A leftover TIMEOUT triggers a full reset to list mode with a new request id;
            // otherwise networks are closed and non-list state goes IDLE, while a pending list
            // request keeps its state for the check below.
            OnResetState(m_eConnectState == EmConnectState.EM_CONNECT_STATE_TIMEOUT);

            //连接列表服务器
            if(m_eCurrentSrvType == ServerType.ListServer && m_eConnectState != EmConnectState.EM_CONNECT_STATE_IDLE) {
                Server srv = GetCurrentServer();
                // A repeat request for the same address while one is pending counts as success; a
                // different address is refused.
                if(strHost == srv.SrvIP && nPort == srv.SrvPort) {
                    GetAppGame().TraceLog(EM_LOG_LEVEL.DEBUG, "logic error, list server connecting( ip:{0} port:{1}", strHost, nPort);
                    return true;
                }

                GetAppGame().TraceLog(EM_LOG_LEVEL.DEBUG, "logic error, another list server connecting( ip:{0} port:{1}", srv.SrvIP, srv.SrvPort);
                return false;
            }


            SetCurServer(ServerType.ListServer);
            Server server = GetCurrentServer();
            server.SrvIP = strHost;
            server.SrvPort = nPort;




            //进行请求

            string request = "svrlist " + 4;
            // The id is advanced before the request so the reply can be matched in
            // OnListServerCompleted.
            if(m_listServer.Request(++m_nListReqId, server.SrvIP, server.SrvPort, request, 3)) {
                //注册超时处理
                TimerManager.AddDelayTimer(m_strGameServerTimerKey, m_logic.ListServerConnTimeout,OnConnectTimeout);

                // State becomes CONNECTING only after the request is accepted; on refusal the game
                // state drops to NONE and false is returned.
                m_eConnectState = EmConnectState.EM_CONNECT_STATE_CONNECTING;

                GetAppGame().GameState = EmGameState.EM_GAME_STATE_LISTING;

                OnConnectBegin();

                if(Config.useLoginLog) {
                    Dictionary<string, string> dict = new Dictionary<string, string>();
                    dict.Add("ConnectIP", strHost);
                    dict.Add("Port", nPort.ToString());
                    dict.Add("RequestInfo", request);
                    LoginLogicLog.GetInstance().StartLog(LoginLogicLog.LogType.Login_list_srv, dict, false, false,false);
                }

                return true;
            }

            GetAppGame().GameState = EmGameState.EM_GAME_STATE_NONE;
            return false;
        }

        /// <summary>
        /// 重置状态
        /// </summary>
        /// <param name="bResetListSrv"></param>
        private void OnResetState(bool bResetListSrv = false)
        {
            m_nConnRetries = 0;

            if(m_gameNetwork != null) {    //还有可能在连接
                m_gameNetwork.Close();
            }

            if (m_fightNetwork != null) {    //还有可能在连接
                m_fightNetwork.Close();
            }

            m_bSwitchingServer = false;
            m_bReconnecting = false;

            // All three timers are removed, so no pending timeout or reconnect fires after the
            // reset.
            TimerManager.Destroy(m_strListServerTimerKey);
            TimerManager.Destroy(m_strGameServerTimerKey);
            TimerManager.Destroy(m_strReconnectingTimeKey);

            GetAppGame().GameState = EmGameState.EM_GAME_STATE_NONE;

            // true returns to list mode and bumps the request id so a pending list reply is
            // ignored.
            if(bResetListSrv) {
                m_eCurrentSrvType = ServerType.ListServer;
                m_eConnectState = EmConnectState.EM_CONNECT_STATE_IDLE;
                ++m_nListReqId;
            }else {
                // A pending list request keeps its type and state so ConnectListServer can spot
                // duplicates.
                if(m_eCurrentSrvType != ServerType.ListServer) {   //因为列表服务器不存在断线
                    m_eConnectState = EmConnectState.EM_CONNECT_STATE_IDLE;
                    //不切换m_eCurrentSrvType，仅强制断开连接
                }
            }
            
        }

        public bool ConnectGameServer(bool bSwitch = false)
        {
            Server srv = GetServer(ServerType.GameServer);
            // Reuses the address stored by the last game connect or list reply; the overload's
            // guard rejects an empty ip or a zero port.
            return ConnectGameServer(srv.SrvIP, srv.SrvPort, bSwitch);
        }


        /// <summary>
        /// 连接游戏服务器
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="nPort"></param>
        /// <returns></returns>
        public bool ConnectGameServer(string ip, int nPort, bool bSwitch = false)
        {
            if(string.IsNullOrEmpty(ip) || nPort == 0) {
                GetAppGame().TraceLog(EM_LOG_LEVEL.ERROR, "connect game server failed, ip or port is zero");
                return false;
            }

            //连接游戏服务器
            if(m_eCurrentSrvType == ServerType.ListServer && m_eConnectState != EmConnectState.EM_CONNECT_STATE_IDLE) {
                GetAppGame().TraceLog(EM_LOG_LEVEL.ERROR, "connect game server failed, it's connecting list server");
                return false;
            }

            //连接超时不属于非空闲状态
            if(m_eConnectState == EmConnectState.EM_CONNECT_STATE_TIMEOUT) {
                m_eConnectState = EmConnectState.EM_CONNECT_STATE_IDLE;
            }

            //本次请求与上次不一样，需要认真对待
            if(m_eCurrentSrvType == ServerType.GameServer && m_eConnectState != EmConnectState.EM_CONNECT_STATE_IDLE) {
                GetAppGame().TraceLog(EM_LOG_LEVEL.ERROR, "connect game server failed, previous not yet.");
                return false;
            }


            // Only one member connection is kept: a current fight connection is closed before the
            // game one is created.
            if(m_eCurrentSrvType == ServerType.FightServer && m_fightNetwork != null) {
                m_fightNetwork.Close();
            }


            // A new network is created for every attempt and registered with the core as the main
            // net, so m_gameNetwork refers to the latest attempt.
            m_gameNetwork = CreateNet(EmNetId.EM_NET_MAIN);
            GetAppGame().GetCore().SetMainNet(m_gameNetwork);

            m_eCurrentSrvType = ServerType.GameServer;
            Server server = GetCurrentServer();
            server.SrvIP = ip;
            server.SrvPort = nPort;

            // The socket timeout is given in milliseconds from the same seconds value used for the
            // timer, so 5.0 s becomes 5000 ms.
            if(m_gameNetwork.Connect(server.SrvIP, server.SrvPort, (int)(m_logic.GameServerConnTimeout * 1000f))) {
                //注册游戏服务器超时处理
                TimerManager.AddDelayTimer(m_strGameServerTimerKey, m_logic.GameServerConnTimeout, OnConnectTimeout);

                OnConnectBegin();

                //统计游戏服务器用时
                if(Config.useLoginLog) {
                    LoginLogicLog.GetInstance().EndLog(LoginLogicLog.LogType.Login_net_broken, 1, null);

                    Dictionary<string, string> dict = new Dictionary<string, string>();
                    dict.Add("ConnectIP", ip);
                    dict.Add("Port", nPort.ToString());
                    LoginLogicLog.GetInstance().StartLog(LoginLogicLog.LogType.Login_game_srv, dict, false, false,false);
                }

                m_eConnectState = EmConnectState.EM_CONNECT_STATE_CONNECTING;
                GetAppGame().GameState = EmGameState.EM_GAME_STATE_CONNECTING;

                // Read later by OnHandleConnected and OnHandleConnectFailed; when true a
                // GameEventSwitchMember carrying the server type is fired.
                m_bSwitchingServer = bSwitch;
                if(m_bSwitchingServer) {
                    GameEventSwitchMember evt = TEventsPool<GameEventSwitchMember>.Instance().Create();
                    evt.SrvType = (int)m_eCurrentSrvType;
                    Events<GameEventSwitchMember>.Fire(evt);
                    TEventsPool<GameEventSwitchMember>.Instance().Destory(evt);
                }

                return true;
            }

            GetAppGame().TraceLog(EM_LOG_LEVEL.ERROR, "connect game server failed(unknown)");
            GetAppGame().GameState = EmGameState.EM_GAME_STATE_NONE;
            return false;
        }


        /// <summary>
        /// 连接战斗服务器
        /// </summary>
        /// <returns></returns>
        public bool ConnectFightServer(bool bSwitch = false)
        {
            Server srv = GetServer(ServerType.FightServer);
            return ConnectFightServer(srv.SrvIP, srv.SrvPort, bSwitch);
        }
        /// <summary>
        /// Mirrors ConnectGameServer for the fight server, closing a current game connection
        /// instead and writing no login log.
        /// </summary>
        public bool ConnectFightServer(string ip, int nPort, bool bSwitch = false)
        {
            if(string.IsNullOrEmpty(ip) || nPort == 0) {
                GetAppGame().TraceLog(EM_LOG_LEVEL.ERROR, "connect fight server failed, ip or port is zero");
                return false;
            }

            //连接游戏服务器
            if(m_eCurrentSrvType == ServerType.ListServer && m_eConnectState != EmConnectState.EM_CONNECT_STATE_IDLE) {
                GetAppGame().TraceLog(EM_LOG_LEVEL.ERROR, "connect fight server failed, it's connecting list server");
                return false;
            }

            //连接超时不属于非空闲状态
            if(m_eConnectState == EmConnectState.EM_CONNECT_STATE_TIMEOUT) {
                m_eConnectState = EmConnectState.EM_CONNECT_STATE_IDLE;
            }

            //本次请求与上次不一样，需要认真对待
            if(m_eCurrentSrvType == ServerType.FightServer && m_eConnectState != EmConnectState.EM_CONNECT_STATE_IDLE) {
                GetAppGame().TraceLog(EM_LOG_LEVEL.ERROR, "connect fight server failed, previous not yet.");
                return false;
            }

            if(m_eCurrentSrvType == ServerType.GameServer && m_gameNetwork != null) {
                m_gameNetwork.Close();
            }

            m_fightNetwork = CreateNet(EmNetId.EM_NET_MAIN);
            GetAppGame().GetCore().SetMainNet(m_fightNetwork);

            m_eCurrentSrvType = ServerType.FightServer;
            Server server = GetCurrentServer();
            server.SrvIP = ip;
            server.SrvPort = nPort;

            if(m_fightNetwork.Connect(server.SrvIP, server.SrvPort, (int)(m_logic.GameServerConnTimeout * 1000f))) {
                //注册战斗服务器超时处理
                TimerManager.AddDelayTimer(m_strGameServerTimerKey, m_logic.GameServerConnTimeout, OnConnectTimeout);

                OnConnectBegin();

                m_eConnectState = EmConnectState.EM_CONNECT_STATE_CONNECTING;
                GetAppGame().GameState = EmGameState.EM_GAME_STATE_CONNECTING;

                m_bSwitchingServer = bSwitch;

                if(m_bSwitchingServer) {
                    GameEventSwitchMember evt = TEventsPool<GameEventSwitchMember>.Instance().Create();
                    evt.SrvType = (int)m_eCurrentSrvType;
                    Events<GameEventSwitchMember>.Fire(evt);
                    TEventsPool<GameEventSwitchMember>.Instance().Destory(evt);
                }



                return true;
            }

            GetAppGame().TraceLog(EM_LOG_LEVEL.ERROR, "connect fight server failed(unknown)");
            GetAppGame().GameState = EmGameState.EM_GAME_STATE_NONE;
            return false;
        }

        /// <summary>
        /// Any type other than GameServer, ListServer included, is routed to the fight server.
        /// </summary>
        public bool ConnectMember(ServerType srvType, bool bSwitch)
        {
            if(srvType == ServerType.GameServer) {
                return ConnectGameServer(bSwitch);
            } else {
                return ConnectFightServer(bSwitch);
            }
        }
    }
        
        
}
