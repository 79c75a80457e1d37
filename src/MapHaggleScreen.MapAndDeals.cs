using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The main screen of the game where the player can haggle products, pass the time, etc.
/// </summary>
public partial class MapHaggleScreen : BaseScreen
{
    private void DrawWealthGraph()
    {
        float xPos = 496;
        float chartHeight = 200;
        float yOffset = 523;

        Color oldColor = GUI.color;
        GUI.color = Color.black;

        // Find the highest value and record every month
        float[] monthWealths = GameManager.Instance.Player.MonthWealth;
        float highestValue = 0f;
        int month = GameManager.Instance.TickCount;
        // The graph shows at most the last 24 months; with 30 ticks it starts at month 6, with 10
        // ticks at month 0.
        int firstMonth = month > 24 ? month - 24 : 0;
        // Lines are drawn only once the pass-time sequence has reached the review step (status 7
        // or 8), so the new month's wealth is already saved.
        if (passTimeStatus >= 7)
        {
            for (int i = firstMonth; i < month; i++)
            {
                if (monthWealths[i] > highestValue)
                    highestValue = monthWealths[i];
            }

            // Draw the chart lines
            for(int i = firstMonth; i < month-1; ++i)
            {
                // Each month takes 11 pixels, so 24 months fill 264 pixels, matching the 271-pixel
                // base line drawn below.
                float startX = xPos + 11 * (i - firstMonth);
                float endX = startX + 11;

                // Values are scaled to the highest month in the window; when that is zero or
                // below, every point sits on the base line and nothing is divided by zero.
                float startY = highestValue > 0? monthWealths[i] / highestValue : 0;
                startY = yOffset - chartHeight * startY;

                float endY = highestValue > 0 ? monthWealths[i + 1] / highestValue : 0;
                endY = yOffset - chartHeight * endY;

                // Store the matrix to reset after we rotate the GUI
                Vector2 pivotPoint = new Vector2(startX, startY);
                Vector2 lineVector = new Vector2(endX - startX, endY - startY);

                float length = Mathf.Sqrt(lineVector.x * lineVector.x + lineVector.y * lineVector.y);
                // The segment is drawn as a thin texture rotated around its start point by the
                // slope angle in degrees; for a rise of 11 over 11 pixels the angle is -45 because
                // GUI y grows downward.
                float angle = Mathf.Atan2(lineVector.y, lineVector.x) * 180.0f / Mathf.PI;
                
                Matrix4x4 oldGUIMatrix = GUI.matrix;
                // Rotation is built from identity and then premultiplied by the screen scaling
                // matrix so the pivot stays in unscaled layout coordinates.
                GUI.matrix = Matrix4x4.identity;
                GUIUtility.RotateAroundPivot(angle, pivotPoint);
                GUI.matrix = Screen.DEFAULT_MATRIX * GUI.matrix;

                GUI.DrawTexture(new Rect(startX, startY, length, GRAPH_LINE_THICKNESS), line);
                // Restoring the matrix after each segment stops rotations piling up across months.
                GUI.matrix = oldGUIMatrix;
            }

            // And for kicks, draw the new amount of money over the top 
            totalWealthLabel.TextAbs = string.Format("f {0},-", monthWealths[Mathf.Max(firstMonth, month - 1)]);
            totalWealthLabel.Render();
        }

        int pos = 0;
        // Year markers are checked across the full 24-slot window even before that many months
        // exist, so the axis always shows its ticks.
        for (int i = firstMonth; i < 24+firstMonth; ++i)
        {
            // Draw a year marker if necessary
            if (i % 12 == 0)
            {
                // Rotating a flat 15x2 texture by 90 degrees turns it into a vertical tick hanging
                // from the base line.
                Vector2 pivotPoint = new Vector2(xPos + 11 * pos, yOffset);
                Matrix4x4 oldGUIMatrix = GUI.matrix;
                GUI.matrix = Matrix4x4.identity;
                GUIUtility.RotateAroundPivot(90, pivotPoint);
                GUI.matrix = Screen.DEFAULT_MATRIX * GUI.matrix;
                GUI.DrawTexture(new Rect(pivotPoint.x, pivotPoint.y, 15, 2), line);

                GUI.matrix = oldGUIMatrix;

                // Draw the year
                if(pos < 20)                
                    GUIWrapper.Label(new Rect(pivotPoint.x +1, pivotPoint.y - 2, 80, 35),( 1594+Mathf.Floor(i/12)).ToString());

            }

            ++pos;
        }

        // Draw the bottom line
        GUI.DrawTexture(new Rect(xPos-18, yOffset, 271, 2), line);

        GUIUtility.ScaleAroundPivot(new Vector2(0.75f, 0.75f), new Vector2(415, 192));
        // The matrix is reset to the plain screen matrix here, which also discards the scale
        // applied just above.
        GUI.matrix = Screen.DEFAULT_MATRIX;
        GUI.color = oldColor;
    }

