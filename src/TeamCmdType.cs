/// <summary>Sub-commands of the team custom message.</summary>
public enum TeamCmdType
{
    TEAMCMD_APPOINT_LEADER = 1,
    TEAMCMD_KICKMEM,
    TEAMCMD_EXIT,
    TEAMCMD_DISBAND,
}
