/// <summary>Priority of an asset load.</summary>
public enum LoadedWeight
{
    Low = 0,
    Middle = 1,
    High = 2,
}
