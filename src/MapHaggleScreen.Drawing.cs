using static Screen;
using UnityEngine;
using System.Collections.Generic;

// This code renders most of the screens and has many functions that are related to rendering
public partial class MapHaggleScreen : BaseScreen
{
    // This function resets many of the map screen variables
    private void ResetHaggle()
    {
        // All negotiation state is cleared before the totals are recalculated, so the calendar no
        // longer shows the abandoned offer.
        dragCard = null;
        doHaggle = false;
        editHaggle = false;

        removeHaggle = false;
        selectedCard = null;
        pendingCard = null;
        offerInsurance = false;

        ownPay = 0;
        offeredMoney = 0;
        stocksBought = 0;

        scrollPos = 0;
        scrollSpeed = 0;

        miniScrollPos = 0;
        miniScrollSpeed = 0;

        slideCard = -1;
        miniSlideCard = -1;

        numStocks = 0;

        // Every player card's loanTickStart goes back to 0.
        foreach (NetworkCard card in playerCards)
            card.loanTickStart = 0;

        UpdateIncomesOutgoes();
        UpdateNumInvestments();
    }

    // This function starts the negotiations for a certain card
    private void InitHaggle(int colour, int good)
    {
        // Selecting a map card adds it to the income calendar and, for investments, to the
        // player's portfolio before the totals are recalculated.
        SoundManager.Instance.PlaySound("interface_click");

        // Let's grab the new card
        selectedCard = mapCards[colour][good];

        // If it is a regular card, or a credit card, add to the time away log
        if (colour != BELEGGEN || !selectedCard.SpecialPayoff)
            incomeCards[selectedCard.TimeAway].Add(selectedCard);

        // If the card is an investment, add it to our own portfolio
        if (colour == BELEGGEN)
            GameManager.Instance.Player.Investments.Add(selectedCard);

        // Totals are recalculated only after the card is added, so the calendar includes it.
        UpdateIncomesOutgoes();
        UpdateSliderPosition();

        doHaggle = true;
    }

    // This functions starts the negotiations for a card that we wish to edit
    private void InitEditHaggle(NetworkCard editCard)
    {
        SoundManager.Instance.PlaySound("interface_click");

        selectedCard = editCard;
        doHaggle = true;
        editHaggle = true;

        if (selectedCard != null)
            currentPlayedCards.AddRange(selectedCard.loaners);

        // startMoney keeps the amount from before editing, so a later change can be compared
        // against it.
        offeredMoney = selectedCard.money;
        ownPay = selectedCard.ownPay;
        startMoney = offeredMoney;

        // For an investment, ownPay holds the number of stocks owned.
        if (selectedCard.colour == BELEGGEN)
            numStocks = selectedCard.ownPay;
        else if (selectedCard.investTickStart == 0)
            incomeCards[selectedCard.TimeAway].Add(selectedCard);

        UpdateIncomesOutgoes();
    }

    // This function starts the passage of time pop-up
    private void InitPassTime()
    {
        SoundManager.Instance.PlaySound("click_tijdversneller");

        showPasstime = true;
        // The time-passing sequence starts at status 0, and the month's profit and debt counters
        // start from zero.
        passTimeStatus = 0;
        chosenColour = -1;
        cardsPaid = 0;

        turnProfit = 0;
        turnDebt = 0;
    }

    // This function calls the passage of time in the market
    private void UpdateMarket()
    {
        MarketManager.Instance.PassTime();
    }

