namespace Galletro.Client.Core.Login
{
    using Galletro.Client.Core.Protocol;

    /// <summary>
    /// Server messages of the login phase (ProtocolServer.cs).
    /// </summary>
    public enum SERVER_MSG
    {
        SERVER_MSG_LOGIN_SUCCEED = MessageType.SM_LOGIN_SUCCEED,
        SERVER_MSG_WORLD_INFO = MessageType.SM_WORLD_INFO,
        SERVER_MSG_QUEUE = MessageType.SM_QUEUE,
        SERVER_MSG_TERMINATE = MessageType.SM_TERMINATE,
    }
}
