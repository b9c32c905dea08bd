/// <summary>Item colour level (template ColorLevel); anything else shows white.</summary>
public enum ItemQuality
{
    White = 1,
    Green = 2,
    Blue = 3,
    Purple = 4,
    Orange = 5,
}