    // This function draws the in-game stock market graphs
    private void DrawGraph(int stocks = 0)
    {
        // The stocks argument shifts the whole graph; DrawGraph(1) starts at x 73, y 423 instead
        // of the default 72, 404.
        float x = 72.0f + stocks;
        float y = 404.0f + 19 * stocks;

        Color backupColour = GUI.color;
        // The graph is drawn in black while the caller's tint is kept in backupColour and put back
        // at the end, so later widgets keep their colour.
        GUI.color = Color.black;

        float[] history = selectedCard.History;

        float oldY = 0;
        for (int i = 0; i < history.Length - 1; ++i)
        {
            float x1 = x + 80 * i;
            float x2 = x1 + 80;
            // The highest history value maps to 32 pixels above the baseline y; for example a
            // value of 50 with HighestHistory 100 sits 16 pixels up.
            float y1 = y - 32f * history[i] / (selectedCard.HighestHistory);
            float y2 = y - 32f * history[i + 1] / (selectedCard.HighestHistory);

            // Projected rescaling
            Vector2 pos = new Vector2(x1, y1);
            float xChange = x2 - x1;
            float yChange = y2 - y1;

            float length = Mathf.Sqrt(xChange * xChange + yChange * yChange);
            float angle = Mathf.Atan2(yChange, xChange) * 180 / Mathf.PI;

            oldY = y2;
            #region Rotating method

            // Each segment is a 3-pixel-thick texture rotated to the slope, so GUI.matrix must be
            // restored after every segment or the rotations would add up.
            Matrix4x4 backup = GUI.matrix;

            // The rotation is built on an identity matrix so the pivot is in layout coordinates,
            // then DEFAULT_MATRIX is applied on top so screen scaling still applies after the
            // rotation.
            GUI.matrix = Matrix4x4.identity;
            GUIUtility.RotateAroundPivot(angle, pos);
            GUI.matrix = Screen.DEFAULT_MATRIX * GUI.matrix;

            GUI.DrawTexture(new Rect(x1, y1, length, GRAPH_LINE_THICKNESS), line);

            GUI.matrix = backup;

            #endregion
        }

        // The label sits next to the end of the last segment; oldY holds the y of the last point
        // drawn.
        GUIWrapper.Label(new Rect(405.0f, oldY - 8, 100, 40), Mathf.RoundToInt(history[history.Length - 1]) + "%", 1.2f);

        GUI.color = backupColour;
    }

    // This function draws the card value graph
    private void DrawWorthGraph()
    {
        Color backupColour = GUI.color;
        GUI.color = Color.black;

        // The worth values are copied into a local array before drawing.
        float[] history = new float[selectedCard.WorthHistory.Length];
        for (int i = 0; i < history.Length; ++i)
            history[i] = selectedCard.WorthHistory[i];

        float highestAmount = selectedCard.HighestWorth;
        // 357 is the baseline; if no segment is drawn, the end label stays at the baseline.
        float oldY = 357;

        // A highest worth near zero would divide by zero below, so in that case a flat 240-pixel
        // line is drawn instead.
        if (Mathf.Abs(highestAmount) > 0.001f)
        {
            for (int i = 0; i < history.Length - 1; ++i)
            {
                float x1 = 462 + 80 * i;
                float x2 = x1 + 80;
                // The highest worth maps to 70 pixels above the baseline; a worth of 35 with
                // highest 70 sits 35 pixels up.
                float y1 = 357 - 70f * history[i] / highestAmount;
                float y2 = 357 - 70f * history[i + 1] / highestAmount;
                oldY = y2;

                // Projected rescaling
                Vector2 pos = new Vector2(x1, y1);
                float xChange = x2 - x1;
                float yChange = y2 - y1;

                float length = Mathf.Sqrt(xChange * xChange + yChange * yChange);
                float angle = Mathf.Atan2(yChange, xChange) * 180 / Mathf.PI;

                #region Rotating method

                Matrix4x4 backup = GUI.matrix;

                GUI.matrix = Matrix4x4.identity;
                GUIUtility.RotateAroundPivot(angle, pos);
                GUI.matrix = Screen.DEFAULT_MATRIX * GUI.matrix;

                GUI.DrawTexture(new Rect(x1, y1, length, GRAPH_LINE_THICKNESS), line);

                GUI.matrix = backup;

                #endregion
            }
        }
        else
            GUI.DrawTexture(new Rect(462, 357, 240, 3), line);

        // The label shows the last worth value rounded, placed at the end point of the line.
        GUIWrapper.Label(new Rect(MID_SCREEN.x + 245.0f, oldY - 8, 200, 40), Mathf.RoundToInt(selectedCard.WorthHistory[history.Length - 1]) + "%", 1.2f);

        GUI.color = backupColour;
    }

