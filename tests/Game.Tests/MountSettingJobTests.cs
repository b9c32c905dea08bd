// The mount and settings jobs (JOBS.md 3.10, 3.11) through the game's own panels and handlers, on GameHarness.
using UnityEngine.UI;
using Xunit;

[Collection(GameHarness.Collection)]
public class MountSettingJobTests
{
    public MountSettingJobTests() { GameHarness.Shared.CreateRoleAndEnter("JobsC1"); }

    [Fact]
    public void MountPanelAsksForTheSkinsAndKeepsTheServersList()
    {
        Assert.True(Job.Sends(() => UIManager.CreatePanel<MountPanel>(), "CLIENT_CUSTOMMSG_RIDE(221) [int 1, int 1]"));
        // SC_MOUNT_SKIN_MSG_RES: mount index, count, then (skin id, state, new flag) each.
        Job.Receive(CMsgHeader.CLIENT_CUSTOM_MOUNT, 1, 1, 2, "skin7", 1, 0, "skin8", 0, 1);
        Assert.Equal(new[] { "skin7", "skin8" }, ObjectManager.mRole.mountSkinItemDatas.Keys);
        Assert.Equal(1, ObjectManager.mRole.mountSkinItemDatas["skin8"].newSkinFlag);
        Job.Close<MountPanel>();
    }

    [Fact]
    public void SettingsEscapeStuckAndVisiblePlayers()
    {
        UIManager.CreatePanel<PlayerSettingPanel>();
        GameHarness.StepUntil(() => GameHarness.IsOpen<PlayerSettingPanel>(), 2, 5);
        string panel = Job.UI + "PlayerSettingPanel/CenterPanel/";
        GameHarness.Click(panel + "LeftPart/Grid/offLine");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<SystemPrompt>(), 2, 5));
        Assert.True(Job.Sends(() => GameHarness.Click(Job.UI + "SystemPrompt/sure"), "CLIENT_CUSTOMMSG_ESCAPE_LOCK(12) []"));
        Slider players = GameHarness.Find(panel + "RightPart/ScreenRoles/Slider2").GetComponent<Slider>();
        players.maxValue = 50; // the range the art gives it
        players.value = 20;
        Assert.Equal("20", GameHarness.TextAt(panel + "RightPart/ScreenRoles/roleNum"));
        // The count is committed on close: 1.3 times the shown players.
        Assert.True(Job.Sends(() => Job.Close<PlayerSettingPanel>(), "CLIENT_CUSTOMMSG_SET_VISUAL_PLAYERS(505) [int 26]"));
        Assert.Equal(20, SystemSetting.ScreenCount);
    }
}
