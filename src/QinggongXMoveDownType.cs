/// <summary>How a qinggong stage moves forward while falling.</summary>
public enum QinggongXMoveDownType
{
    None = 0,
    Normal,
    Auto,
}
