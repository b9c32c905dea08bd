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
        GameHarness.StepUntil(() => false, 0.6); // the HUD keeps half a second between two clicks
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

    [Fact]
    public void MysticalBookShowsTheOpenBookAndTheLockedOnesWay()
    {
        // world.json: book 1 open at tier 1 (mystical_book_rec); book 2 locked, opened by power.
        string panel = Open<MysticalBookPanel>("mysticalBook");
        // Book 1 opens on its page: its skill and the refining cost (10 Item9001), more than the bag holds.
        GameHarness.Click(panel + "mu");
        GameHarness.StepUntil(() => false, 1.5, 5);
        GameObject book = UIManager.GetPanelScript<MysticalBookPanel>().gameObject;
        Assert.Equal("BookSkill1Name", book.FindChild<Text>("skillName").text);
        Assert.Matches("^<color=#ff0000>[0-9]</color>/10$", book.FindChild<Text>("itemNum").text);
        Assert.False(Job.Sends(() => GameHarness.Click(panel + "baptiseBtn"), "CLIENT_CUSTOMMSG_MYSTICAL_BOOK(273) [int " + (int)MysticalBookPanel.MysticalBooKBaptiseType.MYSTICAL_BOOK_BAPTISE + ","));
        // Its second tier is asked for.
        Assert.True(Job.Sends(() => GameHarness.Click(panel + "bookIcon02"), "CLIENT_CUSTOMMSG_MYSTICAL_BOOK(273) [int " + (int)MysticalBookPanel.MysticalBooKBaptiseType.MYSTICAL_BOOK_BAPTISE_ACTIVATE + ", int 1, int 2]"));
        GameHarness.Click(panel + "backPanelBtn");
        GameHarness.StepUntil(() => false, 1.5, 5);
        GameHarness.Click(panel + "shui");
        Assert.Equal("BookSkill2Name", GameHarness.TextAt(panel + "tipSkillName"));
        // The locked book's way: the power-up guide, with its rating and its ways.
        GameHarness.Click(panel + "goBtn");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<PromotePowerPanel>(), 3, 5));
        GameObject guide = UIManager.GetPanelScript<PromotePowerPanel>().gameObject;
        // Power 100 against the level's recommended 1000 is under 40%.
        Assert.Equal("PromotePanel_Progress", guide.FindChild<Text>("evaluateText").text);
        Transform[] ways = guide.FindChild<Transform>("Content").Cast<Transform>().Where(t => t.gameObject.activeSelf).ToArray();
        Assert.Equal(new[] { "Promote_Skill", "Promote_Forge" }, ways.Select(t => t.gameObject.FindChild<Text>("Name").text));
        GameHarness.Click(Job.UI + "PromotePowerPanel/" + PathUnder(ways[1].gameObject.FindChild("promoteBtn").transform, "PromotePowerPanel"));
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<ForgePanel>(), 3, 5));
        Job.Close<ForgePanel>();
        Job.Close<PromotePowerPanel>();
        Job.Close<MysticalBookPanel>();
    }

    [Fact]
    public void HangUpSettingsListTheSpotsAndWalkToTheChosenOne()
    {
        string panel = Open<HangUpSettingPanel>("HangUpBtn");
        string list = panel + "Root/Left/Viewport/AddList/";
        Assert.Equal("Monster1(BossPanel_BossItem_Level)", GameHarness.TextAt(list + "0/Name"));
        // Level 1 is in the first spot's range (1-10), not in the second's (10-30): only the first is recommended.
        Assert.True(GameHarness.Find(list + "0/recommend").activeSelf);
        Assert.False(GameHarness.Find(list + "1/recommend").activeSelf);
        GameHarness.Click(list + "1");
        int sent = GameHarness.Shared.ServerLog.Count;
        GameHarness.Click(panel + "Root/Right/GoTo");
        Assert.False(GameHarness.IsOpen<HangUpSettingPanel>());
        // The role walks towards the spot at (20, 0, 20).
        Assert.True(GameHarness.StepUntil(() => GameHarness.Shared.ServerLog.Skip(sent).Any(l => l.Contains("<- RequestMove(11)")), 5, 5));
        FindRoadTool.BreakAutoMove();
    }

    static string PathUnder(Transform t, string root) => t.parent.name == root ? t.name : PathUnder(t.parent, root) + "/" + t.name;
}
