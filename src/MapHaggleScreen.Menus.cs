/*
 * Builds and lays out every widget of the map screen's menus: the bottom-right button row, the
 * card, network and cash-flow panels, and the status and tax panels. It also runs the periodic
 * status-cost check, which relocks or unlocks status levels by wealth, and it draws the two
 * inspect graphs. InitMenus must run before any draw method, because the draw code and the status
 * arrays rely on the widgets and arrays it creates. The status arrays are sized from the STATUS_*
 * tables, so those tables must agree in length. The drawing methods save GUI.color or GUI.matrix
 * and put them back, so the grey tint and the rotations do not leak into later GUI calls.
 */
using UnityEngine;
using System.Linq;

public partial class MapHaggleScreen : BaseScreen {

	/// <summary>
	/// Creates widgets only, with fixed layout coordinates; nothing is drawn here. Every call
	/// builds fresh objects and clears the tutorial flags at its end.
	/// </summary>
	private void InitMenus() {
		this.menuBackground = new GUIWrapper("name_popup.png");
		this.menuBackground.Position = new Vector2(295f, 134f);
		this.menuBanner = new GUIWrapper("banner_medium.png");
		this.menuBanner.Position = new Vector2(310f, 100f);
		Label label = new Label("instellingen", 36);
		label.alignment = Alignment.TopCentre;
		label.Font = "Cafeteria-Regular";
		label.Colour = new Color32(255, 204, 0, 255);
		label.Position = new Vector2(480f, 104f);
		this.menuBanner.label = label;
		this.menuButton = new GUIWrapper(GUIType.Button, "button_instellingen.png");
		this.menuButton.AnchorFlag = AnchorPointFlag.Right | AnchorPointFlag.Bottom;
		// The settings button is the anchor of the bottom row. Its right edge sits 10 units in
		// from the screen's right side and its bottom edge 5 units above the screen's bottom.
		this.menuButton.Position = new Vector2(Screen.WIDTH - 10f - this.menuButton.size.x, Screen.HEIGHT - 5f - this.menuButton.size.y);
		this.cashFlowButton = new GUIWrapper(GUIType.Button, "button_kas_stroom.png");
		this.cashFlowButton.AnchorFlag = this.menuButton.AnchorFlag;
		// Each following button is placed 10 units left of the one created just before it, on the
		// same y, so the creation order fixes the row: settings, cash flow, investments, cards,
		// status from right to left.
		this.cashFlowButton.Position = new Vector2(this.menuButton.Position.x - 10f - this.cashFlowButton.size.x, this.menuButton.Position.y);
		this.investmentsButton = new GUIWrapper(GUIType.Button, new Vector2(Screen.SCREEN_SIZE.x - 160f, Screen.SCREEN_SIZE.y - 70f), "button_lopende_investeringen.png");
		this.investmentsButton.AnchorFlag = this.menuButton.AnchorFlag;
		// The position given to the constructor is replaced here by the chained row position.
		this.investmentsButton.Position = new Vector2(this.cashFlowButton.Position.x - 10f - this.investmentsButton.size.x, this.menuButton.Position.y);
		this.cardsButton = new GUIWrapper(GUIType.Button, "button_crediteurenscherm.png");
		this.cardsButton.AnchorFlag = this.menuButton.AnchorFlag;
		this.cardsButton.Position = new Vector2(this.investmentsButton.Position.x - 10f - this.cardsButton.size.x, this.menuButton.Position.y);
		this.statusButton = new GUIWrapper(GUIType.Button, "button_investeringscherm.png");
		this.statusButton.AnchorFlag = this.menuButton.AnchorFlag;
		this.statusButton.Position = new Vector2(this.cardsButton.Position.x - 10f - this.statusButton.size.x, this.menuButton.Position.y);
		// Gives the four row buttons the same Right|Bottom anchor as the settings button, so the
		// row shifts as one group.
		this.investmentsButton.AnchorFlag = (this.cashFlowButton.AnchorFlag = (this.statusButton.AnchorFlag = (this.cardsButton.AnchorFlag = (AnchorPointFlag.Right | AnchorPointFlag.Bottom))));
		this.cardBackground = new GUIWrapper(new Vector2(0, 390), "background_crediteuren.png");
		// Stretches horizontally by the screen width factor but never below 1, so the card strip
		// can widen on wide screens and is never narrowed.
		this.cardBackground.Scale = new Vector2(Mathf.Max(Screen.WIDTH_FACTOR, 1f), 1f);
		this.cardPopup = new GUIWrapper("background_invulscherm.png");
		// Centres the popup on the screen midpoint, then raises it 100 units above centre.
		this.cardPopup.Position = new Vector2(Screen.MID_SCREEN.x - this.cardPopup.size.x * 0.5f, Screen.MID_SCREEN.y - this.cardPopup.size.y * 0.5f - 100f);
		this.inspectCardBack = new GUIWrapper("popupscreen_medium.png");
		this.inspectCardBack.Position = new Vector2(332f, 22f);
		this.inspectCardFields = new GUIWrapper("tekstvelden_crediteuren.png");
		this.inspectCardFields.Position = new Vector2(509f, 251f);
		this.inspectReputationFill = new GUIWrapper("reputatie_balk_groen_creditor_overview.png");
		this.statusBackground = new GUIWrapper("background_statusscherm.png");
		// The status background can be larger than the screen. Half of the extra width is pushed
		// off each side, and the extra height is pushed off the top. For example, a background 200
		// units wider than the screen starts at x = -100.
		float extraWidth = this.statusBackground.size.x - Screen.WIDTH;
		float extraHeight = this.statusBackground.size.y - Screen.HEIGHT;
		this.statusBackground.AnchorFlag = AnchorPointFlag.Bottom;
		this.statusBackground.Position = new Vector2(-extraWidth * 0.5f, -extraHeight);
		// This is a jagged array of one row per category in STATUS_DRAW_ORDER and one graphic per
		// cost level in STATUS_COST[i]. STATUS_COST and STATUS_POSITIONS therefore need at least
		// as many entries as STATUS_DRAW_ORDER.
		this.statusGraphics = new GUIWrapper[MapHaggleScreen.STATUS_DRAW_ORDER.Length][];
		for (int i = 0; i < this.statusGraphics.Length; i++) {
			this.statusGraphics[i] = new GUIWrapper[MapHaggleScreen.STATUS_COST[i].Length];
			for (int j = 0; j < this.statusGraphics[i].Length; j++) {
				// The texture name encodes category and level, e.g. category 2, level 1 loads
				// "bedrijfskosten2_1.png". All levels of one category share that category's
				// position.
				this.statusGraphics[i][j] = new GUIWrapper("bedrijfskosten" + i + "_" + j + ".png");
				this.statusGraphics[i][j].AnchorFlag = AnchorPointFlag.Bottom;
				this.statusGraphics[i][j].Position = MapHaggleScreen.STATUS_POSITIONS[i];
			}
		}
		// Follows the same scheme as the status graphics, but the per-row counts come from
		// STATUS_TAX_NUM_GRAPHICS and the positions from STATUS_TAX_POSITIONS.
		this.statusTaxGraphics = new GUIWrapper[MapHaggleScreen.STATUS_TAX_DRAW_ORDER.Length][];
		for (int i = 0; i < this.statusTaxGraphics.Length; i++) {
			this.statusTaxGraphics[i] = new GUIWrapper[MapHaggleScreen.STATUS_TAX_NUM_GRAPHICS[i]];
			for (int j = 0; j < this.statusTaxGraphics[i].Length; j++) {
				this.statusTaxGraphics[i][j] = new GUIWrapper("omzetkosten" + i + "_" + j + ".png");
				this.statusTaxGraphics[i][j].AnchorFlag = AnchorPointFlag.Bottom;
				this.statusTaxGraphics[i][j].Position = MapHaggleScreen.STATUS_TAX_POSITIONS[i];
			}
		}
		// The title banner label starts with empty text. The banner is anchored top-left at x =
		// -191, so part of it lies left of the screen edge.
		Label titleBannerLabel = new Label(string.Empty, 36);
		titleBannerLabel.Font = "Cafeteria-Regular";
		titleBannerLabel.AnchorFlag = (AnchorPointFlag.Left | AnchorPointFlag.Top);
		titleBannerLabel.Colour = new Color32(255, 204, 0, 255);
		titleBannerLabel.Position = new Vector2(18f, 26f);
		this.titleBanner = new GUIWrapper("banner_groot.png");
		this.titleBanner.AnchorFlag = (AnchorPointFlag.Left | AnchorPointFlag.Top);
		this.titleBanner.Position = new Vector2(-191f, 22f);
		this.titleBanner.label = titleBannerLabel;
		this.cashTitles = new GUIWrapper(new Vector2(482f, 193f), "tekstveld_kas_stroom.png");
		this.networkNameLabel = new Label(string.Empty, 28);
		this.networkNameLabel.alignment = Alignment.TopCentre;
		this.networkNameLabel.Font = "Cafeteria-Bold";
		this.networkNameLabel.Colour = new Color32(58, 29, 0, 255);
		this.networkNameLabel.Position = new Vector2(508f, 34f);
		// The caption labels are right-aligned at x = 496, and the value labels are right-aligned
		// at x = 657 with a 3-unit lower baseline. The two columns therefore meet with captions on
		// the left and values on the right.
		this.networkLoanText = new Label("Bedrag_lening", 24);
		this.networkLoanText.alignment = Alignment.TopRight;
		this.networkLoanText.Font = "Cafeteria-Bold";
		this.networkLoanText.Colour = new Color32(58, 29, 0, 255);
		this.networkLoanText.Position = new Vector2(496f, 292f);
		this.networkLoanLabel = new Label(string.Empty, 24);
		this.networkLoanLabel.alignment = Alignment.TopRight;
		this.networkLoanLabel.Font = "Cafeteria-Regular";
		this.networkLoanLabel.Colour = new Color32(58, 29, 0, 255);
		this.networkLoanLabel.Position = new Vector2(657f, 295f);
		this.networkInterestText = new Label("Rente_per_jaar", 24);
		this.networkInterestText.alignment = Alignment.TopRight;
		this.networkInterestText.Font = "Cafeteria-Bold";
		this.networkInterestText.Colour = new Color32(58, 29, 0, 255);
		this.networkInterestText.Position = new Vector2(496f, 333f);
		this.networkInterestLabel = new Label(string.Empty, 24);
		this.networkInterestLabel.alignment = Alignment.TopRight;
		this.networkInterestLabel.Font = "Cafeteria-Regular";
		this.networkInterestLabel.Colour = new Color32(58, 29, 0, 255);
		this.networkInterestLabel.Position = new Vector2(657f, 336f);
		this.networkReputationText = new Label("rep_progression", 24);
		this.networkReputationText.alignment = Alignment.TopRight;
		this.networkReputationText.Font = "Cafeteria-Bold";
		this.networkReputationText.Colour = new Color32(58, 29, 0, 255);
		this.networkReputationText.Position = new Vector2(496f, 251f);
		this.cashBanner = new GUIWrapper("banner_medium.png");
		this.cashBanner.Position = new Vector2(310f, 94f);
		// The cash-flow panel uses the same two-column pattern: captions right-aligned at x = 464
		// and values at x = 599, one row per figure, top to bottom at y 193, 231, 284, 321, 371
		// and 421.
		Label cashBannerLabel = new Label("overzicht_kasstroom", 36);
		cashBannerLabel.alignment = Alignment.TopCentre;
		cashBannerLabel.Colour = new Color32(255, 204, 0, 255);
		cashBannerLabel.Font = "Cafeteria-Regular";
		cashBannerLabel.Position = new Vector2(480f, 99f);
		this.cashBanner.label = cashBannerLabel;
		this.cashKasText = new Label("In_kas", 24);
		this.cashKasText.Font = "Cafeteria-Bold";
		this.cashKasText.Colour = new Color32(58, 29, 0, 255);
		this.cashKasText.alignment = Alignment.TopRight;
		this.cashKasText.Position = new Vector2(464f, 193f);
		this.cashKasLabel = new Label(string.Empty, 24);
		this.cashKasLabel.Font = "Cafeteria-Bold";
		this.cashKasLabel.Colour = new Color32(58, 29, 0, 255);
		this.cashKasLabel.alignment = Alignment.TopRight;
		this.cashKasLabel.Position = new Vector2(599f, 193f);
		this.cashInvestText = new Label("Investeringen", 24);
		this.cashInvestText.Font = "Cafeteria-Bold";
		this.cashInvestText.Colour = new Color32(58, 29, 0, 255);
		this.cashInvestText.alignment = Alignment.TopRight;
		this.cashInvestText.Position = new Vector2(464f, 231f);
		this.cashInvestLabel = new Label(string.Empty, 24);
		this.cashInvestLabel.Font = "Cafeteria-Bold";
		this.cashInvestLabel.Colour = new Color32(58, 29, 0, 255);
		this.cashInvestLabel.alignment = Alignment.TopRight;
		this.cashInvestLabel.Position = new Vector2(599f, 231f);
		this.cashPosessText = new Label("Bezittingen", 24);
		this.cashPosessText.Font = "Cafeteria-Bold";
		this.cashPosessText.Colour = new Color32(58, 29, 0, 255);
		this.cashPosessText.alignment = Alignment.TopRight;
		this.cashPosessText.Position = new Vector2(464f, 284f);
		this.cashPosessLabel = new Label(string.Empty, 24);
		this.cashPosessLabel.Font = "Cafeteria-Bold";
		this.cashPosessLabel.Colour = new Color32(58, 29, 0, 255);
		this.cashPosessLabel.alignment = Alignment.TopRight;
		this.cashPosessLabel.Position = new Vector2(599f, 284f);
		this.cashDebtText = new Label("Schuld", 24);
		this.cashDebtText.Font = "Cafeteria-Bold";
		// The debt caption alone is dark red (102, 0, 0); every other caption and value in this
		// panel is dark brown (58, 29, 0).
		this.cashDebtText.Colour = new Color32(102, 0, 0, 255);
		this.cashDebtText.alignment = Alignment.TopRight;
		this.cashDebtText.Position = new Vector2(464f, 321f);
		this.cashDebtLabel = new Label(string.Empty, 24);
		this.cashDebtLabel.Font = "Cafeteria-Bold";
		this.cashDebtLabel.Colour = new Color32(58, 29, 0, 255);
		this.cashDebtLabel.alignment = Alignment.TopRight;
		this.cashDebtLabel.Position = new Vector2(599f, 321f);
		this.cashWealthText = new Label("Eigen_vermogen", 24);
		this.cashWealthText.Font = "Cafeteria-Bold";
		this.cashWealthText.Colour = new Color32(58, 29, 0, 255);
		this.cashWealthText.alignment = Alignment.TopRight;
		this.cashWealthText.Position = new Vector2(464f, 371f);
		this.cashWealthLabel = new Label(string.Empty, 24);
		this.cashWealthLabel.Font = "Cafeteria-Bold";
		this.cashWealthLabel.Colour = new Color32(58, 29, 0, 255);
		this.cashWealthLabel.alignment = Alignment.TopRight;
		this.cashWealthLabel.Position = new Vector2(599f, 371f);
		this.cashProfitText = new Label("Verwachte_winst", 24);
		this.cashProfitText.Font = "Cafeteria-Bold";
		this.cashProfitText.Colour = new Color32(58, 29, 0, 255);
		this.cashProfitText.alignment = Alignment.TopRight;
		this.cashProfitText.Position = new Vector2(464f, 421f);
		this.cashProfitLabel = new Label(string.Empty, 24);
		this.cashProfitLabel.Font = "Cafeteria-Bold";
		this.cashProfitLabel.Colour = new Color32(58, 29, 0, 255);
		this.cashProfitLabel.alignment = Alignment.TopRight;
		this.cashProfitLabel.Position = new Vector2(599f, 421f);
		// The status screen stacks two panels: the costs panel at y = 63 and the smaller tax panel
		// at y = 431, each with a banner just above it.
		this.statusCostsBackground = new GUIWrapper("popupscreen_medium.png");
		this.statusCostsBackground.Position = new Vector2(306f, 63f);
		this.statusTaxBackground = new GUIWrapper("popupscreen_small.png");
		this.statusTaxBackground.Position = new Vector2(306f, 431f);
		this.statusCostsBanner = new GUIWrapper("banner_medium.png");
		this.statusCostsBanner.Position = new Vector2(310f, 24f);
		Label statusCostsBannerLabel = new Label("titel_bedrijfskosten", 30);
		statusCostsBannerLabel.alignment = Alignment.TopCentre;
		statusCostsBannerLabel.Font = "Cafeteria-Regular";
		statusCostsBannerLabel.Colour = new Color32(255, 204, 0, 255);
		statusCostsBannerLabel.Position = new Vector2(480f, 30f);
		this.statusCostsBanner.label = statusCostsBannerLabel;
		this.statusTaxBanner = new GUIWrapper("banner_medium.png");
		this.statusTaxBanner.Position = new Vector2(310f, 394f);
		Label statusTaxBannerLabel = new Label("titel_transactiekosten", 30);
		statusTaxBannerLabel.alignment = Alignment.TopCentre;
		statusTaxBannerLabel.Font = "Cafeteria-Regular";
		statusTaxBannerLabel.Colour = new Color32(255, 204, 0, 255);
		statusTaxBannerLabel.Position = new Vector2(480f, 402f);
		this.statusTaxBanner.label = statusTaxBannerLabel;
		this.statusCostsButton = new GUIWrapper(GUIType.Button, "button_groot.png");
		this.statusCostsButton.Position = new Vector2(689f, 16f);
		// The cost-overview button and its label share the Right|Top anchor, so the label stays on
		// the button when the layout shifts.
		this.statusCostsButton.AnchorFlag = (AnchorPointFlag.Right | AnchorPointFlag.Top);
		Label statusCostsButtonLabel = new Label("cost_overview", 36);
		statusCostsButtonLabel.AnchorFlag = this.statusCostsButton.AnchorFlag;
		statusCostsButtonLabel.alignment = Alignment.TopCentre;
		statusCostsButtonLabel.Font = "Cafeteria-Regular";
		statusCostsButtonLabel.Colour = new Color32(58, 29, 0, 255);
		statusCostsButtonLabel.Position = new Vector2(809f, 27f);
		this.statusCostsButton.label = statusCostsButtonLabel;
		this.statusPlusBar = new GUIWrapper("plus_balk.png");
		this.statusPlusBar.Position = new Vector2(365f, 347f);
		// The bulk and luxe tax columns are centred at x = 393 and x = 565, each with a title at y
		// = 460 and a value at y = 493.
		this.statusBulkTitle = new Label("transactie_bulk", 24);
		this.statusBulkTitle.alignment = Alignment.TopCentre;
		this.statusBulkTitle.Font = "Cafeteria-Bold";
		this.statusBulkTitle.Colour = new Color32(58, 29, 0, 255);
		this.statusBulkTitle.Position = new Vector2(393f, 460f);
		this.statusBulkLabel = new Label(string.Empty, 24);
		this.statusBulkLabel.alignment = Alignment.TopCentre;
		this.statusBulkLabel.Font = "Cafeteria-Bold";
		this.statusBulkLabel.Colour = new Color32(58, 29, 0, 255);
		this.statusBulkLabel.Position = new Vector2(393f, 493f);
		this.statusLuxeTitle = new Label("transactie_luxe", 24);
		this.statusLuxeTitle.alignment = Alignment.TopCentre;
		this.statusLuxeTitle.Font = "Cafeteria-Bold";
		this.statusLuxeTitle.Colour = new Color32(58, 29, 0, 255);
		this.statusLuxeTitle.Position = new Vector2(565f, 460f);
		this.statusLuxeLabel = new Label(string.Empty, 24);
		this.statusLuxeLabel.alignment = Alignment.TopCentre;
		this.statusLuxeLabel.Font = "Cafeteria-Bold";
		this.statusLuxeLabel.Colour = new Color32(58, 29, 0, 255);
		this.statusLuxeLabel.Position = new Vector2(565f, 493f);
		this.statusTotalCostTitle = new Label("totale_kosten", 24);
		this.statusTotalCostTitle.alignment = Alignment.TopRight;
		this.statusTotalCostTitle.Font = "Cafeteria-Bold";
		this.statusTotalCostTitle.Colour = new Color32(58, 29, 0, 255);
		this.statusTotalCostTitle.Position = new Vector2(467f, 361f);
		this.statusTotalCostLabel = new Label(string.Empty, 24);
		this.statusTotalCostLabel.alignment = Alignment.TopRight;
		this.statusTotalCostLabel.Font = "Cafeteria-Bold";
		this.statusTotalCostLabel.Colour = new Color32(58, 29, 0, 255);
		this.statusTotalCostLabel.Position = new Vector2(600f, 361f);
		// One caption/value pair per status category, counted by STATUS_WEALTH_NEEDED rather than
		// by STATUS_DRAW_ORDER. Row i sits at y = 81 + 30i, so row 3 is at y = 171.
		this.statusCostTitles = new Label[MapHaggleScreen.STATUS_WEALTH_NEEDED.Length];
		this.statusCostLabels = new Label[MapHaggleScreen.STATUS_WEALTH_NEEDED.Length];
		for (int i = 0; i < this.statusCostTitles.Length; i++) {
			this.statusCostTitles[i] = new Label(string.Empty, 24);
			this.statusCostTitles[i].alignment = Alignment.TopRight;
			this.statusCostTitles[i].Font = "Cafeteria-Bold";
			this.statusCostTitles[i].Colour = new Color32(58, 29, 0, 255);
			this.statusCostTitles[i].Position = new Vector2(467f, 81f + 30f * i);
			this.statusCostLabels[i] = new Label(string.Empty, 24);
			this.statusCostLabels[i].alignment = Alignment.TopRight;
			this.statusCostLabels[i].Font = "Cafeteria-Bold";
			this.statusCostLabels[i].Colour = new Color32(58, 29, 0, 255);
			this.statusCostLabels[i].Position = new Vector2(600f, 81f + 30f * i);
		}
		this.occupiedLabel = new Label(string.Empty, 22);
		this.occupiedLabel.Font = "Cafeteria-Regular";
		this.occupiedLabel.alignment = Alignment.TopCentre;
		this.occupiedLabel.Colour = Color.white;
		// Turned -39 degrees so the text runs diagonally.
		this.occupiedLabel.Rotation = -39f;
		// Sets literal text through TextAbs: "In use" only when the language is "en", the Dutch
		// text for every other language. The position offset below is also chosen per language.
		this.occupiedLabel.TextAbs = ((LanguageManager.Instance.language == "en") ? "In use" : "In gebruik");
		if (LanguageManager.Instance.language == "en") {
			this.occupiedLabel.Position = new Vector2(1f, 1f);
		} else {
			this.occupiedLabel.Position = new Vector2(3f, 10f);
		}
		// All six tutorial flags start false after each InitMenus call.
		this.hadTutorialNetwork = false;
		this.hadTutorialInvestments = false;
		this.hadTutorialStatus = false;
		this.hadTutorialCashFlow = false;
		this.hadTutorialCustomise = false;
		this.hadTutorialTax = false;
	}

