/*
 * Runs the client's login handshake and role selection in response to server events. Initilize
 * subscribes the handlers. When the server version message arrives, m_bHandledMsgVersion is set
 * and Login is called; Login will not send anything before that flag is set. Login builds a
 * payload from LoginString or Password and sends one of three login requests. Server error codes
 * are mapped to a tip and to a choice between ending the session and showing a message box. Login
 * success sets IsLogined and the gaming state, and may pick the remembered role by RoleName.
 * ResetGame, also run on termination, clears the credentials and flags.
 */
using System;
using System.Collections.Generic;
using Galletro.Client.Core;
using UnityEngine;

namespace Galletro.Client.Logic
{
    /// <summary>
    /// Bound to a LogicLogin through HandlerBase. This handler reads and writes these m_logic
    /// flags: IsAnotherLogin, IsChargeLogin, IsAutoEntrySelectedRole and IsNewRoleEntry.
    /// </summary>
    public class AccountHandler : HandlerBase<LogicLogin>
    {
        // 能否登陆
        public bool IsLogined = false;

        // 先ChooseRole，再LoginReconnect断开重连
        public bool IsContinueLogin = false;

        // 账号(Charge)
        public string UserName = string.Empty;

        // 账号密码(Charge)
        public string Password = string.Empty;

        // 账号登陆字符串(申请动态密码后返回使用SDK登陆的字符串)
        public string LoginString = string.Empty;

        // 玩家角色名
        public string RoleName = string.Empty;

        /// <summary>
        /// Cleared together with the other credentials by ResetGame.
        /// </summary>
        public string ChargeValidString = string.Empty;

		// 是否已处理server版本消息
		private bool m_bHandledMsgVersion = false;

		/// <summary>
		/// Event subscriptions are made in Initilize, not here, so a constructed handler receives
		/// nothing until it is initialised.
		/// </summary>
		public AccountHandler()
		{
        }

        /// <summary>
        /// Listeners are added only after the base has bound m_logic. A null logic makes the base
        /// return false, so no listener is added. A logic that is not a LogicLogin makes the base
        /// cast throw.
        /// </summary>
        public override bool Initilize(LogicBase logic)
        {
            if (!base.Initilize(logic))
                return false;

            Events<SysEventServerSetEncode>.AddListener(OnEventServerSetEncode);
            Events<SysEventServerMsgVersion>.AddListener(OnEventServerMsgVersion);
            Events<SysEventServerQueue>.AddListener(OnEventServerQueue);
            Events<SysEventServerChargeValidString>.AddListener(OnEventServerChargeValidString);
            Events<SysEventServerErrorCode>.AddListener(OnEventServerErrorCode);
            Events<SysEventServerLoginSucceed>.AddListener(OnEventServerLoginSucceed);
            Events<GameEventTerminate>.AddListener(OnGameTerminate);
            Events<GameEventSwitchMember>.AddListener(OnSwitchMember);
            return true;
        }

        private void OnEventServerSetEncode(SysEventServerSetEncode encode)
        {
            // Encoding setup is handed straight to the main requester; this handler keeps no state
            // for it.
            GetAppGame().GetCore().GetMainRequester().OnRetEncode();
        }

        private void OnEventServerMsgVersion(SysEventServerMsgVersion version)
		{
            // Setting the flag first lets Login pass its first guard. Without it, the Login call
            // at the end of this method would return false at once.
            m_bHandledMsgVersion = true;
            GetAppGame().TraceLog((int)EmTraceType.EM_LOG_TYPE_INFO, "[{0}]on recv server version, ready login...", DateTime.Now.ToLongTimeString());

            if (Config.useLoginLog)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("UseSimpleProtocal", version.UseSimpleProtocal.ToString());
                dic.Add("BeatInterval", version.BeatInterval.ToString());
                dic.Add("CheckInterval", version.CheckInterval.ToString());
                dic.Add("MsgEncoder", version.MsgEncoder.ToString());
                dic.Add("BeatType", version.BeatType.ToString());
                dic.Add("VoiceAddr", version.VoiceAddr);
                dic.Add("RankAddr", version.RankAddr);

                // Records the version step with result 1. The error handler records failures with
                // 0.
                LoginLogicLog.GetInstance().EndLog(LoginLogicLog.LogType.Login_msg_version, 1, null);
            }
            // Login is tried automatically on each version message. It still returns false without
            // sending if no UserName or credential has been set yet.
            this.Login();
        }

