/// <summary>Definitions for the guide texts.</summary>
public static class Guide
{
    /// <summary>Nations a guide text can be written for (Content for League, Content1 for Horde).</summary>
    public enum GuideNation
    {
        League = 1,
        Horde = 2,
    }
}
