/// <summary>Names of object properties.</summary>
public static class PropertyDefine
{
    public const string CAMP = "Nation";
    public const string NAME = "Name";
}
