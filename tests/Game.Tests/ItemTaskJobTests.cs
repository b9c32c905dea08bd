// The character, bag, item, equipment and task jobs (JOBS.md 3.3, 3.4) through the game's own panels and handlers, on GameHarness.
using Galletro.Client.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static WorldJobTests;

[Collection(GameHarness.Collection)]
public class ItemTaskJobTests
{
    readonly GameHarness game = GameHarness.Shared;

    public ItemTaskJobTests() { game.CreateRoleAndEnter("ItmJob"); }

    [Fact]
    public void DailyTaskTipOnTheHudAcceptsTheDailyTask()
    {
        PlayerMainPanel hud = UIManager.GetPanelScript<PlayerMainPanel>();
        Click(hud.gameObject.FindChild<Button>("DailyTaskTip"));
        Assert.True(Sent(game, CustomHeader.CLIENT_CUSTOMMSG_QUEST_MSG, "int 1, int 2"));
    }

    [Fact]
    public void WantedPanelListsTheBountiesHighestFirst()
    {
        UIManager.CreatePanel<WantedPanel>();
        GameHarness.StepUntil(() => false, 0.1);
        Assert.True(Sent(game, CustomHeader.CLIENT_CUSTOMMSG_OFFER_REWARD, "int 2"));
        // OFFER_REWARD_SC_OR_LIST: count, then uid, target, award, start, job, colour, sex, publisher; the role's own bounty is left out.
        Receive(CMsgHeader.CLIENT_MSG_WANTED, 1, 3,
            "w1", new Wide("A"), 100, 0L, 1, 1, 1, new Wide("Other"),
            "w2", new Wide("B"), 300, 0L, 1, 1, 1, new Wide("Other"),
            "w3", new Wide("C"), 900, 0L, 1, 1, 1, new Wide(ObjectManager.mRole.Name));
        Assert.Equal(new[] { "w2", "w1" }, ObjectManager.mRole.wantedItemList.ConvertAll(w => w.uID));
        UIManager.HidePanel(UIManager.GetPanelScript<WantedPanel>());
    }

    [Fact]
    public void SpyPanelAsksForTheSpyTaskAndWaitsForIt()
    {
        UIManager.CreatePanel<SpyPanel>();
        // CLIENT_QUEST_SUB_DETAIL_INFO_REQ (24) for QUEST_TYPE_SPY (6); the panel stays hidden until the answer.
        Assert.True(Sent(game, CustomHeader.CLIENT_CUSTOMMSG_QUEST_MSG, "int 24, int 6"));
        Assert.False(GameHarness.IsOpen<SpyPanel>());
        UIManager.HidePanel(UIManager.GetPanelScript<SpyPanel>());
    }

    [Fact]
    public void EscortPanelAsksForTheEscortData()
    {
        UIManager.CreatePanel<EscortPanel>();
        Assert.True(Sent(game, CustomHeader.CLIENT_CUSTOMMSG_ESCORT, "int 1, string \"\""));
        UIManager.HidePanel(UIManager.GetPanelScript<EscortPanel>());
    }
}
