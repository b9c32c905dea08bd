/// <summary>Shops with a timed refresh (ResetTimeList template keys).</summary>
public enum ResetTimerTypes
{
    RESET_SMELT_SHOP = 1,
    RESET_EXPLOIT_SHOP,
    RESET_ARENA_SHOP,
    RESET_CAMP_SHOP,
    RESET_DIVINE_SHOP,
}
