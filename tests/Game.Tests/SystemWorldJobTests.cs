// The system and world jobs not covered elsewhere (sound, new-player guide) through the game's own code, on GameHarness.
using System.Linq;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.Client.Logic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection(GameHarness.Collection)]
public class SystemWorldJobTests
{
    readonly GameHarness game = GameHarness.Shared;

    public SystemWorldJobTests() { game.CreateRoleAndEnter("SysWld"); }

    [Fact]
    public void ButtonClickAndSceneMusicPlayTheirSounds()
    {
        // A HUD button bound by UIBase.BindButton plays UI sound 118 on the main camera's UI source.
        PlayerMainPanel hud = UIManager.GetPanelScript<PlayerMainPanel>();
        WorldJobTests.Click(hud.gameObject.FindChild<Button>("selectBg"));
        GameHarness.StepUntil(() => false, 0.2);
        AudioSource ui = Camera.main.GetComponents<AudioSource>().First(a => a.clip != null && a.clip.name == "ui_click");
        Assert.True(ui.isPlaying);
        Assert.False(ui.loop);
        // The scene's music (SceneConfig 101's BgMusic), as the game starts it on entering the scene.
        GameSceneManager.PlayBgSound(true);
        GameHarness.StepUntil(() => false, 0.2);
        Assert.True(Instance.Get<SoundControl>().Isplaying(Camera.main.gameObject, "bg_1001"));
        AudioSource bg = Camera.main.GetComponents<AudioSource>().First(a => a.clip != null && a.clip.name == "bg_1001");
        Assert.True(bg.isPlaying && bg.loop);
    }

    [Fact]
    public void GuideStepShowsItsPanelAndReportsItsEnd()
    {
        // The server's row of guide_step_rec (guide 1 at step 1) as it arrives (SM_RECORD_ADDROW on the role).
        int rec = game.Server.World.RecordIndex("guide_step_rec");
        StoreArchive ar = StoreArchive.Load(new byte[64], 64);
        foreach (string cell in new[] { "1", "1" }) GameServer.World.WriteValue(ar, game.Server.World.Records[rec].Value[0], cell);
        ObjectID role = new ObjectID(game.Server.World.PlayerId.M_nIdent, game.Server.World.PlayerId.M_nSerial);
        var core = (GameCore)Instance.Get<Game>().GetCore();
        core.OnRecordAddRow(0, ref role, rec, 0, 1, LoadArchive.Load(ar.GetData(), ar.GetOffset()));
        // Step 1 (Guide table, an image step) opens GuidePanel with its step-over button.
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<GuidePanel>(), 2));
        GuidePanel panel = UIManager.GetPanelScript<GuidePanel>();
        WorldJobTests.Click(panel.gameObject.FindChild<Button>("StepOverButton"));
        Assert.True(WorldJobTests.Sent(game, CustomHeader.CLIENT_CUSTOMMSG_GUIDE, "int 1, int 1"));
        // The server then ends the guide: its row goes away.
        core.OnRecordDelRow(0, ref role, rec, 0);
        Job.Close<GuidePanel>();
    }
}
