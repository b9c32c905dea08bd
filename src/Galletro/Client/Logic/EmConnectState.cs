/*
 * Connection states: idle, connecting, connected and timed out.
 */
namespace Galletro.Client.Logic
{
    public enum EmConnectState
    {
        EM_CONNECT_STATE_IDLE = 0,
        EM_CONNECT_STATE_CONNECTING = 1,
        EM_CONNECT_STATE_CONNECTED = 2,
        EM_CONNECT_STATE_TIMEOUT = 3,
    }
}
