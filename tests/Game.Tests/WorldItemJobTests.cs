// The world and item jobs of JOBS.md 3.2/3.3 not covered elsewhere (loot, move, teleport, NPC talk, bag, equip, character) through the game's own panels and handlers, on GameHarness.
using System.Collections.Generic;
using System.Text.Json;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.Client.Logic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static WorldJobTests;

[Collection(GameHarness.Collection)]
public class WorldItemJobTests
{
    readonly GameHarness game = GameHarness.Shared;

    public WorldItemJobTests() { game.CreateRoleAndEnter("WItJob"); }

    /// <summary>The server's ViewAdd (SM_VIEW_ADD_OBJECT) as it arrives: its bytes (props as world.json writes them) through ServerHandle's dispatcher.</summary>
    internal static void ReceiveViewAdd(GameHarness game, int view, int index, string props)
    {
        StoreArchive ar = StoreArchive.Load(new byte[1024], 1024);
        ar.WriteUInt16((uint)view);
        ar.WriteInt16(index);
        game.Server.World.WriteProps(ar, JsonDocument.Parse(props).RootElement, new Dictionary<string, string>());
        var msg = new Galletro.Client.Core.Protocol.MessageServerViewAddObject();
        msg.Load(LoadArchive.Load(ar.GetData(), ar.GetOffset()));
        ((GameCore)Instance.Get<Game>().GetCore()).GetNetInfo(0).Dispatcher.Dispatch((int)Galletro.Client.Core.Gameplay.SERVER_MSG.SERVER_MSG_VIEW_ADD_OBJECT, msg);
        GameHarness.StepUntil(() => false, 0.1);
    }

    [Fact]
    public void BagListsTheServersItemAndItsUseIsAsked()
    {
        UIManager.CreatePanel<CharacterMainPanel>(true, CharacterTab.BagTab);
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<CharacterMainPanel>(), 2));
        CharacterMainPanel panel = UIManager.GetPanelScript<CharacterMainPanel>();
        ReceiveViewAdd(game, 2, 7, "{\"Config\": \"Item9001\", \"UniqueID\": \"u7\", \"Amount\": 3}");
        Assert.Equal("1 / 60", panel.gameObject.FindChild<Text>("AllPanel/Right/CharacterPanel/BagPanelMid/Left/BG_Bottom/Capactity").text);
        PackDataViewBaseItem item = ObjectManager.mRole.GetPackageItemData().mPackItems[7];
        Assert.Equal(("Item9001", 3), (item.itemInfo.strID, item.StackNumber));
        // The item tip's "use" button.
        var use = new GameObject("UseBtn", typeof(RectTransform)).AddComponent<Button>();
        Instance.Get<ShowTip>().SetTipButton(use, use.gameObject.AddComponent<Text>(), "use", item);
        Click(use);
        Assert.True(Sent(game, CustomHeader.CLIENT_CUSTOMMSG_TOOL_BOX, "int 6, string \"u7\", int 1, int 17"));
        UIManager.HidePanel(panel);
    }

    [Fact]
    public void EquipmentIsStrengthened()
    {
        ReceiveViewAdd(game, 1, 1, "{\"Config\": \"Equip10012\", \"UniqueID\": \"e1\", \"Amount\": 1, \"ColorLevel\": 2}");
        UIManager.CreatePanel<CharacterMainPanel>(true, new object[] { CharacterMainPanel.EquipPanelTab.Strengthen });
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<CharacterMainPanel>(), 2));
        CharacterMainPanel panel = UIManager.GetPanelScript<CharacterMainPanel>();
        // The equipment slot's click, then the strengthen-once button (EQUIP_STRENGTHEN_ONCE 0, slot 1).
        panel.TriggerClick(1);
        Click(panel.gameObject.FindChild<Button>("AllPanel/Right/EquipPanel/StrengthenBottom/StrengthenPart/Bottom/StrengthenOne"));
        Assert.True(Sent(game, CustomHeader.CLIENT_CUSTOMMSG_EQUIP_STRENGTHEN, "int 0, int 1"));
        UIManager.HidePanel(panel);
    }

    [Fact]
    public void CharacterPanelShowsTheRolesMaxHp()
    {
        UIManager.CreatePanel<CharacterMainPanel>(true, new object[] { CharacterTab.PropertyTab });
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<CharacterMainPanel>(), 2));
        ReceiveProps(game, ("MaxHP", 4321));
        CharacterMainPanel panel = UIManager.GetPanelScript<CharacterMainPanel>();
        Assert.Equal("4321", panel.gameObject.FindChild<Text>("AllPanel/Right/CharacterPanel/PropertyPanelMid/BG_Bottom/PropertyNumPanel/Viewport/Content/HP/BG/HPNum").text);
        ReceiveProps(game, ("MaxHP", 1000));
        UIManager.HidePanel(panel);
    }
}
