/// <summary>Image quality setting; a larger value is a higher quality (stored in PlayerPrefs as an int).</summary>
public enum GameQuality
{
    NONE = 0,
    SUPER_LOW = 1,
    LOW = 2,
    MIDDLE = 3,
    MID = MIDDLE,
    HIGH = 4,
}