	/// <summary>
	/// With newGame true, the tick and difficulty gate and every event call are skipped, and the
	/// locks are just set from current wealth.
	/// </summary>
	private void UpdateStatusCosts(bool newGame = false) {
		if (!newGame) {
			// Runs only on ticks where TickCount modulo 12 equals UPDATE_STATUS_COST_MONTH, so at
			// most once every 12 ticks. It is also skipped entirely below Normal difficulty.
			if (GameManager.Instance.TickCount % 12 != UPDATE_STATUS_COST_MONTH || GameManager.Instance.Player.GetDifficulty < Difficulty.Normal) {
				return;
			}
			// In year 1594 an extra first-time event fires before the regular status-cost event.
			if (GameManager.Instance.Date.Year == 1594) {
				EventManager.Instance.StatusCostFirstEvent();
			}
		}
		// The cost is sampled before the locks change so it can be compared with the cost after.
		int oldCosts = this.CalcStatusCosts();
		if (!newGame) {
			EventManager.Instance.StatusCostEvent(oldCosts);
		}
		int totalWealth = GameManager.Instance.Player.TotalWealth;
		// Every level of every category is re-evaluated on each run. A level unlocks when total
		// wealth reaches its threshold and is locked again when wealth is below it, so a drop in
		// wealth can relock levels unlocked earlier.
		for (int i = 0; i < MapHaggleScreen.STATUS_WEALTH_NEEDED.Length; i++) {
			for (int j = 0; j < MapHaggleScreen.STATUS_WEALTH_NEEDED[i].Length; j++) {
				if (totalWealth >= MapHaggleScreen.STATUS_WEALTH_NEEDED[i][j]) {
					GameManager.Instance.Player.Unlock(i, j);
				} else {
					GameManager.Instance.Player.Lock(i, j);
				}
			}
		}
		int newCosts = this.CalcStatusCosts();
		if (!newGame) {
			// A rise reports the new cost and a fall reports the old one. Equal costs fire neither
			// event.
			if (oldCosts < newCosts) {
				EventManager.Instance.StatusCostUpEvent(newCosts);
			} else if (oldCosts > newCosts) {
				EventManager.Instance.StatusCostDownEvent(oldCosts);
			}
		}
	}

