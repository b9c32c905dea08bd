/// <summary>Tabs of ShopPanel.</summary>
public enum ShopTab
{
    /// <summary>
    /// Values count up from 0 in listed order, so LuckyShop is 5.
    /// </summary>
    SilverShop = 0,
    CreditShop,
    AthleticsShop,
    DivineShop,
    ChivalryShop,
    LuckyShop,
}
