// The skill panel's skills and passive tree, meridian souls, mystical books, mount skins and the role model's weapon the user's way, on GameHarness.
using System;
using System.Collections.Generic;
using System.Linq;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.Client.Logic;
using UnityEngine;
using UnityEngine.Headless;
using UnityEngine.UI;
using Xunit;
using static WorldItemJobTests;
using static GrowthMountJobTests;

[Collection(GameHarness.Collection)]
public class SkillBookJobTests
{
    const string HUD = Job.UI + "PlayerMainPanel/";

    public SkillBookJobTests() { GameHarness.Shared.CreateRoleAndEnter("SkBook"); }

    /// <summary>The game's log lines while act runs.</summary>
    static List<string> Logged(Action act)
    {
        var lines = new List<string>();
        Action<UnityEngine.LogType, string> log = Host.LogHandler;
        Host.LogHandler = (type, message) => { lines.Add(message); log?.Invoke(type, message); };
        try { act(); } finally { Host.LogHandler = log; }
        return lines;
    }

    static void RemoveViewObject(int view, int index)
    {
        var remove = new Galletro.Client.Core.Protocol.MessageServerViewRemoveObject { ViewId = (uint)view, ObjId = index };
        ((GameCore)Instance.Get<Game>().GetCore()).GetNetInfo(0).Dispatcher.Dispatch((int)Galletro.Client.Core.Gameplay.SERVER_MSG.SERVER_MSG_VIEW_REMOVE_OBJECT, remove);
        GameHarness.StepUntil(() => false, 0.1);
    }

    [Fact]
    public void SkillsShowTheirRowsAndTheLockedOneIsNotUpgraded()
    {
        string center = Open<SkillPanel>("skill") + "initiative/";
        GameHarness.StepUntil(() => false, 1, 5); // the skill list's buttons take clicks a moment after opening
        GameHarness.Click(center + "LeftCenter/SkillObject02/bg");
        Assert.Matches("^Skill1[0-9]102Name:$", GameHarness.TextAt(center + "Center/SelectSkillObj/SkillName"));
        // The third skill is not learned (view 7 holds two): shown, its upgrade locked.
        GameHarness.Click(center + "LeftCenter/SkillObject03/bg");
        Assert.Matches("^Skill1[0-9]103Name:$", GameHarness.TextAt(center + "Center/SelectSkillObj/SkillName"));
        Assert.Equal("SkillLocked", GameHarness.TextAt(center + "Center/UpGradeBtn/Text"));
        Assert.False(Job.Sends(() => GameHarness.Click(center + "Center/UpGradeBtn"), "CLIENT_CUSTOMMSG_SKILL_UPGRADE(702)"));
        Job.Close<SkillPanel>();
    }

    [Fact]
    public void PassiveTreeShowsEachSlotAndHoldsThePrerequisite()
    {
        string panel = Open<SkillPanel>("skill");
        int job = ObjectManager.mRole.job;
        List<string> logged = Logged(() =>
        {
            GameHarness.Click(panel + "initiative/Center/showPassiveBtn");
            GameHarness.Click(panel + "DuBtn");
            GameHarness.Click(panel + "DaiBtn");
            GameHarness.StepUntil(() => false, 0.5, 5);
        });
        Assert.DoesNotContain(logged, l => l.Contains("不存在此被动技能"));
        // The third meridian's fifth slot needs its fourth learned first: shown, not upgraded.
        GameHarness.Click(panel + "DaiContainer/Meridian05/inactive");
        Assert.Equal("Passive" + job + "304", GameHarness.TextAt(panel + "passivePanelSkillName"));
        Assert.False(Job.Sends(() => GameHarness.Click(panel + "JingMaiDes/UnMaxLevelContainer/passivePanelupGradeBtn"), "CLIENT_CUSTOMMSG_PASSIVE_SKILL_UPGRADE(709)"));
        // The first meridian's first slot has none: its level 1 is asked for (learning it unlocks its
        // acupoint, which holds the world's stone).
        GameHarness.Click(panel + "RenBtn");
        GameHarness.Click(panel + "RenContainer/Meridian01/inactive");
        Assert.Equal("Passive" + job + "100", GameHarness.TextAt(panel + "passivePanelSkillName"));
        Assert.True(Job.Sends(() => GameHarness.Click(panel + "JingMaiDes/UnMaxLevelContainer/passivePanelupGradeBtn"), "CLIENT_CUSTOMMSG_PASSIVE_SKILL_UPGRADE(709) [int " + job + "100]"));
        // The world learns it (a passive_skill_rec row at level 1): no longer shown not active.
        Assert.True(GameHarness.StepUntil(() => GameHarness.TextAt(panel + "passivePanelSkillLv") == "Lv 1", 3, 5));
        // At its last level the node offers no upgrade (a second learn would add its row twice).
        Assert.False(GameHarness.Find(panel + "JingMaiDes/UnMaxLevelContainer").activeSelf);
        Job.Close<SkillPanel>();
    }

