// Stand-in for the Unity player, the host program: builds the game's scene on the engine stand-in
// and runs frames from commands read on standard input, one a line (see the README).
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
    private static GameObject scene;

    public static int Main() {
        BuildScene();
        string line;
        while ((line = Console.ReadLine()) != null && Run(line, Console.Out)) { }
        EngineLoop.Quit();
        return 0;
    }

    /// <summary>The scene Unity would load: one GameObject with the game's MonoBehaviours, each awoken as it is added.</summary>
    public static GameObject BuildScene() {
        EngineLoop.Reset();
        scene = new GameObject();
        scene.AddComponent<global::Screen>();
        scene.AddComponent<InputWrapper>();
        scene.AddComponent<EffectManager>();
        scene.AddComponent<SoundManager>();
        scene.AddComponent<TutorialManager>();
        scene.AddComponent<Highscore>();
        scene.AddComponent<ScreenManager>();
        scene.AddComponent<GameManager>();
        return scene;
    }

    /// <summary>Runs one command; false once it is `quit`.</summary>
    public static bool Run(string line, TextWriter output) {
        int hash = line.IndexOf('#');
        string[] words = (hash >= 0 ? line.Substring(0, hash) : line).Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) { return true; }
        switch (words[0]) {
            case "wait":
                Frames(Mathf.RoundToInt(Number(words[1]) / Time.deltaTime));
                break;
            case "frames":
                Frames(int.Parse(words[1]));
                break;
            case "click":
                EngineLoop.SetMouse(Number(words[1]), Number(words[2]), true);
                EngineLoop.Frame();
                EngineLoop.SetMouse(Number(words[1]), Number(words[2]), false);
                Frames(2);
                break;
            case "drag":
                Drag(Number(words[1]), Number(words[2]), Number(words[3]), Number(words[4]), words.Length > 5 ? Number(words[5]) : 0.5f);
                break;
            case "type":
                EngineLoop.TypedText = line.Trim().Length > 4 ? line.Trim().Substring(5) : string.Empty;
                break;
            case "show":
                foreach (DrawItem item in EngineLoop.DrawList) { output.WriteLine(item); }
                break;
            case "resize":
                EngineLoop.Resize(int.Parse(words[1]), int.Parse(words[2]));
                break;
            case "add":
                scene.AddComponent(typeof(GameManager).Assembly.GetType(words[1], true));
                break;
            case "quit":
                return false;
            default:
                Console.Error.WriteLine("unknown command: " + line);
                break;
        }
        return true;
    }

    private static void Frames(int count) {
        for (int i = 0; i < count; i++) { EngineLoop.Frame(); }
    }

    /// <summary>Presses at the start, moves to the end over the seconds given, releases, and runs one more frame.</summary>
    private static void Drag(float x1, float y1, float x2, float y2, float seconds) {
        EngineLoop.SetMouse(x1, y1, true);
        EngineLoop.Frame();
        int steps = Math.Max(1, Mathf.RoundToInt(seconds / Time.deltaTime));
        for (int i = 1; i <= steps; i++) {
            EngineLoop.SetMouse(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps, true);
            EngineLoop.Frame();
        }
        EngineLoop.SetMouse(x2, y2, false);
        Frames(2);
    }

    private static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }
}