    // This function draws the calendar that is across the top of the screen in the negotiation screen
    private void DrawCalendar()
    {
        // Drawing the calendar rectangle
        Color32 incomeColor = new Color32(178, 237, 122, 255);
        Color32 outgoesColor = new Color32(237, 144, 122, 255);

        // Resetting the matrix parts.
        Matrix4x4 backup = GUI.matrix;
        // The calendar is drawn with an identity matrix and scaled by WIDTH_FACTOR by hand; the
        // original matrix is put back at the end.
        GUI.matrix = Matrix4x4.identity;
        #region Calender rotation

        // One month occupies a twelfth of the screen width; offset slides the strip by a fraction
        // of a month while updateCalenderTimer runs from 0 to 1.
        float viewOffset = SCREEN_SIZE.x / 12f;
        float offset = viewOffset * updateCalenderTimer;

        // The calendar strip is drawn twice, the second copy 960 to the right, so the months after
        // December continue into January while the strip scrolls.
        GUI.DrawTextureWithTexCoords(new Rect((-(viewOffset * (GameManager.Instance.Date.Month - 1)) - offset) * Screen.WIDTH_FACTOR, 0, calendar.size.x * Screen.WIDTH_FACTOR, calendar.size.y * Screen.WIDTH_FACTOR),
            calendar.Visual, calendar.texRect);

        GUI.DrawTextureWithTexCoords(new Rect((960f - (viewOffset * (GameManager.Instance.Date.Month - 1)) - offset) * Screen.WIDTH_FACTOR, 0,
             calendar.size.x * Screen.WIDTH_FACTOR, calendar.size.y * Screen.WIDTH_FACTOR), calendar.Visual, calendar.texRect);

        // Looping through the bubbles
        float calendarOffset = ABSOLUTE_WIDTH / 24;
        float calendarWidth = (ABSOLUTE_WIDTH / 12);
        int currentMonth = GameManager.Instance.Date.Month - 1;

        for (int i = 0; i < monthTexts.Length; ++i)
        {
            // Months are placed relative to the current month and wrap around; with the current
            // month index 10, month 0 lands at slot 2.
            int newPos = i - currentMonth;
            if (newPos < 0)
                newPos = 12 + newPos;

            monthTexts[i].Position = new Vector2((calendarOffset + calendarWidth * newPos) - (offset * WIDTH_FACTOR), 4 * WIDTH_FACTOR);
            Matrix4x4 originalMatrix = GUI.matrix;
            {
                GUIUtility.ScaleAroundPivot(new Vector2(Screen.WIDTH_FACTOR, Screen.WIDTH_FACTOR), new Vector2(monthTexts[i].Position.x, monthTexts[i].Position.y));
                monthTexts[i].Render();
            }
            GUI.matrix = originalMatrix;
        }
        #endregion

        // Drawing the income and outgoes for each month
        Color backupColour = GUI.color;
        // If the current highest amount is about zero the previous one is used, so bars keep a
        // scale while the values update; when both are zero no bars are drawn.
        float graphHighest = Mathf.Abs(highestAmount) > 0.01f ? highestAmount : Mathf.Abs(oldHighestAmount) > 0.01f ? oldHighestAmount : 0;
        if (graphHighest > 0.0f)
        {
            for (int i = 0; i < incomes.Length; ++i)
            {
                // Drawing the income
                {
                    // Bar height is eased from the old to the new height by
                    // updateCalenderFlowTimer, which gives the growing-bar animation.
                    float newHeight = oldIncomeDrawHeight[i] + (incomeDrawHeight[i] - oldIncomeDrawHeight[i]) * updateCalenderFlowTimer;

                    // A negative net income for a month is coloured like an outgo.
                    GUI.color = (incomes[i] >= 0 ? incomeColor : outgoesColor) * backupColour;
                    // The negative height makes the income bar grow upward from y 60, while the
                    // outgo bar below grows downward from y 61.
                    GUI.DrawTexture(new Rect((i * viewOffset - offset + 1) * Screen.WIDTH_FACTOR, 60 * Screen.WIDTH_FACTOR, (viewOffset - 2) * Screen.WIDTH_FACTOR, -38 * newHeight * Screen.WIDTH_FACTOR), line);

                    // Months with zero income show no amount text.
                    if (Mathf.Abs(incomes[i]) > 0)
                    {
                        incomeTexts[i].TextAbs = string.Format("{0},-", incomes[i]);
                        incomeTexts[i].Position = new Vector2(calendarOffset + calendarWidth * i - (offset * WIDTH_FACTOR), 35 * WIDTH_FACTOR);
                        Matrix4x4 originalMatrix = GUI.matrix;
                        {
                            GUIUtility.ScaleAroundPivot(new Vector2(Screen.WIDTH_FACTOR, Screen.WIDTH_FACTOR), new Vector2(incomeTexts[i].Position.x, incomeTexts[i].Position.y));
                            incomeTexts[i].Render();
                        }
                        GUI.matrix = originalMatrix;
                    }
                }
                // Drawing the outgoes
                {
                    float newHeight = oldOutgoDrawHeight[i] + (outgoDrawHeight[i] - oldOutgoDrawHeight[i]) * updateCalenderFlowTimer;

                    GUI.color = outgoesColor * backupColour;
                    GUI.DrawTexture(new Rect((i * viewOffset - offset + 1) * Screen.WIDTH_FACTOR, 61 * Screen.WIDTH_FACTOR, (viewOffset - 2) * Screen.WIDTH_FACTOR, 37 * newHeight * Screen.WIDTH_FACTOR), line);

                    if (outgoes[i] > 0)
                    {
                        outgoTexts[i].TextAbs = string.Format("{0},-", outgoes[i]);
                        outgoTexts[i].Position = new Vector2(calendarOffset + calendarWidth * i - (offset * WIDTH_FACTOR), 60 * WIDTH_FACTOR);
                        Matrix4x4 originalMatrix = GUI.matrix;
                        {
                            GUIUtility.ScaleAroundPivot(new Vector2(Screen.WIDTH_FACTOR, Screen.WIDTH_FACTOR), new Vector2(outgoTexts[i].Position.x, outgoTexts[i].Position.y));
                            outgoTexts[i].Render();
                        }
                        GUI.matrix = originalMatrix;
                    }
                }
            }

            GUI.color = backupColour;
        }

        // Drawing the calender's 'cover'
        GUI.DrawTextureWithTexCoords(new Rect(-4, -1, calenderTop.size.x * Screen.WIDTH_FACTOR, calenderTop.size.y * Screen.WIDTH_FACTOR),
            calenderTop.Visual, calenderTop.texRect);

        // Resetting back to the original matrix
        GUI.matrix = backup;
    }

