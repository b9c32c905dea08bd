// The shop, mall, pay (unpaid), auction, lottery and PvP jobs the user's way: the HUD's
// buttons and the panels' own buttons and fields, on GameHarness. The billing stand-in answers unpaid.
using System.Linq;
using Galletro.Client.Core;
using Galletro.Client.Logic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection(GameHarness.Collection)]
public class ShopPvpJobTests
{
    const string HUD = "UIRoot/UICamera/PlayerMainPanel/";
    const string UI = "UIRoot/UICamera/";

    public ShopPvpJobTests() { GameHarness.Shared.CreateRoleAndEnter("ShopPv"); }

    /// <summary>Shows or hides the HUD's function panel (its head button; the panel slides for a moment).</summary>
    static void FunctionMenu(bool open)
    {
        if (GameHarness.Find(HUD + "RootNode/FunctionPanel/Mid").activeSelf != open) GameHarness.Click(HUD + "HideNode/headbg");
        GameHarness.StepUntil(() => false, 0.7);
    }

    /// <summary>A paid button the role can't afford: its click sends no `request` and the mall opens on its recharge tab
    /// (shown once the world answers its list query); the page is closed again.</summary>
    static void RefusedForGold(string request, string button)
    {
        int Sent() => GameHarness.Shared.ServerLog.Count(l => l.Contains(request));
        int sent = Sent();
        GameHarness.Click(button);
        MallShown();
        Assert.True(GameHarness.Find(UI + "PayShoppingPanel/BG/CharacterBottom/RechargeTab/Select").activeSelf);
        Assert.Equal(sent, Sent());
        if (GameHarness.IsOpen<PayShoppingPanel>())
            GameHarness.Click(UI + "PayShoppingPanel/BG/BGItem1/ClosedBtn");
    }

    static int Refused() => GameHarness.Shared.ServerLog.Count(l => l.Contains("[pay] -> refused"));

    /// <summary>An order's pay answered unpaid (OnPayResult): the billing stand-in refused one more pay check, the buying
    /// count-down is gone and the loading overlay hidden.</summary>
    static void PaidNot(int refused)
    {
        Assert.True(GameHarness.StepUntil(() => Refused() == refused + 1, 3, 5));
        GameHarness.StepUntil(() => false, 0.5, 5);
        Assert.False(TimerManager.IsHaveTimer("BuyingTimerCountDown"));
        Assert.False(GameHarness.IsOpen<UILoadingPanel>());
    }

