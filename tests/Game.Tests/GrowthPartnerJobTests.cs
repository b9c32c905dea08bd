// The meridian, mystical book, power-up guide, forge, compose and partner jobs (JOBS.md 3.3, 3.5, 3.10) through the game's own panels and handlers, on GameHarness.
using System.Collections.Generic;
using System.Linq;
using Galletro.Client.Core;
using Galletro.Client.Logic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static WorldItemJobTests;

[Collection(GameHarness.Collection)]
public class GrowthPartnerJobTests
{
    readonly GameHarness game = GameHarness.Shared;

    public GrowthPartnerJobTests() { game.CreateRoleAndEnter("GrPart"); }

    [Fact]
    public void MeridianStoneInAnAcupointIsKeptByItsView()
    {
        // The acupoint view "15": the stone set in acupoint 3.
        ReceiveViewAdd(game, 15, 3, "{\"Config\": \"Stone1\", \"UniqueID\": \"m3\", \"Level\": 2, \"ColorLevel\": 3}");
        MeridianItem stone = Instance.Get<MeridianDataView>().meridianPosItemDic[3];
        Assert.Equal((3, "Stone1", "m3", 2, 3), (stone.pos, stone.itemID, stone.itemUID, stone.totalLevel, stone.color));
    }

    [Fact]
    public void PowerUpGuideRatesThePowerAndListsTheWays()
    {
        UIManager.CreatePanel<PromotePowerPanel>();
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<PromotePowerPanel>(), 2, 5));
        GameObject panel = UIManager.GetPanelScript<PromotePowerPanel>().gameObject;
        // Power 100 against the level's recommended 1000 is under 40%.
        Assert.Equal("PromotePanel_Progress", panel.FindChild<Text>("evaluateText").text);
        Transform item = panel.FindChild<Transform>("Content").GetChild(0);
        Assert.Equal("Promote_Skill", item.gameObject.FindChild<Text>("Name").text);
        Assert.Equal(3, item.gameObject.FindChild<Transform>("RecommendStars").childCount);
        Job.Close<PromotePowerPanel>();
    }

    [Fact]
    public void MysticalBookPanelListsTheLockedBookWithItsCondition()
    {
        UIManager.CreatePanel<MysticalBookPanel>();
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<MysticalBookPanel>(), 2, 5));
        Transform books = UIManager.GetPanelScript<MysticalBookPanel>().gameObject.FindChild<Transform>("MysticalBookContainer");
        // Book 1 is not yet in mystical_book_rec: shown locked, opened at meridian level 30 (shown in tens).
        GameObject book = Assert.Single(books.Cast<Transform>()).gameObject;
        Assert.True(book.FindChild("notOpen").activeSelf);
        Assert.False(book.FindChild("Open").activeSelf);
        Assert.Equal("Meridian 0/3", book.FindChild<Text>("condition").text);
        Job.Close<MysticalBookPanel>();
    }

    [Fact]
    public void ForgeSmeltsTheBagsSpareEquipment()
    {
        // Worn in slot 1, and a spare copy (no better than the worn one) in the bag: the panel picks the spare
        // (and the default world's spare weapon, b3).
        ReceiveViewAdd(game, 1, 1, "{\"Config\": \"Equip10012\", \"UniqueID\": \"e1\", \"Amount\": 1, \"ColorLevel\": 2}");
        ReceiveViewAdd(game, 2, 40, "{\"Config\": \"Equip10012\", \"UniqueID\": \"f40\", \"Amount\": 1, \"ColorLevel\": 2}");
        UIManager.CreatePanel<ForgePanel>();
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<ForgePanel>(), 2, 5));
        Assert.True(Job.Sends(() => GameHarness.Click(Job.UI + "ForgePanel/AllPanel/Bottom/NormalBtn"), "CLIENT_CUSTOMMSG_EQUIP_SMELT(303) [int 1, string \"b3\", string \"f40\"]"));
        Job.Close<ForgePanel>();
        // The server takes the smelted item out of the bag.
        var remove = new Galletro.Client.Core.Protocol.MessageServerViewRemoveObject { ViewId = 2, ObjId = 40 };
        ((GameCore)Instance.Get<Game>().GetCore()).GetNetInfo(0).Dispatcher.Dispatch((int)Galletro.Client.Core.Gameplay.SERVER_MSG.SERVER_MSG_VIEW_REMOVE_OBJECT, remove);
    }

    [Fact]
    public void PartnerPanelListsThePartnerAndSendsItToFight()
    {
        // The partner's own object in the partner view "12"; its recruit row (pet_state_rec) comes from world.json.
        ReceiveViewAdd(game, 12, 1, "{\"Config\": \"Pet1\", \"UniqueID\": \"p1\", \"Level\": 3}");
        UIManager.CreatePanel<PartnerPanel>();
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<PartnerPanel>(), 2, 5));
        GameObject panel = UIManager.GetPanelScript<PartnerPanel>().gameObject;
        Assert.Equal(1, panel.FindChild<Transform>("Root/PanelShow/Left/Scroll View/Viewport/Content").childCount);
        // Resting with no rest time left: the fight button sends it out (Home, 1).
        Assert.True(Job.Sends(() => GameHarness.Click(Job.UI + "PartnerPanel/Root/PanelShow/Left/Down/BtnFight"), "CLIENT_CUSTOMMSG_PET(233) [int 1, string \"Pet1\"]"));
        Job.Close<PartnerPanel>();
    }
}
