/// <summary>Model detail level of a dynamic unit.</summary>
public enum FBXType
{
    None = 0,
    LD,
    HD,
}
