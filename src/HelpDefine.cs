/// <summary>Definitions for the help (assist) requests.</summary>
public static class HelpDefine
{
    /// <summary>What a help request is for.</summary>
    public enum HelpType
    {
        PLAYING = 1,
        BOSS = 2,
        BATTLE = 3,
    }
}
