/*
 * Holds the lookup keys of localized prompt texts, not the display text itself, grouped into
 * connection, server-disconnect, role, account and loading messages. The members are static
 * readonly rather than const, so code in other assemblies reads the values at run time instead of
 * having them compiled in.
 */
namespace Galletro.Client.Logic
{
	public static class PropmtTipText
	{
		public static readonly string PROPMT_TIP_UI_TITLE = "UI_Tips";//提示语

		//基础
		public static readonly string PROPMT_TIP_CONN_FAILED = "ConnectFail";//网络连接失败
		public static readonly string PROPMT_TIP_CONN_FAILED_END = "ConnectFailedEnd";
		public static readonly string PROPMT_TIP_CONN_TIME_OUT = "ConnectTimeOut";//网络连接超时，请重试~
		public static readonly string PROPMT_TIP_VER_LOWER = "VersionLow";//客户端版本过低，请检查更新 
		public static readonly string PROPMT_TIP_LOGIN_ANOTHER = "LoginAnother";	
		public static readonly string PROPMT_TIP_USR_OR_PWD_ERROR = "UserOrPwdErr";//您的用户名或者密码输入错误，请重新输入
		public static readonly string PROPMT_TIP_LOGIN_ERROR = "LoginError";
		public static readonly string PROPMT_TIP_SERVER_TERMINATE = "ServerTerminate";//服务器主动断开连接

		//服务器断开
		public static readonly string PROPMT_TIP_ERR_REPEAT_LOGIN = "TipRepeatLogin";
		/// <summary>
		/// The keys from here down to the supervisor kick-out entry are for cases where the server
		/// ends or refuses the session.
		/// </summary>
		public static readonly string PROPMT_TIP_ERR_NO_CONNECT = "TipConnectFull";
		public static readonly string PROPMT_TIP_ERR_BLOCK_MOMENT = "TipBlockMoment";
		public static readonly string PROPMT_TIP_ERR_TIME_OUT = "TipLoginTimeOut";
		public static readonly string PROPMT_TIP_ERR_QUEUE_FULL = "TipServerQueueFull";
		public static readonly string PROPMT_TIP_ERR_ACCOUNT_INVALID = "TipAccountInvalid";
		public static readonly string PROPMT_TIP_ERR_PLAYER_FULL = "TipServerPlayerFull";
		public static readonly string PROPMT_TIP_ERR_ACCOUNT_IN_GAME = "TipPlayerInGaming";
		public static readonly string PROPMT_TIP_ERR_SUPERVISOR_KICK_OUT = "TipKickByGM";

        //角色
        public static readonly string PROPMT_TIP_ERR_ROLE_DUPLICATE = "TipRepeatName";
		public static readonly string PROPMT_TIP_ERR_LOAD_ROLE_FAILED = "TipRoleLoadFailed";
		public static readonly string PROPMT_TIP_ERR_GET_ROLES_FAILED = "TipQueryRolesFailed";
		public static readonly string PROPMT_TIP_ERR_CREATE_ROLE_FAILED = "TipCreateRoleFailed";
		public static readonly string PROPMT_TIP_ERR_DELETE_ROLE_FAILED = "TipCreateLoadFailed";

        //账号
        public static readonly string PROPMT_TIP_ERR_VALIDATE_FAILED = "TipAccountValidateFailed";
		public static readonly string PROPMT_TIP_ERR_ACCOUNT_BLOCK = "TipAccountFrozen";
		public static readonly string PROPMT_TIP_ERR_ACCOUNT_ONLY = "TipAccountLocked";
		/// <summary>
		/// Holds the same key as PROPMT_TIP_USR_OR_PWD_ERROR, so both members resolve to the same
		/// text.
		/// </summary>
		public static readonly string PROPMT_TIP_ERR_ACCOUNT_PSWD = "UserOrPwdErr";

		public static readonly string PROPMT_TIP_ERR_ACCOUNT_LOGGED = "TipAccountLogged";

		/// <summary>
		/// A format pattern rather than a fixed key: string.Format with the code 7 gives
		/// TipErrorCode_7, one key for each error code.
		/// </summary>
		public static readonly string PROPMT_TIP_ERR_CODE = "TipErrorCode_{0}";

        //载入界面提示
        public static readonly string LOADDING_TIP_CONNECTING = "NetConnecting";
        public static readonly string LOADDING_TIP_WIFI_BAD = "wifi_bad";
        public static readonly string PROPMT_TIP_APP_VER_LOWER = "AppVersionMissingMatch";
    }
}
