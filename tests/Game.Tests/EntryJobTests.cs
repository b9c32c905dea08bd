// The account and entry jobs (choose a role, switch/exit role, reconnect, server choice, SDK login off) through the game's own panels, on GameHarness.
using System.Linq;
using Galletro.Client.Logic;
using Xunit;

[Collection(GameHarness.Collection)]
public class EntryJobTests
{
    const string UI = "UIRoot/UICamera/";
    readonly GameHarness game = GameHarness.Shared;
    readonly string role;

    public EntryJobTests()
    {
        game.CreateRoleAndEnter("Entrye");
        role = GameHarness.TextAt(UI + "PlayerMainPanel/roleName");
    }

    static LogicLogin Login => Instance.Get<Game>().GetLogic<LogicLogin>(EmLogicType.EM_LOGIC_TYPE_LOGIN);

    bool Logged(int from, string what) => GameHarness.StepUntil(() => game.ServerLog.Skip(from).Any(l => l.Contains(what)), 10, 5);

    /// <summary>The role leaves the world (custom 500, answered with the role list again) and the login screen opens, its server entry pointed at the stand-in as the harness does.</summary>
    void ExitsToLogin(int from)
    {
        Assert.True(Logged(from, "CLIENT_CUSTOMMSG_CHECKED_SELECTROLE(500) []"));
        Assert.True(Logged(from, "-> LoginSucceed(4) roles="));
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<LoginPanel>() && !GameHarness.IsOpen<PlayerMainPanel>(), 10, 5));
        Assert.False(LogicLogin.ForceBackLogin);
        foreach (ServerInfo info in Config.mDictServerList)
            info.Port = game.Server.Settings.ListPort;
    }

    /// <summary>LoginPanel's login button with the harness account, then ChooseRolePanel's enter button: back on the HUD.</summary>
    void LogInAndEnter()
    {
        int n = game.ServerLog.Count;
        GameHarness.Type(UI + "LoginPanel/UserName", "harness");
        GameHarness.Type(UI + "LoginPanel/PassWord", "secret");
        GameHarness.Click(UI + "LoginPanel/Group1/LoginInBtn");
        Assert.True(Logged(n, "<- Login(2) account=\"harness\" type=1"));
        Enter();
    }

    void Enter()
    {
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<ChooseRolePanel>() && !Instance.Get<LoginStageLoader>().IsLoadingModel, 10, 5));
        int n = game.ServerLog.Count;
        GameHarness.Click(UI + "ChooseRolePanel/Root/BasePart/DownPanel/EnterGameBtn");
        Assert.True(Logged(n, "<- ChooseRole(4) name=\"" + role + "\""));
        BackInTheWorld(n);
    }

    /// <summary>The HUD shows the role, the role is ready, and settled: its countdowns are set from the server time.</summary>
    void BackInTheWorld(int from)
    {
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<PlayerMainPanel>() && GameHarness.TextAt(UI + "PlayerMainPanel/roleName") == role, 10, 5));
        Assert.True(Logged(from, "<- Ready(9)"));
        Assert.True(Logged(from, "-> Custom(56) CLIENT_MSG_TIME_SERVICE"));
        GameHarness.StepUntil(() => false, 0.2, 5);
    }

    [Fact]
    public void ChooseRolePanelEntersTheExistingRole()
    {
        int n = game.ServerLog.Count;
        Login.ExitRole(); // what ServerHandle does when a world may not be entered: back to the role list
        Assert.True(Logged(n, "-> LoginSucceed(4) roles="));
        Enter();
    }

    [Fact]
    public void ADroppedConnectionLogsTheRoleBackIntoTheWorld()
    {
        GameHarness.StepUntil(() => false, 1.1, 5); // a drop within 1 s of connecting asks the player instead
        int n = game.ServerLog.Count;
        Instance.Get<Game>().GetCore().GetMainNet().Close(Galletro.Client.Core.Net.EmSocketReason.EM_SOCKET_CLOSE_HB_TIMEOUT);
        // ConnectHandler retries; the account logs in again as a reconnect (type 100) naming the role, which is entered again
        Assert.True(GameHarness.StepUntil(() => game.ServerLog.Skip(n).Any(l => l.Contains("<- Login(2) account=\"harness\" type=100") && l.Contains(" role=\"" + role + "\"")), 10, 5));
        BackInTheWorld(n);
    }

    [Fact]
    public void SettingsChangeRoleLeavesTheWorldForTheLoginScreen()
    {
        GameHarness.Click(UI + "PlayerMainPanel/system");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<PlayerSettingPanel>(), 2, 5));
        GameHarness.Click(UI + "PlayerSettingPanel/CenterPanel/LeftPart/Grid/changeRole");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<SystemPrompt>(), 2, 5));
        int n = game.ServerLog.Count;
        GameHarness.Click(UI + "SystemPrompt/sure"); // PlatformUtils.Logout: the SDK signs out and answers OnLogoutResult
        ExitsToLogin(n);
        LogInAndEnter();
    }

    [Fact]
    public void LoginPanelServerListChoosesTheServerLoggedInTo()
    {
        int n = game.ServerLog.Count;
        Instance.Get<Game>().TerminateGame(true);
        ExitsToLogin(n);
        ServerInfo server = Config.mDictServerList[0];
        GameHarness.Click(UI + "LoginPanel/Group1/ServerListBtn");
        Assert.True(GameHarness.Find(UI + "LoginPanel/ServerListPanelMask").activeSelf);
        GameHarness.Click(UI + "LoginPanel/ServerListPanelMask/ServerListPanel/ServerList/Scroll/Viewport/List/" + server.ID);
        Assert.False(GameHarness.Find(UI + "LoginPanel/ServerListPanelMask").activeSelf);
        Assert.Equal(server.Name, GameHarness.TextAt(UI + "LoginPanel/Group1/ServerListBtn/ServerListBtnText"));
        Assert.Equal(server.IP, Login.StageLoginGame.ServerIP);
        Assert.Equal(server.Port, Login.StageLoginGame.ServerPort);
        n = game.ServerLog.Count;
        LogInAndEnter();
        Assert.Contains(game.ServerLog.Skip(n), l => l.Contains("[list] <- svrlist 4"));
        Assert.Same(server, Config.mCurServerInfo);
    }

    [Fact]
    public void LoginTakesThePasswordPathWithTheSdkLoginOff()
    {
        Assert.False(PluginManager.IsEnableUser());
        int n = game.ServerLog.Count;
        Instance.Get<Game>().TerminateGame(true);
        ExitsToLogin(n);
        Assert.True(GameHarness.Find(UI + "LoginPanel/Group1/AccuntBtn").activeSelf);
        LogInAndEnter();
        Assert.False(Login.IsChargeLogin);
        Assert.Equal("harness", Login.StageLoginGame.UserName);
    }
}
