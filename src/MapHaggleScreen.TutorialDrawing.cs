/*
 * Draws the guided-tutorial version of the map and haggle screen with Unity's immediate-mode GUI.
 * DrawTutorial switches on TutorialManager.Instance.TutorialIndex and, for each step, combines
 * helpers that draw the map, highlighted HUD boxes, the haggle or investment panel, the history
 * graph, the share labels, the card hand and the accept buttons, then the karel overlay. Highlight
 * helpers pop a widget in by scaling GUI.matrix around its centre with OvershootScale of a
 * per-widget timer, and reset the matrix to Screen.DEFAULT_MATRIX before returning so later draws
 * are not scaled. GUI.color is shared across calls: DrawTutorial greys the scene while karel is
 * active and restores white at the end. Many positions are read from a widget's lastDrawRect, so
 * that widget must be rendered first.
 */
using UnityEngine;

public partial class MapHaggleScreen : BaseScreen {

	/// <summary>
	/// Draws the investment detail panel used at tutorial step 30. The background is tinted grey
	/// between a save and a restore of GUI.color, so everything drawn after it keeps the caller's
	/// tint.
	/// </summary>
	private void DrawTutorialInvestment()
	{
		Color cachedColor = GUI.color;
		GUI.color = Color.grey;
		background.Render();
		GUI.color = cachedColor;
		
		DrawCalendar();
		DrawHud();

		investBack.Render();
		GUIWrapper detail = mapPeople[selectedCard.colour][selectedCard.good];
		detail.Render(new Vector2(73, 169));
		// The bar position comes from the card rendered just above, so the order matters: it sits
		// 1 px inside the card's left edge, with its bottom 1 px above the card's bottom edge.
		DrawReputation(new Vector2(detail.lastDrawRect.x + 1, detail.lastDrawRect.y + detail.lastDrawRect.height - repBarFill.size.y - 1), repBarFill);

		yes.Enabled = true;
		// Placed 10 px right of investBack and bottom-aligned 5 px above its lower edge, which
		// relies on investBack having been rendered earlier in this call.
		yes.Render(new Vector2(investBack.lastDrawRect.x + investBack.lastDrawRect.width + 10, investBack.lastDrawRect.y + investBack.lastDrawRect.height - yes.size.y - 5));
		// Selling is enabled only when the player already holds a stake in this card.
		sell.Enabled = selectedCard.ownPay > 0;
		sell.Render(new Vector2(519, 430));
		// Buy is drawn only for available cards and is enabled only if wealth covers the current
		// stock value; for example, wealth 1000 against a value of 1200 shows a disabled button.
		if(selectedCard.Available)
		{
			buy.Enabled = GameManager.Instance.Player.Wealth >= selectedCard.CurrentStockValue;
			buy.Render(new Vector2(718, 430));
		}
		
		// Graph
		DrawGraph(1);
		DrawWorthGraph();

		proposalText.Render();
		investmentText.Render();
		expectedRendementText.Render();
		rendementText.Render(new Vector2(0, 20));
		returnTimeText.Render(new Vector2(0, 20));
		
		dagwaardeText.Render();
		posessionText.Render();
		
		// Only the language code "nl-NL" gets Dutch text, and every other language falls back to
		// English. Cards with SpecialPayoff show an unknown return time instead of the fixed 12
		// months.
		returnTimeLabel.TextAbs = selectedCard.SpecialPayoff ? (LanguageManager.Instance.language == "nl-NL" ? "Onbekend" : "Unknown") : (LanguageManager.Instance.language == "nl-NL" ? "12 mnd" : "12 months");
		returnTimeLabel.Render(new Vector2(0, 17));
		// Amounts use the "f <amount>,-" pattern, so an ExpectedPayOff of 250 becomes "f 250,-".
		projectedProfitLabel.TextAbs = "f " + selectedCard.ExpectedPayOff + ",-";
		projectedProfitLabel.Render(new Vector2(0, 8));
		
		dagwaardeLabel.TextAbs = "f " + selectedCard.CurrentStockValue + ",-";
		dagwaardeLabel.Render();
		// The holding is shown as the bare ownPay number, without the currency pattern used by the
		// other labels.
		posessionLabel.TextAbs = selectedCard.ownPay.ToString();
		posessionLabel.Render();
	}

