namespace GameDefines
{
    /// <summary>Global game definitions (named only by a using alias).</summary>
    public static class Global
    {
    }
}