    // Renders the card reputation status
    private void DrawReputation(Vector2 offset, GUIWrapper bar, NetworkCard drawCard = null)
    {
        // The card is chosen in order of priority: the passed card, then the selected card, then
        // the inspected card.
        NetworkCard card = drawCard == null ? selectedCard == null ? inspectCard : selectedCard : drawCard;
        // InvestTrust is a percentage, so 50 fills half the bar width.
        bar.Render(offset, new Rect(offset.x, offset.y, (float)(bar.size.x * (card.InvestTrust * 0.01)), bar.size.y));
    }

    // Renders the extra card loan reputation status
    private void DrawLoanReputation(Vector2? offset = null, NetworkCard drawCard = null)
    {
        Vector2 useOffset = offset == null ? Vector2.zero : offset.Value;
        NetworkCard card = drawCard == null ? selectedCard == null ? inspectCard : selectedCard : drawCard;
        // LoanTrust is a percentage in the same way; 25 fills a quarter of the fill width.
        inspectReputationFill.Render(useOffset, new Rect(useOffset.x, useOffset.y, (float)(inspectReputationFill.size.x * (card.LoanTrust * 0.01)), inspectReputationFill.size.y));
    }

    // This function renders the stocks buy/sell screen
    private void DrawInvestment()
    {
        Color original = GUI.color;
        {
            GUI.color = Color.grey;
            background.Render();
            GUI.color = original;
        }

        DrawCalendar();
        DrawHud();

        investBack.Render();
        proposalText.Render();
        investmentText.Render();
        expectedRendementText.Render();
        rendementText.Render(new Vector2(0, 20f));
        returnTimeText.Render(new Vector2(0, 20f));
        dagwaardeText.Render();
        posessionText.Render();

        GUIWrapper detail = mapPeople[selectedCard.colour][selectedCard.good];

        detail.Render(new Vector2(73, 169));
        DrawReputation(new Vector2(detail.lastDrawRect.x + 1, detail.lastDrawRect.y + detail.lastDrawRect.height - repBarFill.size.y - 1), repBarFill);
        
        yes.Enabled = true;
        yes.Render(new Vector2(investBack.lastDrawRect.x + investBack.lastDrawRect.width + 10.0f, investBack.lastDrawRect.y + investBack.lastDrawRect.height - yes.size.y - 5f));

        // Selling is only possible while the player owns at least one stock of this card.
        sell.Enabled = selectedCard.ownPay > 0;
        sell.Render(new Vector2(519, 430));

        if (selectedCard.Available)
        {
            // Buying needs enough wealth for one stock at its current value.
            buy.Enabled = GameManager.Instance.Player.Wealth >= selectedCard.CurrentStockValue;
            buy.Render(new Vector2(718, 430));
        }

        DrawGraph(1);
        DrawWorthGraph();

        returnTimeLabel.TextAbs = selectedCard.SpecialPayoff ? (LanguageManager.Instance.language == "nl-NL" ? "Onbekend" : "Unknown") : (LanguageManager.Instance.language == "nl-NL" ? "12 mnd" : "12 months");
        returnTimeLabel.Render(new Vector2(0, 17));
        projectedProfitLabel.TextAbs = string.Format("f {0},-", selectedCard.ExpectedPayOff);
        projectedProfitLabel.Render(new Vector2(0, 8));

        dagwaardeLabel.TextAbs = string.Format("f {0},-", selectedCard.CurrentStockValue);
        dagwaardeLabel.Render();

        posessionLabel.TextAbs = selectedCard.ownPay.ToString();
        posessionLabel.Render();
    }
    // This function renders the card negotiation screen
    // It contains lot's of stuff. Most clearly the document is divided in parts of related functions.
    private void DrawHaggle()
    {
        Color original = GUI.color;
        {
            GUI.color = Color.grey;
            background.Render();
            GUI.color = original;
        }

        // See if there is a reason to make the background items look greyish
        if (inspectCard != null)
            GUI.color = Color.grey;

        // Rendering the calendar
        DrawCalendar();

        // Rendering the HUD
        haggleHud.Render();

        // Rendering the card part top part
        detailBack.Render();
        proposalText.Render();
        expectedProfitText.Render();
        rendementText.Render();
        returnTimeText.Render();
        investmentText.Render();
        kasText.Render();
        kredietText.Render();

        // Rendering the developer/lender image
        GUIWrapper detail = mapPeople[selectedCard.colour][selectedCard.good];
        detail.Render(new Vector2(69, 161));

        // Rendering the reputation bar
        DrawReputation(new Vector2(detail.lastDrawRect.x + 1, detail.lastDrawRect.y + detail.lastDrawRect.height - repBarFill.size.y - 1), repBarFill);

        // Rendering the accept button
        yes.Enabled = offeredMoney > 0;
        yes.Render(new Vector2(846, 392));

        // Rendering the cancel button
        cancel.Enabled = true;
        cancel.Render(new Vector2(yes.lastDrawRect.x, detailBack.Position.y));

        // Rendering the graph
        DrawGraph();

        // Render the slider and slider thumb
        slideThumb.Render(new Vector2(slideOffset, 0));

        // Render the money information
        ownPayLabel.TextAbs = string.Format("f {0},- / f {1},-", ownPay, ((GameManager.Instance.Player.Wealth > 0 ? GameManager.Instance.Player.Wealth : 0) + selectedCard.ownPay - ownPay));
        ownPayLabel.Render();
        // The contribution from others is shown as 0 while no contact cards are played.
        otherPayLabel.TextAbs = string.Format("f {0},-", currentPlayedCards.Count != 0 ? offeredMoney - ownPay : 0);
        otherPayLabel.Render();
        returnTimeLabel.TextAbs = string.Format("{0} {1}", selectedCard.TimeAway, LanguageManager.Instance.language == "nl-NL" ? " mnd" : " months");
        returnTimeLabel.Render();
        // Profit is a percentage of the offer: 1000 at 12 percent shows 120.
        projectedProfitLabel.TextAbs = string.Format("f {0},-", Mathf.RoundToInt(offeredMoney * (selectedCard.Profit * 0.01f)));
        projectedProfitLabel.Render();

        // Render the network cards
        for (int i = 0; i < playerCards.Count; ++i)
        {
            int j = i;

            float newX = -SCREEN_OFFSET_FACTOR.x + 10 + i * (networkPeople[0][0].size.x + 7) + scrollPos;
            // The dragged card is skipped here and drawn last under the pointer so it stays on
            // top.
            if (playerCards[i] != dragCard)
            {
                GUIWrapper cardGraphic = networkPeople[playerCards[j].colour][playerCards[j].good];

                Color backup = GUI.color;
                if (playerCards[i] == pendingCard)
                    GUI.color = Color.yellow;

                cardGraphic.Render(new Vector2(newX, SCREEN_SIZE.y - 155 + SCREEN_OFFSET_FACTOR.y), new Rect(-SCREEN_OFFSET_FACTOR.x - 100.0f, -SCREEN_OFFSET_FACTOR.y - 100.0f,
                    WIDTH + SCREEN_OFFSET_FACTOR.x * 2 + 100.0f, HEIGHT + SCREEN_OFFSET_FACTOR.y * 2 + 200.0f));

                GUI.color = backup;

                GUIWrapper.Label(new Rect(cardGraphic.lastDrawRect.x + 23, cardGraphic.lastDrawRect.y + cardGraphic.size.y - 25, 100, 40), playerCards[j].payTime.ToString(), 1.2f);
                GUIWrapper.Label(new Rect(cardGraphic.lastDrawRect.x + 55, cardGraphic.lastDrawRect.y + 7, 200, 40), playerCards[j].OfferMoney + ",-", 1.3f);
            }
        }

        // Render the mini cards
        for (int i = currentPlayedCards.Count - 1; i >= 0; --i)
        {
            if (currentPlayedCards[i] == dragCard)
                continue;

            GUIWrapper miniCardGraphic = miniColours[currentPlayedCards[i].colour][currentPlayedCards[i].good];

            Color backup = GUI.color;
            if (currentPlayedCards[i] == pendingCard)
                GUI.color = Color.yellow;

            miniCardGraphic.Render(new Vector2(463f + i * (miniColours[0][0].size.x + 7) + miniScrollPos, 361f), miniRect);

            GUI.color = backup;

            GUIWrapper.Label(new Rect(miniCardGraphic.lastDrawRect.x + 25, MID_SCREEN.y + 41, 90, 35), "f" + (currentPlayedCards[i].OfferMoney), 0.9f, miniRect);
        }

        GUI.color = original;

        // Draw the card that is being inspected above the other things
        if (inspectCard != null)
            DrawInspectCard();

        // Draw the miniCard that is currently being dragged and above all other things
        if (dragCard != null)
            networkPeople[dragCard.colour][dragCard.good].Render(new Vector2(InputWrapper.InputPosition.x - 67, InputWrapper.InputPosition.y - 85), new Rect(-SCREEN_OFFSET_FACTOR.x - 100.0f, -SCREEN_OFFSET_FACTOR.y - 100.0f, WIDTH + SCREEN_OFFSET_FACTOR.x * 2 + 100.0f, HEIGHT + SCREEN_OFFSET_FACTOR.y * 2 + 100.0f));
    }