    /// <summary>The mall page once the world has answered its list query (SHOP 2: two goods, Item9201 for 40 and
    /// Item9202 for 500 gold; the commerce prices came at entry, world.json's onReady).</summary>
    internal static void MallShown()
    {
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<PayShoppingPanel>()
            && GameHarness.Find(UI + "PayShoppingPanel/BG/MainBG/ShopMiddle/Bottom/Mid/Scroll View/Viewport/Content").transform.childCount > 0, 3, 5));
        // Its commerce part picks its first entry 0.1 s later.
        GameHarness.StepUntil(() => false, 0.3, 5);
    }

    [Fact]
    public void NpcShopListsTheGoodsAndBuysTwoButNotBeyondTheMoney()
    {
        const string Shop = UI + "ShopPanel/closeBtn/BGRoot/";
        FunctionMenu(true);
        Assert.True(Job.Sends(() => GameHarness.Click(HUD + "RootNode/FunctionPanel/Mid/2/shopping"), "CLIENT_CUSTOMMSG_SHOP_MANAGER(105) [int 3, int 1]"));
        // The world's coin shop goods (world.json "replies"): Item9201 for 300 and Item9202 for 20000 copper, 5 each.
        Transform content = UIManager.GetPanelScript<ShopPanel>().gameObject.FindChild<ScrollRect>("closeBtn/BGRoot/Mid/Scroll View").content;
        Assert.True(GameHarness.StepUntil(() => content.childCount == 2, 3, 5));
        Assert.Equal("300", content.GetChild(0).gameObject.FindChild<Text>("Consume/Num").text);
        Assert.Equal("5", content.GetChild(0).gameObject.FindChild<Text>("texLimit").text);
        // The first good is selected: two of it cost 600 of the role's 10000 copper.
        GameHarness.Click(Shop + "Right/Panel/Mid/Num/btnAddCount");
        Assert.Equal("600", GameHarness.TextAt(Shop + "Right/Panel/Mid/Need/textTotalCostNum"));
        Assert.True(Job.Sends(() => GameHarness.Click(Shop + "Right/Panel/btnBuy"), "CLIENT_CUSTOMMSG_SHOP_MANAGER(105) [int 2, int 1, int 0, int 2]"));
        // The world's buy result: 9400 copper left, 3 of the first good left, its cell updated in place (still one item icon).
        Assert.True(GameHarness.StepUntil(() => content.GetChild(0).gameObject.FindChild<Text>("texLimit").text == "3", 3, 5));
        Assert.Equal("9400", GameHarness.TextAt(Shop + "Right/Panel/Mid/Have/textMineNum"));
        Assert.Single(content.GetChild(0).gameObject.FindChild("ItemPoint").GetComponentsInChildren<NormalItem>());
        // The second costs 20000: no request goes out.
        int sent = GameHarness.Shared.ServerLog.Count(l => l.Contains("CLIENT_CUSTOMMSG_SHOP_MANAGER(105) [int 2"));
        ExecuteClick(content.GetChild(1).gameObject.FindChild("Btn"));
        GameHarness.Click(Shop + "Right/Panel/btnBuy");
        GameHarness.StepUntil(() => false, 0.3, 5);
        Assert.Equal(sent, GameHarness.Shared.ServerLog.Count(l => l.Contains("CLIENT_CUSTOMMSG_SHOP_MANAGER(105) [int 2")));
        Assert.True(GameHarness.IsOpen<ExchangePanel>());
        Job.Close<ExchangePanel>();
        Job.Close<ShopPanel>();
        FunctionMenu(false);
    }

    [Fact]
    public void MallBuysWithGoldAndShortOfGoldGoesToRechargeWhoseOrderIsNeverPaid()
    {
        Assert.True(Job.Sends(() => GameHarness.Click(HUD + "Mall"), "CLIENT_CUSTOMMSG_SHOP(1002) [int 2, int64"));
        MallShown();
        const string Mall = UI + "PayShoppingPanel/BG/MainBG/ShopMiddle/Bottom/";
        Transform dear = Cell(Mall + "Mid/Scroll View/Viewport/Content", "PayBuyBtn/NewPrice", "500");
        // The first good (40) is selected: bought with gold.
        Assert.True(Job.Sends(() => GameHarness.Click(Mall + "Right/ItemDetail/NormalPanel/ShopBuyBtn"), "CLIENT_CUSTOMMSG_SHOP(1002) [int 3, string \"Item9201\", int 1]"));
        // The world's buy result: one more sold, 9 of its 10 left.
        Assert.True(GameHarness.StepUntil(() => GameHarness.TextAt(Mall + "Right/ItemDetail/NormalPanel/CanSellText") == "<color=#258838>9</color>10", 3, 5));
        // Bought again: its row keeps one item icon.
        Assert.True(Job.Sends(() => GameHarness.Click(Mall + "Right/ItemDetail/NormalPanel/ShopBuyBtn"), "CLIENT_CUSTOMMSG_SHOP(1002) [int 3, string \"Item9201\", int 1]"));
        Assert.True(GameHarness.StepUntil(() => GameHarness.TextAt(Mall + "Right/ItemDetail/NormalPanel/CanSellText") == "<color=#258838>8</color>10", 3, 5));
        Assert.Single(GameHarness.Find(Mall + "Mid/Scroll View/Viewport/Content").transform.GetChild(0).gameObject.FindChild("ItemPoint").GetComponentsInChildren<NormalItem>());
        // The second costs 500 of the role's 100 gold: no request; the panel turns to its recharge tab.
        int sent = GameHarness.Shared.ServerLog.Count(l => l.Contains("CLIENT_CUSTOMMSG_SHOP(1002) [int 3"));
        // Picked as a fashion (a 7xx item type) it shows the fashion part with its own price, not the first good's.
        ItemInfo second = UtilsProp.GetItemInfo("Item9202");
        second.iItemType = 701;
        ExecuteClick(dear.gameObject.FindChild("Button"));
        second.iItemType = 301;
        Assert.Equal(LabelTool.RedString("500"), GameHarness.TextAt(Mall + "Right/ItemDetail/FashionPanel/TotalPrice/Coin/TotlePriceText"));
        Assert.False(GameHarness.Find(Mall + "Right/ItemDetail/NormalPanel").activeSelf);
        ExecuteClick(dear.gameObject.FindChild("Button"));
        GameHarness.Click(Mall + "Right/ItemDetail/NormalPanel/ShopBuyBtn");
        Assert.True(GameHarness.Find(UI + "PayShoppingPanel/BG/CharacterBottom/RechargeTab/Select").activeInHierarchy);
        Assert.Equal(sent, GameHarness.Shared.ServerLog.Count(l => l.Contains("CLIENT_CUSTOMMSG_SHOP(1002) [int 3")));
        // Recharge lists the two gold products (cheapest first); the second is ordered.
        Transform gold300 = Cell(UI + "PayShoppingPanel/PayScrollView/Viewport/Content", "YuanBao/GoldNumTxt", "300");
        int refused = Refused();
        Assert.True(Job.Sends(() => ExecuteClick(gold300.gameObject.FindChild("RechargeBtn")), "CLIENT_CUSTOMMSG_SHOP(1002) [int 16, string \"pay_30\""));
        // The world's order (result 0, order id, product, attach, price) goes to the platform's
        // billing, whose stand-in answers unpaid: the pay check is refused, no delivery notice, nothing counts as bought.
        Assert.True(GameHarness.StepUntil(() => GameHarness.Shared.ServerLog.Any(l => l.Contains("-> Custom(56) CLIENT_MSG_BUY_PROP(") && l.Contains("T_pay_30")), 3, 5));
        PaidNot(refused);
        Assert.Equal(0, ObjectManager.mRole.payShopTotalList["pay_30"].curBuyNum);
        // Ordered again (the overlay is loaded now): until the order is answered, it counts down the gameconfig's BuyingCountDown.
        string buying = null;
        refused = Refused();
        Assert.True(Job.Sends(() => { ExecuteClick(gold300.gameObject.FindChild("RechargeBtn")); buying = GameHarness.TextAt(UI + "UILoadingPanel/Root/Text"); }, "[int 16, string \"pay_30\""));
        Assert.Equal("30", buying);
        PaidNot(refused);
        // Commerce: the first item of the prices' list is bought with trade silver.
        GameHarness.Click(UI + "PayShoppingPanel/BG/CharacterBottom/CommerceTab");
        GameHarness.StepUntil(() => false, 0.3, 5);
        Assert.True(Job.Sends(() => GameHarness.Click(UI + "PayShoppingPanel/CommerceMiddle/BuyBtn"), "CLIENT_CUSTOMMSG_SHOP(1002) [int 12, string \"Item9201\""));
        GameHarness.Click(UI + "PayShoppingPanel/BG/BGItem1/ClosedBtn");
        Assert.True(GameHarness.StepUntil(() => !GameHarness.IsOpen<PayShoppingPanel>(), 2));
    }

    [Fact]
    public void MonthCardIsOrderedUnpaidAndOnceHeldItsDailyAwardIsClaimed()
    {
        WorldJobTests.ReceiveProps(GameHarness.Shared, ("MonthCardEndDate", 0));
        // Without a card the auction house stays shut.
        GameHarness.Click(HUD + "auction");
        Assert.False(GameHarness.StepUntil(() => GameHarness.IsOpen<AuctionPanel>(), 0.3, 5));
        GameHarness.Click(HUD + "MonthCard");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<MonthCardPanel>(), 2, 5));
        int refused = Refused();
        Assert.True(Job.Sends(() => GameHarness.Click(UI + "MonthCardPanel/chargeBtn"), "CLIENT_CUSTOMMSG_SHOP(1002) [int 16, string \"card_month\""));
        // The billing stand-in answers unpaid: the pay check is refused and no card arrives.
        PaidNot(refused);
        Assert.False(CRoleObject.HaveMonthCard());
        // A card the server holds (its end date): the same button claims the day's award.
        WorldJobTests.ReceiveProps(GameHarness.Shared, ("MonthCardEndDate", 4102444800L));
        Assert.True(Job.Sends(() => GameHarness.Click(UI + "MonthCardPanel/chargeBtn"), "CLIENT_CUSTOMMSG_SHOP(1002) [int 10, int 2]"));
        GameHarness.Click(UI + "MonthCardPanel/CloseBtn");
        Assert.True(GameHarness.StepUntil(() => !GameHarness.IsOpen<MonthCardPanel>(), 2));
    }

    [Fact]
    public void AuctionSearchesBuysWatchesAndPutsABagItemOnSale()
    {
        const string Auction = UI + "AuctionPanel/";
        WorldJobTests.ReceiveProps(GameHarness.Shared, ("MonthCardEndDate", 4102444800L));
        Assert.True(Job.Sends(() => GameHarness.Click(HUD + "auction"), "CLIENT_CUSTOMMSG_AUCTION(269) [int 1, int 0, int64 0, int64 0]"));
        // The world's search result: 3 of Item9201 for 500 (id 77), 1 of Item9202 for 900 (id 78).
        Assert.True(GameHarness.StepUntil(() => GameHarness.Find(Auction + "Panels/Buy/List").transform.childCount == 2, 3, 5));
        GameHarness.Click(Auction + "Panels/Buy/List/Item1");
        Assert.True(Job.Sends(() => GameHarness.Click(Auction + "BuyConfirmPopup/BtnBuy"), "CLIENT_CUSTOMMSG_AUCTION(269) [int 2, int64 78, int 1]"));
        Assert.True(Job.Sends(() => GameHarness.Click(Auction + "BuyConfirmPopup/BtnFav"), "CLIENT_CUSTOMMSG_AUCTION(269) [int 6, int64 78]"));
        // The stall tab lists the bag's auctionable item (the world's 5 of Item9201, sold for 10 to 1000 each) and the
        // role's two goods on sale, as the world answers.
        Assert.True(Job.Sends(() => GameHarness.Click(Auction + "Tabs/Sell"), "CLIENT_CUSTOMMSG_AUCTION(269) [int 5]"));
        Assert.True(GameHarness.StepUntil(() => GameHarness.Find(Auction + "Panels/Sell/List").transform.childCount == 2, 3, 5));
        GameHarness.Click(Auction + "Panels/Sell/Bag/Item0");
        // A price under the row's least goes nowhere.
        int sent = GameHarness.Shared.ServerLog.Count(l => l.Contains("CLIENT_CUSTOMMSG_AUCTION(269) [int 3"));
        GameHarness.Type(Auction + "Panels/Sell/Price", "5");
        GameHarness.Click(Auction + "Panels/Sell/BtnPutOn");
        GameHarness.StepUntil(() => false, 0.3, 5);
        Assert.Equal(sent, GameHarness.Shared.ServerLog.Count(l => l.Contains("CLIENT_CUSTOMMSG_AUCTION(269) [int 3")));
        GameHarness.Type(Auction + "Panels/Sell/Price", "50");
        GameHarness.Type(Auction + "Panels/Sell/Num", "2");
        // Put in the stall's next free slot (2: the world's two goods hold 0 and 1); the world's result (0, put on) asks for the stall again.
        int Stalls() => GameHarness.Shared.ServerLog.Count(l => l.Contains("CLIENT_CUSTOMMSG_AUCTION(269) [int 5]"));
        int stalls = Stalls();
        Assert.True(Job.Sends(() => GameHarness.Click(Auction + "Panels/Sell/BtnPutOn"), "CLIENT_CUSTOMMSG_AUCTION(269) [int 3, int 2, string \"b20\", int 50, int 2]"));
        Assert.True(GameHarness.StepUntil(() => Stalls() > stalls, 3, 5));
        GameHarness.Click(Auction + "CloseBtn");
        Assert.True(GameHarness.StepUntil(() => !GameHarness.IsOpen<AuctionPanel>(), 2));
    }

    [Fact]
    public void MountRecruitDrawsAndShowsThePrizesButNotBeyondTheGold()
    {
        const string Recruit = UI + "MountRecruitPanel/Root/Main/Middle/";
        // The HUD shows the recruit button while the server has activity 28 open (then its dates).
        JobWire.Feed(CMsgHeader.CLIENT_MSH_QUERY_INFO, (int)MessageDefine.ServerToCustom.SC_DYNAMIC_ACT_OPEN_ACTIVITY, 28);
        JobWire.Feed(CMsgHeader.CLIENT_MSH_QUERY_INFO, (int)MessageDefine.ServerToCustom.SC_DYNAMIC_ACT_INFO, 28, 0, 0, 0, 1,
            WideStr.Make("Recruit"), WideStr.Make("Recruit_Desc"), 2026, 1, 1, 0, 0, 2027, 1, 1, 0, 0, WideStr.Make(""));
        Assert.True(Job.Sends(() => GameHarness.Click(HUD + "MountRecruit"), "CLIENT_CUSTOMMSG_PRIZE(112) [int 2, int 2]"));
        Assert.Equal("100", GameHarness.TextAt(Recruit + "NormalRecruitItem/OneBtn/Cost"));
        // One normal draw (100 copper).
        Assert.True(Job.Sends(() => GameHarness.Click(Recruit + "NormalRecruitItem/OneBtn"), "CLIENT_CUSTOMMSG_PRIZE(112) [int 1, int 1, int 1]"));
        // The world's draw: succeeded, normal, once, two prizes (id, count), no lucky ones.
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<PrizeAwardPanel>(), 3, 5));
        Job.Close<PrizeAwardPanel>();
        // One senior draw (50 of the role's 100 gold): two prizes.
        Assert.True(Job.Sends(() => GameHarness.Click(Recruit + "SeniorRecruitItem/OneBtn"), "CLIENT_CUSTOMMSG_PRIZE(112) [int 1, int 2, int 1]"));
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<PrizeAwardPanel>(), 3, 5));
        Job.Close<PrizeAwardPanel>();
        // Ten normal draws (copper): the world's ten prizes.
        Assert.True(Job.Sends(() => GameHarness.Click(Recruit + "NormalRecruitItem/TenBtn"), "CLIENT_CUSTOMMSG_PRIZE(112) [int 1, int 1, int 10]"));
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<PrizeAwardPanel>() && UIManager.GetPanelScript<PrizeAwardPanel>().GetComponentsInChildren<NormalItem>().Length == 10, 3, 5));
        Job.Close<PrizeAwardPanel>();
        // Ten senior draws cost 450 gold of the role's 100.
        RefusedForGold("CLIENT_CUSTOMMSG_PRIZE(112) [int 1, int 2", Recruit + "SeniorRecruitItem/TenBtn");
        GameHarness.Click(UI + "MountRecruitPanel/Root/Bg/CloseBtn");
        Assert.True(GameHarness.StepUntil(() => !GameHarness.IsOpen<MountRecruitPanel>(), 2));
    }

    [Fact]
    public void CampPanelCampBattleAndTheOfficialElectionApply()
    {
        const string Top = HUD + "RootNode/Root/RightTopPanel/HideRightTop/ActivityBtnContainer/GridLayerOut02/";
        Assert.True(Job.Sends(() => GameHarness.Click(HUD + "CampInfo"), "CLIENT_CUSTOMSG_NATION(509) [int 1]"));
        Assert.True(GameHarness.IsOpen<CampPanel>());
        // The battle history (win rate, then date, camp, result of each), told twice, shows its one row once.
        for (int n = 0; n < 2; n++) JobWire.Feed(CMsgHeader.CLIENT_MSG_CAMP_OUT_BATTEL, (int)MessageDefine.S2C_Bat_Sub_Msg.S2C_BAT_SUB_MSG_HISTORY, 0.5f, 1, "05-01", 1, 1);
        Assert.Single(UIManager.GetPanelScript<CampPanel>().GetComponentsInChildren<Transform>(true), t => t.name.StartsWith("ResultItem("));
        GameHarness.Click(UI + "CampPanel/MaskBG/Top/CloseBG/BtnClose");
        Assert.True(GameHarness.StepUntil(() => !GameHarness.IsOpen<CampPanel>(), 2));
        // The camp battle is announced (state: battle type 1, no pop-up, preparing, 600 s to go);
        // its HUD button asks first, then joins.
        Job.Receive(CMsgHeader.CLIENT_MSG_CAMP_OUT_BATTEL, (int)MessageDefine.S2C_Bat_Sub_Msg.S2C_BAT_SUB_MSG_STATE, 1, 0, (int)MessageDefine.BattleState.BATTLE_STATE_PREPARE, 600000);
        GameHarness.Click(Top + "CampBattle");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<SystemPrompt>(), 2, 5));
        Assert.True(Job.Sends(() => GameHarness.Click(UI + "SystemPrompt/sure"), "CLIENT_CUSTOMMSG_CAMP_BATTLE(208) [int 1]"));
        // The election is in its apply stage (state 2, as the world tells at entry): the HUD's button opens the election,
        // which asks for the role's own apply state (10).
        Assert.True(Job.Sends(() => GameHarness.Click(Top + "Selection"), "CLIENT_CUSTOMMSG_NATION_OFFICIAL_MODULE(232) [int 10]"));
        // The world: not yet applied (flag 1, state 0); applying costs 50 gold of the role's 100, asked first.
        Assert.True(GameHarness.StepUntil(() => GameHarness.TextAt(UI + "CampSelectionPanel/MaskBG/Buttom/ApplyBtn/Text") == "CampSelectionPanel_Apply", 3, 5));
        // It asks for the applicants too (1): the world lists Bai and Lan with their votes.
        Assert.True(GameHarness.StepUntil(() => UIManager.GetPanelScript<CampSelectionPanel>().GetComponentsInChildren<Text>().Where(t => t.name == "Name").Select(t => t.text).SequenceEqual(new[] { "Bai", "Lan" }), 3, 5));
        Assert.Equal("50", GameHarness.TextAt(UI + "CampSelectionPanel/MaskBG/Buttom/Coin/Text"));
        // A vote for Lan, asked first: the world answers Lan's new count (vote result 16), 13 (Bai keeps 30).
        GameHarness.Click(UI + "CampSelectionPanel/MaskBG/Buttom/Layer3/Scroll View/Viewport/Content/Prefab_CampBattleApplyer002/VoteBtn");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<SystemPrompt>(), 2, 5));
        Assert.True(Job.Sends(() => GameHarness.Click(UI + "SystemPrompt/sure"), "CLIENT_CUSTOMMSG_NATION_OFFICIAL_MODULE(232) [int " + (int)MessageDefine.CSNationOfficialModuleMsg.CS_NATION_OFFICIAL_MODULE_vote + ", widestr \"Lan\"]"));
        Assert.True(GameHarness.StepUntil(() => UIManager.GetPanelScript<CampSelectionPanel>().GetComponentsInChildren<Text>().Where(t => t.name == "VoteNum").Select(t => t.text).SequenceEqual(new[] { "30", "13" }), 3, 5));
        GameHarness.Click(UI + "CampSelectionPanel/MaskBG/Buttom/ApplyBtn");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<SystemPrompt>(), 2, 5));
        Assert.True(Job.Sends(() => GameHarness.Click(UI + "SystemPrompt/sure"), "CLIENT_CUSTOMMSG_NATION_OFFICIAL_MODULE(232) [int " + (int)MessageDefine.CSNationOfficialModuleMsg.CS_NATION_OFFICIAL_MODULE_apply + "]"));
        // The world: applied (result 0, then state 1); the button no longer applies.
        Assert.True(GameHarness.StepUntil(() => GameHarness.TextAt(UI + "CampSelectionPanel/MaskBG/Buttom/ApplyBtn/Text") == "CampSelectionPanel_HasApply", 3, 5));
        GameHarness.Click(UI + "CampSelectionPanel/MaskBG/Buttom/ApplyBtn");
        Assert.False(GameHarness.StepUntil(() => GameHarness.IsOpen<SystemPrompt>(), 0.3, 5));
        GameHarness.Click(UI + "CampSelectionPanel/MaskBG/Top/CloseBG/BtnClose");
        Assert.True(GameHarness.StepUntil(() => !GameHarness.IsOpen<CampSelectionPanel>(), 2));
    }

    [Fact]
    public void RevengeListsTheEnemiesWithTheirPowerAndShowsTheChosenOne()
    {
        const string Revenge = UI + "EnemyChallengePanel/";
        // The world's enemy list (enemy_rec): Foe1 (power 5000) and Foe2 (7000); the first is looked up on open.
        Assert.True(Job.Sends(() => GameHarness.Click(HUD + "enemyChallenge"), "CLIENT_CUSTOMMSG_SNS_DATA(14) [int 9, widestr \"Foe1\"]"));
        Transform group = UIManager.GetPanelScript<EnemyChallengePanel>().gameObject.FindChild<Transform>("EnemyGroup");
        var rows = group.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToDictionary(
            t => t.gameObject.FindChild<Text>("EnemyName").text, t => t);
        Assert.Equal("7000", rows["Foe2"].gameObject.FindChild<Text>("FightNum").text);
        Assert.Equal("5000", rows["Foe1"].gameObject.FindChild<Text>("FightNum").text);
        // The world answers with the foe's data: shown, the two models built (the picture untinted), the loading panel closed.
        bool Shown(string foe) => GameHarness.TextAt(Revenge + "EnemyMainName") == foe && !GameHarness.Find(UI + "UILoadingPanel").activeSelf
            && GameHarness.Find(Revenge + "RenderTex").GetComponent<RawImage>().color == Color.white;
        Assert.True(GameHarness.StepUntil(() => Shown("Foe1"), 3, 5));
        // The second foe chosen: its data replaces the first's and the models are built again.
        Assert.True(Job.Sends(() => ExecuteClick(rows["Foe2"].gameObject), "CLIENT_CUSTOMMSG_SNS_DATA(14) [int 9, widestr \"Foe2\"]"));
        Assert.True(GameHarness.StepUntil(() => Shown("Foe2"), 3, 5));
        Assert.Equal("7000", GameHarness.TextAt(Revenge + "EnemyMainFightNum"));
        // The foe already shown, chosen again, is not asked for.
        int asked = GameHarness.Shared.ServerLog.Count(l => l.Contains("SNS_DATA(14) [int 9"));
        ExecuteClick(rows["Foe2"].gameObject);
        GameHarness.StepUntil(() => false, 0.3, 5);
        Assert.Equal(asked, GameHarness.Shared.ServerLog.Count(l => l.Contains("SNS_DATA(14) [int 9")));
        GameHarness.Click(Revenge + "CloseBtn");
        Assert.True(GameHarness.StepUntil(() => !GameHarness.IsOpen<EnemyChallengePanel>(), 2));
    }

    [Fact]
    public void DuelIsAskedOfTheOtherPlayerChosenOnTheHud()
    {
        // The other player the world puts in view. A touch on it (SelectPlayerBehavior: a raycast,
        // which the stand-in's physics cannot hit) hands the HUD its selection.
        CGameObject other = ObjectManager.FindObjectByName("Other1");
        Assert.NotNull(other);
        ObjectManager.mRole.mPlayerMainPanel.ShowSelectUI(new[] { other, null });
        GameHarness.Click(HUD + "RootNode/Root/Center/SelectPlayer/selectBg");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<SystemBtnList>(), 2, 5));
        Transform duel = GameHarness.Find(UI + "SystemBtnList/Root/BG/Grid").transform.Cast<Transform>()
            .First(b => b.gameObject.FindChild<Text>("Text").text == "CompetitionPanel_PVP");
        Assert.True(Job.Sends(() => ExecuteClick(duel.gameObject), "CLIENT_CUSTOMMSG_INFORMAL_PVP(281) [int 1, widestr \"Other1\"]"));
        Job.Close<SystemBtnList>();
        // Chosen again, the player's data is looked at: the world answers with it (level 10, power 500).
        ObjectManager.mRole.mPlayerMainPanel.ShowSelectUI(new[] { other, null });
        GameHarness.Click(HUD + "RootNode/Root/Center/SelectPlayer/selectBg");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<SystemBtnList>(), 2, 5));
        Transform look = GameHarness.Find(UI + "SystemBtnList/Root/BG/Grid").transform.Cast<Transform>()
            .First(b => b.gameObject.FindChild<Text>("Text").text == "GuildInfoPanel_MemberSee");
        Assert.True(Job.Sends(() => ExecuteClick(look.gameObject), "CLIENT_CUSTOMMSG_SNS_DATA(14) [int 9, widestr \"Other1\"]"));
        GameObject third = UIManager.GetPanelScript<ThirdRolePanel>().gameObject;
        Assert.True(GameHarness.StepUntil(() => third.FindChild<Text>("Name").text == "Other1", 3, 5));
        Assert.Equal("500", third.FindChild<Text>("FightNum").text);
        GameHarness.Click(UI + "ThirdRolePanel/backBtn");
        Assert.True(GameHarness.StepUntil(() => !GameHarness.IsOpen<ThirdRolePanel>(), 2));
    }

    [Fact]
    public void FirstPayShowsItsAwardsSendsTheUnpaidToRechargeAndClaimsOncePaid()
    {
        // Not yet paid (PlayerGlobalFlag bit 1 clear): the HUD's mark button shows the first-pay
        // awards, the job's mark first, and its button goes to recharge.
        WorldJobTests.ReceiveProps(GameHarness.Shared, ("PlayerGlobalFlag", 0));
        // A role without a mark (the default world's role wears one).
        string mark = ObjectManager.mRole.activeMarkID;
        GrowthMountJobTests.ReceiveRoleProps("{\"ActiveMarker\": \"\"}");
        GameHarness.Click(HUD + "mark");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<FirstPayPanel>(), 2, 5));
        string First = UI + UIManager.GetPanelScript<FirstPayPanel>().gameObject.name + "/";
        Assert.Single(GameHarness.Find(First + "MarkerAward").GetComponentsInChildren<NormalItem>());
        Assert.Equal(2, GameHarness.Find(First + "AwardContent").GetComponentsInChildren<NormalItem>().Length);
        Assert.True(Job.Sends(() => GameHarness.Click(First + "RechargeBtn"), "CLIENT_CUSTOMMSG_SHOP(1002) [int 2, int64"));
        Assert.False(GameHarness.Shared.ServerLog.Any(l => l.Contains("CLIENT_CUSTOMMSG_SHOP(1002) [int 7]")));
        MallShown();
        GameHarness.Click(UI + "PayShoppingPanel/BG/BGItem1/ClosedBtn");
        Assert.True(GameHarness.StepUntil(() => !GameHarness.IsOpen<PayShoppingPanel>(), 2));
        // Paid (the server sets bit 1): the same button claims the awards.
        WorldJobTests.ReceiveProps(GameHarness.Shared, ("PlayerGlobalFlag", 1));
        GameHarness.Click(HUD + "mark");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<FirstPayPanel>(), 2, 5));
        Assert.True(Job.Sends(() => GameHarness.Click(First + "RechargeBtn"), "CLIENT_CUSTOMMSG_SHOP(1002) [int 7]"));
        GrowthMountJobTests.ReceiveRoleProps("{\"ActiveMarker\": \"" + mark + "\"}");
    }

    [Fact]
    public void ArenaOpensFromItsTaskLinkAndShowsTheRank()
    {
        // The daily task 3001 (arena challenge, the world's QuestRecord) goes to the arena.
        GameHarness.Click(UI + "PlayerMainPanel/task");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<TaskPanel>(), 2, 5));
        // Opening selects the main tasks a frame later (FistComeSelect).
        GameHarness.StepUntil(() => false, 0.3, 2);
        GameHarness.Click(UI + "TaskPanel/ActivityBtn");
        Assert.Equal("Task3001_Title", GameHarness.TextAt(UI + "TaskPanel/SelectedTaskTitle"));
        Assert.True(Job.Sends(() => GameHarness.Click(UI + "TaskPanel/GotoBtn"), "CLIENT_CUSTOMMSG_ARENA_MSG(901) [int 2]"));
        Assert.True(GameHarness.IsOpen<ArenaPanel>());
        Assert.Contains(GameHarness.Shared.ServerLog, l => l.Contains("CLIENT_CUSTOMMSG_ARENA_MSG(901) [int 1]"));
        // The world's answers: the role's rank 57, and three rivals (Bai 10, Lan 20, Mei 30), their models loaded.
        const string Infos = UI + "ArenaPanel/AllPanel/Root/Mid/Infos/";
        Assert.True(GameHarness.StepUntil(() => GameHarness.TextAt(Infos + "3/NameLab") == "Mei"
            && GameHarness.Find(UI + "ArenaPanel/AllPanel/Root/Mid/RenderTex").GetComponent<RawImage>().color == Color.white, 3, 5));
        Assert.Equal("57", GameHarness.TextAt(UI + "ArenaPanel/AllPanel/Side/Right/MineRanking/MineRankingValueLab"));
        Assert.Equal(new[] { "Bai", "Lan", "Mei" }, new[] { 1, 2, 3 }.Select(i => GameHarness.TextAt(Infos + i + "/NameLab")));
        Assert.Equal("20", GameHarness.TextAt(Infos + "2/Ranking/RankingLab"));
        // Refreshed once; a second click within its 3 s asks nothing.
        int Asked() => GameHarness.Shared.ServerLog.Count(l => l.Contains("CLIENT_CUSTOMMSG_ARENA_MSG(901) [int 2]"));
        int asked = Asked();
        GameHarness.Click(UI + "ArenaPanel/AllPanel/Side/Right/RefreshBtn");
        GameHarness.Click(UI + "ArenaPanel/AllPanel/Side/Right/RefreshBtn");
        GameHarness.StepUntil(() => false, 0.5, 5);
        Assert.Equal(asked + 1, Asked());
        GameHarness.Click(UI + "ArenaPanel/AllPanel/Root/Top/ClosedBtn");
        Assert.True(GameHarness.StepUntil(() => !GameHarness.IsOpen<ArenaPanel>(), 2));
        Job.Close<TaskPanel>();
    }

    [Fact]
    public void WishDrawsFromItsPoolOnTheLimitedActivitiesTabButNotTenBeyondTheGold()
    {
        const string Limit = UI + "LimitActivityPanel/";
        GameHarness.Click(HUD + "limitBtn");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<LimitActivityPanel>(), 3, 5));
        // The default world's limited activities (belong type 1) hold the wish (17).
        Transform tabs = GameHarness.Find(Limit + "TabGrid").transform;
        System.Func<GameObject> wish = () => tabs.Cast<Transform>().Select(t => t.gameObject).SingleOrDefault(t => t.activeSelf && t.FindChild<Text>("Text").text == "Limit_Wish");
        Assert.True(GameHarness.StepUntil(() => wish() != null, 3, 5));
        GameObject wishTab = wish();
        // The wish tab asks for the wish's state; the world's (one free draw left, 10 wish points) asks for the pool.
        int pools = GameHarness.Shared.ServerLog.Count(l => l.Contains("CLIENT_CUSTOMMSG_ACT_WISH(275) [int 2]"));
        Assert.True(Job.Sends(() => ExecuteClick(wishTab), "CLIENT_CUSTOMMSG_ACT_WISH(275) [int 0]"));
        Assert.True(GameHarness.StepUntil(() => GameHarness.Shared.ServerLog.Count(l => l.Contains("CLIENT_CUSTOMMSG_ACT_WISH(275) [int 2]")) > pools, 3, 5));
        // The world's pool: 20 gold a draw, two prizes ("item:count", level, slot).
        Assert.True(GameHarness.StepUntil(() => GameHarness.TextAt(Limit + "OnceWish/Cost") == "20", 3, 5));
        Assert.Equal("WishPanel_Free", GameHarness.TextAt(Limit + "OneBtn/Text"));
        Assert.Equal("10", GameHarness.TextAt(Limit + "TotalScore/Num"));
        Assert.Equal("200", GameHarness.TextAt(Limit + "TenWish/Cost"));
        Assert.Equal("2", GameHarness.TextAt(Limit + "SelectedItems/Item02/Num"));
        // The free draw; the world's prize (draws left, prizes, points won) shows once the pointer stops.
        Assert.True(Job.Sends(() => GameHarness.Click(Limit + "OneBtn"), "CLIENT_CUSTOMMSG_ACT_WISH(275) [int 1, int 0]"));
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<LuckyRewardPanel>(), 5, 5));
        const string Reward = UI + "LuckyRewardPanel/AllPanel/";
        Assert.Equal("5", GameHarness.Find(Reward + "RewardPanel/BasicItemPoint").GetComponentInChildren<NormalItem>().gameObject.FindChild<Text>("ItemCount").text);
        Assert.Equal("2", GameHarness.Find(Reward + "RewardPanel/ItemPoint").GetComponentInChildren<NormalItem>().gameObject.FindChild<Text>("ItemCount").text);
        Assert.Equal("WishPanel_OneBuy", GameHarness.TextAt(Limit + "OneBtn/Text"));
        System.Func<int> effects = () => GameHarness.Find(Reward + "RewardPanel/ItemPoint").GetComponentsInChildren<Transform>().Count(t => t.name.StartsWith("Prefab_LuckyEffItem"));
        Assert.Equal(1, effects());
        GameHarness.Click(Reward + "CloseButton");
        Assert.True(GameHarness.StepUntil(() => !GameHarness.IsOpen<LuckyRewardPanel>(), 2));
        // A second draw (20 of the role's 100 gold) shows the prize on the reused item with one effect, as the first did.
        Assert.True(Job.Sends(() => GameHarness.Click(Limit + "OneBtn"), "CLIENT_CUSTOMMSG_ACT_WISH(275) [int 1, int 0]"));
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<LuckyRewardPanel>(), 5, 5));
        Assert.Equal(1, effects());
        GameHarness.Click(Reward + "CloseButton");
        Assert.True(GameHarness.StepUntil(() => !GameHarness.IsOpen<LuckyRewardPanel>(), 2));
        // The pool, shown again after the draws, holds its two prizes once each.
        Assert.Equal(2, GameHarness.Find(Limit + "SelectedItems").GetComponentsInChildren<NormalItem>().Length);
        // Ten draws cost 200 gold of the role's 100.
        RefusedForGold("CLIENT_CUSTOMMSG_ACT_WISH(275) [int 1", Limit + "TenBtn");
        GameHarness.Click(Limit + "CloseBtn");
        Assert.True(GameHarness.StepUntil(() => !GameHarness.IsOpen<LimitActivityPanel>(), 2));
    }

    /// <summary>The shown cell of a list whose Text at `path` reads `text`.</summary>
    static Transform Cell(string list, string path, string text)
        => GameHarness.Find(list).transform.Cast<Transform>().Single(c => c.gameObject.activeSelf && c.gameObject.FindChild<Text>(path).text == text);

    static void ExecuteClick(GameObject go)
    {
        // As the input module does: the pressed object is the one under the finger.
        var data = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { pointerPress = go };
        UnityEngine.EventSystems.ExecuteEvents.Execute(go, data, UnityEngine.EventSystems.ExecuteEvents.pointerClickHandler);
    }
}
