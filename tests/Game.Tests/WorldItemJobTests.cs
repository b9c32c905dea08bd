// The world and item jobs not covered elsewhere (loot, move, teleport, NPC talk, bag, equip, character) through the game's own panels and handlers, on GameHarness.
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

}