    /// <summary>
    /// Draw the main screen
    /// </summary>
    private void DrawMap()
    {
        background.Render();
        hudLeft.Render();
        hudRight.Render();

        Color orgColor = GUI.color;

        // First check if a category is active
        if (chosenColour == -1)
        {
            // Draw each category
            for (int i = 0; i < 3; i++)
            {
                // A category with no unlockable goods is disabled and cannot be pressed in
                // UpdateMap.
                categories[i].Enabled = (numInvestCount[i] > 0);
                categories[i].Render();

                Matrix4x4 oldGUIMatrix = GUI.matrix;
                // A held category is drawn at 95% around its centre as a press effect; the matrix
                // saved before is restored at the end of each pass.
                if (categories[i].Hold && categories[i].Enabled)
                {
                    GUIUtility.ScaleAroundPivot(new Vector2(0.95f, 0.95f),
                     new Vector2(categories[i].lastDrawRect.x + (categories[i].lastDrawRect.width * 0.5f), categories[i].lastDrawRect.y + (categories[i].lastDrawRect.height * 0.5f)));
                }

                numInvestmentsLabels[i].TextAbs = numInvestCount[i].ToString();
                numInvestmentsLabels[i].Position = new Vector2(categories[i].Position.x + categories[i].size.x - 38, categories[i].Position.y + 16);
                numInvestmentsLabels[i].Render();

                if (i == 0)
                    categoryBulkText.Render();
                else if (i == 1)
                    categoryLuxeText.Render();
                else
                    categoryBeleggenText.Render();

                // newInvestAdded holds one bit per good; any set bit shows the "new" badge on the
                // category.
                if (newInvestAdded[i] != 0)
                {
                    newInvestment.Render(new Vector2(categories[i].Position.x - 10, categories[i].Position.y));
                    newInvestmentLabel.Render(new Vector2(newInvestment.lastDrawRect.x + (newInvestment.size.x * 0.5f), 
                        newInvestment.lastDrawRect.y + (newInvestment.size.y * 0.5f) - 13 ));
                }


                GUI.color = orgColor;
                GUI.matrix = oldGUIMatrix;
            }
        }
        else
        {
            float centreX = Screen.MID_SCREEN.x;

            // Draw the current catogory's network cards.
            // First, count the number of cards
            int cardCount = 0;
            foreach (NetworkCard mapCard in mapCards[chosenColour])
            {
                if (mapCard.Available)
                    cardCount++;
            }

            int drawnCount = 0;
            for (int i = 0; i < mapCards[chosenColour].Count; ++i)
            {
                if (!mapCards[chosenColour][i].Available)
                    continue;

                // Work out how many rows we need per row, 4 max per row
                // If less than 4, always put them in row 0, otherwise get 4 and place rest in row 1.
                int row = drawnCount < 4 ? 0 : 1;
                // Cards fill row 0 up to four; any beyond four go to row 1. With 6 available
                // cards, row 0 has 4 and row 1 has 2.
                int cardsInRow = row == 0 ? Mathf.Min(cardCount, 4) : cardCount - 4;

                // Get the middle of the row:
                float totalRowWidth = cardsInRow * mapPeople[0][0].size.x + ((cardsInRow - 1) * 10);
                GUIWrapper person = mapPeople[chosenColour][mapCards[chosenColour][i].good];
                // The row is centred on the screen middle; drawnCount - 4 * row gives the card's slot
                // within its own row.
                person.Render(new Vector2(centreX - totalRowWidth * 0.5f + (mapPeople[0][0].size.x + 10) * (drawnCount - 4 * row),
                    190 + (mapPeople[0][0].size.y + 10) * row));

                // Draw the reputation bar
                DrawReputation(new Vector2(person.lastDrawRect.x + 1, person.lastDrawRect.y + person.lastDrawRect.height - repBarFill.size.y - 1), repBarFill, mapCards[chosenColour][i]);

                if (newInvestAdded[chosenColour] != 0)
                {
                    // The badge shows only on goods whose bit is set in the category mask.
                    int goodBit = 1 << mapCards[chosenColour][i].good;
                    if ((goodBit & newInvestAdded[chosenColour]) == goodBit)
                    {
                        newInvestment.Render(new Vector2(mapPeople[chosenColour][mapCards[chosenColour][i].good].lastDrawRect.x - 8,
                            mapPeople[chosenColour][mapCards[chosenColour][i].good].lastDrawRect.y));
                        newInvestmentLabel.Render(new Vector2(newInvestment.lastDrawRect.x + newInvestment.size.x * 0.5f, newInvestment.lastDrawRect.y + newInvestment.size.y * 0.5f - 13));
                    }
                }

                drawnCount++;
            }

            // Draw the return button
            returnButton.Render();
        }
    }

    /// <summary>
    /// Draw the current screen.
    /// </summary>
    public override void Render()
    {
        // Reset the matrices
        karel.Reset();

        // Change the color when a menu is shown
        if (showMenu || highscoreWindow != null)
        {
            GUI.color = Color.grey;
        }

        // An ending replaces every other view; the menu or highscore overlay is still drawn after
        // it.
        if (endState != EndState.None)
        {
            DrawEnding();
        }
        else
        {
            if (showNoTutorial)
            {
                background.Render();
                DrawNoTutorial();
            }
            else if (TutorialManager.Instance.IsActive)
            {
                DrawTutorial();
            }
            else if (menuState != MenuState.None && selectedCard == null)
            {
                DrawMenus();
            }
            else if (showPasstime)
            {
                // Status 8 means the player pressed into an income thumb but has not yet let go,
                // so the review view stays up until release.
                if (!editHaggle || passTimeStatus == 8)
                    DrawInOut();
                else
                {
                    // Grey out the screen if an insurance popup is active
                    if (offerInsurance)
                        GUI.color = Color.grey;

                    if (selectedCard.colour != BELEGGEN)
                        DrawHaggle();
                    else
                        DrawInvestment();

                    if (offerInsurance)
                    {
                        GUI.color = Color.white;
                        DrawOfferInsurance();
                    }
                }
            }
            else if (selectedCard == null)
            {
                // Not in passing time, not in menu, not kingdom
                DrawNormal();
            }
            else
            {
                if (doHaggle)
                {
                    // Grey out the screen if an insurance popup is active
                    if (offerInsurance)
                        GUI.color = Color.grey;

                    if (selectedCard.colour != BELEGGEN)
                        DrawHaggle();
                    else
                        DrawInvestment();

                    if (offerInsurance)
                    {
                        // While the event character is showing, the insurance popup stays greyed
                        // so the character's message is in front.
                        if (!karel.Active)
                            GUI.color = Color.white;

                        DrawOfferInsurance();

                        if (karel.Active)
                        {
                            DrawKarel(true);
                            GUI.color = Color.white;
                        }
                    }
                }
            }
        }

        // The colour is reset to white so that overlays drawn after this are never greyed by the
        // branches above.
        GUI.color = Color.white;

        if (showMenu)
        {
            DrawMenu();
        }
        else if (highscoreWindow != null && endState == EndState.None)
        {
            highscoreWindow.Render();
        }
    }

