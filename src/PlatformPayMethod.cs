/// <summary>Payment channel reported by the platform SDK (0 when there is none).</summary>
public enum PlatformPayMethod
{
    IAP = 1,
}
