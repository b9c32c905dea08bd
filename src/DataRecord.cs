/// <summary>Definitions for the equipment data records.</summary>
public static class DataRecord
{
    /// <summary>Gem slots of an equipment box, numbered 1 to 4.</summary>
    public enum GemCount
    {
        FIRST = 1,
        SECOND = 2,
        THIRD = 3,
        FOURTH = 4,
    }
}
