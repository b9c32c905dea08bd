/// <summary>In-game sound ids (for button click sounds).</summary>
public static class SoundInGame
{
    public const int effectUI_1 = 119;
}
