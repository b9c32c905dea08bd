// The world and HUD jobs (issue 15: move, map and path-finding, teleport, combat, qinggong, cut-scenes, loot, red points, notices) the user's way, on GameHarness.
using System;
using System.Linq;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.Client.Logic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

[Collection(GameHarness.Collection)]
public class WorldHudJobTests
{
    const string HUD = "UIRoot/UICamera/PlayerMainPanel";
    const string Map = "UIRoot/UICamera/MapPanel";
    readonly GameHarness game = GameHarness.Shared;
    readonly ITestOutputHelper output;

    public WorldHudJobTests(ITestOutputHelper output) { this.output = output; game.CreateRoleAndEnter("WHud"); }

    static string Dump(Transform t, int depth = 0)
    {
        var sb = new System.Text.StringBuilder();
        sb.Append(' ', depth * 2).Append(t.name).Append(t.gameObject.activeSelf ? "" : " (off)");
        var text = t.gameObject.GetComponents<Text>().FirstOrDefault();
        if (text != null) sb.Append(" \"" + text.text + "\"");
        sb.AppendLine();
        for (int i = 0; i < t.childCount; i++) sb.Append(Dump(t.GetChild(i), depth + 1));
        return sb.ToString();
    }

    /// <summary>True once some Text of the scene (a tip flows up and goes back to its pool) shows `text`.</summary>
    static bool Shows(string text) => UnityEngine.Headless.Host.Roots.Where(r => r != null).SelectMany(r => r.GetComponentsInChildren<Text>(true)).Any(t => t.text != null && t.text.Contains(text));

    /// <summary>A click on this object (the nation map's region buttons are clones of one name).</summary>
    static void Press(GameObject go)
    {
        var data = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
        UnityEngine.EventSystems.ExecuteEvents.Execute(go, data, UnityEngine.EventSystems.ExecuteEvents.pointerDownHandler);
        UnityEngine.EventSystems.ExecuteEvents.Execute(go, data, UnityEngine.EventSystems.ExecuteEvents.pointerUpHandler);
        UnityEngine.EventSystems.ExecuteEvents.Execute(go, data, UnityEngine.EventSystems.ExecuteEvents.pointerClickHandler);
    }

    static bool JobSent(Action act, string line) => Job.Sends(act, line);

    static int Logged(GameHarness game, string part) => game.ServerLog.Count(l => l.Contains(part));

    [Fact]
    public void MapPointChosenTwiceWalksTheRoleThere()
    {
        GameHarness.Click(HUD + "/mapBtn");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<MapPanel>(), 2));
        Assert.Equal("1001", GameHarness.TextAt(Map + "/mapName"));
        int moves = Logged(game, "<- RequestMove(11)");
        // The first click on the mark names the point, the second walks there.
        GameHarness.Click(Map + "/markContainer/Npc1");
        Assert.Contains("Npc1", GameHarness.TextAt(Map + "/markContainer/Npc1/npcPointName"));
        GameHarness.Click(Map + "/markContainer/Npc1");
        Assert.True(GameHarness.StepUntil(() => Logged(game, "<- RequestMove(11)") > moves, 5, 5));
        GameHarness.Click(Map + "/backBtn");
        Assert.False(GameHarness.IsOpen<MapPanel>());
    }

    [Fact]
    public void RegionOnTheNationMapTeleportsAfterTheTransferBar()
    {
        GameHarness.Click(HUD + "/mapBtn");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<MapPanel>(), 2));
        GameHarness.Click(Map + "/nationMapBtn");
        Transform regions = GameHarness.Find(Map + "/nationMapImage").transform;
        Assert.True(regions.gameObject.activeInHierarchy);
        Assert.Equal("1002", regions.GetChild(0).GetComponentInChildren<Text>().text);
        // The region the role is in only says so.
        Press(regions.GetChild(1).gameObject);
        Assert.True(GameHarness.StepUntil(() => Shows("SameScene_CantTransfer"), 2));
        Press(regions.GetChild(0).gameObject);
        Assert.True(WorldJobTests.Sent(game, CustomHeader.CLIENT_CUSTOMMSG_MAP, "int 1, int 1002"));
    }

    [Fact]
    public void SkillBarCastsTheCareersSkillsAndRefusesALockedOne()
    {
        // The role's skills 1x101 and 1x102 are in its skill view (world.json view 7); 1x103 is not.
        Assert.True(JobSent(() => GameHarness.Click(HUD + "/skill01"), "CLIENT_CUSTOMMSG_USE_SKILL(701) [string \"11101\""));
        GameHarness.StepUntil(() => Instance.Get<SkillControl>().GetbPublicCD() <= 0 && !ObjectManager.mRole.IsPlaySkill, 5, 5);
        Assert.True(JobSent(() => GameHarness.Click(HUD + "/skill02"), "CLIENT_CUSTOMMSG_USE_SKILL(701) [string \"11102\""));
        int casts = Logged(game, "USE_SKILL(701)");
        GameHarness.Click(HUD + "/skill03");
        Assert.True(GameHarness.StepUntil(() => Shows("SkillIsLocked"), 2));
        Assert.Equal(casts, Logged(game, "USE_SKILL(701)"));
    }

    static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
}
