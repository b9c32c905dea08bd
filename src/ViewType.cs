/// <summary>
/// Server view ids of the player's containers (CreateView / ViewAdd messages).
/// </summary>
public enum ViewType
{
    VIEW_PLAYER_EQUIP = 1,
    PACKAGE = 2,
    VIEW_PLAYER_SKILL = 7,
}
