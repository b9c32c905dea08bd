/// <summary>A guild cross fight group's groupType: GROUP a regular team (0, as InitGCFGroupData makes them), SINGLE the temporary team after them (1).</summary>
public enum GuildCrossGroupFlag
{
    SINGLE = 1,
    GROUP = 0,
}
