/// <summary>Run animation states (CGameObject.AnimatorStateChange).</summary>
public enum RunType
{
    None = 0,
    NormalRun,
    FastRun,
    BattleRun,
    RideRun,
    SitRunLeader,
    SitRunMumber,
}