	/// <summary>
	/// Draws the static parts of the haggle view: the HUD, the detail panel, the selected card with
	/// its reputation bar, and the text captions. The value labels beside the captions are drawn by
	/// the TimeAway, Profit and OwnShare helpers.
	/// </summary>
	private void DrawTutorialHaggle()
	{
		haggleHud.Render();
		
		detailBack.Render();
		GUIWrapper detail = mapPeople[selectedCard.colour][selectedCard.good];
		detail.Render(new Vector2(69, 161));
		DrawReputation(new Vector2(detail.lastDrawRect.x + 1, detail.lastDrawRect.y + detail.lastDrawRect.height - repBarFill.size.y - 1), repBarFill);

		proposalText.Render();
		expectedProfitText.Render();
		rendementText.Render();
		returnTimeText.Render();
		investmentText.Render();
		kasText.Render();
		kredietText.Render();
	}

	/// <summary>
	/// Draws the map with only the category or card that the current tutorial step points at. Steps
	/// 3 and 4 use the bulk category (index 0), 22 luxe (1) and 28 beleggen (2), while 23 and 29
	/// show one card centred at y 190. Any other index draws just the background and the two HUD
	/// halves.
	/// </summary>
	private void DrawTutorialMap()
	{
		// Background
		background.Render();
		
		hudLeft.Render();
		hudRight.Render();
		
		switch(TutorialManager.Instance.TutorialIndex)
		{
		case 3:
		case 4:
			// While chosenColour is -1 the bulk category tile is shown. Otherwise the first card
			// of colour 0 takes its place.
			if(chosenColour == -1)
			{
				// Scale
				float scale = OvershootScale(tutorialMapBulkTimer);
				// The pivot is the tile's centre, so the pop-in grows from the middle. The scaled
				// matrix also applies to the text, badge and count drawn below, until the reset at
				// the end of this branch.
				GUIUtility.ScaleAroundPivot(new Vector2(scale, scale), new Vector2(categories[0].Position.x + categories[0].size.x * 0.5f, categories[0].Position.y + categories[0].size.y * 0.5f));

				// Bulk
				categories[0].Render();
				// This extra 0.95 scale is applied after the tile has rendered, so in this frame
				// it shrinks only the caption, badge and count drawn after it.
				if(categories[0].Hold)
					GUIUtility.ScaleAroundPivot(new Vector2(0.95f, 0.95f), new Vector2(categories[0].Position.x + categories[0].size.x * 0.5f, categories[0].Position.y + categories[0].size.y * 0.5f));
				categoryBulkText.Render();
				
				// New
				newInvestment.Render(new Vector2(categories[0].Position.x - 10, categories[0].Position.y));
				// The label is centred horizontally on the badge and raised 13 px above its
				// middle, using the badge's lastDrawRect from the line above.
				newInvestmentLabel.Render(new Vector2(newInvestment.lastDrawRect.x + newInvestment.size.x * 0.5f, newInvestment.lastDrawRect.y + newInvestment.size.y * 0.5f - 13));
				
				// The count is fixed at "1" and placed 38 px in from the tile's right edge and 16
				// px down.
				numInvestmentsLabels[0].TextAbs = "1";
				numInvestmentsLabels[0].Position = new Vector2(categories[0].Position.x + categories[0].size.x - 38, categories[0].Position.y + 16);
				numInvestmentsLabels[0].Render();
				
				// Without this reset, the date, wealth and karel drawn next in DrawTutorial would
				// inherit the pop-in scale.
				GUI.matrix = Screen.DEFAULT_MATRIX;
			}
			else
			{
				mapPeople[0][0].Render(new Vector2(Screen.MID_SCREEN.x - mapPeople[0][0].size.x * 0.5f, 190));
				newInvestment.Render(new Vector2(mapPeople[0][0].lastDrawRect.x - 8, mapPeople[0][0].lastDrawRect.y));
				newInvestmentLabel.Render(new Vector2(newInvestment.lastDrawRect.x + newInvestment.size.x * 0.5f, newInvestment.lastDrawRect.y + newInvestment.size.y * 0.5f - 13));
			}
			break;
		case 22:
			// Scale
			float scaleRed = OvershootScale(tutorialMapLuxeTimer);
			GUIUtility.ScaleAroundPivot(new Vector2(scaleRed, scaleRed), new Vector2(categories[1].Position.x + categories[1].size.x * 0.5f, categories[1].Position.y + categories[1].size.y * 0.5f));

			// Luxe
			categories[1].Render();
			if(categories[1].Hold)
				GUIUtility.ScaleAroundPivot(new Vector2(0.95f, 0.95f), new Vector2(categories[1].Position.x + categories[1].size.x * 0.5f, categories[1].Position.y + categories[1].size.y * 0.5f));
			categoryLuxeText.Render();
			
			// New
			newInvestment.Render(new Vector2(categories[1].Position.x - 8, categories[1].Position.y));
			newInvestmentLabel.Render(new Vector2(newInvestment.lastDrawRect.x + newInvestment.size.x * 0.5f, newInvestment.lastDrawRect.y + newInvestment.size.y * 0.5f - 13));

			numInvestmentsLabels[1].TextAbs = "1";
			numInvestmentsLabels[1].Position = new Vector2(categories[1].Position.x + categories[1].size.x - 38, categories[1].Position.y + 16);
			numInvestmentsLabels[1].Render();

			GUI.matrix = Screen.DEFAULT_MATRIX;
			break;
		case 23:
			// The portrait is chosen by the good of the first map card of colour 1; horizontal
			// centring uses the width of mapPeople[0][0].
			mapPeople[1][(mapCards[1][0]).good].Render(new Vector2(Screen.MID_SCREEN.x - mapPeople[0][0].size.x * 0.5f, 190));
			// The button is anchored to the card drawn just above.
			newInvestment.Render(new Vector2(mapPeople[1][mapCards[1][0].good].lastDrawRect.x - 8, mapPeople[1][mapCards[1][0].good].lastDrawRect.y));
			newInvestmentLabel.Render(new Vector2(newInvestment.lastDrawRect.x + newInvestment.size.x * 0.5f, newInvestment.lastDrawRect.y + newInvestment.size.y * 0.5f - 13));
			break;
		case 28:
			// Scale
			float scaleGreen = OvershootScale(tutorialMapBeleggenTimer);
			GUIUtility.ScaleAroundPivot(new Vector2(scaleGreen, scaleGreen), new Vector2(categories[2].Position.x + categories[2].size.x * 0.5f, categories[2].Position.y + categories[2].size.y * 0.5f));

			// Beleggen
			categories[2].Render();
			if(categories[2].Hold)
				GUIUtility.ScaleAroundPivot(new Vector2(0.95f, 0.95f), new Vector2(categories[2].Position.x + categories[2].size.x * 0.5f, categories[2].Position.y + categories[2].size.y * 0.5f));
			categoryBeleggenText.Render();
			
			// New
			newInvestment.Render(new Vector2(categories[2].Position.x - 8, categories[2].Position.y));
			newInvestmentLabel.Render(new Vector2(newInvestment.lastDrawRect.x + newInvestment.size.x * 0.5f, newInvestment.lastDrawRect.y + newInvestment.size.y * 0.5f - 13));

			numInvestmentsLabels[2].TextAbs = "1";
			numInvestmentsLabels[2].Position = new Vector2(categories[2].Position.x + categories[2].size.x - 38, categories[2].Position.y + 16);
			numInvestmentsLabels[2].Render();

			GUI.matrix = Screen.DEFAULT_MATRIX;
			break;
		case 29:
			mapPeople[2][0].Render(new Vector2(Screen.MID_SCREEN.x - mapPeople[0][0].size.x * 0.5f, 190));
			newInvestment.Render(new Vector2(mapPeople[2][0].lastDrawRect.x - 8, mapPeople[2][0].lastDrawRect.y));
			newInvestmentLabel.Render(new Vector2(newInvestment.lastDrawRect.x + newInvestment.size.x * 0.5f, newInvestment.lastDrawRect.y + newInvestment.size.y * 0.5f - 13));
			break;
		}
	}

