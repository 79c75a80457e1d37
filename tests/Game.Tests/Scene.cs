using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the game's scene through stubs/Player's own code, runs its commands and reads the draw
/// list; fails the test on anything the engine stand-in reports on standard error.
/// </summary>
public sealed class Scene : IDisposable
{
    private readonly StringWriter output = new StringWriter(), errors = new StringWriter();
    private readonly TextWriter oldOut = Console.Out, oldError = Console.Error;
    public readonly string Prefs;

    /// <summary>With no highscore server given, the game's requests go to a closed loopback port.</summary>
    public Scene(string prefs = null, string lang = "en_US.UTF-8", string highscoreUrl = "http://127.0.0.1:9/ScoreEngine/highscores.php") {
        Prefs = prefs ?? Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
        Environment.SetEnvironmentVariable("PLAYERPREFS", Prefs);
        Environment.SetEnvironmentVariable("LANG", lang);
        Environment.SetEnvironmentVariable("HIGHSCORE_URL", highscoreUrl);
        Console.SetOut(output);
        Console.SetError(errors);
        Program.BuildScene();
        GameManager.random = new System.Random(7);
    }

    /// <summary>Runs the commands and returns what they printed.</summary>
    public string Run(params string[] commands) {
        int start = output.GetStringBuilder().Length;
        foreach (string command in commands) { Program.Run(command, output); }
        return output.ToString().Substring(start);
    }

    public string Output { get { return output.ToString(); } }

    public List<DrawItem> Draws { get { return EngineLoop.DrawList; } }

    public string[] Texts { get { return Draws.Where(d => d.Text != null).Select(d => d.Text).ToArray(); } }

    public DrawItem Label(string text) {
        DrawItem item = Draws.LastOrDefault(d => d.Text == text);
        Assert.True(item != null, "no label \"" + text + "\" in:\n" + string.Join("\n", Draws));
        return item;
    }

    private static Dictionary<string, string> sprites;

    /// <summary>The sprite a texture item shows, looked up in the sheets by its source rect; null for other textures.</summary>
    public static string SpriteName(DrawItem item) {
        if (sprites == null) {
            sprites = new Dictionary<string, string>();
            foreach (string sheet in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "Spritesheets"), "*.xml")) {
                System.Xml.Linq.XElement root = System.Xml.Linq.XElement.Load(sheet);
                string image = Path.GetFileNameWithoutExtension((string)root.Attribute("imagePath"));
                foreach (System.Xml.Linq.XElement e in root.Elements()) {
                    sprites[image + "[" + e.Attribute("x").Value + "," + e.Attribute("y").Value + " " + e.Attribute("width").Value + "x" + e.Attribute("height").Value + "]"] = e.Attribute("name").Value.Replace(".png", "");
                }
            }
        }
        string key = string.Format("{0}[{1},{2} {3}x{4}]", item.Texture, Math.Round(item.Source.x), Math.Round(item.Source.y), Math.Round(item.Source.width), Math.Round(item.Source.height));
        return item.Text == null && sprites.TryGetValue(key, out string name) ? name : null;
    }

    public List<DrawItem> Sprites(string name) { return Draws.Where(d => SpriteName(d) == name).ToList(); }

    public bool Shows(string name) { return Texts.Contains(name) || Sprites(name).Count > 0; }

    private DrawItem CounsellorText { get { return Draws.LastOrDefault(d => d.Text != null && d.Rect.width == 570 && d.Rect.height == 400); } }

    /// <summary>The counsellor's text, when the counsellor is on screen.</summary>
    public string Counsellor { get { return CounsellorText?.Text; } }

    public void ClickSprite(string name) {
        DrawItem item = Sprites(name).LastOrDefault();
        Assert.True(item != null, "no sprite " + name + " in:\n" + string.Join("\n", Draws));
        Click(item.Rect);
    }

    /// <summary>Dismisses the counsellor with its skip button, 612 units right of its text, as often as it speaks (or the times given); returns what it said.</summary>
    public List<string> DismissCounsellor(int times = 50) {
        List<string> said = new List<string>();
        for (DrawItem text; (text = CounsellorText) != null && said.Count < times;) {
            said.Add(text.Text);
            Click(new Rect(text.Rect.x + 612, text.Rect.y - 33, 74, 60));
            Run("frames 2");
        }
        return said;
    }

    /// <summary>Presses pass-time and plays the month through: every counsellor message dismissed, the overview closed with yes unless told not to. Returns the messages.</summary>
    public List<string> PassMonth(bool closeOverview = true) {
        List<string> said = new List<string>();
        Click(new Rect(860, 112, 74, 60));
        for (int i = 0; i < 400; i++) {
            Run("wait 0.2");
            if (Counsellor != null) { said.AddRange(DismissCounsellor()); continue; }
            if (Sprites("scherm_maand_overzicht").Count > 0 && Sprites("button_ja").Count > 0) {
                if (!closeOverview) { return said; }
                ClickSprite("button_ja");
                continue;
            }
            if (Sprites("button_instellingen").Count > 0) { return said; }
        }
        throw new Exception("the month did not end:\n" + string.Join("\n", Draws));
    }

    /// <summary>Clicks the middle of the last item drawn with this label, or of the rect given.</summary>
    public void Click(string label) { Click(Label(label).Rect); }

    public void Click(Rect r) { Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "click {0} {1}", r.x + r.width / 2, r.y + r.height / 2)); }

    public void Dispose() {
        EngineLoop.Quit();
        Console.SetOut(oldOut);
        Console.SetError(oldError);
        Assert.Equal(string.Empty, errors.ToString());
    }
}
