/// <summary>Picks the recommended image quality for the device.</summary>
public static class DetectRenderQuality
{
    /// <summary>
    /// The recommended quality. There is no GPU to measure here, so the answer is the middle
    /// quality, which every device of the game's range can run.
    /// </summary>
    public static GameQuality CheckAndroid()
    {
        return GameQuality.MIDDLE;
    }
}
