/// <summary>Ways to raise the fighting power; the name is the UI string key.</summary>
public enum PromoteType
{
    Equip = 0,
    Skill,
    Partner,
    Mount,
    Meridian,
    Gem,
}
