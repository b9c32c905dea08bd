// The skills-and-growth jobs through the game's own panels and handlers, on GameHarness.
using System;
using System.Linq;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.Client.Logic;
using Xunit;

/// <summary>The wire as the jobs see it: what the server stand-in got, and a server custom fed in as ServerHandle does for message 56.</summary>
static class JobWire
{
    /// <summary>Runs the player's action and steps until the server has logged one more custom containing `line` ("HEADER(id) [args]").</summary>
    public static void Sends(string line, Action act)
    {
        Func<int> count = () => GameHarness.Shared.ServerLog.Count(l => l.Contains("<- Custom(10)") && l.Contains(line));
        int before = count();
        act();
        Assert.True(GameHarness.StepUntil(() => count() > before, 5, 5), "the server never got " + line);
    }

    /// <summary>The server's custom message `id` with its arguments (int, long, float, string, WideStr), through GameCore's custom dispatch.</summary>
    public static void Feed(CMsgHeader id, params object[] args)
    {
        VarList list = VarList.GetVarList();
        foreach (object a in args)
        {
            if (a is int) list.AddInt((int)a);
            else if (a is long) list.AddInt64((long)a);
            else if (a is float) list.AddFloat((float)a);
            else if (a is WideStr) list.AddWideStr(((WideStr)a).Content);
            else list.AddString((string)a);
        }
        ((GameCore)Instance.Get<Game>().GetCore()).GetNetInfo(0).Customer.Dispatch((int)id, list);
        list.Collect();
        GameHarness.StepUntil(() => false, 0.1, 2);
    }
}

[Collection(GameHarness.Collection)]
public class GrowthJobTests
{
    const string UI = "UIRoot/UICamera/";

    public GrowthJobTests() { GameHarness.Shared.CreateRoleAndEnter("Growth"); }

    [Fact]
    public void OfflineHangUpRewardShowsInItsPanelAndCloses()
    {
        // exp, money, no reward items, no killers, no kills.
        JobWire.Feed(CMsgHeader.MSG_OFFLINE_REWARD, 1200, 300, 0, 0, 0);
        Assert.True(GameHarness.IsOpen<OfflineHangUpPanel>());
        Assert.Equal("1200", GameHarness.TextAt(UI + "OfflineHangUpPanel/Tab/RewardsTab/Content/ExpNum"));
        Assert.Equal("300", GameHarness.TextAt(UI + "OfflineHangUpPanel/Tab/RewardsTab/Content/MoneyNum"));
        GameHarness.Click(UI + "OfflineHangUpPanel/Bottom/ComfireBtn");
        Assert.True(GameHarness.StepUntil(() => !GameHarness.IsOpen<OfflineHangUpPanel>(), 2));
    }
}
