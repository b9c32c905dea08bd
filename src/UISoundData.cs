/// <summary>UI sound ids (for button click sounds).</summary>
public static class UISoundData
{
    /// <summary>The normal button click (UIBase.BindButton's default sound).</summary>
    public const int buttonclickSounds = 118;
}