    [Fact]
    public void PassiveTabOpensOnTheMeridianOfMostPointsPastLevelNine()
    {
        string panel = Open<SkillPanel>("skill");
        // The server's row: the third meridian's last skill at level 9 (id, level, source), one point a level.
        GameServer.World world = GameHarness.Shared.Server.World;
        int rec = world.RecordIndex("passive_skill_rec");
        StoreArchive ar = StoreArchive.Load(new byte[64], 64);
        foreach (string cell in new[] { ObjectManager.mRole.job + "312", "9", "1" }) GameServer.World.WriteValue(ar, world.Records[rec].Value[0], cell);
        ObjectID role = new ObjectID(world.PlayerId.M_nIdent, world.PlayerId.M_nSerial);
        var core = (GameCore)Instance.Get<Game>().GetCore();
        core.OnRecordAddRow(0, ref role, rec, 0, 1, LoadArchive.Load(ar.GetData(), ar.GetOffset()));
        // At level 9 of 10 it offers its tenth, not the maximum.
        GameHarness.Click(panel + "RightTop/PassiveInActiveBtn");
        GameHarness.Click(panel + "DaiContainer/Meridian13/inactive");
        Assert.Equal("Lv 9", GameHarness.TextAt(panel + "passivePanelSkillLv"));
        Assert.True(GameHarness.Find(panel + "JingMaiDes/UnMaxLevelContainer").activeSelf);
        Job.Close<SkillPanel>();
        // The server raises it to level 10 (row 0, column 1): its ten points make that meridian the one the passive page opens on.
        ar = StoreArchive.Load(new byte[64], 64);
        ar.WriteInt16(0); ar.WriteInt8(1); GameServer.World.WriteValue(ar, world.Records[rec].Value[1], "10");
        core.OnRecordGrid(0, ref role, rec, 1, LoadArchive.Load(ar.GetData(), ar.GetOffset()));
        panel = Open<SkillPanel>("skill");
        GameHarness.Click(panel + "RightTop/PassiveInActiveBtn");
        Assert.True(GameHarness.Find(panel + "daiActive").activeSelf && !GameHarness.Find(panel + "renActive").activeSelf);
        Job.Close<SkillPanel>();
    }

