// The game as the Player runs it, for tests: the first scene on the frame loop, the game server
// stand-in on free ports, and the player's hands (Click, Type, Press/Release, SetAxis/SetKey) on the real panels.
// A hand or a run of frames during which the game logs an exception fails the test.
// The game cannot be started twice in one process (UIManager.Init, PoolManagerUtils.Init and
// the Instance locator keep static state that Host.Reset does not clear), so GameHarness.Shared
// starts it ONCE per test run and every test shares it: tests that use it go in
// [Collection(GameHarness.Collection)]; that collection runs first (GameFirstOrderer), on a
// clean process, and at its end the net, the server and the scene are shut down.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Galletro.Client.Logic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Headless;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

[assembly: TestCollectionOrderer("GameFirstOrderer", "Game.Tests")]

public sealed class GameHarness
{
    public const string Collection = "Game";
    const float FrameTime = 1f / 30f;
    static readonly Lazy<GameHarness> s_shared = new Lazy<GameHarness>(() => new GameHarness());

    /// <summary>The running game with LoginPanel open (started on first use).</summary>
    public static GameHarness Shared => s_shared.Value;

    public readonly GameServer.Server Server;
    readonly ServerLogWriter m_log;

    /// <summary>What the game logged as an exception (Debug.LogException, or a logged message holding an exception and
    /// its stack): StepUntil and the hands (Click, Type, Press, Release) fail the test if one was logged meanwhile.</summary>
    static readonly List<string> s_exceptions = new List<string>();

    GameHarness()
    {
        m_log = new ServerLogWriter(Console.Out);
        Console.SetOut(m_log);
        Server = StartServer();
        StartPlayer();
    }

    /// <summary>Lines the server stand-in logged (one per message each way).</summary>
    public IList<string> ServerLog { get { lock (m_log.Lines) return m_log.Lines.ToList(); } }

    internal static string Repo(string sub)
    {
        for (string dir = AppContext.BaseDirectory; dir != null; dir = Path.GetDirectoryName(dir))
            if (Directory.Exists(Path.Combine(dir, "Assets/StreamingAssets")))
                return Path.Combine(dir, sub);
        throw new DirectoryNotFoundException("repo root");
    }

    static GameServer.Server StartServer()
    {
        var server = new GameServer.Server(GameServer.Settings.Load(new[] {
            "--listPort", "0", "--gamePort", "0", "--headPort", "0", "--world", Repo("stubs/GameServer/world.json") }));
        server.Start();
        return server;
    }

    /// <summary>What the Player does: run folder, data folders, plug-ins, the first scene; then frames until LoginPanel is open, with the loaded server list
    /// and version.json's head-picture addresses and CustomInfo's CheckPay pointed at the stand-in.</summary>
    void StartPlayer()
    {
        Host.Reset();
        Host.Init(Path.Combine(Path.GetTempPath(), "harness_" + Guid.NewGuid().ToString("N")));
        Action<LogType, string> log = Host.LogHandler;
        Host.LogHandler = (type, message) =>
        {
            if (type == LogType.Exception || (message != null && System.Text.RegularExpressions.Regex.IsMatch(message, @"Exception\b.*\n\s+at ", System.Text.RegularExpressions.RegexOptions.Singleline)))
                lock (s_exceptions) s_exceptions.Add(message);
            log?.Invoke(type, message);
        };
        Host.ResourcesPath = Repo("Assets/Resources");
        Application.streamingAssetsPath = Repo("Assets/StreamingAssets");
        AndroidPlugins.Register();

        var firstPerson = new GameObject("FirstPersonCamera");
        var main = new GameObject("Main Camera");
        main.tag = "MainCamera";
        main.AddComponent<Camera>();
        main.AddComponent<AudioListener>();
        main.transform.SetParent(firstPerson.transform);
        var uiCamera = new GameObject("UICamera");
        uiCamera.tag = "UICamera";
        uiCamera.AddComponent<Camera>();
        uiCamera.transform.SetParent(new GameObject("UIRoot").transform);
        new GameObject("EventSystem").AddComponent<EventSystem>();
        new GameObject("Launch").AddComponent<Launch>();

        Require(() => IsOpen<LoginPanel>(), 30, 1, "LoginPanel open");
        foreach (ServerInfo info in Config.mDictServerList)
            info.Port = Server.Settings.ListPort;
        Config.mstrHeadUploadPicUrl = new UriBuilder(Config.mstrHeadUploadPicUrl) { Port = Server.Settings.HeadPort }.Uri.ToString();
        Config.mstrHeadDownloadPicUrl = new UriBuilder(Config.mstrHeadDownloadPicUrl) { Port = Server.Settings.HeadPort }.Uri.ToString();
        Config.SetHttpInfo("{\"httpInfoList\":[{\"Key\":\"CheckPay\",\"Value\":\"" + new UriBuilder(Config.GetStringHttpVal("CheckPay")) { Port = Server.Settings.HeadPort }.Uri + "\"}]}");
    }

