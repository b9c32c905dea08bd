/// <summary>Vertical movement stage of YMoveControl.</summary>
public enum YMoveStage
{
    Normal = 0,
    Qinggong,
    AttackDown,
}
