/// <summary>How the player logs in: the game's own account and password, or the platform SDK.</summary>
public enum PlatformLoginMethod
{
    PASSWORD = 0,
    THIRDPARTY = 1,
}
