/*
 * Plays the whole tutorial as a fixed script of clicks, drags and waits, then checks that every
 * tutorial step was visited, the player was saved and the expected investments are running.
 * PlayTutorial feeds the script to the scene one line at a time. After each line it records the
 * tutorial's current index while the tutorial is active, and a callback lets a test inspect the
 * screen at a chosen step. The coordinates and waits are fixed numbers, so the script depends on
 * the screens' layout and timing.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests
{
    /// <summary>A first game played through the tutorial as a player would, one line a step or two.</summary>
    public const string TUTORIAL = @"
wait 5
click 298 562
type Anna
click 600 406
click 480 285
wait 2
# 0-2: the date, the counsellor, the wealth
click 836 508
wait 0.5
click 836 508
wait 1
click 836 508
wait 1
# 3: Bulk, then the grain seller
click 225 323
click 836 508
wait 0.5
click 480 272
# 4: the slider to 900
wait 1
click 836 508
wait 0.5
drag 511 240 700 240
# 5-7: expected profit, return time, accept
wait 1
click 836 508
wait 1
click 836 508
wait 0.3
click 836 508
wait 0.3
click 891 420
# 8-10: pass time twice
wait 1
click 836 508
click 897 142
wait 3
click 836 508
wait 0.3
click 836 508
click 897 142
wait 3
# 11-12: tap the income, raise it to 1000, accept
click 836 508
click 239 319
wait 0.5
click 836 508
drag 634 240 700 240
wait 0.5
click 891 420
# 13-15: close the month, pass time until the grain seller becomes a creditor
click 836 508
click 831 535
wait 0.5
click 897 142
wait 3
click 897 142
wait 3
click 836 508
wait 0.3
click 836 508
click 831 535
wait 0.5
click 897 142
wait 3
click 897 142
wait 4
click 836 508
wait 0.3
# 16-19: tap the income, drag the creditor onto it, accept, close the month
click 836 508
wait 0.3
click 836 508
click 239 319
wait 0.5
click 836 508
drag 76 570 640 410 1
wait 0.3
click 836 508
click 891 420
wait 0.3
click 831 535
# 20-21: the debt, silk unlocked while time passes
wait 0.3
click 836 508
wait 1
click 897 142
wait 2
click 836 508
wait 1
# 22-23: Luxe, the silk seller, 500 in, accept
click 836 508
wait 1
click 480 323
wait 0.3
click 836 508
click 480 272
wait 0.3
drag 511 240 680 240
wait 0.3
click 891 420
# 24-26: pass time, tap the income, take the creditor off, accept
wait 0.3
click 836 508
click 897 142
wait 4
click 836 508
click 239 319
wait 0.3
click 836 508
drag 502 411 500 560 1
wait 0.3
click 891 420
# 27-29: close the month, houses unlocked while time passes, Beleggen, the houses
wait 0.5
click 831 535
wait 0.3
click 897 142
wait 2
click 836 508
wait 1
click 836 508
wait 1
click 735 323
wait 0.3
click 836 508
click 480 272
# 30-31: buy a share, accept, the closing words
wait 0.3
click 836 508
click 778 455
click 897 463
wait 0.3
click 836 508
wait 0.5";

    /// <summary>Plays the tutorial and returns the steps it went through, calling back after each line with the step.</summary>
    internal static SortedSet<int> PlayTutorial(Scene scene, System.Action<int> each = null) {
        // A SortedSet keeps each step once, however many lines it spans, and in rising order for
        // the equality check.
        SortedSet<int> steps = new SortedSet<int>();
        foreach (string line in TUTORIAL.Split('\n')) {
            scene.Run(line);
            // Before the tutorial starts or after it ends, the manager may be null or inactive;
            // those lines record nothing.
            if (TutorialManager.Instance != null && TutorialManager.Instance.IsActive) {
                steps.Add(TutorialManager.Instance.TutorialIndex);
                each?.Invoke(TutorialManager.Instance.TutorialIndex);
            }
        }
        return steps;
    }

    /// <summary>
    /// Rounds the drawn size to whole units, for example "120x48", so float rects can be compared
    /// as text.
    /// </summary>
    private static string Size(DrawItem item) { return Mathf.RoundToInt(item.Rect.width) + "x" + Mathf.RoundToInt(item.Rect.height); }

    [Fact]
    public void TutorialPlaysAllStepsAndSaves() {
        using (var scene = new Scene()) {
            // The creditor's card shows its months at 1.2 and its loan at 1.3 times, as outside the tutorial.
            int cardsSeen = 0;
            SortedSet<int> steps = PlayTutorial(scene, step => {
                // The creditor card is checked only at step 18 while it is drawn; its numbers are
                // found by their label text.
                if (step == 18 && scene.Shows("crediteur0_0")) {
                    Assert.Equal("120x48", Size(scene.Label(GameManager.Instance.GameCards[0].payTime.ToString())));
                    Assert.Equal("260x52", Size(scene.Label(GameManager.Instance.GameCards[0].OfferMoney + ",-")));
                    cardsSeen++;
                }
            });
            // Ensures the callback saw the card at least once, so the size asserts really ran.
            Assert.True(cardsSeen > 0);
            // All 32 steps, 0 to 31, must have been visited.
            Assert.Equal(Enumerable.Range(0, 32), steps);
            Assert.False(TutorialManager.Instance.IsActive);
            Assert.Equal(9, PlayerPrefs.GetInt("tickcount"));
            Assert.Equal("Anna", PlayerPrefs.GetString("name"));
            // Grain, silk and a share of the houses are running; the creditor is back in hand.
            Assert.Equal(new[] { 0, 13, 18 }, GameManager.Instance.Player.CalenderInvestments.Select(c => c.colour * 9 + c.good).OrderBy(i => i));
            Assert.Equal(0f, GameManager.Instance.Player.Debt);
        }
    }
}
