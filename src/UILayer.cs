/// <summary>
/// The UI layer of a panel; the value is the panel's sorting order (UIFlag). Top panels add their
/// index in the top list, so Top leaves room below the system layers.
/// </summary>
public enum UILayer
{
    None = 0,
    Bottom = 10,
    Normal = 100,
    Top = 200,
    High = 500,
    SystemTip = 800,
    System = 900,
    SystemLockJoy = 950,
    Guide = 1000,
    Loading = 1100,
}
