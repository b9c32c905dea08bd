// The non-UI jobs in the running game on GameHarness: the tables the start loaded,
// the image quality setting and path-finding on the flat scene, through the game's own classes.
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection(GameHarness.Collection)]
public class SystemJobTests
{
    readonly GameHarness game = GameHarness.Shared;

    public SystemJobTests() { game.CreateRoleAndEnter("SysJob"); }

    [Fact]
    public void StartLoadsTheShippedTablesAndTheirRowsAreFound()
    {
        RoleInfoData roles = TemplateManager.GetTemplateData<RoleInfoData>();
        Assert.Equal("role22", roles.GetModelInfo(2, 2).Id);
        Assert.Null(roles.GetModelInfo(9, 9));
        Assert.Equal(250, TemplateManager.GetTemplateData<SceneConfigData>().GetTemplate("101").farClipPlane);
    }

    [Fact]
    public void QualitySelectionIsSavedAndAppliedAndAboveTheRecommendationRefused()
    {
        GameQuality original = SystemSetting.ImageQuality;
        UIManager.CreatePanel<QualitySelectPanel>();
        GameHarness.StepUntil(() => false, 0.1);
        GameHarness.Click("UIRoot/UICamera/QualitySelectPanel/Root/ButtonBG/Low");
        GameHarness.StepUntil(() => false, 0.1);
        Assert.False(GameHarness.IsOpen<QualitySelectPanel>());
        Assert.Equal(GameQuality.LOW, SystemSetting.ImageQuality);
        Assert.Equal((int)GameQuality.LOW, PlayerPrefs.GetInt("ImageQuality"));
        Assert.Equal(1, QualitySettings.GetQualityLevel());

        // HIGH is above the recommended MIDDLE: refused with a prompt, the panel stays.
        UIManager.CreatePanel<QualitySelectPanel>();
        GameHarness.StepUntil(() => false, 0.1);
        GameHarness.Click("UIRoot/UICamera/QualitySelectPanel/Root/ButtonBG/High");
        GameHarness.StepUntil(() => false, 0.1);
        Assert.True(GameHarness.IsOpen<SystemPrompt>() && GameHarness.IsOpen<QualitySelectPanel>());
        UIManager.HidePanel(UIManager.GetPanelScript<SystemPrompt>());
        GameHarness.Click("UIRoot/UICamera/QualitySelectPanel/Root/ButtonBG/Mid");
        GameHarness.StepUntil(() => false, 0.1);
        Assert.Equal(GameQuality.MIDDLE, SystemSetting.ImageQuality);
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Assert.True(GameHarness.IsOpen<PlayerMainPanel>());
        SystemSetting.ImageQuality = original;
    }

    [Fact]
    public void PathFindingWalksTheRoleToThePointSendsTheStopAndLeavesTheUiOn()
    {
        Vector3 target = ObjectManager.mRole.mDynamicUnit.position + new Vector3(5, 0, 0);
        int seen = game.ServerLog.Count;
        bool arrived = false;
        FindRoadTool.FindPath("101", target, 2, () => arrived = true);
        Assert.True(GameHarness.StepUntil(() => arrived && !FindRoadTool.isAutoMoving, 5, 5));
        Assert.Equal(target.x, ObjectManager.mRole.mDynamicUnit.position.x, 1);
        // The stop (x, y, z, orient) at the point reached.
        string stop = game.ServerLog.Skip(seen).Last(l => l.Contains("<- RequestMove(11)"));
        float[] v = stop.Substring(stop.LastIndexOf('[') + 1).TrimEnd(']').Split(", ").Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
        Assert.Equal(4, v.Length);
        Assert.Equal(target.x, v[0], 1);
        // The HUD's collect button hides when the role walks off, and only that: the UI stays on.
        Assert.True(GameHarness.Find("UIRoot/UICamera").activeSelf && GameHarness.IsOpen<PlayerMainPanel>());
    }

    [Fact]
    public void PathAskedWhileTheRoleIsHeldStartsOnceItIsFree()
    {
        // Held as a cut-scene holds it; a path with no arrival callback (a map click's) waits, then walks.
        Vector3 target = ObjectManager.mRole.mDynamicUnit.position + new Vector3(-5, 0, 0);
        ObjectManager.mRole.JoyControl = false;
        FindRoadTool.FindPath("101", target);
        GameHarness.StepUntil(() => false, 0.2, 5);
        ObjectManager.mRole.JoyControl = true;
        Assert.True(GameHarness.StepUntil(() => Vector3.Distance(ObjectManager.mRole.mDynamicUnit.position, target) < 2.5f && !FindRoadTool.isAutoMoving, 5, 5));
    }
}
