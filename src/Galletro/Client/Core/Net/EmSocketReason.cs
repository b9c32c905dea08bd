/*
 * Why a socket closed: by the peer, by this side, by heartbeat timeout, or by error.
 */
namespace Galletro.Client.Core.Net
{
    public enum EmSocketReason
    {
        EM_SOCKET_CLOSE_PEER = 0,
        EM_SOCKET_CLOSE_SELF = 1,
        EM_SOCKET_CLOSE_HB_TIMEOUT = 2,// 发送心跳包超时(没收到回应)
        EM_SOCKET_CLOSE_ERROR = 3,
    }
}
