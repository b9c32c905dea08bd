// The login and enter-the-world jobs through the game's own panels, on GameHarness (one game per test run).
using System.Linq;
using UnityEngine;
using Xunit;

[Collection(GameHarness.Collection)]
public class LoginJobTests
{
    /// <summary>
    /// One GameHarness is shared by every job test, so the accounts, roles and server log seen here
    /// can come from earlier tests.
    /// </summary>
    readonly GameHarness game = GameHarness.Shared;

    [Fact]
    public void LoginPanelLogsInAtTheServerAndGetsTheRoleList()
    {
        game.LogIn("harness", "secret");
        // The server log is the harness server's record of each message: "<-" marks what the
        // client sent and "->" what the server answered.
        Assert.Contains(game.ServerLog, l => l.Contains("<- Login(2) account=\"harness\" type=1"));
        Assert.Contains(game.ServerLog, l => l.Contains("-> LoginSucceed(4)"));
        // Either panel is accepted, because the shared game may already hold a role made by
        // another test.
        Assert.True(GameHarness.IsOpen<CreateRolePanel>() || GameHarness.IsOpen<PlayerMainPanel>());
    }

    [Fact]
    public void TheLoginSavesTheAccountButNotItsPassword()
    {
        game.LogIn("harness", "secret");
        Assert.Equal("harness", PlayerPrefs.GetString(Config.KeyUserName));
        // Only the account name goes into PlayerPrefs. The password key must not exist at all, not
        // even empty.
        Assert.False(PlayerPrefs.HasKey(Config.KeyPassword));
    }

    [Fact]
    public void CreateRolePanelMakesARoleThatEntersTheWorld()
    {
        game.CreateRoleAndEnter("Lin", "harness", "secret");
        // The client's server-time request shows up only once the role is in the world, so it is
        // the signal to wait for, up to 5 s.
        Assert.True(GameHarness.StepUntil(() => game.ServerLog.Any(l => l.Contains("CLIENT_CUSTOMMSG_GET_SERVERTIME")), 5, 5));
        // The role of whichever job test entered the world first (one game per test run).
        string name = GameHarness.TextAt("UIRoot/UICamera/PlayerMainPanel/roleName");
        // The role is created with index 0 and the values [1,1]. Its name is read from the HUD
        // rather than taken as "Lin".
        Assert.Contains(game.ServerLog, l => l.Contains("<- CreateRole(5) index=0 name=\"" + name + "\" values=[1,1]"));
        Assert.Contains(game.ServerLog, l => l.Contains("<- ChooseRole(4) name=\"" + name + "\""));
        Assert.Contains(game.ServerLog, l => l.Contains("<- Ready(9)"));
        // The HUD's level text for the entered role.
        Assert.Equal("2", GameHarness.TextAt("UIRoot/UICamera/PlayerMainPanel/roleLevel"));
    }
}
