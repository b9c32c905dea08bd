// The activity, dungeon, boss, settings and sound jobs the user's way: the HUD
// button, the panel's own buttons, the request in the server's log and the fed reply on the panel, on GameHarness.
using System;
using System.Linq;
using Galletro.Client.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[Collection(GameHarness.Collection)]
public class ActivitySettingJobTests
{
    const string UI = "UIRoot/UICamera/";
    const string HUD = UI + "PlayerMainPanel/";
    readonly GameHarness game = GameHarness.Shared;

    public ActivitySettingJobTests() { game.CreateRoleAndEnter("ActSet"); }

    /// <summary>The player's click on this very object (clones share their names, so no path).</summary>
    static void Tap(GameObject go)
    {
        var data = new PointerEventData(EventSystem.current);
        ExecuteEvents.Execute(go, data, ExecuteEvents.pointerClickHandler);
        GameHarness.StepUntil(() => false, 0.1, 2);
    }

    /// <summary>The panel's own close button (it hides the panel, which lets go of its listeners).</summary>
    static void CloseBy(string button)
    {
        GameHarness.Click(button);
        GameHarness.StepUntil(() => false, 0.2, 2);
    }

    static GameObject Open<T>(string hudButton) where T : PanelLogic
    {
        // A HUD button with a cool-down takes no click until it ends.
        GameHarness.StepUntil(() => GameHarness.Find(HUD + hudButton).GetComponent<Button>().interactable, 1);
        GameHarness.Click(HUD + hudButton);
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<T>(), 3, 5), typeof(T) + " open");
        return UIManager.GetPanelScript<T>().gameObject;
    }

    [Fact]
    public void ActivityDegreeChestsShowTheRecordAndOnlyTheReadyOneIsClaimed()
    {
        GameObject panel = Open<ActivityPanel>("RootNode/Root/RightTopPanel/HideRightTop/activity");
        Assert.Equal("30", panel.FindChild<Text>("curDegree").text);
        // The week's calendar: one row a weekday, each with its activities' times.
        Transform weeks = panel.FindChild<Transform>("prefabContainer");
        Assert.Equal(7, weeks.childCount);
        Assert.Equal("20:00", weeks.GetChild(0).gameObject.FindChild<Text>("acTime").text);
        // activity_award_rec: 20 ready (state 1), 50 and 100 not reached (state 0).
        Transform chests = panel.FindChild<Transform>("ActivityDegreeItemContainer");
        Assert.Equal(new[] { "20", "50", "100" }, chests.Cast<Transform>().Select(c => c.gameObject.FindChild<Text>("degree").text));
        Assert.True(chests.GetChild(0).Find("icon").gameObject.activeSelf);
        Assert.False(chests.GetChild(1).Find("icon").gameObject.activeSelf);
        JobWire.Sends("CLIENT_CUSTOMMSG_DAILY_ACTIVITY(228) [int 1, int 20]", () => Tap(chests.GetChild(0).Find("icon").gameObject));
        // The default world answers the claim (228 [1, 20]): chest 20's award (award_1: copper and an item) shows.
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<TaskAwardPanel>(), 2, 5));
        Assert.Equal(new[] { "CapitalCopper", "Item9001" }, AwardsShown().OrderBy(n => n));
        Assert.Equal(new[] { "1", "100" }, Awards().Select(i => i.m_itemCount.text).OrderBy(n => n));
        GameHarness.Click(UI + "TaskAwardPanel/CancelBtn");
        // ... and marks it claimed (activity_award_rec state 2): its claim button goes.
        Assert.True(GameHarness.StepUntil(() => chests.GetChild(0).Find("icon01").gameObject.activeSelf, 2, 5));
        Assert.False(chests.GetChild(0).Find("icon").gameObject.activeSelf);
        // A chest not reached yet only shows what it holds (award_2, award_3); nothing is claimed.
        int before = game.ServerLog.Count;
        foreach (int chest in new[] { 1, 2 })
        {
            Tap(chests.GetChild(chest).Find("icon02").gameObject);
            Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<TaskAwardPanel>(), 2, 5));
            Assert.Equal(3, AwardsShown().Length);
            GameHarness.Click(UI + "TaskAwardPanel/CancelBtn");
        }
        Assert.DoesNotContain(game.ServerLog.Skip(before), l => l.Contains("DAILY_ACTIVITY(228)"));
        Job.Close<ActivityPanel>();
    }

    /// <summary>The award panel's items by name (the item's id, its colour tag taken off).</summary>
    static NormalItem[] Awards() => GameHarness.Find(UI + "TaskAwardPanel/Awards").GetComponentsInChildren<NormalItem>();
    static string[] AwardsShown() => Awards().Select(i => System.Text.RegularExpressions.Regex.Replace(i.gameObject.FindChild<Text>("ItemName").text, "<[^>]+>", "")).ToArray();

    [Fact]
    public void ActivityTabsListTheRecordsActivitiesAndGoOpensThem()
    {
        GameObject panel = Open<ActivityPanel>("RootNode/Root/RightTopPanel/HideRightTop/activity");
        System.Func<ActivityItem[]> shown = () => panel.FindChild<Transform>("activityContainer").GetComponentsInChildren<ActivityItem>().Where(i => i.gameObject.activeSelf).ToArray();
        // daily_activity_rec's daily ones, the higher Index first: escort (2), spy (5) and Act_1, done (1 of 1) and so with no go button.
        Assert.Equal(new[] { "Act_2", "Act_5", "Act_1" }, shown().Select(i => i.gameObject.FindChild<Text>("name").text));
        Assert.Contains("DailyZonePanel_Finish", shown()[2].gameObject.FindChild<Text>("Time").text);
        Assert.False(shown()[2].gameObject.FindChild("gotBtn").activeSelf);
        // The calendar's entry shows its record's activity (none without the record).
        Tap(panel.FindChild<Transform>("prefabContainer").GetChild(0).gameObject.FindChild<Transform>("acContainer").GetChild(0).gameObject);
        Assert.Equal("Act_1", panel.FindChild<Text>("activityTitle").text);
        GameHarness.Click(UI + "ActivityPanel/DesClosedBtn");
        // The limited-time tab: the world boss (4) and the guild war (36).
        GameHarness.Click(UI + "ActivityPanel/Tab02");
        Assert.Equal(new[] { "Act_4", "Act_36" }, shown().Select(i => i.gameObject.FindChild<Text>("name").text));
        // Back on the daily tab, the spy's go button opens the spy panel, which the default world's task shows.
        GameHarness.Click(UI + "ActivityPanel/Tab01");
        JobWire.Sends("CLIENT_CUSTOMMSG_QUEST_MSG(801) [int 24, int 6]", () => Tap(shown()[1].gameObject.FindChild("gotBtn")));
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<SpyPanel>(), 3, 5));
        Job.Close<SpyPanel>();
        Job.Close<ActivityPanel>();
    }

    [Fact]
    public void ActivityBossTabListsTheBossesAndTheFieldFloorsFromTheReply()
    {
        GameObject panel = Open<ActivityPanel>("RootNode/Root/RightTopPanel/HideRightTop/activity");
        JobWire.Sends("CLIENT_CUSTOMMSG_QUERY_BOSS_INFO(403) []", () => GameHarness.Click(UI + "ActivityPanel/Tab04"));
        GameHarness.StepUntil(() => false, 0.3, 2);
        Transform bosses = panel.FindChild<Transform>("bossItemContaienr");
        // Personal bosses: P2 asks level 30, so the level-2 role sees its level limit and no go button.
        Assert.Equal(new[] { "boss_P1", "boss_P2" }, bosses.Cast<Transform>().Select(b => b.gameObject.FindChild<Text>("bossName").text));
        Assert.True(bosses.GetChild(0).gameObject.FindChild("gotBtn").activeSelf);
        Assert.False(bosses.GetChild(1).gameObject.FindChild("gotBtn").activeSelf);
        Assert.True(bosses.GetChild(1).gameObject.FindChild("limitLevel").activeSelf);
        // The default world's reply: boss count, then (index, seconds left, total) each; F1 is up (0 s left).
        GameHarness.Click(UI + "ActivityPanel/outBossBtn");
        GameHarness.StepUntil(() => false, 0.1, 2);
        Assert.Equal(5, panel.FindChild<Transform>("btnContainer").childCount);
        GameObject f1 = Assert.Single(bosses.Cast<Transform>()).gameObject;
        Assert.Equal("boss_F1", f1.FindChild<Text>("bossName").text);
        Assert.Equal("BossRefreshState", f1.FindChild<Text>("bossState").text);
        // Floor 3's boss is not in the reply: it is listed, its state the refresh one.
        Tap(panel.FindChild<Transform>("btnContainer").GetChild(2).gameObject);
        GameObject f3 = Assert.Single(bosses.Cast<Transform>()).gameObject;
        Assert.Equal(new[] { "boss_F3", "BossRefreshState" }, new[] { "bossName", "bossState" }.Select(n => f3.FindChild<Text>(n).text));
        Job.Close<ActivityPanel>();
    }

    [Fact]
    public void SevenDayListsTheDaysGoalsClaimsTheReachedOneAndHidesCleanly()
    {
        GameObject panel = Open<SevenDayAwardPanel>("SevenDay");
        Transform goals = panel.FindChild<Transform>("BG/SevenDayMiddle/prefabContainer");
        // Day 1: goal 1 reached (3/3, state 1: claimable), goal 2 at 100/500, goals 4 and 5 not started.
        Assert.Equal(4, goals.childCount);
        GameObject reached = goals.GetChild(0).gameObject, open = goals.GetChild(1).gameObject;
        Assert.Equal("seven_cond_power", open.FindChild<Text>("condition").text);
        Assert.Contains("100", open.FindChild<Text>("progress").text);
        Assert.True(reached.FindChild("awardBtn").activeSelf);
        Assert.False(open.FindChild("awardBtn").activeSelf);
        Assert.Contains(">3</color>/3", reached.FindChild<Text>("progress").text);
        JobWire.Sends("CLIENT_CUSTOMMSG_SEVEN_DAY_OBJ(280) [int 0, int 1, int 2]", () => Tap(reached.FindChild("awardBtn")));
        // The default world answers with the goal's award and marks it claimed (seven_day_obj_award state 2).
        Assert.True(GameHarness.StepUntil(() => goals.GetChild(0).gameObject.FindChild("haveAward").activeSelf, 2, 5));
        // ... and counts its 2 stars in the total.
        Assert.True(GameHarness.StepUntil(() => panel.FindChild<Text>("curDegree").text == "2", 2, 5));
        Assert.False(goals.GetChild(0).gameObject.FindChild("awardBtn").activeSelf);
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<TaskAwardPanel>(), 2, 5));
        Assert.Equal(new[] { "Item9201", "Item9202" }, AwardsShown().OrderBy(n => n));
        Job.Close<TaskAwardPanel>();
        // Day 2 is not reached by a role created today: its goal is shown locked, with no buttons.
        Transform days = panel.FindChild<Transform>("BG/SevenDayMiddle/dayItemContainer");
        Assert.Equal(7, days.childCount);
        Tap(days.GetChild(1).gameObject);
        GameObject locked = Assert.Single(goals.Cast<Transform>()).gameObject;
        Assert.True(locked.FindChild("notOpen").activeSelf);
        Assert.False(locked.FindChild("awardBtn").activeSelf || locked.FindChild("goBtn").activeSelf);
        // The star chests (SevenDayAward): none reached yet, so a tap shows the chest's award and claims nothing.
        Transform chests = panel.FindChild<Transform>("BG/SevenDayMiddle/sevenDayAwardContainer");
        Assert.Equal(new[] { "5", "15" }, chests.Cast<Transform>().Select(c => c.gameObject.FindChild<Text>("degree").text));
        Assert.False(chests.GetChild(0).Find("icon").gameObject.activeSelf);
        int before = game.ServerLog.Count;
        Tap(chests.GetChild(0).Find("icon02").gameObject);
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<TaskAwardPanel>(), 2, 5));
        Assert.Equal(new[] { "Item9201", "Item9202" }, AwardsShown().OrderBy(n => n));
        Assert.DoesNotContain(game.ServerLog.Skip(before), l => l.Contains("SEVEN_DAY_OBJ(280) [int 1"));
        Job.Close<TaskAwardPanel>();
        // Hiding it (another HUD panel opens over it) leaves the next panel free to open.
        Open<ActivityPanel>("RootNode/Root/RightTopPanel/HideRightTop/activity");
        Job.Close<ActivityPanel>();
        Job.Close<SevenDayAwardPanel>();
    }

    [Fact]
    public void WorldBossPanelAsksForTheBossAndGoesToItOnceOpen()
    {
        // The default world pushes the boss open (CLIENT_WORLD_BOSS_COMMON [0]) on Ready.
        Assert.True(GameHarness.StepUntil(() => WorldBossManager.bossStart, 2, 5));
        Assert.True(Job.Sends(() => GameHarness.Click(HUD + "worldBoss"), "CLIENT_CUSTOMMSG_WORLD_BOSS_ACTIVE(238) [int 3]"));
        // The default world's BASE_INFO: count, then (scene, last killer, state) each; scene 801's boss of the hour.
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<BossPanel>(), 3, 5));
        GameObject panel = UIManager.GetPanelScript<BossPanel>().gameObject;
        Assert.StartsWith("boss_W", panel.FindChild<Text>("BossName").text);
        Assert.True(panel.FindChild("LastKiller").activeSelf);
        // Its awards (WorldBossAward for scene 801): the top rank's and the joiners'.
        GameHarness.Click(UI + "BossPanel/AwardBtn");
        Assert.Equal(new[] { "WorldBossAward_Rank1", "WorldBossAward_Join" },
            panel.FindChild<Transform>("awardContainer").Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.gameObject.FindChild<Text>("awardDes").text));
        GameHarness.Click(UI + "BossPanel/awardBackBtn");
        // Open: the go asks for the trip; the world moves the role into the boss's scene, whose HUD shows the boss part
        // and the damage ranking the scene pushes (the role second, 1200).
        Assert.True(Job.Sends(() => GameHarness.Click(UI + "BossPanel/FindPathBtn"), "CLIENT_CUSTOMMSG_WORLD_BOSS_ACTIVE(238) [int 0, int 801]"));
        Job.Close<BossPanel>();
        SceneChangeJobTests.InScene(801);
        GameObject part = GameHarness.Find(HUD + "RootNode/Root/LeftCenterPanel/LeftCenterPanelTweenNode/LeftBtnAni/WorldBossMoudle");
        Assert.True(part.activeInHierarchy);
        Assert.Equal(("2", "1200"), (GameHarness.TextAt(HUD + "BossRankPanel/MyRank"), GameHarness.TextAt(HUD + "BossRankPanel/MyHit")));
        // The boss's award (ACTOR_AWARD: rank, damage, reward) with no items earned still shows the settlement.
        JobWire.Feed(CMsgHeader.CLIENT_WORLD_BOSS_COMMON, (int)WorldBossManager.SC_WORLD_BOSS_MSG.SC_WORLD_BOSS_ACTIVE_ACTOR_AWARD, 2, 1200, WideStr.Make(""));
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<WorldBossSettlementPanel>(), 2, 5));
        Job.Close<WorldBossSettlementPanel>();
        // The leave asks first; its OK brings the role back home.
        GameHarness.Click(HUD + "FightTime/QuitActivity");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<SystemPrompt>(), 2, 2));
        Assert.True(Job.Sends(() => GameHarness.Click(UI + "SystemPrompt/sure"), "CLIENT_CUSTOMMSG_WORLD_BOSS_ACTIVE(238) [int 1]"));
        SceneChangeJobTests.InScene(101);
        Assert.False(part.activeInHierarchy || GameHarness.Find(HUD.TrimEnd('/')).FindChild("MyRank").activeInHierarchy || GameHarness.Find(HUD + "FightTime/QuitActivity").activeInHierarchy);
    }

    [Fact]
    public void SettingsShowTheConfiguredPlayerCountAndKeepTheSoundSwitches()
    {
        GameObject panel = Open<PlayerSettingPanel>("system");
        string right = UI + "PlayerSettingPanel/CenterPanel/RightPart/";
        Slider players = GameHarness.Find(right + "ScreenRoles/Slider2").GetComponent<Slider>();
        Assert.Equal((5f, 50f), (players.minValue, players.maxValue));
        // The count kept from before (the quality's default on a first start), within that range.
        Assert.Equal(SystemSetting.ScreenCount.ToString(), GameHarness.TextAt(right + "ScreenRoles/roleNum"));
        Assert.InRange(SystemSetting.ScreenCount, 5, 50);
        players.value = 30;
        Assert.Equal("30", GameHarness.TextAt(right + "ScreenRoles/roleNum"));
        // The music and sound switches go to PlayerPrefs at once.
        bool music = SystemSetting.Music, sound = SystemSetting.Sound;
        GameHarness.Find(right + "MusicEffect/music/Toggle").GetComponent<Toggle>().isOn = !music;
        GameHarness.Find(right + "MusicEffect/effect/Toggle").GetComponent<Toggle>().isOn = !sound;
        Assert.Equal((!music, !sound), (SystemSetting.Music, SystemSetting.Sound));
        Assert.Equal(!music ? 1 : 0, PlayerPrefs.GetInt("Music", -1));
        // Escape-stuck asks first; cancelling sends nothing.
        int before = game.ServerLog.Count;
        GameHarness.Click(UI + "PlayerSettingPanel/CenterPanel/LeftPart/Grid/offLine");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<SystemPrompt>(), 2, 5));
        GameHarness.Click(UI + "SystemPrompt/cancel");
        GameHarness.StepUntil(() => false, 0.3, 5);
        Assert.DoesNotContain(game.ServerLog.Skip(before), l => l.Contains("ESCAPE_LOCK"));
        GameHarness.Click(UI + "PlayerSettingPanel/CenterPanel/LeftPart/Grid/offLine");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<SystemPrompt>(), 2, 5));
        Assert.True(Job.Sends(() => GameHarness.Click(UI + "SystemPrompt/sure"), "CLIENT_CUSTOMMSG_ESCAPE_LOCK(12) []"));
        GameHarness.Find(right + "MusicEffect/music/Toggle").GetComponent<Toggle>().isOn = music;
        GameHarness.Find(right + "MusicEffect/effect/Toggle").GetComponent<Toggle>().isOn = sound;
        // The back button hides the panel, kept for reuse; the count (1.3 times the shown players) goes out in
        // OnClose, when the panel is closed for good (evicted from the kept panels, or at the session's end).
        GameHarness.Click(UI + "PlayerSettingPanel/LeftTopPanel/Image/backBtn");
        Assert.False(GameHarness.IsOpen<PlayerSettingPanel>());
    }

    [Fact]
    public void QualityTabsMarkTheStoredQualityAndRefuseOneAboveTheRecommendation()
    {
        Open<PlayerSettingPanel>("system");
        string panel = UI + "PlayerSettingPanel/";
        Slider players = GameHarness.Find(panel + "CenterPanel/RightPart/ScreenRoles/Slider2").GetComponent<Slider>();
        float kept = players.value;
        Func<string> marked = () => new[] { "Tab00", "Tab01", "Tab02", "Tab03" }.Single(t => GameHarness.Find(panel + t + "/Tab01Selected").activeSelf);
        // The stored quality (the device's recommendation, MIDDLE, on a first start) marks its tab.
        Assert.Equal(GameQuality.MIDDLE, SystemSetting.ImageQuality);
        Assert.Equal("Tab02", marked());
        // Low: its tab and its default player count (Quality_ScreenRole_Low_Default).
        GameHarness.Click(panel + "Tab01");
        Assert.Equal(("Tab01", "10"), (marked(), GameHarness.TextAt(panel + "CenterPanel/RightPart/ScreenRoles/roleNum")));
        // High is above the recommendation: refused with a notice, Low stays marked.
        GameHarness.Click(panel + "Tab03");
        Assert.Equal("Tab01", marked());
        Assert.True(GameHarness.StepUntil(() => UIManager.GetPanelScript<SystemText>().GetComponentsInChildren<Text>().Any(t => t.text == "QualitySetting"), 2, 5));
        GameHarness.Click(panel + "Tab02");
        Assert.Equal(("Tab02", "20"), (marked(), GameHarness.TextAt(panel + "CenterPanel/RightPart/ScreenRoles/roleNum")));
        players.value = kept;
        GameHarness.Click(panel + "LeftTopPanel/Image/backBtn");
        Assert.False(GameHarness.IsOpen<PlayerSettingPanel>());
    }

    [Fact]
    public void SecretDungeonChaptersComeFromTheRecordsAndSweepAgain()
    {
        GameObject panel = Open<SecretCloneSelectPanel>("secret");
        // clone_scene_rec holds chapter 1's two stages: chapter 1 open, chapter 2 locked behind task 92010.
        Transform tabs = panel.FindChild<Transform>("AllPanel/Mid/Bottom/TabScrollView/Viewport/Content");
        Assert.Equal(2, tabs.childCount);
        Assert.False(tabs.GetChild(0).gameObject.FindChild("Title/Bg").activeSelf);
        Assert.True(tabs.GetChild(1).gameObject.FindChild("Title/Bg").activeSelf);
        Tap(tabs.GetChild(1).gameObject.FindChild("Title/ItemBtn"));
        Assert.Equal(0, tabs.GetChild(1).gameObject.GetComponentsInChildren<SecretCloneItem>().Length);
        Tap(tabs.GetChild(0).gameObject.FindChild("Title/ItemBtn"));
        Assert.True(GameHarness.StepUntil(() => tabs.GetChild(0).gameObject.GetComponentsInChildren<SecretCloneItem>().Length == 2, 3, 5));
        SecretCloneItem first = tabs.GetChild(0).gameObject.GetComponentsInChildren<SecretCloneItem>()[0];
        Assert.Equal("SecretStory_1_9101_1", first.gameObject.FindChild<Text>("labTitle").text);
        // The server's sweep result (scene, money, exp, real money, VIP times, item count), then a sweep again.
        JobWire.Feed(CMsgHeader.CLIENT_MSG_SECRET_HANDLE, (int)MessageDefine.SecretSecondMsg.SECRET_SCENE_SWEEP, 9101, 300L, 400L, 0, 0, 0);
        Assert.True(GameHarness.IsOpen<SecretSweepPanel>());
        Assert.Contains("300", UIManager.GetPanelScript<SecretSweepPanel>().gameObject.FindChild<Text>("AllPanel/Content/ScrollView/Viewport/Content/template/Intro/labMoney").text);
        Assert.True(Job.Sends(() => GameHarness.Click(UI + "SecretSweepPanel/BtnSweep"), "CLIENT_CUSTOMMSG_QUERY_SCENE(218) [int 6, int 9101]"));
        Job.Close<SecretSweepPanel>();
        Job.Close<SecretCloneSelectPanel>();
    }

    [Fact]
    public void DailyZonesListTheOpenZonesAndAskForAMonthCardBeforeTheAutoSweep()
    {
        GameObject panel = Open<DailyZonePanel>("daily");
        Transform zones = panel.FindChild<Transform>("BG/Scroll View/Viewport/Content");
        // The money and award zones (MoneySecret 9301/9302, AwardSecret 9401), each with its record.
        Assert.Equal(new[] { "DailyZone_secret_9301_Title", "DailyZone_secret_9401_Title" }, zones.Cast<Transform>().Select(z => z.gameObject.FindChild<Text>("Title").text));
        Tap(zones.GetChild(0).gameObject);
        // Level 2 reaches 9301 (level 1) and not yet 9302 (level 10), shown as the next tier.
        Assert.Equal("DailyZone_secret_9301_Title", GameHarness.TextAt(UI + "DailyZonePanel/SelectBG/Title"));
        Assert.True(GameHarness.Find(UI + "DailyZonePanel/SelectBG/TaskItem/NextLv").activeSelf);
        Assert.Equal("DailyZonePanel_SweepTip", GameHarness.TextAt(UI + "DailyZonePanel/SelectBG/TaskItem/NeedMoney"));
        // No month card: the auto sweep offers the card instead of sending.
        int before = game.ServerLog.Count;
        GameHarness.Click(UI + "DailyZonePanel/SelectBG/TaskItem/AutoSweepBtn");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<CardsTipPanel>(), 2, 5));
        Assert.DoesNotContain(game.ServerLog.Skip(before), l => l.Contains("QUERY_SCENE(218) [int 24"));
        Job.Close<CardsTipPanel>();
        Job.Close<DailyZonePanel>();
    }

    /// <summary>The server's dynamic-activity message (CLIENT_MSH_QUERY_INFO): sub-message, then its fields.</summary>
    static void Activities(MessageDefine.ServerToCustom sub, params object[] args)
        => JobWire.Feed(CMsgHeader.CLIENT_MSH_QUERY_INFO, new object[] { (int)sub }.Concat(args).ToArray());

    [Fact]
    public void LimitedActivitiesComeFromTheReplyAndEachTabAsksForItsState()
    {
        GameObject panel = null;
        // The list asked for (0, belong type 1) and the default world's reply: mount steps (10), meridians (11) and the wish (17);
        // an online-time one (2) is not a limited activity. Each tab asks for its activity's state.
        Assert.True(Job.Sends(() => panel = Open<LimitActivityPanel>("limitBtn"), "CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY(107) [int 0, int 1]"));
        Transform tabs = panel.FindChild<Transform>("TabGrid");
        System.Func<string[]> shown = () => tabs.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.gameObject.FindChild<Text>("Text").text).ToArray();
        Assert.True(GameHarness.StepUntil(() => shown().Length == 3, 3, 5));
        Assert.Equal(new[] { "Limit_Meridian", "Limit_Ride", "Limit_Wish" }, shown().OrderBy(t => t));
        System.Func<string, GameObject> tab = text => tabs.Cast<Transform>().Select(t => t.gameObject).First(t => t.activeSelf && t.FindChild<Text>("Text").text == text);
        Assert.True(Job.Sends(() => Tap(tab("Limit_Meridian")), "CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY(107) [int 1, int 11]"));
        // The default world's state of 11 asks for its awards (2, 11), which list its two steps, not reached yet.
        Assert.True(GameHarness.StepUntil(() => GameHarness.TextAt(UI + "LimitActivityPanel/activityDesc") == "Limit_Meridian_Desc", 3, 5));
        WelfareItem[] awards = panel.FindChild<Transform>("awardList").GetComponentsInChildren<WelfareItem>();
        Assert.Equal(new[] { "Limit_Meridian_1", "Limit_Meridian_2" }, awards.Select(a => a.gameObject.FindChild<Text>("awardDesc").text));
        Assert.All(awards, a => Assert.True(a.gameObject.FindChild("notComnpleteBtn").activeSelf));
        Assert.True(Job.Sends(() => Tap(tab("Limit_Ride")), "CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY(107) [int 1, int 10]"));
        CloseBy(UI + "LimitActivityPanel/CloseBtn");
    }

    [Fact]
    public void WonderfulActivitiesListTheReplyAndTheWelfareFundIsBought()
    {
        GameObject panel = null;
        Assert.True(Job.Sends(() => panel = Open<WonderfulActivityPanel>("wonderfulBtn"), "CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY(107) [int 0, int 3]"));
        // The default world's list (belong type 3): online time (2) and level (3).
        Transform tabs = panel.FindChild<Transform>("TabGrid");
        Assert.True(GameHarness.StepUntil(() => tabs.Cast<Transform>().Any(t => t.gameObject.activeSelf && t.gameObject.FindChild<Text>("Text").text == "Wonder_Level"), 3, 5));
        GameObject online = tabs.Cast<Transform>().Select(t => t.gameObject).First(t => t.activeSelf && t.FindChild<Text>("Text").text == "Wonder_Online");
        Assert.Contains(tabs.Cast<Transform>(), t => t.gameObject.activeSelf && t.gameObject.FindChild<Text>("Text").text == "Wonder_Level");
        Assert.True(Job.Sends(() => Tap(online), "CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY(107) [int 1, int 2]"));
        // The welfare fund tab: its levels (FundItem) listed, bought for FundPrice gold after a prompt.
        GameObject fundTab = tabs.Cast<Transform>().Select(t => t.gameObject).First(t => t.activeSelf && t.FindChild<Text>("Text").text == "WelfarePanel_Fundation");
        Tap(fundTab);
        Assert.Equal("50", GameHarness.TextAt(UI + "WonderfulActivityPanel/Foundation/Price"));
        Assert.Equal(2, panel.FindChild<Transform>("Foundation/Scroll View/Viewport/awardList").Cast<Transform>().Count(t => t.gameObject.activeSelf));
        GameHarness.Click(UI + "WonderfulActivityPanel/Foundation/receiveBtn");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<SystemPrompt>(), 2, 5));
        Assert.True(Job.Sends(() => GameHarness.Click(UI + "SystemPrompt/sure"), "CLIENT_CUSTOMMSG_FUND(288) [int 1]"));
        // The default world sets the fund bought (PlayerFundFlag bit 0): the buy button goes, the level-1 item is claimable.
        Assert.True(GameHarness.StepUntil(() => !GameHarness.Find(UI + "WonderfulActivityPanel/Foundation/receiveBtn").activeSelf, 2, 5));
        string awards = UI + "WonderfulActivityPanel/Foundation/Scroll View/Viewport/awardList/";
        Assert.True(GameHarness.Find(awards + "Prefab_FundationItem001/receiveBtn").activeSelf);
        // Its claim: the world sets the item's bit (PlayerFundFlag 3), so the level-1 row (100) shows claimed, after the one not reached.
        Assert.True(Job.Sends(() => GameHarness.Click(awards + "Prefab_FundationItem001/receiveBtn"), "CLIENT_CUSTOMMSG_FUND(288) [int 2, int 1]"));
        Assert.True(GameHarness.StepUntil(() => GameHarness.TextAt(awards + "Prefab_FundationItem002/MoneyNum") == "100" && GameHarness.Find(awards + "Prefab_FundationItem002/haveReceiveBtn").activeSelf, 2, 5));
        Assert.Equal("FoundationPanel_HaveReceivedBtnText", GameHarness.TextAt(awards + "Prefab_FundationItem002/haveReceiveBtn/Text"));
        CloseBy(UI + "WonderfulActivityPanel/CloseBtn");
    }

    [Fact]
    public void CumulativeChargeListsTheTiersAndOnlyTheReachedOneIsClaimed()
    {
        GameObject panel = null;
        // The state asked for (1, 8): the default world opens the charge activity (8) and sends its state, whose
        // arrival asks for the tiers (2, 8).
        int before = game.ServerLog.Count;
        Assert.True(Job.Sends(() => panel = Open<CumulativeChargePanel>("firstrecharge"), "CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY(107) [int 2, int 8]"));
        Assert.Contains(game.ServerLog.Skip(before), l => l.Contains("CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY(107) [int 1, int 8]"));
        // The default world's tiers (id, name = amount, unlock, skipped, items, total, left): dynamic_act_award_record has 1 ready (3), 2 not reached (1).
        Transform tiers = panel.FindChild<Transform>("prefabContainer");
        Assert.True(GameHarness.StepUntil(() => tiers.childCount == 2, 3, 5));
        Assert.True(tiers.GetChild(0).gameObject.FindChild("GetBtn").activeSelf);
        Assert.False(tiers.GetChild(1).gameObject.FindChild("GetBtn").activeSelf);
        // Tier 1's awards: 1000 copper and an Item9201.
        Assert.Equal(new[] { "1", "1000" }, tiers.GetChild(0).gameObject.FindChild("Awards").GetComponentsInChildren<NormalItem>().Select(i => i.m_itemCount.text).OrderBy(n => n));
        Assert.True(tiers.GetChild(1).gameObject.FindChild("NotReached").activeSelf);
        Assert.True(Job.Sends(() => Tap(tiers.GetChild(0).gameObject.FindChild("GetBtn")), "CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY(107) [int 3, int 8, int 1]"));
        // The default world marks tier 1 claimed (state 2): its row shows it taken, with no claim button.
        Assert.True(GameHarness.StepUntil(() => tiers.childCount == 2 && tiers.GetChild(0).gameObject.FindChild("HasGetBtn").activeSelf, 3, 5));
        Assert.False(tiers.GetChild(0).gameObject.FindChild("GetBtn").activeSelf);
        CloseBy(UI + "CumulativeChargePanel/CloseBtn");
    }

    [Fact]
    public void LuckyBagListsTheBagsAndBuysWhatTheGoldCovers()
    {
        // The HUD shows the lucky bag button once the server opens activity 27.
        Activities(MessageDefine.ServerToCustom.SC_DYNAMIC_ACT_OPEN_ACTIVITY, 27);
        Assert.True(GameHarness.Find(HUD + "LuckyBag").activeSelf);
        GameObject panel = null;
        Assert.True(Job.Sends(() => panel = Open<LuckyBagPanel>("LuckyBag"), "CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY(107) [int 1, int 27]"));
        // Bags (id, items, price, coin type, limit, discount, name, left).
        Activities(MessageDefine.ServerToCustom.SC_DYNAMIC_ACT_REV_SHOP_INFO, 27, 2,
            1, "Item9001:1", 30, 1, 5, 1f, WideStr.Make("Bag_1"), 5, 2, "Item9001:5", 200, 1, 5, 1f, WideStr.Make("Bag_2"), 5);
        Transform bags = panel.FindChild<Transform>("Root/Middle/Items");
        GameObject[] shown = bags.Cast<Transform>().Select(t => t.gameObject).Where(g => g.activeSelf && g.GetComponent<LuckyBagItem>() != null).ToArray();
        Assert.Equal(new[] { "30", "200" }, shown.Select(b => b.FindChild<Text>("Price/Num").text));
        // One bag of 30 gold: the count does not go below one; two cost 60, within the role's 100 gold.
        Tap(shown[0].FindChild("Buy"));
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<PurchasePromptPanel>(), 2, 5));
        GameHarness.Click(UI + "PurchasePromptPanel/btnSubCount");
        Assert.Equal("1", GameHarness.TextAt(UI + "PurchasePromptPanel/textBuyCount"));
        GameHarness.Click(UI + "PurchasePromptPanel/btnAddCount");
        Assert.Equal("2", GameHarness.TextAt(UI + "PurchasePromptPanel/textBuyCount"));
        Assert.True(Job.Sends(() => GameHarness.Click(UI + "PurchasePromptPanel/sure"), "CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY(107) [int 7, int 27, int 1, int 2]"));
        Job.Close<PurchasePromptPanel>();
        CloseBy(UI + "LuckyBagPanel/Root/Bg/CloseBtn");
    }

    [Fact]
    public void CompensationIsAnnouncedListedAndReclaimedWithCopperButNotWithoutSilver()
    {
        // The server's notice shows the HUD's return button and asks for the details.
        Assert.True(Job.Sends(() => JobWire.Feed(CMsgHeader.CLIENT_MSG_COMPENSATE, (int)COMPENSATE_SERVER_CUSTOMMSG.COMPENSATE_SC_Tip), "CLIENT_CUSTOMMSG_COMPENSATE_DETAIL(240) []"));
        Assert.True(GameHarness.Find(HUD + "ReturnMain").activeSelf);
        // The default world's details open the panel: count, then (type, times, exp, copper, diamond, item count, items, silver cost, copper cost) each.
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<ActivityReturnPanel>(), 3, 5));
        Transform items = UIManager.GetPanelScript<ActivityReturnPanel>().gameObject.FindChild<Transform>("activityItemContainer");
        GameObject[] shown = items.Cast<Transform>().Select(t => t.gameObject).Where(g => g.activeSelf && g.GetComponent<ActivityReturnItem>() != null).ToArray();
        Assert.Equal(new[] { "CompensateType_Escort", "CompensateType_Daily" }, shown.Select(i => i.FindChild<Text>("title").text));
        // The perfect reclaim of the daily one costs 3000 silver, more than the role has: nothing is sent.
        int before = game.ServerLog.Count;
        Tap(shown[1].FindChild("perfectReturnBtn"));
        GameHarness.Click(UI + "SystemPrompt/sure");
        GameHarness.StepUntil(() => false, 0.3, 5);
        Assert.DoesNotContain(game.ServerLog.Skip(before), l => l.Contains("COMPENSATE_REWARD"));
        Job.Close<ExchangePanel>();
        // The normal reclaim of the daily one costs 40 copper of the role's 10000.
        Tap(shown[1].FindChild("returnBtn"));
        Assert.True(Job.Sends(() => GameHarness.Click(UI + "SystemPrompt/sure"), "CLIENT_CUSTOMMSG_COMPENSATE_REWARD(241) [int 3, int 0]"));
        // The default world's result (0, done) takes the row out; reclaiming the last one closes the panel and the HUD's button.
        Assert.True(GameHarness.StepUntil(() => !shown[1].activeSelf, 2, 5));
        Tap(shown[0].FindChild("returnBtn"));
        Assert.True(Job.Sends(() => GameHarness.Click(UI + "SystemPrompt/sure"), "CLIENT_CUSTOMMSG_COMPENSATE_REWARD(241) [int 1, int 0]"));
        Assert.True(GameHarness.StepUntil(() => !GameHarness.IsOpen<ActivityReturnPanel>(), 2, 5));
        Assert.False(GameHarness.Find(HUD + "ReturnMain").activeSelf);
    }

    [Fact]
    public void OfflineRewardsShowWhatTheServerCountedAndSkipAnUnknownItem()
    {
        // exp, money, items (id, count; an id no table knows is skipped), killed-by (name, count, items), kills (name, count).
        JobWire.Feed(CMsgHeader.MSG_OFFLINE_REWARD, 500, 300, 2, "Item9001", 3, "NoSuchItem", 1, 1, WideStr.Make("Wolf"), 4, 0, 2, WideStr.Make("Rival"), 1, WideStr.Make("Bear"), 5);
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<OfflineHangUpPanel>(), 2, 5));
        string content = UI + "OfflineHangUpPanel/Tab/RewardsTab/Content/";
        Assert.Equal("500", GameHarness.TextAt(content + "ExpNum"));
        Assert.Equal("300", GameHarness.TextAt(content + "MoneyNum"));
        Assert.Equal(1, GameHarness.Find(content + "ItemScrollView/Viewport/Content").transform.Cast<Transform>().Count(t => t.gameObject.activeSelf));
        // It opens on the rewards alone: the battle tab's mark and list show once it is clicked; it lists the kills, one row each with its count.
        string battle = UI + "OfflineHangUpPanel/Tab/BattleNewsTab/";
        Assert.All(new[] { "BattleNewsBtn/Select", "KilledScrollView" }, p => Assert.False(GameHarness.Find(battle + p).activeSelf));
        GameHarness.Click(battle + "BattleNewsBtn");
        Assert.All(new[] { "BattleNewsBtn/Select", "KilledScrollView" }, p => Assert.True(GameHarness.Find(battle + p).activeSelf));
        string kills = battle + "KilledScrollView/Viewport/Content/KilledItem(Clone)#";
        Assert.Equal(new[] { "Rival", "1", "Bear", "5" }, new[] { "1/KillerName", "1/KilledCount", "2/KillerName", "2/KilledCount" }.Select(p => GameHarness.TextAt(kills + p)));
        GameHarness.Click(UI + "OfflineHangUpPanel/Bottom/ComfireBtn");
        GameHarness.StepUntil(() => false, 0.2, 5);
        Assert.False(GameHarness.IsOpen<OfflineHangUpPanel>());
    }

    [Fact]
    public void TowerOpensFromItsTaskShowsTheFloorAndItsServerPassAwards()
    {
        // The daily tower task (3002), the task panel's second row; its go button opens the tower.
        Open<TaskPanel>("task");
        // Opening selects the main tasks a frame later (FistComeSelect).
        GameHarness.StepUntil(() => false, 0.3, 2);
        GameHarness.Click(UI + "TaskPanel/ActivityBtn");
        GameHarness.Click(UI + "TaskPanel/Activity/TaskNode/Tasks/TaskPrefab(Clone)#2");
        Assert.Equal("Task3002_Title", GameHarness.TextAt(UI + "TaskPanel/SelectedTaskTitle"));
        Assert.True(Job.Sends(() => GameHarness.Click(UI + "TaskPanel/GotoBtn"), "CLIENT_CUSTOMMSG_WORLD_TOWER(260) [int 5]"));
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<PolishTowerPanel>(), 2, 5));
        GameObject panel = UIManager.GetPanelScript<PolishTowerPanel>().gameObject;
        // Floor 1 (nothing passed yet): its monster and its first-pass award (TowerAward tower_first_1).
        Assert.Equal("TowerMonster1", panel.FindChild<Text>("monsterName").text);
        Assert.Equal("TowerPanel_FirstPass", panel.FindChild<Text>("isFirstPass").text);
        Assert.Equal(1, panel.FindChild<Transform>("awardContainer").Cast<Transform>().Count(t => t.gameObject.activeSelf));
        // No floor passed: no sweep, only its condition; nothing is sent.
        Assert.False(panel.FindChild("sweepBtn").activeSelf);
        int before = game.ServerLog.Count;
        GameHarness.Click(UI + "PolishTowerPanel/AntiSweepBtn");
        GameHarness.StepUntil(() => false, 0.3, 5);
        Assert.DoesNotContain(game.ServerLog.Skip(before), l => l.Contains("WORLD_TOWER(260) [int 3]"));
        // The server-pass awards (ServerPass floors 1 and 3): tower_pass_rec has floor 1's ready, floor 3's not reached.
        GameHarness.Click(UI + "PolishTowerPanel/awardBtn");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<TowerPassAwardPanel>(), 2, 5));
        GameObject[] floors = UIManager.GetPanelScript<TowerPassAwardPanel>().gameObject.FindChild<Transform>("awardList").Cast<Transform>().Select(t => t.gameObject).ToArray();
        Assert.Equal(2, floors.Length);
        Assert.True(floors[1].FindChild("notComnpleteBtn").activeSelf);
        Assert.False(floors[1].FindChild("receiveBtn").activeSelf);
        Assert.True(Job.Sends(() => Tap(floors[0].FindChild("receiveBtn")), "CLIENT_CUSTOMMSG_WORLD_TOWER(260) [int 6, int 1]"));
        CloseBy(UI + "TowerPassAwardPanel/CloseBtn");
        Job.Close<PolishTowerPanel>();
        Job.Close<TaskPanel>();
    }

    [Fact]
    public void TheMusicSwitchStopsAndRestartsTheScenesMusic()
    {
        Open<PlayerSettingPanel>("system");
        Toggle music = GameHarness.Find(UI + "PlayerSettingPanel/CenterPanel/RightPart/MusicEffect/music/Toggle").GetComponent<Toggle>();
        music.isOn = true;
        GameSceneManager.PlayBgSound(true);
        GameHarness.StepUntil(() => false, 0.2, 2);
        SoundControl sound = Instance.Get<SoundControl>();
        Assert.True(sound.Isplaying(Camera.main.gameObject, "bg_1001"));
        // Off: the scene's music (Sounds type 0) stops and the choice is kept for the next start.
        music.isOn = false;
        GameHarness.StepUntil(() => false, 0.2, 2);
        Assert.False(sound.Isplaying(Camera.main.gameObject, "bg_1001"));
        Assert.Equal(0, PlayerPrefs.GetInt("Music", -1));
        music.isOn = true;
        GameHarness.StepUntil(() => false, 0.2, 2);
        Assert.True(sound.Isplaying(Camera.main.gameObject, "bg_1001"));
        Assert.Equal(1, PlayerPrefs.GetInt("Music", -1));
        Job.Close<PlayerSettingPanel>();
    }

    [Fact]
    public void WelfareSignInListsTheMonthSignsTodayAndOnlyShowsTheLaterDays()
    {
        GameObject panel = null;
        // The arrival of the default world's list (asked for by 0, 3) opens the sign-in tab, which asks for its make-up count and its version.
        Assert.True(Job.Sends(() => panel = Open<WonderfulActivityPanel>("wonderfulBtn"), "CLIENT_CUSTOMMSG_SIGN_IN(550) [int 0]"));
        Assert.Contains(game.ServerLog, l => l.Contains("CLIENT_CUSTOMMSG_SIGN_IN(550) [int 3]"));
        Tap(panel.FindChild<Transform>("TabGrid").Cast<Transform>().Select(t => t.gameObject).Last(t => t.activeSelf && t.FindChild<Text>("Text").text == "Welfare_Sign"));
        // Version info (1100, 0): one day signed, day 2 signable; SignIn lists this month's days.
        JobWire.Feed((CMsgHeader)1100, 0, 1, 2);
        SignUpItem[] days = panel.FindChild<Transform>("SignItemContent").GetComponentsInChildren<SignUpItem>();
        Assert.Equal(3, days.Length);
        // A later day only shows its item; nothing is sent.
        int before = game.ServerLog.Count;
        Tap(days[2].gameObject);
        Assert.DoesNotContain(game.ServerLog.Skip(before), l => l.Contains("SIGN_IN(550) [int 1"));
        Assert.True(Job.Sends(() => Tap(days[1].gameObject), "CLIENT_CUSTOMMSG_SIGN_IN(550) [int 1, int 0]"));
        // The server's success (1100, 1: skipped, day) shows the day's award.
        JobWire.Feed((CMsgHeader)1100, 1, 0, 2);
        Assert.True(GameHarness.IsOpen<TaskAwardPanel>());
        Job.Close<TaskAwardPanel>();
        CloseBy(UI + "WonderfulActivityPanel/CloseBtn");
    }
}
