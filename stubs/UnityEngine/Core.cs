// Stand-in for the Unity engine's core API (UnityEngine.Object, GameObject, MonoBehaviour, Time,
// Input, Screen, Application, Debug, PlayerPrefs): only the members the game calls. The frame loop
// that drives them is in EngineLoop.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's core classes for a console run: components are listed on their GameObject,
    /// coroutine calls are handed to EngineLoop, and PlayerPrefs holds values in a dictionary that
    /// is loaded from a text file and written back by Save.
    /// </summary>
    public class Object
    {
        public string name { get; set; } = string.Empty;
        /// <summary>
        /// Only a null reference is false here; Unity also gives false for an object that has been
        /// destroyed.
        /// </summary>
        public static implicit operator bool(Object o) { return o != null; }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine) {
            return EngineLoop.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName, object value) {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            IEnumerator routine = (IEnumerator)method.Invoke(this, new object[] { value });
            return EngineLoop.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(string methodName) {
            EngineLoop.StopCoroutines(this, methodName);
        }

        public void StopCoroutine(IEnumerator routine) {
            EngineLoop.StopCoroutine(routine);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public T AddComponent<T>() where T : Component, new() {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>Adds a component and, for a MonoBehaviour, calls its Awake at once, as Unity does.</summary>
        public Component AddComponent(Type type) {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b) { EngineLoop.Register(b); }
            return c;
        }
    }

    public sealed class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        /// <summary>Every frame lasts a fixed 1/30 s.</summary>
        private const float FRAME = 1f / 30f;
        public static float deltaTime { get { return FRAME; } }
        /// <summary>
        /// EngineLoop advances it by one fixed frame each frame, so it counts game time, unlike
        /// Unity, where it is wall-clock time.
        /// </summary>
        public static float realtimeSinceStartup { get; internal set; }
    }

    public static class Input
    {
        internal static Vector3 position;
        internal static bool held, down, up;
        public static Vector3 mousePosition { get { return position; } }
        /// <summary>
        /// Only the left button (0) ever reads as pressed here; Unity also reports the right and
        /// middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 960;
        public static int height { get; internal set; } = 640;
    }

    public enum SystemLanguage { Dutch, English }

    public static class Application
    {
        public static SystemLanguage systemLanguage {
            get {
                string lang = Environment.GetEnvironmentVariable("LANG") ?? string.Empty;
                // Gives only Dutch or English, chosen from the LANG variable, unlike Unity, which
                // reports the operating system's language among many.
                return lang.StartsWith("nl", StringComparison.OrdinalIgnoreCase) ? SystemLanguage.Dutch : SystemLanguage.English;
            }
        }
        public static int targetFrameRate { get; set; }
        public static void OpenURL(string url) { Console.Out.WriteLine("open-url " + url); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("error: " + message); }
    }

    /// <summary>
    /// A key/value store kept in the file named by PLAYERPREFS (default playerprefs.txt in the
    /// working folder), one "type key value" line per key, read when the scene is built and written
    /// by Save and on quitting.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        private static string FilePath {
            get { return Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "playerprefs.txt"; }
        }

        internal static void Read() {
            values.Clear();
            if (!File.Exists(FilePath)) { return; }
            foreach (string line in File.ReadAllLines(FilePath)) {
                string[] parts = line.Split('\t');
                if (parts.Length != 3) { continue; }
                string key = Unescape(parts[1]);
                switch (parts[0]) {
                    case "int": values[key] = int.Parse(parts[2]); break;
                    case "float": values[key] = float.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture); break;
                    default: values[key] = Unescape(parts[2]); break;
                }
            }
        }

        public static void Save() {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> kv in values) {
                string type = kv.Value is int ? "int" : kv.Value is float ? "float" : "string";
                string value = kv.Value is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : kv.Value.ToString();
                lines.Add(type + "\t" + Escape(kv.Key) + "\t" + Escape(value));
            }
            File.WriteAllLines(FilePath, lines);
        }

        private static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
        private static string Unescape(string s) { return System.Text.RegularExpressions.Regex.Unescape(s); }

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static int GetInt(string key) { return values.TryGetValue(key, out object v) && v is int i ? i : 0; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static float GetFloat(string key) { return values.TryGetValue(key, out object v) && v is float f ? f : 0f; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static string GetString(string key) { return values.TryGetValue(key, out object v) && v is string s ? s : string.Empty; }
        public static void SetString(string key, string value) { values[key] = value; }
    }
}
