// The seven-day goals and charge tabs and the HUD's limited gift the user's way: the HUD button, the
// panel's own buttons, the request in the server's log and the default world's answer on the panel, on GameHarness.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection(GameHarness.Collection)]
public class SevenDayGiftJobTests
{
    const string UI = "UIRoot/UICamera/";
    const string Seven = UI + "SevenDayAwardPanel/BG/";
    readonly GameHarness game = GameHarness.Shared;

    public SevenDayGiftJobTests() { game.CreateRoleAndEnter("Seven"); }

    /// <summary>The path of this object from its root (the rows' pooled copies are numbered, so it is unique).</summary>
    static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

    static string[] Rows(string path) => GameHarness.Find(path).transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(PathOf).ToArray();

    /// <summary>Steps until a floating system text with this key shows.</summary>
    static bool Shows(string key)
        => GameHarness.StepUntil(() => UIManager.GetPanelScript<SystemText>().GetComponentsInChildren<Text>().Any(t => t.text == key), 2, 5);

    /// <summary>Clicks the button and steps until the panel is open.</summary>
    static void Opens<T>(string button) where T : PanelLogic
    {
        GameHarness.Click(button);
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<T>(), 2, 5), typeof(T) + " open");
    }

    [Fact]
    public void SevenDayGoalsGoToTheirPanelsAndTheChargeTabsClaimAndBuy()
    {
        Opens<SevenDayAwardPanel>(UI + "PlayerMainPanel/SevenDay");
        // Day 1's goals (power, activity, task) go where their _Param says; the task goal needs level 17 (FuncType 25).
        string[] goals = Rows(Seven + "SevenDayMiddle/prefabContainer");
        Opens<PromotePowerPanel>(goals[1] + "/goBtn");
        GameHarness.Click(UI + "PromotePowerPanel/closeBtn");
        Opens<ActivityPanel>(goals[2] + "/goBtn");
        GameHarness.Click(UI + "ActivityPanel/ClosedBtn");
        GameHarness.Click(goals[3] + "/goBtn");
        Assert.True(Shows("SystemPrompt_FuncLock"));
        Assert.True(GameHarness.IsOpen<SevenDayAwardPanel>());
        // Tab04: today's pay (DailyPay 10) reaches the first charge tier (6), not the second (30).
        GameHarness.Click(Seven + "Root/RightTab/TabGrid/Tab04");
        string[] charges = Rows(Seven + "SevenDayCharge/Top/DailyCharge/DailyItemGroup");
        Assert.Equal(2, charges.Length);
        Assert.True(GameHarness.Find(charges[1] + "/root/Btns/UnComplete").activeSelf);
        JobWire.Sends("CLIENT_CUSTOMMSG_SEVEN_DAILY_CHARGE(289) [int 1, int 1]", () => GameHarness.Click(charges[0] + "/root/Btns/GetBtn"));
        // The default world sets tier 1 claimed (SevenDailyChargeFlag bit 0).
        Assert.True(GameHarness.StepUntil(() => GameHarness.Find(charges[0] + "/root/Btns/Completed").activeSelf, 2, 5));
        // The gifts (seven_daily_gift_rec: one of tier 1 left, none of tier 2): the first is bought for 30 gold.
        string[] gifts = Rows(Seven + "SevenDayCharge/Bottom/DailyGift/DailyGiftGroup");
        Assert.Equal(2, gifts.Length);
        Opens<SystemPrompt>(gifts[0] + "/root/Btns/GetBtn");
        JobWire.Sends("CLIENT_CUSTOMMSG_SEVEN_DAILY_CHARGE(289) [int 3, int 1]", () => GameHarness.Click(UI + "SystemPrompt/sure"));
        // The default world takes the bought one off (seven_daily_gift_rec: 0 left of 1), so it is not sold again.
        Assert.True(GameHarness.StepUntil(() => GameHarness.TextAt(gifts[0] + "/root/Text/Count") == "01", 2, 5));
        int before = game.ServerLog.Count;
        GameHarness.Click(gifts[0] + "/root/Btns/GetBtn");
        Assert.True(Shows("EM_DAILY_CHARGE_LACK_TIMES"));
        GameHarness.Click(gifts[1] + "/root/Btns/GetBtn");
        Assert.True(Shows("EM_DAILY_CHARGE_LACK_TIMES"));
        Assert.False(GameHarness.IsOpen<SystemPrompt>());
        Assert.DoesNotContain(game.ServerLog.Skip(before), l => l.Contains("SEVEN_DAILY_CHARGE(289) [int 3"));
        // Tab05: one day topped up (SevenConChargeProFalg 1) reaches the day-1 tier, not those of days 3 and 7.
        GameHarness.Click(Seven + "Root/RightTab/TabGrid/Tab05");
        string[] tiers = Rows(Seven + "SevenDayCon/Middle/ContinuousCharge/ContinuousItemGroup");
        Assert.Equal(new[] { true, false, false }, tiers.Select(t => GameHarness.Find(t + "/root/Btns/GetBtn").activeSelf));
        JobWire.Sends("CLIENT_CUSTOMMSG_SEVEN_DAILY_CHARGE(289) [int 2, int 1]", () => GameHarness.Click(tiers[0] + "/root/Btns/GetBtn"));
        // The default world sets the day-1 tier claimed (SevenConChargeGetFalg bit 0).
        Assert.True(GameHarness.StepUntil(() => GameHarness.Find(tiers[0] + "/root/Btns/Completed").activeSelf, 2, 5));
        GameHarness.Click(Seven + "Root/CloseBtn");
        Assert.True(GameHarness.StepUntil(() => !GameHarness.IsOpen<SevenDayAwardPanel>(), 2, 5));
    }

    [Fact]
    public void LimitedGiftListsTheDaysGiftsBuysOneAndSendsTheTooDearToRecharge()
    {
        // The world told the day (1) and the time left at Ready; PlayerGlobalFlag bits 3 and 4: gifts 1 and 2 still on sale.
        long flag = 0;
        ObjectManager.mRole.mDataObject.QueryPropInt64("PlayerGlobalFlag", ref flag);
        WorldJobTests.ReceiveProps(game, ("PlayerGlobalFlag", 24));
        Opens<TimeLimitGiftPanel>(UI + "PlayerMainPanel/LimitGift");
        string[] gifts = Rows(UI + "TimeLimitGiftPanel/Content");
        Assert.Equal(new[] { "30", "300", "50" }, gifts.Select(g => GameHarness.TextAt(g + "/Cost")));
        Assert.Equal(new[] { false, false, true }, gifts.Select(g => GameHarness.Find(g + "/HaveBuyGiftBtn").activeSelf));
        // Gift 1 for 30 of the role's 100 gold; the default world answers the purchase and the gift shows bought.
        Opens<SystemPrompt>(gifts[0] + "/BuyGiftBtn");
        JobWire.Sends("CLIENT_CUSTOMMSG_LIMIT_GIFT(287) [int 1, int 1, int 1]", () => GameHarness.Click(UI + "SystemPrompt/sure"));
        Assert.True(GameHarness.StepUntil(() => GameHarness.Find(gifts[0] + "/HaveBuyGiftBtn").activeSelf, 2, 5));
        // Gift 2 costs 300: nothing is sent, the recharge page opens instead.
        int before = game.ServerLog.Count;
        Opens<SystemPrompt>(gifts[1] + "/BuyGiftBtn");
        Opens<PayShoppingPanel>(UI + "SystemPrompt/sure");
        GameHarness.StepUntil(() => false, 0.3, 5); // the page selects its first list after 0.1 s
        Assert.DoesNotContain(game.ServerLog.Skip(before), l => l.Contains("LIMIT_GIFT(287)"));
        GameHarness.Click(UI + "PayShoppingPanel/BG/BGItem1/ClosedBtn");
        GameHarness.Click(UI + "TimeLimitGiftPanel/CloseBtn");
        Assert.True(GameHarness.StepUntil(() => !GameHarness.IsOpen<TimeLimitGiftPanel>() && !GameHarness.IsOpen<PayShoppingPanel>(), 2, 5));
        WorldJobTests.ReceiveProps(game, ("PlayerGlobalFlag", flag));
    }
}
