/*
 * Drives a Scene with text commands and checks the audio and analytics lines it writes to its
 * output. The sound test follows the title music, the clicks and sounds of a grain deal, and
 * toggle music that alternates two clips until other music is played. The analytics test checks
 * that the session line comes first, then the investment, money event and wealth records with
 * their year and month.
 */
using Xunit;

public class SoundAndAnalyticsTests
{
    [Fact]
    public void MapMusicClicksMoneyAndMusicCalls() {
        using (var scene = new Scene()) {
            string output = scene.Run("wait 5");
            Assert.Contains("audio play background_1", output);
            MonthTests.GrainDeal(scene);
            Assert.Contains("audio play ambient_met_muziek\naudio play interface_click", scene.Output);
            Assert.Contains("audio play slider_04", scene.Output);
            Assert.Contains("audio play geld_bijstoppen_ok", scene.Output);
            SoundManager.Instance.PlayAmbientSound("background_1");
            SoundManager.Instance.PlayToggleMusic("background_1", "ambient_met_muziek", 0.5f);
            // Each direct call adds one line, so both start the same clip.
            Assert.EndsWith("audio play background_1\naudio play background_1\n", scene.Output);
            // The music clips last two seconds; every 1.5 seconds one of the two starts again.
            string toggled = scene.Run("wait 4.6");
            // Each line ends in a newline, so the piece count minus one is the number of plays:
            // restarts at 1.5, 3.0 and 4.5 seconds give three within 4.6.
            Assert.Equal(3, toggled.Split('\n').Length - 1);
            Assert.Contains("audio play ambient_met_muziek\n", toggled);
            Assert.Contains("audio play background_1\n", toggled);
            // Other music ends the alternating.
            SoundManager.Instance.PlayMusic("ambient_met_muziek", 2f);
            // A silent four-second wait shows no clip restarted after the switch.
            Assert.DoesNotContain("audio play", scene.Run("wait 4"));
        }
    }

    [Fact]
    public void AnalyticsLogSessionInvestmentWealthAndMoneyEvents() {
        using (var scene = new Scene()) {
            MonthTests.GrainDeal(scene);
            scene.PassMonth();
            // The session record precedes everything else written.
            Assert.StartsWith("analytics session\n", scene.Output);
            Assert.Contains("analytics Investering {\"Jaar\": \"1594\",\"Maand\": \"1\",\"Categorie\": \"Bulk\",\"Product\": \"Graan\",\"Type\": \"Nieuw\",\"Eigen_Inleg\": \"1000\",\"Vreemd_Vermogen\": \"0\",\"Aantal_Netwerkkaarten\": \"0\",\"Omlooptijd\": \"2\"", scene.Output);
            // The money event falls in month 2, one month after the investment.
            Assert.Contains("analytics MoneyEvent {\"Event\": \"geld_erfenis_oom\",\"Jaar\": \"1594\",\"Maand\": \"2\",\"Money\": \"250\"}", scene.Output);
            Assert.Contains("analytics Vermogen {\"Jaar\": \"1594\",\"Maand\": \"2\",\"Vermogen\": \"2250\"}", scene.Output);
        }
    }
}
