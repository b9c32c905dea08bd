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
    public void ChatSendsOnTheChannelAndShowsOthersLines()
    {
        ChatModule.CurChatChannel = ChatType.Team;
        JobWire.Sends("CLIENT_CUSTOMMSG_CHAT(201) [int 5, int 0, widestr \"hello team\"]", () => ChatModule.SendMessage("hello team"));
        // A world line from another player: type, text kind 0, text, name, level, guild, icon, career, vip, time, nation.
        JobWire.Feed(CMsgHeader.CLIENT_MSG_CHAT_PLAYER, (int)ChatType.World, 0, WideStr.Make("hi all"), WideStr.Make("Bai"), 12,
            WideStr.Make(""), "", 1, 0, 1700000000L, 1);
        Assert.True(GameHarness.StepUntil(() => ChatModule.GetShowList(ChatType.World).Any(c => c.name == "Bai" && c.text == "hi all"), 2));
    }

    [Fact]
    public void FriendRequestGoesToTheServer()
    {
        JobWire.Sends("CLIENT_CUSTOMMSG_FRIEND(202) [int 1, widestr \"Bai\", int 0]", () => ObjectManager.mRole.AddFriend("Bai"));
    }

    [Fact]
    public void ThirdRolePanelAsksForTheOtherPlayersData()
    {
        JobWire.Sends("CLIENT_CUSTOMMSG_SNS_DATA(14) [int 9, widestr \"Bai\"]", () => ThirdRolePanel.Show("Bai"));
        Assert.True(GameHarness.IsOpen<ThirdRolePanel>());
        GameHarness.Click(UI + "ThirdRolePanel/backBtn");
        Assert.True(Closed<ThirdRolePanel>());
    }

    [Fact]
    public void MailNoticeFetchesTheListAndKeepsTheMail()
    {
        // New mail (8) makes the client ask for the list (1); the server's page count (1) asks for page data (2).
        JobWire.Sends("CLIENT_CUSTOMMSG_SYSTEM_MAIL(204) [int 1]", () => JobWire.Feed(CMsgHeader.CLIENT_MSC_MAIL, 8));
        JobWire.Sends("CLIENT_CUSTOMMSG_SYSTEM_MAIL(204) [int 2, int 1, int 3]", () => JobWire.Feed(CMsgHeader.CLIENT_MSC_MAIL, 1, 0, 3));
        // The list: count, fields per mail, then id, sender, time, title, read, attachment, received.
        JobWire.Feed(CMsgHeader.CLIENT_MSC_MAIL, 2, 1, 7, "m1", "GM", 1700000000L, "Welcome", 0, 0, 0);
        Assert.Equal("Welcome", ObjectManager.mRole.mMailsData["m1"].title);
    }

    [Fact]
    public void MyTeamPanelAsksForTheTeamAndLeavesIt()
    {
        JobWire.Sends("CLIENT_CUSTOMMSG_TEAM(215) [int " + (int)TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_GET_TEAM_INFO + "]", () => UIManager.CreatePanel<MyTeamPanel>());
        JobWire.Sends("CLIENT_CUSTOMMSG_TEAM(215) [int 4]", () => GameHarness.Click(UI + "MyTeamPanel/LeaveTeamBtn"));
        GameHarness.Click(UI + "MyTeamPanel/backBtn");
        Assert.True(Closed<MyTeamPanel>());
    }

    [Fact]
    public void GuildListPanelListsSearchesAndCloses()
    {
        JobWire.Sends("CLIENT_CUSTOMMSG_GUILD(203) [int 1, int 0]", () => UIManager.CreatePanel<GuildListPanel>());
        GameHarness.Type(UI + "GuildListPanel/BG/BGRoot/LBG/Bottom/InputField", "Wolves");
        JobWire.Sends("CLIENT_CUSTOMMSG_GUILD(203) [int 2, widestr \"Wolves\"]", () => GameHarness.Click(UI + "GuildListPanel/BG/BGRoot/LBG/Bottom/SearchBtn"));
        GameHarness.Click(UI + "GuildListPanel/BG/CloseBG/CloseBtn");
        Assert.True(Closed<GuildListPanel>());
    }

    [Fact]
    public void ConfessionAndProposalGoToTheServer()
    {
        // MarryItem's confess button and MarryTypePanel's propose button.
        JobWire.Sends("CLIENT_CUSTOMMSG_LOVERS(1111) [int 1, string \"uid_bai\"]", () => MessageHandler.OnLogicConfess("uid_bai"));
        JobWire.Sends("CLIENT_CUSTOMMSG_LOVERS(1111) [int 4, int 2]", () => MessageHandler.OnLogicPropose(2));
    }

    [Fact]
    public void MasterApprenticeQueriesGoToTheServer()
    {
        JobWire.Sends("CLIENT_CUSTOMMSG_MASTER_APPRENTICE(268) [int 15]", () => MessageHandler.OnLogicQueryMAList());
        JobWire.Sends("CLIENT_CUSTOMMSG_MASTER_APPRENTICE(268) [int 6, widestr \"Bai\"]", () => MessageHandler.OnLogicFindMAByName("Bai"));
    }

    [Fact]
    public void SwornRequestIsAnsweredFromThePrompt()
    {
        JobWire.Sends("CLIENT_CUSTOMMSG_FRIEND(202) [int 19, string \"uid_bai\"]", () => MessageHandler.OnLogicRequestSworn("uid_bai"));
        // Another player's request opens a prompt; accepting replies 1 with their name.
        JobWire.Feed(CMsgHeader.CLIENT_MSG_CLIENT_SWORN, 1, "Bai");
        Assert.True(GameHarness.IsOpen<SystemPrompt>());
        JobWire.Sends("CLIENT_CUSTOMMSG_FRIEND(202) [int 20, widestr \"Bai\", int 1]", () => GameHarness.Click(UI + "SystemPrompt/sure"));
        Assert.True(Closed<SystemPrompt>());
    }

    [Fact]
    public void RedPacketPanelListsAndSendsPackets()
    {
        JobWire.Sends("CLIENT_CUSTOMMSG_RED_PACKET_MODULE(239) [int 2, int 0]", () => UIManager.CreatePanel<RedPacketPanel>());
        JobWire.Sends("CLIENT_CUSTOMMSG_RED_PACKET_MODULE(239) [int 0, int 1, int 100, int 5, widestr \"luck\", widestr \"\"]",
            () => MessageHandler.OnLogicSendRedPacket(1, 100, 5, "luck", ""));
        UIManager.GetPanelScript<RedPacketPanel>().HideSelf();
        Assert.True(Closed<RedPacketPanel>());
    }

    [Fact]
    public void RankQueryGoesToTheServerAndItsReplyReachesTheCaller()
    {
        int rows = -1, cols = -1;
        JobWire.Sends("CLIENT_CUSTOMMSG_RANKING(101) [int 1, int 7, string \"level_rank\", int 0, int 10, int 0]",
            () => RankManager.QueryRankProp(7, "level_rank", 0, 10, (args, row, col, index, start) => { rows = row; cols = col; }));
        // msg, id, name, start, custom, rows, cols.
        JobWire.Feed(CMsgHeader.CLIENT_MSG_RANK_INFO, 101, 7, "level_rank", 0, 0, 2, 3);
        Assert.Equal((2, 3), (rows, cols));
    }

    // ---- 3.7 Shop, mall, auction, payment ----

    [Fact]
    public void WishAndSnatchDrawsGoToTheServer()
    {
        JobWire.Sends("CLIENT_CUSTOMMSG_ACT_WISH(275) [int 1, int 2]", () => MessageHandler.Wish(2));
        JobWire.Sends("CLIENT_CUSTOMMSG_SNATCH_TREASURE(276) [int 1, int 3]", () => MessageHandler.SnatchTreasureOne(3));
        JobWire.Sends("CLIENT_CUSTOMMSG_PRIZE(112) [int 2, int 2]", MessageHandler.TimesReq);
    }
}
