/// <summary>Weights of the task rows on the main panel.</summary>
public enum MainPanelTaskWeight
{
    None = 0,
    MainTask = 1,
}
