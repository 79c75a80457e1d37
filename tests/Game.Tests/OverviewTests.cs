/*
 * Opens each overview screen from its button in one game and checks the counsellor's help on the
 * first visit, the actions on running investments, and the figures the status and cash-flow
 * screens show. The steps build on each other: the share of the houses bought first is bought
 * again, sold, and then cleared from the list before the grain deal is cancelled.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class OverviewTests
{
    [Fact]
    public void OverviewsOpenFromTheirButtonsWithHelpOnce() {
        using (var scene = new Scene()) {
            MapHaggleScreen screen = StartTests.NewGameWithoutTutorial(scene);
            Player player = GameManager.Instance.Player;
            screen.UnlockCard(0, 1);
            screen.UnlockInvestment(2, 0);
            scene.ClickSprite("button_investering2");
            scene.ClickSprite("investering2_0");
            scene.ClickSprite("button_koop_belegging");
            scene.ClickSprite("button_ja");
            // Grain gets half of the 1600 the share left: 800.
            InvestTests.BulkDeal(scene, 0);
            // Card 18 is the houses at colour 2, good 0, whose share was bought above.
            NetworkCard houses = GameManager.Instance.GameCards[18];
            // Cash after both deals; every later wealth assert is measured from it.
            int cash = player.Wealth;

            // Running investments: help the first time, inspect, buy and sell shares, cancel grain with the confirm.
            scene.ClickSprite("button_lopende_investeringen");
            Assert.StartsWith("Here are your running investments.", scene.DismissCounsellor().Single());
            Assert.True(scene.Shows("Investments"));
            scene.Click(scene.Sprites("investering2_0").Last().Rect);
            scene.ClickSprite("button_koop_belegging");
            // A second share is bought, so the player now holds 2.
            Assert.Equal(2, houses.ownPay);
            Assert.Equal(cash - houses.CurrentStockValue, player.Wealth);
            scene.ClickSprite("button_verkoop_belegging");
            // Two sales clear both shares, so wealth goes from cash minus one share's value to
            // cash plus one share's value.
            scene.ClickSprite("button_verkoop_belegging");
            Assert.Equal(cash + houses.CurrentStockValue, player.Wealth);
            // Tapping grain, right of the emptied shares, drops the shares from the list and inspects grain.
            scene.Click(scene.Sprites("investering0_0").Last().Rect);
            Assert.DoesNotContain(houses, player.CalenderInvestments);
            scene.ClickSprite("button_cancel_invest");
            Assert.True(scene.Shows("background_invulscherm"));
            scene.ClickSprite("button_ja");
            Assert.DoesNotContain(GameManager.Instance.GameCards[0], player.CalenderInvestments);
            // Cancelling the grain returns 720 of the 800 put into it.
            Assert.Equal(cash + houses.CurrentStockValue + 720, player.Wealth);
            // The list is closed and opened again: its help must not come back on a later opening.
            scene.ClickSprite("button_lopende_investeringen");
            scene.ClickSprite("button_lopende_investeringen");
            Assert.Null(scene.Counsellor);
            scene.ClickSprite("button_lopende_investeringen");

            // Creditors: inspect the salt trader.
            scene.ClickSprite("button_crediteurenscherm");
            Assert.StartsWith("These are your creditors.", scene.DismissCounsellor().Single());
            scene.ClickSprite("crediteur0_1");
            Assert.True(scene.Shows(GameManager.Instance.GameCards[1].name) && scene.Shows("popupscreen_medium"));

            // Status and its cost overview.
            scene.ClickSprite("button_investeringscherm");
            Assert.StartsWith("This is your home.", scene.DismissCounsellor().Single());
            Assert.True(scene.Shows("background_statusscherm") && scene.Shows("bedrijfskosten0_0"));
            scene.Click("Cost overview");
            // Status costs start at f 10 a year, the same amount December charges in the month
            // tests.
            Assert.True(scene.Shows("Total costs") && scene.Shows("f 10,-"));

            // Cash flow.
            scene.ClickSprite("button_kas_stroom");
            Assert.StartsWith("This is your cash flow:", scene.DismissCounsellor().Single());
            // The cash-flow figures are drawn with no space after the f, unlike the other screens.
            Assert.True(scene.Shows("Cash flow") && scene.Shows(string.Format("f{0},-", player.Wealth)) && scene.Shows(string.Format("f{0},-", player.TotalWealth)));
        }
    }
}
