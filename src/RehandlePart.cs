/// <summary>Model parts that can be swapped (fashion, weapon).</summary>
public enum RehandlePart
{
    Head = 0,
    Body,
    Weapon,
}