    private void UpdatePasstime()
    {
        bool canPressYesNo = true;

        int i;

        // passTimeStatus runs as a state machine: 0 animation, 1 pass the month, 2 events, 3
        // incomes, 4 outgoes, 5 card events, 6 wait on card events, 7 review, 8 hold. Cases use
        // goto to continue in the same frame, so one Update can run several steps.
        switch (passTimeStatus)
        {
            case 0: // Passage of time animation...

                // Check if the passagetime animation has been played
                updateCalenderTimer += Time.deltaTime / CALENDAR_SLIDE_TIME;
                if (updateCalenderTimer >= 1.0f)
                {
                    updateCalenderTimer = 0;
                    passTimeStatus++;
                    // Falling straight into case 1 starts the month in the same frame as the
                    // animation finishes.
                    goto case 1;
                }

                break;
            case 1: // Pop up informing the player of what is happening...

                // Haggle cards that are not investments count one more month here, before payouts
                // are worked out.
                PassTime();
                passTimeStatus++;

                // Move time from Haggle cards, meaning lower the time away and the pay back time
                for (i = 0; i < incomeCards[0].Count; i++)
                {
                    if (incomeCards[0][i].colour != BELEGGEN)
                        incomeCards[0][i].investments++;
                }

                // One slot more than the number of incomes, because case 3 moves on once the timer
                // reaches updateThumbTime - 1.
                updateThumbTime = incomeCards[0].Count + 1;
                updateThumbTimer = 0f;

                Event evt = EventManager.Instance.NextEvent;
                if (evt == null)
                    passTimeStatus++;
                else
                {
                    karel.Activate(evt.Description, evt.Type == EventType.UnlockGood ? evt.Arg : -1, evt.EventMoney);
                    // Status stays at 2 while an event plays; case 2 moves on only after the last
                    // event is done.
                    break;
                }
                goto case 3;
            case 2: // Wait for the events to end
                if (karel.Update())
                {
                    Event nextEvent = EventManager.Instance.NextEvent;
                    if (nextEvent == null)
                    {
                        passTimeStatus++;
                        goto case 3;
                    }

                    karel.Activate(nextEvent.Description, nextEvent.Type == EventType.UnlockGood ? nextEvent.Arg : -1, nextEvent.EventMoney);
                }

                break;
            case 3: // UPDATE INCOMES

                // First update players haggle incomes

                updateThumbTimer += Time.deltaTime / THUMB_TIME;
                // Each payout fires once, the first time the timer reaches its whole-number index,
                // so every income is paid exactly once with one sound. An empty income list skips
                // straight to outgoes.
                if (updateThumbTimer >= updateThumbTime - 1 || incomeCards[0].Count == 0)
                {
                    updateThumbTime = outgoCards[0].Count;
                    updateThumbTimer = 0f;
                    cardsPaid = 0;
                    passTimeStatus++;
                }
                else
                {
                    if (cardsPaid == (int)updateThumbTimer)
                    {
                        PayOff(cardsPaid);
                        SoundManager.Instance.PlaySound("geld_bijstoppen_ok");
                        cardsPaid++;
                    }

                    break;
                }

                // Intended fallthrough
                goto case 4;
            case 4: // UPDATE OUTGOES

                for (i = 0; i < outgoCards[0].Count; i++)
                {
                    PayBack(i);
                }

                // Total wealth is refreshed only after every repayment, so the saved month wealth
                // includes all of them.
                GameManager.Instance.Player.UpdateTotalWealth();

                UpdateOfferMoney();
                UpdateIncomesOutgoes();

                passTimeStatus++;
                updateThumbTimer = 0f;
                updateThumbTime = 2.0f;

                GameManager.Instance.Player.SaveMonthWealth(GameManager.Instance.Player.TotalWealth);
                // A negative cash balance starts the red flash and the out-of-money event; ending
                // the game depends only on total wealth, checked in case 7.
                if (GameManager.Instance.Player.Wealth < 0)
                {
                    redFlashing = true;
                    EventManager.Instance.NoMoreMoneyEvent();
                }
                
                // Intended fallthrough
                goto case 5;
            case 5: // Check if we are done with the passtime
                // With no incomes there is nothing to show, so the two-second wait is skipped.
                if (incomeCards[0].Count == 0)
                {
                    passTimeStatus++;

                    UpdateStatusCosts(false);

                    Event cardEvent = EventManager.Instance.NextCardEvent;
                    if (cardEvent == null)
                    {
                        passTimeStatus++;
                        // No event came up, so the yes button is not checked this frame, and a
                        // click that closed an event cannot also close the review.
                        canPressYesNo = false;
                        goto case 7;
                    }
                    else
                    {
                        // Arg 99 means no picture. Ordinary good ids get 32 added to map into the
                        // picture range, while special events pass their id unchanged.
                        karel.Activate(cardEvent.Description, cardEvent.Arg != 99 ? cardEvent.Arg + (cardEvent.special ? 0 : 32) : -1, cardEvent.EventMoney);
                    }
                    
                    break;
                }

                updateThumbTimer += Time.deltaTime / THUMB_TIME;
                if (updateThumbTimer >= updateThumbTime)
                {
                    passTimeStatus++;

                    UpdateStatusCosts(false);

                    Event cardEvent = EventManager.Instance.NextCardEvent;
                    if (cardEvent == null)
                    {
                        passTimeStatus++;
                        canPressYesNo = false;
                        goto case 7;
                    }
                    else
                    {
                        karel.Activate(cardEvent.Description, cardEvent.Arg != 99 ? cardEvent.Arg + (cardEvent.special ? 0 : 32) : -1, cardEvent.EventMoney);
                    }

                    break;
                }

                break;
            case 6: // Wait for card events to end (Special events)
                if (karel.Update())
                {
                    Event cardEvent = EventManager.Instance.NextCardEvent;
                    if (cardEvent == null)
                    {
                        passTimeStatus++;
                        canPressYesNo = false;
                        goto case 7;
                    }
                    else
                    {
                        // For good events, the id is between 0-7 and not in the enum, so convert them properly
                        // special events are from outos
                        karel.Activate(cardEvent.Description, cardEvent.Arg != 99 ? cardEvent.Arg + (cardEvent.special ? 0 : 32) : -1, cardEvent.EventMoney);
                    }
                }

                break;
            case 7: // Allow player to see new values

                // shouldCloseInOut closes the review without a press. The insurance fee below is
                // charged only on an actual yes press.
                if (shouldCloseInOut || (canPressYesNo && yes.PressedScaled(2.0f, 2.0f)))
                {
                    if (canPressYesNo && !karel.Active && yes.PressedScaled(2.0f, 2.0f))
                    {
                        // Pay the insurance of the insured luxury goods
                        foreach(NetworkCard card in incomeCards[0])
                        {
                            // Insurance is paid only for luxury cards (colour 1) whose payout date
                            // has been reached.
                            if(card.colour == LUXE && card.Insured && card.investTickStart == 0)
                            {
                                int money = Mathf.RoundToInt(card.money * MarketManager.Instance.GetInsurance(card.colour, card.good));
                                GameManager.Instance.Player.EditWealth(-money);
                            }
                        }

                        SoundManager.Instance.PlaySound("interface_click");
                    }
                    
                    // The month moves on first, so the save and the analytics log record the new
                    // date and wealth.
                    MoveCurrentMonth();
                    GameManager.Instance.Player.UpdateTotalWealth();

                    GameManager.Instance.SaveGame();
                    showPasstime = false;

                    LogWealth();
                }
                else
                {
                    // Check for clicks on the haggle incomes
                    if (InputWrapper.InputStationary && InputWrapper.InputUp)
                    {
                        for (i = 0; i < incomeCards[0].Count; i++)
                        {
                            if (inThumbs[incomeCards[0][i].colour][incomeCards[0][i].good].Pressed)
                            {
                                InitEditHaggle(incomeCards[0][i]);
                                SoundManager.Instance.PlaySound("interface_click");

                                break;
                            }
                        }
                    }

                    // Move the thumbs in the scroll area
                    Rect zone = new Rect(190, 263, 335, 295);
                    if (zone.Contains(InputWrapper.InputPosition))
                    {
                        if (InputWrapper.InputUp)
                            inScrollSpeed = InputWrapper.SmoothMovement.y;
                        else if (!InputWrapper.InputDown)
                            inScrollSpeed = InputWrapper.MoveSpeed.y;
                    }

                    if (!InputWrapper.InputHold)
                        inScrollSpeed = Mathf.Lerp(inScrollSpeed, 0f, Time.deltaTime * 3.0f);

                    inScrollPos += inScrollSpeed;

                    // Constrain areas to someting between [-highest end, 0]
                    if (!InputWrapper.InputHold)
                    {
                        // 95 == diff. between two lines, (y + 1) / 3 - 3 because 3 is 1 row of cards
                        // Only scroll if there is enough to scroll
                        float bottomPos = -Mathf.Max(0, (((incomeCards[0].Count + 2) / 3) - 3) * 95);
                        if (inScrollPos < bottomPos)
                        {
                            // Going past either end springs back softly once input is released,
                            // instead of stopping hard.
                            inScrollPos = Mathf.Lerp(inScrollPos, bottomPos, Time.deltaTime * 5);
                        }
                        else if (inScrollPos > 0)
                        {
                            inScrollPos = Mathf.Lerp(inScrollPos, 0, Time.deltaTime * 5);
                        }
                    }
                }

                UpdateIncomesOutgoes();

                // Check ending conditions here and not in next month
                if ((GameManager.Instance.Date.Year == 1611 && GameManager.Instance.Date.Month == 12) || GameManager.Instance.Player.TotalWealth < 0)
                {
                    bool bankrupt = GameManager.Instance.Player.TotalWealth < 0;
                    ActivateEnding(false, bankrupt);
                }

                break;
            case 8: // Step back when the player releases the input
                if (InputWrapper.InputUp)
                    passTimeStatus--;

                break;
        }
    }

