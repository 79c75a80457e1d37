/*
 * Builds every widget, list and array the map and haggle screens use each time the screen is
 * activated, and resets the end state and month overview so nothing from a previous game shows.
 * Most fields are rebuilt on every call, but karel and mapCards are only created when they are
 * still null, so they survive reactivation. InitNewGame decides how a new game begins: if a "name"
 * key is already stored in PlayerPrefs it only sets showNoTutorial, otherwise it calls
 * ActivateNewGame with the tutorial on. ActivateNewGame empties the map cards, unlocks investment
 * (0, 0), then starts either the tutorial or a save, and last recomputes status costs and incomes.
 */
using UnityEngine;

public partial class MapHaggleScreen : BaseScreen
{
	/// <summary>
	/// Everything after the music call replaces the screen's fields with new objects, so any layout
	/// or list state left from an earlier activation is lost. InitMenus runs last, after all labels
	/// and buttons below exist.
	/// </summary>
	public override void Activate()
	{
		// A 1x1 texture holding one white pixel. Apply uploads the SetPixel change to the texture;
		// without it the pixel would not be updated.
		line = new Texture2D(1, 1);
		line.SetPixel(0, 0, Color.white);
		line.Apply();

		miniRect = new Rect(460, 361, 364, 100);

		// One slot per investment category, matching the three category buttons and the three rows
		// of mapPeople. The same arrays are allocated again further down.
		newInvestAdded = new int[3];
		numInvestCount = new int[3];
		
		SoundManager.Instance.PlayMusic("ambient_met_muziek", 0.5f);
		
		// Reset on every activation so a previous game's end state and month overview do not carry over.
		endState = EndState.None;
		showPasstime = false;
	
		// Initialise all network lists
		incomeCards = new MyList<NetworkCard>[13];
		outgoCards = new MyList<NetworkCard>[13];
		// One loop fills both arrays because they share a length.
		for(int i = 0; i < incomeCards.Length; i++)
		{
			incomeCards[i] = new MyList<NetworkCard>();
			outgoCards[i] = new MyList<NetworkCard>();
		}
		
		//Init Karel here (can't do that in an object constructor, needs GL time to create the rendertexture)
		if(karel == null)
		{
			// Only created when null, so the same instance is kept across activations.
			karel = new Karel();
		}
		
		// New empty lists on every activation, so cards from a previous game are dropped.
		playerCards = new MyList<NetworkCard>();
		currentPlayedCards = new MyList<NetworkCard>();
		
		//MAP SCREEN GUI Initialisation
		calendar = new GUIWrapper("gui_kalender_overzicht.png");
		calendar.AnchorFlag = AnchorPointFlag.Left | AnchorPointFlag.Top;
		
		background = new Background();
		
		// LEFT HUD
		hudLeft = new GUIWrapper("gui_balk_bodem.png");
		hudLeft.AnchorFlag = AnchorPointFlag.Left | AnchorPointFlag.Bottom;
		// Puts the bar flush with the bottom: y is the screen height minus the bar's own height.
		hudLeft.Position = new Vector2(0, Screen.HEIGHT - hudLeft.size.y);
		
		hudRight = new GUIWrapper("gui_balk_bodem.png");
		hudRight.AnchorFlag = AnchorPointFlag.Right | AnchorPointFlag.Bottom;
		// Same coordinates as the left bar, but with the Right flag instead of Left.
		hudRight.Position = hudLeft.Position;
		
		// HUD Icons
		hudWealth = new GUIWrapper("gui_kas.png");
		hudWealth.AnchorFlag = AnchorPointFlag.Left | AnchorPointFlag.Bottom;
		// The three HUD icons form one row at y 582. Each one starts 10 px after the right edge of
		// the one before. For example, if gui_kas.png is 150 px wide, hudDebt starts at x 10 + 150
		// + 10 = 170.
		hudWealth.Position = new Vector2(10, 582);
		
		hudDebt = new GUIWrapper("gui_krediet.png");
		hudDebt.AnchorFlag = AnchorPointFlag.Left | AnchorPointFlag.Bottom;
		hudDebt.Position = new Vector2(hudWealth.Position.x + hudWealth.size.x + 10, 582);
		
		hudDate = new GUIWrapper("gui_kalender.png");
		hudDate.AnchorFlag = AnchorPointFlag.Left | AnchorPointFlag.Bottom;
		hudDate.Position = new Vector2(hudDebt.Position.x + hudDebt.size.x + 10, 582);
		
		calenderTop = new GUIWrapper("gui_kalender_overlay.png");
		calenderTop.AnchorFlag = AnchorPointFlag.Left | AnchorPointFlag.Top;
		
		// HAGGLE SCREEN COMPONENTS
		
		// HUD
		haggleHud = new GUIWrapper("background_crediteuren.png");
		haggleHud.AnchorFlag = AnchorPointFlag.Bottom;
		haggleHud.Position = new Vector2(0f, Screen.HEIGHT - haggleHud.size.y);
		// The horizontal scale is WIDTH_FACTOR but never below 1, so the bar can stretch on wider
		// screens and never shrinks under its native width.
		haggleHud.Scale = new Vector2(Mathf.Max(Screen.WIDTH_FACTOR, 1f), 1f);

		showTutorialPopup = new GUIWrapper("name_popup.png");
		showTutorialPopup.Position = new Vector2(294, 170);
		
		// Three categories with nine images each, loaded by row and column index as
		// investering{i}_{j}.png.
		mapPeople = new GUIWrapper[3][];
		
		for(int i = 0; i < mapPeople.Length; i++)
		{
			mapPeople[i] = new GUIWrapper[9];
			for(int j = 0; j < mapPeople[i].Length; j++)
			{
				mapPeople[i][j] = new GUIWrapper(string.Format("investering{0}_{1}.png", i, j));
			}
		}
		
		// Four rows where the last row has only 5 entries instead of 9. miniColours and outThumbs
		// use the same shape, so indices into one are valid in the others.
		networkPeople = new GUIWrapper[4][];
		
		for(int i = 0; i < networkPeople.Length; i++)
		{
			networkPeople[i] = new GUIWrapper[(i == 3)? 5 : 9];
			for(int j = 0; j < networkPeople[i].Length; j++)
			{
				networkPeople[i][j] = new GUIWrapper(string.Format("crediteur{0}_{1}.png", i, j));
			}
		}
		
		detailBack = new GUIWrapper(new Vector2(52, 106), "investeringscherm.png", null);
		investBack = new GUIWrapper(new Vector2(52, 106), "beleggingscherm.png", null);
		insurancePopup = new GUIWrapper("background_scherm_algemeen.png");
		insurancePopup.Position = new Vector2(207, 135);
		
		skipTutorialText = new Label("Tutorial_overslaan", 39);
		skipTutorialText.Font = "Cafeteria-Regular";
		skipTutorialText.Colour = new Color32(255, 255, 153, 255);
		skipTutorialText.alignment = Alignment.TopLeft;
		skipTutorialText.Position = new Vector2(317, 185);
		// The width is twice the distance from the label's left edge to mid-screen, so the text
		// box is centred on mid-screen. With MID_SCREEN.x at 480 the width is (480 - 317) * 2 =
		// 326, and the box spans 317 to 643.
		skipTutorialText.Size = new Vector2((Screen.MID_SCREEN.x - skipTutorialText.Position.x) * 2, 400);
		skipTutorialText.TextWrap = true;
		
		expectedIncomeText = new Label("Verwachte_inkomsten", 21);
		expectedIncomeText.Font = "Cafeteria-Bold";
		expectedIncomeText.Colour = new Color32(58, 29, 0, 255);
		expectedIncomeText.Position = new Vector2(476, 163);
		// Starts blank and is right-aligned at x 769, so the amount filled in later ends at a
		// fixed edge next to its caption. Income is drawn green, outgo red.
		expectedIncomeLabel = new Label(string.Empty, 21);
		expectedIncomeLabel.Font = "Cafeteria-Bold";
		expectedIncomeLabel.Colour = new Color(0f, 0.7f, 0f, 1f);
		expectedIncomeLabel.alignment = Alignment.TopRight;
		expectedIncomeLabel.Position = new Vector2(769, 163);

		expectedOutgoText = new Label("Verwachte_uitgaven", 21);
		expectedOutgoText.Font = "Cafeteria-Bold";
		expectedOutgoText.Colour = new Color32(58, 29, 0, 255);
		expectedOutgoText.Position = new Vector2(476, 193);
		expectedOutgoLabel = new Label(string.Empty, 21);
		expectedOutgoLabel.Font = "Cafeteria-Bold";
		expectedOutgoLabel.Colour = new Color(1f, 0f, 0f, 1f);
		expectedOutgoLabel.alignment = Alignment.TopRight;
		expectedOutgoLabel.Position = new Vector2(769, 193);

		totalWealthLabel = new Label(string.Empty, 21);
		totalWealthLabel.Font = "Cafeteria-Bold";
		totalWealthLabel.Colour = new Color32(58, 29, 0, 255);
		totalWealthLabel.alignment = Alignment.TopCentre;
		totalWealthLabel.Position = new Vector2(623, 290);

		netWealthGraphText = new Label("Netto_eigen_vermogen", 16);
		netWealthGraphText.Font = "Cafeteria-Bold";
		netWealthGraphText.Colour = new Color32(58, 29, 0, 255);
		netWealthGraphText.alignment = Alignment.TopCentre;
		netWealthGraphText.Position = new Vector2(475, 400);

		proposalText = new Label("Investeringsvoorstel", 24);
		proposalText.Font = "Cafeteria-Bold";
		proposalText.Colour = new Color32(255, 204, 0, 255);
		proposalText.alignment = Alignment.TopCentre;
		proposalText.Position = new Vector2(252, 115);

		expectedProfitText = new Label("Verwachte_winst", 22);
		expectedProfitText.Font = "Cafeteria-Bold";
		expectedProfitText.Colour = new Color32(60, 29, 0, 255);
		expectedProfitText.alignment = Alignment.TopCentre;
		expectedProfitText.Position = new Vector2(336, 159);

		returnTimeText = new Label("Omloopsnelheid", 22);
		returnTimeText.Font = "Cafeteria-Bold";
		returnTimeText.Colour = new Color32(60, 29, 0, 255);
		returnTimeText.alignment = Alignment.TopCentre;
		returnTimeText.Position = new Vector2(336, 244);


		investmentText = new Label("Investering", 24);
		investmentText.Font = "Cafeteria-Bold";
		investmentText.Colour = new Color32(255, 204, 0, 255);
		investmentText.alignment = Alignment.TopCentre;
		investmentText.Position = new Vector2(643, 115);

		kasText = new Label("Kas", 22);
		kasText.Font = "Cafeteria-Bold";
		kasText.Colour = new Color32(255, 204, 0, 255);
		kasText.alignment = Alignment.TopRight;
		kasText.Position = new Vector2(542, 176);

		kredietText = new Label("Krediet", 22);
		kredietText.Font = "Cafeteria-Bold";
		kredietText.Colour = new Color32(255, 204, 0, 255);
		kredietText.alignment = Alignment.TopRight;
		kredietText.Position = new Vector2(542, 316);

		rendementText = new Label("Rendement_afgelopen_maanden", 22);
		rendementText.Font = "Cafeteria-Bold";
		rendementText.Colour = new Color32(60, 29, 0, 255);
		rendementText.alignment = Alignment.TopCentre;
		rendementText.Position = new Vector2(251, 333);

		expectedRendementText = new Label("Verwachte_rendement", 22);
		expectedRendementText.Font = "Cafeteria-Bold";
		expectedRendementText.Colour = new Color32(60, 29, 0, 255);
		expectedRendementText.alignment = Alignment.TopCentre;
		expectedRendementText.Position = new Vector2(331, 167);

		beleggenText = new Label("Beleggen", 16);
		beleggenText.Font = "Cafeteria-Regular";
		beleggenText.Colour = Screen.COLOUR_LIGHT;
		beleggenText.Position = new Vector2(623, 193);

		dagwaardeText = new Label("Dagwaarde_belegging", 22);
		dagwaardeText.Font = "Cafeteria-Bold";
		dagwaardeText.Colour = new Color32(58, 29, 0, 255);
		dagwaardeText.alignment = Alignment.TopCentre;
		dagwaardeText.Position = new Vector2(640, 169);

		dagwaardeLabel = new Label(string.Empty, 30);
		dagwaardeLabel.Font = "Cafeteria-Bold";
		dagwaardeLabel.Colour = new Color32(58, 29, 0, 255);
		dagwaardeLabel.alignment = Alignment.TopCentre;
		dagwaardeLabel.Position = new Vector2(647, 192);

		posessionText = new Label("Belegging_in_bezit", 22);
		posessionText.Font = "Cafeteria-Bold";
		posessionText.Colour = new Color32(255, 204, 0, 255);
		posessionText.alignment = Alignment.TopCentre;
		posessionText.Position = new Vector2(656, 380);

		posessionLabel = new Label(string.Empty, 22);
		posessionLabel.Font = "Cafeteria-Bold";
		posessionLabel.Colour = new Color32(255, 204, 0, 255);
		posessionLabel.alignment = Alignment.TopCentre;
		posessionLabel.Position = new Vector2(638, 435);

		confirmCancelText = new Label("Aflossing_investering", 32);
		confirmCancelText.Font = "Cafeteria-Regular";
		confirmCancelText.Colour = new Color32(255, 204, 0, 255);
		confirmCancelText.alignment = Alignment.TopCentre;
		confirmCancelText.Position = new Vector2(Screen.MID_SCREEN.x, 254);

		insuranceText = new Label("Offer_insurance", 34);
		insuranceText.Font = "Cafeteria-Regular";
		insuranceText.Colour = new Color32(255, 204, 0, 255);
		insuranceText.alignment = Alignment.TopLeft;
		insuranceText.TextWrap = true;
		insuranceText.Size = new Vector2(470, 500);
		insuranceText.Position = new Vector2(241, 158);

		// One count label per category. No Position is set here.
		numInvestmentsLabels = new Label[3];
		for(int i = 0; i < numInvestmentsLabels.Length; i++)
		{
			numInvestmentsLabels[i] = new Label(string.Empty, 22);
			numInvestmentsLabels[i].Font = "Cafeteria-Regular";
			numInvestmentsLabels[i].alignment = Alignment.TopCentre;
			numInvestmentsLabels[i].Colour = Color.black;
		}

		wealthLabel = new Label(string.Empty, 28);
		wealthLabel.Font = "Cafeteria-Regular";
		wealthLabel.Colour = new Color32(255, 204, 0, 255);
		wealthLabel.AnchorFlag = AnchorPointFlag.Left | AnchorPointFlag.Bottom;
		// The text starts 50 px (55 - 5) into the wealth icon, while the debt and date labels use
		// a 55 px offset. All three sit 19 px below the top of their icon.
		wealthLabel.Position = new Vector2(hudWealth.Position.x + 55 - 5, hudWealth.Position.y + 19);
		
		debtLabel = new Label(string.Empty, 28);
		debtLabel.Font = "Cafeteria-Regular";
		debtLabel.Colour = wealthLabel.Colour;
		debtLabel.AnchorFlag = AnchorPointFlag.Left | AnchorPointFlag.Bottom;
		debtLabel.Position = new Vector2(hudDebt.Position.x + 55, hudDebt.Position.y + 19);
		
		dateLabel = new Label(string.Empty, 28);
		dateLabel.Font = "Cafeteria-Regular";
		dateLabel.Colour = wealthLabel.Colour;
		dateLabel.AnchorFlag = AnchorPointFlag.Left | AnchorPointFlag.Bottom;
		dateLabel.Position = new Vector2(hudDate.Position.x + 55, hudDate.Position.y + 19);

		// Per investment/insurance labels
		returnTimeLabel = new Label(string.Empty, 30);
		returnTimeLabel.Font = "Cafeteria-Bold";
		returnTimeLabel.Colour = new Color32(60, 29, 0, 255);
		returnTimeLabel.alignment = Alignment.TopCentre;
		returnTimeLabel.Position = new Vector2(336, 271);

		projectedProfitLabel = new Label(string.Empty, 30);
		projectedProfitLabel.Font = "Cafeteria-Bold";
		projectedProfitLabel.Colour = new Color32(60, 29, 0, 255);
		projectedProfitLabel.alignment = Alignment.TopCentre;
		projectedProfitLabel.Position = new Vector2(336, 184);

		ownPayLabel = new Label(string.Empty, 30);
		ownPayLabel.Font = "Cafeteria-Bold";
		ownPayLabel.Colour = new Color32(255, 204, 0, 255);
		ownPayLabel.alignment = Alignment.TopCentre;
		ownPayLabel.Position = new Vector2(683, 171);

		otherPayLabel = new Label(string.Empty, 30);
		otherPayLabel.Font = "Cafeteria-Bold";
		otherPayLabel.Colour = new Color32(255, 204, 0, 255);
		otherPayLabel.alignment = Alignment.TopCentre;
		otherPayLabel.Position = new Vector2(683, 309);

		// Bar graph labels
		monthTexts = new Label[12];
		incomeTexts = new Label[13];
		outgoTexts = new Label[13];
		
		// The loop runs over all 13 income slots. The guard stops month labels at twelve, so index
		// 12 only gets an income and an outgo label.
		for(int i = 0; i < incomeTexts.Length; i++)
		{
			if(i < monthTexts.Length)
			{
				// The month name is the enum member for i + 1, so i = 0 gives the name of
				// GameManager.Months value 1.
				monthTexts[i] = new Label(((GameManager.Months)(i + 1)).ToString(), 14);
				monthTexts[i].Font = "Cafeteria-Bold";
				monthTexts[i].Colour = new Color32(255, 242, 194, 255);
				monthTexts[i].alignment = Alignment.TopCentre;
			}

			incomeTexts[i] = new Label(string.Empty, 24);
			incomeTexts[i].Font = "Cafeteria-Regular";
			incomeTexts[i].Colour = new Color32(0, 0, 0, 255);
			incomeTexts[i].alignment = Alignment.TopCentre;

			outgoTexts[i] = new Label(string.Empty, 24);
			outgoTexts[i].Font = "Cafeteria-Regular";
			outgoTexts[i].Colour = Color.black;
			outgoTexts[i].alignment = Alignment.TopCentre;
		}
		
		//dynamic textures init
		miniColours = new GUIWrapper[4][];
		
		for(int i = 0; i < miniColours.Length; i++)
		{
			miniColours[i] = new GUIWrapper[(i == 3)? 5 : 9];
			for(int j = 0; j < miniColours[i].Length; j++)
			{
				miniColours[i][j] = new GUIWrapper(string.Format("mini_crediteur{0}_{1}.png", i, j));
			}
		}
		
		inThumbs = new GUIWrapper[3][];
		
		for(int i = 0; i < inThumbs.Length; i++)
		{
			inThumbs[i] = new GUIWrapper[9];
			for(int j = 0; j < inThumbs[i].Length; j++)
			{
				// Unlike the outgo thumbnails, the income thumbnails are buttons.
				inThumbs[i][j] = new GUIWrapper(GUIType.Button, string.Format("mini_investering{0}_{1}.png",i, j), null);
			}
		}
		
		// Filled from miniColours rather than from new images. Both jagged arrays must keep the
		// same shape, with 5 entries in row 3, or the copy loop indexes out of range.
		outThumbs = new GUIWrapper[4][];
		for(int i  = 0; i < outThumbs.Length; i++)
		{
			outThumbs[i] = new GUIWrapper[i == 3? 5 : 9];
			for(int j = 0; j < outThumbs[i].Length; j++)
			{
				outThumbs[i][j] = miniColours[i][j];
			}
		}


		//gui center init
		firstPeople = new GUIWrapper[3][];
		for(int i = 0; i < firstPeople.Length; i++)
		{
			firstPeople[i] = new GUIWrapper[9];
			for(int j = 0; j < firstPeople[i].Length; j++)
			{
				firstPeople[i][j] = new GUIWrapper(string.Format("investering{0}_{1}.png", i, j));
				// Centres the image horizontally and puts its bottom edge on the vertical middle.
				// For a 200x300 image with MID_SCREEN at (480, 320), Position is (380, 20).
				firstPeople[i][j].Position = new Vector2(Screen.MID_SCREEN.x - firstPeople[i][j].size.x * 0.5f,
				                                         Screen.MID_SCREEN.y - firstPeople[i][j].size.y);
			}
		}

		float centreX = Screen.MID_SCREEN.x;
		
		categories = new GUIWrapper[3];
		
		for(int i = 0; i < categories.Length; i++)
		{
			categories[i] = new GUIWrapper(GUIType.Button, string.Format("button_investering{0}.png", i), null);
			// The row of category buttons is centred on mid-screen with 15 px gaps. For example,
			// with buttons 200 px wide, rowWidth = 3*200 + 2*15 = 630 and rowStartX = mid.x - 315. The
			// buttons then start at rowStartX, rowStartX + 215 and rowStartX + 430.
			float rowWidth = categories.Length * categories[i].size.x + (categories.Length-1) * 15;
			// rowWidth uses the current button's own width, so the row stays centred only while
			// all three button images are equally wide.
			float rowStartX = centreX - rowWidth*0.5f;
			categories[i].Position = new Vector2(rowStartX + (categories[i].size.x + 15) * i, 258);
		}
		
		categoryBulkText = new Label("Bulk", 32);
		categoryBulkText.Font = "Cafeteria-Regular";
		categoryBulkText.Colour = Screen.COLOUR_DARK;
		categoryBulkText.alignment = Alignment.TopCentre;
		// Each category caption is centred on its button minus 10 px and placed 5 px below the
		// button's top edge.
		categoryBulkText.Position = new Vector2(categories[0].Position.x + categories[0].size.x * 0.5f - 10, categories[0].Position.y + 5);
		
		categoryLuxeText = new Label("Luxe", 32);
		categoryLuxeText.Font = "Cafeteria-Regular";
		categoryLuxeText.Colour = Screen.COLOUR_DARK;
		categoryLuxeText.alignment = Alignment.TopCentre;
		categoryLuxeText.Position = new Vector2(categories[1].Position.x + categories[1].size.x * 0.5f - 10, categories[1].Position.y + 5);
		
		categoryBeleggenText = new Label("Beleggen", 32);
		categoryBeleggenText.Font = "Cafeteria-Regular";
		categoryBeleggenText.Colour = Screen.COLOUR_DARK;
		categoryBeleggenText.alignment = Alignment.TopCentre;
		categoryBeleggenText.Position = new Vector2(categories[2].Position.x + categories[2].size.x * 0.5f - 10, categories[2].Position.y + 5);
		
		unlockedIcons = new GUIWrapper[27];
		for(int i = 0; i < unlockedIcons.Length; i++)
		{
			// i/9 gives the row and i%9 the column over 27 = 3 x 9 icons. For example, i = 20
			// loads trade_product2_2.png.
			unlockedIcons[i] = new GUIWrapper(string.Format("trade_product{0}_{1}.png", i/9, i%9));
		}
	
		slideThumb = new GUIWrapper(new Vector2(0, 217), "button_slider_investering.png", null);
		repBarFill = new GUIWrapper("reputatie_groene_balk.png");
		repBarFillSmall = new GUIWrapper("reputatie_groene_balk_klein.png");
		
		//gui misc init
		incomes = new float[13];
		oldIncomes = new float[13];
		outgoes = new float[13];
		oldOutgoes = new float[13];
		incomeDrawHeight = new float[13];
		oldIncomeDrawHeight = new float[13];
		outgoDrawHeight = new float[13];
		oldOutgoDrawHeight = new float[13];
		
		newInvestAdded = new int[3];
		numInvestCount = new int[3];
		
		yes = new GUIWrapper(GUIType.Button, "button_ja.png", null);
		no = new GUIWrapper(GUIType.Button, "button_nee.png", null);
		
		cancel = new GUIWrapper(GUIType.Button, "button_cancel_invest.png", null);
		Label cancelLabel = new Label("cancel_invest", 20);
		cancelLabel.Font = "Cafeteria-Bold";
		cancelLabel.Colour = Color.red;
		cancelLabel.alignment = Alignment.TopCentre;
		// The label gets the button's size and wraps text. Style alignment MiddleCenter centres
		// the wrapped text inside that area, and x is half the button width.
		cancelLabel.Size = cancel.size;
		cancelLabel.TextWrap = true;
		cancelLabel.Style.alignment = TextAnchor.MiddleCenter;
		cancelLabel.Position = new Vector2(cancel.size.x * 0.5f, 0);
		// Attached to the button, so it is drawn as part of cancel.
		cancel.label = cancelLabel;
		
		returnButton = new GUIWrapper(GUIType.Button, "button_terug.png", null);
		returnButton.AnchorFlag = AnchorPointFlag.Left;
		// Places the button 10 px from the left edge and centres it vertically: mid-screen y minus
		// half its height.
		returnButton.Position = new Vector2(10, Screen.MID_SCREEN.y - returnButton.size.y * 0.5f);
		
		titleProfitLoss = new Label("Winst_verlies", 21);
		titleProfitLoss.Font = "Cafeteria-Bold";
		titleProfitLoss.Colour = Screen.COLOUR_DARK;
		titleProfitLoss.Position = new Vector2(190, 163);
		
		titleInterestPaid = new Label("Betaalde_rente", 21);
		titleInterestPaid.Font = "Cafeteria-Bold";
		titleInterestPaid.Colour = Screen.COLOUR_DARK;
		titleInterestPaid.Position = new Vector2(190, 193);
			
		totalIncomeLabel = new Label(string.Empty, 21);
		totalIncomeLabel.Font = "Cafeteria-Bold";
		totalIncomeLabel.Colour = new Color(0f, 0.7f, 0f, 1f);
		totalIncomeLabel.alignment = Alignment.TopRight;
		totalIncomeLabel.Position = new Vector2(454, 163);																
		
		totalOutgoLabel = new Label(string.Empty, 21);
		totalOutgoLabel.Font = "Cafeteria-Bold";
		totalOutgoLabel.Colour = new Color(1f, 0f, 0f, 1f);
		totalOutgoLabel.alignment = Alignment.TopRight;
		totalOutgoLabel.Position = new Vector2(454, 193);							

		// These menu labels are locals. They only live on as the labels passed into the menu
		// buttons below.
		Label menuMainLabel = new Label("Hoofd_menu", 32);
		menuMainLabel.Font = "Cafeteria-Regular";
		menuMainLabel.Colour = Screen.COLOUR_DARK;
		menuMainLabel.alignment = Alignment.TopCentre;
		menuMainLabel.Position = new Vector2(480, 175);
		
		Label menuSoundOnLabel = new Label("Geluid_aan", 32);
		menuSoundOnLabel.Font = "Cafeteria-Regular";
		menuSoundOnLabel.Colour = Screen.COLOUR_DARK;
		menuSoundOnLabel.alignment = Alignment.TopCentre;
		menuSoundOnLabel.Position = new Vector2(480, 303);
		
		Label menuSoundOffLabel = new Label("Geluid_uit", 32);
		menuSoundOffLabel.Font = "Cafeteria-Regular";
		menuSoundOffLabel.Colour = Screen.COLOUR_DARK;
		menuSoundOffLabel.alignment = Alignment.TopCentre;
		// Sound on and sound off use the same y, just as their buttons share one position.
		menuSoundOffLabel.Position = new Vector2(480, menuSoundOnLabel.Position.y);
		
		Label menuContinueLabel = new Label("Verder_spel", 32);
		menuContinueLabel.Font = "Cafeteria-Regular";
		menuContinueLabel.Colour = Screen.COLOUR_DARK;
		menuContinueLabel.alignment = Alignment.TopCentre;
		menuContinueLabel.Position = new Vector2(480, 367);
		
		Label menuHighscoreLabel = new Label(string.Empty, 32);
		menuHighscoreLabel.Font = "Cafeteria-Regular";
		menuHighscoreLabel.Colour = Screen.COLOUR_DARK;
		menuHighscoreLabel.alignment = Alignment.TopCentre;
		menuHighscoreLabel.Position = new Vector2(480, 239);
		// This label is built with an empty string and gets its text only through TextAbs, unlike
		// the other menu labels.
		menuHighscoreLabel.TextAbs = "HIGHSCORES";

		menuCertainText = new Label("Weet_je_het_zeker", 32);
		menuCertainText.Font = "Cafeteria-Regular";
		menuCertainText.Colour = new Color32(255, 204, 0, 255);
		menuCertainText.alignment = Alignment.TopCentre;
		menuCertainText.Position = new Vector2(Screen.MID_SCREEN.x + 73, 180);
		menuCertainText.Style.alignment = TextAnchor.UpperCenter;
		menuCertainText.Size = new Vector2(350, 400);
		menuCertainText.TextWrap = true;
		
		menuMainButton = new GUIWrapper(GUIType.Button, "button_groot.png", menuMainLabel);
		menuMainButton.Position = new Vector2(357, 164);
		
		menuHighscoreButton = new GUIWrapper(GUIType.Button, "button_groot.png", menuHighscoreLabel);
		// The big menu buttons are stacked at x 357, each 8 px below the one above. With 56 px
		// tall buttons the y values are 164, 228 and 292, with continue at 356.
		menuHighscoreButton.Position = new Vector2(357, menuMainButton.Position.y + menuMainButton.size.y + 8);
		
		menuSoundOnButton = new GUIWrapper(GUIType.Button, "button_groot.png", menuSoundOnLabel);
		menuSoundOnButton.Position = new Vector2(357, menuHighscoreButton.Position.y + menuHighscoreButton.size.y + 8);
		
		menuSoundOffButton = new GUIWrapper(GUIType.Button, "button_groot.png", menuSoundOffLabel);
		// Uses the sound-on button's position, so the continue button's y also depends on it.
		menuSoundOffButton.Position = menuSoundOnButton.Position;	
		
		menuContinueButton = new GUIWrapper(GUIType.Button, "button_groot.png", menuContinueLabel);
		menuContinueButton.Position = new Vector2(357, menuSoundOffButton.Position.y + menuSoundOffButton.size.y + 8);
		
		// Placed 100 px in from the right of the screen and 12 px below the calendar's height,
		// anchored right and top.
		passtime = new GUIWrapper(GUIType.Button, new Vector2(Screen.SCREEN_SIZE.x - 100, calendar.size.y + 12), "button_skip_tekst.png", null);
		passtime.AnchorFlag = AnchorPointFlag.Right | AnchorPointFlag.Top;
		
		monthOverviewBackground = new GUIWrapper(new Vector2(175, 108), "scherm_maand_overzicht.png", null);
		
		monthOverviewLabel = new Label("titel_maand_overview", 22);
		monthOverviewLabel.alignment = Alignment.TopCentre;
		monthOverviewLabel.Colour = new Color32(255, 204, 0, 255);
		monthOverviewLabel.Font = "Cafeteria-Bold";
		monthOverviewLabel.Position = new Vector2(323, 123);
		
		monthAffairsLabel = new Label("invest_maand_overview", 22);
		monthAffairsLabel.alignment = Alignment.TopCentre;
		monthAffairsLabel.Colour = new Color32(255, 204, 0, 255);
		monthAffairsLabel.Font = "Cafeteria-Bold";
		monthAffairsLabel.Position = new Vector2(323, 232);
		
		monthForecastLabel = new Label("forecast", 22);
		monthForecastLabel.alignment = Alignment.TopCentre;
		monthForecastLabel.Colour = new Color32(255, 204, 0, 255);
		monthForecastLabel.Font = "Cafeteria-Bold";
		monthForecastLabel.Position = new Vector2(623, 123);
		
		monthStatusLabel = new Label("company_status", 22);
		monthStatusLabel.alignment = Alignment.TopCentre;
		monthStatusLabel.Colour = new Color32(255, 204, 0, 255);
		monthStatusLabel.Font = "Cafeteria-Bold";
		monthStatusLabel.Position = new Vector2(623, 232);
		
		newInvestment = new GUIWrapper("button_overlay.png");
		
		newInvestmentLabel = new Label(string.Empty, 28);
		newInvestmentLabel.Font = "Cafeteria-Regular";
		newInvestmentLabel.alignment = Alignment.TopCentre;
		newInvestmentLabel.Colour = Color.white;
		// The caption is turned -39 degrees so it lies across the overlay image.
		newInvestmentLabel.Rotation = -39;
		// Only the English language gets "New". Every other language value gets "Nieuw".
		newInvestmentLabel.TextAbs = LanguageManager.Instance.language == "en" ? "New" : "Nieuw";
		
		// The English text is moved up 5 px more than the Dutch one (-4 against 1).
		if(LanguageManager.Instance.language == "en")
		{
			newInvestmentLabel.Position = new Vector2(1, -4);
		}
		else
		{	
			newInvestmentLabel.Position = new Vector2(1, 1);
		}
		
		buy = new GUIWrapper(GUIType.Button, "button_koop_belegging.png", null);
		sell = new GUIWrapper(GUIType.Button, "button_verkoop_belegging.png", null);

		// Both indices start at -1, a value no array index can take.
		slideCard = miniSlideCard = -1;
		
		askNoTutorial = 0;

		// Only created when null, so cards already on the map survive reactivation.
		// ActivateNewGame replaces them every time it runs.
		if(mapCards == null)
		{
			//3 array: middle, left, right
			mapCards = new MyList<NetworkCard>[3];
			
			for(int i = 0; i < 3; i++)
			{
				mapCards[i] = new MyList<NetworkCard>();
			}
		}

		InitMenus();
	}
	
