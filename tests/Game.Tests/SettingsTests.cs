/*
 * Walks the settings menu in a started game: turning sound off and back on, resuming, the
 * highscore list and leaving to the main menu, each from a fresh opening of the menu.
 */
using UnityEngine;
using Xunit;

public class SettingsTests
{
    [Fact]
    public void SettingsMenuResumesShowsHighscoresTogglesSoundAndLeaves() {
        using (var scene = new Scene()) {
            StartTests.NewGameWithoutTutorial(scene);
            // Sound off while the map's music still fades in pauses both tracks.
            scene.ClickSprite("button_instellingen");
            scene.Click("Sound off");
            // Both tracks are paused, in this order, as the printed audio calls show.
            Assert.Contains("audio pause ambient_met_muziek\naudio pause background_1\n", scene.Output);
            Assert.Equal(0, PlayerPrefs.GetInt("sound"));
            // With sound off, a click on the map and a second's wait start no audio.
            Assert.DoesNotContain("audio play", scene.Run("click 225 323", "wait 1"));
            scene.ClickSprite("button_instellingen");
            // The sound button at this spot turns sound back on and plays the ambient track again.
            Assert.Contains("audio play ambient_met_muziek", scene.Run("click 480 331"));
            Assert.Equal(1, PlayerPrefs.GetInt("sound"));

            scene.ClickSprite("button_instellingen");
            Assert.True(scene.Shows("Settings"));
            scene.Click("Resume");
            Assert.False(scene.Shows("Settings"));

            scene.ClickSprite("button_instellingen");
            scene.Click("HIGHSCORES");
            Assert.True(scene.Shows("background_scherm_algemeen") && scene.Shows("Anna"));
            // A click elsewhere closes the highscore list.
            scene.Run("click 100 100");
            Assert.False(scene.Shows("background_scherm_algemeen"));

            scene.ClickSprite("button_instellingen");
            scene.Click("Main menu");
            Assert.True(scene.Shows("Back to the main menu. Are you sure?"));
            scene.ClickSprite("button_ja");
            scene.Run("wait 2");
            Assert.True(scene.Shows("New game") && scene.Shows("Continue"));
        }
    }
}
