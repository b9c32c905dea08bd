// The network/login logic: list server replies, login error prompts, auto-entry after login, record
// updates, heartbeat timeout and custom-message arguments, fed as framed server messages through
// NetDataProcesser/GameNetwork into GameCore, as ConnectHandler wires them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Galletro.Client.Core;
using Galletro.Client.Core.Net;
using Galletro.Client.Core.Protocol;
using Galletro.Client.Core.Util;
using Galletro.Client.Logic;
using Xunit;

public class NetworkTests
{
    /// <summary>
    /// Each test message starts as a fresh 64-byte archive whose first byte is the message id, read
    /// back by the processer through ServerMsgFactory.
    /// </summary>
    static StoreArchive Begin(int msgId)
    {
        StoreArchive ar = StoreArchive.Load(new byte[64], 64);
        ar.WriteUInt8((uint)msgId);
        return ar;
    }

    /// <summary>The wire form of a message: EE doubled as EE 00, then EE EE.</summary>
    static byte[] Frame(StoreArchive ar)
    {
        List<byte> wire = new List<byte>();
        // Only the bytes written so far (up to GetOffset) are framed. For example, 03 EE 01 goes
        // out as 03 EE 00 01 EE EE.
        for (int i = 0; i < ar.GetOffset(); i++)
        {
            wire.Add(ar.GetData()[i]);
            if (ar.GetData()[i] == 0xEE) wire.Add(0);
        }
        wire.Add(0xEE);
        wire.Add(0xEE);
        return wire.ToArray();
    }

    static NetDataProcesser Processer(INetMessageDispatcher core)
    {
        // The 4096 is the processer's buffer size. The Dispatcher receives each message decoded by
        // ServerMsgFactory.
        NetDataProcesser processer = new NetDataProcesser(4096, new ServerMsgFactory());
        processer.Dispatcher = core;
        return processer;
    }

    static void Feed(NetDataProcesser processer, StoreArchive ar)
    {
        // Feeds a whole frame in one call, as if it arrived in a single receive.
        byte[] wire = Frame(ar);
        processer.OnReciveData(wire, 0, wire.Length);
    }

    /// <summary>A GameCore's main net connected to a local peer socket that plays the server.</summary>
    sealed class Link : IDisposable, IClientNetCallee
    {
        public readonly GameNetwork Net = new GameNetwork(128, 1024);
        /// <summary>
        /// Stays null until the client network reports a close; then it holds the reason.
        /// </summary>
        public EmSocketReason? Closed;
        /// <summary>
        /// Port 0 lets the OS choose a free loopback port; the real port is read back from
        /// LocalEndpoint.
        /// </summary>
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly TcpClient peer;
        readonly NetworkStream stream;
        readonly GameCore core;

        public Link(GameCore core)
        {
            this.core = core;
            listener.Start();
            // The callee and processer are set, and the net handed to the core, before Connect, so
            // the first data and any close already reach this Link and the core.
            Net.SetCallee(this);
            Net.SetProcesser(Processer(core));
            core.SetMainNet(Net);
            Assert.True(Net.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port));
            // Blocks until the client's connect arrives. The 5 s ReadTimeout then makes Read throw
            // instead of hanging when the client sends nothing.
            peer = listener.AcceptTcpClient();
            stream = peer.GetStream();
            stream.ReadTimeout = 5000;
            Pump(() => Net.IsConnected());
        }

        public void Pump(Func<bool> done, int ms = 5000)
        {
            // Runs core.Update every 20 ms for at most ms/20 rounds (250 rounds for the default
            // 5000 ms). The final assert turns a timeout into a test failure.
            for (int i = 0; i < ms / 20 && !done(); i++) { core.Update(); Thread.Sleep(20); }
            Assert.True(done());
        }

        /// <summary>
        /// Plays the server: the message is framed like the server's and written straight to the
        /// client.
        /// </summary>
        public void Send(StoreArchive ar) { byte[] wire = Frame(ar); stream.Write(wire, 0, wire.Length); }

