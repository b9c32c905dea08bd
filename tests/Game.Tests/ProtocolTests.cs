// needs: src/Galletro/Client/Core/** (Util/VarList, ObjectID, LoadArchive, StoreArchive, fxVerify,
// Requester, ServerDataHelper, Protocol/*, Net/GameNetwork, Net/NetDataProcesser) in the build.
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Galletro.Client.Core;
using Galletro.Client.Core.Net;
using Galletro.Client.Core.Protocol;
using Galletro.Client.Core.Util;
using Xunit;

public class ProtocolTests
{
    [Fact]
    public void VarListRoundTripsThroughArchives()
    {
        VarList list = new VarList();
        list.AddInt(-7);
        list.AddInt64(1L << 40);
        list.AddFloat(1.5f);
        list.AddDouble(2.25);
        list.AddString("abc");
        list.AddWideStr("wide");
        list.AddObject(new ObjectID(3, 9));

        // As a server Custom message: i16 argc, then the tagged values (Requester's writer).
        StoreArchive ar = StoreArchive.Load(new byte[8], 8);
        ar.WriteInt16(list.GetCount());
        // A Requester with null is used only as the writer of the tagged values, with the count
        // written separately before.
        Assert.True(new Requester(null).StoreVarListWithoutNum(ar, list));

        LoadArchive la = LoadArchive.Load(ar.GetData(), ar.GetOffset());
        int count = 0;
        Assert.True(la.ReadInt16(ref count));
        VarList back = new VarList();
        // LoadVarList returns the number of values read; 7 means none was skipped.
        Assert.Equal(7, ServerDataHelper.LoadVarList(la, count, ref back));
        Assert.Equal(-7, back.GetInt32(0));
        Assert.Equal(1L << 40, back.GetInt64(1));
        Assert.Equal(1.5f, back.GetFloat(2));
        Assert.Equal(2.25, back.GetDouble(3));
        Assert.Equal("abc", back.GetString(4));
        Assert.Equal("wide", back.GetWideStr(5));
        Assert.Equal(new ObjectID(3, 9), back.GetObject(6));
        // Every written byte is read back, so the formats of writer and reader match in size.
        Assert.Equal(la.GetLength(), la.GetOffset());

        // Bools go out as tag 1 and an int.
        VarList flags = new VarList();
        flags.AddBool(true);
        StoreArchive bar = StoreArchive.Load(new byte[16], 16);
        new Requester(null).StoreVarListWithoutNum(bar, flags);
        LoadArchive bla = LoadArchive.Load(bar.GetData(), bar.GetOffset());
        int tag = 0, value = 0;
        // A bool has no separate wire form here: tag VT_BOOL followed by an int32 with the value
        // 1.
        Assert.True(bla.ReadInt8(ref tag) && bla.ReadInt32(ref value));
        Assert.Equal((int)VarType.VT_BOOL, tag);
        Assert.Equal(1, value);
    }

