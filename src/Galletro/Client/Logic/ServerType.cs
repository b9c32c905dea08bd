namespace Galletro.Client.Logic
{
    /// <summary>
    /// Which server ConnectHandler is connected to.
    /// </summary>
    public enum ServerType
    {
        ListServer = 0,
        GameServer = 1,
        FightServer = 2,
    }
}
