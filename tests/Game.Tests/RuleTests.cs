/*
 * Checks single game rules by calling model code directly instead of playing the map. It covers
 * how a good's profit bonus and worth roll month by month, whether the market survives a save and
 * load, when trust turns a trader into a creditor, how events and unlocks are gated by date,
 * difficulty and investments, the income-tax brackets, and the December status change. Most tests
 * start from GameManager.Instance.Init() or a new game in a Scene and work on the singletons it
 * builds; the tax test alone uses a bare Player.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

public class RuleTests
{
    /// <summary>A good whose yearly milestones roll a fixed profit and hold the worth given.</summary>
    private static Good FixedGood(params int[] worthPerYear) {
        Good good = new Good();
        // Profit, min and max are all 5, so the rolled profit has no range; the base profit in the
        // test below comes out as 5, and 8 after the +3.
        for (int i = 0; i < good.milestones.Length; i++) {
            good.milestones[i].profit = good.milestones[i].min = good.milestones[i].max = 5;
            // Years past the end of the list repeat its last value: FixedGood(120, 150) gives 120
            // for the first milestone and 150 for every later one.
            good.milestones[i].worth = worthPerYear[Mathf.Min(i, worthPerYear.Length - 1)];
        }
        return good;
    }

    private static void NextMonth(params Good[] goods) {
        GameManager.Instance.PassTime();
        // A good whose oldest worth is nonzero is updated as a share; grain's worth history stays
        // at zeros.
        foreach (Good good in goods) { good.UpdateProfit(good.worthHistory[0] != 0); }
    }

    [Fact]
    public void GoodBonusRunsOutBaseProfitStaysHistoriesShiftAndOnlySharesHaveWorth() {
        using (var scene = new Scene()) {
            GameManager.Instance.Init();
            Good grain = FixedGood(120, 150), houses = FixedGood(120, 150);
            grain.Init(false);
            houses.Init(true);
            grain.baseProfit += 3;
            grain.BonusProfit = 10;
            // Six months of bonus: it is still 10 after five passes and gone after the sixth.
            grain.bonusProfitTime = 6;
            for (int month = 1; month <= 5; month++) { NextMonth(grain, houses); }
            Assert.Equal(10f, grain.BonusProfit);
            NextMonth(grain, houses);
            Assert.Equal(0f, grain.BonusProfit);
            Assert.Equal(8f, grain.CurrentProfit);
            // The history holds only the base profit: five 8s, although the bonus of 10 was on for
            // five of these months.
            Assert.Equal(new float[] { 8, 8, 8, 8, 8 }, grain.history);
            Assert.Equal(new float[] { 0, 0, 0, 0 }, grain.worthHistory);
            Assert.Equal(new float[] { 120, 120, 120, 120 }, houses.worthHistory);
            // Eight more passes take the clock into the second year, when the milestone worth
            // changes from 120 to 150.
            for (int month = 7; month <= 14; month++) { NextMonth(grain, houses); }
            // From 1595 the houses are worth the second year's value, newest last; grain has none.
            Assert.Equal(new float[] { 120, 150, 150, 150 }, houses.worthHistory);
            Assert.Equal(150f, houses.currentWorth);
            Assert.Equal(150f, houses.highestWorth);
            Assert.Equal(0f, grain.currentWorth);
        }
    }

    [Fact]
    public void MarketSavedThenLoadedIsTheSameMarket() {
        using (var scene = new Scene()) {
            GameManager.Instance.Init();
            MarketManager market = MarketManager.Instance;
            market.EditProfit(1, 4, 12);
            market.EditTime(0, 0, 3);
            for (int month = 0; month < 14; month++) { GameManager.Instance.PassTime(); market.PassTime(); }
            // Serialises all 27 market slots (three colours of nine goods, colour i / 9 and good i
            // % 9) plus the nine worth histories, so any change in the market changes this string.
            System.Func<string> state = () => string.Join(";", Enumerable.Range(0, 27).Select(i => string.Join(",", market.GetHistory(i / 9, i % 9))
                + "|" + market.GetProfit(i / 9, i % 9) + "|" + market.GetTime(i / 9, i % 9) + "|" + market.GetBonusProfit(i / 9, i % 9) + "|" + market.GetInsurance(i / 9, i % 9))
                + string.Join(",", Enumerable.Range(0, 9).Select(g => string.Join(",", market.GetWorthHistory(g)) + "|" + market.GetWorth(g))));
            string saved = state();
            market.Save();
            // One more pass changes the market, so an equal string after Load proves the saved
            // state was restored.
            market.PassTime();
            Assert.NotEqual(saved, state());
            market.Load();
            Assert.Equal(saved, state());
        }
    }

    [Fact]
    public void FullTrustMakesTheTraderACreditorOnce() {
        using (var scene = new Scene()) {
            MapHaggleScreen screen = StartTests.NewGameWithoutTutorial(scene);
            NetworkCard herring = GameManager.Instance.GameCards[3];
            // Two raises are not enough; four bring the trust to 100 and add the trader to the
            // network.
            herring.IncreaseInvestTrust();
            herring.IncreaseInvestTrust();
            Assert.DoesNotContain(herring, GameManager.Instance.Player.Network);
            herring.IncreaseInvestTrust();
            herring.IncreaseInvestTrust();
            Assert.Equal(100, herring.InvestTrust);
            Assert.Equal(new[] { herring }, GameManager.Instance.Player.Network);
            Assert.StartsWith("This trader now trusts you completely.", EventManager.Instance.NextCardEvent.Description);
            // A fifth raise at full trust must neither queue the event again nor add the trader a
            // second time.
            herring.IncreaseInvestTrust();
            Assert.Null(EventManager.Instance.NextCardEvent);
            Assert.Single(GameManager.Instance.Player.Network);
        }
    }

    /// <summary>An event read from XML the way the events file is read.</summary>
    private static Event EventFromXml(string attributes) {
        XmlDocument doc = new XmlDocument();
        // Only the description and probability are fixed here; each caller supplies the attributes
        // under test.
        doc.LoadXml("<event description=\"-\" probability=\"100\" " + attributes + "/>");
        Event e = new Event(0);
        e.FromXml(doc.DocumentElement.Attributes);
        return e;
    }

    [Fact]
    public void EventsFireOnTheirDatesUpToThePlayersDifficulty() {
        using (var scene = new Scene()) {
            GameManager.Instance.Init();
            GameManager.Instance.Player.SetDifficulty(Difficulty.Normal);
            // startMonth counts from 0, so startMonth 2 fires in March (1594-03); with once set,
            // it fires that single time across the whole loop.
            Event once = EventFromXml("label=\"geld_erfenis_oom\" once=\"1\" startMonth=\"2\" startYear=\"1594\" endMonth=\"0\" endYear=\"0\" type=\"5\" colour=\"99\" good=\"99\" arg0=\"5\" difficulty=\"1\"");
            // The window runs from month 0 to month 5 of 1595, which the asserts show as January
            // to June inclusive.
            Event window = EventFromXml("label=\"geld_erfenis_oom\" once=\"0\" startMonth=\"0\" startYear=\"1595\" endMonth=\"5\" endYear=\"1595\" type=\"5\" colour=\"99\" good=\"99\" arg0=\"5\" difficulty=\"0\"");
            // Difficulty 2 never fires for a Normal player, while difficulty 0 and 1 do.
            Event hard = EventFromXml("label=\"geld_erfenis_oom\" once=\"0\" startMonth=\"0\" startYear=\"1594\" endMonth=\"0\" endYear=\"1600\" type=\"5\" colour=\"99\" good=\"99\" arg0=\"5\" difficulty=\"2\"");
            var fired = new List<string>();
            for (int month = 1; month < 20; month++) {
                GameManager.Instance.PassTime();
                string date = GameManager.Instance.Date.ToString("yyyy-MM");
                if (once.Happened()) { fired.Add("once " + date); }
                if (window.Happened()) { fired.Add("window " + date); }
                Assert.False(hard.Happened());
            }
            Assert.Equal(new[] { "once 1594-03", "window 1595-01", "window 1595-02", "window 1595-03", "window 1595-04", "window 1595-05", "window 1595-06" }, fired);
        }
    }

    [Fact]
    public void UnlockWaitsForTheInvestmentsItNeeds() {
        using (var scene = new Scene()) {
            StartTests.NewGameWithoutTutorial(scene);
            // tick0 2 ties the unlock to card 0's investment count: 1 does not unlock silk, 2
            // does.
            Event silk = EventFromXml("label=\"UNLOCK_ZIJDE\" once=\"0\" startMonth=\"0\" startYear=\"1594\" endMonth=\"0\" endYear=\"1600\" type=\"1\" colour=\"1\" good=\"4\" difficulty=\"0\" arg0=\"1\" tick0=\"2\"");
            GameManager.Instance.GameCards[0].investments = 1;
            Assert.False(silk.Happened());
            GameManager.Instance.GameCards[0].investments = 2;
            Assert.True(silk.Happened());
            Assert.True(GameManager.Instance.Player.InvestmentUnlocked(1, 4));
            // Once silk is unlocked, the event does not fire again.
            Assert.False(silk.Happened());
        }
    }

    [Fact]
    public void IncomeTaxBracketsRaiseNextYearsRate() {
        // Bulk brackets: 249 gives level 0, 250 and 499 give 1, 9999 gives 7, and both 10000 and
        // 50000 give 8.
        Assert.Equal(new[] { 0, 1, 1, 7, 8, 8 }, new[] { 249, 250, 499, 9999, 10000, 50000 }.Select(income => MapHaggleScreen.CalcIncomeTaxLevel(0, income)));
        Player player = new Player();
        player.IncreaseIncome(0, 600);
        player.IncreaseIncome(1, 300);
        // Luxury now nets −200, yet the tax below still counts its 300: 12% of 300 is 36, beside
        // 6% of 600, also 36, for bulk.
        player.IncreaseIncome(1, -500);
        // Bulk is taxed 6% and luxury 12% until the year's income sets the brackets.
        Assert.Equal(36 + 36, player.IncomeTax);
        // Sets the levels from this year's income. Bulk at level 2 pays 8% (48 of 600) and luxury
        // at level 1 pays 13% (39 of 300), one point per level on the starting rate.
        player.UpdateIncomeTax();
        Assert.Equal(new[] { 2, 1 }, player.CurrentIncomeTax);
        Assert.Equal(48 + 39, player.IncomeTax);
        player.ResetIncome();
        Assert.Equal(0, player.IncomeTax);
    }

    [Fact]
    public void StatusFollowsWealthEachDecemberAndSetsTheCosts() {
        using (var scene = new Scene()) {
            MonthTests.GrainDeal(scene);
            Player player = GameManager.Instance.Player;
            // An extra 20000 in cash makes December raise the status.
            player.EditWealth(20000);
            var said = new List<string>();
            // said is replaced each month, so only the December messages are kept.
            for (int month = 2; month <= 12; month++) { said = scene.PassMonth(); }
            Assert.Contains("The year is over. You pay f 10,- in business costs for your house and status.", said);
            Assert.Contains("Your wealth has grown, and so has your status. Your business costs are now f 360,- a year.", said);
            // After the rise the first four slots hold 0 and the other four hold -1.
            Assert.Equal(new[] { 0, 0, 0, 0, -1, -1, -1, -1 }, Enumerable.Range(0, 8).Select(player.StatusEquiped));
            // Taking the 20000 back for a whole year makes the next December lower the status,
            // after first charging the old 360.
            player.EditWealth(-20000);
            for (int month = 1; month <= 12; month++) { said = scene.PassMonth(); }
            Assert.Contains("The year is over. You pay f 360,- in business costs for your house and status.", said);
            Assert.Contains("Your wealth has shrunk, so you had to give up some status. Your business costs drop from f 360,- a year.", said);
            // After the drop only slot 0 still holds 0.
            Assert.Equal(new[] { 0, -1, -1, -1, -1, -1, -1, -1 }, Enumerable.Range(0, 8).Select(player.StatusEquiped));
        }
    }
}
