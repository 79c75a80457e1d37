/*
 * Drives whole months of a started game through the Scene helper and checks what each turn does to
 * cash, the market, trust and the counsellor's messages. GrainDeal is the shared start: a new game
 * with one bulk deal, after which the player holds 1000 in cash. The tests read the GameManager
 * and MarketManager singletons directly between PassMonth calls, so each assert depends on where
 * in the turn it sits. PassMonth(false) leaves the monthly overview open, which is where payouts
 * and repayments are checked before the overview is closed with button_ja.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MonthTests
{
    /// <summary>A new game on the difficulty given with 1000 of own money in grain, which pays out every two months.</summary>
    internal static MapHaggleScreen GrainDeal(Scene scene, string difficulty = "Normal") {
        MapHaggleScreen screen = StartTests.NewGameWithoutTutorial(scene, difficulty);
        InvestTests.BulkDeal(scene, 0);
        return screen;
    }

    [Fact]
    public void PassingMonthsRollsTheMarketFiresEventsAndPaysIncomes() {
        using (var scene = new Scene()) {
            GrainDeal(scene);
            Player player = GameManager.Instance.Player;
            NetworkCard grain = GameManager.Instance.GameCards[0];
            // Snapshot of the first market history before the turn, compared after it to prove the
            // history moved exactly one place.
            float[] history = MarketManager.Instance.GetHistory(0, 0).ToArray();
            // January to February: the market rolls and the inheritance is paid when its message is dismissed.
            scene.Click(new Rect(860, 112, 74, 60));
            // Clicks the same rect that PassMonth clicks. The wait lets the turn reach the
            // inheritance message, whose money is added only when the message is dismissed: 1000
            // before, 1250 after.
            scene.Run("wait 2");
            Assert.Equal("Your uncle in Antwerp has died and left you 250 guilders. May he rest in peace.", scene.Counsellor);
            Assert.Equal(1000, player.Wealth);
            scene.DismissCounsellor();
            Assert.Equal(1250, player.Wealth);
            scene.PassMonth();
            Assert.True(scene.Shows("Feb 1594"));
            // Old [a,b,c,d,e] must become [b,c,d,e,new]: the oldest value drops off the front and
            // the new roll is appended. The assert can only pass if the history holds five values.
            Assert.Equal(history.Skip(1), MarketManager.Instance.GetHistory(0, 0).Take(4));
            // February to March: the grain pays out, its seller trusts the player more, and the
            // overview's profit agrees with the cash.
            scene.PassMonth(false);
            // PayOff is read after the turn, so it is the amount just paid into cash on top of the
            // 1250.
            int payoff = grain.PayOff;
            Assert.True(payoff > 0);
            Assert.Equal(1250 + payoff, player.Wealth);
            Assert.Equal(40, grain.InvestTrust);
            Assert.True(scene.Shows(string.Format("f {0},-", payoff)));
            Assert.True(scene.Shows(string.Format("f {0},-", grain.ExpectedPayOff)), "the forecast shows the next payout");
            scene.ClickSprite("button_ja");
            Assert.True(scene.Shows("Mar 1594"));
            // The payout restarts the grain's term, which is now counted from tick 2.
            Assert.Equal(2, grain.investTickStart);
        }
    }

    [Theory]
    [InlineData("Easy")]
    [InlineData("Normal")]
    public void IncomeTaxInMayAndYearCostsInDecember(string difficulty) {
        using (var scene = new Scene()) {
            GrainDeal(scene, difficulty);
            NetworkCard grain = GameManager.Instance.GameCards[0];
            int income = 0;
            var said = new Dictionary<int, List<string>>();
            // Months 2 to 12 of the first year; each PassMonth must move the calendar on by
            // exactly one month.
            for (int month = 2; month <= 12; month++) {
                said[month] = scene.PassMonth();
                Assert.Equal(month, GameManager.Instance.Date.Month);
                // The grain pays in months 3 and 5, so both payouts are in by the time May's tax
                // is charged. For example, payouts of 100 and 120 give a tax of round(220 × 0.06)
                // = 13.
                if (month == 3 || month == 5) { income += grain.PayOff; }
            }
            string tax = string.Format("You pay f {0},- tax on this year's trade income.", Mathf.RoundToInt(income * 0.06f));
            string status = "The year is over. You pay f 10,- in business costs for your house and status.";
            // Easy skips the income tax and the status costs, while the household costs in the
            // assert below come on both difficulties.
            Assert.Equal(difficulty == "Normal", said[5].Contains(tax));
            Assert.Equal(difficulty == "Normal", said[12].Contains(status));
            Assert.Contains("The year is over. Rent, bread and peat for your household have cost you 100 guilders.", said[12]);
            // No message mentioning tax may appear in any month but May.
            Assert.DoesNotContain(said.Where(m => m.Key != 5).SelectMany(m => m.Value), m => m.Contains("tax"));
        }
    }

    [Fact]
    public void LoanDueIsRepaidOrLowersTrustUntilTheCreditorIsLost() {
        using (var scene = new Scene()) {
            MapHaggleScreen screen = StartTests.NewGameWithoutTutorial(scene);
            Player player = GameManager.Instance.Player;
            // Copper pays out every five months, the salt trader's loan falls due every four.
            NetworkCard copper = GameManager.Instance.GameCards[6], creditor = GameManager.Instance.GameCards[1];
            screen.UnlockInvestment(0, 6);
            screen.UnlockCard(0, 1);
            InvestTests.BulkDeal(scene, 6, true);
            // With the loan due every four months, the repayments fall in month 5, month 9 and the
            // next January (month 13).
            for (int month = 2; month < 5; month++) { scene.PassMonth(); }
            // Both values are read before the due month, so the drop in wealth can be matched
            // against the expected repayment.
            int cash = player.Wealth, interest = creditor.ExpectedPayBack;
            scene.PassMonth(false);
            Assert.Equal(cash - interest, player.Wealth);
            Assert.True(scene.Shows(string.Format("f {0},-", interest)));
            scene.ClickSprite("button_ja");
            Assert.Equal(30, creditor.LoanTrust);
            List<string> said = new List<string>();
            for (int month = 6; month <= 8; month++) { scene.PassMonth(); }
            // Adding minus the wealth leaves exactly 0 cash, so the month-9 repayment cannot be
            // paid.
            player.EditWealth(-player.Wealth);
            said = scene.PassMonth();
            Assert.Contains("You did not have enough cash to repay this creditor on time. His trust in you has dropped.", said);
            // One missed payment takes the trust from 30 to 0, yet the creditor still backs the
            // copper deal.
            Assert.Equal(0, creditor.LoanTrust);
            Assert.Contains(creditor, copper.loaners);
            for (int month = 10; month <= 12; month++) { scene.PassMonth(); }
            player.EditWealth(-player.Wealth);
            // A second missed payment ends the loan: the creditor leaves the deal and the player's
            // creditors, and the debt drops to 0.
            said = scene.PassMonth();
            Assert.Contains("You failed to repay this creditor too often. He has lost all trust in you and will never lend you money again.", said);
            Assert.DoesNotContain(creditor, copper.loaners);
            Assert.DoesNotContain(creditor, player.Creditors);
            Assert.Equal(0f, player.Debt);
        }
    }

    [Fact]
    public void IncomeEditedFromTheReview() {
        using (var scene = new Scene()) {
            GrainDeal(scene);
            Player player = GameManager.Instance.Player;
            NetworkCard grain = GameManager.Instance.GameCards[0];
            scene.PassMonth();
            scene.PassMonth(false);
            scene.ClickSprite("mini_investering0_0");
            Assert.True(scene.Shows("investeringscherm"));
            // Moving money between cash and the investment must leave this sum unchanged.
            int total = player.Wealth + grain.ownPay;
            // The slider drag to x 560 must leave between 300 and 500 in the grain, and all of it
            // must be the player's own money.
            InvestTests.Slide(scene, 560);
            scene.ClickSprite("button_ja");
            Assert.InRange(grain.ownPay, 300, 500);
            Assert.Equal(grain.ownPay, grain.money);
            Assert.Equal(total, player.Wealth + grain.ownPay);
            Assert.True(scene.Shows("scherm_maand_overzicht"));
            scene.ClickSprite("button_ja");
            Assert.True(scene.Shows("Mar 1594") && scene.Shows(string.Format("f {0},-", player.Wealth)));
        }
    }
}
