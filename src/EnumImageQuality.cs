/// <summary>Image quality levels by their short names.</summary>
public static class EnumImageQuality
{
    public const GameQuality middle = GameQuality.MIDDLE;
}
