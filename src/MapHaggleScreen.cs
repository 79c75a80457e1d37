/*
 * Runs the end-of-game sequence for the haggle screen as a six-step state machine held in
 * endState: a closing message, a wealth graph, the unlocked investments, the high-score window,
 * the status overview, and a final message with a site button. ActivateEnding builds every end
 * widget, takes the final wealth snapshot, optionally posts the high score, saves and logs
 * analytics, then sets the state to Message. After that, DrawEnding and UpdateEnding must be
 * called with the same endState so that each phase draws and reacts to its own controls. Each
 * update moves to the next phase by incrementing the enum, and the last phase returns to the start
 * screen.
 */
using System.Collections.Generic;

using UnityEngine;

public partial class MapHaggleScreen : BaseScreen
{
	public const int NUM_END_PLAYERS = 5;

	/// <summary>
	/// Opened with Application.OpenURL when the site button is pressed in the final phase.
	/// </summary>
	private const string SITE_URL = "http://www.haggle-game.example/";

	private List<EndPlayer> endPlayers;
	/// <summary>
	/// Shared by DrawEnding and UpdateEnding, so drawing and input handling always agree on the
	/// current phase.
	/// </summary>
	private EndState endState;
	private GUIWrapper continueButton;
	/// <summary>
	/// Indexed as category * 9 + slot, matching the 9-per-row layout used by DrawEndInvestments.
	/// </summary>
	private GUIWrapper[] unlockedIcons;
	private GUIWrapper careerBackground;
	private GUIWrapper careerBanner;
	private GUIWrapper investmentsBackground;
	private GUIWrapper siteButton;
	private Label wealthTitle;
	/// <summary>
	/// Y-axis value labels for the end graph, filled in and positioned each frame by DrawEndGraph.
	/// </summary>
	private Label[] wealthLabels;
	private Label endWealthLabel;
	private Label bulkTitle;
	private Label luxeTitle;
	private Label beleggenTitle;

	public const byte GRAPH_LINE_THICKNESS = 3;

	private const byte STATE_SLIDE_CALENDER = 0;
	private const byte STATE_UPDATE_TIME = 1;
	private const byte STATE_EVENTS = 2;
	private const byte STATE_SHOW_INCOMES = 3;
	private const byte STATE_SHOW_OUTGOES = 4;
	private const byte STATE_FILL_REPUTATION = 5;
	private const byte STATE_CARD_EVENTS = 6;
	private const byte STATE_EDIT_DEALS = 7;
	private const byte STATE_FIRST_TIME = 8;

	private const byte SCROLL_STATE_NONE = 0;
	private const byte SCROLL_STATE_PENDING = 1;
	private const byte SCROLL_STATE_SCROLL = 2;
	private const byte SCROLL_STATE_DRAG = 3;

	private const float OFFSET_BETWEEN_CARDS = 7f;

	public const byte BULK = 0;
	public const byte LUXE = 1;
	public const byte BELEGGEN = 2;
	public const byte SPECIAL = 3;

	private const float THUMB_TIME = 0.4f;
	private const float CALENDAR_SLIDE_TIME = 1f;
	private const float MOVE_SPEED_NEEDED = 0.0001f;
	private const float CHECK_TIME = 0.5f;

	private const float MAX_MOVEMENT = 5f;

	private const int INCOME_TAX_MONTH = 5;
	private const int UPDATE_STATUS_COST_MONTH = 11;
	private const int HOUSEHOLD_COSTS_MONTH = 11;
	private const int INSURANCE_MINIMUM_AMOUNT = 1000;
	private const float INSURANCE_REFUND_PERCENTAGE = 0.8f;

    private Karel karel;
    private GUIWrapper calendar;
    private Background background;
    private GUIWrapper hudLeft, hudRight, hudWealth, hudDebt, hudDate;

    private GUIWrapper calenderTop;
    private GUIWrapper monthOverviewBackground;

    private GUIWrapper yes;
    private GUIWrapper no;
    private GUIWrapper cancel;
    private GUIWrapper returnButton;
    private GUIWrapper haggleHud;
    private GUIWrapper detailBack, investBack;
    private GUIWrapper repBarFill, repBarFillSmall;
    private Label expectedIncomeLabel;
    private Label expectedOutgoLabel;

