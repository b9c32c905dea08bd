/// <summary>State of a group boss stage; values above Fail are 'in progress'.</summary>
public enum GroupBossState
{
    Pass = 0,
    Fail = 1,
}
