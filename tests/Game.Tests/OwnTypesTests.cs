/*
 * Exercises three of the game's own helpers on the headless host. They are a delay timer run by
 * Host.Step, UserDelegate's call list, and TextManager loading a language file from the host's
 * resources folder. NewRunDir gives each test that needs the host a new temp folder and a reset
 * host, so timers and files from other runs do not carry over.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine.Headless;
using Xunit;

public class OwnTypesTests
{
    static string NewRunDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "owntypes_" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Host.Reset();
        Host.Init(dir);
        return dir;
    }

    [Fact]
    public void DelayTimerFiresOnceAfterItsTimeOnTheFrameLoop()
    {
        NewRunDir();
        int fired = 0;
        TimerManager.AddDelayTimer("OwnTypesDelay", 0.5f, args => fired++);
        Host.Step(0.2f);
        Host.Step(0.2f);
        // After 0.4 s of the 0.5 s delay, the timer has not fired and is still registered.
        Assert.Equal(0, fired);
        Assert.True(TimerManager.IsHaveTimer("OwnTypesDelay"));
        Host.Step(0.2f);
        Host.Step(0.2f);
        // After 0.8 s it has fired exactly once, and it is removed by name.
        Assert.Equal(1, fired);
        Assert.False(TimerManager.IsHaveTimer("OwnTypesDelay"));
    }

    [Fact]
    public void UserDelegateCallsInOrderAndNotAfterRemoval()
    {
        var log = new List<string>();
        var calls = new UserDelegate();
        UserDelegate.OnCallBack a = args => log.Add("a" + args[0]);
        UserDelegate.OnCallBack b = args => log.Add("b" + args[0]);
        calls.AppendCalls(a);
        calls.AppendCalls(b);
        // Appending "a" a second time does not make it run twice: the first call logs "a1" only
        // once.
        calls.AppendCalls(a);
        calls.ExecuteCalls(1);
        // After RemoveCalls, "a" no longer runs, while "b" still does.
        calls.RemoveCalls(a);
        calls.ExecuteCalls(2);
        Assert.Equal(new[] { "a1", "b1", "b2" }, log);
    }

    [Fact]
    public void TextManagerLooksUpTheLanguageFile()
    {
        NewRunDir();
        // Resource mode: the loader asks Resources for "<language path>uistring.asset" (lower case), a UiStringData asset.
        string lang = Path.Combine(Host.ResourcesPath, ResourceDefine.LanguagePath.ToLower());
        Directory.CreateDirectory(lang);
        // The host reads the asset as a ".json" file beside it, holding the UiStringData's key and
        // value pairs.
        File.WriteAllText(Path.Combine(lang, "uistring.asset.json"),
            "{\"m_Script\":\"UiStringData\",\"data\":[{\"_Key\":\"LoginPanel_Title\",\"_Value\":\"Welcome\"},{\"_Key\":\"NoServer\",\"_Value\":\"No server\"}]}");
        new UnityEngine.GameObject("GameLoader").AddComponent<LocalResourceLoader>();
        bool done = false;
        TextManager.Init(() => done = true);
        // Loading finishes on the frame loop, so frames are stepped at 30 per second for at most 2
        // s.
        for (int i = 0; i < 60 && !done; i++)
            Host.Step(1f / 30f);
        Assert.True(done);
        Assert.Equal("Welcome", TextManager.GetUIString("LoginPanel_Title"));
        // A key that is not in the file comes back as the key itself.
        Assert.Equal("Missing_Key", TextManager.GetUIString("Missing_Key"));
    }
}
