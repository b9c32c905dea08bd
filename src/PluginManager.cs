/// <summary>
/// Platform SDK plug-ins. No platform SDK is present, so no SDK user login is enabled and the
/// login screen uses its own account fields.
/// </summary>
public static class PluginManager
{
    public static bool IsEnableUser()
    {
        return false;
    }
}
