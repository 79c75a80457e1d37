/*
 * Drives the scripted tutorial on the map haggle screen. UpdateTutorial runs one frame of the
 * current tutorial step; while a month is being passed it hands off to UpdateTutorialPassTime, a
 * frame-by-frame state machine kept in passTimeStatus. Both depend on karel: Show or Activate
 * opens a message, and most steps wait for karel.Update to return true before calling
 * NextTutorial. Inside each step, the order of the checks decides which button press counts and
 * whether a message must be closed first. The file also holds status tables, end-of-game helper
 * types and a list that refuses duplicates.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class MapHaggleScreen : BaseScreen
{
    /// <summary>
    /// States 0 to 7 run in order. A finished state uses goto case to fall into the next one in the
    /// same frame, while break waits for the next call. updateThumbTimer grows every call by
    /// deltaTime / THUMB_TIME, so one unit of it takes THUMB_TIME seconds.
    /// </summary>
    private void UpdateTutorialPassTime()
    {
        updateThumbTimer += Time.deltaTime / THUMB_TIME;
        switch (passTimeStatus)
        {
            // State 0 waits until the calendar slide timer reaches 1, i.e. CALENDAR_SLIDE_TIME
            // seconds, then resets it for the next pass.
            case 0:
                updateCalenderTimer += Time.deltaTime / CALENDAR_SLIDE_TIME;
                if (updateCalenderTimer >= 1f)
                {
                    updateCalenderTimer = 0;
                    passTimeStatus++;
                }
                else break;

                goto case 1;
            case 1:
                // PassTime runs once per pass, and every card in incomeCards[0] gains one
                // investment. updateThumbTime is set to count + 1 so that state 3 stops after
                // count payouts.
                PassTime();
                passTimeStatus++;

                for (int i = 0; i < this.incomeCards[0].Count; i++)
                    this.incomeCards[0][i].investments++;
                updateThumbTime = this.incomeCards[0].Count + 1;

                // Queued events are shown one after another. An UnlockGood event passes its Arg
                // index to karel; any other type passes -1. With no events the timer is reset and
                // payouts start in this same frame.
                Event firstEvent = EventManager.Instance.NextEvent;
                if (firstEvent == null)
                {
                    passTimeStatus++;
                    updateThumbTimer = 0;
                    goto case 3;
                }

                karel.Activate(firstEvent.Description, firstEvent.Type == EventType.UnlockGood ? firstEvent.Arg : -1);
                goto case 2;
            case 2:
                // Each time the current message finishes, the next queued event is shown. When the
                // queue is empty, the timer is reset and payouts begin.
                if (karel.Update())
                {
                    Event nextEvent = EventManager.Instance.NextEvent;
                    if (nextEvent == null)
                    {
                        passTimeStatus++;
                        updateThumbTimer = 0;
                        goto case 3;
                    }

                    karel.Activate(nextEvent.Description, nextEvent.Type == EventType.UnlockGood ? nextEvent.Arg : -1);
                }
                break;
            case 3:
                // Pays one income card per timer unit: PayOff(0) runs at once, PayOff(1) when the
                // timer reaches 1, and so on. With 3 cards updateThumbTime is 4, so the state ends
                // once the timer reaches 3, after PayOff(0), (1) and (2). Comparing cardsPaid with
                // the truncated timer pays each index only once across many frames.
                if (updateThumbTimer >= updateThumbTime - 1 || incomeCards[0].Count == 0)
                {
                    // Sets up state 4 to handle one outgo card per timer unit, ending when the
                    // timer reaches the outgo count.
                    updateThumbTime = outgoCards[0].Count;
                    updateThumbTimer = 0;

                    cardsPaid = 0;

                    passTimeStatus++;
                }
                else
                {
                    //update thumbs
                    if (cardsPaid == (int)updateThumbTimer)
                    {
                        PayOff(cardsPaid);

                        SoundManager.Instance.PlaySound("geld_bijstoppen_ok");
                        cardsPaid++;
                    }
                    break;
                }
                goto case 4;
            case 4:
                // Once every outgo card is handled, total wealth, the offered money and the
                // income/outgo figures are recalculated before the month's wealth is saved.
                if (updateThumbTimer >= updateThumbTime || outgoCards[0].Count == 0)
                {
                    GameManager.Instance.Player.UpdateTotalWealth();
                    UpdateOfferMoney();
                    UpdateIncomesOutgoes();

                    passTimeStatus++;

                    // With no cards at all there is nothing to animate, so states 5 and 6 are skipped
                    // and the month's wealth is saved here instead.
                    if (outgoCards[0].Count == 0 && incomeCards[0].Count == 0)
                    {
                        passTimeStatus += 2;
                        GameManager.Instance.Player.SaveMonthWealth(GameManager.Instance.Player.TotalWealth);
                        goto case 7;
                    }
                    else
                    {
                        updateThumbTimer = 0;
                        // State 5 is a pause of two timer units before card events are shown.
                        updateThumbTime = 2f;
                    }
                }
                else
                {
                    //update thumbs
                    if (cardsPaid == (int)updateThumbTimer)
                    {
                        this.PayBack(cardsPaid);

                        SoundManager.Instance.PlaySound("geld_afhalen_stop");
                        cardsPaid++;
                    }
                    break;
                }
                goto case 5;
            case 5:
                // This adds raw deltaTime on top of the deltaTime / THUMB_TIME added at the top of
                // the method, so the pause is not a plain two seconds.
                updateThumbTimer += Time.deltaTime;
                if (updateThumbTimer >= updateThumbTime)
                {
                    passTimeStatus++;

                    GameManager.Instance.Player.SaveMonthWealth(GameManager.Instance.Player.TotalWealth);

                    // Wealth is saved before any card event is shown, and card events pass Arg +
                    // 32 to karel. With no card events state 6 is skipped, and at tutorial step 25
                    // karel is shown again.
                    Event cardEvent = EventManager.Instance.NextCardEvent;
                    if (cardEvent == null)
                    {
                        passTimeStatus++;
                        if (TutorialManager.Instance.TutorialIndex == 25)
                        {
                            karel.Show();
                        }
                        goto case 7;
                    }

                    karel.Activate(cardEvent.Description, cardEvent.Arg + 32);
                }
                else break;
                goto case 6;
            case 6:
                // Shows card events one by one as each message finishes. After the last one the
                // state moves to 7, and at step 15 the tutorial also advances.
                if (karel.Update())
                {
                    Event cardEvent = EventManager.Instance.NextCardEvent;
                    if (cardEvent == null)
                    {
                        passTimeStatus++;
                        if (TutorialManager.Instance.TutorialIndex == 15)
                        {
                            NextTutorial();
                        }
                    }
                    else
                    {
                        karel.Activate(cardEvent.Description, cardEvent.Arg + 32);
                    }

                }
                break;
            case 7:
                // State 7 waits for the step-specific way out. With both card lists empty and no
                // message open, the month moves on and pass time ends. In that case step 9 shows
                // karel, while steps 21 and 27 advance the tutorial.
                if (incomeCards[0].Count == 0 && outgoCards[0].Count == 0 && !karel.Active)
                {
                    if (TutorialManager.Instance.TutorialIndex == 9)
                    {
                        karel.Show();
                    }
                    else if (TutorialManager.Instance.TutorialIndex == 21 || TutorialManager.Instance.TutorialIndex == 27)
                    {
                        NextTutorial();
                    }
                    MoveCurrentMonth();
                    showPasstime = false;
                }
                else if (TutorialManager.Instance.TutorialIndex == 11 || TutorialManager.Instance.TutorialIndex == 17 || TutorialManager.Instance.TutorialIndex == 25)
                {
                    // At steps 11, 17 and 25, releasing input on an income card's thumb opens that
                    // card for editing and advances the tutorial. The return ends this call
                    // immediately, so the message is not updated this frame.
                    if (!karel.Active && InputWrapper.InputUp)
                    {
                        for (int i = 0; i < incomeCards[0].Count; i++)
                        {
                            if (inThumbs[incomeCards[0][i].colour][incomeCards[0][i].good].Pressed)
                            {
                                InitEditHaggle(incomeCards[0][i]);
                                NextTutorial();
                                return;
                            }
                        }
                    }
                    if (karel.Update())
                    {
                        karel.Hide();
                    }
                }
                else if (TutorialManager.Instance.TutorialIndex == 13)
                {
                    // Steps 13, 15, 23 and 27 end pass time with a scaled yes press while no
                    // message is open. Step 27 also needs mapCards[2] to be empty first.
                    if (yes.PressedScaled(2.0f, 2.0f) && !karel.Active)
                    {
                        SoundManager.Instance.PlaySound("interface_click");
                        MoveCurrentMonth();
                        showPasstime = false;
                    }
                    else
                    {
                        karel.Update();
                    }
                }
                else if (TutorialManager.Instance.TutorialIndex == 14 || TutorialManager.Instance.TutorialIndex == 16)
                {
                    // Steps 14 and 16 advance when the message finishes and reopen it whenever it
                    // is closed.
                    if (karel.Update())
                    {
                        NextTutorial();
                    }
                    else if (!karel.Active)
                    {
                        karel.Show();
                    }
                }
                else if (TutorialManager.Instance.TutorialIndex == 15)
                {
                    if (yes.PressedScaled(2.0f, 2.0f) && !karel.Active)
                    {
                        SoundManager.Instance.PlaySound("interface_click");
                        MoveCurrentMonth();
                        showPasstime = false;
                    }
                }
                else if (TutorialManager.Instance.TutorialIndex == 27)
                {
                    if (mapCards[2].Count == 0)
                    {
                        if (!karel.Active && yes.PressedScaled(2.0f, 2.0f))
                        {
                            SoundManager.Instance.PlaySound("interface_click");
                            MoveCurrentMonth();
                            showPasstime = false;
                        }
                        else
                        {
                            karel.Update();
                        }
                    }
                }
                else if (TutorialManager.Instance.TutorialIndex == 22 && !karel.Active)
                {
                    karel.Show();
                }
                else if (TutorialManager.Instance.TutorialIndex == 23 && !karel.Active && yes.PressedScaled(2.0f, 2.0f))
                {
                    SoundManager.Instance.PlaySound("interface_click");
                    MoveCurrentMonth();
                    showPasstime = false;
                }
                break;
            case 8:
                // State 8 waits for input release, steps back to state 7 and advances the
                // tutorial.
                if (InputWrapper.InputUp)
                {
                    SoundManager.Instance.PlaySound("interface_click");
                    passTimeStatus--;
                    NextTutorial();
                }
                break;
        }
    }

    #region Tutorial-specific code
    /// <summary>
    /// Returns false at once when no tutorial is running; otherwise it runs one frame of the
    /// current step and returns true. Most steps follow one pattern: a timer grows by deltaTime *
    /// ANIMATION_TIME until it reaches 1.4, karel is shown, and the step advances when karel.Update
    /// returns true.
    /// </summary>
    private bool UpdateTutorial()
    {
        if (!TutorialManager.Instance.IsActive)
            return false;

        switch (TutorialManager.Instance.TutorialIndex)
        {
            case 0:
                // The first message appears once the timer passes 1.4, which is after 1.4 /
                // ANIMATION_TIME seconds.
                tutorialDateTimer += Time.deltaTime * ANIMATION_TIME;
                if (tutorialDateTimer >= 1.4f && !karel.Active)
                    karel.Show();

                if (karel.Update())
                {
                    NextTutorial();
                }

                break;

            // Advances and hides the message as soon as it finishes.
            case 1: //net card intro
                if (karel.Update())
                {
                    NextTutorial();
                    karel.Hide();
                }

                break;

            case 2: //wealth animation
                tutorialWealthTimer += Time.deltaTime * ANIMATION_TIME;
                if (tutorialWealthTimer >= 1.4f && !karel.Active)
                {
                    karel.Show();
                    SoundManager.Instance.PlaySound("ca-ching");
                }

                if (karel.Update())
                {
                    NextTutorial();
                    karel.Hide();
                }

                break;

            // Needs two presses. categories[0] first sets chosenColour to 0 and shows the message;
            // then mapPeople[0][0] opens the first haggle and advances the tutorial.
            case 3: //first chance to buy ipad
                tutorialMapBulkTimer += Time.deltaTime * ANIMATION_TIME;
                if (tutorialMapBulkTimer >= 1.4f && !karel.Active)
                {
                    //now show ipad
                    if (chosenColour == -1)
                    {
                        if (categories[0].Pressed)
                        {
                            SoundManager.Instance.PlaySound("interface_click");
                            chosenColour = 0;
                            karel.Show();
                        }
                    } else
                    {
                        if (mapPeople[0][0].Pressed)
                        {
                            SoundManager.Instance.PlaySound("interface_click");
                            InitHaggle(0, 0);

                            NextTutorial();
                            karel.Hide();
                        }
                    }
                }else
                {
                    karel.Update();
                }

                break;

            case 4: //money introduction + money slider
                tutorialCalenderTimer += Time.deltaTime * ANIMATION_TIME;
                if (tutorialCalenderTimer >= 1.4f && !karel.Active && !tutorialShowMoneySlider)
                    karel.Show();

                if (karel.Update())
                {
                    tutorialShowMoneySlider = true;
                }

                // The slider only works after the message has finished. Once ownPay reaches 900
                // while slideMoney is false, the offer is pinned to exactly 900, so 950 becomes
                // 900, and the tutorial advances.
                if (tutorialShowMoneySlider)
                {
                    UpdateMoneySlider();
                    if (ownPay >= 900 && !slideMoney)
                    {
                        //move to next tutorial
                        offeredMoney = ownPay = 900;
                        UpdateMoneySlider();
                        UpdateIncomesOutgoes();

                        NextTutorial();
                        karel.Hide();
                    }
                }
                break;

            case 5: //profit / money action
                // The timer only runs while no message is open, so time spent reading does not
                // count toward the 1.4 threshold.
                if (!karel.Active)
                {
                    tutorialProfitTimer += Time.deltaTime * ANIMATION_TIME;
                    if (tutorialProfitTimer >= 1.4f)
                    {
                        karel.Show();
                    }
                } else
                {
                    if (karel.Update())
                    {
                        NextTutorial();
                        karel.Hide();
                    }
                }
                break;

            case 6:
                if (!karel.Active)
                {
                    tutorialTimeTimer += Time.deltaTime * ANIMATION_TIME;
                    if (tutorialTimeTimer >= 1.4f)
                    {
                        karel.Show();
                    }
                } else
                {
                    if (karel.Update())
                    {
                        NextTutorial();
                    }
                }
                break;

            case 7:
                // Accepting needs the message closed; until then a press is ignored and the
                // message keeps updating.
                if (!karel.Active && yes.PressedScaled(2.0f, 1.0f))
                {
                    AcceptHaggle();
                    NextTutorial();
                }
                else
                    karel.Update();
                break;

            case 8:
                // Pressing passtime starts pass time and moves to step 9, which keeps calling
                // UpdateTutorialPassTime while showPasstime stays true. The break skips
                // karel.Update for this frame.
                if (showPasstime)
                {
                    UpdateTutorialPassTime();
                }
                else if (passtime.PressedScaled(2.0f, 2.0f) && !karel.Active)
                {
                    InitPassTime();
                    NextTutorial();
                    karel.Hide();
                    break;
                }
                karel.Update();
                break;

            case 9:
                if (showPasstime)
                {
                    UpdateTutorialPassTime();
                }
                else if (karel.Update())
                {
                    NextTutorial();
                }
                break;

            case 10:
                // Pass time starts on any press, but the step only advances when incomeCards[1]
                // holds exactly one card.
                if (passtime.PressedScaled(2, 2) && !karel.Active)
                {
                    InitPassTime();

                    if (incomeCards[1].Count == 1)
                    {
                        NextTutorial();
                        break;
                    }
                }
                karel.Update();
                break;

            case 11: //get income
                UpdateTutorialPassTime();
                break;

            case 12: //debt and insurance
				if (!karel.Active)
                {
					UpdateMoneySlider();
					// Once ownPay reaches INSURANCE_MINIMUM_AMOUNT while slideMoney is false, the
					// offer is pinned to that amount on the screen and the card. The difference is
					// passed to EditWealth, so an offer 200 above the minimum passes 200. This
					// repeats every frame until yes accepts and advances.
					if (ownPay >= INSURANCE_MINIMUM_AMOUNT && !slideMoney)
					{
						//move to next tutorial
						int previousOffer = offeredMoney;
						offeredMoney = selectedCard.ownPay = selectedCard.money = ownPay = INSURANCE_MINIMUM_AMOUNT;
						GameManager.Instance.Player.EditWealth(previousOffer - offeredMoney);
						UpdateMoneySlider();
						UpdateIncomesOutgoes();

                    	if (yes.PressedScaled(2.0f, 1.0f))
                    	{
                        	AcceptHaggle();
                        	NextTutorial();
                        	break;
                    	}
					}
                }
				karel.Update();
                break;

            case 13: //go to next turn

                if (showPasstime) //next turn in passtime
                {
                    UpdateTutorialPassTime();
                } else if (!karel.Active)
                {
                    if (passtime.PressedScaled(2, 2))
                    {
                        InitPassTime();

                        if (incomeCards[1].Count == 1)
                        {
                            NextTutorial();
                            karel.Hide();
                        }
                    }
                }
                break;

            case 14: //start for real!
                if (showPasstime)
                {
                    UpdateTutorialPassTime();
                }
                break;

            case 15: //rolling dice thingie

                if (showPasstime)
                {
                    UpdateTutorialPassTime();
                } else if (passtime.PressedScaled(2, 2) && !karel.Active)
                {
                    InitPassTime();
                }
                karel.Update();
                break;

            case 16: //answer of roll
                if (showPasstime)
                {
                    UpdateTutorialPassTime();
                }
                break;

            case 17: //get card profit
                if (showPasstime)
                {
                    UpdateTutorialPassTime();
                }
                break;

            case 18: //profit
                if (!karel.Active)
                {
                    // Advances once exactly one card has been played.
                    UpdateNetworkCards();
                    if (currentPlayedCards.Count == 1)
                    {
                        NextTutorial();
                        break;
                    }
                }
                karel.Update();
                break;

            case 19: //accept/decline cards
                if (!karel.Active) {
					// While a card is being edited, yes accepts it and the step stays. With no
					// edit open, yes moves to the next month and advances.
					if ((yes.PressedScaled(2.0f, 1.0f) && editHaggle)) {
						AcceptHaggle ();
						break;
					}
					else if (!editHaggle && (yes.PressedScaled (2.0f, 2.0f))) {
						MoveCurrentMonth ();
						showPasstime = false;

						NextTutorial ();
						break;
					}
				}
				karel.Update ();
                break;

            case 20: //debt
                if (!karel.Active)
                {
                    // When the timer passes 1.4 the tutorial advances and UnlockSilk is called.
                    // Because the step changes in that same frame, this runs only once.
                    tutorialDebtTimer += Time.deltaTime * ANIMATION_TIME;
                    if (tutorialDebtTimer >= 1.4f)
                    {
                        NextTutorial();
                        karel.Hide();

                        //unlock silk
                        EventManager.Instance.UnlockSilk();
                        break;
                    }
                }
                if (karel.Update())
                {
                    karel.Hide();
                }

                break;

            case 21: //roll dice and loose!

                if (showPasstime)
                {
                    UpdateTutorialPassTime();
                }
                else
                {
                    if (!karel.Active && passtime.PressedScaled(2, 2))
                    {
                        InitPassTime();
                    }
                    karel.Update();
                }
                break;

            case 22: //luxe

                if (!karel.Active)
                {
                    // Waits for the timer and a press on categories[1], then sets chosenColour to
                    // 1 and advances.
                    tutorialMapLuxeTimer += Time.deltaTime * ANIMATION_TIME;
                    if (tutorialMapLuxeTimer >= 1.4f && categories[1].Pressed)
                    {
                        SoundManager.Instance.PlaySound("interface_click");

                        chosenColour = 1;
                        NextTutorial();
                    }
                } else
                {
                    karel.Update();
                }
                break;

            case 23: //luxe stuff

                // Without a selected card, pressing the person for the first card in mapCards[1]
                // opens the haggle.
                if (selectedCard == null)
                {
                    if (!karel.Active && mapPeople[1][mapCards[1][0].good].Pressed)
                    {
                        InitHaggle(1, 0);
                    }
                    else
                        karel.Update();
                }
                else
                {

                    UpdateMoneySlider();
                    // Yes only accepts when the offer is exactly 500. An offer above 500 is pinned
                    // to 500 once slideMoney is false, with the difference passed to EditWealth:
                    // an offer of 650 passes 150. Offers below 500 are left as they are, so yes
                    // does nothing.
                    if (offeredMoney == 500)
                    {
                        if (yes.PressedScaled(2.0f, 1.0f))
                        {
                            AcceptHaggle();
                            NextTutorial();
                        }
                    } else if (offeredMoney > 500 && !slideMoney)
                    {
                        //move to next tutorial
                        int previousOffer = offeredMoney;
                        offeredMoney = selectedCard.ownPay = selectedCard.money = ownPay = 500;
                        GameManager.Instance.Player.EditWealth(previousOffer - offeredMoney);
                        UpdateSliderPosition();
                        UpdateIncomesOutgoes();
                    }
                }

                break;

            case 24: //auto

                // Same handoff as step 8: pressing passtime starts pass time and moves to step 25,
                // which runs it.
                if (showPasstime)
                {
                    UpdateTutorialPassTime();
                } else if (passtime.PressedScaled(2.0f, 2.0f) && !karel.Active)
                {
                    InitPassTime();
                    NextTutorial();
                    karel.Hide();
                    break;
                }
                karel.Update();
                break;

            case 25: //second pass'

                if (showPasstime)
                {
                    UpdateTutorialPassTime();
                }
                break;

            case 26: //third pass'
                UpdateNetworkCards();
                UpdateMiniScroll(); //mini scroll needed
				// Accepting is only possible once no played cards remain.
				if (currentPlayedCards.Count == 0 && yes.PressedScaled(2.0f, 1.0f))
				{
					AcceptHaggle();
					NextTutorial();
					karel.Hide();
				}
				else
					karel.Update();

                break;

            case 27: //house
                if (showPasstime)
                {
                    UpdateTutorialPassTime();
                } else if (mapCards[2].Count == 0 && passtime.PressedScaled(2.0f, 2.0f) && !karel.Active)
                {
                    //unlock houses
                    EventManager.Instance.UnlockHouses();

                    InitPassTime();
                }
                break;

            case 28: //beleggen
                if (!karel.Active)
                {
                    tutorialMapBeleggenTimer += Time.deltaTime * ANIMATION_TIME;
                    // Same as step 22 but for categories[2], setting chosenColour to 2.
                    if (tutorialMapBeleggenTimer >= 1.4f && categories[2].Pressed)
                    {
                        SoundManager.Instance.PlaySound("interface_click");

                        chosenColour = 2;
                        NextTutorial();
                    }
                } else
                {
                    karel.Update();
                }
                break;

            case 29: //beleggen
                // Pressing the first person of colour 2 opens that haggle and advances.
                if (!karel.Active && mapPeople[2][0].Pressed)
                {
                    InitHaggle(2, 0);
                    NextTutorial();
                } else
                {
                    karel.Update();
                }
                break;

            case 30:
                if (!karel.Active) {
                    UpdateBuySellStocks();
                    if (yes.PressedScaled(2.0f, 1.0f)) {
                        // Yes accepts when the card's own payment is above zero and aborts the
                        // haggle otherwise. Either way the tutorial advances.
                        if (selectedCard.ownPay > 0) {
                            AcceptHaggle();
                        } else {
                            AbortHaggle(true);
                        }

                        NextTutorial();
                        break;
                    }
                }
                karel.Update();

                break;

            case 31: //end of tutorial
                // When the final message finishes, the tutorial ends, the no button is enabled
                // again, the game is saved and the chosen category is reset to -1.
                if (karel.Update())
                {
                    no.Enabled = true;
                    TutorialManager.Instance.EndTutorial();

                    GameManager.Instance.SaveGame();

                    chosenColour = -1;
                }
                break;
        }

        //show updated calendar notification
        if (TutorialManager.Instance.TutorialIndex > 3)
            UpdateCalenderFlow();

        //block other input!!!

        return true;
    }
    #endregion

    #region Screen items
    /// <summary>
    /// Eight rows, one per status; rows 3 and 4 hold two values each. STATUS_COST below has the
    /// same row and entry shape.
    /// </summary>
    public static readonly int[][] STATUS_WEALTH_NEEDED = new int[][] {
        new int[]{0},
        new int[]{5000},
        new int[]{10000},
        new int[]{15000, 50000},
        new int[]{25000, 75000},
        new int[]{100000},
        new int[]{150000},
        new int[]{300000}
    };

    public static readonly int[][] STATUS_COST = new int[][] {
        new int[]{10},
        new int[]{50},
        new int[]{100},
        new int[]{200, 600},
        new int[]{275, 1500},
        new int[]{1500},
        new int[]{250},
        new int[]{1500}
    };

    /// <summary>
    /// One entry per status row, eight in all.
    /// </summary>
    public static readonly int[] STATUS_TAX_NUM_GRAPHICS = new int[] { 3, 3, 3, 2, 2, 1, 1, 1 };

    //Status indicator panels
    static readonly Vector2[] STATUS_POSITIONS = new Vector2[] { new Vector2(80, 426), new Vector2(175, 440), new Vector2(813, 431), new Vector2(617, 234), new Vector2(0, -39), new Vector2(531, 231), new Vector2(118, 439), new Vector2(440, 231) };
    /// <summary>
    /// Like STATUS_POSITIONS, this holds eight entries, one per status row.
    /// </summary>
    static readonly Vector2[] STATUS_TAX_POSITIONS = new Vector2[] { new Vector2(330, 375), new Vector2(750, 90), new Vector2(460, 395), new Vector2(628, 460), new Vector2(245, 460), new Vector2(10, 424), new Vector2(689, 379), new Vector2(247, 323) };
    static readonly int[] INCOME_TAX_INCOME_NEEDED = new int[] { 250, 500, 750, 1000, 2500, 5000, 7500, 10000 };
    public static readonly int[] INCOME_TAX_BASE = new int[] { 6, 12 };


    #region EndGame frontend
    /// <summary>
    /// Holds player status and wealth for end-of-game screen
    /// </summary>
    class EndPlayer : IComparable<EndPlayer>
    {
        public string name;
        public int wealth;

        public EndPlayer(string playerName, int playerWealth)
        {
            name = playerName;
            wealth = playerWealth;
        }

        /// <summary>
        /// Sorts by wealth, highest first. Comparing wealth 500 with wealth 300 gives -200, so 500
        /// sorts first.
        /// </summary>
        public int CompareTo(EndPlayer other)
        {
            return other.wealth - wealth;
        }
    }

    /// Holds player state for end-of-game screen
    enum EndState
    {
        None = 0,
        Message,
        Graph,
        Investments,
        Top,
        Status,
        Ending
    }
    #endregion

    /// Holds currently selected menu state
    enum MenuState
    {
        None = 0,
        Investments,
        Cards,
        Status,
        CashFlow
    }

    //Z ORDER: Draw order for status panels
    static readonly int[] STATUS_DRAW_ORDER = new int[] { 4, 2, 7, 5, 3, 6, 0, 1 };

    //Draw order for tax panels
    static readonly int[] STATUS_TAX_DRAW_ORDER = new int[] { 0, 1, 2, 3, 4, 5, 6, 7 };
    #endregion

    #region Utility classes
    //No duplicate entries list
    public class MyList<T> : List<T>
    {
        /// <summary>
        /// This hides List&lt;T&gt;.Add, so duplicates are refused only when Add is called through
        /// a MyList&lt;T&gt; reference. Contains makes each Add scan the whole list.
        /// </summary>
        public new void Add(T item)
        {
            if (this.Contains(item)) return;

            base.Add(item);
        }
    }
    #endregion
}
