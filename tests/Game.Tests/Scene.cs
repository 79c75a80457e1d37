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

    public Scene(string prefs = null, string lang = "en_US.UTF-8") {
        Prefs = prefs ?? Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
        Environment.SetEnvironmentVariable("PLAYERPREFS", Prefs);
        Environment.SetEnvironmentVariable("LANG", lang);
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
