// Stand-in for the game server's side of one client connection: framing, login, roles, entering the world, and a log line per client message.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using Galletro.Client.Core;
using Galletro.Client.Core.Protocol;
using Galletro.Client.Core.Util;
using Galletro.Client.Logic;

namespace GameServer
{
    /// <summary>
    /// A frame is [u8 id][body] with every 0xEE written as EE 00 and EE EE at the end, both ways
    /// (GameNetwork.Send / NetDataProcesser.OnReciveData). Answers only what the client's login
    /// and entry path needs; every other message is logged and left unanswered.
    /// </summary>
    public class GameSession
    {
        const int NameSize = 66; // (Const.ROLENAME_MAX_LENGTH + 1) * 2
        const int SM_TRACE_RT = 68;
        const int SM_MSG_VERSION = 66;
        const int SM_ERROR_CODE = 3;

        readonly Server m_server;
        readonly World m_world;
        readonly NetworkStream m_stream;
        readonly string m_strTag;
        string m_strAccount = string.Empty;
        Role m_role;
        /// <summary>The "moves" entry of the scene the role was moved into; none (Undefined) in the world's own scene.</summary>
        JsonElement m_scene;
        /// <summary>While a scene change is written: its frames, sent in one write so that the client takes them in one frame.</summary>
        System.IO.MemoryStream m_batch;
        // The player's record rows as the client holds them (from "rows", then the replies' changes).
        Dictionary<string, List<string[]>> m_rows;

        public GameSession(Server server, TcpClient client, int id)
        {
            m_server = server;
            m_world = server.World;
            m_stream = client.GetStream();
            m_strTag = "[game " + id + "] ";
        }

