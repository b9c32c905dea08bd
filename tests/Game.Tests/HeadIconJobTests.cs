// The head-icon job (ChangeHeadIconPanel, HttpTools) the user's way: the character panel's change-head
// button, the phone's picture picker, the upload to the head-picture service and the HUD's head from it, on GameHarness.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection(GameHarness.Collection)]
public class HeadIconJobTests
{
    const string UI = "UIRoot/UICamera/";
    const string Right = UI + "ChangeHeadIconPanel/root/MaskBG/Right/";
    readonly GameHarness game = GameHarness.Shared;

    public HeadIconJobTests() { game.CreateRoleAndEnter("HeadIc"); }

    bool Logged(int from, string what) => GameHarness.StepUntil(() => game.ServerLog.Skip(from).Any(l => l.Contains(what)), 5, 5);

    [Fact]
    public void ThePickedPictureIsUploadedAndTheHudsHeadShowsItUntilReset()
    {
        string role = ObjectManager.mRole.Name;
        byte[] picture = File.ReadAllBytes(GameHarness.Repo("tests/Game.Tests/head80.png"));
        Image head = UIManager.GetPanelScript<PlayerMainPanel>().gameObject.FindChild<UGUISprite>("hero01").GetComponent<Image>();
        GameHarness.Click(UI + "PlayerMainPanel/character");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<CharacterMainPanel>(), 2, 5));
        GameHarness.Click(UI + "CharacterMainPanel/AllPanel/Right/ChangeHead");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<ChangeHeadIconPanel>(), 2, 5));
        // No picture picked yet (the picker left without a choice): no preview and no Commit, so nothing can be uploaded.
        GameHarness.Click(Right + "SelectPic");
        int before = game.ServerLog.Count;
        GameHarness.Click(Right + "Commit");
        Assert.False(GameHarness.Find(Right + "Commit").activeSelf || GameHarness.Find(Right + "PreviewPic/mask/PreviewImage").activeSelf);
        Assert.False(GameHarness.StepUntil(() => game.ServerLog.Skip(before).Any(l => l.Contains("[head] <- upload")), 0.5, 5));
        // The phone's gallery holds the picture (the Player's `picture FILE`); the picker answers with it: the preview and Commit.
        AndroidPlugins.PictureFile = GameHarness.Repo("tests/Game.Tests/head80.png");
        GameHarness.Click(Right + "SelectPic");
        Assert.True(GameHarness.Find(Right + "Commit").activeSelf);
        Assert.Equal(picture, GameHarness.Find(Right + "PreviewPic/mask/PreviewImage").GetComponent<Image>().sprite.texture.EncodeToPNG());
        int n = game.ServerLog.Count;
        GameHarness.Click(Right + "Commit");
        Assert.True(Logged(n, "[head] <- upload role=\"" + role + "\" server=0 roleId=\"harness\" file=160 bytes"));
        // The HUD's head asks for the picture's address and shows the picture served there.
        Assert.True(Logged(n, "[head] -> http://127.0.0.1:" + game.Server.Settings.HeadPort + "/head/pic?roleName=" + role + "&serverId=0"));
        Assert.True(GameHarness.StepUntil(() => head.sprite != null && head.sprite.texture.EncodeToPNG().SequenceEqual(picture), 5, 5));
        // Reset: the service forgets it and answers that there is none.
        n = game.ServerLog.Count;
        GameHarness.Click(Right + "Reset");
        Assert.True(Logged(n, "[head] <- upload role=\"" + role + "\" server=0 roleId=\"harness\" file=none"));
        Assert.True(Logged(n, "[head] -> Please_upload_your_avatar_first"));
        AndroidPlugins.PictureFile = null;
        GameHarness.Click(UI + "ChangeHeadIconPanel/root/MaskBG/Top/CloseBG/BtnClose");
        GameHarness.Click(UI + "CharacterMainPanel/ClosedBtn");
        Assert.True(GameHarness.StepUntil(() => !GameHarness.IsOpen<CharacterMainPanel>(), 2, 5));
    }
}
