/*
 * Drives the client login. LogicLogin owns an account handler and a connection handler, a
 * sequential and a parallel stage runner, the web and game login stages, and the login loading UI.
 * Initilize builds the handlers, reads connection timeouts from configuration with fallbacks, and
 * binds the stages; Update then ticks runners and handlers each frame until Release tears them
 * down. Most public members forward to a handler, so they need Initilize to have run and stop
 * working once Release nulls the handlers. StartWith and Start switch the sequential runner to a
 * new stage, and StartWith also announces that a connection is beginning.
 */
using System;
using System.IO;
using Galletro.Client.Core;
using Galletro.Client.Core.Net;
using Galletro.Client.Core.Procedure;
using Galletro.Client.Core.Util;

namespace Galletro.Client.Logic
{
    public class LogicLogin : LogicBase
    {
        /// <summary>
        /// Created in Initilize and set to null in Release; the forwarding members below
        /// dereference it without a check, so using them outside that window throws
        /// NullReferenceException.
        /// </summary>
        private AccountHandler m_handlerAccount = null;
        private ConnectHandler m_handlerConn = null;

        // 登录回调
        public LoginCallback LoginCB = null;

        // 顺序流程
        public SequenceStage StageSeq = new SequenceStage();
        // 并行流程
        public ParallelStage StageParal = new ParallelStage();
        // web登录流程
        public WebLoginStage StageLoginWeb = new WebLoginStage();
        // 账号登录实例
        public GameLoginStage StageLoginGame = new GameLoginStage();
        private LogicLoginUI m_pLoginUi = new LogicLoginUI();

        public static bool ForceBackLogin = false;

        public bool IsChargeLogin
        {
            get;
            set;
        }


        public bool IsAnotherLogin
        {
            get;
            set;
        }

        public bool IsNewRoleEntry
        {
            get;
            set;
        }
        
        /// <summary>
        /// Read from the account handler, so it reflects whatever that handler last recorded rather
        /// than state kept here.
        /// </summary>
        public bool IsContinueLogined
        {
            get
            {
                return m_handlerAccount.IsContinueLogin;
            }
        }

        public string SelectedRole
        {
            get
            {
                return m_handlerAccount.RoleName;
            }

            set
            {
                m_handlerAccount.RoleName = value;
            }
        }

        public bool IsAutoEntrySelectedRole
        {
            get;
            set;
        }

        // list超时
        public float ListServerConnTimeout
        {
            get;
            set;
        }
        // game超时
        public float GameServerConnTimeout
        {
            get;
            set;
        }

        public float GameReconnectTimer
        {
            get;
            set;
        }

        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName
        {
            get { return m_handlerAccount.UserName; }
            set { m_handlerAccount.UserName = value; }
        }

        public string Password
        {
            get { return m_handlerAccount.Password; }
            set { m_handlerAccount.Password = value; }
        }

        public string LoginString
        {
            get
            {
                return m_handlerAccount.LoginString;
            }
            set
            {
                m_handlerAccount.LoginString = value;
            }
        }

        /*************************************************************************/
        // initialize
        /*************************************************************************/
        public override bool Initilize(Game appGame)
        {
            base.Initilize(appGame);

            StartUpdate();

            // 创建处理器
            m_handlerAccount = new AccountHandler();
            // Both handlers are created before either is initialized, so whichever initializes
            // first can already reach the other through the getters.
            m_handlerConn = new ConnectHandler();

            // 必须保证顺序
            m_handlerConn.Initilize(this);
            m_handlerAccount.Initilize(this);

            // 列表超时
            float listConnTimeout = GameConfigManager.GetFloatVal("NET_LIST_CONN_TIME_OUT");
            // A missing or non-positive setting falls back to a default: NET_LIST_CONN_TIME_OUT of
            // 0 gives 15 seconds, while 20 is used as is. The game server timeout likewise
            // defaults to 15 and the reconnect timer to 3.
            if (listConnTimeout <= 0.0f) ListServerConnTimeout = 15f; else ListServerConnTimeout = listConnTimeout;
            // 游戏服务器超时
            float gameConnTimeout = GameConfigManager.GetFloatVal("NET_GAME_CONN_TIME_OUT");
            if (gameConnTimeout <= 0.0f) GameServerConnTimeout = 15f; else GameServerConnTimeout = gameConnTimeout;
            // 重连超时
            float gameRetryTimeout = GameConfigManager.GetFloatVal("NET_GAME_CONN_RETRY_TIMER");
            if (gameRetryTimeout <= 0.0f) GameReconnectTimer = 3f; else GameReconnectTimer = gameRetryTimeout;

            // The UI starts listening for login and connection events here, and the call to its
            // Release below removes those listeners.
            m_pLoginUi.Initialize(GetAppGame());

            // web
            StageLoginWeb.SetLogic(this);
            StageLoginGame.SetLogic(this);

            return true;
        }

        /*************************************************************************/
        // logic Type
        /*************************************************************************/
        public override EmLogicType GetLogicType()
        {
            return EmLogicType.EM_LOGIC_TYPE_LOGIN;
        }

