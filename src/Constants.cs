/// <summary>Shared game constants.</summary>
public static class Constants
{
    /// <summary>Priorities of the main-panel function buttons (higher shows first).</summary>
    public enum EPRI
    {
        EPRI_NONE = 0,
        EPRI_FUNCACTTION = 1,
    }
}
