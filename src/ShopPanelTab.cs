/// <summary>Tabs of PayShoppingPanel.</summary>
public enum ShopPanelTab
{
    Charge = 0,
    VIP,
    Shop,
    Commerce,
    Months,
}
