using System.Collections.Generic;

/// <summary>
/// The server list of the login screen, taken from Config's list (Config.SetServerList) on each
/// GetInstance: servers by address, servers by area group in list order, and the recommended one.
/// </summary>
public class ServerStateManager
{
    private static readonly ServerStateManager ms_Instance = new ServerStateManager();

    public Dictionary<string, ServerInfo> serverList = new Dictionary<string, ServerInfo>();
    public Dictionary<int, List<ServerInfo>> areaDic = new Dictionary<int, List<ServerInfo>>();

    public static ServerStateManager GetInstance()
    {
        ms_Instance.Refresh();
        return ms_Instance;
    }

    private void Refresh()
    {
        serverList.Clear();
        areaDic.Clear();
        foreach (ServerInfo info in Config.mDictServerList)
        {
            if (info == null)
                continue;
            if (info.IP != null)
                serverList[info.IP] = info;
            List<ServerInfo> area;
            if (!areaDic.TryGetValue(info.AreaGroupId, out area))
            {
                area = new List<ServerInfo>();
                areaDic.Add(info.AreaGroupId, area);
            }
            area.Add(info);
        }
    }

    /// <summary>The first recommended server, or null when none is.</summary>
    public ServerInfo GetRecommendServerInfo()
    {
        foreach (ServerInfo info in Config.mDictServerList)
            if (info != null && info.Recommend == 1)
                return info;
        return null;
    }
}
