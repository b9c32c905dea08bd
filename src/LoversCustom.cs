/// <summary>
/// Sub-commands of the lovers custom message, client to server.
/// </summary>
public enum LoversCustom
{
    C2S_CONFESS_REQ = 1,
    C2S_CANCEL_CONFESS_REQ = 2,
    C2S_CONFESS_REPLY = 3,
    C2S_FORWARD_REQUEST = 4,
    C2S_RELIEVE_REQ = 5,
}