	/// <summary>
	/// Pops in the wealth HUD box around its centre, driven by tutorialWealthTimer, and prints the
	/// player's wealth in the "f &lt;amount&gt;,-" pattern.
	/// </summary>
	private void DrawTutorialWealth(bool red = false)
	{
		Vector2 pivot = new Vector2(hudWealth.DrawPosition.x + hudWealth.size.x * 0.5f, hudWealth.DrawPosition.y + hudWealth.size.y * 0.5f);
		
		float scale = OvershootScale(tutorialWealthTimer);
		GUIUtility.ScaleAroundPivot(new Vector2(scale, scale), pivot);
		hudWealth.Render();
		wealthLabel.TextAbs = "f " + GameManager.Instance.Player.Wealth + ",-";
		wealthLabel.Render();
		
		// Restoring the default matrix keeps the pop-in scale from affecting anything drawn after
		// this box.
		GUI.matrix = Screen.DEFAULT_MATRIX;
	}

	/// <summary>
	/// Same pop-in pattern as the wealth box, applied to the debt HUD box with tutorialDebtTimer
	/// and the player's Debt.
	/// </summary>
	private void DrawTutorialDebt(bool red = false)
	{
		Vector2 pivot = new Vector2(hudDebt.DrawPosition.x + hudDebt.size.x * 0.5f, hudDebt.DrawPosition.y + hudDebt.size.y * 0.5f);
		
		float scale = OvershootScale(tutorialDebtTimer);
		GUIUtility.ScaleAroundPivot(new Vector2(scale, scale), pivot);

		hudDebt.Render();
		debtLabel.TextAbs = "f " + GameManager.Instance.Player.Debt + ",-";
		debtLabel.Render();
		
		GUI.matrix = Screen.DEFAULT_MATRIX;
	}

