/// <summary>Tabs of CampPanel (same order as CampPanel.CampTab).</summary>
public enum ECampPage
{
    Info = 0,
    CampBattle,
    Officer,
    Border,
}
