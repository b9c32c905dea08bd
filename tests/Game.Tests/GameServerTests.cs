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
    static string WorldFile()
    {
        // world.json comes with the GameServer project's output; else the one in the source tree.
        string world = Path.Combine(AppContext.BaseDirectory, "world.json");
        for (string dir = AppContext.BaseDirectory; !File.Exists(world) && dir != null; dir = Path.GetDirectoryName(dir))
            world = Path.Combine(dir, "stubs/GameServer/world.json");
        Assert.True(File.Exists(world));
        return world;
    }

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
        GameServer.Server server = StartServer();
        Game game = Instance.Get<Game>();
        LogicLogin login = game.GetLogic<LogicLogin>(EmLogicType.EM_LOGIC_TYPE_LOGIN);
        bool entered = false, added = false;
        // What CreateRolePanel does when the role list comes back empty.
        Action<GameEventLoginSucceed> onLogin = e =>
        {
            if (e.RoleCount == 0 && game.GetCore().GetMainRequester().OnCreateRole(0, "Hero", 1, 2, 0))
            {
                login.SelectedRole = "Hero";
                login.IsAutoEntrySelectedRole = true;
            }
        };
        Action<SysEventServerEntryScene> onEntry = e => entered = true;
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
        TextSock sock = new TextSock(s => s.Send("svrlist " + 4), s => { }, (TextSock s, ref VarList args) => { reply = args; s.Disconnect(); });
        sock.Connect("127.0.0.1", server.Settings.ListPort);
        for (int i = 0; i < 100 && reply == null; i++) Thread.Sleep(20);
        Assert.NotNull(reply);
        Assert.Equal(new object[] { "svrlist", "127.0.0.1", server.Settings.GamePort },
            new object[] { reply.GetString(0), reply.GetString(2), reply.GetInt32(3) });

        // Game server through a GameCore wired as ConnectHandler.CreateNet wires it.
        GameCore core = new GameCore();
        NetDataProcesser processer = new NetDataProcesser(65536, new ServerMsgFactory());
        processer.Dispatcher = core;
        GameNetwork net = new GameNetwork(128, 1024);
        net.SetProcesser(processer);
        core.SetMainNet(net);
        Requester req = core.GetMainRequester();
        bool added = false, moved = false, traced = false;
        long serverTime = 0;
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
        core.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_TIME_SERVICE, (id, args, ctx) => serverTime = args.GetInt64(0));
        try
        {
            Assert.True(net.Connect("127.0.0.1", server.Settings.GamePort));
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
            Assert.Equal(3, player.GetTable("capital_rec").GetRowCount());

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
            net.Close(EmSocketReason.EM_SOCKET_CLOSE_SELF, true);
            server.Stop();
        }
    }

    [Fact]
    public void ServerAddsTheSceneObjectsAndSendsTheReadyCustomsOnReady()
    {
        // The default world with one custom pushed at onReady.
        JsonNode root = JsonNode.Parse(File.ReadAllText(WorldFile()));
        root["onReady"] = JsonNode.Parse("[{\"id\": 416, \"args\": [[\"int\", 7]]}]");
        string world = Path.Combine(Path.GetTempPath(), "world_" + Guid.NewGuid().ToString("N") + ".json");
        File.WriteAllText(world, root.ToJsonString());
        GameServer.Server server = StartServer(world);
        GameCore core = new GameCore();
        NetDataProcesser processer = new NetDataProcesser(65536, new ServerMsgFactory());
        processer.Dispatcher = core;
        GameNetwork net = new GameNetwork(128, 1024);
        net.SetProcesser(processer);
        core.SetMainNet(net);
        Requester req = core.GetMainRequester();
        int added = 0, pushed = 0;
        Action<SysEventServerMsgVersion> onVersion = e => req.OnLogin("acc3", "pw", "0", "dev", 0);
        Action<SysEventServerLoginSucceed> onLogin = e =>
        {
            if (e.RoleNum == 0) req.OnCreateRole(0, "Hero3", 1, 1, 0);
            else req.OnChooseRole(core.GetRole(0).Name);
        };
        Action<SysEventServerAddObject> onAdd = e => added++;
        Events<SysEventServerMsgVersion>.AddListener(onVersion);
        Events<SysEventServerLoginSucceed>.AddListener(onLogin);
        Events<SysEventServerAddObject>.AddListener(onAdd);
        core.SetMainCustomListener(416, (id, args, ctx) => pushed = args.GetInt32(0));
        try
        {
            Assert.True(net.Connect("127.0.0.1", server.Settings.GamePort));
            for (int i = 0; i < 300 && added < 1; i++) { core.Update(); Thread.Sleep(10); }
            for (int i = 0; i < 20; i++) { core.Update(); Thread.Sleep(10); }
            // Only the player until the client is ready in the scene.
            Assert.Equal((1, 0), (added, pushed));
            req.OnReady();
            for (int i = 0; i < 100 && (added < 4 || pushed == 0); i++) { core.Update(); Thread.Sleep(10); }
            // Then an NPC, a monster (both NPC type 4, with their NpcClient config), another player and the onReady custom.
            Assert.Equal((4, 7), (added, pushed));
            string[] seen = new string[3];
            for (int i = 0; i < 3; i++)
            {
                IGameSceneObject obj = core.GetSceneObject(new ObjectID((uint)i + 2, 1).ToString());
                int type = 0;
                string config = string.Empty, name = string.Empty;
                obj.QueryPropInt("Type", ref type);
                obj.QueryPropString("Config", ref config);
                obj.QueryPropWideStr("Name", ref name);
                seen[i] = type + " " + config + " " + name;
            }
            Assert.Equal(new[] { "4 Npc1001 Npc1001", "4 Monster1001 Monster1001", "2  Other1" }, seen);
        }
        finally
        {
            Events<SysEventServerMsgVersion>.RemoveListener(onVersion);
            Events<SysEventServerLoginSucceed>.RemoveListener(onLogin);
            Events<SysEventServerAddObject>.RemoveListener(onAdd);
            net.Close(EmSocketReason.EM_SOCKET_CLOSE_SELF, true);
            server.Stop();
            File.Delete(world);
        }
    }

    [Fact]
    public void ServerRepliesToTheCustomWhoseFirstArgsTheWorldNames()
    {
        // The default world whose one reply answers SHOP(1002) 2 with custom 416.
        JsonNode root = JsonNode.Parse(File.ReadAllText(WorldFile()));
        root["replies"] = JsonNode.Parse("[{\"on\": 1002, \"args\": [2], \"send\": [{\"id\": 416, \"args\": [[\"int\", 9]]}]}]");
        string world = Path.Combine(Path.GetTempPath(), "world_" + Guid.NewGuid().ToString("N") + ".json");
        File.WriteAllText(world, root.ToJsonString());
        GameServer.Server server = StartServer(world);
        GameCore core = new GameCore();
        NetDataProcesser processer = new NetDataProcesser(65536, new ServerMsgFactory());
        processer.Dispatcher = core;
        GameNetwork net = new GameNetwork(128, 1024);
        net.SetProcesser(processer);
        core.SetMainNet(net);
        Requester req = core.GetMainRequester();
        int added = 0, pushed = 0;
        Action<SysEventServerMsgVersion> onVersion = e => req.OnLogin("acc4", "pw", "0", "dev", 0);
        Action<SysEventServerLoginSucceed> onLogin = e =>
        {
            if (e.RoleNum == 0) req.OnCreateRole(0, "Hero4", 1, 1, 0);
            else req.OnChooseRole(core.GetRole(0).Name);
        };
        Action<SysEventServerAddObject> onAdd = e => added++;
        Events<SysEventServerMsgVersion>.AddListener(onVersion);
        Events<SysEventServerLoginSucceed>.AddListener(onLogin);
        Events<SysEventServerAddObject>.AddListener(onAdd);
        core.SetMainCustomListener(416, (id, args, ctx) => pushed = args.GetInt32(0));
        try
        {
            Assert.True(net.Connect("127.0.0.1", server.Settings.GamePort));
            for (int i = 0; i < 300 && added < 1; i++) { core.Update(); Thread.Sleep(10); }
            // Another first arg (or another custom) gets no reply.
            req.OnCustom(1002, 3, 0L);
            req.OnCustom(1003, 2, 0L);
            for (int i = 0; i < 30; i++) { core.Update(); Thread.Sleep(10); }
            Assert.Equal(0, pushed);
            req.OnCustom(1002, 2, 0L);
            for (int i = 0; i < 100 && pushed == 0; i++) { core.Update(); Thread.Sleep(10); }
            Assert.Equal(9, pushed);
        }
        finally
        {
            Events<SysEventServerMsgVersion>.RemoveListener(onVersion);
            Events<SysEventServerLoginSucceed>.RemoveListener(onLogin);
            Events<SysEventServerAddObject>.RemoveListener(onAdd);
            net.Close(EmSocketReason.EM_SOCKET_CLOSE_SELF, true);
            server.Stop();
            File.Delete(world);
        }
    }
}
