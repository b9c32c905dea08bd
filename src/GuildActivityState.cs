/// <summary>Whether the local player can take part in a guild activity (CRoleObject.GetActivityState).</summary>
public enum GuildActivityState
{
    UnKnow = 0,
    NotOpen,
    NonOpen,
    NonMeet,
    Open,
    End,
}
