/// <summary>How a qinggong stage rises.</summary>
public enum QinggongYMoveUpType
{
    None = 0,
    Jump,
    Fly,
}
