/// <summary>
/// Sub-commands of the team custom message, client to server.
/// </summary>
public enum TeamCustomMsgType
{
    Kickout = 1,
}
