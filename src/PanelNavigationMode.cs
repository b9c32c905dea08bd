/// <summary>Whether a panel joins the UIManager back-navigation stack.</summary>
public enum PanelNavigationMode
{
    NormalNavigation,
    IgnoreNavigation,
}
