/// <summary>What UIManager does to the other windows when a panel opens.</summary>
public enum PanelShowMode
{
    DoNothing,
    DestroyOtherWindow,
}
