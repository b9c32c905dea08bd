/// <summary>Activities shown in the main-panel activity count-down (ActivityTimeDown template Type).</summary>
public enum ATDSDefine
{
    None = 0,
    GuildBreak,
    CampActivity1,
    CampActivity2,
    Border,
    WorldBoss,
    GuildDrink,
    GuildCoach,
    BossInvade,
    CentreCity,
}