    private GUIWrapper[][] mapPeople;
    private GUIWrapper[][] networkPeople;
    private GUIWrapper[][] miniColours;
    private GUIWrapper[][] inThumbs;
    private GUIWrapper[][] outThumbs;
    private GUIWrapper[] categories;
    private GUIWrapper displayBar, slideThumb, passtime;
    private GUIWrapper[][] firstPeople;
    private Label titleProfitLoss, titleInterestPaid;

    private GUIWrapper menuBackground;
    private GUIWrapper menuBanner;
    private GUIWrapper menuButton;
    private GUIWrapper menuMainButton;
    private GUIWrapper menuSoundOnButton;
    private GUIWrapper menuSoundOffButton;
    private GUIWrapper menuContinueButton;
    private GUIWrapper menuHighscoreButton;
    private GUIWrapper buy;
    private GUIWrapper sell;
    private GUIWrapper showTutorialPopup, newInvestment;
    private Label newInvestmentLabel;
    private Label skipTutorialText;

    private Label categoryBulkText;
    private Label categoryLuxeText;
    private Label categoryBeleggenText;
    private Label menuCertainText;
    private Label expectedIncomeText, expectedOutgoText;
    private Label netWealthGraphText;
    private Label proposalText, expectedProfitText, returnTimeText;
    private Label investmentText, kasText, kredietText, rendementText, expectedRendementText;
    private Label beleggenText, dagwaardeText, posessionText;
    private Label confirmCancelText;
    private Label insuranceText;
    private Label wealthLabel, debtLabel, dateLabel;
    private Label returnTimeLabel, projectedProfitLabel, ownPayLabel, otherPayLabel;
    private Label dagwaardeLabel, posessionLabel;
    private Label totalIncomeLabel, totalOutgoLabel, totalWealthLabel;
    private Label monthOverviewLabel, monthAffairsLabel, monthForecastLabel, monthStatusLabel;
    private Label[] monthTexts;
    private Label[] incomeTexts, outgoTexts;
    private Label[] numInvestmentsLabels;

    private int chosenColour = -1;

    private Texture2D line;

    private MyList<NetworkCard>[] mapCards;
    private MyList<NetworkCard> playerCards;
    private NetworkCard selectedCard;
    private NetworkCard dragCard;
    private NetworkCard pendingCard;
    private MyList<NetworkCard>[] incomeCards;
    private MyList<NetworkCard>[] outgoCards;
    private MyList<NetworkCard> currentPlayedCards;
    private Rect miniRect;

    private int slideCard, miniSlideCard;
    private int dragPreviewAdded;
    private int ownPay;
    private int offeredMoney;
    private int numStocks;
    private int turnProfit, turnDebt, startMoney;
    private float[] incomes, oldIncomes;
    private float[] outgoes, oldOutgoes;
    private float highestAmount, oldHighestAmount;
    private int[] houseHoldCosts;
    private float[] incomeDrawHeight, oldIncomeDrawHeight, outgoDrawHeight, oldOutgoDrawHeight;

    private float scrollPos, scrollSpeed, scrollStartSpeed;
    private float scrollPerc;
    private float inScrollPos, inScrollSpeed;
    private float slideOffset;
    private float miniScrollPos, miniScrollSpeed, miniScrollStartSpeed;
    private float miniScrollPerc;
    private float updateThumbTimer;
    private float updateThumbTime;
    private float updateCalenderTimer;
    private float updateCalenderFlowTimer;
    private byte passTimeStatus;

    private int cardsPaid;
    private int stocksBought;
    private bool doHaggle, editHaggle, removeHaggle;
    private bool showPasstime, showConfirm;
    private bool slideMoney;
    private bool showNoTutorial;
    private byte askNoTutorial;
    private bool showMenu;
    private bool showConfirmMain;
    private bool offerInsurance;
    private bool shouldCloseInOut;
    private float totalProfitLoss;
    private byte scrollState, miniScrollState;
    private int[] newInvestAdded;
    private int[] numInvestCount;

    public const int STATUS_MAX_UPGRADES = 3;

    private MenuState menuState;
    private NetworkCard inspectCard;
    private HighscoreWindow highscoreWindow;
    private GUIWrapper investmentsButton, cardsButton, statusButton, cashFlowButton;
    private GUIWrapper cardBackground;
    private GUIWrapper cardPopup;
    private GUIWrapper insurancePopup;
    private GUIWrapper inspectCardBack, inspectCardFields, inspectReputationFill;
    private bool greenFlashing;
    private bool redFlashing;


