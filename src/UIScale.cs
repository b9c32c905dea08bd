/// <summary>Where a panel is anchored when UIManager fits it to the screen.</summary>
public enum UIScale
{
    None = 0,
    Default,
    Top,
    Buttom,
    Left,
    Right,
}