    private void LogWealth()
    {
        Dictionary<string, string> eventArgs = new Dictionary<string, string>();
        eventArgs["Jaar"] = GameManager.Instance.Date.Year.ToString();
        eventArgs["Maand"] = GameManager.Instance.Date.Month.ToString();
        eventArgs["Vermogen"] = GameManager.Instance.Player.TotalWealth.ToString();
        MonkeyAnalytics.Instance.LogEvent("Vermogen", eventArgs);
    }

    public void StopRedFlashing()
    {
        redFlashing = false;
    }

    private void UpdateMap()
    {
        // Check which categor is selected
        if (chosenColour == -1)
        {
            for (int i = 0; i < 3; i++)
            {
                // Skip non available categories
                if (numInvestCount[i] == 0)
                    continue;

                if (categories[i].Pressed)
                {
                    chosenColour = i;
                    SoundManager.Instance.PlaySound("interface_click");
                    break;
                }
            }
        }
        else
        {
            for (int i = 0; i < mapCards[chosenColour].Count; i++)
            {
                // Skip if we arent available
                if (!mapCards[chosenColour][i].Available)
                    continue;

                if (mapPeople[chosenColour][mapCards[chosenColour][i].good].Pressed)
                {
                    // Opening a good clears its "new" bit, so the badge goes away.
                    newInvestAdded[chosenColour] &= ~(1 << mapCards[chosenColour][i].good);
                    InitHaggle(chosenColour, i);
                }
            }

            if (returnButton.PressedScaled(1.5f, 1.25f))
            {
                chosenColour = -1;
                SoundManager.Instance.PlaySound("interface_click");
            }
        }
    }

