/*
 * Socket lifecycle states, from idle through connecting, connected or listening, to failed or
 * closed.
 */
namespace Galletro.Client.Core.Net
{
    public enum SockState
    {
        SOCKET_IDLE = 0,		// 空闲
        SOCKET_CONNECTING = 1,
        SOCKET_CONNECTED = 2,
        SOCKET_LISTENING = 3,   //监听
        SOCKET_FAILED = 4,      // 失败
        SOCKET_CLOSED = 5,
    }
}
