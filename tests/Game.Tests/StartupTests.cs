// The launch/update chain: Launch's words and Config.Init, VersionUpdater, AppUpdater, ConfigUpdater
// and the resource list diff, driven with the shipped Assets files as the start runs them.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

/// <summary>
/// Config is static and survives from test to test, so each test that asserts on one of its lists
/// or dictionaries first clears it or loads a replacement; only NewRun gives a test its own Host
/// folder.
/// </summary>
public class StartupTests
{
    /// <summary>Assets/<sub> of the repo, found upward from the test's output folder.</summary>
    static string Assets(string sub)
    {
        // Path.GetDirectoryName returns null past the root, which ends the walk; a folder counts
        // only if it holds Assets/StreamingAssets, and the returned Assets/sub path is not checked
        // for existence.
        for (string dir = AppContext.BaseDirectory; dir != null; dir = Path.GetDirectoryName(dir))
            if (Directory.Exists(Path.Combine(dir, "Assets/StreamingAssets")))
                return Path.Combine(dir, "Assets", sub);
        // Reached only when no ancestor of the test output folder has Assets/StreamingAssets.
        throw new DirectoryNotFoundException("Assets");
    }

    /// <summary>A fresh run folder, as the start sets it up; streaming assets from the repo unless given.</summary>
    static void NewRun(string streamingAssets = null)
    {
        // The "N" format gives 32 hex digits with no hyphens, so every run gets a folder of its
        // own under the temp path.
        string run = Path.Combine(Path.GetTempPath(), "startup_" + Guid.NewGuid().ToString("N"));
        // Reset comes before Init so the new run folder is set on a cleared host.
        Host.Reset();
        Host.Init(run);
        Host.ResourcesPath = Assets("Resources");
        // VersionDataZero passes its own temp folder here, holding only platform.json and
        // package.json, so it can write a different version.json for each case.
        Application.streamingAssetsPath = streamingAssets ?? Assets("StreamingAssets");
        AndroidPlugins.Register();
    }

    static void RunUntil(Func<bool> done)
    {
        // At most 300 steps of 1/30 s, which is 10 simulated seconds, stopping early once done is
        // true.
        for (int i = 0; i < 300 && !done(); i++)
            Host.Step(1f / 30f);
        // done is checked again after the loop so that running out of steps fails the test.
        Assert.True(done());
    }

    [Fact]
    public void LaunchChainLoadsTheShippedConfigAndServerList()
    {
        NewRun();
        // Cleared so that Assert.Single below sees only the servers loaded in this run.
        Config.mDictServerList.Clear();
        Config.mDictUpdaterHttp.Clear();
        Assert.True(Config.Init("platform"));
        Assert.Equal(AssetLoadFrom.Resource, Config.assetLoadFrom);
        Assert.Equal(ConfigLoadFrom.Local, Config.configLoadFrom);
        Assert.Equal(Path.Combine(Application.streamingAssetsPath, "version.json"), Config.bdmConfig);
        Assert.Equal(1, Config.packageInfo.versionCode);

        // Updater's order: version data, app version, config files.
        GameObject go = new GameObject("Updater");
        VersionUpdater version = go.AddComponent<VersionUpdater>();
        // versionOk is nullable so that "not called back yet" differs from a false result; appOk
        // and configOk only ever turn true.
        bool? versionOk = null, appOk = false, configOk = false;
        version.StartCoroutine(version.LoadVersionData(ok => versionOk = ok));
        RunUntil(() => versionOk != null);
        Assert.True(versionOk);
        Assert.Equal(1, Config.remotedAppVersionCode); // "0": the installed version
        // No stepping follows, so the test requires CheckAppVersion to call back at once when the
        // remote code equals the installed one.
        go.AddComponent<AppUpdater>().CheckAppVersion(() => appOk = true);
        Assert.True(appOk);
        ConfigUpdater config = go.AddComponent<ConfigUpdater>();
        config.StartCoroutine(config.LoadConfigFiles(() => configOk = true));
        RunUntil(() => configOk == true);

        // The shipped Server.json must hold exactly one server.
        ServerInfo server = Assert.Single(Config.mDictServerList);
        Assert.Equal(new object[] { "127.0.0.1", 7100, "Local server" }, new object[] { server.IP, server.Port, server.Name });
        // The recommended server must be the same object as the list entry, not a copy.
        Assert.Same(server, ServerStateManager.GetInstance().GetRecommendServerInfo());
        Assert.Equal("http://127.0.0.1:7180/login", Config.GetStringHttpVal("AccLoginUrl"));
        Assert.Contains("Terms of service", Config.mstrProtocol);
    }

