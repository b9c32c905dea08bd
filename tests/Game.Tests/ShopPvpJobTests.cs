// The shop, mall, pay (unpaid), auction, lottery and PvP jobs (JOBS.md 3.7, 3.8) the user's way: the HUD's
// buttons and the panels' own buttons and fields, on GameHarness. The billing stand-in never pays.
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

    /// <summary>The server's answer to the mall's query: version, one category, then two goods (id, name, intro,
    /// goods, colour, price, count, sold, daily, level, vip, discount, type, on, off, new, mine). The commerce
    /// prices (next refresh, count, then item and rate each) come at entry (world.json's onReady).</summary>
    /// <summary>A paid button the role can't afford: its click sends no `request` and the mall opens on its recharge tab
    /// (shown once the server answers its list query, served here); the page is closed again.</summary>
    static void RefusedForGold(string request, string button)
    {
        int Sent() => GameHarness.Shared.ServerLog.Count(l => l.Contains(request));
        int sent = Sent();
        GameHarness.Click(button);
        ServeMall();
        Assert.True(GameHarness.Find(UI + "PayShoppingPanel/BG/CharacterBottom/RechargeTab/Select").activeSelf);
        Assert.Equal(sent, Sent());
        if (GameHarness.IsOpen<PayShoppingPanel>())
            GameHarness.Click(UI + "PayShoppingPanel/BG/BGItem1/ClosedBtn");
    }

    internal static void ServeMall()
    {
        JobWire.Feed(CMsgHeader.CLIENT_MSG_BUY_PROP, (int)MessageDefine.ActivityMessage.SC_SHOP_UPDATE_PLUS_ITEM, 7L, 1, 1, WideStr.Make("mall_1"), 2,
            "Item9201", WideStr.Make("Item9201"), WideStr.Make(""), "Item9201:1", 2, 40, 10, 0, 0, 1, 0, 100, 1, 0L, 4102444800L, 0, 0,
            "Item9202", WideStr.Make("Item9202"), WideStr.Make(""), "Item9202:1", 3, 500, 10, 0, 0, 1, 0, 100, 1, 0L, 4102444800L, 0, 0);
    }

    [Fact]
    public void NpcShopListsTheGoodsAndBuysTwoButNotBeyondTheMoney()
    {
        const string Shop = UI + "ShopPanel/closeBtn/BGRoot/";
        FunctionMenu(true);
        Assert.True(Job.Sends(() => GameHarness.Click(HUD + "RootNode/FunctionPanel/Mid/2/shopping"), "CLIENT_CUSTOMMSG_SHOP_MANAGER(105) [int 3, int 1]"));
        // The coin shop's goods: type, capital (copper), refreshes, max, count, then per good index,
        // item, colour, stock, price, diamond price, discount, buy flag, show state.
        JobWire.Feed(CMsgHeader.CLIENT_MSG_SHOP_DATA, (int)MessageDefine.SERVER_SUB_MSG.SC_SUB_SHOP_RETRIEVE, 1, 0, 2, 5, 2,
            0, "Item9201", 2, 5, 300, 0, 1f, 0, 0,
            1, "Item9202", 3, 5, 20000, 0, 1f, 0, 0);
        Transform content = UIManager.GetPanelScript<ShopPanel>().gameObject.FindChild<ScrollRect>("closeBtn/BGRoot/Mid/Scroll View").content;
        Assert.Equal(2, content.childCount);
        Assert.Equal("300", content.GetChild(0).gameObject.FindChild<Text>("Consume/Num").text);
        // The first good is selected: two of it cost 600 of the role's 10000 copper.
        GameHarness.Click(Shop + "Right/Panel/Mid/Num/btnAddCount");
        Assert.Equal("600", GameHarness.TextAt(Shop + "Right/Panel/Mid/Need/textTotalCostNum"));
        Assert.True(Job.Sends(() => GameHarness.Click(Shop + "Right/Panel/btnBuy"), "CLIENT_CUSTOMMSG_SHOP_MANAGER(105) [int 2, int 1, int 0, int 2]"));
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
        ServeMall();
        const string Mall = UI + "PayShoppingPanel/BG/MainBG/ShopMiddle/Bottom/";
        Transform dear = Cell(Mall + "Mid/Scroll View/Viewport/Content", "PayBuyBtn/NewPrice", "500");
        // The first good (40) is selected: bought with gold.
        Assert.True(Job.Sends(() => GameHarness.Click(Mall + "Right/ItemDetail/NormalPanel/ShopBuyBtn"), "CLIENT_CUSTOMMSG_SHOP(1002) [int 3, string \"Item9201\", int 1]"));
        // The second costs 500 of the role's 100 gold: no request; the panel turns to its recharge tab.
        int sent = GameHarness.Shared.ServerLog.Count(l => l.Contains("CLIENT_CUSTOMMSG_SHOP(1002) [int 3"));
        ExecuteClick(dear.gameObject.FindChild("Button"));
        GameHarness.Click(Mall + "Right/ItemDetail/NormalPanel/ShopBuyBtn");
        Assert.True(GameHarness.Find(UI + "PayShoppingPanel/BG/CharacterBottom/RechargeTab/Select").activeInHierarchy);
        Assert.Equal(sent, GameHarness.Shared.ServerLog.Count(l => l.Contains("CLIENT_CUSTOMMSG_SHOP(1002) [int 3")));
        // Recharge lists the two gold products (cheapest first); the second is ordered.
        Transform gold300 = Cell(UI + "PayShoppingPanel/PayScrollView/Viewport/Content", "YuanBao/GoldNumTxt", "300");
        Assert.True(Job.Sends(() => ExecuteClick(gold300.gameObject.FindChild("RechargeBtn")), "CLIENT_CUSTOMMSG_SHOP(1002) [int 16, string \"pay_30\""));
        // The server's order (result 0, order id, product, attach, price) goes to the platform's
        // billing, whose stand-in never pays: no delivery notice, nothing counts as bought.
        JobWire.Feed(CMsgHeader.CLIENT_MSG_BUY_PROP, (int)MessageDefine.ActivityMessage.SC_SHOP_PAY_PRODUCT_ORDER_RSP, 0, "T1", "pay_30", "", 30f);
        GameHarness.StepUntil(() => false, 0.5, 5);
        Assert.Equal(0, ObjectManager.mRole.payShopTotalList["pay_30"].curBuyNum);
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
        Assert.True(Job.Sends(() => GameHarness.Click(UI + "MonthCardPanel/chargeBtn"), "CLIENT_CUSTOMMSG_SHOP(1002) [int 16, string \"card_month\""));
        // The billing stand-in never pays: no card arrives.
        GameHarness.StepUntil(() => false, 0.5, 5);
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
        // Search result: count, then id, item, price, count, sold, package, buyable time.
        JobWire.Feed(CMsgHeader.CLIENT_MSG_AUCTION_NOTIFY, 1, 2, 77L, "Item9201", 500, 3, 0, "", 0L, 78L, "Item9202", 900, 1, 0, "", 0L);
        Assert.Equal(2, GameHarness.Find(Auction + "Panels/Buy/List").transform.childCount);
        GameHarness.Click(Auction + "Panels/Buy/List/Item1");
        Assert.True(Job.Sends(() => GameHarness.Click(Auction + "BuyConfirmPopup/BtnBuy"), "CLIENT_CUSTOMMSG_AUCTION(269) [int 2, int64 78, int 1]"));
        Assert.True(Job.Sends(() => GameHarness.Click(Auction + "BuyConfirmPopup/BtnFav"), "CLIENT_CUSTOMMSG_AUCTION(269) [int 6, int64 78]"));
        // The stall tab lists the bag's auctionable item (5 of Item9201, sold for 10 to 1000 each).
        WorldItemJobTests.ReceiveViewAdd(GameHarness.Shared, 2, 50, "{\"Config\": \"Item9201\", \"UniqueID\": \"auc1\", \"Amount\": 5, \"ColorLevel\": 2}");
        Assert.True(Job.Sends(() => GameHarness.Click(Auction + "Tabs/Sell"), "CLIENT_CUSTOMMSG_AUCTION(269) [int 5]"));
        GameHarness.Click(Auction + "Panels/Sell/Bag/Item0");
        // A price under the row's least goes nowhere.
        int sent = GameHarness.Shared.ServerLog.Count(l => l.Contains("CLIENT_CUSTOMMSG_AUCTION(269) [int 3"));
        GameHarness.Type(Auction + "Panels/Sell/Price", "5");
        GameHarness.Click(Auction + "Panels/Sell/BtnPutOn");
        GameHarness.StepUntil(() => false, 0.3, 5);
        Assert.Equal(sent, GameHarness.Shared.ServerLog.Count(l => l.Contains("CLIENT_CUSTOMMSG_AUCTION(269) [int 3")));
        GameHarness.Type(Auction + "Panels/Sell/Price", "50");
        GameHarness.Type(Auction + "Panels/Sell/Num", "2");
        Assert.True(Job.Sends(() => GameHarness.Click(Auction + "Panels/Sell/BtnPutOn"), "CLIENT_CUSTOMMSG_AUCTION(269) [int 3, int 0, string \"auc1\", int 50, int 2]"));
        GameHarness.Click(Auction + "CloseBtn");
        Assert.True(GameHarness.StepUntil(() => !GameHarness.IsOpen<AuctionPanel>(), 2));
        // The server takes the item out of the bag when it is on sale.
        var remove = new Galletro.Client.Core.Protocol.MessageServerViewRemoveObject { ViewId = 2, ObjId = 50 };
        ((GameCore)Instance.Get<Game>().GetCore()).GetNetInfo(0).Dispatcher.Dispatch((int)Galletro.Client.Core.Gameplay.SERVER_MSG.SERVER_MSG_VIEW_REMOVE_OBJECT, remove);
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
        // The server's draw: succeeded, normal, once, two prizes (id, count), no lucky ones.
        Job.Receive(CMsgHeader.CLIENT_NTF_REWARD_ID, 1, 0, 1, 1, 2, "Item9201", 1, "Item9202", 1, 0);
        Assert.True(GameHarness.IsOpen<PrizeAwardPanel>());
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
        GameHarness.Click(UI + "CampPanel/MaskBG/Top/CloseBG/BtnClose");
        Assert.True(GameHarness.StepUntil(() => !GameHarness.IsOpen<CampPanel>(), 2));
        // The camp battle is announced (state: battle type 1, no pop-up, preparing, 600 s to go);
        // its HUD button asks first, then joins.
        Job.Receive(CMsgHeader.CLIENT_MSG_CAMP_OUT_BATTEL, (int)MessageDefine.S2C_Bat_Sub_Msg.S2C_BAT_SUB_MSG_STATE, 1, 0, (int)MessageDefine.BattleState.BATTLE_STATE_PREPARE, 600000);
        GameHarness.Click(Top + "CampBattle");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<SystemPrompt>(), 2, 5));
        Assert.True(Job.Sends(() => GameHarness.Click(UI + "SystemPrompt/sure"), "CLIENT_CUSTOMMSG_CAMP_BATTLE(208) [int 1]"));
        // The election is in its apply stage (state 2, as the world tells at entry): the HUD's button opens the election.
        Job.Receive(CMsgHeader.CLIENT_MSG_CAMP_INFO_TABLE, (int)MessageDefine.SCNationOfficialMsg.SC_NATION_OFFICIAL_MODULE_state_info, 2);
        Assert.True(Job.Sends(() => GameHarness.Click(Top + "Selection"), "CLIENT_CUSTOMMSG_NATION_OFFICIAL_MODULE(232) [int 1]"));
        // Not yet applied (flag 1, state 0): applying costs 50 gold of the role's 100, asked first.
        Job.Receive(CMsgHeader.CLIENT_MSG_CAMP_INFO_TABLE, (int)MessageDefine.SCNationOfficialMsg.SC_NATION_OFFICIAL_MODULE_self_apply_state, 1, 0);
        Assert.Equal("50", GameHarness.TextAt(UI + "CampSelectionPanel/MaskBG/Buttom/Coin/Text"));
        GameHarness.Click(UI + "CampSelectionPanel/MaskBG/Buttom/ApplyBtn");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<SystemPrompt>(), 2, 5));
        Assert.True(Job.Sends(() => GameHarness.Click(UI + "SystemPrompt/sure"), "CLIENT_CUSTOMMSG_NATION_OFFICIAL_MODULE(232) [int " + (int)MessageDefine.CSNationOfficialModuleMsg.CS_NATION_OFFICIAL_MODULE_apply + "]"));
        // Applied (state 1): the button no longer applies.
        Job.Receive(CMsgHeader.CLIENT_MSG_CAMP_INFO_TABLE, (int)MessageDefine.SCNationOfficialMsg.SC_NATION_OFFICIAL_MODULE_self_apply_state, 1, 1);
        Assert.Equal("CampSelectionPanel_HasApply", GameHarness.TextAt(UI + "CampSelectionPanel/MaskBG/Buttom/ApplyBtn/Text"));
        GameHarness.Click(UI + "CampSelectionPanel/MaskBG/Buttom/ApplyBtn");
        Assert.False(GameHarness.StepUntil(() => GameHarness.IsOpen<SystemPrompt>(), 0.3, 5));
        GameHarness.Click(UI + "CampSelectionPanel/MaskBG/Top/CloseBG/BtnClose");
        Assert.True(GameHarness.StepUntil(() => !GameHarness.IsOpen<CampSelectionPanel>(), 2));
    }

    [Fact]
    public void RevengeListsTheEnemiesWithTheirPowerAndAsksForTheChosenOne()
    {
        // The world's enemy list (enemy_rec): Foe1 (power 5000) and Foe2 (7000); the first is looked up on open.
        Assert.True(Job.Sends(() => GameHarness.Click(HUD + "enemyChallenge"), "CLIENT_CUSTOMMSG_SNS_DATA(14) [int 9, widestr \"Foe1\"]"));
        Transform group = UIManager.GetPanelScript<EnemyChallengePanel>().gameObject.FindChild<Transform>("EnemyGroup");
        var rows = group.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToDictionary(
            t => t.gameObject.FindChild<Text>("EnemyName").text, t => t);
        Assert.Equal("7000", rows["Foe2"].gameObject.FindChild<Text>("FightNum").text);
        Assert.Equal("5000", rows["Foe1"].gameObject.FindChild<Text>("FightNum").text);
        // Before the chosen enemy's data has come back, the challenge button sends nothing.
        int sent = GameHarness.Shared.ServerLog.Count(l => l.Contains("CLIENT_CUSTOMMSG_DIG_TREASURE(262) [int 0"));
        GameHarness.Click(UI + "EnemyChallengePanel/ConfirmBtn");
        GameHarness.StepUntil(() => false, 0.3, 5);
        Assert.Equal(sent, GameHarness.Shared.ServerLog.Count(l => l.Contains("CLIENT_CUSTOMMSG_DIG_TREASURE(262) [int 0")));
        Assert.True(Job.Sends(() => ExecuteClick(rows["Foe2"].gameObject), "CLIENT_CUSTOMMSG_SNS_DATA(14) [int 9, widestr \"Foe2\"]"));
        Job.Close<EnemyChallengePanel>();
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
        ServeMall();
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
        // ARENA_S2C_REV_SELF_INFO: used, total, ranking, power, soul, list name.
        Job.Receive(CMsgHeader.CMSG_ARENA, 1, 2, 5, 57, 100, 0, "");
        Assert.Equal("57", GameHarness.TextAt(UI + "ArenaPanel/AllPanel/Side/Right/MineRanking/MineRankingValueLab"));
        Job.Close<ArenaPanel>();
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
        // The wish tab asks for the wish's state: one free draw left, 10 wish points.
        Assert.True(Job.Sends(() => ExecuteClick(wishTab), "CLIENT_CUSTOMMSG_ACT_WISH(275) [int 0]"));
        Assert.True(Job.Sends(() => JobWire.Feed(CMsgHeader.CLIENT_MSG_ACTION_SND, 0, 1, 10), "CLIENT_CUSTOMMSG_ACT_WISH(275) [int 2]"));
        Assert.Equal("WishPanel_Free", GameHarness.TextAt(Limit + "OneBtn/Text"));
        Assert.Equal("10", GameHarness.TextAt(Limit + "TotalScore/Num"));
        // The pool: 20 gold a draw, two prizes ("item:count", level, slot).
        JobWire.Feed(CMsgHeader.CLIENT_MSG_ACTION_SND, 3, 20, 2, "Item9201:1", 1, 1, "Item9202:2", 2, 2);
        Assert.Equal("20", GameHarness.TextAt(Limit + "OnceWish/Cost"));
        Assert.Equal("200", GameHarness.TextAt(Limit + "TenWish/Cost"));
        Assert.Equal("2", GameHarness.TextAt(Limit + "SelectedItems/Item02/Num"));
        // The free draw; the server's prize (draws left, prizes, points won) shows once the pointer stops.
        Assert.True(Job.Sends(() => GameHarness.Click(Limit + "OneBtn"), "CLIENT_CUSTOMMSG_ACT_WISH(275) [int 1, int 0]"));
        JobWire.Feed(CMsgHeader.CLIENT_MSG_ACTION_SND, 1, 0, "Item9202:2", 5);
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<LuckyRewardPanel>(), 5, 5));
        const string Reward = UI + "LuckyRewardPanel/AllPanel/";
        Assert.Equal("5", GameHarness.Find(Reward + "RewardPanel/BasicItemPoint").GetComponentInChildren<NormalItem>().gameObject.FindChild<Text>("ItemCount").text);
        Assert.Equal("2", GameHarness.Find(Reward + "RewardPanel/ItemPoint").GetComponentInChildren<NormalItem>().gameObject.FindChild<Text>("ItemCount").text);
        Assert.Equal("WishPanel_OneBuy", GameHarness.TextAt(Limit + "OneBtn/Text"));
        GameHarness.Click(Reward + "CloseButton");
        Assert.True(GameHarness.StepUntil(() => !GameHarness.IsOpen<LuckyRewardPanel>(), 2));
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
