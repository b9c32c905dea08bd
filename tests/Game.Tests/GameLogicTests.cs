// Game-logic rules the jobs rest on: the chat filter, the server clock and countdown texts, the
// display strings of costs and qualities, deferred triggers, prefab pools and walking a path.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

/// <summary>
/// These rules run without GameHarness and its collection; tests that need frames, resources or
/// scene objects call NewRun first, while the pure string and time helpers are called directly.
/// </summary>
public class GameLogicTests
{
    /// <summary>
    /// Each call clears the Host and points it at a fresh temp folder, so files written by one test
    /// are never seen by another; the LocalResourceLoader object is then put in the new scene.
    /// </summary>
    static void NewRun()
    {
        Host.Reset();
        Host.Init(Path.Combine(Path.GetTempPath(), "gamelogic_" + Guid.NewGuid().ToString("N")));
        new GameObject("GameLoader").AddComponent<LocalResourceLoader>();
    }

    [Fact]
    public void ChatFilterMasksTheWordsOfTheLanguageTable()
    {
        NewRun();
        // The filter table is written where the game looks for it: the language folder,
        // lower-cased, under the Host's resources path, holding two words with empty values.
        string lang = Path.Combine(Host.ResourcesPath, ResourceDefine.LanguagePath.ToLower());
        Directory.CreateDirectory(lang);
        File.WriteAllText(Path.Combine(lang, "filter.asset.json"),
            "{\"m_Script\":\"FilterData\",\"data\":[{\"_Key\":\"badword\",\"_Value\":\"\"},{\"_Key\":\"坏\",\"_Value\":\"\"}]}");
        bool done = false;
        // Init reports completion through its callback, so frames are stepped until it fires; 30
        // steps of 1/30 s give it one simulated second before the assertion fails.
        FilterManager.Init(() => done = true);
        for (int i = 0; i < 30 && !done; i++)
            Host.Step(1f / 30f);
        Assert.True(done);

        // ChatModule sends what FilterWords leaves; CreateRolePanel refuses names that contain a word.
        string text = "a badword and 坏人 badword";
        Assert.True(FilterManager.FilterWords(ref text));
        // Each character of a matched word becomes one '*': "badword" (7 letters) turns into 7
        // stars, and "坏人" keeps "人" because only "坏" is in the table.
        Assert.Equal("a ******* and *人 *******", text);
        string clean = "hello";
        Assert.False(FilterManager.FilterWords(ref clean));
        Assert.Equal("hello", clean);
        Assert.True(FilterManager.IsContainFilterWords("xbadwordx"));
        Assert.False(FilterManager.IsContainFilterWords("Hero"));
        // The test holds that a null name is reported as containing a filtered word.
        Assert.True(FilterManager.IsContainFilterWords(null));
    }

    [Fact]
    public void ServerClockDrivesCountdownsAndTheServerDay()
    {
        // The server's time message: its clock is an hour ahead and it opened two days ago.
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        // The counting callback is always removed in the finally block, so the static
        // CorrectionTime call list is left as it was, even if the correction throws.
        int corrected = 0;
        UserDelegate.OnCallBack onCorrect = args => corrected++;
        UtilTools.CorrectionTime.AppendCalls(onCorrect);
        try
        {
            UtilTools.CorrectLocalTime(now + 3600, now + 3600 - 2 * 86400);
        }
        finally
        {
            UtilTools.CorrectionTime.RemoveCalls(onCorrect);
        }
        Assert.Equal(1, corrected);
        // The range 0..2 allows for the wall clock moving between reading `now` and reading the
        // corrected time.
        Assert.InRange(UtilTools.GetTotleSeconds() - (now + 3600), 0, 2);
        // Start two days before the server's time counts as day 3, so the opening day is day 1.
        Assert.Equal(3, UtilTools.GetServerStartDays());

        // Countdown texts of the panels.
        Assert.Equal("01:01:01", UtilTools.TimeFormat(3661));
        // Negative seconds clamp to zero.
        Assert.Equal("00:00:00", UtilTools.ChangeSecsToTime(-5));
        // Hours fold into minutes: 3661 s is 61 min 1 s.
        Assert.Equal("61:01", UtilTools.TimeFormatWithoutHour(3661));
        Assert.Equal("2天01:00:05", UtilTools.HandleTime(2 * 86400 + 3605));
        // 93784 s = 86400 (1 day) + 7200 (2 h) + 180 (3 min) + 4 s.
        Assert.Equal(new[] { 1, 2, 3, 4 }, Dhms(93784));
        Assert.Equal(12 * 3600 + 30 * 60, UtilTools.GetSecondByFormate("12:30"));
    }

