/*
 * Draws and runs the map screen's four menu panels (investments, network cards, status and cash
 * flow), plus the tutorial helpers they share. UpdateMenu runs the input for a frame and DrawMenus
 * draws the panel chosen by menuState. They share menuState, inspectCard, showConfirm,
 * showStatusCosts, scrollPos and scrollSpeed. Card hit tests use the lastDrawRect that the draw
 * methods stored on the previous frame, so a card can only be tapped after it has been drawn at
 * least once. The flags that record which tutorials were seen are kept in PlayerPrefs through
 * LoadTutorials and SaveTutorials.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class MapHaggleScreen : BaseScreen
{
	/// <summary>
	/// Draws the investments panel: a scrolling strip of the player's calendar investments and,
	/// when one is selected, its detail view. The detail view is a loan proposal with a cancel
	/// button, or a buy/sell view for BELEGGEN cards.
	/// </summary>
	private void DrawInvestments()
	{
		GUI.color = Color.grey;
		
		background.Render();
		DrawCalendar();
		
		// While the confirm dialog is open, GUI.color stays grey, so the HUD, cards and details
		// are dimmed; DrawConfirmCancel at the end switches back to white.
		if(!showConfirm) GUI.color = Color.white;
		DrawHud();
		
		
		
		
		
		cardBackground.Render();
		titleBanner.Render();
		
		
		for(int i = 0; i < GameManager.Instance.Player.CalenderInvestments.Count; i++)
		{
			// Card i sits at the left edge + 10 + i * (card width + gap) + scrollPos, and
			// scrollPos is clamped to zero or below. With a card width of 150 and a gap of 7, card
			// 2 starts 324 right of the edge and moves left as scrollPos falls.
			float xPos = -Screen.SCREEN_OFFSET_FACTOR.x + 10 + i * (mapPeople[0][0].size.x + OFFSET_BETWEEN_CARDS) + scrollPos;
			GUIWrapper cardGraphic = mapPeople[GameManager.Instance.Player.CalenderInvestments[i].colour][GameManager.Instance.Player.CalenderInvestments[i].good];

			cardGraphic.Enabled = true;
			// The second rectangle covers the whole screen plus its offset margins, padded by 100
			// (200 in height), so cards that are partly scrolled off the screen are still drawn.
			cardGraphic.Render(new Vector2(xPos, 396f), new Rect(-Screen.SCREEN_OFFSET_FACTOR.x - 100f, -Screen.SCREEN_OFFSET_FACTOR.y  - 100f, Screen.WIDTH + Screen.SCREEN_OFFSET_FACTOR.x * 2f + 100f, Screen.HEIGHT + Screen.SCREEN_OFFSET_FACTOR.y * 2f + 200f));

			// The reputation bar is pinned 1 pixel inside the bottom-left corner of the card
			// rectangle that was just drawn.
			DrawReputation(new Vector2(cardGraphic.lastDrawRect.x + 1, cardGraphic.lastDrawRect.y + cardGraphic.lastDrawRect.height - repBarFill.size.y - 1f), repBarFill, GameManager.Instance.Player.CalenderInvestments[i]);
		}


		if(inspectCard != null)
		{

			if(inspectCard.colour != BELEGGEN)
			{
				detailBack.Render(new Vector2(0, -85f));

				ownPayLabel.TextAbs = string.Format("f{0},-", inspectCard.ownPay);
				ownPayLabel.Render(new Vector2(0, -85f));
				// Other lenders' share is money minus ownPay, and only when there are loaners.
				// Example: money 1000, ownPay 600 and one loaner gives "f400,-"; with no loaners
				// it shows "f0,-".
				otherPayLabel.TextAbs = string.Format("f{0},-",  ((inspectCard.loaners.Count > 0) ? inspectCard.money - inspectCard.ownPay : 0));
				otherPayLabel.Render(new Vector2(0, -85f));
				returnTimeLabel.TextAbs = string.Format("{0} {1}", inspectCard.TimeAway, ((LanguageManager.Instance.language == "nl-NL") ? " mnd" : " months"));
				returnTimeLabel.Render(new Vector2(0, -85f));
				projectedProfitLabel.TextAbs = string.Format("f{0},-", inspectCard.ExpectedPayOff);
				projectedProfitLabel.Render(new Vector2(0, -85f));
				
				

				
				
				proposalText.Render(new Vector2(0, -85f));
				expectedProfitText.Render(new Vector2(0, -85f));
				rendementText.Render(new Vector2(0, -85f));
				returnTimeText.Render(new Vector2(0, -85f));
				investmentText.Render(new Vector2(0, -85f));
				kasText.Render(new Vector2(0, -85f));
				kredietText.Render(new Vector2(0, -85f));
				
				
				for(int i = 0; i < inspectCard.loaners.Count; i++)
				{
					// Loaner mini cards run in a row from x = 463, one step of mini width plus gap
					// each. The clip rectangle is moved up 85 to match the panel's -85 offset.
					miniColours[inspectCard.loaners[i].colour][inspectCard.loaners[i].good].Render(new Vector2(463f + i * (miniColours[0][0].size.x + OFFSET_BETWEEN_CARDS), 276f), new Rect(miniRect.x, miniRect.y - 85f, miniRect.width, miniRect.height));
				}
				
				
				cancel.Enabled = true;
				// Cancel is aligned vertically with the spot where detailBack was actually drawn.
				cancel.Render(new Vector2(846f, detailBack.lastDrawRect.y));
				
				DrawInspectGraph(0);
			}
			else
			{
				investBack.Render(new Vector2(0, -100f));
				DrawInspectWorthGraph();

				// Return time reads "Unknown" when SpecialPayoff is set; otherwise it is always 12
				// months.
				returnTimeLabel.TextAbs = (inspectCard.SpecialPayoff) ? ((LanguageManager.Instance.language == "nl-NL") ? "Onbekend" : "Unknown") : ((LanguageManager.Instance.language == "nl-NL") ? "12 mnd" : "12 months");
				returnTimeLabel.Render(new Vector2(0, -83));
				projectedProfitLabel.TextAbs = string.Format("f{0},-", inspectCard.ExpectedPayOff);
				projectedProfitLabel.Render(new Vector2(0, -92));
				dagwaardeLabel.TextAbs = string.Format("f{0},-", inspectCard.CurrentStockValue);
				dagwaardeLabel.Render(new Vector2(0, -100));
				posessionLabel.TextAbs = inspectCard.ownPay.ToString();
				posessionLabel.Render(new Vector2(0, -100));

				proposalText.Render(new Vector2(0, -100));
				investmentText.Render(new Vector2(0, -100));
				expectedRendementText.Render(new Vector2(0, -100));
				rendementText.Render(new Vector2(0, -80));
				returnTimeText.Render(new Vector2(0, -80));
				dagwaardeText.Render(new Vector2(0, -100));
				posessionText.Render(new Vector2(0, -100));




				// Selling needs a stake (ownPay > 0). Buy only appears for available cards and is
				// enabled only when Wealth covers the current stock value.
				sell.Enabled = inspectCard.ownPay > 0;
				sell.Render(new Vector2(519, 330));
				if(inspectCard.Available)
				{
					buy.Enabled = GameManager.Instance.Player.Wealth >= inspectCard.CurrentStockValue;
					buy.Render(new Vector2(718, 330));
				}
				
				DrawInspectGraph(1);
			}
			
			
			GUIWrapper inspectGraphic = mapPeople[inspectCard.colour][inspectCard.good];
			inspectGraphic.Render(new Vector2(69f, 76f));
			
			DrawReputation(new Vector2(inspectGraphic.lastDrawRect.x + 1, inspectGraphic.lastDrawRect.y + inspectGraphic.lastDrawRect.height  - repBarFill.size.y - 1f), repBarFill, null);
			
			
			
			
			
			// The confirm dialog is drawn last and in white, so it sits on top of the dimmed
			// panel.
			if(showConfirm)
			{
				GUI.color = Color.white;
				DrawConfirmCancel();
			}
		}
		
		// White is restored so the menu buttons and karel, drawn after this panel, are not tinted.
		GUI.color = Color.white;
	}



	/// <summary>
	/// Only Available network cards are drawn, and they are packed by actualAvailable so hidden
	/// cards leave no gap. UpdateMenuCards and the scroll limit use the same filter.
	/// </summary>
	private void DrawNetworkCards()
	{
		GUI.color = Color.grey;
		
		background.Render();
		DrawCalendar();
		
		GUI.color = Color.white;
		DrawHud();
		DrawMenuButtons();
		
		// Drawing this panel clears the green flash flag.
		if(greenFlashing)
		{
			greenFlashing = false;
		}
		
		titleBanner.Render();
		cardBackground.Render();
		
		
		List<NetworkCard> networkCards = GameManager.Instance.Player.Network;
		int actualAvailable = 0;
		for(int i = 0; i < networkCards.Count; i++)
		{
			if(!networkCards[i].Available) continue;
			
			float xPos = -Screen.SCREEN_OFFSET_FACTOR.x + 10 + actualAvailable * (networkPeople[0][0].size.x + OFFSET_BETWEEN_CARDS) + scrollPos;
			GUIWrapper cardGraphic = networkPeople[networkCards[i].colour][networkCards[i].good];


			
			cardGraphic.Render(new Vector2(xPos, 396f), new Rect(-Screen.SCREEN_OFFSET_FACTOR.x - 100f, -Screen.SCREEN_OFFSET_FACTOR.y  - 100f, Screen.WIDTH + Screen.SCREEN_OFFSET_FACTOR.x * 2f + 100f, Screen.HEIGHT + Screen.SCREEN_OFFSET_FACTOR.y * 2f + 200f));
			// The payTime number is placed 23 right of the card's left edge and 25 above its
			// bottom.
			GUIWrapper.Label(new Rect(cardGraphic.lastDrawRect.x + 23f, cardGraphic.lastDrawRect.y + cardGraphic.size.y - 25f, 100f, 40f), networkCards[i].payTime.ToString(), 1.2f);

			// Cards not in playerCards get the newInvestment overlay, with occupiedLabel centred
			// on it and raised 13.
			if(!playerCards.Contains(networkCards[i]))
			{
				newInvestment.Render(new Vector2(networkPeople[networkCards[i].colour][networkCards[i].good].lastDrawRect.x - 8, networkPeople[networkCards[i].colour][networkCards[i].good].lastDrawRect.y));
				occupiedLabel.Render(new Vector2(newInvestment.lastDrawRect.x + newInvestment.size.x * 0.5f, newInvestment.lastDrawRect.y + newInvestment.size.y * 0.5f - 13));
			}

			actualAvailable++;
		}
		
		
		
		
		
		if(inspectCard != null)
		{
			
			DrawInspectCard();
		}
	}



	/// <summary>
	/// Draws the detail panel for the selected network card. The interest line shows the percentage
	/// and its amount: OfferMoney 1000 with WantedProfit 5 gives 1000 * 0.05 = "5% (f50,-)".
	/// </summary>
	private void DrawInspectCard()
	{

		
		inspectCardBack.Render();

		inspectCardFields.Render();
		networkLoanText.Render();
		networkInterestText.Render();
		networkReputationText.Render();

		GUIWrapper inspectGraphic = networkPeople[inspectCard.colour][inspectCard.good];
		inspectGraphic.Render(new Vector2(433f, 77f));
		GUIWrapper.Label(new Rect(inspectGraphic.lastDrawRect.x + 23f, inspectGraphic.lastDrawRect.y + inspectGraphic.size.y - 25f, 100f, 40f), inspectCard.payTime.ToString(), 1.2f);
		
		DrawLoanReputation(new Vector2(509f, 251f), inspectCard);
		
		networkNameLabel.TextAbs = inspectCard.name;
		networkNameLabel.Render();
		networkLoanLabel.TextAbs = string.Format("f{0},-", inspectCard.OfferMoney);
		networkLoanLabel.Render();




		networkInterestLabel.TextAbs = string.Format("{0}% (f{1},-)", inspectCard.WantedProfit, inspectCard.OfferMoney * (inspectCard.WantedProfit * 0.01f));
		networkInterestLabel.Render();


		
	}








	/// <summary>
	/// Composes the status picture: the background, then the equipped status items in
	/// STATUS_DRAW_ORDER, then the tax-level scenery and the family figures. When showStatusCosts
	/// is set, a costs overlay follows. StatusEquiped returns -1 when nothing is equipped in a
	/// category, and otherwise the index of the equipped graphic.
	/// </summary>
	private void DrawStatus(float yOffset = 0f, bool atEnd = false)
	{
		GUI.DrawTextureWithTexCoords(new Rect(statusBackground.DrawPosition.x, statusBackground.DrawPosition.y, statusBackground.size.x, statusBackground.size.y), statusBackground.Visual, statusBackground.texRect);
		
		for(int i = 0; i < statusGraphics.Length; i++)
		{
			// Category 2 is skipped here and drawn after the tax graphics, so it layers above
			// them.
			if(STATUS_DRAW_ORDER[i] == 2) continue;
			
			int renderIdx = -1;
			if((renderIdx = GameManager.Instance.Player.StatusEquiped(STATUS_DRAW_ORDER[i])) != -1)
				statusGraphics[STATUS_DRAW_ORDER[i]][renderIdx].Render();
		}
		
		// The tax level picks one of three variants: below 2, 2 to 4, and 5 and up. Extra layers
		// are added at 4 and above, 6 and above, and exactly 8. Example: level 6 draws [1][2],
		// [5][0] and [6][0].
		int tax = CalcIncomeTaxLevel(-1, GameManager.Instance.Player.IncomeTax);
		if(tax < 2) statusTaxGraphics[1][0].Render();
		else if(tax < 5) statusTaxGraphics[1][1].Render();
		else statusTaxGraphics[1][2].Render();
		if(tax >= 4) statusTaxGraphics[5][0].Render();
		if(tax >= 6) statusTaxGraphics[6][0].Render();
		if(tax == 8) statusTaxGraphics[7][0].Render();
		if(GameManager.Instance.Player.StatusEquiped(2) != -1)
			statusGraphics[2][GameManager.Instance.Player.StatusEquiped(2)].Render();
		
		
		
		// The player figure is always drawn; wife, son and daughter appear only once unlocked.
		// Each picks a frame from the tax level and is shifted by yOffset.
		statusTaxGraphics[0][PlayerGraphic(tax)].Render(new Vector2(0, yOffset));
		if(WifeUnlocked)statusTaxGraphics[2][WifeGraphic(tax)].Render(new Vector2(0, yOffset));
		if(SonUnlocked)statusTaxGraphics[3][SonGraphic(tax)].Render(new Vector2(0, yOffset));
		if(DaughterUnlocked)statusTaxGraphics[4][DaughterGraphic(tax)].Render(new Vector2(0, yOffset));
		
		if(!showStatusCosts)
		{
			titleBanner.Render();
			// atEnd hides the button that opens the costs overlay, but the banner is still drawn.
			if(!atEnd)
				statusCostsButton.Render();
		}
		else
		{
			statusCostsBackground.Render();
			statusTaxBackground.Render();
			statusCostsBanner.Render();
			statusTaxBanner.Render();
			statusPlusBar.Render();
			
			statusBulkTitle.Render();
			statusLuxeTitle.Render();
			
			// The displayed rate is the current rate plus the base rate, so a current 3 on a base
			// 10 reads "13%".
			statusBulkLabel.TextAbs = string.Format("{0}%", GameManager.Instance.Player.CurrentIncomeTax[0] + INCOME_TAX_BASE[0]);
			statusLuxeLabel.TextAbs = string.Format("{0}%", GameManager.Instance.Player.CurrentIncomeTax[1] + INCOME_TAX_BASE[1]);
			
			statusBulkLabel.Render();
			statusLuxeLabel.Render();
			
			statusTotalCostTitle.Render();
			statusTotalCostLabel.TextAbs = string.Format("f {0},-", CalcStatusCosts());
			statusTotalCostLabel.Render();
			
			for(int i = 0; i < statusCostTitles.Length; i++)
			{
				int equiped = GameManager.Instance.Player.StatusEquiped(i);
				if(equiped == -1) continue;
				
				// The title is a text key built from category and level: category 1 at level 2
				// gives "bedrijfskosten1_2". STATUS_COST[i][equiped] supplies the matching cost;
				// categories with nothing equipped are left out.
				statusCostTitles[i].Text = string.Format("bedrijfskosten{0}_{1}", i, equiped);
				statusCostLabels[i].TextAbs = string.Format("f {0},-", STATUS_COST[i][equiped]);
				
				statusCostTitles[i].Render();
				statusCostLabels[i].Render();
			}
		}
	}


	/// <summary>
	/// Shows the player's finances as a fixed table of labels, filled fresh from the Player each
	/// frame.
	/// </summary>
	private void DrawCashFlow()
	{
		GUI.color = Color.grey;
		
		background.Render();
		DrawCalendar();
		
		GUI.color = Color.white;
		DrawHud();
		DrawMenuButtons();
		
		
		inspectCardBack.Render(new Vector2(-26, 108));
		cashTitles.Render();
		
		cashKasText.Render();
		cashInvestText.Render();
		cashPosessText.Render();
		cashDebtText.Render();
		cashWealthText.Render();
		cashProfitText.Render();
		
		cashKasLabel.TextAbs = string.Format("f{0},-", GameManager.Instance.Player.Wealth);
		cashKasLabel.Render();
		
		// Invested and possessions both add Debt back in, while wealth is shown net of it.
		// Example: TotalWealth 5000 and Debt 2000 give possessions f7000,- and wealth f5000,-.
		cashInvestLabel.TextAbs = string.Format("f{0},-", GameManager.Instance.Player.MoneyInvested + GameManager.Instance.Player.Debt);
		cashInvestLabel.Render();
		
		cashPosessLabel.TextAbs = string.Format("f{0},-", GameManager.Instance.Player.TotalWealth + GameManager.Instance.Player.Debt);
		cashPosessLabel.Render();
		
		cashDebtLabel.TextAbs = string.Format("f{0},-", GameManager.Instance.Player.Debt);
		cashDebtLabel.Render();
		
		cashWealthLabel.TextAbs = string.Format("f{0},-", GameManager.Instance.Player.TotalWealth);
		cashWealthLabel.Render();
		
		cashProfitLabel.TextAbs = string.Format("f{0},-", GameManager.Instance.Player.ExpectedProfit);
		cashProfitLabel.Render();
		
		
		
		cashBanner.Render();
	}












	/// <summary>
	/// Picks the panel for menuState. Status does not draw the HUD itself, so DrawHud follows it
	/// here. Menu buttons and karel are drawn after any panel so they stay on top; with
	/// MenuState.None only those two are drawn.
	/// </summary>
	private void DrawMenus()
	{
		switch(menuState)
		{
		case MenuState.Investments:
			DrawInvestments();
			break;
		case MenuState.Cards:
			DrawNetworkCards();
			break;
		case MenuState.Status:
			DrawStatus();
			DrawHud();
			break;
		case MenuState.CashFlow:
			DrawCashFlow();
			break;
		}
		
		
		DrawMenuButtons();
		
		
		DrawKarel(true);
	}



	/// <summary>
	/// Handles taps on the card strips and the horizontal scrolling, and does nothing while the
	/// confirm dialog is open. A tap is a release without movement, tested against the rectangles
	/// stored on the last draw.
	/// </summary>
	private void UpdateMenuCards()
	{
		if(showConfirm)
			return;

		if(InputWrapper.InputStationary && InputWrapper.InputUp)
		{
			if(menuState == MenuState.Cards)
			{
				List<NetworkCard> networkCards = GameManager.Instance.Player.Network;
				int actualAvailable = 0;
				for(int i = 0; i < networkCards.Count; i++)
				{
					if(!networkCards[i].Available) continue;
					
					if(networkPeople[GameManager.Instance.Player.Network[i].colour][GameManager.Instance.Player.Network[i].good].lastDrawRect.Contains(InputWrapper.InputPosition))
					{
						inspectCard = networkCards[i];
						SoundManager.Instance.PlaySound("interface_click");
						break;
					}

					actualAvailable++;
				}
			}
			else if(menuState == MenuState.Investments)
			{
				for(int i = 0; i < GameManager.Instance.Player.CalenderInvestments.Count; i++)
				{
					if(mapPeople[GameManager.Instance.Player.CalenderInvestments[i].colour][GameManager.Instance.Player.CalenderInvestments[i].good].lastDrawRect.Contains(InputWrapper.InputPosition))
					{
						// Tapping the card that is already inspected closes it. For a BELEGGEN
						// card the pending edit is settled first: aborted if the player holds no
						// stake (ownPay 0), and accepted otherwise.
						if(inspectCard == GameManager.Instance.Player.CalenderInvestments[i])
						{
							if(inspectCard.colour == BELEGGEN)
							{
								InitEditHaggle(inspectCard);
								if(inspectCard.ownPay == 0)
									AbortHaggle(true, false);
								else
									AcceptHaggle(false);
							}
							
							inspectCard = null;
						}
						else
						{
							// Settling the previous card may remove investments from the list, so
							// the tapped card is taken first.
							NetworkCard tapped = GameManager.Instance.Player.CalenderInvestments[i];
							if(inspectCard != null && inspectCard.colour == BELEGGEN)
							{
								InitEditHaggle(inspectCard);
								if(inspectCard.ownPay == 0)
									AbortHaggle(true, false);
								else
									AcceptHaggle(false);
								
								inspectCard = null;
							}
							inspectCard = tapped;
						}
						
						SoundManager.Instance.PlaySound("interface_click");
					}
				}
			}
		}


		// Scrolling reacts only to input in the bottom 270 of the screen, where the strip is. On
		// release the smoothed movement becomes the fling speed; while the input is neither
		// pressed nor released this frame, the strip follows MoveSpeed.
		if(InputWrapper.InputPosition.y > Screen.SCREEN_SIZE.y - 270f)
		{
			if(InputWrapper.InputUp)
			{
				scrollSpeed = InputWrapper.SmoothMovement.x;
			}
			else if(!InputWrapper.InputDown)
			{
				scrollSpeed = InputWrapper.MoveSpeed.x;
			}
		}

		if(!InputWrapper.InputHold )
		{
			// Without a hold, the speed eases toward zero by 3 * deltaTime per frame: about 5% per
			// frame at 60 fps.
			scrollSpeed = Mathf.Lerp(scrollSpeed, 0f, Time.deltaTime * 3f);
		}




		float stripWidth;
		if(menuState == MenuState.Cards)
		{
			// The total strip width is n cards plus (n - 1) gaps of 7, counting only the available
			// cards that DrawNetworkCards shows.
			int available = GameManager.Instance.Player.Network.FindAll(card => card.Available).Count;
			stripWidth = available * networkPeople[0][0].size.x + (available - 1) * OFFSET_BETWEEN_CARDS;
		}
		else
		{
			stripWidth = GameManager.Instance.Player.CalenderInvestments.Count * mapPeople[0][0].size.x + (GameManager.Instance.Player.CalenderInvestments.Count - 1) * OFFSET_BETWEEN_CARDS;
		}
		// leftMax is how far the strip overruns the visible width, plus a 20 margin. Example: 10
		// cards of 150 with gaps of 7 make 1563; on a 1024-wide screen with no offset, scrollPos
		// is clamped to [-559, 0]. When the strip fits, leftMax is negative, Max gives 0 and the
		// strip stays put.
		float leftMax = stripWidth - (Screen.WIDTH + Screen.SCREEN_OFFSET_FACTOR.x * 2f) + 20f;
		
		
		scrollPos += scrollSpeed;
		scrollPos = Mathf.Clamp(scrollPos, -Mathf.Max(0f, leftMax), 0f);
	}



	/// <summary>
	/// Runs menu input for a frame and returns whether a panel is open. It returns false at once
	/// while showMenu is set. While karel is active, karel gets all input; when its Update returns
	/// true, the tutorial flag for the current panel is set, and the method returns true.
	/// </summary>
	private bool UpdateMenu()
	{
		//Stop update
		if(showMenu)
			return false;
		
		if(karel.Active)
		{
			if(menuState == MenuState.Investments)
			{
				if(karel.Update())
					hadTutorialInvestments = true;
			}
			else if(menuState == MenuState.Cards)
			{
				if(karel.Update())
					hadTutorialNetwork = true;
			}
			else if(menuState == MenuState.Status)
			{
				if(karel.Update())
					hadTutorialStatus = true;
			}
			else if(menuState == MenuState.CashFlow)
			{
				if(karel.Update())
					hadTutorialCashFlow = true;
			}
			
			return true;
		}
		
		
		
		
		if(menuState == MenuState.Cards || menuState == MenuState.Investments)
		{
			UpdateMenuCards();
		}
		
		if(menuState == MenuState.Investments)
		{
			if(!showConfirm)
			{
				if(inspectCard != null)
				{
					if(inspectCard.colour != BELEGGEN)
					{
						
						// Cancel only opens the confirm dialog. The loan is aborted only when yes
						// is pressed below, after which the detail view closes.
						if(cancel.PressedScaled(2f, 2f))
						{
							SoundManager.Instance.PlaySound("interface_click");
							showConfirm = true;
						}
						
						UpdateSliderPosition();
					}
					else
					{						
						UpdateBuySellStocks();
					}
				}
			}
			else
			{
				if(no.PressedScaled(2f, 2f))
				{
					SoundManager.Instance.PlaySound("interface_click");
					showConfirm = false;
				}
				else if(yes.PressedScaled(2f, 2f))
				{		
					SoundManager.Instance.PlaySound("interface_click");
					showConfirm = false;
					InitEditHaggle(inspectCard);
					AbortHaggle(true, false);
					inspectCard = null;
				}
			}
		}
		else if(menuState == MenuState.Status)
		{
			// Returning here keeps this same press from reaching the statusButton toggle further
			// down.
			if(statusButton.Pressed)
			{
				menuState = MenuState.None;
				showStatusCosts = false;
				return false;
			}
			
			if(!showStatusCosts)
			{
				if(statusCostsButton.Pressed)
				{
					showStatusCosts = true;
				}
			}
			else if(InputWrapper.InputUp)
			{
				// While the costs overlay is open, a release outside both cost panels closes it.
				if(!statusCostsBackground.lastDrawRect.Contains(InputWrapper.InputPosition) && !statusTaxBackground.lastDrawRect.Contains(InputWrapper.InputPosition))
					showStatusCosts = false;
			}
		}
		
		// The four buttons are handled in an else-if chain, so only one acts per frame. Each opens
		// its panel, or returns to None if that panel is already open, and starts its tutorial the
		// first time. It also resets scrolling and clears the inspected card.
		if(investmentsButton.PressedScaled(1f, 1.35f))
		{
			titleBanner.label.Text = "overzicht_investeringen";
			// Opening the investments panel clears the red flash flag.
			if(redFlashing)
			{
				redFlashing = false;
			}
			
			if(!hadTutorialInvestments)
			{
				karel.Activate(TutorialManager.Instance.GetInvestmentsTutorial());
			}
			
			
			if(menuState != MenuState.Investments)
			{
				menuState = MenuState.Investments;
			}
			else
			{
				menuState = MenuState.None;
				
				// When the investments panel is closed, a BELEGGEN card still under inspection is
				// settled before inspectCard is cleared. Otherwise its edit would be dropped
				// unsettled.
				if(inspectCard != null && inspectCard.colour == BELEGGEN)
				{
					InitEditHaggle(inspectCard);
					if(inspectCard.ownPay == 0)
						AbortHaggle(true, false);
					else
						AcceptHaggle(false);
				}
			}
			
			scrollPos = 0f;
			scrollSpeed = 0f;
			inspectCard = null;
			
			SoundManager.Instance.PlaySound("interface_click");
		}
		else if(cardsButton.PressedScaled(1f, 2f))
		{
			titleBanner.label.Text = "overzicht_crediteuren";
			
			if(!hadTutorialNetwork)
			{
				karel.Activate(TutorialManager.Instance.GetNetworkTutorial());
			}
			
			
			if(menuState != MenuState.Cards)
			{
				// When the player leaves Investments for another panel, the same settling of an
				// inspected BELEGGEN card happens before the switch.
				if(menuState == MenuState.Investments && inspectCard != null && inspectCard.colour == BELEGGEN)
				{
					InitEditHaggle(inspectCard);
					if(inspectCard.ownPay == 0)
						AbortHaggle(true, false);
					else
						AcceptHaggle(false);
				}
				
				menuState = MenuState.Cards;
			}
			else
			{
				menuState = MenuState.None;
			}
			
			scrollPos = 0f;
			scrollSpeed = 0f;
			inspectCard = null;
			
			SoundManager.Instance.PlaySound("interface_click");
		}
		else if(statusButton.PressedScaled(1f, 2f))
		{
			titleBanner.label.Text = "overzicht_status";
			
			if(!hadTutorialStatus)
			{
				karel.Activate(TutorialManager.Instance.GetStatusTutorial());
			}
			
			
			if(menuState != MenuState.Status)
			{
				if(menuState == MenuState.Investments && inspectCard != null && inspectCard.colour == BELEGGEN)
				{
					InitEditHaggle(inspectCard);
					if(inspectCard.ownPay == 0)
						AbortHaggle(true, false);
					else
						AcceptHaggle(false);
				}
				
				menuState = MenuState.Status;
			}
			else
			{
				menuState = MenuState.None;
			}
			
			scrollPos = 0f;
			scrollSpeed = 0f;
			inspectCard = null;
			
			SoundManager.Instance.PlaySound("interface_click");
		}
		else if(cashFlowButton.PressedScaled(1f, 1.35f))
		{
			titleBanner.label.Text = "overzicht_kasstroom";
			
			if(!hadTutorialCashFlow)
			{
				karel.Activate(TutorialManager.Instance.GetCashFlowTutorial());
			}
			
			
			if(menuState != MenuState.CashFlow)
			{
				if(menuState == MenuState.Investments && inspectCard != null && inspectCard.colour == BELEGGEN)
				{
					InitEditHaggle(inspectCard);
					if(inspectCard.ownPay == 0)
						AbortHaggle(true, false);
					else
						AcceptHaggle(false);
				}
				
				menuState = MenuState.CashFlow;
			}
			else
			{
				menuState = MenuState.None;
			}
			
			scrollPos = 0f;
			scrollSpeed = 0f;
			inspectCard = null;
			
			SoundManager.Instance.PlaySound("interface_click");
		}
		
		return menuState != MenuState.None;
	}



	/// <summary>
	/// The first five keys must already hold "True" or "False", because Boolean.Parse throws on
	/// anything else. The tax and insurance flags fall back to false when their keys are missing.
	/// </summary>
	public void LoadTutorials()
	{
		hadTutorialStatus = Boolean.Parse(PlayerPrefs.GetString("tutorialstatus"));
		hadTutorialInvestments = Boolean.Parse(PlayerPrefs.GetString("tutorialinvest"));
		hadTutorialNetwork = Boolean.Parse(PlayerPrefs.GetString("tutorialnetwork"));
		hadTutorialCashFlow = Boolean.Parse(PlayerPrefs.GetString("tutorialcash"));
		hadTutorialCustomise = Boolean.Parse(PlayerPrefs.GetString("tutorialCustomise"));
		
		hadTutorialTax = PlayerPrefs.HasKey("tutorialTax") ? Boolean.Parse(PlayerPrefs.GetString("tutorialTax")) : false;
		hadTutorialInsurance = PlayerPrefs.HasKey("tutorialInsurance") ? Boolean.Parse(PlayerPrefs.GetString("tutorialInsurance")) : false;
	}
	
	/// <summary>
	/// bool.ToString() writes "True" or "False", which LoadTutorials reads back with Boolean.Parse.
	/// </summary>
	public void SaveTutorials()
	{
		PlayerPrefs.SetString("tutorialstatus", hadTutorialStatus.ToString());
		PlayerPrefs.SetString("tutorialinvest", hadTutorialInvestments.ToString());
		PlayerPrefs.SetString("tutorialnetwork", hadTutorialNetwork.ToString());
		PlayerPrefs.SetString("tutorialcash", hadTutorialCashFlow.ToString());
		PlayerPrefs.SetString("tutorialCustomise", hadTutorialCustomise.ToString());
		
		PlayerPrefs.SetString("tutorialTax", hadTutorialTax.ToString());
		PlayerPrefs.SetString("tutorialInsurance", hadTutorialInsurance.ToString());
	}
	
	
	
	
	/// <summary>
	/// Scale curve with an overshoot. It returns 0.01 at or below zero, then grows linearly to 1.2
	/// at timer 1.2. Between 1.2 and 1.4 it returns 1.2 minus (timer mod 0.2): at 1.3 that is 1.2 -
	/// 0.1 = 1.1. From 1.4 on it holds at 1.
	/// </summary>
	private float OvershootScale(float timer)
	{
		if(timer <= 0f) return 0.01f;
		if(timer >= 1.4f) return 1f;
		if(timer <= 1.2f) return timer;
		return 1.2f - Mathf.Repeat(timer, 0.2f);
	}
	
	
	
	/// <summary>
	/// Every tutorial timer starts at zero, so the scaled calendar begins at OvershootScale(0) =
	/// 0.01.
	/// </summary>
	private void InitTutorial()
	{
		titleTutorial = new GUIWrapper("icoon_tutorial.png");
		titleTutorial.AnchorFlag = AnchorPointFlag.Right | AnchorPointFlag.Top;
		titleTutorial.Position = new Vector2(826f, 13f);
		
		tutorialDateTimer = 0f;
		tutorialDebtTimer = 0f;
		tutorialWealthTimer = 0f;
		tutorialMapBulkTimer = 0f;
		tutorialMapLuxeTimer = 0f;
		tutorialMapBeleggenTimer = 0f;
		tutorialCalenderTimer = 0f;
		
		tutorialButtonsTimer = 0f;
		tutorialTimeTimer = 0f;
		tutorialProfitTimer = 0f;
		tutorialShowMoneySlider = false;
	}
	
	
	
	private void DrawTutorialNormal()
	{
		DrawTutorialMap();
		DrawCalendar();
		// At tutorial steps 2 and 30 the wealth HUD is drawn in white, then grey is set again for
		// the rest of the frame.
		if(TutorialManager.Instance.TutorialIndex == 2 || TutorialManager.Instance.TutorialIndex == 30)
		{
			GUI.color = Color.white;
		}
		hudWealth.Render();
		if(TutorialManager.Instance.TutorialIndex == 2 || TutorialManager.Instance.TutorialIndex == 30)
		{
			GUI.color = Color.grey;
		}
	}
	
	private void DrawKarel(bool down = false)
	{
		GUI.color = Color.white;
		karel.Draw(down);

		// DisplayExtra -1 means no extra card. Values below 32 index firstPeople in rows of 9: 20
		// gives row 2, column 2. Values of 32 and above index networkPeople after subtracting 32
		// (41 gives row 1, column 0), drawn at firstPeople[0][0]'s position.
		if(karel.DisplayExtra != -1)
		{
			if(karel.DisplayExtra < 32)
			{
				int row = karel.DisplayExtra / 9;
				int col = karel.DisplayExtra % 9;
				
				firstPeople[row][col].Render();
			}
			else
			{
				int realPos = karel.DisplayExtra - 32;
				int row = realPos / 9;
				int col = realPos % 9;
				
				networkPeople[row][col].Render(firstPeople[0][0].Position);
			}
		}
		
		// While karel is active, everything drawn after it this frame is dimmed.
		if(karel.Active)
			GUI.color = Color.grey;
	}
	
	private void DrawTutorialCalender(bool grey = false)
	{
		// The previous colour is restored afterward, so the grey tint doesn't leak into later
		// drawing.
		Color oldColor = GUI.color;
		if(grey)
		{
			GUI.color = Color.grey;
		}
		
		DrawCalendar();
		
		GUI.color = oldColor;
	}
	
	private void DrawTutorialScaledCalender()
	{
		// Draws in raw screen pixels, so the GUI matrix is reset to identity and restored at the
		// end. The calendar is stretched vertically by OvershootScale around the top centre.
		Matrix4x4 oldMatrix = GUI.matrix;
		GUI.matrix = Matrix4x4.identity;
        float scaleFactor = OvershootScale(tutorialCalenderTimer);
		GUIUtility.ScaleAroundPivot(new Vector2(1f, scaleFactor), new Vector2(Screen.MID_SCREEN.x, 0f));
		GUI.DrawTextureWithTexCoords(new Rect(0, 0, Screen.ABSOLUTE_WIDTH, calendar.size.y * Screen.WIDTH_FACTOR), calendar.Visual, calendar.texRect);
		for(int i = 0; i < monthTexts.Length; i++)
		{
			// Month labels sit at the midpoint of each twelfth of the width. With a width of 1200
			// they fall at 50, 150, 250 and so on.
			float xOffset = Screen.ABSOLUTE_WIDTH / 24f;
			float distance = Screen.ABSOLUTE_WIDTH / 12f;
			monthTexts[i].Position = new Vector2(xOffset + distance * i , 4f * Screen.WIDTH_FACTOR);
			monthTexts[i].Render();
		}
		GUI.DrawTextureWithTexCoords(new Rect(-4, -1, calenderTop.size.x * Screen.WIDTH_FACTOR, calenderTop.size.y * Screen.WIDTH_FACTOR), calenderTop.Visual, calenderTop.texRect);
		GUI.matrix = oldMatrix;
	}
}
