/// <summary>Play mode of a scene, as the scene templates and the server number them.</summary>
public enum SceneMode
{
    Normal = 0,
    Main,
    Home,
    Arena,
    Border,
    CampBattle,
    SingleCampBattleScene,
    GuildStation,
    WorldBoss,
    WorldTower,
    Swordsman,
    Meridian,
    TeamWork,
    EnemyChallenge,
    AwardSecret,
    MoneySecret,
    GuardSecret,
    ScreenSecret,
    ItemSecret,
    SneakOnSecretScene,
}
