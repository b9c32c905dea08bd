/// <summary>Kinds of guild match groups.</summary>
public enum GUILD_MATCH_GROUP_TYPE
{
    FIXED = 0,
    TEMP = 1,
}
