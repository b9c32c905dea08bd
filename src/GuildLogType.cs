/// <summary>Kinds of guild log entries, as the server sends them (GuildInfoPanel reads an int).</summary>
public enum GuildLogType
{
    GUILD_LOG_TYPE_DONATE_COPPER = 0,
    GUILD_LOG_TYPE_DONATE_SILVER,
    GUILD_LOG_TYPE_DONATE_TRADE_SILVER,
    GUILD_LOG_TYPE_PROMOTION_NEW,
    GUILD_LOG_TYPE_DEMOTION_NEW,
    GUILD_LOG_TYPE_DEC_DONATE,
    GUILD_LOG_TYPE_BOSS_LEVEL_UP,
}
