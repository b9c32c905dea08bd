/// <summary>Things bought with the buy-info custom message.</summary>
public enum NetCustomBuyType
{
    BUY_ARENA_CHALLENGE_TIMES = 1,
}
