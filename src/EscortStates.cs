/// <summary>Escort results from the server.</summary>
public enum EscortStates
{
    ESCORT_STATE_FREE = 0,
    ESCORT_STATE_SUCCESS,
    ESCORT_STATE_LOSE,
    ESCORT_STATE_ROB,
}
