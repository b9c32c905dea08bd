/// <summary>Whom a skill targets.</summary>
public enum EnumTargetType
{
    None = 0,
    Enemy,
    Friend,
}