    private void CalcTotalProfitLoss()
    {
        totalProfitLoss = 0.0f;

        foreach(NetworkCard incomeCard in incomeCards[0])
        {
            totalProfitLoss += incomeCard.PayOff;
        }

        foreach(NetworkCard outgoCard in outgoCards[0])
        {
            totalProfitLoss -= outgoCard.PayBack;
        }

        totalProfitLoss += EventManager.Instance.TotalEventMoney;

        if (GameManager.Instance.Player.GetDifficulty > Difficulty.Easy)
        {
            // The year's last tick (TickCount % 12 == 11) is when status costs fall due; that
            // applies above easy only, and only then are they taken off.
            int currentMonth = (GameManager.Instance.TickCount % 12);
            int dist = UPDATE_STATUS_COST_MONTH - currentMonth;
            if (dist < 0)
                dist = 12 + dist;

            if (dist == 0)
            {
                totalProfitLoss -= CalcStatusCosts();
            }
        }
    }

    /// <summary>
    /// Update the incomes and outgoes of the player for the calender.
    /// </summary>
    private void UpdateIncomesOutgoes()
    {
        // Transfer old calender heights to the new one in case we are passing time
        TransferCalendarHeights();

        int i;
        // First, update the player's incomes
        for (i = 0; i < incomeCards.Length; i++)
        {
            incomes[i] = 0;
            foreach (NetworkCard incomeCard in incomeCards[i])
            {
                if (incomeCard == selectedCard)
                    continue;

                // If we are passtiming we will want to use real profit instead of the estimate
                if (i == 0 && showPasstime && passTimeStatus > 1)
                    incomes[i] += incomeCard.PayOff;
                else
                    incomes[i] += incomeCard.ExpectedPayOff;
            }
        }

        // Also add the currently selected card
        if (selectedCard != null)
        {
            if (selectedCard.colour != BELEGGEN)
            {
                // A card already placed keeps its own payout slot; a new one lands TimeAway months
                // ahead. The bounds check skips slots outside the calendar.
                int time = selectedCard.investTickStart == 0 ? selectedCard.TimeAway : selectedCard.investTickStart;
                if(incomes.Length > 0 && time >= 0 && time < incomes.Length)
                    incomes[time] += Mathf.RoundToInt(offeredMoney * (selectedCard.Profit * 0.01f));
            }
            else
            {
                if (!selectedCard.SpecialPayoff)
                {
                    // Non-special investments always go in the last slot (12), past the visible
                    // months.
                    incomes[12] += selectedCard.ExpectedPayOff;
                }
            }
        }

        // Now the status costs and the tax cost
        int currentMonth = GameManager.Instance.TickCount % 12;
        // Costs at the year's end fall (11 - month) slots ahead; tax for May falls (4 - month)
        // slots ahead, wrapping round. At month 7, tax lands in slot 9.
        int statusCostsPos = UPDATE_STATUS_COST_MONTH - currentMonth;
        if (statusCostsPos < 0)
            statusCostsPos = 12 + statusCostsPos;

        int taxCostPos = 4 - currentMonth; // Pay tax in may
        if (taxCostPos < 0)
            taxCostPos = 12 + taxCostPos;

        int householdCostsPos = HOUSEHOLD_COSTS_MONTH - currentMonth; // Pay household in december
        if (householdCostsPos < 0)
            householdCostsPos = 12 + householdCostsPos;

        // Now the player's outgoes
        outgoes = new float[13];
        for (i = 0; i < outgoCards.Length; i++)
        {
            foreach (NetworkCard outgoCard in outgoCards[i])
            {
                // If we are passtiming we will want to use real pay back instead of the estimate
                if (i == 0 && showPasstime && passTimeStatus > 1)
                    outgoes[i] += outgoCard.PayBack;
                else
                    outgoes[i] += outgoCard.ExpectedPayBack;
            }

            // Add the status costs and the tax cost
            if (!TutorialManager.Instance.IsActive)
            {
                if (GameManager.Instance.Player.GetDifficulty > Difficulty.Easy)
                {
                    if (i == statusCostsPos)
                    {
                        outgoes[i] += CalcStatusCosts();
                    }

                    if (i == taxCostPos)
                    {
                        outgoes[i] += GameManager.Instance.Player.IncomeTax;
                    }
                }

                if (i == householdCostsPos)
                {
                    // Household costs are looked up by year number (TickCount / 12); the stored
                    // values are negative, so they are negated here.
                    int yearIndex = GameManager.Instance.TickCount / 12;
                    outgoes[i] += -houseHoldCosts[yearIndex];
                }
            }
        }

        // Finally, calculate the max amount of the graph
        highestAmount = 0.0f;
        for (i = 0; i < incomes.Length; i++)
        {
            // The highest value is taken from absolute incomes and raw outgoes, giving one shared
            // scale for both bars.
            if (Mathf.Abs(incomes[i]) > Mathf.Abs(highestAmount))
            {
                highestAmount = Mathf.Abs(incomes[i]);
            }

            if (outgoes[i] > highestAmount)
            {
                highestAmount = outgoes[i];
            }
        }

        // Calculate the draw heights
        CalcDrawHeights();

        GameManager.Instance.Player.UpdateTotalWealth();
        GameManager.Instance.Player.UpdateExpectedProfit();
    }

