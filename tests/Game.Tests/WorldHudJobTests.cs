// The world and HUD jobs (move, map and path-finding, combat, qinggong, cut-scenes, loot, red points, notices) the user's way, on GameHarness.
using System;
using System.Linq;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.Client.Logic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection(GameHarness.Collection)]
public class WorldHudJobTests
{
    const string HUD = "UIRoot/UICamera/PlayerMainPanel";
    const string Map = "UIRoot/UICamera/MapPanel";
    readonly GameHarness game = GameHarness.Shared;
    public WorldHudJobTests() { game.CreateRoleAndEnter("WHud"); }

    /// <summary>True once some Text of the scene (a tip flows up and goes back to its pool) shows `text`.</summary>
    static bool Shows(string text) => UnityEngine.Headless.Host.Roots.Where(r => r != null).SelectMany(r => r.GetComponentsInChildren<Text>(true)).Any(t => t.text != null && t.text.Contains(text));

    static bool JobSent(Action act, string line) => Job.Sends(act, line);

    static int Logged(GameHarness game, string part) => game.ServerLog.Count(l => l.Contains(part));

    [Fact]
    public void MapPointChosenTwiceWalksTheRoleThere()
    {
        GameHarness.Click(HUD + "/mapBtn");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<MapPanel>(), 2));
        Assert.Equal("101", GameHarness.TextAt(Map + "/mapName"));
        // A free click on the region map (a field scene, below 500) walks there: (40, 40) on the map is (20, 20) in the scene.
        int seen = game.ServerLog.Count;
        GameHarness.Click(Map + "/regionMapImage", 40, 40);
        Assert.True(GameHarness.StepUntil(() => game.ServerLog.Skip(seen).Any(l => l.Contains("<- RequestMove(11) mode=0")), 10, 5));
        Assert.Contains(game.ServerLog.Skip(seen), l => l.Contains("<- RequestMove(11) mode=1"));
        Assert.True(GameHarness.StepUntil(() => !FindRoadTool.isAutoMoving && Vector3.Distance(ObjectManager.mRole.Position, new Vector3(20, 0, 20)) < 2, 2, 5));
        // A moment after arriving, as a player would, the next walk.
        GameHarness.StepUntil(() => false, 1, 5);
        int moves = Logged(game, "<- RequestMove(11)");
        // The first click on the mark names the point, the second walks there.
        GameHarness.Click(Map + "/markContainer/Npc1");
        Assert.Contains("Npc1", GameHarness.TextAt(Map + "/markContainer/Npc1/npcPointName"));
        GameHarness.Click(Map + "/markContainer/Npc1");
        Assert.True(GameHarness.StepUntil(() => Logged(game, "<- RequestMove(11)") > moves, 5, 5));
        GameHarness.Click(Map + "/backBtn");
        Assert.False(GameHarness.IsOpen<MapPanel>());
        // The HUD, hidden while the map is shown, is back.
        Assert.True(GameHarness.Find("UIRoot/UICamera/PlayerMainPanel/RootNode/Root").activeInHierarchy);
    }

    [Fact]
    public void SideListPointChosenTwiceWalksTheRoleThere()
    {
        GameHarness.Click(HUD + "/mapBtn");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<MapPanel>(), 2));
        // The first tag's list (its NPCs) is open; the first click on a point names it, the second walks there
        // (its second point, Npc2: the map test above may have left the role at Npc1).
        const string point = Map + "/TypeTagParent/TypeTag(Clone)/ViewPoint/Clones/SpecialPoint(Clone)#2/BtnEnter";
        // (Waited for without a path under the tags: a path asked before the list is built would be made blank.)
        Assert.True(GameHarness.StepUntil(() => GameHarness.Find(Map + "/TypeTagParent").GetComponentsInChildren<Transform>().Count(t => t.name == "SpecialPoint(Clone)") > 1, 5));
        int moves = Logged(game, "<- RequestMove(11)");
        // No point is marked Select before a click; the first click marks that point only.
        Transform clones = GameHarness.Find(Map + "/TypeTagParent/TypeTag(Clone)/ViewPoint/Clones").transform;
        Func<bool[]> marks = () => clones.Cast<Transform>().Where(c => c.name == "SpecialPoint(Clone)").Select(c => c.Find("BtnEnter/Select").gameObject.activeSelf).ToArray();
        Assert.DoesNotContain(true, marks());
        GameHarness.Click(point);
        Assert.Equal(new[] { false, true }, marks());
        GameHarness.Click(point);
        Assert.True(GameHarness.StepUntil(() => Logged(game, "<- RequestMove(11)") > moves, 5, 5));
        GameHarness.Click(Map + "/backBtn");
        Assert.False(GameHarness.IsOpen<MapPanel>());
    }

    [Fact]
    public void SkillBarHitsTheMonsterWhoseLootIsPickedAndRefusesALockedSkill()
    {
        // The role walks to the monster's mark on the map first.
        GameHarness.Click(HUD + "/mapBtn");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<MapPanel>(), 2));
        GameHarness.Click(Map + "/markContainer/Monster1001");
        GameHarness.Click(Map + "/markContainer/Monster1001");
        Assert.True(GameHarness.StepUntil(() => !FindRoadTool.isAutoMoving && Vector3.Distance(ObjectManager.mRole.Position, new Vector3(6, 0, -4)) < 2, 10, 5));
        GameHarness.Click(Map + "/backBtn");
        // The role's skills 1x101 and 1x102 are in its skill view (world.json view 7); 1x103 is not.
        // The world answers each with its hit (OBJECT_ATTACK: effect stage, hit-damage event with DecHP, uid, the monster, the hurt, the role, one hit), floated over the monster's head.
        Assert.True(JobSent(() => GameHarness.Click(HUD + "/skill01"), "CLIENT_CUSTOMMSG_USE_SKILL(701) [string \"11101\""));
        Assert.EndsWith("object 3-1, int 0, int -1]", game.ServerLog.Last(l => l.Contains("USE_SKILL(701)")));
        Assert.True(GameHarness.StepUntil(() => Shows("PlayerHeadPanel_NORMAL_-PlayerHeadPanel_NORMAL_1PlayerHeadPanel_NORMAL_2"), 3));
        GameHarness.StepUntil(() => Instance.Get<SkillControl>().GetbPublicCD() <= 0 && !ObjectManager.mRole.IsPlaySkill, 5, 5);
        // The second hit (15) drops the monster's loot (THING_RESULT: copper and two Item9002), which the role picks up.
        int listed = ChatModule.GetShowList(ChatType.System).Count(c => c.text == "ItemPick_PanelCount");
        int copper = Logged(game, "PICK_UP_DROP_ITEM(104) [string \"COPPER\""), items = Logged(game, "PICK_UP_DROP_ITEM(104) [string \"Item9002\"");
        Assert.True(JobSent(() => GameHarness.Click(HUD + "/skill02"), "CLIENT_CUSTOMMSG_USE_SKILL(701) [string \"11102\""));
        Assert.True(GameHarness.StepUntil(() => Shows("PlayerHeadPanel_NORMAL_-PlayerHeadPanel_NORMAL_1PlayerHeadPanel_NORMAL_5"), 3));
        Assert.True(GameHarness.StepUntil(() => Logged(game, "PICK_UP_DROP_ITEM(104) [string \"COPPER\", int 100]") > copper
            && Logged(game, "PICK_UP_DROP_ITEM(104) [string \"Item9002\", int 2]") > items, 5, 5));
        // The item (not the copper) flies to the role; ItemPickPanel lists it and echoes it to the system chat.
        Assert.True(GameHarness.StepUntil(() => ChatModule.GetShowList(ChatType.System).Count(c => c.text == "ItemPick_PanelCount") > listed, 5, 5));
        int casts = Logged(game, "USE_SKILL(701)");
        GameHarness.Click(HUD + "/skill03");
        Assert.True(GameHarness.StepUntil(() => Shows("SkillIsLocked"), 2));
        Assert.Equal(casts, Logged(game, "USE_SKILL(701)"));
    }

    [Fact]
    public void RedPointPushedOnEnteringLightsTheWelfareDot()
    {
        // world.json's onReady pushes NEW_NOTIFY(416) [5 (month sign), 1].
        GameObject dot = GameHarness.Find(HUD + "/RootNode/Root/RightTopPanel/HideRightTop/ActivityBtnContainer/GridLayerOut/DynamicActivity/redPoint");
        Assert.True(ServerRedPointManager.GetRedPoint(ServerRedPointType.NEW_NOTIFY_MONTHSIGN));
        Assert.True(dot.activeSelf);
        // The server's later push turns it off; the activity notice alone lights it again.
        WorldJobTests.Receive((CMsgHeader)416, (int)ServerRedPointType.NEW_NOTIFY_MONTHSIGN, 0);
        Assert.False(dot.activeSelf);
        WorldJobTests.Receive((CMsgHeader)416, (int)ServerRedPointType.NEW_NOTIFY_ACTIVITY, 1);
        Assert.True(dot.activeSelf);
        WorldJobTests.Receive((CMsgHeader)416, (int)ServerRedPointType.NEW_NOTIFY_ACTIVITY, 0);
        WorldJobTests.Receive((CMsgHeader)416, (int)ServerRedPointType.NEW_NOTIFY_MONTHSIGN, 1);
    }

    [Fact]
    public void SceneCutSceneChainPlaysOnEnteringAndIsRecorded()
    {
        // SceneCG 101 -> CG 1 -> CG 2 (two sequences of a second each) played when the role was ready in the scene, the HUD back after it.
        var log = game.ServerLog.ToList();
        int ready = log.FindLastIndex(l => l.Contains("<- Ready(9)"));
        Assert.True(ready >= 0);
        Assert.Contains(log.Skip(ready), l => l.EndsWith("CLIENT_CUSTOMMSG_RECORD_PLAY_CG_SCENE(558) []"));
        Assert.False(Instance.Get<SequenceControl>().isTotlePlaying);
        Assert.True(GameHarness.IsOpen<PlayerMainPanel>());
    }

    [Fact]
    public void GmNoticesAreListedInTheChatOpenedFromTheHud()
    {
        // The world's notices on Ready (CHAT_SYSTEM type 0, GM info: type, sender, text).
        GameHarness.Click(HUD + "/RootNode/Root/CenterBottom/ChatContainer/Image");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<ChatPanel>(), 2, 5));
        GameHarness.Click("UIRoot/UICamera/ChatPanel/Root/BG/UP/ChannelList/BtnSystem");
        GameHarness.StepUntil(() => false, 0.2, 5);
        Transform lines = GameHarness.Find("UIRoot/UICamera/ChatPanel/Root/BG/UP/Scroll View/Viewport/Content").transform;
        string[] shown = lines.GetComponentsInChildren<Text>().Where(t => t.name == "Text" && t.transform.parent.name == "RealContent").Select(t => t.text).ToArray();
        Assert.Equal(new[] { "notice_1", "notice_2" }, shown.Where(t => t.StartsWith("notice_")).TakeLast(2));
        Job.Close<ChatPanel>();
    }

    [Fact]
    public void QinggongButtonJumpsOnATapAndSprintsWhileHeld()
    {
        const string Qinggong = HUD + "/RootNode/Root/RightBottomPanel/skill05/Qinggong";
        YMoveControl y = ObjectManager.mRole.mDynamicUnit.yMoveControl;
        // The skill area is shown while the role holds a weapon (world.json's Weapon).
        Assert.True(GameHarness.Find(Qinggong).activeInHierarchy);
        // A tap: the stop where it stands, the first jump (stage 1) to the server, then its end (0) on landing.
        Assert.True(JobSent(() => { GameHarness.Press(Qinggong); GameHarness.Release(); }, "USE_FLYING_SKILL(713) [int 1, float 8, float 16, float 0]"));
        Assert.True(GameHarness.StepUntil(() => !y.CheckQingGonging(), 10, 5));
        Assert.Contains("USE_FLYING_SKILL(713) [int 0,", game.ServerLog.Last(l => l.Contains("USE_FLYING_SKILL(713)")));
        // Held past ten frames: the sprint (11); let go, the special jump (6), then the end.
        int frames = 0;
        Assert.True(JobSent(() => { GameHarness.Press(Qinggong); GameHarness.StepUntil(() => ++frames > 15, 5); }, "USE_FLYING_SKILL(713) [int 11,"));
        Assert.True(JobSent(GameHarness.Release, "USE_FLYING_SKILL(713) [int 6,"));
        Assert.True(GameHarness.StepUntil(() => !y.CheckQingGonging(), 10, 5));
        Assert.Contains("USE_FLYING_SKILL(713) [int 0,", game.ServerLog.Last(l => l.Contains("USE_FLYING_SKILL(713)")));
        GameHarness.StepUntil(() => false, 0.5, 5);
    }

    [Fact]
    public void BorderCampRankButtonsAskForTheirCampsRows()
    {
        // The court button asks for the CHAO camp's rows (nation 2), the JiangHu button for the JIANG camp's (nation 1).
        Assert.True(JobSent(() => GameHarness.Click(HUD + "/ShowChaotingRank"), "int 1, string \"player_nation\", int 2]"));
        Assert.True(JobSent(() => GameHarness.Click(HUD + "/ShowJiangHuRank"), "int 1, string \"player_nation\", int 1]"));
    }
}