        private void OnEventServerQueue(SysEventServerQueue version)
        {
            // A positive Position means the player is still queued. For example, 5 creates the
            // panel, a later 3 refreshes it, and 0 hides it. Zero or less does nothing if no panel
            // is shown.
            if (version.Position > 0)
            {
                if (!UIManager.HasPanel<LineUpPanel>())
                {
                    UIManager.CreatePanel<LineUpPanel>(true, version.Position);
                }
                else
                {
                    UIManager.GetPanelScript<LineUpPanel>().RefreshQuene(version.Position);
                }
            }
            else
            {
                if (UIManager.HasPanel<LineUpPanel>())
                {
                    UIManager.GetPanelScript<LineUpPanel>().HideSelf();
                }
            }
        }

        private void OnEventServerChargeValidString(SysEventServerChargeValidString valid)
        {
            // Only traced; the message is not stored and ChargeValidString is left as it is.
            GetAppGame().TraceLog((int)EmTraceType.EM_LOG_TYPE_DEBUG, "[{0}]on recv chrge valid msg", DateTime.Now.ToLongTimeString());
        }

        private void OnEventServerErrorCode(SysEventServerErrorCode err)
        {
            GetAppGame().TraceLog((int)EmTraceType.EM_LOG_TYPE_ERROR, "login server error(code:{0})", err.ErrorCode);
            // A line-up error returns right after the trace. It writes no login-log failure, shows
            // no tip and starts no reconnect, so queue display stays with OnEventServerQueue.
            if ((EmLoginErrCode)err.ErrorCode == EmLoginErrCode.MSG_ERR_LINEUP)
            {
                return;
            }
            if (Config.useLoginLog)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("ServerErrorCode", err.ErrorCode.ToString());
                LoginLogicLog.GetInstance().EndLog(LoginLogicLog.LogType.Login_ServerErrorCode, 0, dic);
            }
            // breconnect chooses between ending the session through GameEndTip and showing a plain
            // message box; strTip is the text for either.
            bool breconnect = false;
            string strTip = null;
            // For example, MGS_ERR_ROLE_DUPLICATE sets only a tip, so a player keeps the
            // connection and sees a message box. MGS_ERR_TIME_OUT also sets breconnect, so the
            // game ends with its tip.
            switch ((EmLoginErrCode)err.ErrorCode)
            {
                case EmLoginErrCode.MSG_ERR_KICK_ASSEMBLY_LINE:
                    strTip = PropmtTipText.PROPMT_TIP_LOGIN_ANOTHER;
                    // Marks that this session was displaced; Login clears the flag on its next
                    // attempt.
                    m_logic.IsAnotherLogin = true;
                    breconnect = true;
                    break;

                // This case asks for a reconnect but leaves strTip null, so GameEndTip gets no
                // message text.
                case EmLoginErrCode.MSG_ERR_ZENIT:
                    breconnect = true;
                    break;

                case EmLoginErrCode.MSG_ERR_LOGIN_PASSWORD_ERROR:
                case EmLoginErrCode.CAS_ERR_ACCOUNT_PSWD:
                    breconnect = true;
                    strTip = PropmtTipText.PROPMT_TIP_USR_OR_PWD_ERROR;
                    break;
                case EmLoginErrCode.MGS_ERR_REPEAT_LOGIN://重复登录
                    breconnect = true;
                    strTip = PropmtTipText.PROPMT_TIP_ERR_REPEAT_LOGIN;
                    break;
                case EmLoginErrCode.MGS_ERR_NO_CONNECT://没有链接
                    breconnect = true;
                    strTip = PropmtTipText.PROPMT_TIP_ERR_NO_CONNECT;
                    break;
                case EmLoginErrCode.MGS_ERR_BLOCK_MOMENT://账号被封
                    breconnect = true;
                    strTip = PropmtTipText.PROPMT_TIP_ERR_BLOCK_MOMENT;
                    break;
                case EmLoginErrCode.MGS_ERR_TIME_OUT://超时
                    breconnect = true;
                    strTip = PropmtTipText.PROPMT_TIP_ERR_TIME_OUT;
                    break;
                case EmLoginErrCode.MGS_ERR_QUEUE_FULL://队列已满
                    breconnect = true;
                    strTip = PropmtTipText.PROPMT_TIP_ERR_QUEUE_FULL;
                    break;
                case EmLoginErrCode.MGS_ERR_ACCOUNT_INVALID://账号不允许在队列登录
                    breconnect = true;
                    strTip = PropmtTipText.PROPMT_TIP_ERR_ACCOUNT_INVALID;
                    break;
                case EmLoginErrCode.MGS_ERR_PLAYER_FULL://玩家满
                    breconnect = true;
                    strTip = PropmtTipText.PROPMT_TIP_ERR_PLAYER_FULL;
                    break;
                case EmLoginErrCode.MGS_ERR_ACCOUNT_IN_GAME://已经在游戏中
                    breconnect = true;
                    strTip = PropmtTipText.PROPMT_TIP_ERR_ACCOUNT_IN_GAME;
                    break;
                case EmLoginErrCode.MGS_ERR_SUPERVISOR_KICK_OUT://管理员踢出
                    breconnect = true;
                    strTip = PropmtTipText.PROPMT_TIP_ERR_SUPERVISOR_KICK_OUT;
                    break;
                case EmLoginErrCode.MGS_ERR_ROLE_DUPLICATE://角色重复
                    strTip = PropmtTipText.PROPMT_TIP_ERR_ROLE_DUPLICATE;
                    break;
                case EmLoginErrCode.MGS_ERR_GET_ROLES_FAILED://角色数据请求失败
                    strTip = PropmtTipText.PROPMT_TIP_ERR_GET_ROLES_FAILED;
                    break;
                case EmLoginErrCode.MGS_ERR_LOAD_ROLE_FAILED://角色加载失败
                    strTip = PropmtTipText.PROPMT_TIP_ERR_LOAD_ROLE_FAILED;
                    break;
                case EmLoginErrCode.MGS_ERR_CREATE_ROLE_FAILED://角色创建失败
                    strTip = PropmtTipText.PROPMT_TIP_ERR_CREATE_ROLE_FAILED;
                    break;
                case EmLoginErrCode.MGS_ERR_DELETE_ROLE_FAILED://角色删除失败
                    strTip = PropmtTipText.PROPMT_TIP_ERR_DELETE_ROLE_FAILED;
                    break;
                case EmLoginErrCode.CAS_ERR_VALIDATE_FAILED://验证失败
                    strTip = PropmtTipText.PROPMT_TIP_ERR_VALIDATE_FAILED;
                    breconnect = true;
                    break;
                case EmLoginErrCode.CAS_ERR_ACCOUNT_BLOCK://账号被禁
                    strTip = PropmtTipText.PROPMT_TIP_ERR_ACCOUNT_BLOCK;
                    breconnect = true;
                    break;
                case EmLoginErrCode.CAS_ERR_ACCOUNT_ONLY://账号只能登录单区
                    strTip = PropmtTipText.PROPMT_TIP_ERR_ACCOUNT_ONLY;
                    breconnect = true;
                    break;
                case EmLoginErrCode.CAS_ERR_ACCOUNT_LOGGED://账号在区中已登录
                    strTip = PropmtTipText.PROPMT_TIP_ERR_ACCOUNT_LOGGED;
                    breconnect = true;
                    break;
                case EmLoginErrCode.MSG_ERR_CHARGE_LOGIN_FAILED://用户登录信息(名称和SDK返回的登录token)错误
                    // No dedicated tip for this case; the generic tip shows the numeric code.
                    strTip = string.Format(PropmtTipText.PROPMT_TIP_ERR_CODE, err.ErrorCode);
                    breconnect = true;
                    break;

                // 不同提示文本参数数量相同
                case EmLoginErrCode.MGS_ERR_CHAREGE_FAILED:
                // Each of these codes sets breconnect and uses the generic tip with the numeric
                // code. For example, an ErrorCode of 42 is formatted into PROPMT_TIP_ERR_CODE as
                // 42.
                case EmLoginErrCode.MGS_ERR_ACCOUNT_LOGGED:
                case EmLoginErrCode.MGS_ERR_SUPERVISOR_LOGGED:
                case EmLoginErrCode.CAS_ERR_NO_ACCOUNT:
                case EmLoginErrCode.CAS_ERR_ILLEGAL_GM:
                case EmLoginErrCode.CAS_ERR_DYNAMIC_PSWD_PROTECT:
                case EmLoginErrCode.CAS_ERR_ACCOUNT_NOT_DYNAMIC_PSWD:
                case EmLoginErrCode.CAS_ERR_GAME_DISTRICT_NOT_EXIST:
                case EmLoginErrCode.CAS_ERR_GAME_NOT_EXIST:
                case EmLoginErrCode.CAS_ERR_GAME_NOT_ACTIVATE:
                case EmLoginErrCode.CAS_ERR_ACCOUNT_DISTRICT_LOGGED:
                case EmLoginErrCode.CAS_ERR_DYNAMIC_PSWD_ERROR:
                case EmLoginErrCode.MGS_ERR_VALIDATE_FAILED:
                case EmLoginErrCode.CAS_ERR_SERVER_FORBID:
                case EmLoginErrCode.OUTER_ERR_UNEXPECT:
                case EmLoginErrCode.CAS_ERR_LOGIN_LIMITED:
                    breconnect = true;
                    strTip = string.Format(PropmtTipText.PROPMT_TIP_ERR_CODE, err.ErrorCode);
                    break;

                case EmLoginErrCode.APP_VERSION_TOO_LOWER:
                    // Clearing the flag stops Login from running again until a new version message
                    // arrives. The upgrade tip is then shown, and the return skips the state-based
                    // display below.
                    m_bHandledMsgVersion = false;
                    GetAppGame().GameVersionLowerTip();
                    return;

                default:
                    // Unlisted codes get the generic tip without a reconnect, so they only produce
                    // a message box.
                    strTip = string.Format(PropmtTipText.PROPMT_TIP_ERR_CODE, err.ErrorCode);
                    break;
            }

