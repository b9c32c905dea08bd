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
}
