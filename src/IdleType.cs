/// <summary>Idle animation states (CGameObject.AnimatorStateChange).</summary>
public enum IdleType
{
    None = 0,
    NormalIdle,
    BattleIdle,
    RideIdle,
    SitLeader,
    SitMumber,
}
