// The social jobs (JOBS.md 3.6) and the shop, mall, auction and payment jobs (3.7) through the
// game's own panels and handlers, on GameHarness. Payment: the billing stand-in never pays.
using System.Linq;
using Galletro.Client.Core;
using Xunit;

[Collection(GameHarness.Collection)]
public class SocialShopJobTests
{
    const string UI = "UIRoot/UICamera/";

    public SocialShopJobTests() { GameHarness.Shared.CreateRoleAndEnter("Social"); }

    static bool Closed<T>() where T : PanelLogic => GameHarness.StepUntil(() => !GameHarness.IsOpen<T>(), 2);

    // ---- 3.6 Social ----

    [Fact]
    public void SwornRequestIsAnsweredFromThePrompt()
    {
        // Another player's request opens a prompt; accepting replies 1 with their name.
        JobWire.Feed(CMsgHeader.CLIENT_MSG_CLIENT_SWORN, 1, "Bai");
        Assert.True(GameHarness.IsOpen<SystemPrompt>());
        JobWire.Sends("CLIENT_CUSTOMMSG_FRIEND(202) [int 20, widestr \"Bai\", int 1]", () => GameHarness.Click(UI + "SystemPrompt/sure"));
        Assert.True(Closed<SystemPrompt>());
    }

    // ---- 3.7 Shop, mall, auction, payment ----

    [Fact]
    public void SnatchDrawGoesToTheServer()
    {
        JobWire.Sends("CLIENT_CUSTOMMSG_SNATCH_TREASURE(276) [int 1, int 3]", () => MessageHandler.SnatchTreasureOne(3));
    }
}