    // This function draws the HUD that is on the top of the screen all the time
    private void DrawHud()
    {
        hudLeft.Render();
        hudRight.Render();

        hudWealth.Render();

        // Display the debt information when it is not the tutorial
        if (!TutorialManager.Instance.IsActive || (TutorialManager.Instance.IsActive && TutorialManager.Instance.TutorialIndex >= 20))
        {
            hudDebt.Render();
            debtLabel.TextAbs = string.Format("f {0},-", GameManager.Instance.Player.Debt);
            debtLabel.Render();
        }

        hudDate.Render();

        dateLabel.TextAbs = GameManager.Instance.DateString;
        dateLabel.Render();
        
        wealthLabel.TextAbs = string.Format("f {0},-", (GameManager.Instance.Player.Wealth));
        wealthLabel.Render();
    }

    // This function draws the main gameplay
    private void DrawNormal()
    {
        // Grey out the background while the menu is shown
        if (showMenu)
            GUI.color = Color.grey;

        // Draws the map area
        DrawMap();

        // Draw the calendar
        DrawCalendar();

        // Draw an indication for the passage of time button
        if (chosenColour == -1)
            passtime.Render();

        // Draw the HUD
        DrawHud();

        // Draw the cog-wheel icon
        DrawMenuButtons();

        // Draw the menu button
        GUI.color = Color.white;
        menuButton.Render();
    }

