/// <summary>Fashion slots (fashion template Type).</summary>
public enum FashionType
{
    FASHION_TYPE_NONE = 0,
    FASHION_TYPE_CLOTH = 1,
    FASHION_TYPE_WEAPON = 2,
    FASHION_TYPE_HEAD = 3,
}