    private GUIWrapper statusBackground;
    private GUIWrapper[][] statusGraphics;
    private GUIWrapper[][] statusTaxGraphics;
    private GUIWrapper cashTitles;
    private GUIWrapper[] unlockButtons;
    private GUIWrapper titleBanner;
    private Label networkLoanText, networkInterestText, networkReputationText;
    private Label networkNameLabel;
    private Label networkLoanLabel, networkInterestLabel;
    private GUIWrapper cashBanner;
    private Label cashKasText, cashInvestText, cashPosessText, cashDebtText, cashWealthText, cashProfitText;
    private Label cashKasLabel, cashInvestLabel, cashPosessLabel, cashDebtLabel, cashWealthLabel, cashProfitLabel;
    private Label occupiedLabel;

    private GUIWrapper statusCostsBanner, statusTaxBanner, statusCostsBackground, statusTaxBackground, statusPlusBar, statusCostsButton;
    private Label statusBulkTitle, statusLuxeTitle, statusBulkLabel, statusLuxeLabel;
    private Label statusTotalCostTitle, statusTotalCostLabel;
    private Label[] statusCostTitles, statusCostLabels;

    private bool showStatusCosts;

    // --- Tutorials ---
    private bool hadTutorialNetwork;
    private bool hadTutorialInvestments;
    private bool hadTutorialStatus;
    private bool hadTutorialCashFlow;
    private bool hadTutorialCustomise;
    private bool hadTutorialTax;
    private bool hadTutorialInsurance;

    private GUIWrapper titleTutorial;

    private const float ANIMATION_TIME = 2.5f;
    private float tutorialDateTimer;
    private float tutorialDebtTimer;
    private float tutorialWealthTimer;
    private float tutorialMapBulkTimer;
    private float tutorialMapLuxeTimer;
    private float tutorialMapBeleggenTimer;
    private float tutorialCalenderTimer;
    private float tutorialButtonsTimer;
    private float tutorialTimeTimer;
    private float tutorialProfitTimer;
    private bool tutorialShowMoneySlider;