    private void PlaceCard()
    {
        currentPlayedCards.Add(dragCard);
        playerCards.Remove(dragCard);
        dragCard = null;

        UpdateIncomesOutgoes();
    }

    private void RemoveCard(int cardIndex)
    {
        // A loan already given a due date has its expected repayment charged now when it is taken
        // back.
        if (currentPlayedCards[cardIndex].loanTickStart != 0)
        {
            GameManager.Instance.Player.EditWealth(-currentPlayedCards[cardIndex].ExpectedPayBack);
        }
        offeredMoney -= currentPlayedCards[cardIndex].OfferMoney;
        selectedCard.money = offeredMoney;

        // Add the card to the inventory and update the card to reflect it has been removed
        playerCards.Add(currentPlayedCards[cardIndex]);
        // The card is removed from both possible slots, because it may be filed under
        // loanTickStart or payTime depending on whether it was accepted.
        outgoCards[currentPlayedCards[cardIndex].loanTickStart].Remove(currentPlayedCards[cardIndex]);
        outgoCards[currentPlayedCards[cardIndex].payTime].Remove(currentPlayedCards[cardIndex]);
        currentPlayedCards[cardIndex].loanTickStart = 0;

        currentPlayedCards.RemoveAt(cardIndex);

        UpdateIncomesOutgoes();
    }

    private void AcceptHaggle(bool withInsurance = false)
    {
        // Check insurance
        if ((selectedCard.colour == LUXE && offeredMoney >= INSURANCE_MINIMUM_AMOUNT) 
            && !offerInsurance && GameManager.Instance.Player.GetDifficulty >= Difficulty.Normal)
        {
            // If the investment is an edit only ask if we changed the money
            if ((editHaggle && startMoney != offeredMoney) || (editHaggle && !selectedCard.Insured) || !editHaggle)
            {
                // TUTORIAL EVENT
                if (!hadTutorialInsurance)
                {
                    hadTutorialInsurance = true;
                    karel.Activate(LanguageManager.Instance.GetValue("ingame_events", "Als_je_voor_het_eerst_1000_gulden_investeert_in_luxe_goederen"));
                }

                insuranceText.SetTextWithFormat("Offer_insurance", new string[] { projectedProfitLabel.Text, Mathf.RoundToInt(offeredMoney * MarketManager.Instance.GetInsurance(selectedCard.colour, selectedCard.good)).ToString() });
                offerInsurance = true;
                return;
            }
        }

        if (offerInsurance && withInsurance)
        {
            selectedCard.ActivateInsurance(true);
            int money = Mathf.RoundToInt(offeredMoney * MarketManager.Instance.GetInsurance(selectedCard.colour, selectedCard.good));
            GameManager.Instance.Player.EditWealth(-money);
        }
        else if (offerInsurance || (offeredMoney < INSURANCE_MINIMUM_AMOUNT))
        {
            selectedCard.ActivateInsurance(false);
        }

        SoundManager.Instance.PlaySound("geld_bijstoppen_ok");

        if (selectedCard.colour != BELEGGEN)
        {
            // Substract the difference from the wealth
            GameManager.Instance.Player.EditWealth(-(ownPay - selectedCard.ownPay));
            selectedCard.ownPay = ownPay;
            selectedCard.money = offeredMoney;
            foreach (NetworkCard card in currentPlayedCards)
            {
                // Set the payback time the moment you accept the haggling
                // Will keep the right order in outgoCard
                if (card.loanTickStart == 0)
                    card.loanTickStart = card.payTime;
            }
        }
        else
        {
            if (stocksBought > 0)
            {
                selectedCard.investments++;
            }
        }

        // The payout date is set only the first time, so an edit does not move it.
        if (selectedCard.investTickStart == 0)
            selectedCard.investTickStart = selectedCard.TimeAway;

        selectedCard.loaners.Clear();
        selectedCard.loaners.AddRange(currentPlayedCards);

        GameManager.Instance.Player.AddCreditors(currentPlayedCards);
        // Cards left in the hand are no longer creditors for this deal.
        GameManager.Instance.Player.RemoveCreditors(playerCards);

        // Clear the placed list
        currentPlayedCards.Clear();

        // Remove the investment from the haggle list and update the calender
        mapCards[selectedCard.colour].Remove(selectedCard);

        // Add to the player's network
        if (!GameManager.Instance.Player.CalenderInvestments.Contains(selectedCard))
            GameManager.Instance.Player.CalenderInvestments.Add(selectedCard);

        GameManager.Instance.Player.UpdateTotalWealth();

        // Log the investment
        Dictionary<string, string> eventArgs = new Dictionary<string, string>();
        eventArgs["Jaar"] = GameManager.Instance.Date.Year.ToString();
        eventArgs["Maand"] = GameManager.Instance.Date.Month.ToString();
        eventArgs["Categorie"] = selectedCard.TypeName;
        eventArgs["Product"] = selectedCard.GoodName;
        eventArgs["Type"] = editHaggle ? "Aanpassing" : "Nieuw";
        eventArgs["Eigen_Inleg"] = selectedCard.ownPay.ToString();
        eventArgs["Vreemd_Vermogen"] = (selectedCard.money - selectedCard.ownPay).ToString();
        eventArgs["Aantal_Netwerkkaarten"] = selectedCard.loaners.Count.ToString();
        eventArgs["Omlooptijd"] = selectedCard.TimeAway.ToString();
        eventArgs["Verwachte_Winst"] = selectedCard.ExpectedPayOff.ToString();
        if(selectedCard.colour == LUXE)
            eventArgs["Verzekerd"] = selectedCard.Insured.ToString();

        MonkeyAnalytics.Instance.LogEvent("Investering", eventArgs);

        chosenColour = -1;

        ResetHaggle();
    }

