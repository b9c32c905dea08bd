// The start: does what the Unity player does for this game (the first scene, the frame loop) and
// stands in for the screen and the player's hands with typed lines on standard input:
//   click PATH [X Y] | press PATH [X Y] | release | type PATH TEXT | toggle PATH on|off | axis NAME VALUE
//   | key NAME down|up | picture FILE | wait SECONDS | dump [PATH] | quit
// (a PATH step NAME#N: the N-th shown child of that name)
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Headless;
using UnityEngine.UI;

static class Program
{
    const float FrameTime = 1f / 30f;

    static int Main(string[] args)
    {
        string assets = Path.GetFullPath(args.Length > 0 ? args[0] : "Assets");
        string run = Path.GetFullPath(args.Length > 1 ? args[1] : "run");
        Host.Init(run);
        Host.ResourcesPath = Path.Combine(assets, "Resources");
        Application.streamingAssetsPath = Path.Combine(assets, "StreamingAssets");

        AndroidPlugins.Register();
        CreateFirstScene();

        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        float waitUntil = 0f;
        while (!Host.QuitRequested)
        {
            if (Time.realtimeSinceStartup >= waitUntil && lines.TryTake(out var line))
            {
                if (lines.IsCompleted && line == null) break;
                waitUntil = Time.realtimeSinceStartup + Command(line.Trim());
                continue;
            }
            if (lines.IsCompleted && Time.realtimeSinceStartup >= waitUntil) break;
            Host.Step(FrameTime);
            Thread.Sleep((int)(FrameTime * 1000));
        }
        Host.Quit(); // as the Unity player ends: OnApplicationQuit, every object destroyed, PlayerPrefs saved
        return 0;
    }

    /// <summary>What the first scene holds: the Launch object, the first-person camera holding the main camera, the UI camera.</summary>
    static void CreateFirstScene()
    {
        var firstPerson = new GameObject("FirstPersonCamera");
        var main = new GameObject("Main Camera");
        main.tag = "MainCamera";
        main.AddComponent<Camera>();
        main.AddComponent<AudioListener>();
        main.transform.SetParent(firstPerson.transform); // the code moves the main camera through its parent
        var uiRoot = new GameObject("UIRoot");
        var uiCamera = new GameObject("UICamera");
        uiCamera.tag = "UICamera";
        uiCamera.AddComponent<Camera>();
        uiCamera.transform.SetParent(uiRoot.transform);
        new GameObject("EventSystem").AddComponent<EventSystem>();
        new GameObject("Launch").AddComponent<Launch>();
    }

