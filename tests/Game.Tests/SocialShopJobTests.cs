// The social jobs and the shop, mall, auction and payment jobs through the
// game's own panels and handlers, on GameHarness. Payment: the billing stand-in never pays.
using System.Linq;
using Galletro.Client.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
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
    public void SnatchTreasureDrawsAfterItsEffectAndShowsThePrize()
    {
        const string Panel = UI + "WonderfulActivityPanel/";
        GameHarness.Click(UI + "PlayerMainPanel/wonderfulBtn");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<WonderfulActivityPanel>(), 3, 5));
        // The default world's wonderful-activity list comes; the snatch tab is the panel's own.
        Transform tabs = GameHarness.Find(Panel + "TabGrid").transform;
        Assert.True(GameHarness.StepUntil(() => tabs.Cast<Transform>().Any(t => t.gameObject.activeSelf && t.gameObject.FindChild<Text>("Text").text == "Wonder_Level"), 3, 5));
        GameObject tab = tabs.Cast<Transform>().Select(t => t.gameObject)
            .First(t => t.activeSelf && t.FindChild<Text>("Text").text == "PlayerMainPanel_SnatchTresure");
        ExecuteEvents.Execute(tab, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        Assert.True(GameHarness.Find(Panel + "SnatchTresureMiddle").activeSelf);
        // snatchtresure rows: gold draws (type 1) on the left, jade draws (type 2) on the right.
        Assert.Equal("20", GameHarness.TextAt(Panel + "Bottom/Left/OneBtn/Cost"));
        Assert.Equal("450", GameHarness.TextAt(Panel + "Bottom/Right/TenBtn/Cost"));
        // Ten gold draws cost 180 of the role's 100 gold: the recharge page opens instead (shown once the mall answers).
        GameHarness.Click(Panel + "Bottom/Left/TenBtn");
        Assert.True(GameHarness.StepUntil(() => UIManager.HasPanel<PayShoppingPanel>(), 3, 5));
        ShopPvpJobTests.MallShown();
        GameHarness.Click(UI + "PayShoppingPanel/BG/BGItem1/ClosedBtn");
        Assert.True(Closed<PayShoppingPanel>());
        // The left's daily free draw: its model plays 3.5 s, then the draw goes out (and no ten draw did).
        JobWire.Sends("CLIENT_CUSTOMMSG_SNATCH_TREASURE(276) [int 1, int 1]", () => GameHarness.Click(Panel + "Bottom/Left/OneBtn"));
        Assert.DoesNotContain(GameHarness.Shared.ServerLog, l => l.Contains("SNATCH_TREASURE(276) [int 2"));
        // The world's prize (result 0, items) shows.
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<LuckyRewardPanel>(), 3, 5));
        GameHarness.Click(UI + "LuckyRewardPanel/AllPanel/CloseButton");
        Assert.True(Closed<LuckyRewardPanel>());
        GameHarness.Click(Panel + "CloseBtn");
        Assert.True(Closed<WonderfulActivityPanel>());
    }
}
