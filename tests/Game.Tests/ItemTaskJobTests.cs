// The character, bag, item, equipment and task jobs through the game's own panels and handlers, on GameHarness.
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
}
