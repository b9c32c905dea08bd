/// <summary>Kind of an item (ItemInfo.itemType).</summary>
public enum ItemInfoType
{
    None = 0,
    Item,
    Equip,
    Capital,
    Jewel,
    BianStone,
    Enchanting,
    Fashion,
    Frag,
}
