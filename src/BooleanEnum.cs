/// <summary>Boolean values as the server sends them.</summary>
public enum BooleanEnum
{
    FALSE = 0,
    TRUE = 1,
}
