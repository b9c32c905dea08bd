/// <summary>
/// Sub-ids of the limit gift server message.
/// </summary>
public enum EmSCMsgLimitGift
{
    EM_SC_LIMIT_GIFT_INFO_RSP = 1,
    EM_SC_LIMIT_GIFT_BUY_RSP = 2,
}
