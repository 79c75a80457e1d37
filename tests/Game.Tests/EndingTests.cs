using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class EndingTests : IDisposable
{
    private readonly HttpListener server;
    private readonly string url;

    /// <summary>Starts the highscore server stand-in on a free loopback port.</summary>
    public EndingTests() {
        // Listening on port 0 lets the operating system choose a free port; the probe is stopped
        // at once so that the server can bind that same port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server = HighscoreServer.Start(port);
        url = "http://127.0.0.1:" + port + "/ScoreEngine/highscores.php";
    }

    /// <summary>
    /// xUnit builds a new instance for every test, so every test has its own server and an empty
    /// score list.
    /// </summary>
    public void Dispose() { server.Close(); }

    /// <summary>
    /// Posts the same form fields the game's score post uses, bypassing the game, and throws unless
    /// the status is a success.
    /// </summary>
    private void Post(string name, int difficulty, int score) {
        using (var client = new HttpClient()) {
            client.PostAsync(url, new FormUrlEncodedContent(new Dictionary<string, string> {
                ["cmd"] = "postHighscore", ["game"] = "goudeneeuw", ["userID"] = name, ["difficulty"] = difficulty.ToString(), ["score"] = score.ToString() })).Result.EnsureSuccessStatusCode();
        }
    }

    /// <summary>A game saved at its start, moved on to November 1611 with the cash given.</summary>
    private string SavedGameInNovember1611(int wealth) {
        string prefs;
        // The scene is disposed before its prefs file is read and rewritten, and a later Scene is
        // opened on the edited file.
        using (var scene = new Scene(null, "en_US.UTF-8", url)) {
            StartTests.NewGameWithoutTutorial(scene);
            prefs = scene.Prefs;
        }
        // Each Replace matches a whole line with its tab separators and newline, so a save written
        // in any other form is left unchanged; a wealth of 100 gives the line
        // "int\twealth\t100\n".
        File.WriteAllText(prefs, File.ReadAllText(prefs).Replace("int\ttickcount\t0\n", "int\ttickcount\t214\n").Replace("int\twealth\t2000\n", "int\twealth\t" + wealth + "\n"));
        return prefs;
    }

    /// <summary>Continues the saved game and passes the month until the counsellor says the text given.</summary>
    private static void PassTheLastMonth(Scene scene, string until) {
        scene.Run("wait 5");
        scene.Click("Continue");
        scene.Run("wait 2");
        scene.Click(new Rect(860, 112, 74, 60));
        // Waits at most 100 steps of 0.2 seconds, dismissing every other counsellor message on the
        // way; if the line never comes, the assertion after the loop fails.
        for (int i = 0; i < 100 && scene.Counsellor != until; i++) {
            scene.Run("wait 0.2");
            if (scene.Counsellor != null && scene.Counsellor != until) { scene.DismissCounsellor(1); }
        }
        Assert.Equal(until, scene.Counsellor);
    }

    [Fact]
    public void December1611EndsTheCareerAndPostsTheScore() {
        using (var scene = new Scene(SavedGameInNovember1611(2000), "en_US.UTF-8", url)) {
            PassTheLastMonth(scene, "It is the end of 1611 and time to retire. Let's look back at your career as a merchant.");
            scene.DismissCounsellor();
            Assert.True(scene.Shows("Career path") && scene.Shows("popup_loopbaan"));
            scene.ClickSprite("button_skip_tekst");
            Assert.True(scene.Shows("Trades unlocked     1/27"));
            Assert.Equal(Color.white.ToString(), scene.Sprites("trade_product0_0").Single().Colour.ToString());
            Assert.Equal("Greyscale", scene.Sprites("trade_product0_1").Single().Material);
            scene.ClickSprite("button_skip_tekst");
            int score = GameManager.Instance.Player.TotalWealth;
            // Takes the texts drawn between y 200 and 420, top to bottom: rank "1", then the name
            // and the score, written as "f" + score + ",-", so 2000 gives "f2000,-"; the name and
            // score pair appears twice.
            Assert.Equal(new[] { "1", "Anna", "f" + score + ",-", "Anna", "f" + score + ",-" }, scene.Draws.Where(d => d.Text != null && d.Rect.y > 200 && d.Rect.y < 420).OrderBy(d => d.Rect.y).Select(d => d.Text));
            scene.ClickSprite("button_skip_tekst");
            Assert.True(scene.Shows("background_statusscherm"));
            scene.ClickSprite("button_skip_tekst");
            Assert.Equal("Thank you for playing!", scene.Counsellor);
            // A click at window point 323,602 must report an open-url command in the text that Run
            // returns.
            Assert.Contains("open-url http://www.haggle-game.example/", scene.Run("click 323 602"));
            scene.DismissCounsellor();
            scene.Run("wait 2");
            Assert.True(scene.Shows("New game"));
            // Once the career has ended, the title screen offers no Continue.
            Assert.False(scene.Shows("Continue"));
            // A new game opens on the plain map, not on the last game's month overview.
            StartTests.NewGame(scene, "Anna", "Easy");
            scene.ClickSprite("button_ja");
            Assert.True(scene.Shows("Jan 1594"));
            Assert.False(scene.Shows("scherm_maand_overzicht"));
        }
    }

    [Fact]
    public void BankruptcyEndsTheGameWithoutAScore() {
        using (var scene = new Scene(SavedGameInNovember1611(100), "en_US.UTF-8", url)) {
            PassTheLastMonth(scene, "You are bankrupt! Your debts are greater than everything you own. Your career as a merchant ends here.");
            scene.DismissCounsellor();
            scene.ClickSprite("button_skip_tekst");
            scene.ClickSprite("button_skip_tekst");
            Assert.True(scene.Shows("HIGHSCORES"));
            // No rank "1" is drawn, so the bankrupt career posted no score to this test's empty
            // server.
            Assert.DoesNotContain("1", scene.Texts);
        }
    }

    /// <summary>The names in the highscore window, top to bottom.</summary>
    private static IEnumerable<string> Names(Scene scene) {
        // Names are the texts drawn at exactly x 378 below y 200; any change to the window's
        // layout breaks this filter.
        return scene.Draws.Where(d => d.Text != null && d.Rect.x == 378 && d.Rect.y > 200).OrderBy(d => d.Rect.y).Select(d => d.Text);
    }

    [Fact]
    public void HighscoresListTheTopFivePerDifficulty() {
        // Posts seven scores on difficulty 1, from 1000 up to 7000, and one on difficulty 2. The
        // window lists only the top five, highest first, followed by Anna, and Hard shows the
        // difficulty 2 entry.
        for (int i = 1; i <= 7; i++) { Post("Koopman" + i, 1, i * 1000); }
        Post("Reder", 2, 50000);
        using (var scene = new Scene(null, "en_US.UTF-8", url)) {
            StartTests.NewGameWithoutTutorial(scene);
            scene.ClickSprite("button_instellingen");
            scene.Click("HIGHSCORES");
            Assert.Equal(new[] { "Koopman7", "Koopman6", "Koopman5", "Koopman4", "Koopman3", "Anna" }, Names(scene));
            scene.Click("Hard");
            Assert.Equal(new[] { "Reder" }, Names(scene));
            scene.Run("click 100 100");
            Assert.False(scene.Shows("HIGHSCORES"));
            // With no server the window stays empty.
            server.Stop();
            scene.ClickSprite("button_instellingen");
            scene.Click("HIGHSCORES");
            Assert.Equal(new[] { "Anna" }, Names(scene));
        }
    }
}
