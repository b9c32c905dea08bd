/// <summary>
/// Sub-ids of the world tower server message (first int after the header).
/// </summary>
public enum S2C_Tower_SubMsg
{
    S2C_TOWER_SUBMSG_SP_DATA = 1,
    S2C_TOWER_SUBMSG_READY_COUNTDOWN = 2,
    S2C_TOWER_SUBMSG_CHALLENGE_COUNTDOWN = 3,
    S2C_TOWER_SUBMSG_CHALLENGE_SUCCESS = 4,
    S2C_TOWER_SUBMSG_CHALLENGE_FAILUER = 5,
    S2C_TOWER_SUBMSG_SWEEP_AWARD_EFFECT = 6,
    S2C_TOWER_SUBMSG_SP_REWARD_RECEIVED = 7,
}