	/// <summary>
	/// Sums, over every category in STATUS_COST, the cost of the level the player has equipped.
	/// StatusEquiped returning -1 means nothing is equipped there, which adds 0. For example, level
	/// 2 costing 50 in category 0 and nothing in category 1 gives 50.
	/// </summary>
	private int CalcStatusCosts() {
		int totalCosts = 0;
		for (int i = 0; i < MapHaggleScreen.STATUS_COST.Length; i++) {
			int equippedLevel;
			if ((equippedLevel = GameManager.Instance.Player.StatusEquiped(i)) != -1) {
				totalCosts += MapHaggleScreen.STATUS_COST[i][equippedLevel];
			}
		}
		return totalCosts;
	}

	private void DrawMenuButtons() {
		// The fade value grows by frame time and is clamped to [0, 1]. It reaches 1 after one
		// second of accumulated frames and stays there unless changed elsewhere.
		this.tutorialButtonsTimer = Mathf.Clamp01(this.tutorialButtonsTimer + Time.deltaTime);
		// Saves the current tint so the grey applied while karel is active can be undone at the
		// end and does not tint later GUI calls.
		Color color = GUI.color;
		if (this.karel.Active) {
			GUI.color = Color.grey;
		}
		// The button of the open menu is drawn 15 units higher (negative y offset) to mark it as
		// selected.
		this.investmentsButton.Render(new Vector2(0f, (this.menuState == MenuState.Investments) ? -15 : 0), this.tutorialButtonsTimer);
		this.cardsButton.Render(new Vector2(0f, (this.menuState == MenuState.Cards) ? -15 : 0), this.tutorialButtonsTimer);
		this.statusButton.Render(new Vector2(0f, (this.menuState == MenuState.Status) ? -15 : 0), this.tutorialButtonsTimer);
		this.cashFlowButton.Render(new Vector2(0f, (this.menuState == MenuState.CashFlow) ? -15 : 0), this.tutorialButtonsTimer);
		this.menuButton.Enabled = (this.menuState == MapHaggleScreen.MenuState.None);
		if (this.menuState != MapHaggleScreen.MenuState.None) {
			this.menuButton.Render();
		}
		GUI.color = color;
	}