    static int[] Dhms(long seconds)
    {
        int d = 0, h = 0, m = 0, s = 0;
        UtilTools.ConvertSecondToDate(seconds, ref d, ref h, ref m, ref s);
        return new[] { d, h, m, s };
    }

    [Fact]
    public void CostsQualitiesAndBigNumbersShowAsThePanelsExpect()
    {
        Assert.Equal("<color=#ff0000>3</color>/5", UtilTools.BuildConsumeString(3, 5));
        Assert.Equal("5/5", UtilTools.BuildConsumeString(5, 5));
        Assert.Equal("<color=#00ff00>6</color>/5", UtilTools.BuildConsumeStringRed(6, 5));
        // 12345 shows as 1.2 ten-thousands (万) and 350000000 as 3.5 hundred-millions (亿); 9999
        // stays as digits.
        Assert.Equal(new[] { "9999", "1.2万", "3.5亿" },
            new[] { UtilTools.ConvertNumber(9999), UtilTools.ConvertNumber(12345), UtilTools.ConvertNumber(350000000) });
        // Qualities 1 to 5 pick a colour each; 0 and the out-of-range 9 both fall back to white.
        Assert.Equal(new[] { LabelTool.WhiteString("x"), LabelTool.GreenString("x"), LabelTool.BlueString("x"),
                LabelTool.PurpleString("x"), LabelTool.OrangeString("x"), LabelTool.RedString("x"), LabelTool.WhiteString("x") },
            new[] { 0, 1, 2, 3, 4, 5, 9 }.Select(q => LabelTool.Quality("x", q)));
        Assert.Equal(5, new[] { 1, 2, 3, 4, 5 }.Select(q => LabelTool.Quality("x", q)).Distinct().Count());
        // The components print as two hex digits each: 10 → 0A, 255 → FF, 0 → 00.
        Assert.Equal("[0AFF00]x[-]", LabelTool.CustomString("x", 10, 255, 0));
    }

    [Fact]
    public void SceneFormulasOfTaskTargetsEvaluateSubtractionAndPowers()
    {
        // 102-1 = 101 checks subtraction, 2^3 = 8 a power, and (1+2)*2+1 = 7 brackets and
        // precedence.
        Assert.Equal(new[] { 101f, 8f, 7f }, new[] { "102-1", "2^3", "(1+2)*2+1" }.Select(Expression.Express));
    }

    [Fact]
    public void FrameAndTimeTriggersFireOnceWhenDue()
    {
        NewRun();
        var log = new System.Collections.Generic.List<string>();
        AsyncTrigger.CreateFrameTrigger(1, args => log.Add("frame" + args[0]), 7);
        AsyncTrigger.CreateTimeTrigger("OpenCG", 0.5f, args => log.Add("old"));
        // Same key "OpenCG": the second trigger replaces the first, which is why "old" never
        // appears.
        AsyncTrigger.CreateTimeTrigger("OpenCG", 0.5f, args => log.Add("time"));
        // GameUnity.LateUpdate runs the triggers once a frame.
        Action frame = () => { Host.Step(0.2f); AsyncTrigger.UpdateFrameTrigger(); };
        frame();
        Assert.Empty(log);
        frame();
        Assert.Equal(new[] { "frame7" }, log);
        // At 0.6 s, the first step past 0.5 s, the time trigger fires; the fourth frame proves
        // neither trigger fires again.
        frame();
        Assert.Equal(new[] { "frame7", "time" }, log);
        frame();
        Assert.Equal(2, log.Count);
    }

