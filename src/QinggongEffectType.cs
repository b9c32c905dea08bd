/// <summary>Which qinggong effects are shown.</summary>
public enum QinggongEffectType
{
    None = 0,
    Body,
    Hand,
    ALL,
}
