// Stand-in for the game server's data: the tables, player, views, records and customs of world.json, written in the client's wire layout.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using Galletro.Client.Core.Util;

namespace GameServer
{
    public class Role
    {
        public int Index;
        public string Name;
        public int Job;
        public int Sex;
    }

    /// <summary>
    /// Roles per account, kept in memory for the run. Names are unique across accounts.
    /// </summary>
    public class RoleStore
    {
        readonly Dictionary<string, List<Role>> m_roles = new Dictionary<string, List<Role>>();

        public List<Role> Get(string account)
        {
            lock (m_roles)
            {
                List<Role> roles;
                return m_roles.TryGetValue(account, out roles) ? new List<Role>(roles) : new List<Role>();
            }
        }

        public bool Add(string account, Role role)
        {
            lock (m_roles)
            {
                foreach (List<Role> roles in m_roles.Values)
                    if (roles.Exists(r => r.Name == role.Name))
                        return false;
                if (!m_roles.ContainsKey(account))
                    m_roles[account] = new List<Role>();
                m_roles[account].Add(role);
                return true;
            }
        }
    }

    /// <summary>
    /// world.json: "properties" [[name, type]...] and "records" [[name, [type...]]...] are the two
    /// tables (types byte, word, dword, qword, float, double, string, widestr, object); "player",
    /// "scene", view and item props are {name: value}; "objects" [{"id": [ident, serial],
    /// "position": [x, y, z, orient], "props": {...}}...] are the scene's other objects (NPCs,
    /// monsters, players), added when the client is Ready(9); "rows" {record: [[cell...]...]}; "onEnter"
    /// (sent on entering) and "onReady" (sent on Ready and on a reconnect's continue) are customs {"id": CMsgHeader name or number, "args": [[type, value]...]}
    /// (types int, int64, float, double, string, widestr, object). String values may hold {name},
    /// {job}, {sex}, {index} and {account} of the chosen role. "replies" [{"on": CustomHeader name or
    /// number, "args": [value...], "send": [custom...], "props": {...}}...]: when the client sends that custom with
    /// args starting with those values, the "send" customs go back and the player's "props" change. "moves" [{"on",
    /// "args", "scene": {props}, "position", "objects", "onReady", "replies", "send"}...]: that custom moves the role into that scene (see Move);
    /// its "replies" answer only while the role is in that scene; its "send" customs go out before the move.
    /// </summary>
    public class World
    {
        static readonly string[] PropTypes = { "", "byte", "word", "dword", "qword", "float", "double", "string", "widestr", "object" };
        static readonly string[] ArgTypes = { "", "bool", "int", "int64", "float", "double", "string", "widestr", "object" };

        public readonly List<KeyValuePair<string, int>> Properties = new List<KeyValuePair<string, int>>();
        public readonly List<KeyValuePair<string, int[]>> Records = new List<KeyValuePair<string, int[]>>();
        public JsonElement Root;
        public ObjectID PlayerId = new ObjectID(1, 1);
        public float[] Position = new float[4];
        public float MoveSpeed = 6f;
        public long StartTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        public static World Load(string path)
        {
            World world = new World();
            world.Root = JsonDocument.Parse(File.ReadAllText(path)).RootElement.Clone();
            JsonElement value;
            foreach (JsonElement prop in world.Section("properties", "[]").EnumerateArray())
                world.Properties.Add(new KeyValuePair<string, int>(prop[0].GetString(), TypeCode(PropTypes, prop[1].GetString())));
            foreach (JsonElement rec in world.Section("records", "[]").EnumerateArray())
            {
                List<int> cols = new List<int>();
                foreach (JsonElement col in rec[1].EnumerateArray())
                    cols.Add(TypeCode(PropTypes, col.GetString()));
                world.Records.Add(new KeyValuePair<string, int[]>(rec[0].GetString(), cols.ToArray()));
            }
            if (world.Root.TryGetProperty("playerId", out value))
                world.PlayerId = new ObjectID(value[0].GetUInt32(), value[1].GetUInt32());
            if (world.Root.TryGetProperty("position", out value))
                for (int i = 0; i < 4; i++) world.Position[i] = value[i].GetSingle();
            if (world.Root.TryGetProperty("moveSpeed", out value))
                world.MoveSpeed = value.GetSingle();
            if (world.Root.TryGetProperty("serverStartTime", out value) && value.GetInt64() > 0)
                world.StartTime = value.GetInt64();
            return world;
        }

        static int TypeCode(string[] names, string name)
        {
            int code = Array.IndexOf(names, name);
            if (code <= 0)
                throw new InvalidDataException("unknown type in world data: " + name);
            return code;
        }

