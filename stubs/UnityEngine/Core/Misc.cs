// Stand-in for the Unity engine: Input (no touches; axes and keys as the host holds them), SystemInfo, Physics (no hits), colliders, layers and small value types.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift = 304, LeftControl = 306, LeftAlt = 308, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }
    public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7, Social = 8, Search = 9 }
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>No touches; the mouse rests at the screen centre; axes and keys are what the host holds (Host.SetAxis, Host.SetKey).</summary>
    public sealed class Input
    {
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> s_downFrame = new Dictionary<KeyCode, int>(), s_upFrame = new Dictionary<KeyCode, int>();
        /// <summary>A key pressed or released between frames is down or up during the next frame.</summary>
        internal static void SetKey(KeyCode key, bool held)
        {
            if (held ? !s_held.Add(key) : !s_held.Remove(key)) return;
            (held ? s_downFrame : s_upFrame)[key] = Time.frameCount + 1;
        }
        internal static void SetAxis(string name, float value) => s_axes[name] = Mathf.Clamp(value, -1f, 1f);
        /// <summary>
        /// Names are matched against the enum members with spaces removed, and an unknown name
        /// gives None and so false; Unity maps its own key names (such as "up" or "1") and throws
        /// an ArgumentException for a name it does not know.
        /// </summary>
        static KeyCode Key(string name) => Enum.TryParse(name.Replace(" ", ""), true, out KeyCode k) ? k : KeyCode.None;
        static bool At(Dictionary<KeyCode, int> frames, KeyCode key) => frames.TryGetValue(key, out int f) && f == Time.frameCount;
        /// <summary>Unity's default axes: a set value, else the arrow and WASD keys.</summary>
        static float Axis(string name, KeyCode minus, KeyCode plus, KeyCode minus2, KeyCode plus2)
            => s_axes.TryGetValue(name, out float v) && v != 0f ? v : (GetKey(plus) || GetKey(plus2) ? 1f : 0f) - (GetKey(minus) || GetKey(minus2) ? 1f : 0f);

        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
        public static bool touchSupported => false;
        public static bool multiTouchEnabled { get; set; } = true;
        /// <summary>
        /// Settable here, unlike Unity, where mousePosition is read-only and follows the real
        /// pointer.
        /// </summary>
        public static Vector3 mousePosition { get; set; } = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        public static Vector2 mouseScrollDelta => Vector2.zero;
        public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.LandscapeLeft;
        public static bool anyKey => s_held.Count > 0;
        public static bool anyKeyDown => s_downFrame.Values.Contains(Time.frameCount);
        public static string inputString => "";
        public static bool GetKey(KeyCode key) => s_held.Contains(key);
        public static bool GetKey(string name) => GetKey(Key(name));
        public static bool GetKeyDown(KeyCode key) => At(s_downFrame, key);
        public static bool GetKeyDown(string name) => GetKeyDown(Key(name));
        public static bool GetKeyUp(KeyCode key) => At(s_upFrame, key);
        public static bool GetKeyUp(string name) => GetKeyUp(Key(name));
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        /// <summary>
        /// Every button reads false here, where Unity reads the buttons defined in the Input
        /// Manager and throws for a name that is not defined.
        /// </summary>
        public static bool GetButton(string name) => false;
        public static bool GetButtonDown(string name) => false;
        /// <summary>
        /// An axis other than Horizontal and Vertical gives its set value or 0 here, with no
        /// smoothing; Unity applies the Input Manager's sensitivity and gravity and throws for an
        /// axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Horizontal" ? Axis(axisName, KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.A, KeyCode.D)
            : axisName == "Vertical" ? Axis(axisName, KeyCode.DownArrow, KeyCode.UpArrow, KeyCode.S, KeyCode.W)
            : s_axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        public static Vector3 acceleration => Vector3.zero;
    }

    public class TouchScreenKeyboard
    {
        public static bool visible => false;
        public static bool isSupported => false;
        public static bool hideInput { get; set; }
        public string text { get; set; } = "";
        public bool active { get; set; }
        public bool done => true;
        public static TouchScreenKeyboard Open(string text) => new TouchScreenKeyboard { text = text ?? "" };
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType) => Open(text);
    }

    [Serializable]
    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public override string ToString() => string.Format("RectOffset (l:{0} r:{1} t:{2} b:{3})", left, right, top, bottom);
    }

    public struct LayerMask
    {
        int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };
        static readonly string[] s_builtin = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        /// <summary>The built-in layers by Unity's numbers; other names get stable numbers 8..31 in the order first asked.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int i = Array.IndexOf(s_builtin, layerName);
            if (i >= 0) return i;
            // A name that is not yet known is given the next free number, so "Enemy" asked first
            // gets 8; Unity returns -1 for any name not defined in the project's layers.
            if (!s_custom.TryGetValue(layerName, out int l)) { if (s_custom.Count >= 24) return -1; s_custom[layerName] = l = 8 + s_custom.Count; }
            return l;
        }
        public static string LayerToName(int layer)
        {
            if (layer >= 0 && layer < s_builtin.Length) return s_builtin[layer];
            foreach (var kv in s_custom) if (kv.Value == layer) return kv.Key;
            return "";
        }
        public static int GetMask(params string[] layerNames) { int m = 0; foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
        static readonly Dictionary<string, int> s_custom = new Dictionary<string, int>();
    }

    public sealed class SystemInfo
    {
        static string s_id;
        /// <summary>Stable per machine and user (a hash of their names).</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_id == null)
                    using (var sha = SHA1.Create())
                        s_id = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).Replace("-", "").ToLowerInvariant();
                return s_id;
            }
        }
        public static string deviceModel => "PC";
        public static string deviceName => Environment.MachineName;
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static int graphicsMemorySize => 1024;
        public static string graphicsDeviceName => "Headless";
        public static int processorCount => Environment.ProcessorCount;
        public static string processorType => "CPU";
        public static bool supportsRenderTextures => true;
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) => true;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
        /// <summary>
        /// Always null here, whereas Unity gives the Rigidbody attached to the hit collider.
        /// </summary>
        public Rigidbody rigidbody => null;
    }

    /// <summary>No physics world: every cast misses.</summary>
    public class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = default; return false; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = default; return false; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default; return false; }
        public static bool Raycast(Ray ray, float maxDistance) => false;
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default; return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) => false;
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) => new RaycastHit[0];
        public static Collider[] OverlapSphere(Vector3 position, float radius) => new Collider[0];
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore) { }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        /// <summary>
        /// A zero-sized box at the object's position here, whereas Unity's bounds enclose the
        /// collider's shape.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = default; return false; }
    }
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
    }
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
    }
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
    }
    public class CharacterController : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public Vector3 center { get; set; }
        /// <summary>
        /// Always grounded here, and Move below moves the transform by the full motion with nothing
        /// in the way.
        /// </summary>
        public bool isGrounded => true;
        public Vector3 velocity { get; private set; }
        public CollisionFlags Move(Vector3 motion) { transform.position += motion; velocity = Time.deltaTime > 0 ? motion / Time.deltaTime : Vector3.zero; return CollisionFlags.None; }
        /// <summary>
        /// The full speed, vertical part included, is applied with no gravity here; Unity's
        /// SimpleMove ignores the y speed and applies gravity.
        /// </summary>
        public bool SimpleMove(Vector3 speed) { Move(speed * Time.deltaTime); return true; }
    }
    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public bool detectCollisions { get; set; } = true;
        /// <summary>
        /// A no-op here: no physics step runs, so forces, velocity and gravity never move the body.
        /// </summary>
        public void AddForce(Vector3 force) { }
        /// <summary>
        /// Moves the transform at once here, whereas Unity applies MovePosition during the next
        /// physics step.
        /// </summary>
        public void MovePosition(Vector3 p) => transform.position = p;
        public void MoveRotation(Quaternion r) => transform.rotation = r;
        public void Sleep() { }
        public void WakeUp() { }
    }

    public struct NetworkPlayer
    {
        public string ipAddress => "127.0.0.1";
        public string externalIP => "127.0.0.1";
    }
    public class Network
    {
        public static NetworkPlayer player => new NetworkPlayer();
    }

    /// <summary>Unity's old Types.GetType(typeName, assemblyName).</summary>
    public sealed class Types
    {
        public static Type GetType(string typeName, string assemblyName)
        {
            var t = Type.GetType(typeName + ", " + assemblyName, false);
            if (t != null) return t;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                if (a.FullName == assemblyName || a.GetName().Name == assemblyName) { t = a.GetType(typeName, false); if (t != null) return t; }
            return null;
        }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public Color color { get; set; } = Color.white;
        public TextAnchor anchor { get; set; }
        public float characterSize { get; set; } = 1f;
    }

    public struct Vector2Int
    {
        public int x, y;
        public Vector2Int(int x, int y) { this.x = x; this.y = y; }
        public static implicit operator Vector2(Vector2Int v) => new Vector2(v.x, v.y);
        public override string ToString() => "(" + x + ", " + y + ")";
    }
    public struct Vector3Int
    {
        public int x, y, z;
        public Vector3Int(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }
        public static implicit operator Vector3(Vector3Int v) => new Vector3(v.x, v.y, v.z);
        public override string ToString() => "(" + x + ", " + y + ", " + z + ")";
    }
}
