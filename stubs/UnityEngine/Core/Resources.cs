// Stand-in for the Unity engine: Resources, AssetBundle and JsonUtility reading plain files under Headless.Host.ResourcesPath.
//
// Files looked up for an asset path P (relative to Host.ResourcesPath, e.g. <run>/Resources):
//   TextAsset        P itself if it names a file, else P.txt / .bytes / .json / .xml / .csv / .lua / .html / .yaml
//                    (never for a ".asset" path: that is a ScriptableObject, below)
//   ScriptableObject P.asset.json (or P.json): a JSON object whose members set the asset's public and
//                    [SerializeField] fields by name (its "m_Script" names the class when the caller asks for a base
//                    type, as a Unity .asset names its script) (numbers, strings, bools, enums by name or number,
//                    arrays/lists, nested [Serializable] classes, Vector2/3/4, Color as {"x":..} / {"r":..}; a
//                    ScriptableObject member written as a JSON object is a sub-asset of the same file).
//   Texture2D/Sprite P.png / .jpg (size read from the header); otherwise a blank 4x4 one.
// Missing art: when nothing is on disk, a GameObject (or plain Object) request gets a blank placeholder
// prefab named after the last path part (see GameObject.m_placeholder), holding the child paths and carrying
// the components (with their serialized fields) that P.prefab.json lists ({"children": ["a/b", {"path":
// "c", "absent": ["Script"], "active": false, "components": [...]}], "components": [{"m_Script": "Class", ...}]}; a child's "absent"
// scripts are ones its art does not carry, so GetComponent does not add them, its "components" ones it carries, and "active": false holds it hidden); a sound path asked as a plain Object gets a
// blank AudioClip and an image path a Texture2D; other asset types get a blank
// instance; TextAsset gets null, as in Unity. Loaded assets are cached per path and type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
        static readonly string[] s_textExts = { ".txt", ".bytes", ".json", ".xml", ".csv", ".lua", ".html", ".htm", ".yaml" };
        static readonly HashSet<string> s_audioExts = new HashSet<string>(new[] { ".ogg", ".wav", ".mp3" }, StringComparer.OrdinalIgnoreCase);
        static readonly HashSet<string> s_imageExts = new HashSet<string>(new[] { ".png", ".jpg", ".jpeg", ".tga" }, StringComparer.OrdinalIgnoreCase);
        static readonly HashSet<string> s_textExtSet = new HashSet<string>(s_textExts, StringComparer.OrdinalIgnoreCase);

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            var type = systemTypeInstance ?? typeof(Object);
            string key = type.FullName + "|" + path;
            if (s_cache.TryGetValue(key, out var hit) && hit) return hit;
            var o = LoadUncached(path, type);
            if (o != null) s_cache[key] = o;
            return o;
        }
        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var r = new ResourceRequest { m_asset = Load(path, type) };
            r.Complete();
            return r;
        }
        public static T[] LoadAll<T>(string path) where T : Object => new T[0];
        public static Object[] LoadAll(string path) => new Object[0];
        public static void UnloadAsset(Object assetToUnload)
        {
            if (assetToUnload == null) return;
            foreach (var kv in new List<KeyValuePair<string, Object>>(s_cache))
                if (ReferenceEquals(kv.Value, assetToUnload) && !(assetToUnload is GameObject)) s_cache.Remove(kv.Key);
        }
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
        internal static void ClearCache() => s_cache.Clear();

        static string Full(string path) => Path.Combine(Headless.Host.ResourcesPath, path.Replace('\\', '/').TrimStart('/'));
        static string FindFile(string path, IEnumerable<string> exts)
        {
            string full = Full(path);
            if (Path.HasExtension(path) && File.Exists(full)) return full;
            foreach (var e in exts) if (File.Exists(full + e)) return full + e;
            return null;
        }
        static string LastPart(string path) => Path.GetFileNameWithoutExtension(path.TrimEnd('/'));

        internal static Object LoadUncached(string path, Type type)
        {
            string name = LastPart(path);
            bool textPath = s_textExtSet.Contains(Path.GetExtension(path));
            if (type == typeof(TextAsset) || (type == typeof(Object) && textPath) || (type == typeof(Object) && Path.GetExtension(path) != ".asset" && Path.GetExtension(path) != ".prefab" && FindFile(path, s_textExts) != null))
            {
                string f = FindFile(path, s_textExts);
                return f != null ? new TextAsset(File.ReadAllBytes(f), name) : null;
            }
            if (!typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
                type = ScriptOf(FindFile(path, new[] { ".asset.json", ".json" })) ?? type;
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var so = ScriptableObject.CreateInstance(type);
                so.name = name;
                string f = FindFile(path, new[] { ".asset.json", ".json" });
                if (f != null) JsonUtility.FillAsset(File.ReadAllText(f), so);
                return so;
            }
            if (type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(Sprite))
            {
                string f = FindFile(path, new[] { ".png", ".jpg", ".jpeg" });
                var tex = new Texture2D(4, 4) { name = name };
                if (f != null) tex.LoadImage(File.ReadAllBytes(f));
                if (type != typeof(Sprite)) return tex;
                var s = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                s.name = name;
                return s;
            }
            if (type == typeof(Object) && Path.GetExtension(path) == ".asset")
                return null; // a data asset that is not on disk: its class is unknown, so nothing, as in Unity
            if (type == typeof(Object) && s_audioExts.Contains(Path.GetExtension(path)))
                return Blank(typeof(AudioClip), name); // sound is art: a blank clip (nothing is heard)
            if (type == typeof(Object) && s_imageExts.Contains(Path.GetExtension(path)))
                return LoadUncached(path, typeof(Texture2D));
            if (type == typeof(GameObject) || type == typeof(Object))
                return Prefab(FindFile(path.EndsWith(".prefab") ? path.Substring(0, path.Length - 7) : path, new[] { ".prefab.json" }), name);
            if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
                return new GameObject(name, true, true).GetComponent(type);
            return Blank(type, name);
        }
        /// <summary>A placeholder prefab; its file (if any) lists the child paths the prefab holds and the components it (or a child) carries with their serialized fields: {"children": ["a/b", {"path": "c", "absent": ["Script"], "active": false, "components": [...]}], "components": [{"m_Script": "Class", ...}]}; "absent" names scripts that child does not carry, "active": false a child the prefab holds hidden; a reference field names its object by its path in the prefab.</summary>
        static GameObject Prefab(string file, string name)
        {
            var go = new GameObject(name, true, true);
            if (file == null) return go;
            using (var doc = JsonDocument.Parse(File.ReadAllText(file)))
            {
                if (doc.RootElement.TryGetProperty("children", out var children))
                    foreach (var c in children.EnumerateArray())
                    {
                        var child = go.transform.Find(c.ValueKind == JsonValueKind.String ? c.GetString() : c.GetProperty("path").GetString()).gameObject;
                        if (c.ValueKind == JsonValueKind.Object && c.TryGetProperty("absent", out var absent))
                            foreach (var a in absent.EnumerateArray()) (child.m_absent ??= new HashSet<string>()).Add(a.GetString());
                        if (c.ValueKind == JsonValueKind.Object && c.TryGetProperty("components", out var childComponents))
                            AddComponents(go, child, childComponents);
                        if (c.ValueKind == JsonValueKind.Object && c.TryGetProperty("active", out var active) && !active.GetBoolean())
                            child.SetActive(false);
                    }
                if (doc.RootElement.TryGetProperty("components", out var components))
                    AddComponents(go, go, components);
            }
            return go;
        }
        static void AddComponents(GameObject prefab, GameObject go, JsonElement components)
        {
            foreach (var c in components.EnumerateArray())
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                    if (asm.GetType(c.GetProperty("m_Script").GetString(), false) is Type t && typeof(Component).IsAssignableFrom(t))
                    {
                        var component = go.GetComponent(t) ?? go.AddComponent(t);
                        JsonUtility.FromJsonOverwrite(c.GetRawText(), component);
                        foreach (var p in c.EnumerateObject())
                            if (p.Value.ValueKind == JsonValueKind.String && t.GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) is FieldInfo f
                                && typeof(Object).IsAssignableFrom(f.FieldType) && prefab.transform.Find(p.Value.GetString()) is Transform r)
                                f.SetValue(component, f.FieldType == typeof(GameObject) ? r.gameObject : f.FieldType.IsInstanceOfType(r) ? r : r.GetComponent(f.FieldType));
                        break;
                    }
        }
        /// <summary>The ScriptableObject class that an asset file names in "m_Script", as a Unity .asset names its script.</summary>
        static Type ScriptOf(string file)
        {
            if (file == null) return null;
            using (var doc = JsonDocument.Parse(File.ReadAllText(file)))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object || !doc.RootElement.TryGetProperty("m_Script", out var script)) return null;
                string name = script.GetString();
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    var t = asm.GetType(name, false);
                    if (t != null && typeof(ScriptableObject).IsAssignableFrom(t)) return t;
                }
                return null;
            }
        }

        /// <summary>A blank instance of a plain asset type (Material, AudioClip, Font...), or null when it has no usable constructor.</summary>
        internal static Object Blank(Type type, string name)
        {
            if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
            Object o = null;
            if (type == typeof(Material)) o = new Material(Shader.Find("Standard"));
            else if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                o = (Object)Activator.CreateInstance(type, true);
            if (o != null) o.name = name;
            return o;
        }
    }

    /// <summary>Art bundles are not on disk: a bundle always opens and its assets come from Resources (placeholders when missing).</summary>
    public class AssetBundle : Object
    {
        static readonly Dictionary<string, AssetBundle> s_loaded = new Dictionary<string, AssetBundle>();
        string m_path;

        public static AssetBundle LoadFromFile(string path) => LoadFromFile(path, 0, 0);
        public static AssetBundle LoadFromFile(string path, uint crc) => LoadFromFile(path, crc, 0);
        public static AssetBundle LoadFromFile(string path, uint crc, ulong offset)
        {
            if (path == null) return null;
            if (s_loaded.TryGetValue(path, out var ab) && ab) return ab;
            ab = new AssetBundle { m_path = path, name = Path.GetFileName(path) };
            s_loaded[path] = ab;
            return ab;
        }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => LoadFromFileAsync(path, 0, 0);
        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc) => LoadFromFileAsync(path, crc, 0);
        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc, ulong offset)
        {
            var r = new AssetBundleCreateRequest { m_bundle = LoadFromFile(path, crc, offset) };
            r.Complete();
            return r;
        }
        public static AssetBundle LoadFromMemory(byte[] binary) => new AssetBundle { name = "memory" };

        /// <summary>The asset path with any "Assets/" or ".../Resources/" prefix removed, looked up with Resources.</summary>
        static string ResourcePath(string assetPath)
        {
            string p = (assetPath ?? "").Replace('\\', '/');
            int i = p.LastIndexOf("/Resources/", StringComparison.OrdinalIgnoreCase);
            if (i >= 0) p = p.Substring(i + 11);
            else if (p.StartsWith("Assets/", StringComparison.OrdinalIgnoreCase)) p = p.Substring(7);
            string ext = Path.GetExtension(p).ToLowerInvariant();
            if (ext == ".prefab" || ext == ".asset" || ext == ".mat" || ext == ".png" || ext == ".jpg" || ext == ".controller" || ext == ".anim")
                p = p.Substring(0, p.Length - ext.Length);
            return p;
        }
        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
        public Object LoadAsset(string name, Type type) => m_destroyed ? null : Resources.Load(ResourcePath(name), type);
        public AssetBundleRequest LoadAssetAsync(string name) => LoadAssetAsync(name, typeof(Object));
        public AssetBundleRequest LoadAssetAsync<T>(string name) => LoadAssetAsync(name, typeof(T));
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var r = new AssetBundleRequest { m_asset = LoadAsset(name, type) };
            r.Complete();
            return r;
        }
        public bool Contains(string name) => true;
        public string[] GetAllAssetNames() => new string[0];
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (m_path != null) s_loaded.Remove(m_path);
            m_destroyed = true;
        }
    }
    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle m_bundle;
        public AssetBundle assetBundle => m_bundle;
    }
    public class AssetBundleRequest : AsyncOperation
    {
        internal Object m_asset;
        public Object asset => m_asset;
        public Object[] allAssets => m_asset != null ? new[] { m_asset } : new Object[0];
    }

    /// <summary>JSON onto public and [SerializeField] fields, as Unity's JsonUtility does (System.Text.Json underneath).</summary>
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object o = Activator.CreateInstance(type, true);
            using (var doc = JsonDocument.Parse(json)) return Fill(doc.RootElement, o);
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            using (var doc = JsonDocument.Parse(json)) Fill(doc.RootElement, objectToOverwrite);
        }
        /// <summary>An asset file onto its object: a ScriptableObject member written out as a JSON object is a sub-asset of the file (Unity keeps those in the same .asset).</summary>
        internal static void FillAsset(string json, ScriptableObject asset)
        {
            s_subAssets = true;
            try { FromJsonOverwrite(json, asset); }
            finally { s_subAssets = false; }
        }
        [ThreadStatic] static bool s_subAssets;
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var d = ToPlain(obj);
            return JsonSerializer.Serialize(d, new JsonSerializerOptions { WriteIndented = prettyPrint });
        }

        static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            for (var x = t; x != null && x != typeof(object) && x != typeof(Object) && x != typeof(ScriptableObject) && x != typeof(MonoBehaviour); x = x.BaseType)
                foreach (var f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))) yield return f;
        }
        static object Fill(JsonElement e, object o)
        {
            if (e.ValueKind != JsonValueKind.Object) return o;
            foreach (var f in SerializedFields(o.GetType()))
                if (e.TryGetProperty(f.Name, out var v)) f.SetValue(o, Convert(v, f.FieldType, f.GetValue(o)));
            return o;
        }
        static object Convert(JsonElement v, Type t, object existing)
        {
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
            if (t.IsPrimitive || t == typeof(decimal))
                return System.Convert.ChangeType(v.ValueKind == JsonValueKind.String ? (object)v.GetString() : v.GetDouble(), t, System.Globalization.CultureInfo.InvariantCulture);
            if (t.IsArray)
            {
                var et = t.GetElementType();
                var a = Array.CreateInstance(et, v.GetArrayLength());
                int i = 0;
                foreach (var x in v.EnumerateArray()) a.SetValue(Convert(x, et, null), i++);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = t.GetGenericArguments()[0];
                var l = (IList)Activator.CreateInstance(t);
                foreach (var x in v.EnumerateArray()) l.Add(Convert(x, et, null));
                return l;
            }
            if (s_subAssets && typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract && v.ValueKind == JsonValueKind.Object)
                return Fill(v, ScriptableObject.CreateInstance(t));
            if (typeof(Object).IsAssignableFrom(t)) return null;
            return Fill(v, existing ?? Activator.CreateInstance(t, true));
        }
        static object ToPlain(object o)
        {
            if (o == null) return null;
            var t = o.GetType();
            if (t.IsPrimitive || o is string || o is decimal) return o;
            if (t.IsEnum) return System.Convert.ToInt64(o);
            if (o is Object) return null;
            if (o is IList list) { var r = new List<object>(); foreach (var x in list) r.Add(ToPlain(x)); return r; }
            var d = new Dictionary<string, object>();
            foreach (var f in SerializedFields(t)) d[f.Name] = ToPlain(f.GetValue(o));
            return d;
        }
    }
}