    public void ActivateEnding(bool atStart = false, bool suckerEnding = false)
    {
        // The end snapshot is taken first, so the wealth history that DrawEndGraph reads already
        // includes the final state.
        GameManager.Instance.Player.EndSnapshot();

        continueButton = new GUIWrapper(GUIType.Button, new Vector2(Screen.MID_SCREEN.x - 37f, Screen.SCREEN_SIZE.y - 80f), "button_skip_tekst.png");
        // The message depends on suckerEnding. UpdateEnding leaves the Message phase once this
        // text reports completion through karel.Update.
        karel.Activate(suckerEnding ? LanguageManager.Instance.GetValue("ingame_events", "Je_bent_failliet") : LanguageManager.Instance.GetValue("ingame_events", "Je_wilt_stoppen_met_werken"));

        Label siteLabel = new Label("Naar_website", 32);
        siteLabel.Font = "Cafeteria-Regular";
        siteLabel.alignment = Alignment.TopCentre;
        siteLabel.Colour = Screen.COLOUR_DARK;
        siteLabel.Position = new Vector2(354, Screen.SCREEN_SIZE.y - 65f);
        // The label is attached to the button and is repositioned below, after the button's own
        // anchor and position are known.
        siteButton = new GUIWrapper(GUIType.Button, "button_groot.png", siteLabel);
        siteButton.AnchorFlag = AnchorPointFlag.Left | AnchorPointFlag.Bottom;
        siteButton.Position = new Vector2(200f, Screen.HEIGHT - siteButton.size.y - 10f);
        // Copying the button's anchor makes the label follow it when the screen is anchored. The
        // label is then centred horizontally on the button and placed 10 units below its top edge.
        siteLabel.AnchorFlag = siteButton.AnchorFlag;
        siteLabel.Position = new Vector2(siteButton.Position.x + siteButton.size.x * 0.5f, siteButton.Position.y + 10f);

        careerBackground = new GUIWrapper("popup_loopbaan.png");
        careerBackground.Position = new Vector2(237f, 122f);

        careerBanner = new GUIWrapper("banner_groot.png");
        careerBanner.Position = new Vector2(235f, 100f);
        Label careerLabel = new Label("Carrierepad", 36);
        careerLabel.alignment = Alignment.TopCentre;
        careerLabel.Font = "Cafeteria-Regular";
        careerLabel.Colour = new Color32(255, 204, 0, 255);
        careerLabel.Position = new Vector2(480, 104);
        careerBanner.label = careerLabel;

        investmentsBackground = new GUIWrapper("popup_unlocked.png");
        investmentsBackground.Position = new Vector2(175f, 131f);

        bulkTitle = new Label("Bulk", 22);
        bulkTitle.Colour = new Color32(255, 204, 0, 255);
        bulkTitle.Font = "Cafeteria-Bold";
        bulkTitle.Position = new Vector2(190, 174);
        luxeTitle = new Label("Luxe", 22);
        luxeTitle.Colour = new Color32(255, 204, 0, 255);
        luxeTitle.Font = "Cafeteria-Bold";
        luxeTitle.Position = new Vector2(190, 284);
        beleggenTitle = new Label("Beleggen", 22);
        beleggenTitle.Colour = new Color32(255, 204, 0, 255);
        beleggenTitle.Font = "Cafeteria-Bold";
        beleggenTitle.Position = new Vector2(190, 394);

        wealthTitle = new Label("Eigen_vermogen", 22);
        wealthTitle.Font = "Cafeteria-Regular";
        wealthTitle.Colour = Screen.COLOUR_DARK;
        wealthTitle.alignment = Alignment.TopCentre;
        wealthTitle.Position = new Vector2(310, 200);

        // Six labels are created so they can be addressed by tick index in DrawEndGraph. Text and
        // position are set there, not here.
        wealthLabels = new Label[6];
        for (int i = 0; i < wealthLabels.Length; i++)
        {
            wealthLabels[i] = new Label("", 22);
            wealthLabels[i].Font = "Cafeteria-Regular";
            wealthLabels[i].Colour = Screen.COLOUR_DARK;
            wealthLabels[i].alignment = Alignment.TopRight;
        }

        endWealthLabel = new Label("", 28);
        endWealthLabel.Font = "Cafeteria-Regular";
        endWealthLabel.Colour = Screen.COLOUR_DARK;
        endWealthLabel.alignment = Alignment.TopCentre;

        // The high score is posted only for a normal ending reached during play, never when
        // atStart is set or for suckerEnding.
        if (!atStart && !suckerEnding)
            Highscore.Instance.PostHighscore();

        endState = EndState.Message;

        // Saving and analytics are skipped when the ending is opened with atStart. Events are
        // flushed right after logging, so the end-game record is sent before the player leaves the
        // screen.
        if (!atStart)
        {
            GameManager.Instance.SaveGame();
            Dictionary<string, string> eventParams = new Dictionary<string, string>();
            eventParams["Totaal_vermogen"] = GameManager.Instance.Player.TotalWealth.ToString();
            eventParams["Investeringen_unlocked"] = GameManager.Instance.Player.InvestmentsUnlockedString;
            // The ending type records the current game year for suckerEnding, and "Normaal"
            // otherwise.
            eventParams["Eind_type"] = suckerEnding ? "Failliet_in_ " + GameManager.Instance.Date.Year : "Normaal";
            MonkeyAnalytics.Instance.LogEvent("EndGame", eventParams);
            MonkeyAnalytics.Instance.FlushEvents();
        }
        // The atStart flag is passed on, but the shown body only creates a fresh HighscoreWindow.
        // The Top phase renders and updates that window.
        LoadEndPlayers(atStart);
    }

    private void LoadEndPlayers(bool atStart)
    {
        highscoreWindow = new HighscoreWindow();
    }

    /// <summary>
    /// Dims the background with a grey tint, then resets the colour so the HUD, calendar and
    /// message draw untinted.
    /// </summary>
    private void DrawEndMessage()
    {
        GUI.color = Color.grey;
        background.Render();
        GUI.color = Color.white;

        DrawHud();
        DrawCalendar();
        karel.Draw();
    }

