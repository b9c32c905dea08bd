/// <summary>
/// Result of a limit gift purchase (EM_SC_LIMIT_GIFT_BUY_RSP).
/// </summary>
public enum EmLimitGiftResult
{
    EM_LIMIT_GIFT_RESULT_SUCCEED = 0,
    EM_LIMIT_GIFT_RESULT_LACK_GOLD = 1,
    EM_LIMIT_GIFT_RESULT_PURCHASED = 2,
    EM_LIMIT_GIFT_RESULT_CLOSED = 3,
}
