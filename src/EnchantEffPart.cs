/// <summary>Where an enchantment effect sits on a model.</summary>
public enum EnchantEffPart
{
    Weapon = 0,
    LeftCloth,
    RightCloth,
}