    // Draws the confirmation dialog which just displays some text and a "yes" and "no" button
    private void DrawConfirmCancel()
    {
        // Draws the pop-up in the middle of the screen
        cardPopup.Render(new Vector2(0, 100));
        
        // Draws the text in the front of the pop-up
        confirmCancelText.TextWrap = true;
        confirmCancelText.Size = new Vector2(cardPopup.lastDrawRect.width - 40, cardPopup.lastDrawRect.height - 40);
        confirmCancelText.Style.alignment = TextAnchor.UpperCenter;
        confirmCancelText.Position = new Vector2(MID_SCREEN.x, cardPopup.lastDrawRect.y + 20);
        confirmCancelText.Render();

        // Draws the "yes" button in the bottom right corner of the pop-up
        yes.Enabled = true;
        yes.Render(new Vector2(cardPopup.lastDrawRect.x + cardPopup.size.x - yes.size.x - 15.0f, cardPopup.lastDrawRect.y + cardPopup.size.y - yes.size.y - 15.0f));

        // Draws the "cancel" button in the bottom left corner of the pop-up     
        no.Render(new Vector2(cardPopup.lastDrawRect.x + 15.0f, yes.lastDrawRect.y));
    }

    // Draws the dialog shown when you have a card unpaid passed the deadline but it does not have loan insurance
    private void DrawOfferInsurance()
    {
        insurancePopup.Render();
        insuranceText.Render();

        yes.Enabled = true;
        yes.Render(new Vector2(622, 370));
        no.Render(new Vector2(241, 370));
    }

