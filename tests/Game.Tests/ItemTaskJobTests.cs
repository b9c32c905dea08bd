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
    public void TitleIsWornAndTakenOff()
    {
        MessageHandler.OnLogicDressTitle(7);
        Assert.True(Sent(game, CustomHeader.CLIENT_CUSTOMMSG_TITLE, "int 1, int 7"));
        MessageHandler.OnLogicUnDressTitle(7);
        Assert.True(Sent(game, CustomHeader.CLIENT_CUSTOMMSG_TITLE, "int 2, int 7"));
    }

    [Fact]
    public void FashionIsUnlockedAndWorn()
    {
        MessageHandler.OnLogicUnLockFashion("F1");
        Assert.True(Sent(game, CustomHeader.CLIENT_CUSTOMMSG_FASHION, "int 1, string \"F1\""));
        MessageHandler.OnLogicEquipFashion("F1");
        Assert.True(Sent(game, CustomHeader.CLIENT_CUSTOMMSG_FASHION, "int 2, string \"F1\""));
    }

    [Fact]
    public void CurrencyExchangeIsAskedAndItsSuccessReported()
    {
        MessageHandler.OnLogicExchange(3, 5);
        Assert.True(Sent(game, CustomHeader.CLIENT_CUSTOMMSG_EXCHANGE_CAPITAL, "int 3, int 5"));
        int source = 0, target = 0;
        UserDelegate.OnCallBack done = args => { source = (int)args[0]; target = (int)args[1]; };
        MessageHandler.onExchangeSuccess.AppendCalls(done);
        Receive(CMsgHeader.CLIENT_MSG_EXCHANG_SUCCESS, 1, 2);
        MessageHandler.onExchangeSuccess.RemoveCalls(done);
        Assert.Equal((1, 2), (source, target));
    }

    [Fact]
    public void DailyTaskTipOnTheHudAcceptsTheDailyTask()
    {
        PlayerMainPanel hud = UIManager.GetPanelScript<PlayerMainPanel>();
        Click(hud.gameObject.FindChild<Button>("DailyTaskTip"));
        Assert.True(Sent(game, CustomHeader.CLIENT_CUSTOMMSG_QUEST_MSG, "int 1, int 2"));
    }
}
