using UnityEngine;

/// <summary>
/// The render resolution the game keeps to (smaller for lower image quality) and the screen shape
/// of the device, read from the screen's own size.
/// </summary>
public class ResolutionConstrain
{
    public enum ResolutionType
    {
        SuperLow,
        Low,
        High,
    }

    private static ResolutionConstrain ms_Instance;

    public static ResolutionConstrain Instance
    {
        get
        {
            if (ms_Instance == null)
                ms_Instance = new ResolutionConstrain();
            return ms_Instance;
        }
    }

    // The screen's own size, taken before any constraint changes it.
    private readonly int m_ScreenWidth = Screen.width;
    private readonly int m_ScreenHeight = Screen.height;

    public int width;
    public int height;

    private ResolutionConstrain()
    {
        width = m_ScreenWidth;
        height = m_ScreenHeight;
    }

    /// <summary>
    /// High keeps the screen's size; Low caps the shorter side at 720 and SuperLow at 540, keeping
    /// the aspect. Example: a 2560x1440 screen on Low renders at 1280x720.
    /// </summary>
    public void UpdateResolution(ResolutionType type)
    {
        int maxShortSide = type == ResolutionType.High ? int.MaxValue : (type == ResolutionType.Low ? 720 : 540);
        int shortSide = Mathf.Min(m_ScreenWidth, m_ScreenHeight);
        float scale = shortSide > maxShortSide ? (float)maxShortSide / shortSide : 1f;
        width = Mathf.RoundToInt(m_ScreenWidth * scale);
        height = Mathf.RoundToInt(m_ScreenHeight * scale);
        Screen.SetResolution(width, height, true);
    }

    /// <summary>
    /// 2436x1125 (either way round) is IPHONE_X, other screens at least twice as long as high are
    /// NOTCH, and the rest NORMAL_IPHONE.
    /// </summary>
    public MDeviceType CheckMDeviceType()
    {
        int longSide = Mathf.Max(m_ScreenWidth, m_ScreenHeight);
        int shortSide = Mathf.Min(m_ScreenWidth, m_ScreenHeight);
        if (longSide == 2436 && shortSide == 1125)
            return MDeviceType.IPHONE_X;
        if (shortSide > 0 && longSide >= shortSide * 2)
            return MDeviceType.NOTCH;
        return MDeviceType.NORMAL_IPHONE;
    }
}
