namespace Galletro.Client.Core.Protocol
{
    /// <summary>
    /// Connection-level server messages (MessageDefineServer.cs).
    /// </summary>
    public enum SERVER_MSG
    {
        SERVER_MSG_VERIFY = 1,
        SERVER_MSG_ENCODE = 2,
        SERVER_MSG_ERROR = 3,
        SERVER_MSG_IDLE = 6,
    }
}
