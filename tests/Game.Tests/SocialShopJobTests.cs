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
    public void NpcShopQueryAndBuyGoToTheServer()
    {
        // ShopPanel's tab (query) and buy button.
        JobWire.Sends("CLIENT_CUSTOMMSG_SHOP_MANAGER(105) [int 3, int 1]", () => MessageHandler.OnLogicQueryShop(MessageDefine.ShopType.SHOP_TYPE_Coin));
        JobWire.Sends("CLIENT_CUSTOMMSG_SHOP_MANAGER(105) [int 2, int 1, int 4, int 2]", () => MessageHandler.OnLogicBuyShop(MessageDefine.ShopType.SHOP_TYPE_Coin, 4, 2));
    }

    [Fact]
    public void RechargeOrderGoesToTheServerAndNothingIsDeliveredUnpaid()
    {
        // The server's product list: id, price, limit, all-time count, bought count, three award strings.
        JobWire.Feed(CMsgHeader.CLIENT_MSG_BUY_PROP, (int)MessageDefine.ActivityMessage.SC_SHOP_PAY_PRODUCTS_RSP, 1, "gold_60", 6f, 0, 0, 0, "", "", "");
        // PayGoldItem's button: the order request carries the product id and the pay token (which
        // WebLoginStage keeps from a web login; the harness logs in by account, so it is set here).
        PayManager.mToken = "web_token";
        JobWire.Sends("CLIENT_CUSTOMMSG_SHOP(1002) [int 16, string \"gold_60\", string \"web_token\"]", () => MessageHandler.OnLogicShopOrder("gold_60"));
        // The server's order (result 0, order id, product, attach, price) goes to the platform's
        // billing, whose stand-in never pays; with no delivery notice (SC 12) nothing counts as bought.
        JobWire.Feed(CMsgHeader.CLIENT_MSG_BUY_PROP, (int)MessageDefine.ActivityMessage.SC_SHOP_PAY_PRODUCT_ORDER_RSP, 0, "T1", "gold_60", "", 6f);
        GameHarness.StepUntil(() => false, 0.5, 5);
        Assert.Equal(0, ObjectManager.mRole.payShopTotalList["gold_60"].curBuyNum);
    }

    [Fact]
    public void CommerceListFillsPricesAndBuyGoesToTheServer()
    {
        JobWire.Sends("CLIENT_CUSTOMMSG_SHOP(1002) [int 11, int 0]", () => MessageHandler.OnCommerceList(0));
        // Next refresh time, count, then item id and price rate.
        JobWire.Feed(CMsgHeader.CLIENT_MSG_BUY_PROP, (int)MessageDefine.ActivityMessage.SC_SHOP_COMMERCE_LIST_DATA, 1700000000L, 1, "item_9", 1.5f);
        Assert.Equal(1.5f, ObjectManager.mRole.commerceInfos["item_9"].rate);
        JobWire.Sends("CLIENT_CUSTOMMSG_SHOP(1002) [int 12, string \"item_9\", int 2]", () => MessageHandler.OnCommerceBuy("item_9", 2));
    }

    [Fact]
    public void AuctionPanelSearchesShowsAndBuys()
    {
        JobWire.Sends("CLIENT_CUSTOMMSG_AUCTION(269) [int 1, int 0, int64 0, int64 0]", () => UIManager.CreatePanel<AuctionPanel>());
        // Search result: count, then id, item, price, count, sold, package, buyable time.
        JobWire.Feed(CMsgHeader.CLIENT_MSG_AUCTION_NOTIFY, 1, 1, 77L, "item_9", 500, 3, 0, "", 0L);
        GameHarness.Click(UI + "AuctionPanel/Panels/Buy/List/Item0");
        JobWire.Sends("CLIENT_CUSTOMMSG_AUCTION(269) [int 2, int64 77, int 1]", () => GameHarness.Click(UI + "AuctionPanel/BuyConfirmPopup/BtnBuy"));
        GameHarness.Click(UI + "AuctionPanel/CloseBtn");
        Assert.True(Closed<AuctionPanel>());
    }

    [Fact]
    public void WishAndSnatchDrawsGoToTheServer()
    {
        JobWire.Sends("CLIENT_CUSTOMMSG_ACT_WISH(275) [int 1, int 2]", () => MessageHandler.Wish(2));
        JobWire.Sends("CLIENT_CUSTOMMSG_SNATCH_TREASURE(276) [int 1, int 3]", () => MessageHandler.SnatchTreasureOne(3));
        JobWire.Sends("CLIENT_CUSTOMMSG_PRIZE(112) [int 2, int 2]", MessageHandler.TimesReq);
    }
}
