namespace Galletro.Client.Logic
{
    /// <summary>
    /// Socket error codes of a failed connect (the WSA numbers, as System.Net.Sockets.SocketError).
    /// </summary>
    public enum EmScoketError
    {
        WSAENETDOWN = 10050,
        WSAENETUNREACH = 10051,
        WSAECONNRESET = 10054,
        WSAECONNREFUSED = 10061,
        WSAEHOSTDOWN = 10064,
        WSAEHOSTUNREACH = 10065,
    }
}