    /// <summary>
    /// Plots yearly wealth snapshots as a line graph. The y-axis spans 225 units, from 472 down to
    /// 247. The x-axis gives each year 21 units starting at x = 313.
    /// </summary>
    private void DrawEndGraph()
    {
        GUI.color = Color.grey;
        background.Render();
        GUI.color = Color.white;

        careerBackground.Render();
        careerBanner.Render();
        wealthTitle.Render();
        float highest = GameManager.Instance.Player.RoundedHighestSnapshot;

        GUI.color = Color.black;
        // Draws five ticks at equal fifths of the rounded maximum. For example, with highest =
        // 100000, tick i = 1 reads "f20000,-" at y = 427, and tick i = 5 reads "f100000,-" at y =
        // 247, the top of the plot.
        for (int i = 1; i < wealthLabels.Length; i++)
        {
            GUI.DrawTexture(new Rect(313, 472 - 45 * i, 5, 2), line);
            wealthLabels[i].TextAbs = "f" + (highest / 5 * i) + ",-";
            wealthLabels[i].Position = new Vector2(308, 472 - 45 * i - 12);
            wealthLabels[i].Render();
        }

        GUI.color = new Color32(0, 200, 0, 255);

        // One snapshot per 12 ticks. With TickCount = 30, snapshotIndex is 2 and partCounter is 6.
        // Segments 0 and 1 are each 21 units wide, and segment 2 runs from x = 355 to 365.5, half
        // a year.
        int snapshotIndex = GameManager.Instance.TickCount / 12;
        int partCounter = GameManager.Instance.TickCount % 12;
        float lastX = 313f;
        float lastY = 472f;

        int[] snapshots = GameManager.Instance.Player.WealthSnapshots;
        for (int i = 0; i < snapshotIndex + 1; i++)
        {
            float startX = 313 + 21 * i;
            float endX = startX + 21 * (i == snapshotIndex ? (1f / 12) * partCounter : 1);
            // Negative snapshots are clamped to 0, so the line never drops below the axis. Heights
            // are scaled by highest, so the largest value reaches 225 units above the baseline.
            float startY = 472f - 225f * ((snapshots[i] < 0 ? 0 : snapshots[i]) / highest);
            // The end height is taken from the next snapshot, even on the partial last segment,
            // whose x-extent covers only the elapsed part of the year.
            float endY = 472f - 225f * ((snapshots[i + 1] < 0 ? 0 : snapshots[i + 1]) / highest);
            Vector2 pivot = new Vector2(startX, startY);
            float xDif = endX - startX;
            float yDif = endY - startY;
            // Each segment is drawn as a thin texture rotated to the segment's angle, with its
            // length from Pythagoras. For example, xDif = 21 and yDif = -28 give length 35 and a
            // rotation of about -53 degrees.
            float length = Mathf.Sqrt(xDif * xDif + yDif * yDif);
            float rotation = Mathf.Atan2(yDif, xDif) * Mathf.Rad2Deg;
            Matrix4x4 savedMatrix = GUI.matrix;
            // The rotation is built from identity around the unscaled pivot, then multiplied by
            // the screen's default matrix. This keeps the pivot in design coordinates, not scaled
            // screen coordinates.
            GUI.matrix = Matrix4x4.identity;
            GUIUtility.RotateAroundPivot(rotation, pivot);
            GUI.matrix = Screen.DEFAULT_MATRIX * GUI.matrix;
            GUI.DrawTexture(new Rect(startX, startY, length, GRAPH_LINE_THICKNESS), line);
            // Restoring the saved matrix keeps the rotation from affecting later segments and the
            // labels drawn after the loop.
            GUI.matrix = savedMatrix;

            // The last endpoint anchors the final wealth label just above the line's tip.
            lastX = endX;
            lastY = endY;
        }
        GUI.color = Color.white;

        endWealthLabel.TextAbs = "f" + GameManager.Instance.Player.TotalWealth + ",-";
        endWealthLabel.Position = new Vector2(lastX - 10, lastY - 50);
        endWealthLabel.Render();

        continueButton.Render();
    }

    private void DrawEndInvestments()
    {
        GUI.color = Color.grey;
        background.Render();
        GUI.color = Color.white;

        investmentsBackground.Render();
        // The total of 27 matches three category rows of nine icons each.
        careerBanner.label.TextAbs = LanguageManager.Instance.GetValue("onscreen", "Investeringen_vrijgespeeld") + "     " +
            GameManager.Instance.Player.NumInvestmentsUnlocked + "/" + 27;
        careerBanner.Render();

        bulkTitle.Render();
        luxeTitle.Render();
        beleggenTitle.Render();

        for (int i = 0; i < unlockedIcons.Length; i++)
        {
            // Icon i belongs to category i / 9 and slot i % 9. For example, i = 13 is category 1,
            // slot 4, drawn at x = 198 + (iconWidth + 4) * 4, y = 308. Locked icons are disabled
            // here and are not re-enabled in this method.
            if (!GameManager.Instance.Player.InvestmentUnlocked(i / 9, i % 9))
                unlockedIcons[i].Enabled = false;
            // All icons use the first icon's width for spacing, so every icon is assumed to be the
            // same size.
            unlockedIcons[i].Render(new Vector2(198 + (unlockedIcons[0].size.x + 4) * (i % 9), 198 + 110 * (i / 9)));
        }

        continueButton.Render();
    }