	/// <summary>
	/// The stocks argument shifts the whole graph: the origin x is 72 + stocks and the baseline is
	/// 319 + 4·stocks. With stocks = 5 that gives x 77 and baseline 339.
	/// </summary>
	private void DrawInspectGraph(int stocks = 0) {
		float originX = 72 + stocks;
		float baseY = 404 + 4 * stocks - 85;
		Color color = GUI.color;
		GUI.color = Color.black;
		float[] history = this.inspectCard.History;
		float lastY = 0f;
		// n history points give n - 1 segments; a history of fewer than two points draws no line,
		// leaving lastY at 0 so the label sits near the top.
		for (int i = 0; i < history.Length - 1; i++) {
			float x1 = originX + 80f * i;
			float x2 = x1 + 80f;
			// Points are 80 units apart. Heights are scaled so HighestHistory sits 32 units above
			// the baseline, and a value of half the highest sits 16 above.
			float y1 = baseY - 32f * (history[i] / this.inspectCard.HighestHistory);
			float y2 = baseY - 32f * (history[i + 1] / this.inspectCard.HighestHistory);
			lastY = y2;
			Vector2 pivot = new Vector2(x1, y1);
			float xChange = x2 - x1;
			float yChange = y2 - y1;
			// Each segment is a textured strip as long as the distance between its endpoints,
			// rotated about its start point. From (72, 319) to (152, 287), xChange is 80 and
			// yChange is -32, giving a length of about 86.2 and an angle of about -21.8 degrees
			// (57.29578 converts radians to degrees).
			float length = Mathf.Sqrt(xChange * xChange + yChange * yChange);
			float angle = Mathf.Atan2(yChange, xChange) * 57.29578f;
			Matrix4x4 matrix = GUI.matrix;
			// The rotation is built from identity and then pre-multiplied by
			// Screen.DEFAULT_MATRIX, so it turns in layout coordinates before the screen scaling.
			// Restoring the saved matrix after each segment keeps rotations from piling up.
			GUI.matrix = Matrix4x4.identity;
			GUIUtility.RotateAroundPivot(angle, pivot);
			GUI.matrix = Screen.DEFAULT_MATRIX * GUI.matrix;
			GUI.DrawTexture(new Rect(x1, y1, length, GRAPH_LINE_THICKNESS), this.line);
			GUI.matrix = matrix;
		}
		// Prints the last history value, rounded, as a percentage at x = 405, level with the end
		// of the line.
		GUIWrapper.Label(new Rect(405f, lastY - 8f, 100f, 40f), Mathf.RoundToInt(history[history.Length - 1]) + "%", null);
		GUI.color = color;
		// Besides restoring the tint, this leaves the skin's label text colour set to white for
		// later labels.
		GUI.skin.label.normal.textColor = Color.white;
	}