        /// <summary>The next message the client sent, unescaped.</summary>
        public LoadArchive Read()
        {
            // Undoes the framing. EE 00 becomes EE, and EE EE ends the message, with the first EE
            // of that pair removed. For example, 04 EE 00 05 EE EE reads as 04 EE 05. Because
            // prior is set to the skipped 0, an escaped EE followed by another EE is not taken as
            // the end.
            List<byte> data = new List<byte>();
            int prior = 0, b;
            while ((b = stream.ReadByte()) >= 0)
            {
                if (b == 0xEE && prior == 0xEE) { data.RemoveAt(data.Count - 1); break; }
                if (!(b == 0 && prior == 0xEE)) data.Add((byte)b);
                prior = b;
            }
            return LoadArchive.Load(data.ToArray(), data.Count);
        }

        public void OnNetConnected(IClientNetwork net) { }
        public void OnNetConnectFailed(IClientNetwork net, int nErrCode, string strErrMsg) { }
        /// <summary>
        /// This is the only callback the tests observe; the others are left empty.
        /// </summary>
        public void OnNetClosed(IClientNetwork net, EmSocketReason reason, int nErrCode) { Closed = reason; }
        public void OnNetLog(IClientNetwork net, string msg) { }

        public void Dispose()
        {
            // The client net is closed first, then the peer socket and the listener.
            Net.Close(EmSocketReason.EM_SOCKET_CLOSE_SELF, true);
            peer.Close();
            listener.Stop();
        }
    }

    [Theory]
    [InlineData("svrlist Local 127.0.0.1 7200 3", EmListServerResult.EM_RESULT_SUCCESS, "127.0.0.1", 7200)]
    [InlineData("version_error", EmListServerResult.EM_RESULT_VERSION_ERROR, "", 0)]
    [InlineData("svrlist", EmListServerResult.EM_RESULT_DATA_ERROR, "", 0)]
    public void ListServerReplyGivesTheGameServerOrTheError(string reply, EmListServerResult expected, string addr, int port)
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        string request = null;
        // A one-shot list server. It reads one request line, answers with the given line and CRLF,
        // then keeps reading until the client hangs up.
        Thread server = new Thread(() =>
        {
            using (TcpClient client = listener.AcceptTcpClient())
            {
                StreamReader reader = new StreamReader(client.GetStream());
                request = reader.ReadLine();
                byte[] bytes = Encoding.UTF8.GetBytes(reply + "\r\n");
                client.GetStream().Write(bytes, 0, bytes.Length);
                reader.ReadToEnd(); // until the client hangs up
            }
        });
        server.Start();
        object[] result = null;
        ListServer list = new ListServer();
        // Of the eight callback values, only id, result, member address and member port are kept
        // for the assert.
        list.Complected = (id, res, listIp, listPort, name, memberAddr, memberPort, load) =>
            result = new object[] { id, res, memberAddr, memberPort };
        try
        {
            // The request carries id 5, which must come back first in the result, and the line
            // "svrlist 4", which the server thread must receive.
            Assert.True(list.Request(5, "127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, "svrlist 4", 0));
            // The result is delivered through EventAsyncHelper.OnUpdate, so it is pumped every 20
            // ms for up to 250 rounds (5 s).
            for (int i = 0; i < 250 && result == null; i++) { EventAsyncHelper.OnUpdate(); Thread.Sleep(20); }
            Assert.Equal(new object[] { 5, expected, addr, port }, result);
            // Join first, so the request variable has been written by the server thread before it
            // is compared.
            Assert.True(server.Join(5000));
            Assert.Equal("svrlist 4", request);
        }
        finally
        {
            listener.Stop();
        }
    }

    class Tips : IGameTipWindow
    {
        public List<string> Shown = new List<string>();
        public void ShowMessageTip(string title, string content, int nFlag, int style) { Shown.Add("tip " + content); }
        public void ShowMessageBox(string title, string content, int nFlag, Action<int> handler, int style) { Shown.Add("end " + content); }
        public void ShowMessageBoxEx(string title, string content, List<TipBtnInfo> btns, Action<int> handler, int style) { Shown.Add("box " + btns.Count); }
        public int ShowLoadding(string strMsg, bool bTranslateText, int style) { return 0; }
        public void HideLoadding(int nLoadingId) { }
        public int ShowProcess(int nMinValue, int nMaxValue, string strMsg, bool bTranslateText, int style) { return 0; }
        public void UpdateProcess(int nProcessId, int nValue) { }
        public void HideProcess(int nProcessId) { }
    }

    [Fact]
    public void LoginErrorCodesChooseTheirPrompt()
    {
        // The shared Game is used. Its tip window and state are replaced here and put back in
        // finally, so later tests are unaffected.
        Game game = Instance.Get<Game>();
        IGameTipWindow before = game.GameTip;
        Tips tips = new Tips();
        game.GameTip = tips;
        NetDataProcesser processer = Processer((INetMessageDispatcher)game.GetCore());
        // Sets the game state the error should be judged in, then feeds a SERVER_MSG_ERROR that
        // carries only the code.
        Action<EmLoginErrCode, EmGameState> send = (code, state) =>
        {
            game.GameState = state;
            StoreArchive ar = Begin((int)SERVER_MSG.SERVER_MSG_ERROR);
            ar.WriteInt32((int)code);
            Feed(processer, ar);
        };
        try
        {
            send(EmLoginErrCode.CAS_ERR_ACCOUNT_PSWD, EmGameState.EM_GAME_STATE_LOGINING);
            Assert.Equal(EmGameState.EM_GAME_STATE_NONE, game.GameState); // ends the session
            // A duplicate role only shows a tip and leaves the login state as it was.
            send(EmLoginErrCode.MGS_ERR_ROLE_DUPLICATE, EmGameState.EM_GAME_STATE_LOGINING);
            Assert.Equal(EmGameState.EM_GAME_STATE_LOGINING, game.GameState);
            // The last three sends produce only one window between them: a box with two buttons.
            send(EmLoginErrCode.MSG_ERR_LINEUP, EmGameState.EM_GAME_STATE_LOGINING);
            send(EmLoginErrCode.APP_VERSION_TOO_LOWER, EmGameState.EM_GAME_STATE_GAMING);
            send(EmLoginErrCode.CAS_ERR_ACCOUNT_PSWD, EmGameState.EM_GAME_STATE_NONE);
            Assert.Equal(new[] { "end " + PropmtTipText.PROPMT_TIP_USR_OR_PWD_ERROR, "tip " + PropmtTipText.PROPMT_TIP_ERR_ROLE_DUPLICATE, "box 2" }, tips.Shown);
        }
        finally
        {
            game.GameTip = before;
            game.GameState = EmGameState.EM_GAME_STATE_NONE;
        }
    }

    /// <summary>
    /// A login-succeeded reply: ten int32 header values, the last being the number of roles, then
    /// each role as seven tagged values.
    /// </summary>
    static StoreArchive LoginSucceed(params string[] roles)
    {
        StoreArchive ar = Begin(MessageType.SM_LOGIN_SUCCEED);
        foreach (int value in new[] { 1, 0, 2024, 1, 1, 0, 0, 0, 0, roles.Length })
            ar.WriteInt32(value);
        for (int i = 0; i < roles.Length; i++)
        {
            // index, flags, name, para, deleted, delete time, cross-server address
            ar.WriteUInt16(7);
            ar.WriteInt8((int)VarType.VT_INT32); ar.WriteInt32(i);
            ar.WriteInt8((int)VarType.VT_INT32); ar.WriteInt32(0);
            ar.WriteInt8((int)VarType.VT_WIDESTR); ar.WriteWideStr(roles[i]);
            ar.WriteInt8((int)VarType.VT_WIDESTR); ar.WriteWideStr(string.Empty);
            ar.WriteInt8((int)VarType.VT_INT32); ar.WriteInt32(0);
            ar.WriteInt8((int)VarType.VT_F64); ar.WriteDouble(0);
            ar.WriteInt8((int)VarType.VT_STRING); ar.WriteUTF8String(string.Empty);
        }
        return ar;
    }

    [Fact]
    public void LoginAfterCreateRoleEntersOnlyWhenTheListHasTheNewRole()
    {
        Game game = Instance.Get<Game>();
        LogicLogin login = game.GetLogic<LogicLogin>(EmLogicType.EM_LOGIC_TYPE_LOGIN);
        GameCore core = (GameCore)game.GetCore();
        // Records IsAutoChooseRole from each login-succeeded event, in order.
        List<bool> auto = new List<bool>();
        Action<GameEventLoginSucceed> onLogin = e => auto.Add(e.IsAutoChooseRole);
        Events<GameEventLoginSucceed>.AddListener(onLogin);
        // Verification is turned off, as in the other tests that read the client's own messages.
        fxVerify.SetVerifyUse(false);
        using (Link link = new Link(core))
        {
            try
            {
                // What CreateRolePanel does after sending the new role.
                login.SelectedRole = "Hero";
                login.IsAutoEntrySelectedRole = true;
                link.Send(LoginSucceed("Other"));
                link.Pump(() => auto.Count == 1);
                // The first list lacks "Hero", so it is not chosen automatically (false). The
                // second list has it, so it is (true).
                link.Send(LoginSucceed("Other", "Hero"));
                link.Pump(() => auto.Count == 2);
                Assert.Equal(new[] { false, true }, auto);

                // The automatic choice sends a message to the peer. Its id must be 4 and its wide
                // name "Hero", read with room for the maximum role-name length plus one, two bytes
                // per character.
                LoadArchive choose = link.Read();
                int id = 0;
                string name = null;
                Assert.True(choose.ReadInt8(ref id) && choose.ReadUnicodeLen(ref name, (Const.ROLENAME_MAX_LENGTH + 1) * 2));
                Assert.Equal(new object[] { 4, "Hero" }, new object[] { id, name });
            }
            finally
            {
                // Puts the shared login logic and game state back, so the next test does not enter
                // a role automatically.
                Events<GameEventLoginSucceed>.RemoveListener(onLogin);
                login.IsAutoEntrySelectedRole = false;
                login.SelectedRole = string.Empty;
                login.GetAccountHandler().ResetGame();
                game.GameState = EmGameState.EM_GAME_STATE_NONE;
            }
        }
    }

    [Fact]
    public void RecordMessagesAddChangeDeleteAndClearRowsOfTheScene()
    {
        // A fresh GameCore, not the shared one, so the scene and tables come only from the
        // messages below.
        GameCore core = new GameCore();
        NetDataProcesser processer = Processer(core);
        StoreArchive ar = Begin(MessageType.SM_RECORD_TABLE);
        // Declares one table, "bag_rec", with two columns.
        ar.WriteUInt16(1);
        ar.WriteStringNoLen("bag_rec");
        ar.WriteUInt16(2);
        ar.WriteUInt8(3); // int
        ar.WriteUInt8(8); // wide string
        Feed(processer, ar);
        // The scene entry comes before the row messages, because those address the current scene,
        // where the table is looked up below.
        ar = Begin(MessageType.SM_ENTRY_SCENE);
        ar.WriteInt32(0);
        ar.WriteObject(new ObjectID(1, 1));
        ar.WriteInt16(0);
        Feed(processer, ar);

        const int current = (int)ObjectEventArg.EM_Current;
        ar = Begin(MessageType.SM_RECORD_ADDROW);
        // Adds three rows from row 0: ('a' = 97, "a"), ('b' = 98, "b"), ('c' = 99, "c").
        ar.WriteUInt8(current); ar.WriteObject(ObjectID.zero); ar.WriteUInt16(0);
        ar.WriteUInt16(0); ar.WriteUInt16(3);
        foreach (string name in new[] { "a", "b", "c" }) { ar.WriteInt32(name[0]); ar.WriteWideStr(name); }
        Feed(processer, ar);
        ar = Begin(MessageType.SM_RECORD_GRID);
        ar.WriteUInt8(current); ar.WriteObject(ObjectID.zero); ar.WriteUInt16(0);
        // Sets row 1, column 0 to 99, so that row becomes (99, "b").
        ar.WriteUInt16(1); ar.WriteInt16(1); ar.WriteInt8(0); ar.WriteInt32(99);
        Feed(processer, ar);
        ar = Begin(MessageType.SM_RECORD_DELROW);
        // Deletes row 0. What remains is (99, "b") and (99, "c"); the char 'c' is also 99.
        ar.WriteUInt8(current); ar.WriteObject(ObjectID.zero); ar.WriteUInt16(0); ar.WriteUInt16(0);
        Feed(processer, ar);

        GameTable table = core.GetCurrentScene().GetTable("bag_rec");
        Assert.NotNull(table);
        Assert.Equal(2, table.GetRowCount());
        int n0 = 0, n1 = 0;
        string s0 = null, s1 = null;
        Assert.True(table.GetInt(0, 0, ref n0) && table.GetWideStr(0, 1, ref s0) && table.GetInt(1, 0, ref n1) && table.GetWideStr(1, 1, ref s1));
        Assert.Equal(new object[] { 99, "b", (int)'c', "c" }, new object[] { n0, s0, n1, s1 });

        ar = Begin(MessageType.SM_RECORD_CLEAR);
        ar.WriteUInt8(current); ar.WriteObject(ObjectID.zero); ar.WriteUInt16(0);
        Feed(processer, ar);
        // Clear empties the table, and the same table object reports zero rows.
        Assert.Equal(0, table.GetRowCount());
    }

    [Fact]
    public void HeartbeatKeepsAliveThenASilentServerTimesOut()
    {
        GameCore core = new GameCore();
        using (Link link = new Link(core))
        {
            // Version: beat every 1 s (type 1), check 3 -> timeout 3*2/3 = 2 s without a receive.
            StoreArchive ar = Begin((int)Galletro.Client.Core.Gameplay.SERVER_MSG.SERVER_MSG_MSG_VERSION);
            foreach (uint value in new uint[] { 0, 1, 3, 0, 1 })
                ar.WriteUInt8(value);
            ar.WriteString(string.Empty);
            ar.WriteString(string.Empty);
            link.Send(ar);
            // Waits until the version message has set the beat type, then checks the derived
            // receive timeout of 2.
            link.Pump(() => link.Net.GetBeatType() == 1);
            Assert.Equal(2u, link.Net.GetCheckVal());

            // The peer never sends again, so the client closes itself for heartbeat timeout within
            // the 6 s allowed.
            link.Pump(() => link.Closed != null, 6000);
            Assert.Equal(EmSocketReason.EM_SOCKET_CLOSE_HB_TIMEOUT, link.Closed);
            int id = 0;
            // The first message the peer reads is a heartbeat (id 25), showing that beats went out
            // before the close.
            Assert.True(link.Read().ReadInt8(ref id));
            Assert.Equal(25, id); // MessageClientHeartbeat
        }
    }

    [Fact]
    public void CustomMessageArgumentsKeepTheirTypes()
    {
        GameCore core = new GameCore();
        fxVerify.SetVerifyUse(false);
        using (Link link = new Link(core))
        {
            VarList tail = new VarList();
            tail.AddInt(8);
            tail.AddString("t");
            // Values of each type, then a byte, then a nested VarList whose items are sent flat
            // after the others.
            Assert.True(core.GetMainRequester().OnCustom(77, 5, 6L, 1.5f, 2.5, "s", new WideStr("w"), new ObjectID(1, 2), (byte)9, tail));

            LoadArchive la = link.Read();
            int id = 0, index = 0, count = 0;
            byte[] verify = null;
            // The message starts with its id, a 16-byte verify block, an index and the argument
            // count, then the tagged arguments.
            Assert.True(la.ReadInt8(ref id) && la.ReadUserDataNoLen(ref verify, 16) && la.ReadInt32(ref index) && la.ReadInt16(ref count));
            Assert.Equal(10, id);
            Assert.Equal(10, count); // header + 7 values + 2 list items; the byte is dropped
            VarList args = new VarList();
            // LoadVarList returns how many values it read; that must equal the count.
            Assert.Equal(10, ServerDataHelper.LoadVarList(la, count, ref args));
            Assert.Equal(new object[] { 77, 5, 6L, 1.5f, 2.5, "s", "w", new ObjectID(1, 2), 8, "t" },
                new object[] { args.GetInt32(0), args.GetInt32(1), args.GetInt64(2), args.GetFloat(3), args.GetDouble(4),
                    args.GetString(5), args.GetWideStr(6), args.GetObject(7), args.GetInt32(8), args.GetString(9) });
            // Every byte of the message is used up, so nothing extra was written, for example for
            // the dropped byte.
            Assert.Equal(la.GetLength(), la.GetOffset());
        }
    }
}