	/// <summary>
	/// Same pop-in pattern, applied to the date box with tutorialDateTimer and GameManager's
	/// DateString.
	/// </summary>
	private void DrawTutorialDate()
	{
		Vector2 pivot = new Vector2(hudDate.DrawPosition.x + hudDate.size.x * 0.5f, hudDate.DrawPosition.y + hudDate.size.y * 0.5f);
		
		float scale = OvershootScale(tutorialDateTimer);
		GUIUtility.ScaleAroundPivot(new Vector2(scale, scale), pivot);
		
		hudDate.Render();
		dateLabel.TextAbs = GameManager.Instance.DateString;
		dateLabel.Render();
		
		GUI.matrix = Screen.DEFAULT_MATRIX;
	}

	/// <summary>
	/// The pivot is the label's left edge at half its height, so the text grows to the right rather
	/// than from its centre. The same timer drives both axes, so the scale stays uniform.
	/// </summary>
	private void DrawTutorialTimeAway(bool red = false)
	{
		GUIUtility.ScaleAroundPivot(new Vector2(OvershootScale(tutorialTimeTimer), OvershootScale(tutorialTimeTimer)), new Vector2(returnTimeLabel.Position.x, returnTimeLabel.Position.y + returnTimeLabel.Size.y * 0.5f));
		returnTimeLabel.TextAbs = selectedCard.TimeAway + " " + (LanguageManager.Instance.language == "nl-NL" ? " mnd" : " months");
		returnTimeLabel.Render();
		
		GUI.matrix = Screen.DEFAULT_MATRIX;
	}

	/// <summary>
	/// Pops in the projected profit, computed as offeredMoney times Profit percent and rounded. For
	/// example, 500 offered at Profit 20 gives 500 × 0.20 = 100, shown as "f 100,-".
	/// </summary>
	private void DrawTutorialProfit(bool red = false)
	{
		GUIUtility.ScaleAroundPivot(new Vector2(OvershootScale(tutorialProfitTimer), OvershootScale(tutorialProfitTimer)), new Vector2(projectedProfitLabel.Position.x, projectedProfitLabel.Position.y + projectedProfitLabel.Size.y * 0.5f));
		projectedProfitLabel.TextAbs = "f " + Mathf.RoundToInt(offeredMoney*(selectedCard.Profit * .01f)) + ",-";
		projectedProfitLabel.Render();

		GUI.matrix = Screen.DEFAULT_MATRIX;
	}

	/// <summary>
	/// Draws the slider thumb shifted by slideOffset and the "own amount / remaining" label.
	/// </summary>
	private void DrawTutorialOwnShare(bool red = false)
	{
		slideThumb.Render(new Vector2(slideOffset, 0));
		
		// Remaining money counts negative wealth as 0, adds back what is already in this card and
		// subtracts the slider amount. For example, wealth 1000, card ownPay 200 and slider 500
		// give 1000 + 200 − 500 = 700, shown as "f 500,- / f 700,-".
		ownPayLabel.TextAbs = "f " + ownPay + ",-" + " / " + "f " + ((GameManager.Instance.Player.Wealth > 0 ? GameManager.Instance.Player.Wealth : 0) + selectedCard.ownPay - ownPay) + ",-";
		ownPayLabel.Render();
	}