    [Fact]
    public void PrefabPoolSpawnsCopiesAndReusesReturnedOnes()
    {
        NewRun();
        // `is null` catches a pool manager never created, while Unity's `== null` catches one
        // destroyed by an earlier Host.Reset; PoolManagerUtils keeps static state that the reset
        // does not clear.
        if (PoolManagerUtils.poolmanager is null)
            PoolManagerUtils.Init();
        else if (PoolManagerUtils.poolmanager == null)
            PoolManagerUtils.poolmanager = new GameObject("PoolManager");
        // A unique key keeps this pool apart from pools left in the static dictionaries by earlier
        // runs in the process.
        string key = "Prefab_Test" + Guid.NewGuid().ToString("N");
        GameObject template = new GameObject("Row");
        template.AddComponent<UnityEngine.UI.Text>().text = "row";
        PoolManagerUtils.CreatePrefabPool(key, template, false);
        // A second create with the same key keeps the first template, as the popped copies' "row"
        // text shows.
        PoolManagerUtils.CreatePrefabPool(key, new GameObject("Other"), false);
        Assert.False(template.activeSelf);
        Assert.Equal(key, template.name);

        GameObject a = PoolManagerUtils.PopPrefab(key), b = PoolManagerUtils.PopPrefab(key);
        Assert.NotSame(template, a);
        Assert.NotSame(a, b);
        Assert.True(a.activeSelf);
        Assert.Equal("row", a.GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(2, PoolManagerUtils.GetSize(key));

        // A pushed copy is hidden, parented under the key's pool root, and handed out again by the
        // next pop.
        PoolManagerUtils.PushPrefab(key, a);
        Assert.False(a.activeSelf);
        Assert.Same(PoolManagerUtils.poolRootDic[key].transform, a.transform.parent);
        Assert.Same(a, PoolManagerUtils.PopPrefab(key));

        PoolManagerUtils.DestoryPools(key);
        Assert.False(PoolManagerUtils.HasPool(key));
        Assert.Null(PoolManagerUtils.PopPrefab(key));
    }

    [Fact]
    public void UnitWalksItsPathToTheTargetAndReportsTheEnd()
    {
        NewRun();
        // The login scene as LoginStageLoader loads it: an empty, flat scene.
        GameScene scene = new GameScene(false);
        // An empty byte array reads as the empty, flat scene.
        scene.Read(new byte[0]);
        DynamicUnit unit = new DynamicUnit(scene, new Vector3(1, 0, 1), string.Empty, 0.5f);
        int ends = 0;
        Vector3 reported = Vector3.zero;
        bool? found = null;
        unit.pathEndListener = () => ends++;
        unit.pathNextPointListener = p => reported = p;
        unit.pathFindOkListener = ok => found = ok;
        // The straight distance from (1,0,1) to (7,0,9) is 10 units; the test expects the walk to
        // be under way after 1 s and finished by 3 s.
        unit.FindPathMove(new Vector3(7, 0, 9), 5f, true, 30);
        // The path result arrives inside FindPathMove itself, before any frame is stepped.
        Assert.True(found);
        Host.RunFor(1f);
        // The next point is reported on the walk's first frame, once the caller has set its listeners.
        Assert.Equal(new Vector3(7, 0, 9), reported);
        Assert.Equal(0, ends);
        Assert.True(unit.moving);
        Host.RunFor(2f);
        Assert.Equal(1, ends);
        Assert.False(unit.moving);
        Assert.Equal(new Vector3(7, 0, 9), unit.position);
        // The unit's scene object is moved along with its logical position.
        Assert.Equal(unit.position, unit.ins.transform.position);
        unit.Destroy();
        scene.Destroy();
    }
}
