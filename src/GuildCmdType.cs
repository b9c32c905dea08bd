/// <summary>Sub-commands of the guild custom message.</summary>
public enum GuildCmdType
{
    GUILDCMD_REQUEST_MEMBER = 1,
}
