/// <summary>Tabs of PayShoppingPanel named in chat links.</summary>
public enum PanelShoppingType
{
    Charge = 0,
    Vip = 1,
}