            // Tips appear only while gaming or logging in. In any other state the error is traced,
            // and logged if login logging is on, but nothing is shown.
            if (GetAppGame().GameState == EmGameState.EM_GAME_STATE_GAMING ||
                GetAppGame().GameState == EmGameState.EM_GAME_STATE_LOGINING)
            {
                if (breconnect)
                {
                    // With the flag cleared, later Login calls fail until the server sends its
                    // version message again.
                    m_bHandledMsgVersion = false;
                    GetAppGame().GameEndTip(PropmtTipText.PROPMT_TIP_UI_TITLE, strTip, true);
                }
                else
                {
                    GetAppGame().ShowMessageTip(PropmtTipText.PROPMT_TIP_UI_TITLE, strTip,
                        (int)EmUIDef.EM_UIDEF_COMMON_MESSAGE_BOX, InfoConterConfig.symbol_net);
                }
            }
        }

        private void OnEventServerLoginSucceed(SysEventServerLoginSucceed succeed)
        {
            GetAppGame().TraceLog((int)EmTraceType.EM_LOG_TYPE_INFO, "[{0}]login succeed.", DateTime.Now.ToLongTimeString());
            // The state is switched before the event fires, so listeners already see the gaming
            // state.
            GetAppGame().GameState = EmGameState.EM_GAME_STATE_GAMING;
            IGameCore core = GetAppGame().GetCore();
			int nRoleCount = core.GetRoleCount();
			GameEventLoginSucceed evt = TEventsPool<GameEventLoginSucceed>.Instance().Create();
            evt.IsAutoChooseRole = false;
            evt.RoleCount = nRoleCount;
            // Must be set before ChooseRole below, which returns false while IsLogined is false.
            IsLogined = true;
			// Auto entry needs the logic flag, at least one role and a remembered RoleName. Roles
			// are scanned in order, and null or deleted ones (Deleted != 0) are skipped. The first
			// exact name match calls ChooseRole, whose result goes into IsAutoChooseRole. With no
			// match, the event goes out with IsAutoChooseRole false.
			if (m_logic.IsAutoEntrySelectedRole &&
                nRoleCount > 0 &&
                !string.IsNullOrEmpty(RoleName))
            {
                for (int i = 0; i < nRoleCount; ++i)
                {
                    RoleData role = core.GetRole(i);
                    if (null == role || role.Deleted != 0)
                        continue;

                    if (RoleName.Equals(role.Name))
                    {
                        evt.IsAutoChooseRole = ChooseRole(RoleName);
						break;
					}
				}
			}

            Events<GameEventLoginSucceed>.Fire(evt);
			// evt is passed to Destory right after Fire returns, so listeners should not keep the
			// reference.
			TEventsPool<GameEventLoginSucceed>.Instance().Destory(evt);
		}

        /// <summary>
        /// Clears credentials, the role name and the login flags, so the next attempt starts clean.
        /// On the logic it resets only IsNewRoleEntry; IsAnotherLogin, IsChargeLogin and
        /// IsAutoEntrySelectedRole keep their values.
        /// </summary>
        public void ResetGame()
        {
            UserName = string.Empty;
            Password = string.Empty;
            LoginString = string.Empty;
            ChargeValidString = string.Empty;
            RoleName = string.Empty;
            IsLogined = false;
			IsContinueLogin = false;
			m_bHandledMsgVersion = false;
            m_logic.IsNewRoleEntry = false;
        }

        private void OnGameTerminate(GameEventTerminate term)
        {
            // Termination drops all login state through ResetGame.
            ResetGame();
        }

		private void OnSwitchMember(GameEventSwitchMember term)
		{
		}

		/// <summary>
		/// 进行登录
		/// </summary>
		/// <returns>true if succeeded otherwise false</returns>
		public bool Login()
		{
			// Guards run in order: version message handled, not already logged in unless
			// continuing, a UserName set, and at least one of LoginString or Password. Any failure
			// returns false without sending.
			if (!m_bHandledMsgVersion)
			{
                // 在收到请求消息后进行登录
                return false;
			}
			if (IsLogined && !IsContinueLogin)
			{
				// 用户已登录
                GetAppGame().TraceLog((int)EmTraceType.EM_LOG_TYPE_ERROR, "[login] user has been login.");
                return false;
            }

			if (string.IsNullOrEmpty(UserName))
			{
				GetAppGame().TraceLog((int)EmTraceType.EM_LOG_TYPE_ERROR, "[login] user name is empty.");
                return false;
            }

            // Either credential is enough; the method stops only when both are empty.
            if (string.IsNullOrEmpty(LoginString) && string.IsNullOrEmpty(Password))
            {
                GetAppGame().TraceLog((int)EmTraceType.EM_LOG_TYPE_ERROR, "[login] param is empty(LoginString:{0} Password:{1}.",
                    LoginString, Password);
                return false;
            }
            if (Config.useLoginLog)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("UserName", UserName);
                // A non-empty Password or LoginString is written to the login log as asterisks,
                // and an empty one as an empty string.
                dic.Add("Password", string.IsNullOrEmpty(Password) ? string.Empty : "******");
                dic.Add("LoginString", string.IsNullOrEmpty(LoginString) ? string.Empty : "******");
                LoginLogicLog.GetInstance().StartLog(LoginLogicLog.LogType.Login_user, dic, false, false, false);
            }

            // A new attempt consumes the displaced-session mark set by the error handler.
            if (m_logic.IsAnotherLogin)
            {
                m_logic.IsAnotherLogin = false;
            }

            // 登录请求
            GetAppGame().TraceLog((int)EmTraceType.EM_LOG_TYPE_DEBUG, "[login] user name:{0}", UserName);
            Game appgame = GetAppGame();
            string deviceId = appgame.GetDeviceUID();
            int platform = appgame.GetPlatform();
            string payloadString = string.Empty;
            int versionCode = Config.packageInfo.versionCode;
            // LoginString takes priority over Password. When IsChargeLogin is set, versionCode is
            // appended after a '$'. For example, LoginString "abc" with versionCode 12 gives
            // "abc$12", and an empty Password gives "$12". A non-charge login sends the credential
            // unchanged.
            if (string.IsNullOrEmpty(LoginString))
            {
                if (m_logic.IsChargeLogin)
                    payloadString = string.Format("{0}${1}", string.IsNullOrEmpty(Password) ? string.Empty : Password,
                        versionCode);
                else
                    payloadString = Password;
            }
            else
            {
                if (m_logic.IsChargeLogin)
                    payloadString = string.Format("{0}${1}", LoginString, versionCode);
                else
                    payloadString = LoginString;
            }

            bool bSucceed = false;
            // Without a RoleName a fresh login is sent. An empty LoginString or "0" uses OnLogin,
            // still passing the payload built above, so "0" arrives as "0" or "0$12". Any other
            // LoginString uses OnLoginByString. A remembered RoleName sends OnLoginReconnect with
            // the role and the last role info.
            if (string.IsNullOrEmpty(RoleName))
            {
                if (string.IsNullOrEmpty(LoginString) || LoginString == "0")
                {
                    bSucceed = appgame.GetCore().GetMainRequester().OnLogin(UserName, Password, payloadString, deviceId, platform);
                }
                else
                {
                    bSucceed = appgame.GetCore().GetMainRequester().OnLoginByString(UserName, payloadString, deviceId, platform);
                }
                
            }
            else
            {
                bSucceed = appgame.GetCore().GetMainRequester().OnLoginReconnect(UserName, Password, payloadString, deviceId, platform, false, RoleName,
                    appgame.GetLastRoleInfo());
            }

            if (bSucceed)
            {
                // The core game is reset only after the request was sent. GameEventLoginContinuing
                // fires only in the continue-login case.
                GetAppGame().GetCore().ResetGame();
                if (IsContinueLogin)
                {
                    GameEventLoginContinuing evt = TEventsPool<GameEventLoginContinuing>.Instance().Create();
                    Events<GameEventLoginContinuing>.Fire(evt);
                    TEventsPool<GameEventLoginContinuing>.Instance().Destory(evt);
                }
            }
            else
            {
                GetAppGame().TraceLog((int)EmTraceType.EM_LOG_TYPE_ERROR, "[login] user name:{0} failed(send message error)",
                    UserName);
            }
            // Reports only whether the request was sent. The server's answer arrives later through
            // OnEventServerLoginSucceed or OnEventServerErrorCode.
            return bSucceed;
        }


        /// <summary>
        /// 选择游戏角色
        /// </summary>
        /// <param name="strRoleName">角色名</param>
        public bool ChooseRole(string strRoleName)
		{
            // Before login succeeds, this returns false and leaves RoleName unchanged. After
            // login, it stores the name first, so a later Login takes the reconnect path with this
            // role, then returns the requester's send result.
            if (IsLogined)
            {
                // 选择角色

                RoleName = strRoleName;

                return GetAppGame().GetCore().GetMainRequester().OnChooseRole(strRoleName);
            }
            return false;
        }

        public bool CreateRole(int nIndex, string strRoleName, int nJob, int nSex, int nCamp)
        {
            // RoleName is cleared first, so a Login made afterwards sends a fresh login instead of
            // reconnecting to an earlier role.
            RoleName = string.Empty;
            return GetAppGame().GetCore().GetMainRequester().OnCreateRole(nIndex, strRoleName, nJob, nSex, nCamp);
        }
    }
}