        public void Run()
        {
            Server.Log(m_strTag + "connected");
            // MsgVersion: no simple protocol, no heartbeat timeout, no encoder; starts the login.
            StoreArchive ar = Begin(SM_MSG_VERSION);
            ar.WriteUInt8(0); // UseSimpleProtocal
            ar.WriteUInt8(0); // BeatInterval
            ar.WriteUInt8(0); // CheckInterval
            ar.WriteUInt8(0); // MsgEncoder
            ar.WriteUInt8(0); // BeatType
            ar.WriteString(string.Empty);
            ar.WriteString(string.Empty);
            Send(ar, "MsgVersion(66)");

            byte[] buffer = new byte[4096];
            byte[] frame = new byte[4096];
            int count = 0, prior = 0, read;
            while ((read = m_stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                for (int i = 0; i < read; i++)
                {
                    byte b = buffer[i];
                    if (b == 0xEE && prior == 0xEE)
                    {
                        if (--count > 0)
                            lock (m_stream) // one writer at a time: a move sent later (its "delay") waits for this message's writes
                                Handle(frame, count);
                        count = 0;
                        prior = 0;
                        continue;
                    }
                    if (!(b == 0 && prior == 0xEE))
                    {
                        if (count == frame.Length)
                            Array.Resize(ref frame, frame.Length * 2);
                        frame[count++] = b;
                    }
                    prior = b;
                }
            }
            Server.Log(m_strTag + "closed");
        }

        static StoreArchive Begin(int msgId)
        {
            StoreArchive ar = StoreArchive.Load(new byte[256], 256);
            ar.WriteUInt8((uint)msgId);
            return ar;
        }

        void Send(StoreArchive ar, string what)
        {
            byte[] data = ar.GetData();
            int size = ar.GetOffset();
            byte[] wire = new byte[size * 2 + 2];
            int n = 0;
            for (int i = 0; i < size; i++)
            {
                wire[n++] = data[i];
                if (data[i] == 0xEE)
                    wire[n++] = 0;
            }
            wire[n++] = 0xEE;
            wire[n++] = 0xEE;
            if (m_batch != null)
                m_batch.Write(wire, 0, n);
            else
                lock (m_stream)
                    m_stream.Write(wire, 0, n);
            Server.Log(m_strTag + "-> " + what);
        }

        void Handle(byte[] frame, int size)
        {
            int id = frame[0];
            JsonElement list;
            LoadArchive la = LoadArchive.Load(frame, 1, size);
            switch (id)
            {
                case 2: OnLogin(la); break;
                case 4: OnChooseRole(la); break;
                case 5: OnCreateRole(la); break;
                case 10: OnCustom(la); break;
                case 11: OnRequestMove(la); break;
                case 26: OnTracert(la); break;
                case 9:
                    Server.Log(m_strTag + "<- Ready(9)");
                    // The client is ready in the scene (the HUD exists): the scene's other objects
                    // and the customs that need the HUD go out now.
                    if (m_role != null)
                    {
                        SendObjects(World.Vars(m_role, m_strAccount));
                        SendCustoms("onReady", World.Vars(m_role, m_strAccount));
                        if (SceneSection("onReady", out list))
                            SendCustoms(list, World.Vars(m_role, m_strAccount));
                    }
                    break;
                // Verify, heartbeat, world info, speech, target choice, role deletion and revival,
                // and any other id only reach the log; nothing changes and no answer goes out, so
                // a DeleteRole leaves the role in the account's list.
                default: Server.Log(m_strTag + "<- " + Describe(id, la)); break;
            }
        }

        /// <summary>
        /// One line for the messages that get no answer.
        /// </summary>
        static string Describe(int id, LoadArchive la)
        {
            string text = string.Empty;
            int value = 0, index = 0;
            byte[] verify = null;
            ObjectID target = ObjectID.zero;
            switch (id)
            {
                case 0: return "GetVerify(0)";
                case 1: return "RetEncode(1)";
                case 3:
                    la.ReadInt32(ref value);
                    la.ReadWideStr(ref text);
                    return "GetWorldInfo(3) type=" + value + " content=\"" + text + "\"";
                case 6:
                case 12:
                    la.ReadUnicodeLen(ref text, NameSize);
                    return (id == 6 ? "DeleteRole(6)" : "ReviveRole(12)") + " name=\"" + text + "\"";
                case 7:
                    la.ReadUserDataNoLen(ref verify, 16);
                    la.ReadInt32(ref index);
                    la.ReadObject(ref target);
                    la.ReadInt32(ref value);
                    return "SelectTarget(7) index=" + index + " target=" + target + " func=" + value;
                case 8:
                    la.ReadWideStrNoLen(ref text);
                    return "Speech(8) \"" + text + "\"";
                case 25: return "Heartbeat(25)";
                default: return "Message(" + id + ") " + (la.GetLength() - la.GetOffset()) + " bytes";
            }
        }

        // Login(2), in MessageClientLogin.Store's order (fxVerify off: plain account/password).
        void OnLogin(LoadArchive la)
        {
            int version = 0, loginType = 0, local = 0, platform = 0;
            byte[] verify = null;
            string account = string.Empty, password = string.Empty, loginString = string.Empty, device = string.Empty;
            string propMd5 = string.Empty, tableMd5 = string.Empty, roleName = string.Empty, sceneInfo = string.Empty;
            la.ReadInt32(ref version);
            la.ReadUserDataNoLen(ref verify, 16);
            la.ReadString(ref account);
            la.ReadString(ref password);
            la.ReadUTF8String(ref loginString);
            la.ReadInt32(ref loginType);
            la.ReadInt8(ref local);
            la.ReadString(ref device);
            la.ReadString(ref propMd5);
            la.ReadString(ref tableMd5);
            la.ReadWideStr(ref roleName);
            la.ReadString(ref sceneInfo);
            la.ReadInt32(ref platform);
            Server.Log(string.Format("{0}<- Login(2) account=\"{1}\" type={2} version={3} device=\"{4}\" role=\"{5}\" scene=\"{6}\" platform={7}",
                m_strTag, account, loginType, version, device, roleName, sceneInfo, platform));
            // No account service here: any account and password are taken.
            m_strAccount = account;
            SendLoginSucceed();
        }

        void SendLoginSucceed()
        {
            List<Role> roles = m_server.Roles.Get(m_strAccount);
            DateTime now = DateTime.Now;
            StoreArchive ar = Begin(MessageType.SM_LOGIN_SUCCEED);
            foreach (int value in new[] { 1, 0, now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, 0, roles.Count })
                ar.WriteInt32(value);
            StringBuilder names = new StringBuilder();
            foreach (Role role in roles)
            {
                // Columns: index, flags, name, para, deleted, delete time, cross-server address.
                ar.WriteUInt16(7);
                ar.WriteInt8((int)VarType.VT_INT32); ar.WriteInt32(role.Index);
                ar.WriteInt8((int)VarType.VT_INT32); ar.WriteInt32(0);
                ar.WriteInt8((int)VarType.VT_WIDESTR); ar.WriteWideStr(role.Name);
                ar.WriteInt8((int)VarType.VT_WIDESTR); ar.WriteWideStr(m_world.RolePara(role, m_strAccount));
                // Every role is listed as not deleted with delete time 0, since nothing here ever
                // marks a role deleted.
                ar.WriteInt8((int)VarType.VT_INT32); ar.WriteInt32(0);
                ar.WriteInt8((int)VarType.VT_F64); ar.WriteDouble(0);
                ar.WriteInt8((int)VarType.VT_STRING); ar.WriteUTF8String(string.Empty);
                names.Append(" \"" + role.Name + "\"");
            }
            Send(ar, "LoginSucceed(4) roles=" + roles.Count + names);
        }

        void SendError(EmLoginErrCode code)
        {
            StoreArchive ar = Begin(SM_ERROR_CODE);
            ar.WriteInt32((int)code);
            Send(ar, "ErrorCode(3) " + code);
        }

        // CreateRole(5): i32 index, name field, u16 n, n x (u8 tag, i32): Job, Sex[, Lv, Camp].
        void OnCreateRole(LoadArchive la)
        {
            Role role = new Role();
            string name = string.Empty;
            int count = 0;
            la.ReadInt32(ref role.Index);
            la.ReadUnicodeLen(ref name, NameSize);
            la.ReadInt16(ref count);
            List<int> values = new List<int>();
            for (int i = 0, tag = 0, value = 0; i < count && la.ReadInt8(ref tag) && la.ReadInt32(ref value); i++)
                values.Add(value);
            role.Name = name;
            // Only the first two values are kept, as Job and Sex; a level or camp sent after them
            // is read and logged but dropped, and no value is range-checked.
            role.Job = values.Count > 0 ? values[0] : 0;
            role.Sex = values.Count > 1 ? values[1] : 0;
            Server.Log(string.Format("{0}<- CreateRole(5) index={1} name=\"{2}\" values=[{3}]", m_strTag, role.Index, name, string.Join(",", values)));
            if (string.IsNullOrEmpty(m_strAccount) || string.IsNullOrEmpty(name))
                SendError(EmLoginErrCode.MGS_ERR_CREATE_ROLE_FAILED);
            else if (!m_server.Roles.Add(m_strAccount, role))
                SendError(EmLoginErrCode.MGS_ERR_ROLE_DUPLICATE);
            else
                SendLoginSucceed();
        }

        // ChooseRole(4): name field, verify[16], i8 extra. Answers with the tables and the world.
        void OnChooseRole(LoadArchive la)
        {
            string name = string.Empty;
            byte[] verify = null;
            int extra = 0;
            la.ReadUnicodeLen(ref name, NameSize);
            la.ReadUserDataNoLen(ref verify, 16);
            la.ReadInt8(ref extra);
            Server.Log(m_strTag + "<- ChooseRole(4) name=\"" + name + "\" extra=" + extra);
            // The 16-byte verify and the extra byte are read but not checked; the role is found by
            // exact name among this account's roles, and only a missing role fails.
            m_role = m_server.Roles.Get(m_strAccount).Find(r => r.Name == name);
            if (m_role == null)
            {
                SendError(EmLoginErrCode.MGS_ERR_LOAD_ROLE_FAILED);
                return;
            }
            Dictionary<string, string> vars = World.Vars(m_role, m_strAccount);
            ObjectID player = m_world.PlayerId;
            m_scene = default(JsonElement);

            StoreArchive ar = Begin(MessageType.SM_PROPERTY_TABLE);
            ar.WriteUInt16((uint)m_world.Properties.Count);
            foreach (KeyValuePair<string, int> prop in m_world.Properties)
            {
                ar.WriteStringNoLen(prop.Key);
                ar.WriteUInt8((uint)prop.Value);
            }
            Send(ar, "PropertyTable(9) " + m_world.Properties.Count + " properties");

            ar = Begin(MessageType.SM_RECORD_TABLE);
            ar.WriteUInt16((uint)m_world.Records.Count);
            foreach (KeyValuePair<string, int[]> rec in m_world.Records)
            {
                ar.WriteStringNoLen(rec.Key);
                ar.WriteUInt16((uint)rec.Value.Length);
                foreach (int type in rec.Value)
                    ar.WriteUInt8((uint)type);
            }
            Send(ar, "RecordTable(10) " + m_world.Records.Count + " records");

            m_rows = null;
            SendEntry(vars);

            foreach (JsonElement view in m_world.Section("views", "[]").EnumerateArray())
            {
                JsonElement props, items;
                int viewId = view.GetProperty("id").GetInt32();
                ar = Begin(MessageType.SM_CREATE_VIEW);
                ar.WriteUInt16((uint)viewId);
                ar.WriteInt16(view.GetProperty("capacity").GetInt32());
                m_world.WriteProps(ar, view.TryGetProperty("props", out props) ? props : m_world.Section("-"), vars);
                Send(ar, "CreateView(30) view=" + viewId);
                if (!view.TryGetProperty("items", out items))
                    continue;
                foreach (JsonElement item in items.EnumerateArray())
                {
                    ar = Begin(MessageType.SM_VIEW_ADD_OBJECT);
                    ar.WriteUInt16((uint)viewId);
                    ar.WriteInt16(item.GetProperty("index").GetInt32());
                    m_world.WriteProps(ar, item.GetProperty("props"), vars);
                    Send(ar, "ViewAdd(33) view=" + viewId + " index=" + item.GetProperty("index").GetInt32());
                }
            }
            SendRows(vars);
            SendCustoms("onEnter", vars);
        }

        /// <summary>
        /// The scene's entry: EntryScene with the scene's props (the moved-into scene's "scene", else
        /// the world's), then the player's AddObject at the scene's "position".
        /// </summary>
        void SendEntry(Dictionary<string, string> vars)
        {
            ObjectID player = m_world.PlayerId;
            JsonElement props, at;
            StoreArchive ar = Begin(MessageType.SM_ENTRY_SCENE);
            ar.WriteInt32(0);
            ar.WriteObject(player);
            m_world.WriteProps(ar, SceneSection("scene", out props) ? props : m_world.Section("scene"), vars);
            Send(ar, "EntryScene(11) player=" + player);

            float[] pos = m_world.Position;
            if (SceneSection("position", out at))
            {
                pos = new float[4];
                for (int i = 0; i < 4; i++) pos[i] = at[i].GetSingle();
            }
            SendAddObject(player, pos, m_world.MoveSpeed, m_world.Section("player"), vars,
                "player=" + player + " name=\"" + m_role.Name + "\"");
        }

        /// <summary>The named member of the moved-into scene's entry (false in the world's own scene).</summary>
        bool SceneSection(string name, out JsonElement value)
        {
            value = default(JsonElement);
            return m_scene.ValueKind == JsonValueKind.Object && m_scene.TryGetProperty(name, out value);
        }

        /// <summary>
        /// A scene change ("moves"): the role leaves its scene (ExitScene) and enters the named one
        /// as at entry (EntryScene, the player, its records); the scene's objects and customs go out
        /// when the client is Ready in it. A move without "scene" goes back to the world's own scene.
        /// </summary>
        void MoveTo(JsonElement move)
        {
            Dictionary<string, string> vars = World.Vars(m_role, m_strAccount);
            m_scene = move.TryGetProperty("scene", out _) ? move : default(JsonElement);
            m_batch = new System.IO.MemoryStream();
            Send(Begin(MessageType.SM_EXIT_SCENE), "ExitScene(12)");
            SendEntry(vars);
            SendRows(vars);
            lock (m_stream)
                m_stream.Write(m_batch.GetBuffer(), 0, (int)m_batch.Length);
            m_batch = null;
        }

        // The player's records ("rows", with the replies' changes since entry), each table's rows in one RecordAddRow.
        void SendRows(Dictionary<string, string> vars)
        {
            if (m_rows == null)
            {
                m_rows = new Dictionary<string, List<string[]>>();
                foreach (JsonProperty rows in m_world.Section("rows").EnumerateObject())
                {
                    if (m_world.RecordIndex(rows.Name) < 0)
                    {
                        Server.Log("world: record " + rows.Name + " is not in \"records\", not sent");
                        continue;
                    }
                    m_rows[rows.Name] = RowTexts(rows.Name, rows.Value, vars);
                }
            }
            foreach (KeyValuePair<string, List<string[]>> rows in m_rows)
                SendAddRows(rows.Key, 0, rows.Value);
        }

        List<string[]> RowTexts(string record, JsonElement rows, Dictionary<string, string> vars)
        {
            int cols = m_world.Records[m_world.RecordIndex(record)].Value.Length;
            List<string[]> texts = new List<string[]>();
            foreach (JsonElement row in rows.EnumerateArray())
            {
                string[] text = new string[cols];
                for (int c = 0; c < cols; c++)
                    text[c] = World.Text(row[c], vars);
                texts.Add(text);
            }
            return texts;
        }

        // RecordAddRow: u8 isView (0), the player, u16 record index, u16 first row, u16 count, the rows' values.
        void SendAddRows(string record, int first, List<string[]> rows)
        {
            int recIndex = m_world.RecordIndex(record);
            int[] cols = m_world.Records[recIndex].Value;
            StoreArchive ar = BeginRecord(MessageType.SM_RECORD_ADDROW, recIndex);
            ar.WriteUInt16((uint)first);
            ar.WriteUInt16((uint)rows.Count);
            foreach (string[] row in rows)
                for (int c = 0; c < cols.Length; c++)
                    World.WriteValue(ar, cols[c], row[c]);
            Send(ar, "RecordAddRow(24) " + record + " row=" + first + " rows=" + rows.Count);
        }

        StoreArchive BeginRecord(int type, int recIndex)
        {
            StoreArchive ar = Begin(type);
            ar.WriteUInt8(0); // scene object
            ar.WriteObject(m_world.PlayerId);
            ar.WriteUInt16((uint)recIndex);
            return ar;
        }

        /// <summary>
        /// A reply's "records" changes of the player's records: {"add": record, "rows": [...]} appends
        /// rows; {"set": record, "row": N or "where": [col, value], "cells": [[col, value], ...]} changes
        /// cells of that row (RecordGrid); {"del": record, "row"/"where"} removes it; {"clear": record}
        /// empties the table. A row that "where" does not find is left as it is (logged).
        /// </summary>
        void ChangeRecords(JsonElement changes, Dictionary<string, string> vars)
        {
            foreach (JsonElement change in changes.EnumerateArray())
            {
                JsonProperty op = change.EnumerateObject().First();
                string record = op.Value.GetString();
                int recIndex = m_world.RecordIndex(record);
                if (recIndex < 0)
                {
                    Server.Log("world: record " + record + " is not in \"records\", not changed");
                    continue;
                }
                List<string[]> rows;
                if (!m_rows.TryGetValue(record, out rows))
                    m_rows[record] = rows = new List<string[]>();
                if (op.Name == "add")
                {
                    List<string[]> added = RowTexts(record, change.GetProperty("rows"), vars);
                    SendAddRows(record, rows.Count, added);
                    rows.AddRange(added);
                    continue;
                }
                if (op.Name == "clear")
                {
                    rows.Clear();
                    Send(BeginRecord(MessageType.SM_RECORD_CLEAR, recIndex), "RecordClear(27) " + record);
                    continue;
                }
                int row = FindRow(rows, change, vars);
                if (row < 0)
                {
                    Server.Log("world: no row of " + record + " " + change.GetRawText() + ", not changed");
                    continue;
                }
                StoreArchive ar = BeginRecord(op.Name == "del" ? MessageType.SM_RECORD_DELROW : MessageType.SM_RECORD_GRID, recIndex);
                if (op.Name == "del")
                {
                    rows.RemoveAt(row);
                    ar.WriteUInt16((uint)row);
                    Send(ar, "RecordDelRow(25) " + record + " row=" + row);
                    continue;
                }
                // RecordGrid: u16 count, then (u16 row, u8 col, value) each.
                JsonElement cells = change.GetProperty("cells");
                int[] cols = m_world.Records[recIndex].Value;
                ar.WriteUInt16((uint)cells.GetArrayLength());
                foreach (JsonElement cell in cells.EnumerateArray())
                {
                    int col = cell[0].GetInt32();
                    rows[row][col] = World.Text(cell[1], vars);
                    ar.WriteUInt16((uint)row);
                    ar.WriteUInt8((uint)col);
                    World.WriteValue(ar, cols[col], rows[row][col]);
                }
                Send(ar, "RecordGrid(26) " + record + " row=" + row + " " + cells.GetRawText());
            }
        }

        // ObjectProperty: u8 isView, the object, its changed properties.
        void SendObjectProperty(int isView, ObjectID id, JsonElement props, Dictionary<string, string> vars, string what)
        {
            StoreArchive ar = Begin(MessageType.SM_OBJECT_PROPERTY);
            ar.WriteUInt8((uint)isView);
            ar.WriteObject(id);
            m_world.WriteProps(ar, props, vars);
            Send(ar, "ObjectProperty(17) " + what + " " + props.GetRawText());
        }

        static int FindRow(List<string[]> rows, JsonElement change, Dictionary<string, string> vars)
        {
            JsonElement at;
            if (change.TryGetProperty("row", out at))
                return at.GetInt32() < rows.Count ? at.GetInt32() : -1;
            at = change.GetProperty("where");
            string value = World.Text(at[1], vars);
            return rows.FindIndex(r => r[at[0].GetInt32()] == value);
        }

        /// <summary>
        /// A reply's "views" changes: {"add": view, "index": N, "props": {...}} puts an item in that
        /// slot (ViewAdd), {"set": view, "index": N, "props"} changes the item's properties,
        /// {"remove": view, "index": N} takes it out, {"view": view, "props"} changes the view's own.
        /// </summary>
        void ChangeViews(JsonElement changes, Dictionary<string, string> vars)
        {
            foreach (JsonElement change in changes.EnumerateArray())
            {
                JsonProperty op = change.EnumerateObject().First();
                int viewId = op.Value.GetInt32();
                JsonElement props, at;
                int index = change.TryGetProperty("index", out at) ? at.GetInt32() : 0;
                change.TryGetProperty("props", out props);
                StoreArchive ar;
                switch (op.Name)
                {
                    case "add":
                        ar = Begin(MessageType.SM_VIEW_ADD_OBJECT);
                        ar.WriteUInt16((uint)viewId);
                        ar.WriteInt16(index);
                        m_world.WriteProps(ar, props, vars);
                        Send(ar, "ViewAdd(33) view=" + viewId + " index=" + index);
                        break;
                    case "remove":
                        ar = Begin(MessageType.SM_VIEW_REMOVE_OBJECT);
                        ar.WriteUInt16((uint)viewId);
                        ar.WriteInt16(index);
                        Send(ar, "ViewRemove(34) view=" + viewId + " index=" + index);
                        break;
                    case "set":
                        // A view item (isView 2): its id is (view, slot).
                        SendObjectProperty(2, new ObjectID((uint)viewId, (uint)index), props, vars, "view=" + viewId + " index=" + index);
                        break;
                    case "view":
                        ar = Begin(MessageType.SM_VIEW_PROPERTY);
                        ar.WriteUInt16((uint)viewId);
                        m_world.WriteProps(ar, props, vars);
                        Send(ar, "ViewProperty(32) view=" + viewId + " " + props.GetRawText());
                        break;
                }
            }
        }

        // The scene's other objects (NPCs, monsters, other players), once the client is ready in the scene.
        void SendObjects(Dictionary<string, string> vars)
        {
            JsonElement objects;
            if (!SceneSection("objects", out objects))
                objects = m_world.Section("objects", "[]");
            foreach (JsonElement obj in objects.EnumerateArray())
            {
                JsonElement id = obj.GetProperty("id"), at;
                ObjectID objId = new ObjectID(id[0].GetUInt32(), id[1].GetUInt32());
                float[] p = new float[4];
                if (obj.TryGetProperty("position", out at))
                    for (int i = 0; i < 4; i++) p[i] = at[i].GetSingle();
                SendAddObject(objId, p, 0f, obj.GetProperty("props"), vars, "object=" + objId);
            }
        }

        // AddObject: the object, its place, its destination (the same place), speed, then its props.
        void SendAddObject(ObjectID id, float[] pos, float moveSpeed, JsonElement props, Dictionary<string, string> vars, string what)
        {
            StoreArchive ar = Begin(MessageType.SM_ADD_OBJECT);
            ar.WriteObject(id);
            foreach (float f in new[] { pos[0], pos[1], pos[2], pos[3], pos[0], pos[1], pos[2], pos[3], moveSpeed, 0f, 0f, 0f })
                ar.WriteFloat(f);
            ar.WriteInt32(0);
            m_world.WriteProps(ar, props, vars);
            Send(ar, "AddObject(13) " + what);
        }

        void SendCustom(int header, List<KeyValuePair<int, string>> args)
        {
            StoreArchive ar = Begin(MessageType.SM_CUSTOMMSG);
            World.WriteCustom(ar, header, args);
            List<string> shown = args.ConvertAll(a => a.Value);
            Send(ar, "Custom(56) " + Enum.GetName(typeof(CMsgHeader), header) + "(" + header + ") [" + string.Join(", ", shown) + "]");
        }

        void SendCustoms(string section, Dictionary<string, string> vars)
        {
            SendCustoms(m_world.Section(section, "[]"), vars);
        }

        void SendCustoms(JsonElement list, Dictionary<string, string> vars)
        {
            foreach (KeyValuePair<int, List<KeyValuePair<int, string>>> custom in m_world.Customs(list, vars, m_rows))
                SendCustom(custom.Key, custom.Value);
        }

        // Custom(10): verify[16], i32 serial, i16 argc, argc x (u8 VarType, value); arg 0 = header.
        void OnCustom(LoadArchive la)
        {
            byte[] verify = null;
            int serial = 0, argc = 0;
            la.ReadUserDataNoLen(ref verify, 16);
            la.ReadInt32(ref serial);
            la.ReadInt16(ref argc);
            List<string> args = new List<string>();
            int header = -1;
            for (int i = 0, tag = 0; i < argc && la.ReadInt8(ref tag); i++)
            {
                string arg = ReadArg(la, tag);
                if (arg == null)
                {
                    args.Add("<bad tag " + tag + ">");
                    break;
                }
                if (i == 0 && tag == (int)VarType.VT_INT32)
                    header = int.Parse(arg.Substring(4));
                else
                    args.Add(arg);
            }
            string name = Enum.GetName(typeof(CustomHeader), header) ?? "?";
            Server.Log(string.Format("{0}<- Custom(10) serial={1} {2}({3}) [{4}]", m_strTag, serial, name, header, string.Join(", ", args)));
            JsonElement own;
            SceneSection("replies", out own);
            if (m_role != null)
            {
                // The request's own arguments are {arg0}, {arg1}... (their values) in its replies.
                Dictionary<string, string> vars = World.Vars(m_role, m_strAccount);
                for (int i = 0; i < args.Count; i++)
                    vars["arg" + i] = World.ArgValue(args[i]);
                foreach (JsonElement reply in m_world.Replies(header, args, own))
                {
                    JsonElement part;
                    if (reply.TryGetProperty("records", out part))
                        ChangeRecords(part, vars);
                    if (reply.TryGetProperty("views", out part))
                        ChangeViews(part, vars);
                    if (reply.TryGetProperty("props", out part))
                        SendObjectProperty(0, m_world.PlayerId, part, vars, "player"); // a scene object: the player
                    if (reply.TryGetProperty("send", out part))
                        SendCustoms(part, vars);
                }
                JsonElement move;
                if (m_world.Move(header, args, out move))
                {
                    // A move's own "send" goes out before it: what the server ends as the role leaves (the arena's challenge end).
                    if (move.TryGetProperty("send", out JsonElement send))
                        SendCustoms(send, vars);
                    if (move.TryGetProperty("delay", out JsonElement delay))
                        System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(delay.GetDouble())).ContinueWith(_ => { lock (m_stream) if (m_role != null) MoveTo(move); });
                    else
                        MoveTo(move);
                }
            }

            if (header == (int)CustomHeader.CLIENT_CUSTOMMSG_GET_SERVERTIME)
            {
                List<KeyValuePair<int, string>> time = new List<KeyValuePair<int, string>>();
                // Server time is this machine's UTC clock in Unix seconds, sent as a 64-bit value
                // together with the world's StartTime.
                time.Add(new KeyValuePair<int, string>((int)VarType.VT_INT64, DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString()));
                time.Add(new KeyValuePair<int, string>((int)VarType.VT_INT64, m_world.StartTime.ToString()));
                SendCustom((int)CMsgHeader.CLIENT_MSG_TIME_SERVICE, time);
            }
            else if (header == (int)CustomHeader.CLIENT_CUSTOMMSG_CONTINUE_ON_READY && m_role != null)
            {
                SendCustoms("onReady", World.Vars(m_role, m_strAccount));
            }
            else if (header == (int)CustomHeader.CLIENT_CUSTOMMSG_CHECKED_SELECTROLE)
            {
                // Exit role (LogicLogin.ExitRole): the role leaves the world, the account's role list goes out again.
                m_role = null;
                SendLoginSucceed();
            }
        }

