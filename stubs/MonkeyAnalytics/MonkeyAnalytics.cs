// Stand-in for the MonkeyAnalytics SDK, the outside analytics service the game reports to: it
// prints each call on standard output instead of sending it. Compiled with the game's scripts.
using System;
using System.Collections.Generic;

public class MonkeyAnalytics
{
    private static MonkeyAnalytics instance;

    public static MonkeyAnalytics Instance {
        get { return instance ?? (instance = new MonkeyAnalytics()); }
    }

    public void StartSession() {
        Console.Out.WriteLine("analytics session");
    }

    public void LogEvent(string name, Dictionary<string, string> parameters) {
        Console.Out.WriteLine("analytics " + name + " " + parameters.ToJson());
    }

    public void FlushEvents() {
        Console.Out.WriteLine("analytics flush");
    }
}
