// needs: stubs/GameServer/GameServer.csproj referenced by Game.Tests.csproj; src/Galletro/Client/Core/**
// and src/Galletro/Client/Logic/** in the build.
using System;
using System.IO;
using System.Text.Json.Nodes;
using System.Threading;
using Galletro.Client.Core;
using Galletro.Client.Core.Net;
using Galletro.Client.Core.Protocol;
using Galletro.Client.Core.Util;
using Galletro.Client.Logic;
using Xunit;

public class GameServerTests
{
    /// <summary>
    /// Finds world.json next to the test binaries, or else walks up the parent folders looking for
    /// stubs/GameServer/world.json; the assert fails the test if neither is found.
    /// </summary>
    static string WorldFile()
    {
        // world.json comes with the GameServer project's output; else the one in the source tree.
        string world = Path.Combine(AppContext.BaseDirectory, "world.json");
        // The condition checks the file before each step up, so the loop stops at the first folder
        // whose path exists; once the root's parent is null it ends with the last path tried, and
        // the assert below then fails.
        for (string dir = AppContext.BaseDirectory; !File.Exists(world) && dir != null; dir = Path.GetDirectoryName(dir))
            world = Path.Combine(dir, "stubs/GameServer/world.json");
        Assert.True(File.Exists(world));
        return world;
    }

    /// <summary>
    /// Port 0 lets the OS pick free list and game ports; callers then connect through
    /// server.Settings.ListPort and GamePort. A null world falls back to the default world file.
    /// </summary>
    static GameServer.Server StartServer(string world = null)
    {
        world = world ?? WorldFile();
        GameServer.Server server = new GameServer.Server(GameServer.Settings.Load(new[] {
            "--listPort", "0", "--gamePort", "0", "--world", world }));
        server.Start();
        return server;
    }

    [Fact]
    public void ClientLoginPathCreatesARoleAndEntersTheWorld()
    {
        // Uses the process-wide Game from Instance, so the event listeners added below are global
        // and are removed in the finally block, even when an assert fails.
        GameServer.Server server = StartServer();
        Game game = Instance.Get<Game>();
        LogicLogin login = game.GetLogic<LogicLogin>(EmLogicType.EM_LOGIC_TYPE_LOGIN);
        bool entered = false, added = false;
        // What CreateRolePanel does when the role list comes back empty.
        Action<GameEventLoginSucceed> onLogin = e =>
        {
            // The role is marked for auto-entry only if OnCreateRole returns true; when the list
            // already holds roles, nothing is created.
            if (e.RoleCount == 0 && game.GetCore().GetMainRequester().OnCreateRole(0, "Hero", 1, 2, 0))
            {
                login.SelectedRole = "Hero";
                login.IsAutoEntrySelectedRole = true;
            }
        };
        Action<SysEventServerEntryScene> onEntry = e => entered = true;
        // The |= keeps added true once the current player's object arrives; objects added later
        // cannot reset it.
        Action<SysEventServerAddObject> onAdd = e => added |= game.GetCore().IsPlayer(e.ObjID.ToString());
        Events<GameEventLoginSucceed>.AddListener(onLogin);
        Events<SysEventServerEntryScene>.AddListener(onEntry);
        Events<SysEventServerAddObject>.AddListener(onAdd);
        try
        {
            GameLoginStage stage = login.StageLoginGame;
            stage.ServerIP = "127.0.0.1";
            stage.ServerPort = server.Settings.ListPort;
            stage.UserName = "tester";
            stage.Password = "secret";
            login.StartWith(stage);
            // Up to 500 frames of game.Step(20) plus a 20 ms sleep, so roughly ten seconds of wall
            // time, ending early once the player is added.
            for (int i = 0; i < 500 && !added; i++)
            {
                game.Step(20);
                Thread.Sleep(20);
            }
            Assert.True(entered);
            Assert.True(added);
            string name = string.Empty;
            Assert.True(game.GetCore().GetCurrentPlayer().QueryPropWideStr("Name", ref name));
            Assert.Equal("Hero", name);
        }
        finally
        {
            Events<GameEventLoginSucceed>.RemoveListener(onLogin);
            Events<SysEventServerEntryScene>.RemoveListener(onEntry);
            Events<SysEventServerAddObject>.RemoveListener(onAdd);
            // The main net is closed only if one exists, since a login that never connected may
            // leave it null.
            if (game.GetCore().GetMainNet() != null)
                game.GetCore().GetMainNet().Close(EmSocketReason.EM_SOCKET_CLOSE_SELF, true);
            server.Stop();
        }
    }

