/*
 * Outcomes of a server list request: success, or a connect, data, version or send failure.
 */
namespace Galletro.Client.Logic
{
    public enum EmListServerResult
    {
        EM_RESULT_SUCCESS = 0,
        EM_RESULT_CONNECT_FAILED = 1,
        EM_RESULT_DATA_ERROR = 2,
        EM_RESULT_VERSION_ERROR = 3,
        EM_RESULT_SEND_ERROR = 4,
    }
}
