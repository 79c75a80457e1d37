// Stand-in for the game's highscore server (ScoreEngine/highscores.php): keeps the posted scores
// in memory and answers the best ones, listening on 127.0.0.1 only. The port is its argument.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

public static class HighscoreServer
{
    private class Score
    {
        public string Game, Name;
        public int Difficulty, Value;
    }

    public static int Main(string[] args) {
        Start(args.Length > 0 ? int.Parse(args[0]) : 8888);
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }

    /// <summary>Listens at http://127.0.0.1:PORT/ScoreEngine/highscores.php and answers each request on a background thread.</summary>
    public static HttpListener Start(int port) {
        List<Score> scores = new List<Score>();
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/ScoreEngine/highscores.php/");
        listener.Start();
        new Thread(() => {
            while (listener.IsListening) {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (HttpListenerException) { return; }
                string reply;
                lock (scores) { reply = Answer(scores, context.Request); }
                byte[] body = Encoding.UTF8.GetBytes(reply);
                context.Response.StatusCode = reply == null ? 400 : 200;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
        return listener;
    }

    /// <summary>postHighscore stores a score; getHighscores gives the best numScores of that game and difficulty, highest first, as "name(char 2)score(char 3)" records.</summary>
    private static string Answer(List<Score> scores, HttpListenerRequest request) {
        Dictionary<string, string> form = new Dictionary<string, string>();
        string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
        foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
            string[] parts = pair.Split('=');
            form[WebUtility.UrlDecode(parts[0])] = parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : string.Empty;
        }
        form.TryGetValue("cmd", out string cmd);
        form.TryGetValue("game", out string game);
        switch (cmd) {
            case "postHighscore":
                scores.Add(new Score { Game = game, Name = form["userID"], Difficulty = int.Parse(form["difficulty"]), Value = int.Parse(form["score"]) });
                return "ok";
            case "getHighscores":
                int difficulty = int.Parse(form["difficulty"]);
                return string.Concat(scores.Where(s => s.Game == game && s.Difficulty == difficulty).OrderByDescending(s => s.Value)
                    .Take(int.Parse(form["numScores"])).Select(s => s.Name + (char)2 + s.Value + (char)3));
        }
        return null;
    }
}
