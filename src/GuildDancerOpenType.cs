/// <summary>Why GuildDancerPanel was opened.</summary>
public enum GuildDancerOpenType
{
    Dancer = 0,
    AwardDancer = 1,
}
