namespace Galletro.Client.Logic
{
    /// <summary>
    /// Outcome of a login stage, reported through LogicLogin.LoginCB.
    /// </summary>
    public enum EmLoginResult
    {
        EM_LOGIN_RESULT_SUCCESS = 0,
        EM_LOGIN_RESULT_CON_ERROR = 1,
        EM_LOGIN_RESULT_ACC_ERROR = 2,
        EM_LOGIN_RESULT_TRANS_FAILED = 3,
        EM_LOGIN_RESULT_WEB_FAILED = 4,
        EM_LOGIN_RESULT_WEB_ST_FAILED = 5,
        EM_LOGIN_RESULT_SHOP_CONFIG_FAILED = 6,
    }
}
