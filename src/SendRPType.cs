/// <summary>Red packet channels; MAX_RED_PACKET_TYPE_NUM is the count and means 'none selected'.</summary>
public enum SendRPType
{
    WORLD_RED_PACKET = 0,
    NATION_RED_PACKET = 1,
    GUILD_RED_PACKET = 2,
    MAX_RED_PACKET_TYPE_NUM = 3,
}
