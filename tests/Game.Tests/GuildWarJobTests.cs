// Guild war the user's way: the activity calendar's entry opens GuildFightPanel, out of a
// guild and in one (the server's change of the role's GuildName, as world.json writes properties), on GameHarness.
using System.Linq;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.Client.Logic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection(GameHarness.Collection)]
public class GuildWarJobTests
{
    const string War = Job.UI + "GuildFightPanel/";
    readonly GameHarness game = GameHarness.Shared;

    public GuildWarJobTests() { game.CreateRoleAndEnter("GWar"); }

    /// <summary>The HUD's activity button, the calendar, its first weekday's guild war entry and the entry's go button.</summary>
    static void OpenFromCalendar()
    {
        GameHarness.Click(Job.UI + "PlayerMainPanel/RootNode/Root/RightTopPanel/HideRightTop/activity");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<ActivityPanel>(), 3, 5));
        GameHarness.Click(Job.UI + "ActivityPanel/calendarBtn");
        GameHarness.Click(Job.UI + "ActivityPanel/prefabContainer/Week(Clone)/acContainer/acActivity(Clone)#2");
        GameHarness.Click(Job.UI + "ActivityPanel/ActivityDesc/gotBtn");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<GuildFightPanel>(), 3, 5));
    }

    static void CloseWar()
    {
        GameHarness.Click(War + "CloseBtn");
        Assert.True(GameHarness.StepUntil(() => !GameHarness.IsOpen<GuildFightPanel>(), 2));
    }

    bool SentGvg(int from) => game.ServerLog.Skip(from).Any(l => l.Contains("GVG_BATTLE(263)"));

    /// <summary>The server's change of the role's properties (SM_PROPERTY on the role), as world.json writes them.</summary>
    void RoleProps(string props)
    {
        StoreArchive ar = StoreArchive.Load(new byte[256], 256);
        game.Server.World.WriteProps(ar, System.Text.Json.JsonDocument.Parse(props).RootElement, new System.Collections.Generic.Dictionary<string, string>());
        ObjectID id = new ObjectID(game.Server.World.PlayerId.M_nIdent, game.Server.World.PlayerId.M_nSerial);
        ((GameCore)Instance.Get<Game>().GetCore()).OnObjectProperty(0, ref id, LoadArchive.Load(ar.GetData(), ar.GetOffset()));
        GameHarness.StepUntil(() => false, 0.1);
    }

    [Fact]
    public void OutOfAGuildTheWarAsksNothing()
    {
        int before = game.ServerLog.Count;
        OpenFromCalendar();
        Assert.False(SentGvg(before));
        GameHarness.Click(War + "Root/BG/Up/TabGroupInfo");
        Assert.True(GameHarness.Find(War + "BG/Down/TeamInfoPanel").activeSelf);
        CloseWar();
    }

    [Fact]
    public void InAGuildTheMatchShowsASignUpEndsTheSignUpStageTheLockIsTakenAndTheTeamsAndAurasAreListed()
    {
        RoleProps("{\"GuildName\": \"Owls\", \"GVG_GuildRank\": 2}");
        // Opening asks for the main info (2) and the groups (3); world.json answers both.
        JobWire.Sends("CLIENT_CUSTOMMSG_GVG_BATTLE(263) [int 3]", OpenFromCalendar);
        // Both shown: the guild's name (main info) and Enter offering the sign-up, not the leaving (no team of the role's in the group info).
        Assert.True(GameHarness.StepUntil(() => GameHarness.TextAt(War + "BG/Down/BaseInfoPanel/Left/GuildNameStr/Value") == "Owls"
            && GameHarness.TextAt(War + "BG/Down/BaseInfoPanel/Right/Down/BtnEnter/Text") == "GuildCrossFightEnrolling", 2, 5));
        Assert.Equal("GVGRank_2", GameHarness.TextAt(War + "BG/Down/BaseInfoPanel/Left/RankLevelStr/Value"));
        Assert.Equal("3", GameHarness.TextAt(War + "BG/Down/BaseInfoPanel/Left/TotalCountStr/Value"));
        Assert.Equal("2/3", GameHarness.TextAt(War + "BG/Down/BaseInfoPanel/Right/Up/JoinTimeStr/Value"));
        // No lock in the sign-up stage.
        Assert.False(GameHarness.Find(War + "Root/BG/Up/LockPart").activeSelf);
        // Enter: the sign-up team picker; team 3 is not open (2 groups), so its click sends nothing; team 1 signs up.
        GameHarness.Click(War + "BG/Down/BaseInfoPanel/Right/Down/BtnEnter");
        Assert.True(GameHarness.Find(War + "ExtraPanel/ChooseTeamPanel").activeSelf);
        int before = game.ServerLog.Count;
        GameHarness.Click(War + "ExtraPanel/ChooseTeamPanel/Root/Team3");
        Assert.False(SentGvg(before));
        JobWire.Sends("CLIENT_CUSTOMMSG_GVG_BATTLE(263) [int 1, int 0]", () => GameHarness.Click(War + "ExtraPanel/ChooseTeamPanel/Root/Team1"));
        Assert.False(GameHarness.Find(War + "ExtraPanel/ChooseTeamPanel").activeSelf);
        // The world ends the sign-up stage on it (GCFSTATEPUSH: 2, teams being allocated): the lock area shows, held by nobody.
        string lockState = War + "Root/BG/Up/LockPart/LockState";
        Assert.True(GameHarness.StepUntil(() => GameHarness.Find(War + "Root/BG/Up/LockPart").activeSelf && GameHarness.TextAt(lockState) == "GuildCrossFight_Assigned_Tips1", 3, 5));
        JobWire.Sends("CLIENT_CUSTOMMSG_GVG_BATTLE(263) [int 8, int 1]", () => GameHarness.Click(War + "Root/BG/Up/LockPart/Lock"));
        // The world gives the role the lock (GCFISLOCKADJUST 1, its name); its holder's second click unlocks it.
        Assert.True(GameHarness.StepUntil(() => GameHarness.TextAt(lockState) == ObjectManager.mRole.Name, 3, 5));
        JobWire.Sends("CLIENT_CUSTOMMSG_GVG_BATTLE(263) [int 8, int 0]", () => GameHarness.Click(War + "Root/BG/Up/LockPart/Lock"));
        Assert.True(GameHarness.StepUntil(() => GameHarness.TextAt(lockState) == "GuildCrossFight_Assigned_Tips1", 3, 5));
        // Enter tells the allocation and, while teams are allocated, no longer offers the sign-up's picker.
        Assert.Equal("GuildCrossFightAllocating", GameHarness.TextAt(War + "BG/Down/BaseInfoPanel/Right/Down/BtnEnter/Text"));
        GameHarness.Click(War + "BG/Down/BaseInfoPanel/Right/Down/BtnEnter");
        Assert.False(GameHarness.Find(War + "ExtraPanel/ChooseTeamPanel").activeSelf);
        // The group tab: two open teams with their members' power, three locked, the temporary team last; team 2 lists Lan.
        GameHarness.Click(War + "Root/BG/Up/TabGroupInfo");
        string teams = War + "BG/Down/TeamInfoPanel/Up/Left/";
        Assert.Equal("900", GameHarness.TextAt(teams + "Team1/ImgAvgPower/AvgPowerValue"));
        Assert.Equal("GuildCrossFightTeamLock", GameHarness.TextAt(teams + "Team3/GroupIndex"));
        Assert.Equal("GuildCrossFightTeamTemp", GameHarness.TextAt(teams + "Team6/GroupIndex"));
        GameHarness.Click(teams + "Team2");
        Transform members = GameHarness.Find(War + "BG/Down/TeamInfoPanel/Up/Right/Scroll View/Viewport/Content").transform;
        Assert.Equal("Lan", Assert.Single(members.Cast<Transform>()).gameObject.FindChild<Text>("NameStr/Value").text);
        // The glory auras (GloryAuraConfig): two rows of two.
        GameHarness.Click(War + "Root/BG/Up/TabIntroduceInfo");
        GameHarness.Click(War + "BG/Down/IntroduceInfoPanel/BtnGloryAuraInfo");
        Transform auras = GameHarness.Find(War + "ExtraPanel/GloryAuraInfoPanel/Root/Scroll View/Viewport/Content").transform;
        Assert.Equal(new[] { "Aura11", "Aura21" }, auras.Cast<Transform>().Select(a => a.gameObject.FindChild<Text>("GloryAuraItem1/Name").text));
        GameHarness.Click(War + "ExtraPanel/GloryAuraInfoPanel/BtnClose");
        CloseWar();
        RoleProps("{\"GuildName\": \"\", \"GVG_GuildRank\": 0}");
    }
}