        static string ReadArg(LoadArchive la, int tag)
        {
            int i = 0;
            long l = 0;
            float f = 0;
            double d = 0;
            string s = string.Empty;
            ObjectID o = ObjectID.zero;
            switch ((VarType)tag)
            {
                case VarType.VT_BOOL: return la.ReadInt32(ref i) ? "bool " + (i != 0) : null;
                case VarType.VT_INT32: return la.ReadInt32(ref i) ? "int " + i : null;
                case VarType.VT_INT64: return la.ReadInt64(ref l) ? "int64 " + l : null;
                case VarType.VT_F32: return la.ReadFloat(ref f) ? "float " + f.ToString(CultureInfo.InvariantCulture) : null;
                case VarType.VT_F64: return la.ReadDouble(ref d) ? "double " + d.ToString(CultureInfo.InvariantCulture) : null;
                case VarType.VT_STRING: return la.ReadString(ref s) ? "string \"" + s + "\"" : null;
                case VarType.VT_WIDESTR: return la.ReadWideStr(ref s) ? "widestr \"" + s + "\"" : null;
                case VarType.VT_OBJECT: return la.ReadObject(ref o) ? "object " + o : null;
                default: return null;
            }
        }

        // RequestMove(11): u8 mode, i16 n, n floats. A stop (4: x, y, z, orient) is echoed as a
        // Location, a move (srcX, srcZ, dstX, dstZ, height[, speed]) as a Moving to the destination.
        void OnRequestMove(LoadArchive la)
        {
            int mode = 0, count = 0;
            la.ReadInt8(ref mode);
            la.ReadInt16(ref count);
            float[] v = new float[Math.Max(count, 6)];
            for (int i = 0; i < count; i++)
                la.ReadFloat(ref v[i]);
            Server.Log(string.Format(CultureInfo.InvariantCulture, "{0}<- RequestMove(11) mode={1} [{2}]", m_strTag, mode,
                string.Join(", ", Array.ConvertAll(v, x => x.ToString(CultureInfo.InvariantCulture)), 0, count)));
            StoreArchive ar;
            // The requested place is taken as given and echoed only to this connection: no path,
            // speed or distance check is made and no other client is told of the move.
            if (count == 4)
            {
                ar = Begin(MessageType.SM_MOVEMENT);
                ar.WriteObject(m_world.PlayerId);
                for (int i = 0; i < 4; i++)
                    ar.WriteFloat(v[i]);
                Send(ar, "Location(16)");
                return;
            }
            ar = Begin(MessageType.SM_MOVING);
            ar.WriteObject(m_world.PlayerId);
            foreach (float f in new[] { v[2], v[4], v[3], 0f, count > 5 && v[5] > 0 ? v[5] : m_world.MoveSpeed, 0f, 0f, 0f })
                ar.WriteFloat(f);
            ar.WriteInt32(mode);
            Send(ar, "Moving(18)");
        }

        // Tracert(26): u32 timestamp, u8 type, u32 serial, u16 extra -> TraceRT(68) with no hops.
        void OnTracert(LoadArchive la)
        {
            uint timestamp = 0, type = 0, serial = 0, extra = 0;
            la.ReadUInt32(ref timestamp);
            la.ReadUInt8(ref type);
            la.ReadUInt32(ref serial);
            la.ReadUInt16(ref extra);
            Server.Log(m_strTag + "<- Tracert(26) type=" + type + " serial=" + serial);
            StoreArchive ar = Begin(SM_TRACE_RT);
            ar.WriteUInt32(timestamp);
            ar.WriteUInt8(type);
            ar.WriteUInt32(serial);
            ar.WriteUInt16(0);
            Send(ar, "TraceRT(68) serial=" + serial);
        }
    }
}