    [Fact]
    public void LoginMessageReadsBackInOrder()
    {
        fxVerify.SetVerifyUse(false);
        MessageClientLogin msg = new MessageClientLogin();
        msg.Version = fxVerify.GetVersion();
        // With verification off, the 16 zero bytes put in Verify are read back unchanged.
        msg.Verify = new byte[16];
        msg.Account = "user";
        msg.Password = "pass";
        msg.LoginString = "token";
        msg.Device = "dev";
        msg.RoleName = "角色";
        msg.SceneInfo = "1,2,3,4,0";
        msg.Platform = 5;
        StoreArchive ar = StoreArchive.Load(new byte[16], 16);
        Assert.True(msg.Store(ar));

        LoadArchive la = LoadArchive.Load(ar.GetData(), ar.GetOffset());
        int version = 0, loginType = 0, local = 0, platform = 0;
        byte[] verify = null;
        // Fields are read in the order Store writes them. propMd5 and tableMd5 are read only to
        // move past them and are not compared.
        string account = null, password = null, loginString = null, device = null, propMd5 = null, tableMd5 = null, role = null, scene = null;
        Assert.True(la.ReadInt32(ref version));
        Assert.True(la.ReadUserDataNoLen(ref verify, 16));
        Assert.True(la.ReadString(ref account) && la.ReadString(ref password));
        Assert.True(la.ReadUTF8String(ref loginString));
        // The login type comes back as 1, though it is never set on msg. The int8 after it is read
        // but not checked.
        Assert.True(la.ReadInt32(ref loginType) && la.ReadInt8(ref local));
        Assert.True(la.ReadString(ref device) && la.ReadString(ref propMd5) && la.ReadString(ref tableMd5));
        // The non-ASCII role name checks that RoleName goes out as a wide string.
        Assert.True(la.ReadWideStr(ref role) && la.ReadString(ref scene) && la.ReadInt32(ref platform));
        Assert.Equal(new object[] { 0x300, "user", "pass", "token", 1, "dev", "角色", "1,2,3,4,0", 5 },
            new object[] { version, account, password, loginString, loginType, device, role, scene, platform });
        Assert.Equal(new byte[16], verify);
        Assert.Equal(la.GetLength(), la.GetOffset());
    }

    class Dispatcher : INetMessageDispatcher
    {
        /// <summary>
        /// Collects each message the processer decodes, so the test can check there is exactly one.
        /// </summary>
        public List<IMessage> Messages = new List<IMessage>();
        public void OnMessage(int nNetId, int nMsgId, IMessage msg) { Messages.Add(msg); }
    }

    [Fact]
    public void FrameEscapesEEBytes()
    {
        // ErrorCode (id 3) whose int is EE 00 EE 01: sent through GameNetwork, read raw, fed back.
        byte[] payload = { 3, 0xEE, 0x00, 0xEE, 0x01 };
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        GameNetwork net = new GameNetwork();
        Dispatcher dispatcher = new Dispatcher();
        NetDataProcesser processer = new NetDataProcesser(1024, new ServerMsgFactory());
        processer.Dispatcher = dispatcher;
        net.SetProcesser(processer);
        try
        {
            Assert.True(net.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port));
            using (TcpClient peer = listener.AcceptTcpClient())
            {
                // Waits up to 2 s for the client to report the connection before sending.
                for (int i = 0; i < 100 && !net.IsConnected(); i++) Thread.Sleep(20);
                Assert.True(net.Send(payload, 0, payload.Length));

                // Each EE gets a 00 after it: EE 00 becomes EE 00 00, and EE 01 becomes EE 00 01.
                // The frame then ends with EE EE.
                byte[] expected = { 3, 0xEE, 0x00, 0x00, 0xEE, 0x00, 0x01, 0xEE, 0xEE };
                byte[] wire = new byte[expected.Length];
                NetworkStream stream = peer.GetStream();
                stream.ReadTimeout = 5000;
                // A single Read may return fewer bytes, so the loop reads until all nine have
                // arrived.
                for (int got = 0; got < wire.Length;)
                    got += stream.Read(wire, got, wire.Length - got);
                Assert.Equal(expected, wire);

                // The frame is fed in two pieces (4 bytes, then 5), so the processer must keep a
                // partial frame between calls and still yield one message.
                processer.OnReciveData(wire, 0, 4);
                processer.OnReciveData(wire, 4, wire.Length - 4);
                MessageServerErrorCode error = Assert.IsType<MessageServerErrorCode>(Assert.Single(dispatcher.Messages));
                // The bytes EE 00 EE 01, read little-endian, give 0x01EE00EE.
                Assert.Equal(0x01EE00EE, error.ErrorCode);
            }
        }
        finally
        {
            // Closing both ends here keeps the socket and port from outliving a failed assert.
            net.Close(EmSocketReason.EM_SOCKET_CLOSE_SELF, true);
            listener.Stop();
        }
    }
}
