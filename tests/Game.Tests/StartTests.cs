/*
 * Title-screen and start-up tests, plus two shared helpers that click through to a running game.
 * NewGame waits out the logos, enters a name, confirms and picks a difficulty.
 * NewGameWithoutTutorial first gives the scene a saved name, so the player counts as returning and
 * is asked about the tutorial. The other tests cover the logo order, when Continue appears,
 * language switching, the name and difficulty dialogs, letterboxed scaling and click mapping,
 * screen shake, the events timeline, and the effect classes with their callbacks. Prefs files hold
 * one tab-separated type, key and value per line.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
    /// <summary>From the title screen: a new game as the named player on the difficulty given.</summary>
    internal static void NewGame(Scene scene, string name = "Anna", string difficulty = "Normal") {
        scene.Run("wait 5");
        scene.ClickSprite("button_groot");
        scene.Run("type " + name);
        scene.ClickSprite("button_ja");
        scene.Click(difficulty);
        scene.Run("wait 2");
    }

    /// <summary>A returning player's new game that skips the tutorial; the scene's prefs get a saved name first.</summary>
    internal static MapHaggleScreen NewGameWithoutTutorial(Scene scene, string difficulty = "Normal") {
        // The name is written to both the prefs file and the live PlayerPrefs, so both hold it
        // before the game starts.
        File.WriteAllText(scene.Prefs, "string\tname\tBob\n");
        PlayerPrefs.SetString("name", "Bob");
        NewGame(scene, "Anna", difficulty);
        // This yes answers the skip-tutorial question that a returning player gets.
        scene.ClickSprite("button_ja");
        return ScreenManager.Instance.GetScreen<MapHaggleScreen>();
    }

    [Fact]
    public void StartShowsLogosThenTitleWithMusic() {
        using (var scene = new Scene()) {
            scene.Run("wait 1");
            Assert.Equal("logo_0", scene.Draws.Single().Texture);
            scene.Run("wait 2");
            Assert.Equal("logo_1", scene.Draws.Single().Texture);
            string output = scene.Run("wait 2");
            Assert.Contains("audio play background_1", output);
            Assert.True(scene.Shows("titel_en") && scene.Shows("button_taal_nl") && scene.Shows("New game"));
            Assert.False(scene.Shows("Continue"));
        }
    }

    [Fact]
    public void ContinueOnlyForASavedUnfinishedGame() {
        // A temp file lets the saved prefs carry over into a second Scene.
        string prefs = Path.GetTempFileName();
        File.WriteAllText(prefs, "string\tname\tAnna\n");
        using (var scene = new Scene(prefs)) {
            scene.Run("wait 5");
            Assert.True(scene.Shows("Continue"));
        }
        // Marking the game completed removes Continue even though a name is still saved.
        File.AppendAllText(prefs, "int\tcompleted\t1\n");
        using (var scene = new Scene(prefs)) {
            scene.Run("wait 5");
            Assert.False(scene.Shows("Continue"));
        }
    }

    [Fact]
    public void FlagSwitchesLanguageAndIsRemembered() {
        using (var scene = new Scene()) {
            scene.Run("wait 5");
            scene.ClickSprite("button_taal_nl");
            Assert.True(scene.Shows("Nieuw spel") && scene.Shows("titel_nl") && scene.Shows("button_taal_uk"));
            // The good names follow the chosen language as well as the on-screen texts.
            Assert.Equal("Graan", NetworkCard.GOOD_NAMES[0][0]);
            Assert.Equal("nl-NL", PlayerPrefs.GetString("language"));
            scene.ClickSprite("button_taal_uk");
            Assert.True(scene.Shows("New game") && scene.Shows("titel_en"));
            Assert.Equal("Grain", NetworkCard.GOOD_NAMES[0][0]);
        }
        // The second argument is a Dutch locale, so the game starts in Dutch: the difficulty is
        // clicked as "Normaal" and the date shows as "jan 1594", where the English start at the
        // later check shows "Jan 1594".
        using (var scene = new Scene(null, "nl_NL.UTF-8")) {
            StartTests.NewGame(scene, "Anna", "Normaal");
            Assert.True(scene.Shows("jan 1594"), string.Join("\n", scene.Texts));
        }
    }

    [Fact]
    public void NewGameAsksNameAndDifficulty() {
        string prefs = Path.GetTempFileName();
        File.WriteAllText(prefs, "string\tname\tBob\n");
        using (var scene = new Scene(prefs)) {
            scene.Run("wait 5");
            scene.Click("New game");
            // No cancels the name dialog, so no prompt stays on screen.
            scene.ClickSprite("button_nee");
            Assert.False(scene.Shows("Enter your name"));
            scene.Click("New game");
            // An empty name is not accepted; the prompt is still shown after yes.
            scene.Run("type");
            scene.ClickSprite("button_ja");
            Assert.True(scene.Shows("Enter your name"));
            scene.Run("type Anna");
            scene.ClickSprite("button_ja");
            scene.Click("Easy");
            scene.Run("wait 2");
            // A returning player is asked whether to skip the tutorial; yes skips it.
            Assert.True(scene.Shows("Skip the tutorial?"), string.Join("\n", scene.Texts));
            scene.ClickSprite("button_ja");
            Assert.True(scene.Shows("Jan 1594") && scene.Shows("f 2000,-"));
            Assert.False(TutorialManager.Instance.IsActive);
            Assert.Equal(Difficulty.Easy, GameManager.Instance.Player.GetDifficulty);
            Assert.Equal("Anna", GameManager.Instance.Player.Name);
        }
    }

    [Fact]
    public void ScreenScalesLetterboxesAndMapsClicksBack() {
        using (var scene = new Scene()) {
            scene.Run("wait 5", "resize 1920 1080", "frames 1");
            // 1920x1080 scales the 960x640 design by 1.6875 with 150 pixels of bars left and right.
            DrawItem button = scene.Sprites("button_groot").Single();
            // 1080 / 640 gives a scale of 1.6875; the 960 design width becomes 1620, leaving (1920
            // − 1620) / 2 = 150 per side, so the button's x is 150 + 175 × 1.6875 = 445.3125.
            Assert.Equal(new Rect(150 + 175 * 1.6875f, 534 * 1.6875f, 246 * 1.6875f, 56 * 1.6875f).ToString(), button.Rect.ToString());
            // The flag is anchored to the left edge, so it moves into the bar.
            Assert.Equal(10 * 1.6875f, scene.Sprites("button_taal_nl").Single().Rect.x, 1);
            // Clicking the drawn rect must reach the button, so window positions map back to
            // design coordinates.
            scene.Click(button.Rect);
            Assert.True(scene.Shows("Enter your name"));
            scene.Run("resize 640 960", "frames 1");
            // A tall window scales by 2/3 with bars above and below.
            Assert.Equal(new Rect(175 * 2 / 3f, 480 - 213.333f + 534 * 2 / 3f, 246 * 2 / 3f, 56 * 2 / 3f).ToString(), scene.Sprites("button_groot").Single().Rect.ToString());
        }
    }

    [Fact]
    public void ShakeMovesTheScreenAndSettles() {
        using (var scene = new Scene()) {
            scene.Run("wait 5");
            Rect still = scene.Sprites("button_groot").Single().Rect;
            ScreenManager.Instance.ShakeScreen(0.5f, 10f);
            scene.Run("frames 2");
            // Two frames into the shake the button has moved away from where it was.
            Assert.NotEqual(still.ToString(), scene.Sprites("button_groot").Single().Rect.ToString());
            scene.Run("wait 1");
            // After a second the button is back exactly where it started.
            Assert.Equal(still.ToString(), scene.Sprites("button_groot").Single().Rect.ToString());
        }
    }

    [Fact]
    public void EventsTimelineDrawsEveryEvent() {
        using (var scene = new Scene()) {
            NewGame(scene);
            // Adding the EventUtility component draws one label per event.
            scene.Run("add EventUtility", "frames 1");
            foreach (Event e in EventManager.Instance.Events) {
                Assert.Contains(e.label, scene.Texts);
            }
            // Each event also draws a two-pixel-high line with texture "-".
            Assert.Equal(EventManager.Instance.Events.Count, scene.Draws.Count(d => d.Texture == "-" && d.Rect.height == 2));
        }
    }

    [Fact]
    public void EffectsChangeTheirTargetAndCallBackOnce() {
        using (var scene = new Scene()) {
            scene.Run("frames 1");
            var moved = new GUIWrapper("button_ja.png");
            var faded = new GUIWrapper("button_nee.png");
            var popped = new GUIWrapper("button_groot.png");
            var dropped = new GUIWrapper("banner_groot.png");
            int calls = 0;
            // Every effect takes the same callback, so calls counts finished effects: two in the
            // collection, two in the sequence, and one each for pop-up and pop-down, six in all.
            IEffect.EffectCallback done = () => calls++;
            // A collection ends when all its effects end in the same frame, so they share a time.
            EffectManager.Instance.AddEffect(new EffectCollection(
                new MoveEffect<GUIWrapper>(moved, new Vector2(100, 50), 0.5f, done),
                new FadeEffect<GUIWrapper>(faded, 0f, 0.5f, done)));
            EffectManager.Instance.AddEffect(new EffectSequence(new WaitEffect(0.2f, done), new ScaleEffect<GUIWrapper>(moved, new Vector2(2, 2), 0.3f, done)));
            EffectManager.Instance.AddEffect(EffectSequence.CreatePopUp(popped, done));
            EffectManager.Instance.AddEffect(EffectSequence.CreatePopDown(dropped, done));
            scene.Run("wait 0.1");
            // At 0.1 s the pop-up is still growing above scale 1.
            Assert.InRange(popped.Scale.x, 1.01f, 1.1f);
            scene.Run("wait 0.15");
            // At 0.25 s the half-second move is part way; the wide ranges allow for easing.
            Assert.InRange(moved.Position.x, 20, 80);
            Assert.InRange(faded.Colour.a, 0.2f, 0.8f);
            // Only the 0.2 s wait has ended by 0.25 s.
            Assert.Equal(1, calls);
            scene.Run("wait 1");
            Assert.Equal(new Vector2(100, 50), moved.Position);
            Assert.Equal(0f, faded.Colour.a);
            Assert.Equal(new Vector2(2, 2), moved.Scale);
            // The pop-up settles back at scale 1.
            Assert.Equal(Vector2.one, popped.Scale);
            // The pop-down ends at scale 0.001, checked to four decimal places.
            Assert.Equal(0.001f, dropped.Scale.x, 4);
            Assert.Equal(6, calls);
        }
    }
}