    private int AbortHaggle(bool returnMoney = true, bool waitReturnMoney = false)
    {
        int money = 0;

        // Remove the insurance if the selected card had one
        selectedCard.ActivateInsurance(false);

        if (selectedCard.colour != BELEGGEN)
        {
            // The card is removed from every slot it might sit in, because its position depends on
            // how far it has already moved.
            incomeCards[selectedCard.investTickStart].Remove(selectedCard);
            incomeCards[selectedCard.TimeAway].Remove(selectedCard);
            incomeCards[0].Remove(selectedCard);
        }
        else
        {
            GameManager.Instance.Player.Investments.Remove(selectedCard);
            incomeCards[0].Remove(selectedCard);
        }

        if (returnMoney)
        {
            SoundManager.Instance.PlaySound("geld_afhalen_stop");
            if (selectedCard.colour != BELEGGEN)
                money = removeHaggle ? selectedCard.money : Mathf.RoundToInt(selectedCard.money * 0.9f);
            else
                money = selectedCard.ownPay * selectedCard.CurrentStockValue;
        }

        // With waitReturnMoney the refund is only returned to the caller and not yet credited;
        // CardDie uses this.
        if (!waitReturnMoney)
            GameManager.Instance.Player.EditWealth(money);

        selectedCard.money = 0;
        selectedCard.ownPay = 0;
        selectedCard.investTickStart = 0;

        GameManager.Instance.Player.RemoveCreditors(currentPlayedCards);

        foreach (NetworkCard card in currentPlayedCards)
        {
            outgoCards[card.payTime].Remove(card);
            outgoCards[card.loanTickStart].Remove(card);
            outgoCards[0].Remove(card);

            if(editHaggle)
                GameManager.Instance.Player.EditWealth(-(card.OfferMoney + (card.loanTickStart != 0 ? card.ExpectedPayBack : 0)));

            card.loanTickStart = 0;
            playerCards.Add(card);
        }

        // Clear the placed list
        currentPlayedCards.Clear();

        // Add the investment back the haggle list and update the calender
        mapCards[selectedCard.colour].Add(selectedCard);

        // Remove from the player's network
        GameManager.Instance.Player.CalenderInvestments.Remove(selectedCard);

        GameManager.Instance.Player.UpdateTotalWealth();

        ResetHaggle();

        return money;
    }

    private void MoveOutgoes()
    {
        for (int i = 1; i < outgoCards.Length; i++)
        {
            // Going backwards lets cards be removed from the list while it is walked. A card moved
            // into a lower slot is not moved twice, because slots are walked upward from 1.
            for (int j = outgoCards[i].Count - 1; j >= 0; j--)
            {
                NetworkCard card = outgoCards[i][j];
                outgoCards[card.loanTickStart].Remove(card);
                card.loanTickStart--;
                outgoCards[card.loanTickStart].Add(card);
            }
        }
    }

