/// <summary>Whether a guild cross fight entry is a group.</summary>
public enum GuildCrossGroupFlag
{
    SINGLE = 0,
    GROUP = 1,
}
