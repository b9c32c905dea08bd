/// <summary>Character sex as the server numbers it (0 = not set); the name also forms model keys ("fbx_&lt;job&gt;_male").</summary>
public enum EnumSex
{
    Male = 1,
    Female = 2,
}
