// The skills, growth, mount and partner jobs (JOBS.md 3.5, 3.10) the user's way: HUD button, the panel's own buttons, on GameHarness.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection(GameHarness.Collection)]
public class GrowthMountJobTests
{
    const string HUD = Job.UI + "PlayerMainPanel/";

    public GrowthMountJobTests() { GameHarness.Shared.CreateRoleAndEnter("GrMnt"); }

    static string Open<T>(string hudButton) where T : PanelLogic
    {
        GameHarness.Click(HUD + hudButton);
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<T>(), 3, 5), typeof(T).Name + " open");
        GameHarness.StepUntil(() => false, 0.3, 5);
        return Job.UI + typeof(T).Name + "/";
    }

    [Fact]
    public void PartnersFightRecruitAndNeedTheLevelUpItems()
    {
        // world.json: Pet1 recruited (view 12, pet_state_rec 2), Pet2 recruitable (state 1).
        string panel = Open<PartnerPanel>("partner");
        GameHarness.StepUntil(() => false, 1.5, 5);
        Transform list = GameHarness.Find(panel + "Root/PanelShow/Left/Scroll View/Viewport/Content").transform;
        PartnerItem[] items = list.GetComponentsInChildren<PartnerItem>().Where(i => i.gameObject.activeSelf).ToArray();
        Assert.Equal(2, items.Length);
        Assert.True(Job.Sends(() => GameHarness.Click(panel + "Root/PanelShow/Left/Down/BtnFight"), "CLIENT_CUSTOMMSG_PET(233) [int 7, string \"Pet1\"]"));
        // Level up without the level's items (Item9103 x4): the cost shows red and nothing goes out.
        GameHarness.Click(panel + "Root/PanelShow/Top/BtnProperty");
        Assert.Equal("<color=#ff0000>0</color>/4", GameHarness.Find(panel + "Root/PanelShow/Right/PropertyPanel").FindChild<Text>("LevelConsumeItemNum").text);
        Assert.False(Job.Sends(() => GameHarness.Click(panel + "Root/PanelShow/Right/PropertyPanel/Mid/LevelAndStep/BtnLevelUp"), "CLIENT_CUSTOMMSG_PET(233) [int 1,"));
        // Pet2: its search page recruits it.
        PartnerItem pet2 = items.First(i => i.gameObject.FindChild("StateImage2").activeSelf);
        GameHarness.Click(panel + "Root/PanelShow/Left/Scroll View/Viewport/Content/" + pet2.name);
        GameHarness.StepUntil(() => false, 1.5, 5);
        GameHarness.Click(panel + "Root/PanelShow/Top/BtnSearch");
        Assert.True(Job.Sends(() => GameHarness.Click(panel + "Root/PanelShow/Right/SearchPanel/Bottom02/RecruitBtn"), "CLIENT_CUSTOMMSG_PET(233) [int 0, string \"Pet2\"]"));
        Job.Close<PartnerPanel>();
    }

    static string PathUnder(Transform t, string root) => t.parent.name == root ? t.name : PathUnder(t.parent, root) + "/" + t.name;
}
