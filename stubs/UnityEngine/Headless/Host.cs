// Stand-in for the Unity engine: the host side (folders, frame loop, scene roots, log sink) for a headless run.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Headless
{
    /// <summary>What the Unity player itself would do: the program that runs the game calls these.</summary>
    public static class Host
    {
        /// <summary>The run directory given to Init.</summary>
        public static string RunDirectory { get; private set; }
        /// <summary>Root of Resources.Load paths (default run/Resources).</summary>
        public static string ResourcesPath { get; set; } = Path.GetFullPath("Resources");
        /// <summary>Set by Application.Quit: the host ends its loop and calls Quit.</summary>
        public static bool QuitRequested { get; set; }
        /// <summary>Where Debug.Log and script exceptions go; default: Log to stdout, the rest to stderr.</summary>
        public static Action<LogType, string> LogHandler { get; set; } = DefaultLog;

        /// <summary>Points Application.dataPath (run/Data), streamingAssetsPath (run/StreamingAssets),
        /// persistentDataPath (run/Persistent), temporaryCachePath (run/Cache) and ResourcesPath (run/Resources)
        /// at the run directory, creates the writable ones and loads PlayerPrefs.</summary>
        public static void Init(string runDirectory)
        {
            RunDirectory = Path.GetFullPath(runDirectory);
            Application.dataPath = Path.Combine(RunDirectory, "Data");
            Application.streamingAssetsPath = Path.Combine(RunDirectory, "StreamingAssets");
            Application.persistentDataPath = Path.Combine(RunDirectory, "Persistent");
            Application.temporaryCachePath = Path.Combine(RunDirectory, "Cache");
            ResourcesPath = Path.Combine(RunDirectory, "Resources");
            Directory.CreateDirectory(Application.persistentDataPath);
            Directory.CreateDirectory(Application.temporaryCachePath);
            PlayerPrefs.Reload();
        }

        /// <summary>One frame: pending Start, FixedUpdate, Update, coroutines, Invoke, LateUpdate, end-of-frame coroutines, destroy queue.</summary>
        public static void Step(float deltaSeconds) => Engine.Step(deltaSeconds);

        public static void RunFor(float seconds, float dt = 1f / 30f)
        {
            for (float t = 0f; t < seconds - 1e-6f && !QuitRequested; t += dt) Step(dt);
        }

        /// <summary>Ends the program as the Unity player does on quit: OnApplicationQuit to the scripts, Application.quitting,
        /// every object destroyed (OnDisable, OnDestroy), then PlayerPrefs saved.</summary>
        public static void Quit()
        {
            Engine.Quit();
            PlayerPrefs.Save();
        }

        /// <summary>Destroys every object and resets time (between tests).</summary>
        public static void Reset()
        {
            Engine.Reset();
            Resources.ClearCache();
            QuitRequested = false;
        }

        /// <summary>A scene change: destroys the scene's objects except DontDestroyOnLoad ones.</summary>
        public static void UnloadScene() => Engine.UnloadScene();

        /// <summary>Root GameObjects of the scene in order, DontDestroyOnLoad ones included.</summary>
        public static IList<GameObject> Roots => Engine.Roots;

        /// <summary>What a native plug-in's UnitySendMessage does: SendMessage(method, message) on the active object of that name.</summary>
        public static bool UnitySendMessage(string objectName, string methodName, string message)
        {
            var go = GameObject.Find(objectName);
            if (go == null) { Debug.LogWarning("UnitySendMessage: no active object named " + objectName); return false; }
            go.SendMessage(methodName, message, SendMessageOptions.DontRequireReceiver);
            return true;
        }

        /// <summary>The player's hands on the keyboard and stick: an axis ("Horizontal", "Vertical", ...) held at -1..1 (0 lets go).</summary>
        public static void SetAxis(string name, float value) => Input.SetAxis(name, value);
        /// <summary>A key (or mouse button, KeyCode.Mouse0..) held down or let go: GetKeyDown/GetKeyUp see it during the next frame.</summary>
        public static void SetKey(KeyCode key, bool held) => Input.SetKey(key, held);

        public static bool IsDontDestroyOnLoad(GameObject go) => go != null && go.transform.root.gameObject.m_dontDestroy;
        public static bool IsPlaceholder(GameObject go) => go != null && go.m_placeholder;

        internal static void WriteLog(LogType type, string message)
        {
            Application.RaiseLog(message, type);
            LogHandler?.Invoke(type, message);
        }
        static void DefaultLog(LogType type, string message)
        {
            if (type == LogType.Log) Console.Out.WriteLine(message);
            else Console.Error.WriteLine(type + ": " + message);
        }
    }
}