	/// <summary>
	/// Draws the other parties' share, the player's card hand, the cards already played and the
	/// card being dragged.
	/// </summary>
	private void DrawTutorialOtherShare(bool red = false)
	{
		// Other money is offeredMoney minus ownPay, but only once some card has been played;
		// before that it shows f 0,-. For example, 800 offered with 500 own gives "f 300,-".
		otherPayLabel.TextAbs = "f " + (currentPlayedCards.Count > 0 ? offeredMoney - ownPay : 0) + ",-";
		otherPayLabel.Render();
		
		// The hand starts 10 px inside the left edge of the offset screen area, with one card
		// every 140 px, shifted by scrollPos.
		float xOffset = -Screen.SCREEN_OFFSET_FACTOR.x + 10;
		for(int i = 0; i < playerCards.Count; i ++)
		{
			float cardX = xOffset + i * 140 + scrollPos;
			// The dragged card is left out here so it can be drawn last, on top, at the pointer.
			if(playerCards[i] != dragCard)
			{
				GUIWrapper drawable = networkPeople[playerCards[i].colour][playerCards[i].good];
				networkPeople[playerCards[i].colour][playerCards[i].good].Render(new Vector2(cardX, Screen.SCREEN_SIZE.y - 155 + Screen.SCREEN_OFFSET_FACTOR.y), 
				                                                                 new Rect(-Screen.SCREEN_OFFSET_FACTOR.x - 100, -Screen.SCREEN_OFFSET_FACTOR.y - 100, Screen.WIDTH + Screen.SCREEN_OFFSET_FACTOR.x * 2 + 100,Screen.HEIGHT + Screen.SCREEN_OFFSET_FACTOR.y * 2 + 200));
				
				// Pay time goes near the card's bottom-left and the offer amount near its top,
				// both read from the lastDrawRect set by the Render call just above.
				GUIWrapper.Label(new Rect(drawable.lastDrawRect.x + 23, drawable.lastDrawRect.y + drawable.size.y - 25,100,40),playerCards[i].payTime.ToString(),1.2f);
				GUIWrapper.Label(new Rect(drawable.lastDrawRect.x + 55, drawable.lastDrawRect.y + 7,200,40),playerCards[i].OfferMoney + ",-",1.3f);
			}
		}
		// Played cards appear as mini cards from x 463, each step one mini-card width plus
		// OFFSET_BETWEEN_CARDS, shifted by miniScrollPos and drawn with miniRect. For example, i =
		// 2 sits at 463 + 2 × (width + offset) + miniScrollPos.
		for(int i = 0; i < currentPlayedCards.Count; i++)
		{
			if(currentPlayedCards[i] == dragCard)
				continue;
			
			GUIWrapper drawable = miniColours[currentPlayedCards[i].colour][currentPlayedCards[i].good];
			drawable.Render(new Vector2(463 + i * (miniColours[0][0].size.x+OFFSET_BETWEEN_CARDS) + miniScrollPos, 361), miniRect);
			GUIWrapper.Label(new Rect(drawable.lastDrawRect.x + 25, Screen.MID_SCREEN.y + 41, 90, 35), "f " + currentPlayedCards[i].OfferMoney.ToString(),0.9f, miniRect);
		}

		// Drawn after every other card so it overlaps them, offset from the input position by
		// (-67, -85).
		if(dragCard != null)
			networkPeople[dragCard.colour][dragCard.good].Render(new Vector2(InputWrapper.InputPosition.x - 67, InputWrapper.InputPosition.y - 85), 
			                                                     new Rect(-Screen.SCREEN_OFFSET_FACTOR.x - 100, -Screen.SCREEN_OFFSET_FACTOR.y - 100, Screen.WIDTH + Screen.SCREEN_OFFSET_FACTOR.x * 2 + 100,Screen.HEIGHT + Screen.SCREEN_OFFSET_FACTOR.y * 2 + 100));

	}

