/// <summary>Keys of the events YMoveControl raises through its qinggong UserDelegate.</summary>
public enum QinggongCallbackType
{
    EnterStageCallback,
    NormalEndCallback,
    AttackDownEndCallbcak,
    FlowDownCallback,
    StateChange,
}
