/*
 * Holds login-time stages. ConfigStage runs inside LogicLogin's parallel runner, removing itself
 * when done and either handing over to a next stage or reporting failure through
 * LogicLogin.LoginCB. GameConfigStage fetches configuration over HTTP into PlayerInfoData, and
 * GameLoginStage starts the list-server login from its credentials.
 */
using System;
using Galletro.Client.Core;
using Galletro.Client.Core.Net;
using Galletro.Client.Logic;
using Galletro.Client.Core.Procedure;


namespace Galletro.Client.Logic
{
	public class Server
	{
		public ServerType		SrvType = ServerType.GameServer;
		public string 			SrvIP = string.Empty;
		public int 				SrvPort;
		public int 				ConnectTimes;
	}

	public abstract class ConfigStage : HttpStage
	{
		protected ConfigStage()
		{
		}

		protected override void OnFinish(LogicStage nextAtage)
		{
			// The stage removes itself first, so a next stage added here takes its place in the
			// same parallel runner.
			m_login.StageParal.RemoveStage(this);
			if (nextAtage != null)
			{
				m_login.StageParal.AddStage(nextAtage);
			}
		}

		protected override void OnFailed(EmLoginResult result, string errorCode = "")
		{
			m_login.StageParal.RemoveStage(this);
			if (m_login.LoginCB != null)
			{
				m_login.LoginCB(result, errorCode);
			}
		}
	}

	public class GameConfigStage : ConfigStage
	{
		public GameConfigStage()
		{
		}

		public override void Enter()
		{
			base.Enter();

			if (!HttpRequest(Url))
			{
				OnFailed(EmLoginResult.EM_LOGIN_RESULT_SHOP_CONFIG_FAILED);
				return;
			}
		}

		public override void Exit()
		{
			base.Exit();
		}

		protected override void OnHttpFinish(HttpAsyncResult result, string data)
		{
			try
			{
				if (string.IsNullOrEmpty(data))
					return;
				object obj = null;
				var regJson = GameDataEditor.MiniJSON.Json.Deserialize(data) as System.Collections.Generic.Dictionary<string, object>;
				if (regJson == null)
				{
				}
				else if (regJson.TryGetValue("code", out obj) && obj != null && obj.ToString().Equals("10000"))
				{
					//游戏服务器配置
					PlayerInfoData.shopConfigInfo = regJson["obj"] as System.Collections.Generic.Dictionary<string, object>;
					// Only a reply whose code field reads 10000 reaches here; normalEnv's id and
					// areaList are copied to the top level of shopConfigInfo. A missing key, or an
					// envId or areaList key already present, throws, and the catch below turns
					// that into a failure.
					System.Collections.Generic.Dictionary<string, object> normalEnv =
						PlayerInfoData.shopConfigInfo["normalEnv"] as System.Collections.Generic.Dictionary<string, object>;
					PlayerInfoData.shopConfigInfo.Add("envId", normalEnv["id"]);
					System.Collections.Generic.List<object> areaList = normalEnv["areaList"] as System.Collections.Generic.List<object>;
					PlayerInfoData.shopConfigInfo.Add("areaList", areaList);

					this.OnFinish(null);
					return;
				}
				// An unparsable reply or any other code ends here: the raw reply is logged and the
				// code, if present, goes out with the failure.
				m_login.GetAppGame().TraceLog(32, "shop config reply:{0}",
					data == null ? "null" : data);

				OnFailed(EmLoginResult.EM_LOGIN_RESULT_SHOP_CONFIG_FAILED, obj == null ? string.Empty : obj.ToString());
			}
			catch (Exception e)
			{
				OnHttpException(result, e.Message);
			}
		}

		protected override void OnHttpException(HttpAsyncResult result, string msg)
		{
			m_login.GetAppGame().TraceLog(1, msg);
			OnFailed(EmLoginResult.EM_LOGIN_RESULT_SHOP_CONFIG_FAILED);
		}
	} // end class ConfigStage

	public class GameLoginStage : LoginBaseStage
	{
		public string 			ServerIP = string.Empty;
		public string 			LoginString = string.Empty;
		public int 				ServerPort;

		public string			UserName = string.Empty;
		public string			Password = string.Empty;

		public GameLoginStage()
		{
		}

		public override void Enter()
		{
			base.Enter();

			// Empty credentials fail at once with an account error, without opening any
			// connection.
			if (string.IsNullOrEmpty(UserName) || string.IsNullOrEmpty(Password))
			{
				OnFailed(EmLoginResult.EM_LOGIN_RESULT_ACC_ERROR);
				return;
			}
			// True here only means the list-server connect started; the login then continues
			// through the handlers, not through this stage.
			if (!m_login.ConnectListServer(ServerIP, ServerPort, UserName, Password, LoginString))
			{
				OnFailed(EmLoginResult.EM_LOGIN_RESULT_CON_ERROR);
				return;
			}
		}
	} // end class GameLoginStage
} // end namespace Galletro.Client.Logic
