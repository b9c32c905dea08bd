/// <summary>
/// Sub-commands of the marker custom message, client to server.
/// </summary>
public enum C2S_RC
{
    ACT_BREAK = 1,
    ACT_SHARE = 2,
}
