/// <summary>
/// Sub-commands of the guild station custom message, client to server.
/// </summary>
public enum C2S_StationLogic_SubMsg
{
    C2S_STATIONLOGIC_SUBMSG_QUERY_ENTER_STATION = 1,
    C2S_STATIONLOGIC_SUBMSG_QUERY_LEAVE_STATION = 2,
}