    [Fact]
    public void MeridianSoulsListTheStonesSoulAttributes()
    {
        string panel = Open<SkillPanel>("skill");
        GameHarness.Click(panel + "initiative/Center/showPassiveBtn");
        // The default world's stones (view 15): two of soul 1 (its 2-stone attributes lit), one of soul 2.
        GameHarness.Click(panel + "soulAttrBtn");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<MerdianSoulPanel>(), 3, 5));
        Transform souls = UIManager.GetPanelScript<MerdianSoulPanel>().gameObject.FindChild<Transform>("SoulPrefabContainer");
        Assert.Equal(new[] { "SoulType1", "SoulType2" }, souls.Cast<Transform>().Select(s => s.gameObject.FindChild<Text>("soulName").text));
        Text[] first = souls.GetChild(0).gameObject.FindChild<Transform>("soulAttrPrefabContainer").GetComponentsInChildren<Text>();
        Assert.Equal("<color=#258838>2  HPAdd:+100  AttackAdd:+10</color>", first[0].text);
        Assert.Equal("<color=#3F4747>4  HPAdd:+200  AttackAdd:+20</color>", first[1].text);
        GameHarness.Click(Job.UI + "MerdianSoulPanel/awardBackBtn");
        // No stone set: a notice, no panel.
        foreach (int pos in Instance.Get<MeridianDataView>().meridianPosItemDic.Keys.ToList()) RemoveViewObject(15, pos);
        GameHarness.Click(panel + "soulAttrBtn");
        Assert.False(GameHarness.IsOpen<MerdianSoulPanel>());
        Assert.True(GameHarness.StepUntil(() => UIManager.GetPanelScript<SystemText>().GetComponentsInChildren<Text>(true).Any(t => t.text == "HaveNoSoulType"), 1, 5));
        // The world's stones back.
        ReceiveViewAdd(GameHarness.Shared, 15, 1, "{\"Config\": \"BianStone1\", \"UniqueID\": \"s1\", \"Level\": 1, \"ColorLevel\": 1}");
        ReceiveViewAdd(GameHarness.Shared, 15, 2, "{\"Config\": \"BianStone1\", \"UniqueID\": \"s2\", \"Level\": 1, \"ColorLevel\": 2}");
        ReceiveViewAdd(GameHarness.Shared, 15, 4, "{\"Config\": \"BianStone2\", \"UniqueID\": \"s4\", \"Level\": 1, \"ColorLevel\": 1}");
        Job.Close<SkillPanel>();
    }

    [Fact]
    public void MysticalBooksThreeToSevenShowTheirWay()
    {
        string panel = Open<MysticalBookPanel>("mysticalBook");
        // Book 3 opens by an orange equipment (the forge), book 4 by meridians (the meridian items).
        GameHarness.Click(panel + "ri");
        Assert.Equal("BookSkill3Name", GameHarness.TextAt(panel + "tipSkillName"));
        GameHarness.Click(panel + "goBtn");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<ForgePanel>(), 3, 5));
        Job.Close<ForgePanel>();
        GameHarness.Click(panel + "yue");
        Assert.Equal("BookSkill4Name", GameHarness.TextAt(panel + "tipSkillName"));
        GameHarness.Click(panel + "goBtn");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<SkillUsePanel>(), 3, 5));
        Job.Close<SkillUsePanel>();
        GameHarness.Click(panel + "tu");
        Assert.Equal("BookSkill7Name", GameHarness.TextAt(panel + "tipSkillName"));
        Job.Close<MysticalBookPanel>();
    }

    [Fact]
    public void MountSkinsFromTheWorldActivateAndUnlock()
    {
        // The default world answers the skin query (RIDE 1): MountSkin11 worn, MountSkin12 held.
        string panel = Open<MountPanel>("mount");
        Assert.True(GameHarness.StepUntil(() => ObjectManager.mRole.mountSkinItemDatas.Count == 2, 3, 5));
        GameHarness.Click(panel + "Button_Skin");
        GameHarness.StepUntil(() => false, 0.3, 5);
        string skin = panel + "Root/Bottom/Right/Skin/", list = skin + "ScrollView/Viewport/Content/";
        // Only the chosen row (the first skin on opening, then the clicked one) is marked Selected.
        System.Func<string[]> marked = () => GameHarness.Find(list).transform.Cast<Transform>().Where(r => r.gameObject.activeSelf && r.Find("Selected").gameObject.activeSelf).Select(r => r.name).ToArray();
        Assert.Equal(new[] { "SkinItem_0" }, marked());
        GameHarness.Click(list + "SkinItem_1/Image_Frame");
        Assert.Equal(new[] { "SkinItem_1" }, marked());
        Assert.True(Job.Sends(() => GameHarness.Click(skin + "ActivePart/ActiveBtn"), "CLIENT_CUSTOMMSG_RIDE(221) [int 2, string \"MountSkin12\", int 1]"));
        // The world answers with the skin list (MountSkin12 worn), then MountSkin21 unlocked (held).
        Assert.True(GameHarness.StepUntil(() => GameHarness.Find(list + "SkinItem_1/InUse").activeSelf, 2, 5));
        // MountSkin21 takes one Item9303, which the world's bag holds; MountSkin22 (after it) takes two.
        string confirm = panel + "GetPanel/Root/Content/UnLockItem001/ConfirmBtn";
        GameHarness.Click(list + "SkinItem_2/Image_Frame");
        Assert.Equal("Item9303*1", GameHarness.TextAt(skin + "UnLockPart/CostItem/CostItemName"));
        GameHarness.Click(skin + "UnLockPart/UnlockBtn");
        Assert.True(Job.Sends(() => GameHarness.Click(confirm), "CLIENT_CUSTOMMSG_RIDE(221) [int 10, string \"MountSkin21\", int 1]"));
        Assert.True(GameHarness.StepUntil(() => GameHarness.Find(list + "SkinItem_2/HaveIt").activeSelf, 2, 5));
        // The world's list keeps MountSkin12 in use.
        Assert.True(GameHarness.Find(list + "SkinItem_1/InUse").activeSelf && !GameHarness.Find(list + "SkinItem_0/InUse").activeSelf);
        Assert.False(GameHarness.Find(skin + "UnLockPart/UnlockBtn").activeSelf);
        GameHarness.Click(list + "SkinItem_3/Image_Frame");
        Assert.Equal("MountSkin21Name", GameHarness.TextAt(skin + "UnLockPart/PreSkin/UnlockMountName"));
        Assert.Equal("Item9303*2", GameHarness.TextAt(skin + "UnLockPart/CostItem/CostItemName"));
        GameHarness.Click(skin + "UnLockPart/UnlockBtn");
        Assert.False(Job.Sends(() => GameHarness.Click(confirm), "CLIENT_CUSTOMMSG_RIDE(221) [int 10,"));
        Job.Close<MountPanel>();
    }

    [Fact]
    public void RoleModelWearsTheWeaponsModel()
    {
        List<string> logged = Logged(() => Open<CharacterMainPanel>("bag"));
        Assert.Contains(logged, l => l.Contains("Config/Fashion/Weapon1002_Weapon"));
        Assert.DoesNotContain(logged, l => l.Contains("Config/Fashion/_Weapon"));
        GameHarness.Click(Job.UI + "CharacterMainPanel/ClosedBtn");
        Assert.True(GameHarness.StepUntil(() => !GameHarness.IsOpen<CharacterMainPanel>(), 2, 5));
    }
}
