// The main HUD and world jobs through the game's own panels and handlers, on GameHarness.
using System.Linq;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.Client.Logic;
using UnityEngine;
using Xunit;

[Collection(GameHarness.Collection)]
public class WorldJobTests
{
    readonly GameHarness game = GameHarness.Shared;

    public WorldJobTests() { game.CreateRoleAndEnter("WldJob"); }

    /// <summary>The server's custom message as it arrives: through GameCore's own custom dispatch (ServerHandle's path for message 56).</summary>
    internal static void Receive(CMsgHeader header, params object[] args)
    {
        VarList list = VarList.GetVarList();
        foreach (object a in args)
            if (a is int i) list.AddInt(i);
            else if (a is long l) list.AddInt64(l);
            else if (a is float f) list.AddFloat(f);
            else if (a is Wide w) list.AddWideStr(w.Text);
            else if (a is ObjectID o) list.AddObject(o);
            else list.AddString((string)a);
        ((GameCore)Instance.Get<Game>().GetCore()).GetNetInfo(0).Customer.Dispatch((int)header, list);
        list.Collect();
        GameHarness.StepUntil(() => false, 0.1);
    }

    /// <summary>True once the server logged the custom (header name and id) with these arguments.</summary>
    internal static bool Sent(GameHarness game, CustomHeader header, string args)
    {
        string line = "<- Custom(10) serial=";
        string tail = " " + header + "(" + (int)header + ") [" + args + "]";
        return GameHarness.StepUntil(() => game.ServerLog.Any(l => l.Contains(line) && l.EndsWith(tail)), 5, 5);
    }

    /// <summary>Clicks a widget as the player does, by its object path from the root.</summary>
    internal static void Click(Component widget)
    {
        string path = widget.name;
        for (Transform t = widget.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
        GameHarness.Click(path);
    }

    /// <summary>The server's property change of the player as it arrives (SM_OBJECT_PROPERTY): qword values by the server's property index.</summary>
    internal static void ReceiveProps(GameHarness game, params (string name, long value)[] props)
    {
        var bytes = new System.IO.MemoryStream();
        var w = new System.IO.BinaryWriter(bytes);
        w.Write((short)props.Length);
        foreach (var p in props)
        {
            w.Write((short)game.Server.World.Properties.FindIndex(x => x.Key == p.name));
            w.Write(p.value);
        }
        ObjectID id = new ObjectID(game.Server.World.PlayerId.M_nIdent, game.Server.World.PlayerId.M_nSerial);
        ((GameCore)Instance.Get<Game>().GetCore()).OnObjectProperty(0, ref id, LoadArchive.Load(bytes.ToArray(), (int)bytes.Length));
        GameHarness.StepUntil(() => false, 0.1);
    }

    internal sealed class Wide { public string Text; public Wide(string t) { Text = t; } }

    [Fact]
    public void DeathPromptShowsTheReviveChoicesAndRevives()
    {
        // PLAYER_DIE_RESULT_NTF: options "1" (near revive), hp, type 2 (killed by a player), killer, nation, killer hp, revives used.
        Receive(CMsgHeader.CLIENT_MSG_PLAYER_DIE_RESULT_NTF, "1", 0L, 2, new Wide("Killer"), 1, 0L, 0);
        Assert.True(GameHarness.IsOpen<DeadPromptPanel>());
        DeadPromptPanel panel = UIManager.GetPanelScript<DeadPromptPanel>();
        Assert.Contains("Killer", panel.m_killedContent.text);
        Transform buttons = panel.transform.Find("Buttons");
        GameHarness.Click("UIRoot/UICamera/DeadPromptPanel/Buttons/" + buttons.GetChild(buttons.childCount - 1).name);
        Assert.True(Sent(game, CustomHeader.CH_CLIENT_CUSTOMMSG_REQUEST_RELIVE, "int 1"));
        UIManager.HidePanel(panel);
    }

    [Fact]
    public void HudShowsTheRolesHpAndExperience()
    {
        PlayerMainPanel hud = UIManager.GetPanelScript<PlayerMainPanel>();
        ReceiveProps(game, ("HP", 250), ("PlayerExp", 50));
        Assert.Equal(0.25f, hud.gameObject.FindChild<UnityEngine.UI.Image>("HpSlider").fillAmount);
        // 100 exp a level in three stages of 33: 50 is 17 into the second stage, 17 * 300 / 100 = 51%.
        Assert.Equal("51%", hud.gameObject.FindChild<UnityEngine.UI.Text>("ExpNum").text);
        ReceiveProps(game, ("HP", 1000), ("PlayerExp", 0));
        Assert.Equal(1f, hud.gameObject.FindChild<UnityEngine.UI.Image>("HpSlider").fillAmount);
    }

    [Fact]
    public void SystemPromptRunsTheChosenAnswer()
    {
        bool sure = false;
        SystemPrompt.ShowMsgBox("UI_Tips", "Go?", PromptType.Style.CANCEL_OK, data => sure = true);
        GameHarness.StepUntil(() => false, 0.1);
        Assert.True(GameHarness.IsOpen<SystemPrompt>());
        SystemPrompt prompt = UIManager.GetPanelScript<SystemPrompt>();
        Assert.Equal("Go?", prompt.gameObject.FindChild<UnityEngine.UI.Text>("content").text);
        Click(prompt.gameObject.FindChild<UnityEngine.UI.Button>("sure"));
        GameHarness.StepUntil(() => sure, 2);
        Assert.True(sure);
    }
}
