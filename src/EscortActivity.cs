/// <summary>Escort events from the server.</summary>
public enum EscortActivity
{
    ESCORT_EVENT_TYPE_ATTACKED = 1,
    ESCORT_EVENT_TYPE_RELEASE = 2,
}