    // Draws the dialog that prompts the player to say whether or not he wants to skip the tutorial
    private void DrawNoTutorial()
    {
        showTutorialPopup.Render();
        skipTutorialText.Render();

        yes.Enabled = true;
        yes.Render(new Vector2(555, 378));

        no.Render(new Vector2(315, 378));
    }

    // Draws the menu that appears when you click on the cog wheel icon in the main screen
    private void DrawMenu()
    {
        // Draw menu background
        menuBackground.Render();

        // Draw the title banner
        menuBanner.Render();

        if (!showConfirmMain)
        {
            // Draw the buttons
            menuMainButton.Render();
            menuHighscoreButton.Render();
            if (SoundManager.Instance.soundEnabled)
                menuSoundOffButton.Render();
            else
                menuSoundOnButton.Render();
            menuContinueButton.Render();
        }
        else
        {
            // Draw confirmation screen
            menuCertainText.Render();

            // Draws the "yes" button in the bottom right corner of the menu
            yes.Enabled = true;
            yes.Render(new Vector2(menuBackground.lastDrawRect.x + menuBackground.size.x - yes.size.x - 30.0f, menuBackground.lastDrawRect.y + menuBackground.size.y - yes.size.y - 30.0f));

            // Draws the "cancel" button in the bottom left corner of the menu
            no.Render(new Vector2(menuBackground.lastDrawRect.x + 15.0f, yes.lastDrawRect.y));
        }
    }