    /// <summary>
    /// This method abort all haggles when a good gets destroyed. Returns true if a haggle exists
    /// </summary>
    /// <param name="colour">The colour.</param>
    /// <param name="good">The good.</param>
    /// <returns>true if a haggle exists, false otherwise</returns>
    public bool FailInvestment(int colour, int good, ref Event extraEvent)
    {
        foreach (NetworkCard card in GameManager.Instance.Player.CalenderInvestments)
        {
            if (card.colour == colour && card.good == good)
            {
                if(card.Insured)
                {
                    // The insurance refund is added as an extra event; the haggle is aborted with
                    // no money back, so the refund is the only return.
                    int refund = Mathf.RoundToInt(card.ownPay * INSURANCE_REFUND_PERCENTAGE);
                    extraEvent = new Event(LanguageManager.Instance.GetValue("onscreen", "Verzekerd"), card.colour, card.good, true, refund);
                }

                InitEditHaggle(card);
                AbortHaggle(false, false);

                UpdateIncomesOutgoes();
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// This metod checks whether you can invest in a specified good belonging to a specified colour
    /// </summary>
    /// <param name="colour">The colour.</param>
    /// <param name="good">The good.</param>
    /// <returns>true if you can invest, false otherwise</returns>
    public bool InvestAvailable(int colour, int good)
    {
        // Cards sit at index colour * 9 + good, so there are nine goods per colour; good 3 of
        // colour 1 is at index 12.
        return (mapCards[colour].Contains(GameManager.Instance.GameCards[colour * 9 + good]) && GameManager.Instance.GameCards[colour * 9 + good].Available) || InvestActive(colour, good);
    }

    /// <summary>
    /// This method checks whether the specified good belonging to a specified colour is active (on the calender).
    /// </summary>
    /// <param name="colour">The colour.</param>
    /// <param name="good">The good.</param>
    /// <returns>True if the good is active, false otherwise</returns>
    public bool InvestActive(int colour, int good)
    {
        return GameManager.Instance.Player.CalenderInvestments.Contains(GameManager.Instance.GameCards[colour * 9 + good]);
    }

    /// <summary>
    /// This method adds amount of extraTime weeks on the time going by for the specified, 
    /// active investment (colour, good) for the upcoming passtime.
    /// </summary>
    /// <param name="colour">The colour.</param>
    /// <param name="good">The good.</param>
    /// <param name="extraTime">The extra time.</param>
    public void ExtraTime(int colour, int good, int extraTime)
    {
        NetworkCard card = GameManager.Instance.GameCards[colour * 9 + good];
        incomeCards[card.investTickStart].Remove(card);
        // No bounds check is made; investTickStart plus extraTime has to stay within the
        // incomeCards slots.
        card.investTickStart += extraTime;
        incomeCards[card.investTickStart].Add(card);
    }


    /// <summary>
    /// This method adds amount extraPerc percent 
    /// (of the initial invested amount of money and the currently earned money) to the currently invested amount of money 
    /// for the specified active investment (colour, good).
    /// </summary>
    /// <param name="colour">The colour.</param>
    /// <param name="good">The good.</param>
    /// <param name="extraPerc">The extra perc.</param>
    /// <param name="eventMoney">Extra money outputted influecing the players, event money</param>
    /// <returns>True if the specified, active investment exists. False otherwise</returns>
    public bool ChargeExtra(int colour, int good, int extraPerc, out int eventMoney)
    {
        eventMoney = 0;

        // Colour 2 investments cannot be charged extra.
        if (colour == BELEGGEN)
            return false;

        foreach (NetworkCard card in GameManager.Instance.Player.CalenderInvestments)
        {
            if (card.colour == colour && card.good == good)
            {
                // The extra amount is taken from the current money and added to both money and own
                // pay; 10% of 2000 gives 200, and the event money is -200.
                int extraAmount = Mathf.RoundToInt(card.money * (extraPerc * 0.01f));
                eventMoney = -extraAmount;
                card.money += extraAmount;
                card.ownPay += extraAmount;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// This method pays the earned price of the specified investment (colour, good).
    /// </summary>
    /// <param name="colour">The colour.</param>
    /// <param name="good">The good.</param>
    /// <param name="eventMoney">Extra money outputted influecing the players, event money</param>
    /// <returns>True if the investment existed, false otherwise</returns>
    public bool PayoffInvestment(int colour, int good, out int eventMoney)
    {    
        eventMoney = 0;

        if (!InvestActive(colour, good))
            return false;


        // add the limiting time (card.investTickStart ) and add to the number zero column of the inOutCards
        incomeCards[0].Add(GameManager.Instance.GameCards[colour * 9 + good]);
        return true;
    }

    public void FlashGreen(int colour)
    {
        greenFlashing = true;
    }

    /// <summary>
    /// This method unlocks an investment of a specified colour and a good. 
    /// This gives you access to these specific goods.
    /// Unlocking a investment adds a icon of the card to place on a haggle.
    /// </summary>
    /// <param name="colour">The colour.</param>
    /// <param name="good">The good.</param>
    public void UnlockInvestment(int colour, int good)
    {
        // A good already on the map or already invested in is not unlocked again, so it is never
        // listed twice.
        if (InvestAvailable(colour, good))
            return;

        mapCards[colour].Add(GameManager.Instance.GameCards[colour * 9 + good]);
        newInvestAdded[colour] |= 1 << good;

        GameManager.Instance.Player.UnlockInvestment(colour, good);
        UpdateNumInvestments();
    }

    /// <summary>
    /// This method adds a specific networkCard to the player inventory
    /// immediately. This gives you access to these specific NetworkCard.
    /// </summary>
    /// <param name="colour">The colour.</param>
    /// <param name="good">The good.</param>
    public void UnlockCard(int colour, int good)
    {
        GameManager.Instance.Player.Network.Add(GameManager.Instance.GameCards[colour * 9 + good]);
        playerCards.Add(GameManager.Instance.GameCards[colour * 9 + good]);
    }

    /// <summary>
    /// This method kills a networkcard as a result of a upheaval event. 
    /// This makes NetworkCard unavailable for use.
    /// </summary>
    /// <param name="card">The card.</param>
    /// <param name="time">The time.</param>
    /// <returns></returns>
    public int CardDie(NetworkCard card, int time)
    {
        // Investment cards are hit only by events for the current month (time 0).
        if (card.colour == BELEGGEN && time != 0)
            return 0;

        int money = 0;
        if (InvestActive(card.colour, card.good))
        {
            InitEditHaggle(card);
            money = AbortHaggle(true, true);
        }

        UpdateIncomesOutgoes();

        return money;
    }

    private void MoveIncomes()
    {
        for (int i = 1; i < incomeCards.Length; i++)
        {
            for (int j = incomeCards[i].Count - 1; j >= 0; j--)
            {
                NetworkCard card = incomeCards[i][j];

                // Cards still beyond the calendar are moved down a month but not filed until they
                // come inside the range.
                if (incomeCards.Length > 0 && card.investTickStart > 0)
                {
                    if (card.investTickStart < incomeCards.Length)
                        incomeCards[card.investTickStart].Remove(card);

                    card.investTickStart--;
                    if (card.investTickStart < incomeCards.Length)
                        incomeCards[card.investTickStart].Add(card);
                }
            }
        }
    }

    /// <summary>
    /// This method moves the draw positions on the cashflow of the player one to the left
    /// in the calender. The first draw value for the player will then be 0.
    /// </summary>
    private void MoveCalender()
    {
        // Break the list here, the last drawing will be outside the scrollable area
        for (int i = 0; i < incomes.Length - 1; i++)
        {
            incomeDrawHeight[i] = incomeDrawHeight[i + 1];
            oldIncomeDrawHeight[i] = oldIncomeDrawHeight[i + 1];
            outgoDrawHeight[i] = outgoDrawHeight[i + 1];
            oldOutgoDrawHeight[i] = oldOutgoDrawHeight[i + 1];
        }

        // Clear all
        int last = incomes.Length - 1;
        incomeDrawHeight[last] = oldIncomeDrawHeight[last] = outgoDrawHeight[last] = oldOutgoDrawHeight[last] = 0;
    }
}
