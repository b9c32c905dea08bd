namespace Galletro.CommonDefined
{
    /// <summary>
    /// Server view id of the buffs container.
    /// </summary>
    public enum GameViewID
    {
        VIEW_BUFFER = 8,
    }
}