	/// <summary>
	/// Nothing runs when the fade-in ends.
	/// </summary>
	public override void FadedIn ()
	{
	}
	
	/// <summary>
	/// A stored "name" key only sets showNoTutorial and does not start a game here. Without the
	/// key, a game starts at once with the tutorial.
	/// </summary>
	public void InitNewGame()
	{
        if(PlayerPrefs.HasKey("name"))
        {
        	showNoTutorial = true;
        }
        else
        {
        	ActivateNewGame(true);
        }
    }
    
    /// <summary>
    /// Replaces mapCards with three empty lists, whether or not they were set before. Investment
    /// (0, 0) is then unlocked before either path runs.
    /// </summary>
    public void ActivateNewGame(bool withTutorial)
    {
        mapCards = new MyList<NetworkCard>[3];
        for(int i = 0; i < 3; i++)
        {
            mapCards[i] = new MyList<NetworkCard>();
        }

        UnlockInvestment(0, 0);
        if(withTutorial)
        {
			TutorialManager.Instance.Activate();
			// Creates karel here too, so this path works even if Activate has not created it yet.
			if(karel == null)
			{
				karel = new Karel();
			}
			// Starts the current tutorial with -1 and 0, then hides karel right away. InitTutorial
			// runs after that.
			karel.Activate(TutorialManager.Instance.CurrentTutorial, -1, 0);
			karel.Hide();
			InitTutorial();

        }
        else
        {
        	// Without the tutorial, the new game is saved immediately.
        	GameManager.Instance.SaveGame();
        }
        
        // Runs after the card reset and the unlock on both paths, so the costs and the income and
        // outgo figures are computed from the new game's state.
        UpdateStatusCosts(true);
        UpdateIncomesOutgoes();
        
        // Clears the flag InitNewGame may have set, on both paths.
        showNoTutorial = false;
    }
}