        /// <summary>
        /// The named member of world.json, or an empty array/object when it is absent.
        /// </summary>
        public JsonElement Section(string name, string empty = "{}")
        {
            JsonElement value;
            if (Root.TryGetProperty(name, out value))
                return value;
            return JsonDocument.Parse(empty).RootElement;
        }

        public static Dictionary<string, string> Vars(Role role, string account)
        {
            Dictionary<string, string> vars = new Dictionary<string, string>();
            vars["name"] = role.Name;
            vars["job"] = role.Job.ToString();
            vars["sex"] = role.Sex.ToString();
            vars["index"] = role.Index.ToString();
            vars["account"] = account;
            vars["now"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(); // the clock GET_SERVERTIME gives the client
            return vars;
        }

        public static string Text(JsonElement value, Dictionary<string, string> vars)
        {
            if (value.ValueKind != JsonValueKind.String)
                return value.GetRawText();
            string text = value.GetString();
            foreach (KeyValuePair<string, string> pair in vars)
                text = text.Replace("{" + pair.Key + "}", pair.Value);
            return text;
        }

        /// <summary>
        /// Role list text of LoginSucceed ("Sex,1;Level,1;Job,1;..."), from "rolePara".
        /// </summary>
        public string RolePara(Role role, string account)
        {
            JsonElement value;
            return Root.TryGetProperty("rolePara", out value) ? Text(value, Vars(role, account)) : "Sex," + role.Sex + ";Level,1;Job," + role.Job;
        }

        int PropIndex(string name)
        {
            return Properties.FindIndex(p => p.Key == name);
        }

        public int RecordIndex(string name)
        {
            return Records.FindIndex(r => r.Key == name);
        }

        /// <summary>
        /// u16 count, then (u16 property index, value by the table's type) for each listed property
        /// that the table names.
        /// </summary>
        public void WriteProps(StoreArchive ar, JsonElement props, Dictionary<string, string> vars)
        {
            List<JsonProperty> known = new List<JsonProperty>();
            foreach (JsonProperty prop in props.EnumerateObject())
            {
                if (PropIndex(prop.Name) >= 0)
                    known.Add(prop);
                else
                    Server.Log("world: property " + prop.Name + " is not in \"properties\", not sent");
            }
            ar.WriteUInt16((uint)known.Count);
            foreach (JsonProperty prop in known)
            {
                int index = PropIndex(prop.Name);
                ar.WriteUInt16((uint)index);
                WriteValue(ar, Properties[index].Value, Text(prop.Value, vars));
            }
        }

        public static void WriteValue(StoreArchive ar, int type, string text)
        {
            CultureInfo inv = CultureInfo.InvariantCulture;
            switch (type)
            {
                case 1: ar.WriteInt8(int.Parse(text, inv)); break;
                case 2: ar.WriteInt16(int.Parse(text, inv)); break;
                case 3: ar.WriteInt32(int.Parse(text, inv)); break;
                case 4: ar.WriteInt64(long.Parse(text, inv)); break;
                case 5: ar.WriteFloat(float.Parse(text, inv)); break;
                case 6: ar.WriteDouble(double.Parse(text, inv)); break;
                case 7: ar.WriteString(text); break;
                case 8: ar.WriteWideStr(text); break;
                case 9: ar.WriteObject(ObjectID.FromString(text)); break;
            }
        }

        /// <summary>
        /// A Custom message body: i16 count (the header included), then (u8 VarType, value) each.
        /// </summary>
        public static void WriteCustom(StoreArchive ar, int header, List<KeyValuePair<int, string>> args)
        {
            CultureInfo inv = CultureInfo.InvariantCulture;
            ar.WriteInt16(args.Count + 1);
            ar.WriteInt8((int)VarType.VT_INT32);
            ar.WriteInt32(header);
            foreach (KeyValuePair<int, string> arg in args)
            {
                // The client reads no bool tag from the server; a bool goes as an int.
                int tag = arg.Key == (int)VarType.VT_BOOL ? (int)VarType.VT_INT32 : arg.Key;
                ar.WriteInt8(tag);
                switch ((VarType)tag)
                {
                    case VarType.VT_INT32: ar.WriteInt32(arg.Value == "true" ? 1 : arg.Value == "false" ? 0 : int.Parse(arg.Value, inv)); break;
                    case VarType.VT_INT64: ar.WriteInt64(long.Parse(arg.Value, inv)); break;
                    case VarType.VT_F32: ar.WriteFloat(float.Parse(arg.Value, inv)); break;
                    case VarType.VT_F64: ar.WriteDouble(double.Parse(arg.Value, inv)); break;
                    case VarType.VT_STRING: ar.WriteString(arg.Value); break;
                    case VarType.VT_WIDESTR: ar.WriteWideStr(arg.Value); break;
                    case VarType.VT_OBJECT: ar.WriteObject(ObjectID.FromString(arg.Value)); break;
                }
            }
        }

        /// <summary>
        /// The customs of a world.json list as (header, typed args). An arg ["rows", record] is the
        /// record's row count, then its rows' cells as the session holds them (`rows`).
        /// </summary>
        public List<KeyValuePair<int, List<KeyValuePair<int, string>>>> Customs(JsonElement entries, Dictionary<string, string> vars, Dictionary<string, List<string[]>> rows = null)
        {
            List<KeyValuePair<int, List<KeyValuePair<int, string>>>> customs = new List<KeyValuePair<int, List<KeyValuePair<int, string>>>>();
            foreach (JsonElement custom in entries.EnumerateArray())
            {
                JsonElement id = custom.GetProperty("id"), list;
                int header = id.ValueKind == JsonValueKind.Number ? id.GetInt32() : (int)Enum.Parse(typeof(CMsgHeader), id.GetString());
                List<KeyValuePair<int, string>> args = new List<KeyValuePair<int, string>>();
                if (custom.TryGetProperty("args", out list))
                    foreach (JsonElement arg in list.EnumerateArray())
                    {
                        if (arg[0].GetString() != "rows")
                        {
                            args.Add(new KeyValuePair<int, string>(TypeCode(ArgTypes, arg[0].GetString()), Text(arg[1], vars)));
                            continue;
                        }
                        // A cell's arg type: byte, word and dword go as int; the others keep their name.
                        int[] cols = Records[RecordIndex(arg[1].GetString())].Value;
                        List<string[]> held = rows[arg[1].GetString()];
                        args.Add(new KeyValuePair<int, string>((int)VarType.VT_INT32, held.Count.ToString()));
                        foreach (string[] row in held)
                            for (int c = 0; c < cols.Length; c++)
                                args.Add(new KeyValuePair<int, string>(Math.Max(2, cols[c] - 1), row[c]));
                    }
                customs.Add(new KeyValuePair<int, List<KeyValuePair<int, string>>>(header, args));
            }
            return customs;
        }

        /// <summary>
        /// The "replies" whose "on" (CustomHeader name or number) is the client's
        /// custom and whose "args" are the first of its args (logged as "type value"), then
        /// those of `scene` (the moved-into scene's own "replies", if any).
        /// </summary>
        public List<JsonElement> Replies(int header, List<string> args, JsonElement scene = default(JsonElement))
        {
            List<JsonElement> sends = new List<JsonElement>();
            foreach (JsonElement reply in Section("replies", "[]").EnumerateArray())
                if (Matches(reply, header, args))
                    sends.Add(reply);
            if (scene.ValueKind == JsonValueKind.Array)
                foreach (JsonElement reply in scene.EnumerateArray())
                    if (Matches(reply, header, args))
                        sends.Add(reply);
            return sends;
        }

        /// <summary>
        /// The first of "moves" whose "on" and "args" match the client's custom (as for "replies"):
        /// it names the scene the role is moved into ("scene" props, "position", "objects",
        /// "onReady", "replies"); one without "scene" moves the role back to the world's own scene.
        /// </summary>
        public bool Move(int header, List<string> args, out JsonElement move)
        {
            foreach (JsonElement entry in Section("moves", "[]").EnumerateArray())
                if (Matches(entry, header, args))
                {
                    move = entry;
                    return true;
                }
            move = default(JsonElement);
            return false;
        }

        /// <summary>A logged request argument's value ("int 5" is 5, "string \"x\"" is x).</summary>
        public static string ArgValue(string arg)
        {
            string value = arg.Substring(arg.IndexOf(' ') + 1);
            return value.Length > 1 && value[0] == '"' ? value.Substring(1, value.Length - 2) : value;
        }

        static bool Matches(JsonElement rule, int header, List<string> args)
        {
            JsonElement on = rule.GetProperty("on"), want;
            bool match = (on.ValueKind == JsonValueKind.Number ? on.GetInt32() : (int)Enum.Parse(typeof(CustomHeader), on.GetString())) == header;
            int i = 0;
            if (rule.TryGetProperty("args", out want))
                foreach (JsonElement a in want.EnumerateArray())
                {
                    string value = a.ValueKind == JsonValueKind.String ? "\"" + a.GetString() + "\"" : a.GetRawText();
                    match &= i < args.Count && args[i].Substring(args[i].IndexOf(' ') + 1) == value;
                    i++;
                }
            return match;
        }
    }
}