        /*************************************************************************/
        // release
        /*************************************************************************/
        public override void Release()
        {
            base.Release();

            // Update checks both handlers for null, so a tick arriving after they are released
            // skips them.
            StopUpdate();

            // 最后释放
            if (m_handlerAccount != null)
            {
                m_handlerAccount.Release();
                m_handlerAccount = null;
            }

            if (m_handlerConn != null)
            {
                m_handlerConn.Release();
                m_handlerConn = null;
            }

            m_pLoginUi.Release();

            // Unbinding drops the stages' reference to this logic; a later Initilize binds them
            // again.
            StageLoginWeb.SetLogic(null);
            StageLoginGame.SetLogic(null);
        }

        /*************************************************************************/
        // 账号处理器
        /*************************************************************************/
        public AccountHandler GetAccountHandler()
        {
            return m_handlerAccount;
        }

        /*************************************************************************/
        // 连接处理器
        /*************************************************************************/
        public ConnectHandler GetConnectHandler()
        {
            return m_handlerConn;
        }

        /*************************************************************************/
        // update
        /*************************************************************************/
        public override void Update(int nTick)
        {
            // Sequential stages tick before parallel ones, and both before the handlers, each
            // frame with the same tick value.
            StageSeq.Update(nTick);
            StageParal.Update(nTick);

            if (m_handlerAccount != null) m_handlerAccount.Update(nTick);
            if (m_handlerConn != null) m_handlerConn.Update(nTick);
        }

        /*************************************************************************/
        // 连接列表服务器
        /*************************************************************************/
        public bool ConnectListServer(string strLSrvIP, int nLSrvPort, string strUserName, string strPassword, string loginString = "0")
        {
            // Account state is reset and filled with the credentials only after the connection
            // handler accepts the list server connect; on false nothing here changes.
            if (m_handlerConn.ConnectListServer(strLSrvIP, nLSrvPort))
            {
                m_handlerAccount.ResetGame(); // 首先重置一下游戏流程
                m_handlerAccount.UserName = strUserName;
                m_handlerAccount.Password = strPassword;
                m_handlerAccount.LoginString = loginString;

                // A fresh list-server login clears IsAnotherLogin.
                IsAnotherLogin = false;

                return true;
            }
            return false;
        }

        /********************************************************************************/
        // 连接游戏服务器
        /********************************************************************************/
        public bool ConnectGameServer(bool bSwith = true)
        {
            // The overloads without an address use whatever server ConnectHandler already holds;
            // the others target an explicit ip and port.
            return m_handlerConn.ConnectGameServer(bSwith);
        }

        public bool ConnectGameServer(string ip, int nPort, bool bSwith = true)
        {
            return m_handlerConn.ConnectGameServer(ip, nPort, bSwith);
        }
        /********************************************************************************/
        // 连接战斗服服务器
        /********************************************************************************/
        public bool ConnectFightServer(bool bSwith = true)
        {
            return m_handlerConn.ConnectFightServer(bSwith);
        }

        public bool ConnectFightServer(string ip, int nPort, bool bSwith = true)
        {
            return m_handlerConn.ConnectFightServer(ip, nPort, bSwith);
        }

        public bool ConnectMember(ServerType srvType, bool bSwith = true)
        {
            return m_handlerConn.ConnectMember(srvType, bSwith);
        }
        
        /*************************************************************************/
        // 选择角色
        /*************************************************************************/
        public bool ChooseRole(string strRoleName)
        {
            return m_handlerAccount.ChooseRole(strRoleName);
        }

        /*************************************************************************/
        // 创建角色
        /*************************************************************************/
        public bool CreateRole(int nIndex, string strRoleName, int nJob, int nSex, int nCamp)
        {
            return m_handlerAccount.CreateRole(nIndex, strRoleName, nJob, nSex, nCamp);
        }

        /*************************************************************************/
        // 退出角色
        /*************************************************************************/
        public void ExitRole()
        {
            // free 
            GetAppGame().GetCore().GetMainRequester().OnCustom(500, new object[0]);
            // After the exit request is sent, automatic entry into the selected role is turned
            // off, and the step is logged only when Config.useLoginLog is set.
            IsAutoEntrySelectedRole = false;

            if (Config.useLoginLog)
            {
                LoginLogicLog.GetInstance().StartLog(LoginLogicLog.LogType.Login_ExitRole);
            }
        }

        /*************************************************************************/
        // 跳转到对应的流程
        /*************************************************************************/
        public void StartWith(LogicStage stage)
        {
            // The connect-begin event makes LogicLoginUI show its connecting overlay and start a
            // 45 second timeout; the pooled event is returned right after firing, so listeners
            // must not keep it.
            ClientEventConnectBegin evt = TEventsPool<ClientEventConnectBegin>.Instance().Create();
            Events<ClientEventConnectBegin>.Fire(evt);
            TEventsPool<ClientEventConnectBegin>.Instance().Destory(evt);

            StageSeq.ReplaceStage(stage);
        }

        /// <summary>
        /// Same stage switch as StartWith but without the connect-begin event, so no loading
        /// overlay appears.
        /// </summary>
        public void Start(LogicStage stage)
        {
            StageSeq.ReplaceStage(stage);
        }

    } // end class LogicLogin
} // end namespace Galletro.Client.Logic
