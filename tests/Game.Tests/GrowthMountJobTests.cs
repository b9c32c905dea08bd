// The skills, growth, mount and partner jobs the user's way: HUD button, the panel's own buttons, on GameHarness.
using System.Linq;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.Client.Logic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection(GameHarness.Collection)]
public class GrowthMountJobTests
{
    const string HUD = Job.UI + "PlayerMainPanel/";

    public GrowthMountJobTests() { GameHarness.Shared.CreateRoleAndEnter("GrMnt"); }

    internal static string Open<T>(string hudButton) where T : PanelLogic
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
        Assert.Single(items, i => i.gameObject.FindChild("Selected").activeSelf);
        Assert.True(Job.Sends(() => GameHarness.Click(panel + "Root/PanelShow/Left/Down/BtnFight"), "CLIENT_CUSTOMMSG_PET(233) [int 7, string \"Pet1\"]"));
        // The world sets it fighting (Work 1): the rest button takes the fight button's place.
        Assert.True(GameHarness.StepUntil(() => GameHarness.Find(panel + "Root/PanelShow/Left/Down/BtnRest").activeSelf, 3, 5));
        Assert.False(GameHarness.Find(panel + "Root/PanelShow/Left/Down/BtnFight").activeSelf);
        // Its rest: the world sets it home (Work 0), the fight button is back.
        Assert.True(Job.Sends(() => GameHarness.Click(panel + "Root/PanelShow/Left/Down/BtnRest"), "CLIENT_CUSTOMMSG_PET(233) [int 8, string \"Pet1\"]"));
        Assert.True(GameHarness.StepUntil(() => GameHarness.Find(panel + "Root/PanelShow/Left/Down/BtnFight").activeSelf, 3, 5));
        // Its challenge: the world counts it (JoustNum 1), 4 of the 5 left.
        GameHarness.Click(panel + "Root/PanelShow/Top/BtnSearch");
        string challenge = panel + "Root/PanelShow/Right/SearchPanel/Top/Title/ChallengeBtn";
        Assert.True(Job.Sends(() => GameHarness.Click(challenge), "CLIENT_CUSTOMMSG_PET(233) [int 13, string \"Pet1\"]"));
        Assert.True(GameHarness.StepUntil(() => GameHarness.TextAt(challenge + "/FightTime") == "<color=#ff0000>4</color>/5", 3, 5));
        // Pet1 at level 0, under the role's level 2: its level 1 costs the bag's one Item9103.
        string levelUp = panel + "Root/PanelShow/Right/PropertyPanel/Mid/LevelAndStep/BtnLevelUp";
        GameHarness.Click(panel + "Root/PanelShow/Top/BtnProperty");
        Assert.Equal("1/1", GameHarness.Find(panel + "Root/PanelShow/Right/PropertyPanel").FindChild<Text>("LevelConsumeItemNum").text);
        Assert.True(Job.Sends(() => GameHarness.Click(levelUp), "CLIENT_CUSTOMMSG_PET(233) [int 1, string \"Pet1\"]"));
        // The world spends the item and raises Pet1 to level 1; with the item gone from the bag, nothing goes out.
        Assert.True(GameHarness.StepUntil(() => UIManager.GetPanelScript<PartnerPanel>().GetComponentsInChildren<Text>().Any(t => t.name == "LevelText" && t.text == "1"), 3, 5));
        Assert.Equal(0, Instance.Get<PackageDataView>().GetPackItemCountByItemId("Item9103"));
        Assert.False(Job.Sends(() => GameHarness.Click(levelUp), "CLIENT_CUSTOMMSG_PET(233) [int 1,"));
        WorldItemJobTests.ReceiveViewAdd(GameHarness.Shared, 2, 11, "{\"Config\": \"Item9103\", \"UniqueID\": \"b11\", \"Amount\": 1}");
        // Pet2: its search page recruits it.
        PartnerItem pet2 = items.First(i => i.gameObject.FindChild("StateImage2").activeSelf);
        GameHarness.Click(panel + "Root/PanelShow/Left/Scroll View/Viewport/Content/" + pet2.name);
        GameHarness.StepUntil(() => false, 1.5, 5);
        GameHarness.Click(panel + "Root/PanelShow/Top/BtnSearch");
        Assert.True(Job.Sends(() => GameHarness.Click(panel + "Root/PanelShow/Right/SearchPanel/Bottom02/RecruitBtn"), "CLIENT_CUSTOMMSG_PET(233) [int 0, string \"Pet2\"]"));
        // Back on Pet1, its search page shows the challenge button again.
        GameHarness.Click(panel + "Root/PanelShow/Left/Scroll View/Viewport/Content/" + items.First(i => i != pet2).name);
        GameHarness.StepUntil(() => false, 1.5, 5);
        Assert.True(GameHarness.StepUntil(() => GameHarness.Find(challenge).activeSelf, 3, 5));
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
        // The world sets book 1 at tier 2 (mystical_book_rec): the tier shows active (its locks gone), its refining costs 20.
        Assert.True(GameHarness.StepUntil(() => !book.FindChild("lock02").activeSelf && !book.FindChild("Locked02").activeSelf, 2, 5));
        Assert.EndsWith("/20", book.FindChild<Text>("itemNum").text);
        GameHarness.Click(panel + "backPanelBtn");
        GameHarness.StepUntil(() => false, 1.5, 5);
        // Opened again, the book's cost slot holds its one item, the earlier one back in the pool.
        GameHarness.Click(panel + "mu");
        GameHarness.StepUntil(() => false, 1.5, 5);
        Assert.Single(book.FindChild<Transform>("normalItem").Cast<Transform>(), t => t.gameObject.activeSelf);
        GameHarness.Click(panel + "backPanelBtn");
        GameHarness.StepUntil(() => false, 1.5, 5);
        GameHarness.Click(panel + "shui");
        Assert.Equal("BookSkill2Name", GameHarness.TextAt(panel + "tipSkillName"));
        // The locked book's way: the power-up guide, with its rating and its ways.
        GameHarness.Click(panel + "goBtn");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<PromotePowerPanel>(), 3, 5));
        GameObject guide = UIManager.GetPanelScript<PromotePowerPanel>().gameObject;
        // Power 100 (read when the role's props were registered) against the level's recommended 1000 is under 40%.
        Assert.Equal("100", guide.FindChild<Text>("curFightPower").text);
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
        // Level 2 is in the first spot's range (1-10), not in the second's (10-30): only the first is recommended.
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

    [Fact]
    public void SkillsUpgradeAllAndTheLevelAndPointLimitsHold()
    {
        // world.json: the job's skills 1 and 2 at level 1 (view 7); the role is level 2.
        string panel = Open<SkillPanel>("skill");
        string center = panel + "initiative/Center/";
        Assert.Matches("^Skill1[0-9]101Name:$", GameHarness.TextAt(center + "SelectSkillObj/SkillName"));
        // A skill below the role's level goes up one: the world raises it to level 2.
        Assert.True(Job.Sends(() => GameHarness.Click(center + "UpGradeBtn"), "CLIENT_CUSTOMMSG_SKILL_UPGRADE(702) [int 1,"));
        Assert.True(GameHarness.StepUntil(() => GameHarness.TextAt(panel + "initiative/LeftCenter/SkillObject01/skillLevel") == "Lv.2", 3, 5));
        // At the role's level it is not upgraded: the cap message instead.
        GameHarness.StepUntil(() => false, 0.6, 5); // the button's cool-down (0.5 s)
        int tried = GameHarness.Shared.ServerLog.Count;
        GameHarness.Click(center + "UpGradeBtn");
        Assert.True(GameHarness.StepUntil(() => UIManager.GetPanelScript<SystemText>().GetComponentsInChildren<Text>().Any(t => t.text == "sys_info_citta_001"), 2, 5));
        Assert.DoesNotContain(GameHarness.Shared.ServerLog.Skip(tried), l => l.Contains("SKILL_UPGRADE(702)"));
        // The one-key upgrade asks for every skill.
        int sent = GameHarness.Shared.ServerLog.Count;
        GameHarness.Click(center + "OneKeyUpGradeBtn");
        Assert.True(GameHarness.StepUntil(() => GameHarness.Shared.ServerLog.Skip(sent).Count(l => l.Contains("CLIENT_CUSTOMMSG_SKILL_UPGRADE(702) [int 2,")) == 2, 5, 5));
        // The world raises both to level 2.
        Assert.True(GameHarness.StepUntil(() => new[] { "01", "02" }.All(n => GameHarness.TextAt(panel + "initiative/LeftCenter/SkillObject" + n + "/skillLevel") == "Lv.2"), 3, 5));
        Job.Close<SkillPanel>();
    }

    [Fact]
    public void PassiveSkillsUpgradeWithThePointsAndReset()
    {
        // world.json: 3 skill points, 100 gold, a reset stone (Item2090004) in the bag.
        string panel = Open<SkillPanel>("skill");
        GameHarness.Click(panel + "initiative/Center/showPassiveBtn");
        GameHarness.StepUntil(() => false, 0.5, 5);
        // The first meridian's first skill; its level 1 costs 1 point and 100 gold.
        Assert.Equal("3", GameHarness.TextAt(panel + "SkillPoint"));
        Assert.Matches("^Passive[0-9]001$", GameHarness.TextAt(panel + "passivePanelSkillName"));
        Assert.True(Job.Sends(() => GameHarness.Click(panel + "JingMaiDes/UnMaxLevelContainer/passivePanelupGradeBtn"), "CLIENT_CUSTOMMSG_PASSIVE_SKILL_UPGRADE(709) [int "));
        // Without points the upgrade asks to use items instead.
        ReceiveRoleProps("{\"SkillPoint\": 0}");
        GameHarness.StepUntil(() => false, 0.4);
        Assert.False(Job.Sends(() => GameHarness.Click(panel + "JingMaiDes/UnMaxLevelContainer/passivePanelupGradeBtn"), "CLIENT_CUSTOMMSG_PASSIVE_SKILL_UPGRADE(709)"));
        Assert.Equal("SkillPanel_MixFail01", GameHarness.TextAt(Job.UI + "SystemPrompt/content"));
        Job.Close<SystemPrompt>();
        ReceiveRoleProps("{\"SkillPoint\": 3}");
        // The reset asks first, then spends the stone.
        GameHarness.Click(panel + "ResetActive");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<SystemPrompt>(), 2, 5));
        Assert.True(Job.Sends(() => GameHarness.Click(Job.UI + "SystemPrompt/sure"), "CLIENT_CUSTOMMSG_RESET_PASSIVE_SKILL(710) []"));
        Job.Close<SystemPrompt>();
        Job.Close<SkillPanel>();
    }

    [Fact]
    public void MarkPanelShowsTheMarkAndChangesItsSkin()
    {
        // world.json: the role's mark is its job's (ActiveMarker), both skins unlocked, the first worn.
        string panel = null;
        Assert.True(Job.Sends(() => panel = Open<MarkerPanel>("mark"), "CLIENT_CUSTOMMSG_MARKER(1110) [int 6, string \"mark_"));
        GameObject marker = UIManager.GetPanelScript<MarkerPanel>().gameObject;
        Assert.Matches("^MarkSkill[1-3]Name$", marker.FindChild<Text>("SkillName").text);
        Assert.Equal("10/30", marker.FindChild<Text>("propNum").text);
        // Refining needs a stone (Item9301) that the bag lacks: nothing goes out.
        Assert.False(Job.Sends(() => GameHarness.Click(panel + "OnceConciseBtn"), "CLIENT_CUSTOMMSG_MARKER(1110) [int 2,"));
        // With a stone in the bag the refine (1 stone, 10 copper) goes out. (The break button shows only once every attribute is full.)
        WorldItemJobTests.ReceiveViewAdd(GameHarness.Shared, 2, 12, "{\"Config\": \"Item9301\", \"UniqueID\": \"b12\", \"Amount\": 1}");
        Assert.True(Job.Sends(() => GameHarness.Click(panel + "OnceConciseBtn"), "CLIENT_CUSTOMMSG_MARKER(1110) [int 2, string \"mark_"));
        var remove = new Galletro.Client.Core.Protocol.MessageServerViewRemoveObject { ViewId = 2, ObjId = 12 };
        ((GameCore)Instance.Get<Game>().GetCore()).GetNetInfo(0).Dispatcher.Dispatch((int)Galletro.Client.Core.Gameplay.SERVER_MSG.SERVER_MSG_VIEW_REMOVE_OBJECT, remove);
        // The second skin: not worn, so it can be put on.
        Transform skins = marker.FindChild<Transform>("TabContainer");
        Transform second = skins.Cast<Transform>().Where(x => x.gameObject.activeSelf).ElementAt(1);
        GameHarness.Click(Job.UI + "MarkerPanel/" + PathUnder(second.gameObject.FindChild("iconPrefab").transform, "MarkerPanel"));
        Assert.True(Job.Sends(() => GameHarness.Click(Job.UI + "MarkerPanel/" + PathUnder(marker.FindChild("ChangeBtn").transform, "MarkerPanel")),
            "CLIENT_CUSTOMMSG_MARKER(1110) [int " + (int)MessageDefine.MsgMarker.MSG_MARKER_CHANGE_SKIN + ", string \"mark_"));
        // The world wears it (MarkerSkinID): shown in use, the change button gone.
        Assert.True(GameHarness.StepUntil(() => second.gameObject.FindChild("curUse").activeSelf && !marker.FindChild("ChangeBtn").activeSelf, 3, 5));
        Job.Close<MarkerPanel>();
    }

    [Fact]
    public void MountsRideShowTheSkinsAndTheFeeds()
    {
        // world.json: Mount1 (level 3, step 1, feeding 20) and Mount2 in view 11; scene 101 allows riding.
        GameHarness.StepUntil(() => false, 0.6);
        Assert.True(Job.Sends(() => GameHarness.Click(HUD + "ride"), "CLIENT_CUSTOMMSG_RIDE(221) [int 6, int 0]"));
        // The world mounts the role (ActivatedRide, held "" from entry): the first ride shows the mount under the role; the second click gets off.
        Assert.True(GameHarness.StepUntil(() => ObjectManager.mRole.isOnMount && ObjectManager.mRole.mMount?.transform.parent == ObjectManager.mRole.mDynamicUnit.ins.transform, 3, 5));
        Assert.True(GameHarness.StepUntil(() => !ObjectManager.mRole.mReadyRide, 3, 5)); // the summon over: the mount's idle played 1.5 times
        Assert.True(Job.Sends(() => GameHarness.Click(HUD + "ride"), "CLIENT_CUSTOMMSG_RIDE(221) [int 6, int 1]"));
        Assert.True(GameHarness.StepUntil(() => !ObjectManager.mRole.isOnMount, 3, 5));
        string panel = null;
        Assert.True(Job.Sends(() => panel = Open<MountPanel>("mount"), "CLIENT_CUSTOMMSG_RIDE(221) [int 1, int 1]"));
        // The world's skin list (SC_MOUNT_SKIN_MSG_RES): MountSkin11 and MountSkin12 (and MountSkin21 once unlocked).
        Assert.True(GameHarness.StepUntil(() => ObjectManager.mRole.mountSkinItemDatas.Count >= 2, 3, 5));
        Assert.Equal(new[] { "MountSkin11", "MountSkin12" }, ObjectManager.mRole.mountSkinItemDatas.Keys.Take(2));
        // The feeding page: both feeds listed, the step's feeding against its need; the bag's one Item9303 shown held.
        GameHarness.Click(panel + "upgradeBtn");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<MountUpgradePanel>(), 3, 5));
        GameObject feeds = UIManager.GetPanelScript<MountUpgradePanel>().gameObject;
        Assert.Equal(new[] { "Item9302", "Item9303" }, feeds.GetComponentsInChildren<Text>().Where(x => x.name == "name").Select(x => x.text));
        bool Held(string id) => feeds.FindChild(id).FindChild<Transform>("normalItemContainer").Cast<Transform>().Any(x => x.gameObject.activeSelf);
        Assert.Equal(new[] { false, true }, new[] { "Item9302", "Item9303" }.Select(Held));
        Assert.Equal("0/20", feeds.FindChild<Text>("FeedValue").text);
        // Feeding the Item9303: the world spends it and fills the feeding; without it (or with the unheld Item9302) nothing goes out.
        string feed = Job.UI + "MountUpgradePanel/" + PathUnder(feeds.FindChild("Item9303").FindChild<Transform>("useBtn"), "MountUpgradePanel");
        Assert.True(Job.Sends(() => GameHarness.Click(feed), "CLIENT_CUSTOMMSG_RIDE(221) [int 3, int 0, int 1]"));
        Assert.True(GameHarness.StepUntil(() => feeds.FindChild<Text>("FeedValue").text == "10/20", 3, 5));
        // The held count follows the bag: gone with the spent item, back with a new one.
        Assert.False(Held("Item9303"));
        Assert.False(Job.Sends(() => GameHarness.Click(feed), "CLIENT_CUSTOMMSG_RIDE(221) [int 3,"));
        WorldItemJobTests.ReceiveViewAdd(GameHarness.Shared, 2, 13, "{\"Config\": \"Item9303\", \"UniqueID\": \"b13\", \"Amount\": 1}");
        Assert.True(Held("Item9303"));
        Job.Close<MountUpgradePanel>();
        Job.Close<MountPanel>();
    }

    [Fact]
    public void MeridianUsePageListsTheExperienceItems()
    {
        // The skill panel's meridian bar: level 0, 0 of the next level's 100; its add button lists the meridian items.
        string panel = Open<SkillPanel>("skill");
        Assert.Equal("0/100", UIManager.GetPanelScript<SkillPanel>().gameObject.FindChild<Text>("MeridianNotMax/progress").text);
        // The first meridian's first acupoint holds the world's stone (view 15, slot 1): shown, and its forge tab opens;
        // the fifth holds none: its forge tab is refused.
        GameHarness.Click(panel + "initiative/Center/showPassiveBtn");
        GameHarness.Click(panel + "RenContainer/Acupoint01/acupoint");
        Assert.Equal("Lv.1", GameHarness.TextAt(panel + "mountNeedGem"));
        GameHarness.Click(panel + "Tab02");
        Assert.Equal("0/200", GameHarness.TextAt(panel + "FeedValue"));
        GameHarness.Click(panel + "RenContainer/Acupoint05/acupoint");
        GameHarness.Click(panel + "Tab02");
        Assert.True(GameHarness.StepUntil(() => UIManager.GetPanelScript<SystemText>().GetComponentsInChildren<Text>(true).Any(t => t.text == "MeridianHaveNoBianStone"), 1, 5));
        GameHarness.Click(panel + "addBtn");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<SkillUsePanel>(), 3, 5));
        GameObject use = UIManager.GetPanelScript<SkillUsePanel>().gameObject;
        Assert.Equal(new[] { "Item9401", "Item9402" }, use.GetComponentsInChildren<Text>().Where(x => x.name == "name").Select(x => x.text));
        Assert.Equal("0/100", use.FindChild<Text>("progress").text);
        // A tap uses one of the bag's Item9401: the world raises the meridian (MeridianExp 10) and takes the item (5 to 4).
        Assert.True(Job.Sends(() => GameHarness.Click(Job.UI + "SkillUsePanel/MedicineContainer/Item9401/useBtn"), "CLIENT_CUSTOMMSG_MERIDIAN(714) [int 0, string \"Item9401\", int 1]"));
        Assert.True(GameHarness.StepUntil(() => use.FindChild<Text>("progress").text == "10/100", 2, 5));
        Assert.Equal("4", GameHarness.Find(Job.UI + "SkillUsePanel/MedicineContainer/Item9401/normalItemContainer").GetComponentsInChildren<Text>().First(t => t.name == "ItemCount").text);
        // The second stone (Item9402, 50 each): the world sets MeridianExp 50 and takes one (2 to 1).
        Assert.True(Job.Sends(() => GameHarness.Click(Job.UI + "SkillUsePanel/MedicineContainer/Item9402/useBtn"), "CLIENT_CUSTOMMSG_MERIDIAN(714) [int 0, string \"Item9402\", int 1]"));
        Assert.True(GameHarness.StepUntil(() => use.FindChild<Text>("progress").text == "50/100", 2, 5));
        Assert.Equal(1, Instance.Get<PackageDataView>().GetPackItemCountByItemId("Item9402"));
        Job.Close<SkillUsePanel>();
        Job.Close<SkillPanel>();
    }

    [Fact]
    public void DivineWeaponDrawsWhatTheGoldPays()
    {
        // Draw prices (DivineWeapon): 1 for 100, 10 for 900, 20 for 1700 gold; the role has 100.
        // Opening it asks for the draw history.
        string panel = null;
        Assert.True(Job.Sends(() => panel = Open<DivineWeaponPanel>("DivineWeapon"), "CLIENT_CUSTOMMSG_DIVINE_WEAPON(290) [int " + (int)MessageDefine.EmMsgC2S.DIVINE_CS_TREASURE_LAST_REQ + "]"));
        // The default world's history: two draws, oldest first (player, item, count).
        Assert.True(GameHarness.StepUntil(() => UIManager.GetPanelScript<DivineWeaponPanel>().gameObject.GetComponentsInChildren<Text>().Any(t => t.text != null && t.text.StartsWith("Other1 ") && t.text.Split('\n').Length == 2), 3, 5));
        string btns = panel + "Root/Middle/Left/Btns/";
        Assert.False(Job.Sends(() => GameHarness.Click(btns + "Ten/TenBtn"), "CLIENT_CUSTOMMSG_DIVINE_WEAPON(290)"));
        Assert.True(Job.Sends(() => GameHarness.Click(btns + "One/OneBtn"), "CLIENT_CUSTOMMSG_DIVINE_WEAPON(290) [int 1, int 1]"));
        // The world's award: the paid item and two won ones shown; the draw lock is released, so the next draw goes out.
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<DivineAwardPanel>(), 3, 5));
        Assert.Equal(3, UIManager.GetPanelScript<DivineAwardPanel>().GetComponentsInChildren<NormalItem>().Length);
        Job.Close<DivineAwardPanel>();
        Assert.True(Job.Sends(() => GameHarness.Click(btns + "One/OneBtn"), "CLIENT_CUSTOMMSG_DIVINE_WEAPON(290) [int 1, int 1]"));
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<DivineAwardPanel>(), 3, 5));
        Job.Close<DivineAwardPanel>();
        Job.Close<DivineWeaponPanel>();
    }

    /// <summary>The server's change of the role's properties (JSON {name: value}, strings too), as an ObjectProperty message.</summary>
    internal static void ReceiveRoleProps(string props)
    {
        GameHarness game = GameHarness.Shared;
        StoreArchive ar = StoreArchive.Load(new byte[1024], 1024);
        game.Server.World.WriteProps(ar, System.Text.Json.JsonDocument.Parse(props).RootElement, new System.Collections.Generic.Dictionary<string, string>());
        ObjectID id = new ObjectID(game.Server.World.PlayerId.M_nIdent, game.Server.World.PlayerId.M_nSerial);
        ((GameCore)Instance.Get<Game>().GetCore()).OnObjectProperty(0, ref id, LoadArchive.Load(ar.GetData(), ar.GetOffset()));
        GameHarness.StepUntil(() => false, 0.1);
    }

    static string PathUnder(Transform t, string root) => t.parent.name == root ? t.name : PathUnder(t.parent, root) + "/" + t.name;
}
