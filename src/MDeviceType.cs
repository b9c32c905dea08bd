/// <summary>Screen shapes ResolutionConstrain.CheckMDeviceType tells apart.</summary>
public enum MDeviceType
{
    NORMAL_IPHONE = 0,
    IPHONE_X,
    NOTCH,
    PSP,
    PMP,
}