	/// <summary>
	/// Plots selectedCard.History as a line chart: points every 80 px from x 72, with heights
	/// scaled so HighestHistory sits 32 px above baseline 404. For example, history [10, 20] with
	/// highest 20 gives y 388 and then y 372.
	/// </summary>
	private void DrawTutorialGraph()
	{
		float graphX = 72;
		float baselineY = 404;
		
		Color cachedColor = GUI.color;
		GUI.color = Color.black;
		
		float[] history = selectedCard.History;

		// The value label at the end of the graph is placed at the height of the last segment's
		// end point; if history has fewer than two entries, no segment is drawn and the label
		// stays on baselineY.
		float lastDrawnPosY = baselineY;
		for(int i = 0; i < history.Length-1; i++)
		{
			float x1 = graphX + 80 * i;
			float x2 = x1 + 80;
			float y1 = baselineY - 32 * (history[i] / selectedCard.HighestHistory);
			float y2 = baselineY - 32 * (history[i+1] / selectedCard.HighestHistory);
			lastDrawnPosY = y2;
			
			// Calc length, angle and draw vector
			Vector2 pivot = new Vector2(x1, y1);
			float dy = y2 - y1;
			float dx = x2 - x1;
			// A segment is drawn as a 3 px tall texture stretched to the segment's length and
			// rotated around its start point. For dx 80 and dy −16 that is a length of about 81.6
			// and an angle of about −11.3°.
			float segmentLength = Mathf.Sqrt(dx*dx + dy*dy);
			float angle = Mathf.Atan2(dy, dx) * Mathf.Rad2Deg;
			
			// Apply rotation
			Matrix4x4 cachedMatrix = GUI.matrix;
			// The rotation is built from identity and then prefixed with DEFAULT_MATRIX, so it
			// turns around the pivot in layout coordinates before the default screen transform
			// applies. Restoring cachedMatrix afterwards stops the rotations from building up
			// across segments.
			GUI.matrix = Matrix4x4.identity;
			GUIUtility.RotateAroundPivot(angle, pivot);
			GUI.matrix = Screen.DEFAULT_MATRIX * GUI.matrix;
			
			GUI.DrawTexture(new Rect(x1, y1, segmentLength, 3), line);
			
			// Reset
			GUI.matrix = cachedMatrix;
		}

		// The last history value is rounded and printed with "%" at the fixed x 405, 8 px above
		// the final point.
		GUIWrapper.Label(new Rect(405, lastDrawnPosY - 8, 100, 40), Mathf.RoundToInt(history[history.Length - 1]) + "%", 1.2f);
		
		GUI.color = cachedColor;
	}

	/// <summary>
	/// For cards not of colour BELEGGEN, draws the accept button, gated by tutorial-step rules,
	/// next to a cancel button that is always disabled. For BELEGGEN cards, draws sell and buy in
	/// investBack's bottom-right corner.
	/// </summary>
	private void DrawTutorialAccept()
	{
		if(selectedCard.colour != BELEGGEN)
		{
			// A positive own amount is always needed. At step 26 no cards may have been played,
			// and steps 23 and 12 require the exact amounts noted inline; for example, ownPay 400
			// at step 23 disables the button.
			yes.Enabled = ownPay > 0
				&& (!(TutorialManager.Instance.TutorialIndex == 26 && currentPlayedCards.Count != 0))
				&& (!(TutorialManager.Instance.TutorialIndex == 23 && ownPay != 500))									//You have to drag the correct amount of money
				&& (!(TutorialManager.Instance.TutorialIndex == 12 && ownPay != INSURANCE_MINIMUM_AMOUNT));				//Accept insurance offer
			yes.Render(new Vector2(846, 392));
			cancel.Enabled = false;
			cancel.Render(new Vector2(yes.lastDrawRect.x, detailBack.Position.y));
		}
		else
		{
			sell.Enabled = selectedCard.ownPay > 0;
			// Sell sits 15 px inside investBack's bottom-right corner, and buy goes 15 px to its
			// left on the same row, so sell must render first.
			sell.Render(new Vector2(investBack.lastDrawRect.x + investBack.size.x - sell.size.x - 15, investBack.lastDrawRect.y + investBack.size.y - sell.size.y - 15));
			buy.Enabled = GameManager.Instance.Player.Wealth >= selectedCard.CurrentStockValue;
			buy.Render(new Vector2(sell.lastDrawRect.x - buy.size.x - 15, sell.lastDrawRect.y));
			yes.Render();
		}
	}

	private void DrawTutorialPassTime()
	{
		passtime.Render();
	}
	
	/// <summary>
	/// Optionally greys the background. Afterwards the tint is reset to white only when karel is
	/// not active, so the grey set by DrawTutorial for the karel overlay stays in force.
	/// </summary>
	private void DrawTutorialBackground(bool grey)
	{
		if(grey)
			GUI.color = Color.grey;
		
		background.Render();
		
		if(!karel.Active)
			GUI.color = Color.white;
	}