	/// <summary>
	/// Draws the same kind of line graph as DrawInspectGraph, from a fixed origin at x = 462 with a
	/// baseline at y = 257. The largest worth plots 70 units above the baseline.
	/// </summary>
	private void DrawInspectWorthGraph() {
		Color color = GUI.color;
		GUI.color = Color.black;
		// Works on a float copy of the card's worth history; the values are read through this
		// local array.
		float[] worthHistory = new float[this.inspectCard.WorthHistory.Length];
		for (int i = 0; i < worthHistory.Length; i++) {
			worthHistory[i] = this.inspectCard.WorthHistory[i];
		}
		float highestWorth = this.inspectCard.HighestWorth;
		float lastY = 0f;
		// Near-zero maxima would make the division blow up, so a flat line 240 units long is drawn
		// on the baseline instead, and the label then sits at height -8 because lastY stays 0.
		if (Mathf.Abs(highestWorth) > 0.001f) {
			for (int j = 0; j < worthHistory.Length - 1; j++) {
				float x1 = 462f + 80f * j;
				float x2 = x1 + 80f;
				float y1 = 257f - 70f * (worthHistory[j] / highestWorth);
				float y2 = 257f - 70f * (worthHistory[j + 1] / highestWorth);
				lastY = y2;
				Vector2 pivot = new Vector2(x1, y1);
				float xChange = x2 - x1;
				float yChange = y2 - y1;
				float length = Mathf.Sqrt(xChange * xChange + yChange * yChange);
				float angle = Mathf.Atan2(yChange, xChange) * 57.29578f;
				Matrix4x4 matrix = GUI.matrix;
				GUI.matrix = Matrix4x4.identity;
				GUIUtility.RotateAroundPivot(angle, pivot);
				GUI.matrix = Screen.DEFAULT_MATRIX * GUI.matrix;
				GUI.DrawTexture(new Rect(x1, y1, length, GRAPH_LINE_THICKNESS), this.line);
				GUI.matrix = matrix;
			}
		} else {
			GUI.DrawTexture(new Rect(462f, 257f, 240f, 3f), this.line);
		}
		// The percentage label sits 245 units right of the screen's horizontal midpoint and shows
		// the rounded last worth value.
		GUIWrapper.Label(new Rect(Screen.MID_SCREEN.x + 245f, lastY - 8f, 200f, 40f), Mathf.RoundToInt(this.inspectCard.WorthHistory[worthHistory.Length - 1]) + "%", null);
		GUI.color = color;
	}
}
