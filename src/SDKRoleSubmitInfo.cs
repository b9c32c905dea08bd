/// <summary>Role info sent to the platform SDK as JSON (CRoleObject.SubmitSDKRoleInfo).</summary>
public class SDKRoleSubmitInfo
{
    public string roleId;
    public string roleLevel;
    public string roleName;
    public string roleCTime;
    public string serverId;
    public string serverName;
    /// <summary>The SDKRoleInfoSubmitEvent as a number.</summary>
    public string method;
    public string sdkuid;
}