    [Fact]
    public void LaunchWordsKeepTheFirstOfADuplicateAndTurnNMarksIntoNewlines()
    {
        NewRun();
        Config.mWordsDict.Clear();
        TextAsset words = Resources.Load("Local/Config/InitString") as TextAsset;
        Assert.NotNull(words);
        Config.SetWordsInfo(words.text);
        // Worked case: ExitBtn is already set to "Exit" by the shipped words, so "Quit" is
        // ignored; TwoLines splits at its first '=' only and [n] becomes a newline, giving
        // "a\nb=c"; the blank line adds nothing; a line with no '=' makes the lookup give back the
        // key itself.
        Config.SetWordsInfo("ExitBtn=Quit\r\nTwoLines=a[n]b=c\r\n\r\nNoValue");
        Assert.Equal("Exit", Config.GetUdpateLangage("ExitBtn"));
        Assert.Equal("No network", Config.GetUdpateLangage("netError"));
        Assert.Equal("a\nb=c", Config.GetUdpateLangage("TwoLines"));
        Assert.Equal("NoValue", Config.GetUdpateLangage("NoValue"));
    }

    [Fact]
    public void VersionDataZeroKeepsTheLocalVersionsAndBadDataFails()
    {
        string streaming = Path.Combine(Path.GetTempPath(), "startup_sa_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(streaming);
        foreach (string name in new[] { "platform.json", "package.json" })
            File.Copy(Assets("StreamingAssets/" + name), Path.Combine(streaming, name));
        NewRun(streaming);
        Assert.True(Config.Init("platform"));
        // The local versions are preset to 4 and 6 so the result shows which remote fields take
        // over.
        Config.lastALLVersion = 4;
        Config.lastRVLVersion = 6;

        GameObject go = new GameObject("Updater");
        VersionUpdater version = go.AddComponent<VersionUpdater>();
        bool? ok = null;
        File.WriteAllText(Path.Combine(streaming, "version.json"),
            "{\"allVersion\":\"0\",\"rvlVersion\":\"9\",\"lvlVersion\":\"\",\"appVersion\":\"3\",\"reviewVersion\":\"1.0\",\"appUrl\":\"http://127.0.0.1/app\"}");
        version.StartCoroutine(version.LoadVersionData(r => ok = r));
        RunUntil(() => ok != null);
        Assert.True(ok);
        // Traced: allVersion "0" keeps the local 4, rvlVersion "9" replaces the 6, the empty
        // lvlVersion reads as 0, and appVersion "3" gives 3.
        Assert.Equal(new[] { 4, 9, 0, 3 }, new[] { Config.remotedALLVersion, Config.remotedRVLVersion, Config.remotedLVLVersion, Config.remotedAppVersionCode });
        Assert.Equal("1.0", Config.reviewVersion);
        Assert.Equal(Path.Combine(streaming, "Config/Server.json"), Config.mstrServersUrl);

        // Reset to null so that RunUntil waits for the second load's own callback.
        ok = null;
        File.WriteAllText(Path.Combine(streaming, "version.json"), "not json");
        version.StartCoroutine(version.LoadVersionData(r => ok = r));
        RunUntil(() => ok != null);
        // Text that is not JSON reports false through the callback.
        Assert.False(ok);
    }

    [Fact]
    public void PreloadConfigReportsReadyOnceWithSeveralListsOrNone()
    {
        NewRun();
        Assert.True(Config.Init("platform"));
        Config.mbDynamicRes = false; // as GameEntry.Init sets it for the shipped Resource mode
        // The files are written under lowercase config/xml while LoadCacheConfig is given
        // Config/XML/..., so this test depends on the lookup matching them.
        Host.ResourcesPath = Path.Combine(Path.GetTempPath(), "startup_res_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(Host.ResourcesPath, "config/xml"));
        File.WriteAllText(Path.Combine(Host.ResourcesPath, "config/xml/none.xml"), "<CacheAsset/>");
        File.WriteAllText(Path.Combine(Host.ResourcesPath, "config/xml/two.xml"),
            "<CacheAsset><Asset AssetName=\"a\" Type=\"prefab\"/></CacheAsset><CacheAsset><Asset AssetName=\"b\" Type=\"prefab\"/></CacheAsset>");
        new GameObject("GameLoader").AddComponent<LocalResourceLoader>();
        foreach (string name in new[] { "none", "two" })
        {
            int ready = 0;
            ResourceManagerEx.LoadCacheConfig("Config/XML/" + name, () => ready++);
            // A fixed 30 frames (one simulated second) rather than a wait for ready, so a repeated
            // callback inside that second would fail the count below.
            for (int i = 0; i < 30; i++)
                Host.Step(1f / 30f);
            Assert.Equal(1, ready);
        }
    }

    [Fact]
    public void AppUpdaterStopsAnOlderAppAtTheDownloadBox()
    {
        NewRun();
        Assert.True(Config.Init("platform"));
        Config.mWordsDict.Clear();
        // Only NewAppVersion is loaded, so the text found in the update box can come only from
        // that key.
        Config.SetWordsInfo("NewAppVersion=Please update");
        GuideUI guide = new GameObject("UpdateUI").AddComponent<GuideUI>();
        AppUpdater app = new GameObject("Updater").AddComponent<AppUpdater>();
        int finished = 0;
        Config.remotedAppVersionCode = Config.packageInfo.versionCode;
        app.CheckAppVersion(() => finished++);
        Config.remotedAppVersionCode = Config.packageInfo.versionCode + 1;
        app.CheckAppVersion(() => finished++);
        // Traced: the first check, with equal codes, counts 1; the second, with the remote code
        // one higher, never calls back and leaves the count at 1.
        Assert.Equal(1, finished);
        Assert.Contains(guide.GetComponentsInChildren<UnityEngine.UI.Text>(), t => t.text == "Please update");
    }

    [Fact]
    public void ServerListReadsGroupsFlagsAndDefaultsTheServerId()
    {
        // The second call must replace this shipped list rather than add to it, since only the
        // three ids of the second list are expected.
        Config.SetServerList(File.ReadAllText(Assets("StreamingAssets/Config/Server.json")));
        Config.SetServerList("[{\"group\":1,\"name\":\"North\",\"servers\":[" +
            "{\"id\":\"11\",\"name\":\"A\",\"ip\":\"127.0.0.1\",\"port\":7101,\"state\":2,\"recommend\":false,\"new\":true,\"charged\":true}]}," +
            "{\"group\":2,\"name\":\"South\",\"servers\":[" +
            "{\"id\":\"21\",\"name\":\"B\",\"ip\":\"127.0.0.2\",\"port\":7102,\"state\":1,\"recommend\":true,\"new\":false,\"charged\":false,\"serverId\":\"s21\",\"description\":\"d\"}," +
            "{\"id\":\"22\",\"name\":\"C\",\"ip\":\"127.0.0.3\",\"port\":7103,\"state\":1,\"recommend\":true,\"new\":false,\"charged\":false}]}]");
        Assert.Equal(new[] { "11", "21", "22" }, Config.mDictServerList.Select(s => s.ID));
        ServerInfo a = Config.mDictServerList[0], b = Config.mDictServerList[1];
        // Server A has no serverId, so it falls back to its id "11"; charged true gives IsHttp 1,
        // recommend false gives 0, new true gives 1, and group 1 becomes AreaGroupId 1.
        Assert.Equal(new object[] { 1, 0, 1, 2, "11", 1 }, new object[] { a.IsHttp, a.Recommend, a.NewService, a.State, a.serverId, a.AreaGroupId });
        Assert.Equal(new object[] { 0, 1, "s21", "d", 2 }, new object[] { b.IsHttp, b.Recommend, b.serverId, b.Sremark, b.AreaGroupId });
        Assert.Equal("South", Config.mServerGroupDic[2]);

        ServerStateManager state = ServerStateManager.GetInstance();
        // B and C are both recommended, and B, the earlier one in the list, is returned.
        Assert.Same(b, state.GetRecommendServerInfo());
        Assert.Equal(new[] { "21", "22" }, state.areaDic[2].Select(s => s.ID));
        // serverList is keyed by IP, areaDic by group number.
        Assert.Same(a, state.serverList["127.0.0.1"]);
    }

    [Fact]
    public void ProfileFillsTheUrlPlaceholdersAndTheChargeAddress()
    {
        const string profile = "{\"chargeUrl\":\"127.0.0.1:7180\",\"group\":\"g7\",\"channel\":\"ch3\",\"gameId\":12,\"env\":100,\"testEnv\":200}";
        // Review mode applies when reviewVersion equals versionName ("1.0"), which picks env 100;
        // otherwise testEnv 200 is used.
        foreach (bool review in new[] { true, false })
        {
            Config.packageInfo.versionName = "1.0";
            Config.reviewVersion = review ? "1.0" : "0.9";
            // Both URLs are set again on each pass because SetProfileInfo writes the filled-in
            // values back into these same fields.
            Config.mstrServersUrl = "http://127.0.0.1/servers/{channelId}/{envId}";
            Config.mstrNoticeUrl = "http://127.0.0.1/notice/{nspId}";
            Config.SetProfileInfo(profile);
            Assert.Equal(review ? 100 : 200, Config.envId);
            Assert.Equal("http://127.0.0.1/servers/ch3/" + Config.envId, Config.mstrServersUrl);
            Assert.Equal("http://127.0.0.1/notice/g7", Config.mstrNoticeUrl);
            Assert.Equal(12, Config.gameId);
        }

        // CustomInfo's {ucServerIP} comes from the profile; a later file replaces a key.
        Config.SetHttpInfo("{\"httpInfoList\":[{\"Key\":\"CheckPay\",\"Value\":\"http://{ucServerIP}/pay\"}]}");
        // The second file keeps CheckPay from the first, and within one list the later RankUrl,
        // "b", wins.
        Config.SetHttpInfo("{\"httpInfoList\":[{\"Key\":\"RankUrl\",\"Value\":\"a\"},{\"Key\":\"RankUrl\",\"Value\":\"b\"}]}");
        Assert.Equal("http://127.0.0.1:7180/pay", Config.GetStringHttpVal("CheckPay"));
        Assert.Equal("b", Config.GetStringHttpVal("RankUrl"));
        // A key never loaded reads as an empty string, not null.
        Assert.Equal(string.Empty, Config.GetStringHttpVal("Missing"));
    }

    [Fact]
    public void ResourceListDiffNamesNewAndRepatchedBundles()
    {
        ResourceVersionListInfo local = ResourceVersionListInfo.LoadFromXmlText(
            "<Assets Version=\"3\"><Bundle Asset=\"a\" Md5=\"m\" Id=\"1\" Size=\"10\" Patch=\"1\"/>" +
            "<Bundle Asset=\"b\" Md5=\"m\" Id=\"2\" Size=\"10\" Patch=\"1\" DLC=\"2\"/></Assets>");
        ResourceVersionListInfo remote = ResourceVersionListInfo.LoadFromXmlText(
            "<Assets Version=\"4\"><Bundle Asset=\"a\" Md5=\"m\" Id=\"1\" Size=\"10\" Patch=\"1\"/>" +
            "<Bundle Asset=\"b\" Md5=\"n\" Id=\"2\" Size=\"12\" Patch=\"2\" DLC=\"2\"/>" +
            "<Bundle Asset=\"c\" Md5=\"o\" Id=\"3\" Size=\"5\" Patch=\"1\" DLC=\"0\"/></Assets>");
        Assert.Equal(4, remote.version);
        // Bundle a has no DLC attribute and counts as level -1; the levels come back distinct and
        // ascending, and the highest is 2.
        Assert.Equal(new[] { -1, 0, 2 }, remote.dlcLevels);
        Assert.Equal(2, remote.maxDLCLevel);
        // Traced: a has the same Md5 on both sides and is left out; b changed and is paired with
        // its local entry (Patch 1); c is new, so its pair value is null.
        var diff = remote.Differ(local).ToList();
        Assert.Equal(new[] { "b", "c" }, diff.Select(kv => kv.Key.Name));
        Assert.Equal(1, diff[0].Value.Patch);
        Assert.Null(diff[1].Value);
        // Nothing cached yet: every bundle.
        Assert.Equal(3, remote.Differ(null).Count());
        // A root element other than Assets gives null instead of a list.
        Assert.Null(ResourceVersionListInfo.LoadFromXmlText("<Other Version=\"1\"/>"));
    }
}
