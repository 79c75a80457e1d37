/*
 * Plays a game to a state with a loan, an income edited in the overview, a share and more than a
 * year of market history. It then starts a fresh Scene on the same prefs file and continues the
 * saved game. State joins everything the save must keep into one string, so a single equality
 * compares the game before and after Continue.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveTests
{
    private static string State() {
        GameManager game = GameManager.Instance;
        Player player = game.Player;
        // Investments and network are sorted by name, so their order in the lists cannot affect
        // the comparison.
        return string.Join("\n",
            game.DateString, player.Name, player.GetDifficulty, player.Wealth, player.TotalWealth, player.Debt,
            string.Join(",", player.CalenderInvestments.OrderBy(c => c.ToString()).Select(c => c.ToString() + " " + c.money + "/" + c.ownPay + " in " + c.investTickStart + " trust " + c.InvestTrust)),
            string.Join(",", player.Investments), string.Join(",", player.Network.OrderBy(c => c.ToString())), string.Join(",", player.Creditors.Select(c => c + " due " + c.loanTickStart)),
            string.Join(",", MarketManager.Instance.GetHistory(0, 0)), string.Join(",", MarketManager.Instance.GetWorthHistory(0)), MarketManager.Instance.GetTime(1, 4),
            string.Join(",", EventManager.Instance.Events.Select(e => e.label)));
    }

    [Fact]
    public void ContinueRestoresTheSavedGame() {
        string prefs, saved;
        using (var scene = new Scene()) {
            // The temporary prefs path of the first scene, handed to the second scene so it reads
            // what this game saved.
            prefs = scene.Prefs;
            MapHaggleScreen screen = StartTests.NewGameWithoutTutorial(scene);
            screen.UnlockCard(0, 1);
            screen.UnlockInvestment(2, 0);
            InvestTests.BulkDeal(scene, 0);
            scene.ClickSprite("button_investering2");
            scene.ClickSprite("investering2_0");
            scene.ClickSprite("button_koop_belegging");
            scene.ClickSprite("button_ja");
            // Thirteen months pass, past the first year-end, before the next month stops at its
            // overview.
            for (int month = 0; month < 13; month++) { scene.PassMonth(); }
            // The loan is taken in the last review, when the wealth is no longer the start's.
            scene.PassMonth(false);
            scene.ClickSprite("mini_investering0_0");
            // The same drag the tutorial uses to put a creditor onto an income.
            scene.Run("drag 76 570 640 410 1");
            scene.ClickSprite("button_ja");
            scene.ClickSprite("button_ja");
            saved = State();
        }
        using (var scene = new Scene(prefs)) {
            scene.Run("wait 5");
            scene.Click("Continue");
            scene.Run("wait 2");
            Assert.Equal(saved, State());
            // The restored figures must also be drawn on screen, not only held in the model.
            Assert.True(scene.Shows(GameManager.Instance.DateString) && scene.Shows(string.Format("f {0},-", GameManager.Instance.Player.Wealth)) && scene.Shows(string.Format("f {0},-", GameManager.Instance.Player.Debt)));
        }
    }
}
