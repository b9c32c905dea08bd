// The social jobs (chat, friends, viewing a player, mail, team, guild, marriage,
// master-apprentice, sworn, red packets, ranking) the user's way: the HUD's buttons and the
// panels' own buttons and fields, on GameHarness with the default world (friends, a team, mails).
using System.Linq;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.Client.Logic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection(GameHarness.Collection)]
public class SocialJobTests
{
    const string UI = "UIRoot/UICamera/";
    const string HUD = UI + "PlayerMainPanel/";

    public SocialJobTests()
    {
        GameHarness.Shared.CreateRoleAndEnter("Social");
    }

    /// <summary>A HUD button, after the half second the HUD's buttons keep between two clicks.</summary>
    static void ClickHud(string name)
    {
        GameHarness.StepUntil(() => false, 0.6);
        GameHarness.Click(HUD + name);
    }

    static void Open<T>(string hudButton) where T : PanelLogic
    {
        ClickHud(hudButton);
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<T>(), 2), typeof(T).Name + " open");
    }

    static bool SendsNothing(string line, System.Action act)
    {
        int before = GameHarness.Shared.ServerLog.Count(l => l.Contains(line));
        act();
        GameHarness.StepUntil(() => false, 0.3, 5);
        return GameHarness.Shared.ServerLog.Count(l => l.Contains(line)) == before;
    }

    /// <summary>The panel's own close button.</summary>
    static void CloseBy<T>(string button) where T : PanelLogic
    {
        GameHarness.Click(UI + button);
        Assert.True(GameHarness.StepUntil(() => !GameHarness.IsOpen<T>(), 2), typeof(T).Name + " closed");
    }

    /// <summary>The texts of a scroll list's cells.</summary>
    static Text[] Cells(LoopScrollRect scroll) => (scroll.content != null ? scroll.content : scroll.transform).GetComponentsInChildren<Text>();

    static T Panel<T>() where T : PanelLogic => UIManager.GetPanelScript<T>();

    /// <summary>The function menu under the role's head, opened or closed (the head button slides it either way).</summary>
    static void FunctionMenu(bool open)
    {
        GameObject mid = Panel<PlayerMainPanel>().gameObject.FindChild("RootNode/FunctionPanel/Mid");
        if (mid.activeSelf != open) ClickHud("HideNode/headbg");
        GameHarness.StepUntil(() => false, 0.7);
    }

    [Fact]
    public void ChatPanelSendsOnTheWorldTeamAndPrivateChannels()
    {
        const string chat = UI + "ChatPanel/Root/BG/";
        Open<ChatPanel>("RootNode/Root/CenterBottom/ChatContainer/Image");
        // The world channel takes level 15 (GameConfig ChatWorldLevelLimit): a new role is not heard there.
        GameHarness.Click(chat + "UP/ChannelList/BtnWorld");
        GameHarness.Type(chat + "Down/ChatInput/ChatInput", "hello world");
        Assert.True(SendsNothing("CLIENT_CUSTOMMSG_CHAT(201)", () => GameHarness.Click(chat + "Down/BtnSend")));
        // The mask bar tells why, in ChatMaskBG's own Text (not its hidden button's).
        Assert.Equal("ChatPanel_NoWorldLevel", GameHarness.TextAt(chat + "Down/ChatMaskBG/Text"));
        GameHarness.Click(chat + "UP/ChannelList/BtnTeam");
        // An empty line is not sent.
        GameHarness.Type(chat + "Down/ChatInput/ChatInput", "");
        Assert.True(SendsNothing("CLIENT_CUSTOMMSG_CHAT(201)", () => GameHarness.Click(chat + "Down/BtnSend")));
        // The HUD's strip takes a line at most once in pmpChatDealy whole seconds (ChatModule.CheckPmpAddTimer):
        // an earlier test's line may still hold it.
        GameHarness.StepUntil(() => false, SystemSetting.pmpChatDealy + 1);
        GameHarness.Type(chat + "Down/ChatInput/ChatInput", "hello team");
        JobWire.Sends("CLIENT_CUSTOMMSG_CHAT(201) [int 5, int 0, widestr \"hello team\"]", () => GameHarness.Click(chat + "Down/BtnSend"));
        // The world sends it back as a player's line (CHAT_PLAYER: channel, text kind 0, text, the role's name and level, guild, icon, career, vip, time):
        // it shows in the team channel and in the HUD's strip.
        Assert.True(GameHarness.StepUntil(() => GameHarness.Find(chat + "UP/Scroll View/Viewport/Content").GetComponentsInChildren<Text>().Any(t => t.text != null && t.text.Contains("hello team")), 3));
        Transform strip = Panel<PlayerMainPanel>().gameObject.FindChild<Transform>("RootNode/Root/CenterBottom/ChatContainer/Image/Mask/ChatItemParent");
        Assert.True(strip.GetComponentsInChildren<Text>().Any(t => t.text != null && t.text.Contains("hello team")));
        // Its head shows the speaker's level, the role's 2 (ChatItem.cs:53).
        Assert.Equal("2", GameHarness.TextAt(chat + "UP/Scroll View/Viewport/Content/Prefab_RightChatItemU001/Head/Bg/Level"));
        GameHarness.Click(chat + "UP/ChannelList/BtnPrivate");
        GameHarness.Type(chat + "Down/ChatInput/PrivateName/InputField", "Bai");
        GameHarness.Type(chat + "Down/ChatInput/ChatInput", "hello Bai");
        JobWire.Sends("widestr \"hello Bai\"", () => GameHarness.Click(chat + "Down/BtnSend"));
        Assert.Contains("Bai", GameHarness.Shared.ServerLog.Last(l => l.Contains("hello Bai")));
        CloseBy<ChatPanel>("ChatPanel/Root/BtnClose");
    }

    [Fact]
    public void AReusedChatItemShowsAVipPlayersBadge()
    {
        const string chat = UI + "ChatPanel/Root/BG/";
        Open<ChatPanel>("RootNode/Root/CenterBottom/ChatContainer/Image");
        Transform content = GameHarness.Find(chat + "UP/Scroll View/Viewport/Content").transform;
        System.Func<string, LeftChatItem> item = text => content.GetComponentsInChildren<LeftChatItem>()
            .FirstOrDefault(i => i.GetComponentsInChildren<Text>().Any(t => t.text != null && t.text.Contains(text)));
        // Bai's team line with vip 0 (CHAT_PLAYER: channel, text kind 0, text, name, level, guild, icon, career, vip, time): no VIP badge.
        GameHarness.Click(chat + "UP/ChannelList/BtnTeam");
        JobWire.Feed(CMsgHeader.CLIENT_MSG_CHAT_PLAYER, (int)ChatType.Team, 0, WideStr.Make("plain line"), WideStr.Make("Bai"), 12, WideStr.Make(""), "", 1, 0, 0L);
        Assert.True(GameHarness.StepUntil(() => item("plain line") != null, 3));
        LeftChatItem reused = item("plain line");
        Assert.False(reused.transform.Find("Content/Name/Vip").gameObject.activeSelf);
        // Another channel puts the items back in their pool; Lan's private line with vip 3 takes Bai's item and shows the badge.
        GameHarness.Click(chat + "UP/ChannelList/BtnPrivate");
        JobWire.Feed(CMsgHeader.CLIENT_MSG_CHAT_PLAYER, (int)ChatType.Private, 0, WideStr.Make("vip line"), WideStr.Make("Lan"), 20, WideStr.Make(""), "", 1, 3, 0L);
        Assert.True(GameHarness.StepUntil(() => item("vip line") != null, 3));
        Assert.Same(reused, item("vip line"));
        Assert.True(reused.transform.Find("Content/Name/Vip").gameObject.activeSelf);
        CloseBy<ChatPanel>("ChatPanel/Root/BtnClose");
    }

    [Fact]
    public void FriendPanelListsFriendsSearchesAndAddsByName()
    {
        Open<FriendPanel>("friends");
        // The friend list from friend_rec (three rows in the default world).
        GameHarness.Click(UI + "FriendPanel/MyFriendBtn");
        Text[] rows = Cells(Panel<FriendPanel>().gameObject.FindChild<LoopVerticalScrollRect>("MainScroll"));
        Assert.Equal(new[] { "Bai", "Lan", "Mei" }, rows.Where(t => t.name == "Name").Select(t => t.text).OrderBy(n => n).ToArray());
        Assert.Equal("12", rows.First(t => t.name == "Name" && t.text == "Bai").transform.parent.GetComponentsInChildren<Text>().First(t => t.name == "Level").text);
        // Search: the recommendation list is asked for; the world's (friend_recommend_rec) shows: Yun and Zhu.
        LoopVerticalScrollRect main = Panel<FriendPanel>().gameObject.FindChild<LoopVerticalScrollRect>("MainScroll");
        System.Func<string[]> names = () => Cells(main).Where(t => t.name == "Name" && t.gameObject.activeInHierarchy).Select(t => t.text).OrderBy(n => n).ToArray();
        JobWire.Sends("CLIENT_CUSTOMMSG_FRIEND(202) [int 5, int 0, widestr \"\"]", () => GameHarness.Click(UI + "FriendPanel/SearchFriendBtn"));
        Assert.True(GameHarness.StepUntil(() => names().SequenceEqual(new[] { "Yun", "Zhu" }), 2, 5));
        // An empty name is refused.
        GameHarness.Type(UI + "FriendPanel/FriendName", "");
        Assert.True(SendsNothing("CLIENT_CUSTOMMSG_FRIEND(202) [int 1,", () => GameHarness.Click(UI + "FriendPanel/TestAddBtn")));
        // A typed name added: the world puts Yun in friend_rec, so the friend list shows it.
        GameHarness.Type(UI + "FriendPanel/FriendName", "Yun");
        JobWire.Sends("CLIENT_CUSTOMMSG_FRIEND(202) [int 1, widestr \"Yun\", int 0]", () => GameHarness.Click(UI + "FriendPanel/TestAddBtn"));
        GameHarness.Click(UI + "FriendPanel/MyFriendBtn");
        Assert.True(GameHarness.StepUntil(() => names().SequenceEqual(new[] { "Bai", "Lan", "Mei", "Yun" }), 2, 5));
        // Deleting it from its row's menu, after the prompt: the world takes the row out.
        WorldJobTests.Click(Cells(main).First(t => t.name == "Name" && t.text == "Yun").transform.parent.GetComponent<Button>());
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<SystemBtnList>(), 2));
        UnityEngine.Headless.Pointer.Click(Panel<SystemBtnList>().GetComponentsInChildren<Text>().First(t => t.text == "FriendPanel_Title_DeleteFriend").transform.parent.gameObject);
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<SystemPrompt>(), 2));
        JobWire.Sends("CLIENT_CUSTOMMSG_FRIEND(202) [int 2, widestr \"Yun\"]", () => GameHarness.Click(UI + "SystemPrompt/sure"));
        Assert.True(GameHarness.StepUntil(() => names().SequenceEqual(new[] { "Bai", "Lan", "Mei" }), 2, 5));
        CloseBy<FriendPanel>("FriendPanel/CloseBtn");
    }

    [Fact]
    public void MailListIsShownAMailIsReadAndItsAttachmentClaimed()
    {
        Open<FriendPanel>("RootNode/Root/RightTopPanel/Mail");
        GameHarness.Click(UI + "FriendPanel/TabGrid/MailModuleTab");
        // The default world's list (sent on entering): mail_1 with an attachment, mail_2 without.
        GameObject panel = Panel<FriendPanel>().gameObject;
        Text[] titles = Cells(panel.FindChild<LoopVerticalScrollRect>("ScrollView")).Where(t => t.name == "MailTitle").ToArray();
        Assert.Equal(new[] { "mail_title_1", "mail_title_2" }, titles.Select(t => t.text).OrderBy(s => s).ToArray());
        // A row asks for its mail (kind 7); the server's mail shows in the reading pane.
        Button second = titles.First(t => t.text == "mail_title_2").transform.parent.GetComponent<Button>();
        JobWire.Sends("CLIENT_CUSTOMMSG_SYSTEM_MAIL(204) [int 7, string \"mail_2\"]", () => WorldJobTests.Click(second));
        Assert.True(GameHarness.StepUntil(() => GameHarness.TextAt(UI + "FriendPanel/SContant") == "mail_text_2", 2, 5));
        Button first = titles.First(t => t.text == "mail_title_1").transform.parent.GetComponent<Button>();
        JobWire.Sends("CLIENT_CUSTOMMSG_SYSTEM_MAIL(204) [int 7, string \"mail_1\"]", () => WorldJobTests.Click(first));
        Assert.True(GameHarness.StepUntil(() => panel.FindChild<Transform>("Awards").GetComponentsInChildren<NormalItem>().Length == 2, 2, 5));
        // Its attachment is claimed (kind 5): the server's answer shows both items.
        JobWire.Sends("CLIENT_CUSTOMMSG_SYSTEM_MAIL(204) [int 5, string \"mail_1\"]", () => GameHarness.Click(UI + "FriendPanel/BtnGet"));
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<TaskAwardPanel>(), 2, 5));
        Assert.Equal(2, Panel<TaskAwardPanel>().gameObject.FindChild<Transform>("Awards").GetComponentsInChildren<NormalItem>().Length);
        CloseBy<TaskAwardPanel>("TaskAwardPanel/ConfirmBtn");
        // Claim-all (kind 6) for mail_2's attachment left: the world's result names both mails; mail_2's item shows.
        JobWire.Sends("CLIENT_CUSTOMMSG_SYSTEM_MAIL(204) [int 6]", () => GameHarness.Click(UI + "FriendPanel/GetAllAttachment"));
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<TaskAwardPanel>(), 2, 5));
        Assert.Contains(Panel<TaskAwardPanel>().gameObject.FindChild<Transform>("Awards").GetComponentsInChildren<Text>(), t => t.name == "ItemName" && t.text.Contains(">Item9001<"));
        CloseBy<TaskAwardPanel>("TaskAwardPanel/ConfirmBtn");
        Assert.DoesNotContain(panel.FindChild<LoopVerticalScrollRect>("ScrollView").GetComponentsInChildren<Transform>(), t => t.name == "HasItem");
        // Nothing is left to claim: claim-all is refused.
        Assert.True(SendsNothing("CLIENT_CUSTOMMSG_SYSTEM_MAIL(204) [int 6]", () => GameHarness.Click(UI + "FriendPanel/GetAllAttachment")));
        CloseBy<FriendPanel>("FriendPanel/CloseBtn");
    }

    [Fact]
    public void RankPanelListsTheServersRowsAndARowShowsThePlayer()
    {
        FunctionMenu(true);
        // The list query (RankPanel's custom id 1) for the first board, the level list.
        JobWire.Sends("CLIENT_CUSTOMMSG_RANKING(101) [int 1, int 1, string \"player_level_rank_list\", int 2, int 10, int 0]",
            () => ClickHud("RootNode/FunctionPanel/Mid/2/rank"));
        Assert.True(GameHarness.IsOpen<RankPanel>());
        // The default world's rows (Lan, Bai, the role) and the role's own place (query 2): third.
        LoopVerticalScrollRect scroll = Panel<RankPanel>().gameObject.FindChild<LoopVerticalScrollRect>("ScrollView");
        Assert.True(GameHarness.StepUntil(() => Cells(scroll).Count(t => t.name == "PlayerName") == 3, 2, 5));
        Assert.True(GameHarness.StepUntil(() => GameHarness.TextAt(UI + "RankPanel/MyRankText") == "3", 2, 5));
        // The board already chosen is not asked for again; the power board is.
        Transform[] tabs = Panel<RankPanel>().gameObject.FindChild<Transform>("RankTypes").Cast<Transform>().ToArray();
        Assert.True(SendsNothing("CLIENT_CUSTOMMSG_RANKING(101) [int 1, int 1,", () => UnityEngine.Headless.Pointer.Click(tabs[0].gameObject.FindChild("MainBtn"))));
        JobWire.Sends("CLIENT_CUSTOMMSG_RANKING(101) [int 1, int 1, string \"player_fight_power_rank_list\"", () => UnityEngine.Headless.Pointer.Click(tabs[1].gameObject.FindChild("MainBtn")));
        Assert.True(GameHarness.StepUntil(() => GameHarness.TextAt(UI + "RankPanel/InfoTitle") == "RankTitle_Power", 2, 5));
        Text[] names = Cells(scroll).Where(t => t.name == "PlayerName").ToArray();
        Assert.Equal(3, names.Length);
        // A faction filter asks for the filtered list only, not the whole list as well.
        Assert.True(SendsNothing("string \"player_fight_power_rank_list\", int 3, int 10, int 0]",
            () => UnityEngine.Headless.Pointer.Click(Panel<RankPanel>().gameObject.FindChild("JH"))));
        UnityEngine.Headless.Pointer.Click(Panel<RankPanel>().gameObject.FindChild("ALL"));
        Assert.True(GameHarness.StepUntil(() => Cells(scroll).Count(t => t.name == "PlayerName") == 3, 2, 5));
        names = Cells(scroll).Where(t => t.name == "PlayerName").ToArray();
        // Viewing a player: the row asks the server for that player's data.
        Button row = names.First(t => t.text.Contains("Bai")).GetComponentInParent<Button>();
        JobWire.Sends("CLIENT_CUSTOMMSG_SNS_DATA(14) [int 9, widestr \"Bai\"]", () => WorldJobTests.Click(row));
        Assert.True(GameHarness.IsOpen<ThirdRolePanel>());
        CloseBy<ThirdRolePanel>("ThirdRolePanel/backBtn");
        CloseBy<RankPanel>("RankPanel/CloseBtn");
        FunctionMenu(false);
    }

    [Fact]
    public void MyTeamPanelShowsTheTeamItIsLeftAndTheTeamListCreatesOne()
    {
        FunctionMenu(true);
        JobWire.Sends("CLIENT_CUSTOMMSG_TEAM(215) [int " + (int)TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_GET_TEAM_INFO + "]",
            () => ClickHud("RootNode/FunctionPanel/Mid/2/Team"));
        Assert.True(GameHarness.IsOpen<MyTeamPanel>());
        // team_rec's two members, the role (leader) first.
        Assert.Equal(GameHarness.TextAt(HUD + "roleName"), GameHarness.TextAt(UI + "MyTeamPanel/teamMemberPrefab01/memberName"));
        Assert.Equal("Bai", GameHarness.TextAt(UI + "MyTeamPanel/teamMemberPrefab02/memberName"));
        // The leader's team conditions: a level range that is not a range (no team info yet: 0 to 0) is refused.
        GameHarness.Click(UI + "MyTeamPanel/EditBtn");
        Assert.True(SendsNothing("CLIENT_CUSTOMMSG_TEAM(215) [int " + (int)TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_SET_TEAM_OBJECT_ID + ",",
            () => GameHarness.Click(UI + "MyTeamPanel/teamConditionConfirmBtn")));
        GameHarness.Click(UI + "MyTeamPanel/conditionBackBtn");
        // Backing out keeps the team's target (none yet, 0), not the editor's first choice: matching asks for it.
        JobWire.Sends("CLIENT_CUSTOMMSG_TEAM(215) [int " + (int)TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_AUTO_MATCH + ", int 1, int 0]",
            () => GameHarness.Click(UI + "MyTeamPanel/teamMatchBtn"));
        // Leaving: the server takes the role out of its team (TeamID 0, team_rec emptied) and the panel closes.
        JobWire.Sends("CLIENT_CUSTOMMSG_TEAM(215) [int 4]", () => GameHarness.Click(UI + "MyTeamPanel/LeaveTeamBtn"));
        Assert.True(GameHarness.StepUntil(() => !GameHarness.IsOpen<MyTeamPanel>() && ObjectManager.mRole.teamMemberRecordData.GetAllData().Count == 0, 2, 5));
        FunctionMenu(false);
        // Without a team the HUD's team button opens the team list, which the server answers.
        JobWire.Sends("CLIENT_CUSTOMMSG_TEAM(215) [int " + (int)TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_GET_TEAM_LIST + ", int 1]",
            () => ClickHud("RootNode/Root/LeftCenterPanel/LeftCenterPanelTweenNode/LeftBtnAni/GroupMoudle/Button_Group"));
        Assert.True(GameHarness.IsOpen<TeamPanel>());
        Transform teams = Panel<TeamPanel>().gameObject.FindChild<Transform>("nearByItemContainer");
        Assert.True(GameHarness.StepUntil(() => teams.GetComponentsInChildren<Text>().Count(t => t.name == "PlayerName") == 2, 2, 5));
        Assert.Equal(new[] { "Bai", "Mei" }, teams.GetComponentsInChildren<Text>().Where(t => t.name == "PlayerName").Select(t => t.text).OrderBy(n => n).ToArray());
        // Creating one: the server puts the role in its new team (TeamID 1) and the list closes itself.
        JobWire.Sends("CLIENT_CUSTOMMSG_TEAM(215) [int 1, int 1]", () => GameHarness.Click(UI + "TeamPanel/CreateTeamBtn"));
        Assert.True(GameHarness.StepUntil(() => !GameHarness.IsOpen<TeamPanel>(), 2, 5));
        // The new team holds the role alone (its team_rec row as leader): the HUD's team list no longer shows Bai.
        GameObject members = Panel<PlayerMainPanel>().gameObject.FindChild("RootNode/Root/LeftCenterPanel/LeftCenterPanelTweenNode/LeftBtnAni/GroupMoudle/TeamMemberContainer");
        Assert.True(GameHarness.StepUntil(() => members.activeInHierarchy, 2, 5));
        Assert.DoesNotContain(members.GetComponentsInChildren<Text>(), t => t.name == "PlayerName");
    }

    [Fact]
    public void TeamZonePanelListsItsZonesOnceAfterAReopen()
    {
        FunctionMenu(true);
        Open<TeamSecretPanel>("RootNode/FunctionPanel/Mid/2/TeamZone");
        Transform zones = Panel<TeamSecretPanel>().gameObject.FindChild<Transform>("zoneItemContainer");
        int shown = zones.Cast<Transform>().Count(t => t.gameObject.activeSelf);
        // teamtype's two team zones.
        Assert.Equal(2, shown);
        CloseBy<TeamSecretPanel>("TeamSecretPanel/CloseBtn");
        Open<TeamSecretPanel>("RootNode/FunctionPanel/Mid/2/TeamZone");
        Assert.Equal(shown, zones.Cast<Transform>().Count(t => t.gameObject.activeSelf));
        CloseBy<TeamSecretPanel>("TeamSecretPanel/CloseBtn");
        FunctionMenu(false);
    }

    [Fact]
    public void GuildListIsShownAGuildIsCreatedAndItsPanelShowsIt()
    {
        JobWire.Sends("CLIENT_CUSTOMMSG_GUILD(203) [int 1, int 0]", () => ClickHud("guild"));
        Assert.True(GameHarness.IsOpen<GuildListPanel>());
        // The default world's two guilds.
        Transform rows = Panel<GuildListPanel>().gameObject.FindChild<Transform>("BG/BGRoot/LBG/ScrollView/Viewport/RankGroup");
        Assert.True(GameHarness.StepUntil(() => rows.GetComponentsInChildren<GuildListItem>().Length == 2, 2, 5));
        // A search refills the selected first row with Guild2: the announcement follows it.
        GameHarness.Type(UI + "GuildListPanel/BG/BGRoot/LBG/Bottom/InputField", "Guild2");
        GameHarness.Click(UI + "GuildListPanel/BG/BGRoot/LBG/Bottom/SearchBtn");
        Assert.True(GameHarness.StepUntil(() => GameHarness.TextAt(UI + "GuildListPanel/BG/BGRoot/RBG/GuildAnounce") == "Lan's guild", 2, 5));
        GameHarness.Type(UI + "GuildListPanel/BG/BGRoot/LBG/Bottom/InputField", "");
        GameHarness.Click(UI + "GuildListPanel/BG/BGRoot/RBG/CreateBtn");
        // A name longer than GuildNameNum is refused.
        GameHarness.Type(UI + "GuildListPanel/BG/CreateGuildPanel/AllPanel/InputField", "Longname");
        Assert.True(SendsNothing("CLIENT_CUSTOMMSG_GUILD(203) [int 0,", () => GameHarness.Click(UI + "GuildListPanel/BG/CreateGuildPanel/AllPanel/ConfirmBtn")));
        GameHarness.Type(UI + "GuildListPanel/BG/CreateGuildPanel/AllPanel/InputField", "Guild3");
        // The server's create result: the list gives way to the guild's own panel, which asks for the guild.
        JobWire.Sends("CLIENT_CUSTOMMSG_GUILD(203) [int 7]", () => GameHarness.Click(UI + "GuildListPanel/BG/CreateGuildPanel/AllPanel/ConfirmBtn"));
        Assert.Contains(GameHarness.Shared.ServerLog, l => l.Contains("CLIENT_CUSTOMMSG_GUILD(203) [int 0, widestr \"Guild3\"]"));
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<GuildInfoPanel>() && !GameHarness.IsOpen<GuildListPanel>(), 2));
        Assert.True(GameHarness.StepUntil(() => GameHarness.TextAt(UI + "GuildInfoPanel/AllPanel/Left/InfoPanel/GuildNameBG/GuildName") == "Guild3", 2, 5));
        // The role is in it (its GuildName, which the guild war reads, set by the server).
        Assert.True(ObjectManager.mRole.IsJionGuild());
        // Its activities (GuildLocalActivity's two rows).
        Assert.Equal(2, Panel<GuildInfoPanel>().gameObject.FindChild<Transform>("AllPanel/Left/ActivityPanel/Content")
            .GetComponentsInChildren<Text>().Count(t => t.name == "textActivityName"));
        // Leaving it after the prompt: the server's quit result closes the panel and clears GuildName.
        GameHarness.Click(UI + "GuildInfoPanel/QuitBtn");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<SystemPrompt>(), 2, 5));
        JobWire.Sends("CLIENT_CUSTOMMSG_GUILD(203) [int 2]", () => GameHarness.Click(UI + "SystemPrompt/sure"));
        Assert.True(GameHarness.StepUntil(() => !GameHarness.IsOpen<GuildInfoPanel>() && !ObjectManager.mRole.IsJionGuild(), 2, 5));
    }

    [Fact]
    public void MarryPanelShowsTheHistoryAndAConfessionIsSent()
    {
        JobWire.Sends("CLIENT_CUSTOMMSG_LOVERS(1111) [int 8]", () => ClickHud("Marry"));
        Assert.True(GameHarness.IsOpen<MarryPanel>());
        // Both award items of DataSet/Marry.
        Transform awards = Panel<MarryPanel>().gameObject.FindChild<Transform>("Panel/All/Left/Award/Scroll View/Viewport/Content");
        Assert.Equal(2, awards.GetComponentsInChildren<NormalItem>().Length);
        // The default world's history (NER_MARRY_LIST_REPLY): two couples.
        Transform history = Panel<MarryPanel>().gameObject.FindChild<Transform>("Panel/All/Right/Scroll View/Viewport/Content");
        Assert.True(GameHarness.StepUntil(() => history.GetComponentsInChildren<Text>().Count(t => t.name == "ManName") == 2, 2, 5));
        Assert.Equal(new[] { "Bai", "Other1" }, history.GetComponentsInChildren<Text>().Where(t => t.name == "ManName").Select(t => t.text).ToArray());
        // Marry: the friend panel's marriage page, then the list of friends one may confess to
        // (MarrySet's intimacy 10 and the other sex: Lan and Mei, not Bai).
        GameHarness.Click(UI + "MarryPanel/Panel/MarryBtn");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<FriendPanel>(), 2));
        GameHarness.Click(UI + "FriendPanel/Root/Bottom/Right/MarriagePanel/Middle/NoInfo/GoMarry");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<MarryListPanel>(), 2));
        Transform candidates = Panel<MarryListPanel>().gameObject.FindChild<Transform>("All/Scroll View/Viewport/Content");
        Text[] names = candidates.GetComponentsInChildren<Text>().Where(t => t.name == "Name").ToArray();
        Assert.Equal(new[] { "Lan", "Mei" }, names.Select(t => t.text).OrderBy(n => n).ToArray());
        Button confess = names.First(t => t.text == "Lan").transform.parent.GetComponentsInChildren<Button>().First(b => b.name == "Confess");
        JobWire.Sends("CLIENT_CUSTOMMSG_LOVERS(1111) [int 1, string \"uid_lan\"]", () => WorldJobTests.Click(confess));
        // The world's confession result (CONFESS_RESULT 0): its notice shows.
        Assert.True(GameHarness.StepUntil(() => UIManager.GetPanelScript<SystemText>().GetComponentsInChildren<Text>().Any(t => t.text == "sys_marry_conpess_req"), 2, 5));
        CloseBy<FriendPanel>("FriendPanel/CloseBtn");
        if (GameHarness.IsOpen<MarryPanel>()) CloseBy<MarryPanel>("MarryPanel/closeBtn");
    }

    [Fact]
    public void RedPacketsAreListedAndAWorldPacketIsSent()
    {
        Open<RedPacketPanel>("RootNode/Root/CenterBottom/FunctionBtns/RedPacket/RedPacketImage/RedPacketBtn");
        // The default world's world list (two packets), asked for on opening.
        Transform rows = Panel<RedPacketPanel>().gameObject.FindChild<Transform>("Root/BG/Middle/Scroll View/Viewport/Content");
        Assert.True(GameHarness.StepUntil(() => rows.GetComponentsInChildren<RedPacketItem>().Length == 2, 2, 5));
        // A guild packet with no guild is refused.
        Assert.True(SendsNothing("CLIENT_CUSTOMMSG_RED_PACKET_MODULE(239) [int 0,", () => GameHarness.Click(UI + "RedPacketPanel/Root/BG/Bottom/SendGuildRPBtn")));
        // A world packet: the rule's least copper (100) and one step (5) above the least shares (5).
        // The password kind chosen and changed back: the packet goes out as a normal one.
        GameHarness.Click(UI + "RedPacketPanel/Root/BG/Bottom/SendWorldRPBtn");
        GameHarness.Find(UI + "RedPacketPanel/Root/RedPacketPanel/BG/Toggles/PasswordToggle").GetComponent<Toggle>().isOn = true;
        GameHarness.Find(UI + "RedPacketPanel/Root/RedPacketPanel/BG/Toggles/NormalToggle").GetComponent<Toggle>().isOn = true;
        GameHarness.Click(UI + "RedPacketPanel/Root/RedPacketPanel/BG/CountInputField/Add");
        GameHarness.Type(UI + "RedPacketPanel/Root/RedPacketPanel/BG/ContentInputField", "rp_wish_3");
        JobWire.Sends("CLIENT_CUSTOMMSG_RED_PACKET_MODULE(239) [int 0, int 0, int 100, int 10, widestr \"rp_wish_3\", widestr \"\"]",
            () => GameHarness.Click(UI + "RedPacketPanel/Root/RedPacketPanel/BG/ConfirmBtn"));
        // The world's list with the role's own packet: three rows, one of them the role's.
        Assert.True(GameHarness.StepUntil(() => rows.GetComponentsInChildren<RedPacketItem>().Length == 3, 2, 5));
        Assert.Contains(rows.GetComponentsInChildren<Text>(), t => t.name == "Name" && t.text == GameHarness.TextAt(HUD + "roleName"));
        CloseBy<RedPacketPanel>("RedPacketPanel/Root/BG/Up/CloseBtn");
    }

    [Fact]
    public void SwornListShowsTheBondAndABondIsAsked()
    {
        Open<FriendPanel>("friends");
        GameHarness.Click(UI + "FriendPanel/SwornBtn");
        // The bonds with women (friend_rec relation 1, sex 2): Mei, and the slot to ask for one more.
        GameHarness.Click(UI + "FriendPanel/SwornPanel/" + (ObjectManager.mRole.sex == 2 ? "swornForMan" : "swornForWomen"));
        LoopVerticalScrollRect list = Panel<FriendPanel>().gameObject.FindChild<LoopVerticalScrollRect>("SwornPanel/SwornList");
        Assert.Equal(2, list.totalCount);
        Button add = Cells(list).Select(t => t.transform).Concat(list.GetComponentsInChildren<Transform>()).First(t => t.name == "BtnAdd").GetComponent<Button>();
        WorldJobTests.Click(add);
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<RequestSwornPanel>(), 2));
        // The friends close enough to ask (intimacy 15, not yet bonded): Lan.
        LoopScrollRect friends = Panel<RequestSwornPanel>().mLoopScrollRect;
        Assert.Equal(new[] { "Lan" }, Cells(friends).Where(t => t.name == "Text_Name").Select(t => t.text).ToArray());
        WorldJobTests.Click(Cells(friends).First(t => t.name == "Text_Name").GetComponentInParent<Button>());
        // The default bag's bond token lets it be asked; the world answers with the bond (friend_rec relation 1): Lan is listed.
        JobWire.Sends("CLIENT_CUSTOMMSG_FRIEND(202) [int 19, string \"uid_lan\"]", () => GameHarness.Click(UI + "RequestSwornPanel/Root/Button"));
        CloseBy<RequestSwornPanel>("RequestSwornPanel/CloseBtn");
        GameHarness.Click(UI + "FriendPanel/SwornPanel/" + (ObjectManager.mRole.sex == 2 ? "swornForMan" : "swornForWomen"));
        Assert.True(GameHarness.StepUntil(() => list.totalCount == 3 && Cells(list).Any(t => t.name == "Name" && t.text == "Lan"), 2, 5));
        CloseBy<FriendPanel>("FriendPanel/CloseBtn");
    }

    [Fact]
    public void MasterApprenticeListIsAskedAndShownAndARecruitIsPosted()
    {
        Open<FriendPanel>("friends");
        GameHarness.Click(UI + "FriendPanel/ShiTuBtn");
        // A role with no master yet sees its apprentice slots; an empty slot's add button opens the recruit list.
        GameObject ma = Panel<FriendPanel>().gameObject.FindChild("Root/Bottom/Right/ShiTuMiddle");
        Button add = ma.GetComponentsInChildren<Button>().First(b => b.name == "BtnAdd");
        JobWire.Sends("CLIENT_CUSTOMMSG_MASTER_APPRENTICE(268) [int 15]", () => WorldJobTests.Click(add));
        // The default world's list (SC_MASTERAPRTC_QUERY_RECRUIT): Bai and Lan.
        Transform recruits = Panel<FriendPanel>().gameObject.FindChild<Transform>("Root/BottomApprentice/Root/Middle/MainScroll/Viewport/Content");
        System.Func<string[]> names = () => recruits.GetComponentsInChildren<Text>()
            .Where(t => t.name == "Name" && t.transform.parent.name == "Name").Select(t => t.text).OrderBy(n => n).ToArray();
        Assert.True(GameHarness.StepUntil(() => names().SequenceEqual(new[] { "Bai", "Lan" }), 2, 5));
        // Posting a recruit needs words.
        const string bottom = UI + "FriendPanel/Root/BottomApprentice/Root/Bottom/";
        GameHarness.Type(bottom + "InputArea02", "");
        Assert.True(SendsNothing("CLIENT_CUSTOMMSG_MASTER_APPRENTICE(268) [int 16,", () => GameHarness.Click(bottom + "RecruitMasterBtn")));
        GameHarness.Type(bottom + "InputArea02", "ma_3");
        JobWire.Sends("CLIENT_CUSTOMMSG_MASTER_APPRENTICE(268) [int 16, widestr \"ma_3\"]", () => GameHarness.Click(bottom + "RecruitMasterBtn"));
        // The world keeps the words (MasterAprtcContent): they show and the button cancels them, which the world clears.
        Assert.True(GameHarness.StepUntil(() => GameHarness.TextAt(bottom + "InputArea02/Placeholder") == "ma_3", 2, 5));
        Assert.Equal("FriendPanel_ReleaseRecruitCancel", GameHarness.TextAt(bottom + "RecruitMasterBtn/Text"));
        JobWire.Sends("CLIENT_CUSTOMMSG_MASTER_APPRENTICE(268) [int 17]", () => GameHarness.Click(bottom + "RecruitMasterBtn"));
        Assert.True(GameHarness.StepUntil(() => GameHarness.TextAt(bottom + "RecruitMasterBtn/Text") == "FriendPanel_ReleaseRecruitOK", 2, 5));
        GameHarness.Click(UI + "FriendPanel/Root/BottomApprentice/Bg/ClostBtn");
        CloseBy<FriendPanel>("FriendPanel/CloseBtn");
    }

    /// <summary>The server's ViewRemove (SM_VIEW_REMOVE_OBJECT) through ServerHandle's dispatcher.</summary>
    static void RemoveFromBag(int view, int index)
    {
        var msg = new Galletro.Client.Core.Protocol.MessageServerViewRemoveObject { ViewId = (uint)view, ObjId = index };
        ((GameCore)Instance.Get<Game>().GetCore()).GetNetInfo(0).Dispatcher.Dispatch((int)Galletro.Client.Core.Gameplay.SERVER_MSG.SERVER_MSG_VIEW_REMOVE_OBJECT, msg);
        GameHarness.StepUntil(() => false, 0.1);
    }
}
