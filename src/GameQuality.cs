/// <summary>Image quality setting; a larger value is a higher quality (stored in PlayerPrefs as an int).
/// Numbered as PlayerSettingPanel's QualityTab (SUPERLOW 0 .. HIGH 3), by which its tabs and the gameconfig
/// Quality_* lists are indexed; NONE is the value before any is set.</summary>
public enum GameQuality
{
    NONE = -1,
    SUPER_LOW = 0,
    LOW = 1,
    MIDDLE = 2,
    MID = MIDDLE,
    HIGH = 3,
}
