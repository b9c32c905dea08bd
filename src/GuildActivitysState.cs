/// <summary>State of a guild activity as the server reports it (values of GuildInfo.dicGuildActivityState).</summary>
public enum GuildActivitysState
{
    NonOpen = 0,
    NonMeet,
    Open,
    End,
    KillEnd,
    DancesNoOpen,
    DancesWillOpen,
    DancesWillBegin,
    DancesOpen,
    DancesEnd,
}
