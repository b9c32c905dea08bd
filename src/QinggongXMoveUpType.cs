/// <summary>How a qinggong stage moves forward while rising.</summary>
public enum QinggongXMoveUpType
{
    None = 0,
    Normal,
    Auto,
}
