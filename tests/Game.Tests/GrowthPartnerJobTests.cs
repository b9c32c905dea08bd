// The meridian, mystical book, power-up guide, forge, compose and partner jobs through the game's own panels and handlers, on GameHarness.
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
        ReceiveViewAdd(game, 15, 3, "{\"Config\": \"BianStone1\", \"UniqueID\": \"m3\", \"Level\": 2, \"ColorLevel\": 3}");
        MeridianItem stone = Instance.Get<MeridianDataView>().meridianPosItemDic[3];
        Assert.Equal((3, "BianStone1", "m3", 2, 3), (stone.pos, stone.itemID, stone.itemUID, stone.totalLevel, stone.color));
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
        string exp = Job.UI + "ForgePanel/AllPanel/Bottom/Slider/Exp";
        Assert.Equal("0/100", GameHarness.TextAt(exp));
        Assert.True(Job.Sends(() => GameHarness.Click(Job.UI + "ForgePanel/AllPanel/Bottom/NormalBtn"), "CLIENT_CUSTOMMSG_EQUIP_SMELT(303) [int 1, string \"b3\", string \"f40\"]"));
        // The world takes b3 out of the bag and raises the forge's exp (SmeltCurExp 10).
        Assert.True(GameHarness.StepUntil(() => GameHarness.TextAt(exp) == "10/100", 3, 5));
        Assert.Equal(0, Instance.Get<PackageDataView>().GetPackItemCountByItemId("Equip10010"));
        Job.Close<ForgePanel>();
        ReceiveViewAdd(game, 2, 3, "{\"Config\": \"Equip10010\", \"UniqueID\": \"b3\", \"Amount\": 1, \"ColorLevel\": 0}");
        // f40, which the world does not hold, is taken out here.
        var remove = new Galletro.Client.Core.Protocol.MessageServerViewRemoveObject { ViewId = 2, ObjId = 40 };
        ((GameCore)Instance.Get<Game>().GetCore()).GetNetInfo(0).Dispatcher.Dispatch((int)Galletro.Client.Core.Gameplay.SERVER_MSG.SERVER_MSG_VIEW_REMOVE_OBJECT, remove);
    }

}
