/// <summary>Result of the revenge-arena pre-check.</summary>
public enum RevengeArenaCheckResult
{
    success = 0,
    fail,
}
