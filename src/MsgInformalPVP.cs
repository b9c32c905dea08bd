/// <summary>
/// Sub-ids of the informal PVP custom message, both directions.
/// </summary>
public enum MsgInformalPVP
{
    PVP_REQUEST = 1,
    PVP_REPLY = 2,
    PVP_GIVEUP = 3,
    PVP_READY_TIME = 4,
    PVP_WORK = 5,
    PVP_FIGHT_RESULT = 6,
}
