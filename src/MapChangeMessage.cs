/// <summary>
/// Sub-commands of the map custom message, client to server.
/// </summary>
public enum MapChangeMessage
{
    SM_CHANGE_MAP = 1,
}
