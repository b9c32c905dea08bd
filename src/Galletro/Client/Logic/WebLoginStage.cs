/*
 * First login stage. On Enter it posts either a user name and password or a third-party id and
 * token to Url, along with channel, device, group, client IP and server id, plus a device
 * identifier header. When the JSON reply has code 10000, the account id and token from its obj
 * field are copied into the game-login stage, which then replaces this one. Any other reply, a
 * parse error or a transport error ends the login with EM_LOGIN_RESULT_WEB_FAILED.
 */
using System.Collections.Generic;
using GameDataEditor.MiniJSON;
using Galletro.Client.Core.Net;

namespace Galletro.Client.Logic
{
	public class WebLoginStage : HttpStage
	{
		public bool bThirdLogin;
		public string UserName = string.Empty;
		public string Password = string.Empty;

		public string UID = string.Empty;
		public string Token = string.Empty;

		public string AccountId = string.Empty;
		public string extInfo = string.Empty;

		public WebLoginStage() : base()
		{
		}




		public override void Enter()
		{
			base.Enter();

			Dictionary<string, string> args = new Dictionary<string, string>();
            args.Add("channelConnectId", Config.channel);
            args.Add("device", Json.Serialize(PayManager.GetAgentStr()));
			args.Add("group", Config.groupId);
			args.Add("clientIp", UnityEngine.Network.player.ipAddress);
            args.Add("serverId", Config.mCurServerInfo.serverId);


            // bThirdLogin picks which credential set is posted; the two sets are never sent
            // together.
            if (bThirdLogin) {
				args.Add("thirdId", UID);
				args.Add("thirdToken", Token);
                args.Add("accountId", AccountId);
                args.Add("extInfo", extInfo);
            } else {
				args.Add("username", UserName);
                args.Add("password", Password);
			}

            Dictionary<string,string> header = new Dictionary<string,string>();
            header.Add("X-JB-Id", UnityEngine.SystemInfo.deviceUniqueIdentifier);
            // If the request cannot start, OnFailed clears the stage at once, but the logging
            // block below still runs.
            if (!HttpRequest(Url, args,"POST", header)) {
				OnFailed(EmLoginResult.EM_LOGIN_RESULT_WEB_FAILED);
			}

			if (Config.useLoginLog) {
                Dictionary<string, string> logHeader = new Dictionary<string, string>();
                logHeader.Add("Url", Url);
                System.Text.StringBuilder args_str = new System.Text.StringBuilder();
				foreach (KeyValuePair<string,string> p in args){
					// Secrets are masked in the log, for example username=a&password=***; all
					// other arguments are logged as sent.
					string value = (p.Key == "password" || p.Key == "thirdToken") ? "***" : p.Value;
					if (args_str.Length == 0) {
                        args_str.AppendFormat("{0}={1}", p.Key, value);
					} else {
                        args_str.AppendFormat("&{0}={1}", p.Key, value);
					}
				}
                logHeader.Add("Args", args_str.ToString());
                LoginLogicLog.GetInstance().StartLog(LoginLogicLog.LogType.Login_web, logHeader, true, false, false);
			}
		}

		/// <summary>
		/// Clears only the user name, password and mode flag; UID, Token, AccountId and extInfo
		/// keep their values.
		/// </summary>
		public override void Exit()
		{
			base.Exit();
			UserName = string.Empty;
			Password = string.Empty;
			bThirdLogin = false;
		}

		protected override void OnHttpFinish(HttpAsyncResult result, string data)
		{
			try {
				object code = null;
				Dictionary<string, object> obj = Json.Deserialize(data) as Dictionary<string, object>;
				if (obj != null) {
					if (obj.TryGetValue ("code", out code)) {
						if (code != null) {
							// The code is compared as text, so 10000 matches whether the JSON held
							// it as a number or a string.
							if (code.ToString().Equals("10000")) {
								GameLoginStage stage = m_login.StageLoginGame;
								// On success obj, accountId and token must be present. A missing
								// key or a non-object obj throws, and the catch below reports it
								// as an HTTP exception.
								Dictionary<string, object> objobj = obj ["obj"] as Dictionary<string, object>;
								m_login.UserName = objobj["accountId"].ToString();
								stage.UserName = m_login.UserName;
								stage.Password = objobj["token"].ToString();
								stage.LoginString = objobj["token"].ToString();
								PayManager.mToken = objobj["token"].ToString();
                                if (objobj.ContainsKey("thirdId") && objobj["thirdId"] != null) {
                                    PlatformUtils.currentSDKUser.uid = objobj["thirdId"].ToString();
                                }

								OnFinish(stage);
								return;
							}
							// The web-login log is ended only when a code was present but was not
							// 10000; the success path returns before this point.
							if (Config.useLoginLog) {
								LoginLogicLog.GetInstance().EndLog(LoginLogicLog.LogType.Login_web, 0, null);
							}
						}
					}
				}
                m_login.GetAppGame().TraceLog(LOG_TYPE.OutputCmd, "web login acc reply:{0}", data == null ? "null" : data);
                // The reply code, or an empty string when none was found, is passed to LoginCB as
                // the error code.
                OnFailed(EmLoginResult.EM_LOGIN_RESULT_WEB_FAILED, (code != null) ? code.ToString() : string.Empty);
            } catch (System.Exception ex) {
                // Parse and field-access failures take the same failure path as a transport error,
                // carrying the exception message.
                OnHttpException(result, ex.Message);
            }
		}

		protected override void OnHttpException(HttpAsyncResult result, string msg)
		{
            //通用回调信息
            m_login.GetAppGame().TraceLog(LOG_TYPE.ErrorLog, msg);
            OnFailed(EmLoginResult.EM_LOGIN_RESULT_WEB_FAILED);

        }



	}
}
