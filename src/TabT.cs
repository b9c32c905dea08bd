/// <summary>Tabs of MountPanel.</summary>
public enum TabT
{
    Prop = 0,
    Skin,
    Skill,
}
