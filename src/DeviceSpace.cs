/// <summary>Screen shapes by their device names.</summary>
public static class DeviceSpace
{
    public const MDeviceType I_PHONE_X = MDeviceType.IPHONE_X;
}