    [Fact]
    public void ServerAnswersTheClientsNetworkClasses()
    {
        GameServer.Server server = StartServer();
        // List server through the client's TextSock, as ConnectHandler asks it.
        VarList reply = null;
        // The connect callback asks for the server list ("svrlist 4"), and the reply callback
        // keeps the parsed arguments and disconnects. Only items 0, 2 and 3 of the reply are
        // checked below.
        TextSock sock = new TextSock(s => s.Send("svrlist " + 4), s => { }, (TextSock s, ref VarList args) => { reply = args; s.Disconnect(); });
        sock.Connect("127.0.0.1", server.Settings.ListPort);
        // Polls for up to 100 × 20 ms, two seconds, because the reply arrives on the socket's own
        // callback rather than through a frame loop.
        for (int i = 0; i < 100 && reply == null; i++) Thread.Sleep(20);
        Assert.NotNull(reply);
        Assert.Equal(new object[] { "svrlist", "127.0.0.1", server.Settings.GamePort },
            new object[] { reply.GetString(0), reply.GetString(2), reply.GetInt32(3) });

        // Game server through a GameCore wired as ConnectHandler.CreateNet wires it.
        GameCore core = new GameCore();
        // A standalone GameCore, separate from Instance's Game; the processor decodes server
        // messages into a 65536-byte buffer and dispatches them to the core.
        NetDataProcesser processer = new NetDataProcesser(65536, new ServerMsgFactory());
        processer.Dispatcher = core;
        GameNetwork net = new GameNetwork(128, 1024);
        net.SetProcesser(processer);
        core.SetMainNet(net);
        Requester req = core.GetMainRequester();
        bool added = false, moved = false, traced = false;
        long serverTime = 0;
        // The login runs as a chain of events: the version message triggers OnLogin, and login
        // success creates "Hero2" when there are no roles, or otherwise chooses the first role.
        Action<SysEventServerMsgVersion> onVersion = e => req.OnLogin("acc", "pw", "0", "dev", 0);
        Action<SysEventServerLoginSucceed> onLogin = e =>
        {
            if (e.RoleNum == 0) req.OnCreateRole(0, "Hero2", 1, 2, 0);
            else req.OnChooseRole(core.GetRole(0).Name);
        };
        Action<SysEventServerAddObject> onAdd = e => added |= core.IsPlayer(e.ObjID.ToString());
        Action<SysEventServerMoving> onMove = e => moved = true;
        Action<SysEventServerMsgTracert> onTrace = e => traced = true;
        Events<SysEventServerMsgVersion>.AddListener(onVersion);
        Events<SysEventServerLoginSucceed>.AddListener(onLogin);
        Events<SysEventServerAddObject>.AddListener(onAdd);
        Events<SysEventServerMoving>.AddListener(onMove);
        Events<SysEventServerMsgTracert>.AddListener(onTrace);
        // The time-service custom's first argument is kept as an int64; the range check below
        // treats it as Unix seconds.
        core.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_TIME_SERVICE, (id, args, ctx) => serverTime = args.GetInt64(0));
        try
        {
            Assert.True(net.Connect("127.0.0.1", server.Settings.GamePort));
            // core.Update drives message handling, so the wait loop must call it; the limit is 300
            // × 10 ms.
            for (int i = 0; i < 300 && !added; i++) { core.Update(); Thread.Sleep(10); }
            Assert.True(added);
            IGameSceneObject player = core.GetCurrentPlayer();
            string name = null, resource = null;
            int job = 0, sex = 0;
            player.QueryPropWideStr("Name", ref name);
            player.QueryPropString("Resource", ref resource);
            player.QueryPropInt("Job", ref job);
            player.QueryPropInt("Sex", ref sex);
            Assert.Equal(new object[] { "Hero2", "role12", 1, 2 }, new object[] { name, resource, job, sex });
            // The world gives a new player's capital_rec table four rows.
            Assert.Equal(4, player.GetTable("capital_rec").GetRowCount());

            // All three requests go out together, and the loop waits until every one of them has
            // been answered or 100 frames have passed.
            req.OnCustom((int)CustomHeader.CLIENT_CUSTOMMSG_GET_SERVERTIME);
            req.OnTracert(0);
            req.OnRequestMove(0, 1, 2, 3, 4, 5, 0);
            for (int i = 0; i < 100 && !(moved && traced && serverTime != 0); i++) { core.Update(); Thread.Sleep(10); }
            Assert.True(moved && traced);
            Assert.InRange(serverTime, DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 5, DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 5);
        }
        finally
        {
            Events<SysEventServerMsgVersion>.RemoveListener(onVersion);
            Events<SysEventServerLoginSucceed>.RemoveListener(onLogin);
            Events<SysEventServerAddObject>.RemoveListener(onAdd);
            Events<SysEventServerMoving>.RemoveListener(onMove);
            Events<SysEventServerMsgTracert>.RemoveListener(onTrace);
            // The net was built in this test, so it is closed unconditionally.
            net.Close(EmSocketReason.EM_SOCKET_CLOSE_SELF, true);
            server.Stop();
        }
    }

    /// <summary>A client core logged in (a new role) on the default world with one member replaced: counts the
    /// objects added and keeps the first int of the last custom 416 that arrived.</summary>
    sealed class WorldClient : IDisposable
    {
        public readonly GameCore Core = new GameCore();
        public readonly Requester Req;
        /// <summary>
        /// Added counts every add-object event; Pushed holds the first int of the last custom 416
        /// that arrived.
        /// </summary>
        public int Added, Pushed;
        readonly GameServer.Server m_server;
        readonly GameNetwork m_net = new GameNetwork(128, 1024);
        /// <summary>
        /// A unique temporary path per client, so each server reads its own edited world; Dispose
        /// deletes it.
        /// </summary>
        readonly string m_world = Path.Combine(Path.GetTempPath(), "world_" + Guid.NewGuid().ToString("N") + ".json");
        readonly Action<SysEventServerMsgVersion> m_onVersion;
        readonly Action<SysEventServerLoginSucceed> m_onLogin;
        readonly Action<SysEventServerAddObject> m_onAdd;

        /// <summary>
        /// Replaces one top-level member of the default world, writes the result to the temp file,
        /// starts a server on it, and wires the core to the server the same way the second test
        /// does. The constructor returns after the first added object (the player) or after 300
        /// frames.
        /// </summary>
        public WorldClient(string member, string json, string account)
        {
            JsonNode root = JsonNode.Parse(File.ReadAllText(WorldFile()));
            root[member] = JsonNode.Parse(json);
            File.WriteAllText(m_world, root.ToJsonString());
            m_server = StartServer(m_world);
            NetDataProcesser processer = new NetDataProcesser(65536, new ServerMsgFactory());
            processer.Dispatcher = Core;
            m_net.SetProcesser(processer);
            Core.SetMainNet(m_net);
            Req = Core.GetMainRequester();
            m_onVersion = e => Req.OnLogin(account, "pw", "0", "dev", 0);
            m_onLogin = e =>
            {
                // The role name joins "Hero" and the account, for example "acc3" gives "Heroacc3".
                if (e.RoleNum == 0) Req.OnCreateRole(0, "Hero" + account, 1, 1, 0);
                else Req.OnChooseRole(Core.GetRole(0).Name);
            };
            m_onAdd = e => Added++;
            Events<SysEventServerMsgVersion>.AddListener(m_onVersion);
            Events<SysEventServerLoginSucceed>.AddListener(m_onLogin);
            Events<SysEventServerAddObject>.AddListener(m_onAdd);
            Core.SetMainCustomListener(416, (id, args, ctx) => Pushed = args.GetInt32(0));
            Assert.True(m_net.Connect("127.0.0.1", m_server.Settings.GamePort));
            Pump(300, () => Added >= 1);
        }

        /// <summary>Runs the core for up to `frames` frames of 10 ms, or until `done`.</summary>
        public void Pump(int frames, Func<bool> done = null)
        {
            // With done null, all of the frames run.
            for (int i = 0; i < frames && (done == null || !done()); i++) { Core.Update(); Thread.Sleep(10); }
        }

        /// <summary>
        /// The listeners are removed before the net closes, because the events are global and would
        /// otherwise keep reaching this client.
        /// </summary>
        public void Dispose()
        {
            Events<SysEventServerMsgVersion>.RemoveListener(m_onVersion);
            Events<SysEventServerLoginSucceed>.RemoveListener(m_onLogin);
            Events<SysEventServerAddObject>.RemoveListener(m_onAdd);
            m_net.Close(EmSocketReason.EM_SOCKET_CLOSE_SELF, true);
            m_server.Stop();
            File.Delete(m_world);
        }
    }

    [Fact]
    public void ServerAddsTheSceneObjectsAndSendsTheReadyCustomsOnReady()
    {
        // The default world with one custom pushed at onReady.
        using (var client = new WorldClient("onReady", "[{\"id\": 416, \"args\": [[\"int\", 7]]}]", "acc3"))
        {
            // Twenty frames give any early objects or customs a chance to arrive before the check
            // that only the player has been added.
            client.Pump(20);
            // Only the player until the client is ready in the scene.
            Assert.Equal((1, 0), (client.Added, client.Pushed));
            // Being ready in the scene is what makes the server send the other objects and the
            // onReady customs.
            client.Req.OnReady();
            client.Pump(100, () => client.Added >= 4 && client.Pushed != 0);
            // Then an NPC, a monster (both NPC type 4, with their NpcClient config), another player and the onReady custom.
            Assert.Equal((4, 7), (client.Added, client.Pushed));
            string[] seen = new string[3];
            for (int i = 0; i < 3; i++)
            {
                // Reads the objects with IDs (2,1), (3,1) and (4,1) and joins each one's Type,
                // Config and Name for a single comparison.
                IGameSceneObject obj = client.Core.GetSceneObject(new ObjectID((uint)i + 2, 1).ToString());
                int type = 0;
                string config = string.Empty, name = string.Empty;
                obj.QueryPropInt("Type", ref type);
                obj.QueryPropString("Config", ref config);
                obj.QueryPropWideStr("Name", ref name);
                seen[i] = type + " " + config + " " + name;
            }
            // The third object has an empty Config, so its string holds two spaces.
            Assert.Equal(new[] { "4 Npc1001 Npc1001", "4 Monster1001 Monster1001", "2  Other1" }, seen);
        }
    }

    [Fact]
    public void ServerRepliesToTheCustomWhoseFirstArgsTheWorldNames()
    {
        // The default world whose one reply answers SHOP(1002) 2 with custom 416.
        using (var client = new WorldClient("replies", "[{\"on\": 1002, \"args\": [2], \"send\": [{\"id\": 416, \"args\": [[\"int\", 9]]}]}]", "acc4"))
        {
            // Another first arg (or another custom) gets no reply.
            client.Req.OnCustom(1002, 3, 0L);
            // A custom other than 1002 with the matching first argument must also get no reply.
            client.Req.OnCustom(1003, 2, 0L);
            client.Pump(30);
            // After 30 frames neither non-matching request has produced a 416.
            Assert.Equal(0, client.Pushed);
            client.Req.OnCustom(1002, 2, 0L);
            // Only custom 1002 with first argument 2 matches the world's reply, which pushes 416
            // with the value 9.
            client.Pump(100, () => client.Pushed != 0);
            Assert.Equal(9, client.Pushed);
        }
    }
}