    /// <summary>Steps frames (dt 1/30) until done, at most `seconds` of wall time; sleepMs per frame while a socket is awaited.</summary>
    public static bool StepUntil(Func<bool> done, double seconds, int sleepMs = 0)
    {
        var clock = Stopwatch.StartNew();
        bool ok = true;
        Checked("frames", () =>
        {
            while (!done())
            {
                if (clock.Elapsed.TotalSeconds > seconds) { ok = false; return; }
                Host.Step(FrameTime);
                if (sleepMs > 0) Thread.Sleep(sleepMs);
            }
        });
        return ok;
    }

    /// <summary>Runs act; fails if the game logged an exception meanwhile.</summary>
    static void Checked(string what, Action act)
    {
        int before;
        lock (s_exceptions) before = s_exceptions.Count;
        act();
        string first;
        lock (s_exceptions) first = s_exceptions.Count > before ? s_exceptions[before] : null;
        if (first != null) Assert.Fail("the game logged an exception during " + what + ": " + first);
    }

    static void Require(Func<bool> done, double seconds, int sleepMs, string what)
    {
        Assert.True(StepUntil(done, seconds, sleepMs), "timed out waiting for: " + what);
    }

    public static bool IsOpen<T>() where T : PanelLogic
        => UIManager.HasPanel<T>() && UIManager.GetPanelScript<T>().gameObject.activeInHierarchy;

    /// <summary>The object at a path from its root ("UIRoot/UICamera/LoginPanel/..."); under a placeholder, Find creates it, as for the Player;
    /// a step NAME#N is the N-th shown child of that name (from 1), as for the Player.</summary>
    public static GameObject Find(string path)
    {
        string[] names = path.Split('/');
        foreach (GameObject root in Host.Roots.Where(r => r != null && r.name == names[0]))
        {
            Transform t = root.transform;
            for (int i = 1; i < names.Length && t != null; i++) t = Step(t, names[i]);
            if (t != null) return t.gameObject;
        }
        throw new ArgumentException("no object at " + path);
    }

    static Transform Step(Transform t, string step)
    {
        int hash = step.LastIndexOf('#');
        if (hash < 0 || !int.TryParse(step.Substring(hash + 1), out int n) || n < 1) return t.Find(step);
        return t.Cast<Transform>().Where(c => c.name == step.Substring(0, hash) && c.gameObject.activeSelf).Skip(n - 1).FirstOrDefault();
    }

    /// <summary>The pointer down and up on the object (at a point of its rect, local units from its pivot), as Unity's input module sends them.</summary>
    public static void Click(string path, float x = 0f, float y = 0f) => Checked("click on " + path, () => Pointer.Click(Find(path), new Vector2(x, y)));

    /// <summary>The pointer pressed on the object and held (a held skill button) until Release.</summary>
    public static void Press(string path, float x = 0f, float y = 0f) => Checked("press on " + path, () => Pointer.Press(Find(path), new Vector2(x, y)));

    public static void Release() => Checked("release", Pointer.Release);

    /// <summary>An input axis ("Horizontal", "Vertical") held at -1..1, as the stick or the arrow keys; 0 lets go.</summary>
    public static void SetAxis(string name, float value) => Host.SetAxis(name, value);

    public static void SetKey(KeyCode key, bool held) => Host.SetKey(key, held);

    public static void Type(string path, string text) => Checked("typing in " + path, () =>
    {
        InputField input = Find(path).GetComponent<InputField>();
        input.text = text;
        input.onEndEdit.Invoke(text);
    });

    public static string TextAt(string path) => Find(path).GetComponent<Text>().text;

    const string UI = "UIRoot/UICamera/";

    /// <summary>Logs in through LoginPanel's own buttons and fields (once: later calls return); leaves the role list's panel (CreateRolePanel or ChooseRolePanel) open.</summary>
    public void LogIn(string user, string password)
    {
        if (Instance.Get<Game>().GetCore().GetMainNet() != null) return;
        Click(UI + "LoginPanel/Group1/AccuntBtn");
        Click(UI + "LoginPanel/AccuntPanelMask/MainPanel/AccLoginInBtn");
        Type(UI + "LoginPanel/AccuntPanelMask/AccuntPanel/UserName", user);
        Type(UI + "LoginPanel/AccuntPanelMask/AccuntPanel/PassWord", password);
        // OnClickLoginBtn rereads the panel's own "UserName"/"PassWord" fields.
        Type(UI + "LoginPanel/UserName", user);
        Type(UI + "LoginPanel/PassWord", password);
        Click(UI + "LoginPanel/AccuntPanelMask/AccuntPanel/AccLoginInBtn");
        Require(() => IsOpen<CreateRolePanel>() || IsOpen<ChooseRolePanel>() || IsOpen<PlayerMainPanel>(), 10, 5, "the role list's panel");
    }

