/// <summary>
/// One entry of the server list (Config.SetServerList): the game's list-server address and its
/// display data. Flags are 0/1 ints; IsHttp 1 means login goes through the web login first.
/// </summary>
public class ServerInfo
{
    public string ID = string.Empty;
    public string serverId = string.Empty;
    public string Name = string.Empty;
    public string IP = string.Empty;
    public int Port;
    public int State;
    public int Recommend;
    public int NewService;
    public int IsHttp;
    public int AreaGroupId;
    public string Sremark = string.Empty;
}
