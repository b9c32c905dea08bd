/// <summary>
/// Sub-ids of the team offer server message.
/// </summary>
public enum S2C_TeamOffer_Sub_Msg
{
    S2C_TEAMOFFER_SUB_MSG_NONE = 0,
    S2C_TEAMOFFER_SUB_MSG_RESULT = 1,
    S2C_TEAMOFFER_SUB_MSG_COUNTDOWN = 2,
    S2C_TEAMOFFER_SUB_MSG_DAMAGE_INFO = 3,
    S2C_TEAMOFFER_SUB_MSG_CONTINUE_NEXT = 4,
}