    /// <summary>Creates a role through CreateRolePanel (logging in first if needed) and steps until the HUD (PlayerMainPanel) shows its name; later calls return.</summary>
    public void CreateRoleAndEnter(string name, string user = "harness", string password = "secret")
    {
        LogIn(user, password);
        // In the world the HUD may be hidden a moment by the scene's cut-scene (SceneCG).
        Require(() => IsOpen<CreateRolePanel>() || IsOpen<PlayerMainPanel>(), 10, 5, "CreateRolePanel");
        if (IsOpen<PlayerMainPanel>()) return;
        Type(UI + "CreateRolePanel/Step1/RightPanel/Name", name);
        Click(UI + "CreateRolePanel/Step1/DownPanel/BtnCreateRole");
        Require(() => IsOpen<PlayerMainPanel>() && TextAt(UI + "PlayerMainPanel/roleName") == name, 10, 5, "PlayerMainPanel with the role");
        // Settled: the role is ready and the clock synced (the server answered the time request).
        Require(() => ServerLog.Any(l => l.Contains("-> Custom(56) CLIENT_MSG_TIME_SERVICE")), 5, 5, "the server time");
        // A scene with a cut-scene (SceneCG) starts it a moment after the role is ready and records it at its end.
        bool cg = TemplateManager.GetTemplateData<SceneCGData>().HasTemplate(GameSceneManager.sceneID);
        Require(() => (!cg || ServerLog.Any(l => l.Contains("RECORD_PLAY_CG_SCENE(558)"))) && !Instance.Get<SequenceControl>().isTotlePlaying && IsOpen<PlayerMainPanel>(), 10, 5, "the scene's cut-scene over");
        StepUntil(() => false, 0.2, 5);
    }

    /// <summary>Ends the session for the tests that follow in this process: the Player's quit (with the HUD's chat
    /// open, if the HUD shows: every object destroyed, the panels closed; no exception may be logged), then GameUnity's and
    /// the managers' listeners off the game's events (GameUnity.InitGame and ReleaseManager's lists),
    /// the connection closed, the server stopped, the scene cleared.</summary>
    internal static void Shutdown()
    {
        if (!s_shared.IsValueCreated) return;
        Game game = Instance.Get<Game>();
        GameUnity unity = UnityEngine.Object.FindObjectOfType<GameUnity>();
        if (IsOpen<PlayerMainPanel>())
        {
            StepUntil(() => false, 0.6);
            Click(UI + "PlayerMainPanel/RootNode/Root/CenterBottom/ChatContainer/Image");
            Require(() => IsOpen<ChatPanel>(), 2, 0, "ChatPanel open");
        }
        Checked("the quit", Host.Quit);
        if ((object)unity != null)
        {
            Detach<GameEventTerminate>(unity, "OnGameTerminate");
            Detach<Galletro.Client.Core.SysEventServerErrorCode>(unity, "OnEventServerErrorCode");
            Detach<GameEventLoginSucceed>(unity, "OnLoginSuccessed");
            Detach<GameEventLoginContinuing>(unity, "OnLoginContinuing");
        }
        GameSceneManager.Release();
        ObjectManager.Release();
        Instance.Get<ViewSystem>().Release();
        var net = game.GetCore().GetMainNet();
        if (net != null) net.Close(Galletro.Client.Core.Net.EmSocketReason.EM_SOCKET_CLOSE_SELF, true);
        s_shared.Value.Server.Stop();
        Console.SetOut(s_shared.Value.m_log.Inner);
        Host.Reset();
    }

    static void Detach<T>(object target, string method) where T : Galletro.Client.Core.BaseEvent
        => Galletro.Client.Core.Events<T>.RemoveListener((Action<T>)Delegate.CreateDelegate(typeof(Action<T>), target, method));

    /// <summary>Console as before, keeping the server stand-in's lines ("[list]", "[game n]", "[head]", "[pay]").</summary>
    sealed class ServerLogWriter : TextWriter
    {
        public readonly TextWriter Inner;
        public readonly List<string> Lines = new List<string>();
        public ServerLogWriter(TextWriter inner) { Inner = inner; }
        public override Encoding Encoding => Inner.Encoding;
        public override void Write(char value) => Inner.Write(value);
        public override void WriteLine(string value)
        {
            if (value != null && (value.Contains("[game ") || value.Contains("[list]") || value.Contains("[head]") || value.Contains("[pay]")))
                lock (Lines) Lines.Add(value);
            Inner.WriteLine(value);
        }
    }
}

[CollectionDefinition(GameHarness.Collection)]
public class GameCollection : ICollectionFixture<GameCollection.ShutdownAtEnd>
{
    public sealed class ShutdownAtEnd : IDisposable
    {
        public void Dispose() => GameHarness.Shutdown();
    }
}

/// <summary>The game's collection first, while the process's statics are clean.</summary>
public class GameFirstOrderer : ITestCollectionOrderer
{
    public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
        => collections.OrderBy(c => c.DisplayName == GameHarness.Collection ? 0 : 1).ToList();
}
