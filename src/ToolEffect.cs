/// <summary>Effects asked for when using a tool.</summary>
public enum ToolEffect
{
    NONE = 0,
    CLEAR_DEBUFF = 1,
}
