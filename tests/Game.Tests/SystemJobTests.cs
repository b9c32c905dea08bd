// The non-UI jobs (JOBS.md 3.12) in the running game on GameHarness: the tables the start loaded,
// and the image quality setting, through the game's own classes.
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
        Assert.Equal(250, TemplateManager.GetTemplateData<SceneConfigData>().GetTemplate("1001").farClipPlane);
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
}
