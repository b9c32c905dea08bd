/// <summary>When the role info is submitted to the platform.</summary>
public enum SDKRoleInfoSubmitEvent
{
    LOGIN = 1,
    CREATE,
    LEVELUP,
}