	/// <summary>
	/// Entry point for drawing a tutorial step. Each index picks its layers, several steps switch
	/// to DrawInOut while showPasstime is set, and an index with no case draws only the title.
	/// </summary>
	private void DrawTutorial()
	{
		// This grey tint applies to everything drawn until the reset after the title.
		if(karel.Active)
			GUI.color = Color.grey;
		
		switch(TutorialManager.Instance.TutorialIndex)
		{
		case 0:
			DrawTutorialMap();
			DrawTutorialDate();
			DrawKarel(false);
			break;
		case 1:
			DrawTutorialMap();
			DrawTutorialDate();
			DrawKarel(false);
			break;
		case 2:
			DrawTutorialMap();
			DrawTutorialDate();
			DrawTutorialWealth(false);
			DrawKarel(false);
			break;
		case 3:
			DrawTutorialMap();
			DrawTutorialDate();
			DrawTutorialWealth(false);
			DrawKarel(false);
			break;
		case 4:
			DrawTutorialBackground(true);

			DrawTutorialScaledCalender();
			DrawTutorialHaggle();
			DrawTutorialGraph();
			// At step 4 the money slider appears only once tutorialShowMoneySlider is set, and the
			// calendar uses the scaled variant.
			if(tutorialShowMoneySlider)
			{
				DrawTutorialOwnShare(false);
			}
			DrawKarel(false);
			break;
		case 5:
			DrawTutorialBackground(true);
			
			DrawTutorialCalender(false);
			DrawTutorialHaggle();
			DrawTutorialGraph();
			DrawTutorialOwnShare(false);
			DrawTutorialProfit(false);
			DrawKarel(false);
			break;
		case 6:
			DrawTutorialBackground(true);
			
			DrawTutorialCalender(false);
			DrawTutorialHaggle();
			DrawTutorialGraph();
			DrawTutorialOwnShare(false);
			DrawTutorialProfit(false);
			DrawTutorialTimeAway(false);
			DrawKarel(true);
			break;
		case 7:
			DrawTutorialBackground(true);

			DrawTutorialCalender(false);
			DrawTutorialHaggle();
			DrawTutorialGraph();
			DrawTutorialOwnShare(false);
			DrawTutorialProfit(false);
			DrawTutorialTimeAway(false);

			// At step 7 the accept controls appear only after the player has put in some money.
			if(ownPay > 0)
				DrawTutorialAccept();

			DrawKarel(true);
			break;
		case 8:
			if(showPasstime)
			{
				DrawInOut();
			}
			else
			{
				DrawTutorialNormal();
				DrawTutorialDate();
				DrawTutorialWealth(false);
				DrawTutorialPassTime();
				DrawKarel(false);
			}
			break;
		case 9:
			if(showPasstime)
			{
				DrawInOut();
			}
			else
			{
				DrawTutorialNormal();
				DrawTutorialDate();
				DrawTutorialWealth(false);
				DrawTutorialPassTime();
				DrawKarel(false);
			}
			break;
		case 10:
			DrawTutorialNormal();
			DrawTutorialDate();
			DrawTutorialWealth(false);
			DrawTutorialPassTime();
			DrawKarel(false);
			break;
		case 11:
			if(showPasstime)
			{
				DrawInOut();
			}
			else
			{
				DrawTutorialNormal();
				DrawTutorialDate();
				DrawTutorialWealth(false);
				DrawTutorialPassTime();
			}

			// At step 11 karel is drawn in either branch, but only when passTimeStatus is 7.
			if(passTimeStatus == 7)
				DrawKarel(false);
			break;
		case 12:
			DrawTutorialBackground(true);
			
			DrawTutorialCalender(false);
			DrawTutorialHaggle();
			DrawTutorialTimeAway(false);
			DrawTutorialProfit(false);
			DrawTutorialOwnShare(false);
			DrawTutorialGraph();
			DrawTutorialAccept();

			DrawKarel(true);
			break;
		case 13:
			if(showPasstime)
			{
				DrawInOut();
				DrawKarel(false);
			}
			else
			{
				DrawTutorialNormal();
				DrawTutorialDate();
				DrawTutorialWealth(false);
				DrawTutorialPassTime();
			}
			break;
		case 14:
			DrawInOut();
			DrawKarel(false);
			break;
		case 15:
			if(showPasstime)
			{
				DrawInOut();
				DrawKarel(false);
			}
			else
			{
				DrawTutorialNormal();
				DrawTutorialDate();
				DrawTutorialWealth(false);
				DrawTutorialPassTime();
			}
			break;
		case 16:
			DrawInOut();
			DrawKarel(false);
			break;
		case 17:
			// At step 17 nothing but the title is drawn while showPasstime is false.
			if(showPasstime)
			{
				DrawInOut();
				DrawKarel(false);
			}
			break;
		case 18:
			DrawTutorialBackground(true);
			
			DrawTutorialCalender(false);
			DrawTutorialHaggle();
			DrawTutorialTimeAway(false);
			DrawTutorialProfit(false);
			DrawTutorialOwnShare(false);
			DrawTutorialGraph();
			DrawTutorialOtherShare(false);

			DrawKarel(true);
			break;
		case 19:
			// Edit haggle
			if(showPasstime && !editHaggle)
			{
				DrawInOut();
			}
			else
			{
				DrawTutorialBackground(true);
				
				DrawTutorialCalender(false);
				DrawTutorialHaggle();
				DrawTutorialTimeAway(false);
				DrawTutorialProfit(false);
				DrawTutorialOwnShare(false);
				DrawTutorialGraph();
				DrawTutorialOtherShare(false);
				DrawTutorialAccept();

				DrawKarel(true);
			}
			break;
		case 20:
			DrawTutorialNormal();
			DrawTutorialDate();
			DrawTutorialDebt(false);
			DrawTutorialWealth(false);
			DrawKarel(false);
			break;
		case 21:
			if(showPasstime)
			{
				DrawInOut();
			}
			else
			{
				DrawTutorialNormal();
				DrawTutorialDate();
				DrawTutorialDebt(false);
				DrawTutorialWealth(false);
				DrawTutorialPassTime();
				DrawKarel(false);
			}
			break;
		case 22:
			DrawTutorialNormal();
			DrawTutorialDate();
			DrawTutorialDebt(false);
			DrawTutorialWealth(false);
			DrawKarel(false);
			break;
		case 23:
			// At step 23 the map view shows until a card is selected, then the haggle view
			// replaces it, without karel.
			if(selectedCard == null)
			{
				DrawTutorialNormal();
				DrawTutorialDate();
				DrawTutorialDebt(false);
				DrawTutorialWealth(false);
				DrawKarel(false);
			}
			else
			{
				DrawTutorialBackground(true);
				
				DrawTutorialCalender(false);
				DrawTutorialHaggle();
				DrawTutorialTimeAway(false);
				DrawTutorialProfit(false);
				DrawTutorialOwnShare(false);
				DrawTutorialGraph();
				DrawTutorialOtherShare(false);
				DrawTutorialAccept();
			}
			break;
		case 24:
			DrawTutorialNormal();
			DrawTutorialDate();
			DrawTutorialDebt(false);
			DrawTutorialWealth(false);
			DrawTutorialPassTime();
			DrawKarel(false);
			break;
		case 25:
			DrawInOut();
			DrawKarel(false);
			break;
		case 26:
			DrawTutorialBackground(true);

			DrawTutorialCalender(false);
			DrawTutorialHaggle();
			DrawTutorialTimeAway(false);
			DrawTutorialProfit(false);
			DrawTutorialOwnShare(false);
			DrawTutorialGraph();
			DrawTutorialOtherShare(false);
			DrawTutorialAccept();

			DrawKarel(false);
			break;
		case 27:
			if(showPasstime)
			{
				DrawInOut();
				DrawKarel(false);
			}
			else
			{
				DrawTutorialNormal();
				DrawTutorialDate();
				DrawTutorialDebt(false);
				DrawTutorialWealth(false);
				DrawTutorialPassTime();
			}
			break;
		case 28:
			DrawTutorialNormal();
			DrawTutorialDate();
			DrawTutorialDebt(false);
			DrawTutorialWealth(false);
			DrawTutorialPassTime();
			DrawKarel(false);
			break;
		case 29:
			DrawTutorialNormal();
			DrawTutorialDate();
			DrawTutorialDebt(false);
			DrawTutorialWealth(false);
			DrawTutorialPassTime();
			DrawKarel(false);
			break;
		case 30:
			DrawTutorialInvestment();
			DrawKarel(false);
			break;
		case 31:
			DrawTutorialNormal();
			DrawTutorialDate();
			DrawTutorialWealth(false);
			DrawTutorialDebt(false);
			DrawKarel(false);
			break;
		}
		
		// The title draws last, over every step, and the tint is reset to white so the next GUI
		// pass starts uncoloured.
		titleTutorial.Render();
		GUI.color = Color.white;
		
	}

	/// <summary>
	/// Hands TutorialManager's current tutorial to karel.Activate.
	/// </summary>
	private void NextTutorial(){
		karel.Activate(TutorialManager.Instance.CurrentTutorial);
	}
}