    /// <summary>Runs one typed line; returns how many seconds to keep running frames before the next.</summary>
    static float Command(string line)
    {
        if (line.Length == 0 || line.StartsWith("#")) return 0f;
        string[] parts = line.Split(new[] { ' ' }, 3);
        string verb = parts[0], path = parts.Length > 1 ? parts[1] : null;
        switch (verb)
        {
            case "quit":
                Host.QuitRequested = true;
                return 0f;
            case "wait":
                return Number(path ?? "1");
            case "dump":
                Console.WriteLine(Dump(path));
                return 0f;
            case "release":
                Pointer.Release();
                return 0f;
            case "axis":
                Host.SetAxis(path, parts.Length > 2 ? Number(parts[2]) : 0f);
                return 0f;
            case "picture":
                AndroidPlugins.PictureFile = Path.GetFullPath(line.Substring(verb.Length).Trim());
                if (!File.Exists(AndroidPlugins.PictureFile)) Console.WriteLine("no file at " + AndroidPlugins.PictureFile);
                return 0f;
            case "key":
                if (Enum.TryParse(path, true, out KeyCode key)) Host.SetKey(key, parts.Length > 2 && parts[2] == "down");
                else Console.WriteLine("unknown key " + path);
                return 0f;
        }
        var point = new Vector2(0f, 0f);
        if ((verb == "click" || verb == "press") && path != null)
        {
            // A path may hold spaces ("Scroll View"); two numbers at its end are the point.
            string[] words = line.Substring(verb.Length + 1).Split(' ');
            int n = words.Length;
            if (n > 2 && float.TryParse(words[n - 2], NumberStyles.Float, CultureInfo.InvariantCulture, out point.x)
                && float.TryParse(words[n - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out point.y)) n -= 2;
            path = string.Join(" ", words, 0, n);
        }
        GameObject go = Find(path);
        if (go == null)
        {
            Console.WriteLine("no object at " + path);
            return 0f;
        }
        switch (verb)
        {
            case "click":
            case "press":
                Pointer.Press(go, point); // a point of the object's rect, from its pivot
                if (verb == "click") Pointer.Release();
                break;
            case "type":
                var input = go.GetComponent<InputField>();
                string text = parts.Length > 2 ? parts[2] : string.Empty;
                input.text = text;
                input.onEndEdit.Invoke(text);
                break;
            case "toggle":
                go.GetComponent<Toggle>().isOn = parts.Length > 2 && parts[2] == "on";
                break;
            default:
                Console.WriteLine("unknown command " + verb);
                break;
        }
        return 0f;
    }

    static float Number(string s) => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>An object by its path from a root ("A/B/C"), or else the first active object whose path ends with it.
    /// A step NAME#N is the N-th shown child of that name (from 1, in the dump's order), for clones of one name.</summary>
    static GameObject Find(string path)
    {
        if (string.IsNullOrEmpty(path)) return null;
        string[] names = path.Split('/');
        foreach (var root in Host.Roots.Where(r => r != null && r.name == names[0]))
        {
            var t = root.transform;
            for (int i = 1; i < names.Length && t != null; i++) t = Step(t, names[i]); // step by step: under a placeholder, Find creates the blank child
            if (t != null) return t.gameObject;
        }
        return Host.Roots.Where(r => r != null).SelectMany(r => r.GetComponentsInChildren<Transform>(true))
            .Where(t => t.gameObject.activeInHierarchy)
            .Select(t => t.gameObject).FirstOrDefault(g => EndsWith(g.transform, names));
    }

    /// <summary>Whether a step is NAME#N: the N-th shown child of that name (from 1, in the dump's order).</summary>
    static bool Nth(string step, out string name, out int n)
    {
        int hash = step.LastIndexOf('#');
        name = hash < 0 ? step : step.Substring(0, hash);
        n = 0;
        return hash >= 0 && int.TryParse(step.Substring(hash + 1), out n) && n > 0;
    }

    /// <summary>The child named by one step of a path: NAME (Transform.Find), or NAME#N.</summary>
    static Transform Step(Transform t, string step) => Nth(step, out string name, out int n)
        ? t.Cast<Transform>().Where(c => c.name == name && c.gameObject.activeSelf).Skip(n - 1).FirstOrDefault()
        : t.Find(step);

    /// <summary>Whether the object's path from its root ends with these steps (below at least one parent).</summary>
    static bool EndsWith(Transform t, string[] steps)
    {
        for (int i = steps.Length - 1; i >= 0; i--, t = t.parent)
            if (t == null || t.parent == null || (Nth(steps[i], out _, out _) ? Step(t.parent, steps[i]) != t : t.name != steps[i])) return false;
        return true;
    }

    /// <summary>The active tree under PATH (all roots without one), each Text's and InputField's text, each Toggle's state and Slider's value beside its object.</summary>
    static string Dump(string path)
    {
        var sb = new StringBuilder();
        if (path == null)
            foreach (var root in Host.Roots.Where(r => r != null && r.activeSelf)) Dump(root.transform, 0, sb);
        else if (Find(path) is GameObject go) Dump(go.transform, 0, sb);
        else sb.Append("no object at " + path);
        return sb.ToString().TrimEnd();
    }

    static void Dump(Transform t, int depth, StringBuilder sb)
    {
        sb.Append(' ', depth * 2).Append(t.name);
        var text = t.gameObject.GetComponents<Text>().FirstOrDefault(); // GetComponents: reading must not add widgets to a blank tree
        if (text != null && !string.IsNullOrEmpty(text.text)) sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
        var input = t.gameObject.GetComponents<InputField>().FirstOrDefault();
        if (input != null) sb.Append(" [input \"").Append(input.text).Append("\"]");
        var button = t.gameObject.GetComponents<Button>().FirstOrDefault();
        if (button != null) sb.Append(" [button]");
        var toggle = t.gameObject.GetComponents<Toggle>().FirstOrDefault();
        if (toggle != null) sb.Append(toggle.isOn ? " [toggle on]" : " [toggle off]");
        var slider = t.gameObject.GetComponents<Slider>().FirstOrDefault();
        if (slider != null) sb.Append(" [slider ").Append(slider.value.ToString(System.Globalization.CultureInfo.InvariantCulture)).Append(']');
        sb.AppendLine();
        for (int i = 0; i < t.childCount; i++)
            if (t.GetChild(i).gameObject.activeSelf) Dump(t.GetChild(i), depth + 1, sb);
    }
}
