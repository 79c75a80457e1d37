/*
 * Drives the investment windows through scripted clicks and drags on a new game without the
 * tutorial, then checks the player's cash and debt and the fields of the card involved. Slide and
 * BulkDeal are internal so that other test classes can set up a deal with the same steps.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class InvestTests
{
    /// <summary>Drags the money slider's thumb to the window x given.</summary>
    internal static void Slide(Scene scene, float x) {
        Rect thumb = scene.Sprites("button_slider_investering").Single().Rect;
        // Grabs the thumb 23 pixels inside its top-left corner and drags it sideways, keeping the
        // same y. The invariant culture keeps decimal points as dots in the command, so 100.5 is
        // written as "100.5" and not as "100,5".
        scene.Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag {0} {1} {2} {1}", thumb.x + 23, thumb.y + 23, x));
    }

    /// <summary>On the map: a bulk deal in the good given with 1000 of own money and, if asked, the first creditor in hand.</summary>
    internal static void BulkDeal(Scene scene, int good, bool withCreditor = false) {
        scene.ClickSprite("button_investering0");
        scene.ClickSprite("investering0_" + good);
        Slide(scene, 651);
        // A fixed drag from 76,570 to 640,410 with a trailing 1, the same gesture the loan test
        // uses to put the first creditor into the deal.
        if (withCreditor) { scene.Run("drag 76 570 640 410 1"); }
        scene.ClickSprite("button_ja");
    }

    [Fact]
    public void InvestWithOwnMoneyAndACreditorsLoan() {
        using (var scene = new Scene()) {
            MapHaggleScreen screen = StartTests.NewGameWithoutTutorial(scene);
            Player player = GameManager.Instance.Player;
            NetworkCard grain = GameManager.Instance.GameCards[0], creditor = GameManager.Instance.GameCards[1];
            screen.UnlockCard(0, 1);
            scene.ClickSprite("button_investering0");
            scene.ClickSprite("investering0_0");
            // The slider, grabbed up to a thumb's size left of and above it, takes own money out
            // of the cash; cancel gives it back.
            Rect thumb = scene.Sprites("button_slider_investering").Single().Rect;
            // Starts 40 pixels left of and above the thumb's corner, outside the thumb's
            // rectangle, and still has to move the slider.
            scene.Run(string.Format("drag {0} {1} 651 {1}", thumb.x - 40, thumb.y - 40));
            // Sliding to x 651 puts in 1000 of the starting 2000, and that amount leaves the cash
            // at once.
            Assert.Equal(1000, grain.ownPay);
            Assert.Equal(1000, player.Wealth);
            scene.ClickSprite("button_cancel_invest");
            Assert.Equal(2000, player.Wealth);
            scene.ClickSprite("investering0_0");
            Slide(scene, 651);
            scene.Run("drag 76 570 640 410 1");
            int loan = creditor.OfferMoney;
            Assert.True(loan > 0);
            Assert.True(scene.Shows("2  months"));
            // The shown profit is the whole stake times the card's Profit as a percentage,
            // rounded; for example, a loan of 500 and a Profit of 20 give 1500 × 0.2 = 300, shown
            // as "f 300,-".
            Assert.True(scene.Shows(string.Format("f {0},-", Mathf.RoundToInt((1000 + loan) * grain.Profit * 0.01f))));
            scene.ClickSprite("button_ja");
            Assert.Contains(grain, player.CalenderInvestments);
            Assert.Equal(1000 + loan, grain.money);
            // Confirming moves both sums into the deal, but only the own money leaves the cash;
            // the loan is booked as debt.
            Assert.Equal(1000, player.Wealth);
            Assert.Equal(loan, player.Debt);
            Assert.Equal(new[] { creditor }, grain.loaners);
            Assert.True(scene.Shows(string.Format("f {0},-", loan)));
        }
    }

    [Fact]
    public void LuxuryDealOf1000OffersInsuranceOnNormal() {
        using (var scene = new Scene()) {
            MapHaggleScreen screen = StartTests.NewGameWithoutTutorial(scene);
            screen.UnlockInvestment(1, 4);
            scene.ClickSprite("button_investering1");
            scene.ClickSprite("investering1_4");
            Slide(scene, 651);
            scene.ClickSprite("button_ja");
            Assert.NotEmpty(scene.DismissCounsellor());
            Assert.True(scene.Shows("background_scherm_algemeen"));
            // The premium is the 1000 staked times the rate GetInsurance gives for this
            // investment, rounded, so a rate of 0.05 gives 50 and leaves 950 in cash.
            int premium = Mathf.RoundToInt(1000 * MarketManager.Instance.GetInsurance(1, 4));
            Assert.True(premium > 0);
            scene.ClickSprite("button_ja");
            Assert.True(GameManager.Instance.GameCards[13].Insured);
            Assert.Equal(1000 - premium, GameManager.Instance.Player.Wealth);
        }
    }

    [Fact]
    public void BuyAndSellShares() {
        using (var scene = new Scene()) {
            MapHaggleScreen screen = StartTests.NewGameWithoutTutorial(scene);
            screen.UnlockInvestment(2, 0);
            NetworkCard houses = GameManager.Instance.GameCards[18];
            // The share price is read before buying, so two buys at 300 each must leave 2000 − 600
            // = 1400.
            int share = houses.CurrentStockValue;
            scene.ClickSprite("button_investering2");
            scene.ClickSprite("investering2_0");
            scene.ClickSprite("button_koop_belegging");
            scene.ClickSprite("button_koop_belegging");
            Assert.Equal(2000 - 2 * share, GameManager.Instance.Player.Wealth);
            scene.ClickSprite("button_verkoop_belegging");
            Assert.True(scene.Shows("1"));
            scene.ClickSprite("button_ja");
            Assert.Equal(2000 - share, GameManager.Instance.Player.Wealth);
            // After selling one of the two shares, ownPay counts the one still held. TotalWealth
            // returns to 2000, so the held share counts at the price paid for it.
            Assert.Equal(1, houses.ownPay);
            Assert.Contains(houses, GameManager.Instance.Player.Investments);
            Assert.Equal(2000, GameManager.Instance.Player.TotalWealth);
        }
    }
}
