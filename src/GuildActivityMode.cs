/// <summary>Guild activities (GuildLocalActivityTpl ids and keys of GuildInfo.dicGuildActivityState).</summary>
public enum GuildActivityMode
{
    OTHER = 0,
    DINNER = 1,
    BOSS = 2,
    Break = 3,
    Assist = 4,
    Task = 5,
}