    private void DrawEndTop()
    {
        GUI.color = Color.grey;
        background.Render();
        GUI.color = Color.white;

        highscoreWindow.Render();
        continueButton.Render();
    }

    private void DrawEndStatus()
    {
        GUI.color = Color.grey;
        background.Render();
        GUI.color = Color.white;

        // Sets the banner label's text key before DrawStatus renders the status overview in its
        // end-screen form.
        titleBanner.label.Text = "overzicht_status";

        DrawStatus(50f, true);

        // The continue button is moved to the bottom-right corner only for this draw, then its
        // anchor and position are restored. Other phases keep the placement set in ActivateEnding.
        Vector2 savedPosition = continueButton.Position;
        AnchorPointFlag savedAnchor = continueButton.AnchorFlag;
        continueButton.AnchorFlag = AnchorPointFlag.Right | AnchorPointFlag.Bottom;
        continueButton.Position = new Vector2(Screen.WIDTH - continueButton.size.x - 15, Screen.HEIGHT - continueButton.size.y - 15);

        continueButton.Render();

        continueButton.AnchorFlag = savedAnchor;
        continueButton.Position = savedPosition;
    }

    private void DrawEndEnding()
    {
        GUI.color = Color.grey;
        background.Render();
        GUI.color = Color.white;

        // Shows the status overview behind the final message, with the site button drawn untinted
        // on top.
        DrawStatus(50f, true);
        DrawKarel(true);

        GUI.color = Color.white;
        siteButton.Render();
        GUI.color = Color.grey;
    }

    // Draws the end screen
    private void DrawEnding()
    {
        switch (endState)
        {
            case EndState.Message:
                DrawEndMessage();
                break;
            case EndState.Graph:
                DrawEndGraph();
                break;
            case EndState.Investments:
                DrawEndInvestments();
                break;
            case EndState.Top:
                DrawEndTop();
                break;
            case EndState.Status:
                DrawEndStatus();
                break;
            case EndState.Ending:
                DrawEndEnding();
                break;
        }
    }

    /// <summary>
    /// Advances the phase with endState++, so the order of the EndState members defines the
    /// sequence. Each phase checks only its own control, and at most one step is taken per call.
    /// </summary>
    private void UpdateEnding()
    {
        switch (endState)
        {
            case EndState.Message:
                if (karel.Update())
                    endState++;
                break;
            case EndState.Graph:
                // The Graph, Investments and Status phases advance on the scaled continue button.
                // The Top phase uses different scale factors, and it also forwards updates to the
                // high-score window.
                if (continueButton.PressedScaled(2f, 2f))
                    endState++;
                break;
            case EndState.Investments:
                if (continueButton.PressedScaled(2f, 2f))
                    endState++;
                break;
            case EndState.Top:
                highscoreWindow.Update();
                if (continueButton.PressedScaled(2f, 1f))
                    endState++;
                break;
            case EndState.Status:
                if (continueButton.PressedScaled(2f, 2f))
                {
                    // The final message is activated in the same step that enters Ending, so the
                    // Ending phase has a message to run.
                    endState++;
                    karel.Activate(LanguageManager.Instance.GetValue("ingame_events", "Bedankt_voor_het_spelen"));
                }
                break;
            case EndState.Ending:
                // When the final message finishes, the completed flag is stored and saved before
                // leaving, so it persists even if the app closes right after the screen change.
                if (karel.Update())
                {
                    PlayerPrefs.SetInt("completed", 1);
                    PlayerPrefs.Save();
                    ScreenManager.Instance.EnterScreen<StartScreen>();
                }
                // This is checked independently of the message, so the site can be opened any
                // number of times while the final phase is showing.
                if (siteButton.PressedScaled(1.4f, 2f))
                    Application.OpenURL(SITE_URL);
                break;
        }
    }

    /// <summary>
    /// Allocates an 18-element array on first access and returns that same array afterwards.
    /// Callers never receive null, and their writes persist between accesses.
    /// </summary>
    public int[] HouseHoldCosts { get { return houseHoldCosts ?? (houseHoldCosts = new int[18]); } }
}
