/*
 * Socket event kinds, numbered from 1: accept, connect, disconnect, receive, send, log and error.
 */
namespace Galletro.Client.Core.Net
{
    public enum SocketEvent
    {
        EM_SOCKET_EVENT_ACCEPT = 1,
        EM_SOCKET_EVENT_CONNECT = 2,
        EM_SOCKET_EVENT_DISCONNECT = 3,
        EM_SOCKET_EVENT_RECIVE = 4,
        EM_SOCKET_EVENT_SEND = 5,
        EM_SOCKET_EVENT_LOG = 6,
        EM_SOCKET_EVENT_ERROR = 7,
    }
}
