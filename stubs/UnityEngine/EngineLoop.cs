// Stand-in for the Unity engine's player loop: the scene's MonoBehaviours, their callbacks each
// frame, coroutines, the mouse, the window size and the draw list of the last Repaint. stubs/Player
// drives it from typed commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal string methodName;
        internal object waitFor;
        internal float resumeAt;
        internal int lastFrame;
        internal bool stopped;
    }

    public static class EngineLoop
    {
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static int frame;

        /// <summary>What the last Repaint pass drew, in drawing order.</summary>
        public static List<DrawItem> DrawList { get; private set; } = new List<DrawItem>();

        /// <summary>The text that GUI.TextField holds, once typed; null until then.</summary>
        public static string TypedText { get; set; }

        /// <summary>Starts a new, empty scene: no behaviours, time 0, mouse up, a 960x640 window, PlayerPrefs read from their file.</summary>
        public static void Reset() {
            behaviours.Clear();
            started.Clear();
            coroutines.Clear();
            frame = 0;
            Time.realtimeSinceStartup = 0;
            Input.position = new Vector3(0, 0, 0);
            Input.held = Input.down = Input.up = false;
            Screen.width = 960;
            Screen.height = 640;
            TypedText = null;
            DrawList = new List<DrawItem>();
            GUI.matrix = Matrix4x4.identity;
            GUI.color = Color.white;
            GUI.skin = new GUISkin();
            PlayerPrefs.Read();
        }

        internal static void Register(MonoBehaviour behaviour) {
            behaviours.Add(behaviour);
            Call(behaviour, "Awake");
        }

        public static void Resize(int width, int height) {
            Screen.width = width;
            Screen.height = height;
        }

        /// <summary>Puts the mouse at window pixel x,y (origin top-left) for the next frame, held or not; the press and release edges last one frame.</summary>
        public static void SetMouse(float x, float y, bool held) {
            Input.down = held && !Input.held;
            Input.up = !held && Input.held;
            Input.held = held;
            Input.position = new Vector3(x, Screen.height - y, 0);
        }

        /// <summary>One frame: Start where due, Update, coroutines, LateUpdate, then OnGUI for Layout and for Repaint.</summary>
        public static void Frame() {
            frame++;
            Time.realtimeSinceStartup += Time.deltaTime;
            foreach (MonoBehaviour b in behaviours.ToArray()) {
                if (started.Add(b)) { Call(b, "Start"); }
            }
            foreach (MonoBehaviour b in behaviours.ToArray()) { Call(b, "Update"); }
            foreach (Coroutine c in coroutines.ToArray()) {
                if (!c.stopped && c.lastFrame < frame && Ready(c)) { Step(c); }
            }
            coroutines.RemoveAll(c => c.stopped);
            foreach (MonoBehaviour b in behaviours.ToArray()) { Call(b, "LateUpdate"); }
            Event.current.type = EventType.Layout;
            OnGUI();
            Event.current.type = EventType.Repaint;
            DrawList = new List<DrawItem>();
            OnGUI();
            Input.down = Input.up = false;
        }

        private static void OnGUI() {
            foreach (MonoBehaviour b in behaviours.ToArray()) {
                GUI.matrix = Matrix4x4.identity;
                GUI.color = Color.white;
                Call(b, "OnGUI");
            }
        }

        /// <summary>Writes PlayerPrefs, as quitting the player does.</summary>
        public static void Quit() {
            PlayerPrefs.Save();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
            Coroutine c = new Coroutine { routine = routine, owner = owner, methodName = methodName };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName) {
            foreach (Coroutine c in coroutines.Where(c => c.owner == owner && c.methodName == methodName)) { c.stopped = true; }
        }

        internal static void StopCoroutine(IEnumerator routine) {
            foreach (Coroutine c in coroutines.Where(c => c.routine == routine)) { c.stopped = true; }
        }

        private static bool Ready(Coroutine c) {
            if (c.waitFor is WaitForSeconds) { return Time.realtimeSinceStartup >= c.resumeAt; }
            if (c.waitFor is WWW www) { www.Wait(); }
            return true;
        }

        /// <summary>Runs the coroutine to its next yield; WaitForSeconds counts game time from now.</summary>
        private static void Step(Coroutine c) {
            c.lastFrame = frame;
            try {
                if (!c.routine.MoveNext()) {
                    c.stopped = true;
                    return;
                }
                c.waitFor = c.routine.Current;
                if (c.waitFor is WaitForSeconds w) { c.resumeAt = Time.realtimeSinceStartup + w.seconds; }
            } catch (Exception e) {
                c.stopped = true;
                Console.Error.WriteLine("exception: " + e);
            }
        }

        /// <summary>Calls a callback by name, private ones included, as Unity does; an exception is printed and the loop goes on.</summary>
        private static void Call(MonoBehaviour b, string name) {
            for (Type t = b.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null) { continue; }
                try {
                    m.Invoke(b, null);
                } catch (TargetInvocationException e) {
                    Console.Error.WriteLine("exception: " + e.InnerException);
                }
                return;
            }
        }
    }
}
