/// <summary>Guild positions; a smaller value is a higher position (0 is the leader).</summary>
public enum GuildPosition
{
    Leader = 0,
    ViceLeader,
    Elder,
    Elite,
    Member,
}
