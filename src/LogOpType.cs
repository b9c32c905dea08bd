/// <summary>Operation kinds sent with item use for the server log.</summary>
public enum LogOpType
{
    None = 0,
    ItemUse = 1,
}
