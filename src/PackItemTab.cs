/// <summary>Bag tabs of the character panel.</summary>
public enum PackItemTab
{
    All = 0,
    Material,
    Equipment,
    Other,
}
