namespace Galletro.Client.Core.Protocol
{
    /// <summary>
    /// Server message ids that the simple protocol rewrites (NetDataProcesser); same values as
    /// MessageType.
    /// </summary>
    public enum GlobalServerMsg
    {
        SERVER_LOCATION = MessageType.SM_MOVEMENT,
        SERVER_OBJECT_PROPERTY = MessageType.SM_OBJECT_PROPERTY,
        SERVER_MOVING = MessageType.SM_MOVING,
        SERVER_ALL_DEST = MessageType.SM_MOVING_CONTINUE,
        SERVER_RECORD_ADDROW = MessageType.SM_RECORD_ADDROW,
        SERVER_RECORD_DELROW = MessageType.SM_RECORD_DELROW,
        SERVER_RECORD_GRID = MessageType.SM_RECORD_GRID,
    }
}
