// The PvP, nation/camp, activity and dungeon jobs through the game's own panels and handlers, on GameHarness.
using System;
using System.Linq;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.Client.Logic;
using Xunit;

/// <summary>The player's side of a job: what the server got, and a server message fed in as it arrives.</summary>
static class Job
{
    public const string UI = "UIRoot/UICamera/";

    /// <summary>Runs the action, then steps until the server logs a custom containing `expected` (header name and arguments); returns whether it did.</summary>
    public static bool Sends(Action act, string expected)
    {
        int n = GameHarness.Shared.ServerLog.Count;
        act();
        return GameHarness.StepUntil(() => GameHarness.Shared.ServerLog.Skip(n).Any(l => l.Contains("<- Custom(10)") && l.Contains(expected)), 5, 5);
    }

    /// <summary>The server's custom message `id` with its arguments, through GameCore's custom dispatch (as ServerHandle passes message 56 on).</summary>
    public static void Receive(CMsgHeader id, params object[] args)
    {
        VarList list = VarList.GetVarList();
        foreach (object a in args)
        {
            if (a is int i) list.AddInt(i);
            else if (a is long l) list.AddInt64(l);
            else if (a is WideStr w) list.AddWideStr(w.Content);
            else list.AddString((string)a);
        }
        ((GameCore)Instance.Get<Game>().GetCore()).GetNetInfo(0).Customer.Dispatch((int)id, list);
        GameHarness.StepUntil(() => false, 0.3, 5);
    }

    /// <summary>Closes the panel as its own close button does (HideSelf: UIManager.HidePanel).</summary>
    public static void Close<T>() where T : PanelLogic
    {
        if (UIManager.HasPanel<T>()) UIManager.GetPanelScript<T>().HideSelf();
        GameHarness.StepUntil(() => false, 0.1, 5);
    }
}

[Collection(GameHarness.Collection)]
public class ActivityJobTests
{
    public ActivityJobTests() { GameHarness.Shared.CreateRoleAndEnter("JobsC1"); }

    [Fact]
    public void EnemyChallengeIsShownAndAccepted()
    {
        // 5: challenged by a player (answer time ms, name, kill time).
        Assert.True(Job.Sends(() => Job.Receive(CMsgHeader.CLIENT_MSG_CLIENT_START_CHALLENG_ENEMY, 5, 10000, WideStr.Make("Rival"), 0L),
            "CLIENT_CUSTOMMSG_SNS_DATA(14) [int 9, widestr \"Rival\"]"));
        Assert.True(GameHarness.IsOpen<EnemyChallengePanel>());
        Assert.True(Job.Sends(() => GameHarness.Click(Job.UI + "EnemyChallengePanel/AcceptBtn"), "CLIENT_CUSTOMMSG_DIG_TREASURE(262) [int 3, int 1]"));
        // The panel closing after the accept sends no refusal.
        Assert.False(Job.Sends(() => Job.Close<EnemyChallengePanel>(), "CLIENT_CUSTOMMSG_DIG_TREASURE(262) [int 3, int 0]"));
    }

    [Fact]
    public void InformalDuelRequestIsAnsweredFromThePromptFoughtAndGivenUp()
    {
        UnityEngine.GameObject quit = GameHarness.Find(Job.UI + "PlayerMainPanel/FightTime/QuitActivity");
        Assert.False(quit.activeInHierarchy);
        // Refused, nothing follows; agreed, the world's ready count-down (3 s) and the duel's 60 s on the HUD.
        Job.Receive(CMsgHeader.CLIENT_MSG_SQUAD_INFO, (int)MsgInformalPVP.PVP_REQUEST, "Other1", 10);
        Assert.True(Job.Sends(() => GameHarness.Click(Job.UI + "SystemPrompt/cancel"), "CLIENT_CUSTOMMSG_INFORMAL_PVP(281) [int 2, widestr \"Other1\", int 2]"));
        Job.Receive(CMsgHeader.CLIENT_MSG_SQUAD_INFO, (int)MsgInformalPVP.PVP_REQUEST, "Other1", 10);
        Assert.False(GameHarness.IsOpen<CountDownPanel>() || quit.activeInHierarchy);
        Assert.Equal("Other1", GameHarness.TextAt(Job.UI + "SystemPrompt/content"));
        Assert.True(Job.Sends(() => GameHarness.Click(Job.UI + "SystemPrompt/sure"), "CLIENT_CUSTOMMSG_INFORMAL_PVP(281) [int 2, widestr \"Other1\", int 1]"));
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<CountDownPanel>() && quit.activeInHierarchy, 2, 5));
        GameHarness.StepUntil(() => false, 1.2, 5);
        Assert.Matches("^00:5[0-9]$", GameHarness.TextAt(Job.UI + "PlayerMainPanel/FightTime/CountDown"));
        Assert.Equal("BorderAuctionPanel_Drop", GameHarness.TextAt(Job.UI + "PlayerMainPanel/FightTime/QuitActivity/Text"));
        // The give-up asks first; the world's result (Other1 won) ends the duel.
        GameHarness.Click(Job.UI + "PlayerMainPanel/FightTime/QuitActivity");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<SystemPrompt>(), 2, 5));
        Assert.True(Job.Sends(() => GameHarness.Click(Job.UI + "SystemPrompt/sure"), "CLIENT_CUSTOMMSG_INFORMAL_PVP(281) [int 3]"));
        Assert.True(GameHarness.StepUntil(() => !quit.activeInHierarchy, 2, 5));
        Assert.Equal("UI_Exit", GameHarness.TextAt(Job.UI + "PlayerMainPanel/FightTime/QuitActivity/Text"));
    }

    [Fact]
    public void GuildWarSupportCallIsAnswered()
    {
        // GCFCALLREQUEST (4) opens the call panel; cancelling declines with GVG 6, 0.
        Job.Receive(CMsgHeader.CLIENT_MSG_GUILD_CROSS_SCENE, 4);
        Assert.True(GameHarness.IsOpen<GuildFightCallPanel>());
        Assert.True(Job.Sends(() => GameHarness.Click(Job.UI + "GuildFightCallPanel/BtnCancel"), "CLIENT_CUSTOMMSG_GVG_BATTLE(263) [int 6, int 0]"));
        Assert.False(GameHarness.IsOpen<GuildFightCallPanel>());
    }

    [Fact]
    public void TowerPassCountsComeFromTheServer()
    {
        // SP_DATA: count, then (floor, passes, scene) each; the table is rebuilt on each message.
        Job.Receive(CMsgHeader.CLIENT_MSG_TOWER_INFO, (int)S2C_Tower_SubMsg.S2C_TOWER_SUBMSG_SP_DATA, 2, 3, 1, 0, 5, 2, 0);
        Job.Receive(CMsgHeader.CLIENT_MSG_TOWER_INFO, (int)S2C_Tower_SubMsg.S2C_TOWER_SUBMSG_SP_DATA, 1, 5, 4, 0);
        Assert.Equal(4, Assert.Single(ServerCustom.TowerPass, p => p.Key == 5).Value);
        Assert.Single(ServerCustom.TowerPass);
    }
}