    // Renders the passage of time screen after you played cards in a month
    private void DrawInOut()
    {
        // Draw the background
        Color original = GUI.color;
        {
            GUI.color = Color.grey;
            background.Render();
        }
        // Draw Tutorial animations
        if (TutorialManager.Instance.IsActive)
        {
            // During status 7 with KAREL active the grey tint stays, keeping the background dimmed
            // behind his dialog.
            if (passTimeStatus != 7 || !karel.Active)
                GUI.color = Color.white;
        }
        else
            GUI.color = Color.white;

        //Draw the calendar
        DrawCalendar();

        if (passTimeStatus > 2)
        {
            // Draw the status of "this month's" profit loss thing
            monthOverviewBackground.Render();

            // Draw the status of "this month's" profit loss thing
            monthOverviewLabel.Render();

            // Draw the status of "this month's" profit loss thing
            monthAffairsLabel.Render();

            // Draw the status of "this month's" profit loss thing
            monthForecastLabel.Render();

            // Draw the status of "this month's" profit loss thing
            monthStatusLabel.Render();

            // Draw the net wealth graph caption turned on its side
            Matrix4x4 captionBackup = GUI.matrix;
            GUI.matrix = Matrix4x4.identity;
            GUIUtility.RotateAroundPivot(-90, netWealthGraphText.Position);
            GUI.matrix = Screen.DEFAULT_MATRIX * GUI.matrix;
            netWealthGraphText.Render();
            GUI.matrix = captionBackup;

            if (passTimeStatus != 8)
            {
                // Draw the current years profit title
                titleProfitLoss.Render();

                // Draw the current years interest title
                titleInterestPaid.Render();

                // Draw the current months profit
                totalIncomeLabel.TextAbs = string.Format("f {0},-", totalProfitLoss);
                totalIncomeLabel.Colour = totalProfitLoss < 0 ? Color.red : new Color(0, 0.7f, 0);
                totalIncomeLabel.Render();

                // Draw the current months debt
                totalOutgoLabel.TextAbs = string.Format("f {0},-", turnDebt);
                totalOutgoLabel.Render();

                if (passTimeStatus >= 5)
                {
                    // Draw the wealth graph
                    DrawWealthGraph();

                    // Draw the expected income and debt information
                    float expectedIncome = 0;
                    float expectedOutgoes = 0;

                    // Sum up the future month's income and outgoes
                    for (int i = 1; i < incomes.Length; ++i)
                        expectedIncome += incomes[i];
                    for (int i = 1; i < outgoes.Length; ++i)
                        expectedOutgoes += outgoes[i];

                    // Draw the actual information
                    expectedIncomeLabel.TextAbs = string.Format("f {0},-", expectedIncome);
                    expectedIncomeLabel.Render();
                    expectedOutgoLabel.TextAbs = string.Format("f {0},-", expectedOutgoes);
                    expectedOutgoLabel.Render();
                    expectedIncomeText.Render();
                    expectedOutgoText.Render();
                }
            }
        }

        // Draw the HUD
        GUI.color = Color.grey;
        DrawHud();

        GUI.color = original;

        // Draws the confirmation meaning you stepped throught he explanation successfully
        if (passTimeStatus == 7 || (passTimeStatus == 3 && updateThumbTimer >= updateThumbTime - 1.0f))
        {
            // Tutorial index is also used for a tutorial dialog, so draw the "ok" button during the tutorial
            // passTimeStatus == 7 is also a (hidden tutorial dialog) when KAREL finished his turn
            if (TutorialManager.Instance.TutorialIndex != 11)
            {
                yes.Enabled = true;
                yes.Render(new Vector2(monthOverviewBackground.lastDrawRect.x + monthOverviewBackground.size.x + 15.0f, monthOverviewBackground.lastDrawRect.y + monthOverviewBackground.lastDrawRect.height - yes.size.y));
            }
        }

        // Just in any case reset
        if (TutorialManager.Instance.IsActive)
        {
            if (passTimeStatus != 7 || !karel.Active)
                GUI.color = Color.white;
        }
        else
            GUI.color = Color.white;

        // Render the income cards
        for (int i = 0, endPoint = Mathf.Min(passTimeStatus == 3 ?
             (int)updateThumbTimer + 1 : passTimeStatus > 3 ? incomeCards[0].Count : 0, incomeCards[0].Count); i < endPoint; ++i)
        {
            GUIWrapper thumb = inThumbs[incomeCards[0][i].colour][incomeCards[0][i].good];

            // Get the scale of the cards
            float newScale = Mathf.Max(i == endPoint - 1 && (int)updateThumbTimer < incomeCards[0].Count 
                && passTimeStatus == 3 ? Mathf.Repeat(updateThumbTimer, 1.0f) : 1.0f, 0.001f);

            // Calculate the position of the card being rendered
            Vector2 position = new Vector2(191 + (i % 3) * (thumb.size.x + 14), 276 + inScrollPos + (i / 3) * (thumb.size.y + 8));

            // Scale the card from its middle
            Matrix4x4 originalMatrix = GUI.matrix;
            {
                GUIUtility.ScaleAroundPivot(new Vector2(newScale, newScale), new Vector2(position.x + thumb.size.x * 0.5f,
                    position.y + thumb.size.y * 0.5f));
            
                // Render the card
                thumb.Render(position, 1.0f, new Rect(171, 263, (thumb.size.x + 14) * 3 + 50.0f, 295));

                // Render reputation bar fill when the card has been inserted into the stock market
                if (passTimeStatus >= 5)
                {
                    Vector2 barPos = new Vector2(thumb.lastDrawRect.x + 1, thumb.lastDrawRect.y + thumb.size.y - repBarFillSmall.size.y - 1);
                    // The fill grows with updateThumbTimer minus 1, clamped to 0..1, so it starts
                    // a second later and reaches the card's InvestTrust percentage.
                    repBarFillSmall.Render(barPos, new Rect(barPos.x, 263, (float)(repBarFillSmall.size.x *
                        (((incomeCards[0][i].OldInvestTrust + (incomeCards[0][i].InvestTrust - incomeCards[0][i].OldInvestTrust)) * 0.01f) *
                        Mathf.Clamp01(updateThumbTimer - 1.0f))), 295));
                }

                // Calculate the pay off string size, so it can be position in the center underneath the card
                float payOffTextSize = GUI.skin.label.CalcSize(new GUIContent("f " + incomeCards[0][i].PayOff + ",-")).x;
                GUIWrapper.Label(new Rect(thumb.lastDrawRect.x + thumb.size.x * 0.5f - payOffTextSize * 0.5f, thumb.lastDrawRect.y - 1,
                    100, 35), "f " + incomeCards[0][i].PayOff + ",-", 1.0f, new Rect(171, 263, (thumb.size.x + 14) * 3 + 50.0f, 295));
            }
            // Restore the card position after changing it's size
            GUI.matrix = originalMatrix;
        }

        // Draw KAREL when he is visible
        if (passTimeStatus == 2 || passTimeStatus == 6)
        {
            GUI.color = Color.white;
            DrawKarel(false);
        }

        // Reset the color
        GUI.color = original;
    }
}
