/*
 * Runs a monthly calendar of investment payoffs (incomeCards) and loan repayments (outgoCards):
 * arrays of card lists indexed by months from now, where slot 0 is the month being settled.
 * PassTime advances the game, pays out and collects slot 0, taxes income, then narrows
 * shouldCloseInOut from what is left. MoveCurrentMonth moves settled cards to their next slot.
 * Update is the per-frame dispatcher: it sends input to the menu, endings, tutorial, pass-time,
 * haggling (a bottom strip of player cards, a mini strip of played cards, a money slider or stock
 * buttons) or the map. Load and Save store card ownership and new-investment counts in PlayerPrefs
 * as packed integers.
 */
using System.Reflection;
using System;
using UnityEngine;

public partial class MapHaggleScreen : BaseScreen {
	/// <summary>
	/// Reschedules every card settled in slot 0: each one goes into the slot its own period names
	/// and its start tick is set to match. For example, an income card with TimeAway 3 moves to
	/// slot 3. Slot 0 is only cleared after both loops, because the loops read from it.
	/// </summary>
	private void MoveCurrentMonth()
	{
		int i = 0;
		while (i < this.incomeCards[0].Count)
		{
			// Non-BELEGGEN cards are always rescheduled; BELEGGEN cards are rescheduled only when
			// SpecialPayoff is false, so the others drop out when slot 0 is cleared.
			if (this.incomeCards[0][i].colour != BELEGGEN || !this.incomeCards[0][i].SpecialPayoff)
			{
				this.incomeCards[0][i].investTickStart = this.incomeCards[0][i].TimeAway;
				this.incomeCards[this.incomeCards[0][i].investTickStart].Add(this.incomeCards[0][i]);
				this.incomeCards[0][i].ResetBonusProfit();
			}
			i++;
		}
		int j = 0;
		while (j < this.outgoCards[0].Count)
		{
			this.outgoCards[0][j].loanTickStart = this.outgoCards[0][j].payTime;
			// A loan with negative LoanTrust is not re-added, so it leaves the calendar when slot
			// 0 is cleared. Its bonus and unable flag are still reset.
			if (this.outgoCards[0][j].LoanTrust >= 0)
			{
				this.outgoCards[this.outgoCards[0][j].loanTickStart].Add(this.outgoCards[0][j]);
			}
			this.outgoCards[0][j].ResetBonusProfit();
			this.outgoCards[0][j].unable = false;
			j++;
		}
		this.incomeCards[0].Clear();
		this.outgoCards[0].Clear();
		// Totals and per-list counts are recomputed after the move, so the calendar bars and map
		// counts match the new slots.
		this.UpdateIncomesOutgoes();
		this.UpdateNumInvestments();
	}

	/// <summary>
	/// Takes a card out of its payTime slot, the player's hand and the player's creditors, and
	/// removes it as a loaner from each calendar investment.
	/// </summary>
	public void NetworkDie(NetworkCard card)
	{
		this.outgoCards[card.payTime].Remove(card);
		this.playerCards.Remove(card);
		GameManager.Instance.Player.RemoveCreditors(new System.Collections.Generic.List<NetworkCard> { card });
		foreach (NetworkCard investment in GameManager.Instance.Player.CalenderInvestments)
		{
			investment.loaners.Remove(card);
		}
	}

	/// <summary>
	/// Walks slot 0 from the end, so the loop stays in range if the abort shortens the list. Only
	/// available non-BELEGGEN investments with a negative expected payoff are cancelled.
	/// </summary>
	private void CancelInvalidInvestments()
	{
		for (int i = this.incomeCards[0].Count - 1; i >= 0; i--)
		{
			NetworkCard networkCard = this.incomeCards[0][i];
			if (networkCard.ExpectedPayOff < 0 && networkCard.colour != BELEGGEN && networkCard.Available)
			{
				this.removeHaggle = true;
				networkCard.UpdateLoaners();
				// Loss and ownPay are read before the haggle is opened and aborted, so the event
				// reports the figures as they stood. For example, ownPay 100 and ExpectedPayOff
				// -30 report 70 kept, 30 lost, plus the refund.
				int loss = Mathf.Abs(networkCard.ExpectedPayOff);
				int ownPay = networkCard.ownPay;
				this.InitEditHaggle(networkCard);
				int refund = this.AbortHaggle(true, true);
				EventManager.Instance.ScrewInvestEvent(networkCard.colour, networkCard.good, ownPay - loss, loss, refund);
			}
		}
	}

	/// <summary>
	/// An index past the end of slot 0 is ignored. A negative payoff is still added to wealth and
	/// turnProfit, but only a payoff of zero or more raises trust and updates the loaners.
	/// </summary>
	private void PayOff(int index)
	{
		if (index >= this.incomeCards[0].Count)
		{
			return;
		}
		GameManager.Instance.Player.EditWealth(this.incomeCards[0][index].ExpectedPayOff);
		this.turnProfit += this.incomeCards[0][index].ExpectedPayOff;
		if (this.incomeCards[0][index].ExpectedPayOff >= 0)
		{
			this.incomeCards[0][index].IncreaseInvestTrust();
			this.incomeCards[0][index].UpdateLoaners();
		}
	}

	/// <summary>
	/// Skipped entirely during the tutorial and below Normal difficulty, so in those modes no
	/// income is accumulated either.
	/// </summary>
	private void CalcIncomeTax()
	{
		if (TutorialManager.Instance.IsActive || GameManager.Instance.Player.GetDifficulty < Difficulty.Normal)
		{
			return;
		}
		foreach (NetworkCard income in this.incomeCards[0])
		{
			if (income.colour != BELEGGEN)
			{
				GameManager.Instance.Player.IncreaseIncome(income.colour, income.ExpectedPayOff);
			}
		}
		// Tax is settled once a year, in May (tick 4 of each 12-tick cycle); income gathered before
		// that is summed per colour above. Stocks (colour 2) are not taxed as income.
		if (GameManager.Instance.TickCount % 12 == 4)
		{
			// The first-tax event fires once for this screen instance, guarded by hadTutorialTax.
			if (!this.hadTutorialTax)
			{
				EventManager.Instance.TaxFirstEvent();
				this.hadTutorialTax = true;
			}
			// The tax is read before UpdateIncomeTax and ResetIncome, so the event shows the
			// amount owed on the year's totals before they are cleared.
			int incomeTax = GameManager.Instance.Player.IncomeTax;
			EventManager.Instance.TaxEvent(incomeTax);
			GameManager.Instance.Player.UpdateIncomeTax();
			GameManager.Instance.Player.ResetIncome();
		}
	}

	/// <summary>
	/// A repayment larger than current wealth is not paid in part. The loan is marked unable and
	/// its trust drops; MoveCurrentMonth clears the flag next month. For example, with wealth 50
	/// and PayBack 60 nothing is paid, while with wealth 60 the loan is paid in full.
	/// </summary>
	private void PayBack(int index)
	{
		if (index >= this.outgoCards[0].Count)
		{
			return;
		}
		if (this.outgoCards[0][index].PayBack > GameManager.Instance.Player.Wealth)
		{
			this.outgoCards[0][index].unable = true;
			this.outgoCards[0][index].DecreaseLoanTrust();
		}
		else
		{
			GameManager.Instance.Player.EditWealth(-this.outgoCards[0][index].PayBack);
			this.turnDebt += this.outgoCards[0][index].PayBack;
			this.outgoCards[0][index].IncreaseLoanTrust();
		}
	}

	/// <summary>
	/// Zeroes the per-colour counts of new investments; PassTime calls this each month.
	/// </summary>
	private void ResetNewInvestments()
	{
		for (int i = 0; i < this.newInvestAdded.Length; i++)
		{
			this.newInvestAdded[i] = 0;
		}
	}

	private void PassTime()
	{
		GameManager.Instance.PassTime();
		GameManager.Instance.Player.ResetEventMoney();
		this.ResetNewInvestments();
		this.UpdateMarket();
		EventManager.Instance.PassTime();
		this.MoveIncomes();
		this.MoveOutgoes();
		// Payoffs and paybacks are saved after the incomes and outgoes are processed and before
		// tax is calculated.
		foreach (NetworkCard card in this.incomeCards[0])
		{
			card.SavePayOff();
		}
		foreach (NetworkCard card in this.outgoCards[0])
		{
			card.SavePayBack();
		}
		this.CalcIncomeTax();
		this.MoveCalender();
		// shouldCloseInOut starts true only if slot 0 was empty before cancellation. Lines below
		// narrow it with &=, so it ends true only when slot 0 totals and the total profit/loss are
		// all zero as well.
		this.shouldCloseInOut = (this.incomeCards[0].Count == 0 && this.outgoCards[0].Count == 0);
		this.CancelInvalidInvestments();
		this.UpdateIncomesOutgoes();
		this.shouldCloseInOut &= (Mathf.Approximately(this.incomes[0], 0f) && Mathf.Approximately(this.outgoes[0], 0f));
		this.CalcTotalProfitLoss();
		this.shouldCloseInOut &= (this.totalProfitLoss == 0f);
	}

	private void UpdateOfferMoney()
	{
		foreach (NetworkCard card in this.playerCards)
		{
			card.UpdateOfferMoney();
		}
	}

	/// <summary>
	/// Counts, for each map list, only the cards that are Available. It is recomputed from scratch,
	/// so removed cards never leave stale counts.
	/// </summary>
	private void UpdateNumInvestments()
	{
		for (int i = 0; i < this.mapCards.Length; i++)
		{
			this.numInvestCount[i] = 0;
			foreach (NetworkCard card in this.mapCards[i])
			{
				if (card.Available)
				{
					this.numInvestCount[i]++;
				}
			}
		}
	}

	/// <summary>
	/// Acts on the selected card, or on the inspected one when nothing is selected. Each press buys
	/// or sells one share at CurrentStockValue. Buying needs the card Available and wealth at least
	/// equal to the price; selling needs at least one owned share.
	/// </summary>
	private void UpdateBuySellStocks()
	{
		NetworkCard networkCard = this.selectedCard ?? this.inspectCard;
		if (this.buy.PressedScaled(1f, 2f) && networkCard.Available)
		{
			if (GameManager.Instance.Player.Wealth >= networkCard.CurrentStockValue)
			{
				// Settles any rescheduled payoff first, so the share change applies to a card
				// sitting in its TimeAway slot.
				this.PayoffEditInvestment(networkCard);
				SoundManager.Instance.PlaySound("geld_bijstoppen_ok");
				networkCard.ownPay++;
				this.stocksBought++;
				GameManager.Instance.Player.EditWealth(-networkCard.CurrentStockValue);
				this.UpdateIncomesOutgoes();
			}
		}
		else if (this.sell.PressedScaled(1f, 2f) && networkCard.ownPay > 0)
		{
			this.PayoffEditInvestment(networkCard);
			SoundManager.Instance.PlaySound("geld_afhalen_stop");
			networkCard.ownPay--;
			this.stocksBought--;
			GameManager.Instance.Player.EditWealth(networkCard.CurrentStockValue);
			this.UpdateIncomesOutgoes();
		}
	}

	/// <summary>
	/// Applies only to a non-special card whose slot is neither 0 nor its TimeAway. It pays
	/// EditPayoff into wealth and moves the card to slot TimeAway. For example, a card in slot 2
	/// with TimeAway 5 pays out and moves to slot 5.
	/// </summary>
	private void PayoffEditInvestment(NetworkCard currentCard)
	{
		if (!currentCard.SpecialPayoff && currentCard.investTickStart != currentCard.TimeAway && currentCard.investTickStart != 0)
		{
			GameManager.Instance.Player.EditWealth(currentCard.EditPayoff);
			this.incomeCards[(int)currentCard.investTickStart].Remove(currentCard);
			currentCard.investTickStart = currentCard.TimeAway;
			this.incomeCards[(int)currentCard.investTickStart].Add(currentCard);
		}
	}

	/// <summary>
	/// While not sliding, the thumb is kept in sync with ownPay. A drag starts when the pointer is
	/// held inside a 3x3 area centred on the thumb's last drawn rect, with no card dragged and
	/// neither strip scrolling.
	/// </summary>
	private void UpdateMoneySlider()
	{
		if (!this.slideMoney)
		{
			this.UpdateSliderPosition();
			if (this.dragCard == null && this.scrollState == SCROLL_STATE_NONE && this.miniScrollState == SCROLL_STATE_NONE && InputWrapper.InputHold && new Rect(this.slideThumb.lastDrawRect.x - this.slideThumb.lastDrawRect.width * 1f, this.slideThumb.lastDrawRect.y - this.slideThumb.lastDrawRect.height * 1f, this.slideThumb.lastDrawRect.width * 3f, this.slideThumb.lastDrawRect.height * 3f).Contains(InputWrapper.InputPosition))
			{
				this.slideMoney = true;
			}
		}
		else
		{
			if (InputWrapper.InputUp || this.dragCard != null)
			{
				this.slideMoney = false;
			}
			// The track is 280 px wide, from MID_SCREEN.x+8 to +288. The 23 px offset is applied
			// to the pointer before clamping, and the clamped distance is turned into a fraction
			// from 0 to 1.
			this.slideOffset = InputWrapper.InputPosition.x - 23f;
			this.slideOffset = Mathf.Clamp(this.slideOffset, Screen.MID_SCREEN.x + 8f, Screen.MID_SCREEN.x + 288f);
			float thumbDistance = this.slideOffset - (Screen.MID_SCREEN.x + 8f);
			float fraction = thumbDistance / 280f;
			int previousOwnPay = this.ownPay;
			if (this.selectedCard.colour != BELEGGEN)
			{
				// The slider spans non-negative wealth plus what is already in the card. For
				// example, with wealth 300, card ownPay 100, the thumb at 140 px (fraction 0.5)
				// and a previous ownPay of 100: ownPay becomes 200, wealthChange is -100, wealth
				// drops to 200 and offeredMoney rises by 100.
				this.ownPay = Mathf.RoundToInt((((GameManager.Instance.Player.Wealth <= 0) ? 0 : GameManager.Instance.Player.Wealth) + this.selectedCard.ownPay) * fraction);
				int wealthChange = previousOwnPay - this.ownPay;
				this.selectedCard.money = (this.offeredMoney -= wealthChange);
				this.selectedCard.ownPay = this.ownPay;
				GameManager.Instance.Player.EditWealth(wealthChange);
				if (wealthChange != 0)
				{
					this.UpdateIncomesOutgoes();
					SoundManager.Instance.PlaySound("slider_04");
				}
			}
		}
	}

	/// <summary>
	/// This is the inverse of the slider mapping: thumb position = MID_SCREEN.x + 8 + 280 * ownPay
	/// / (non-negative wealth + card ownPay).
	/// </summary>
	private void UpdateSliderPosition()
	{
		NetworkCard networkCard = this.selectedCard ?? this.inspectCard;
		if (networkCard == null)
		{
			return;
		}
		float fraction = (float)this.ownPay / (float)(((GameManager.Instance.Player.Wealth <= 0) ? 0 : GameManager.Instance.Player.Wealth) + networkCard.ownPay);
		this.slideOffset = Screen.MID_SCREEN.x + 8f + 280f * fraction;
	}

	/// <summary>
	/// Snapshots current values as the "old" side of the bar animation. The old heights are set to
	/// where the bars are drawn right now, old+(new-old)*timer, so a new animation starts from the
	/// visible position. For example, old 0.2, new 0.6 and timer 0.5 give 0.4. The timer is then
	/// reset.
	/// </summary>
	private void TransferCalendarHeights()
	{
		this.oldHighestAmount = this.highestAmount;
		for (int i = 0; i < this.incomes.Length; i++)
		{
			this.oldIncomes[i] = this.incomes[i];
			this.oldOutgoes[i] = this.outgoes[i];
			this.oldIncomeDrawHeight[i] = this.oldIncomeDrawHeight[i] + (this.incomeDrawHeight[i] - this.oldIncomeDrawHeight[i]) * this.updateCalenderFlowTimer;
			this.oldOutgoDrawHeight[i] = this.oldOutgoDrawHeight[i] + (this.outgoDrawHeight[i] - this.oldOutgoDrawHeight[i]) * this.updateCalenderFlowTimer;
		}
		this.updateCalenderFlowTimer = 0f;
	}

	/// <summary>
	/// Normalises each bar by highestAmount. When its magnitude is under 0.01 the bars are set to 0
	/// rather than divided by it.
	/// </summary>
	private void CalcDrawHeights()
	{
		for (int i = 0; i < this.incomeDrawHeight.Length; i++)
		{
			this.incomeDrawHeight[i] = ((Mathf.Abs(this.highestAmount) >= 0.01f) ? (this.incomes[i] / this.highestAmount) : 0f);
			this.outgoDrawHeight[i] = ((Mathf.Abs(this.highestAmount) >= 0.01f) ? (this.outgoes[i] / this.highestAmount) : 0f);
		}
	}

	/// <summary>
	/// The animation timer reaches 1 after about one second of frames and stays there.
	/// </summary>
	private void UpdateCalenderFlow()
	{
		this.updateCalenderFlowTimer = Mathf.Clamp01(this.updateCalenderFlowTimer + Time.deltaTime);
	}

	/// <summary>
	/// Handles the strip of played cards inside miniRect. While a card is dragged, only the scroll
	/// position is updated. Otherwise a press on a card enters PENDING, a press elsewhere in the
	/// rect enters SCROLL, and a release or a long press resolves the gesture.
	/// </summary>
	private void UpdateMiniScroll()
	{
		if (this.dragCard != null)
		{
			if (this.miniScrollState != SCROLL_STATE_DRAG && this.miniScrollState != SCROLL_STATE_NONE)
			{
				this.miniScrollPos += this.miniScrollSpeed;
			}
			else
			{
				// Strip width = n card widths + (n-1) gaps. The scroll range is -max(0, width -
				// rect width + 14) to 0, and a position outside it eases back at a rate of 5 per
				// second. For example, 4 cards 60 wide with gap 10 give 270; in a 200 rect the
				// minimum is -84.
				float stripWidth = this.currentPlayedCards.Count * this.miniColours[0][0].size.x + (this.currentPlayedCards.Count - 1) * OFFSET_BETWEEN_CARDS;
				float overflow = stripWidth - this.miniRect.width + 14f;
				float minScrollPos = -Mathf.Max(0f, overflow);
				if (this.miniScrollPos < minScrollPos)
				{
					this.miniScrollPos = Mathf.Lerp(this.miniScrollPos, minScrollPos, Time.deltaTime * 5f);
				}
				else if (this.miniScrollPos > 0f)
				{
					this.miniScrollPos = Mathf.Lerp(this.miniScrollPos, 0f, Time.deltaTime * 5f);
				}
				else
				{
					this.miniScrollPos += this.miniScrollSpeed;
				}
			}
		}
		else
		{
			if (this.miniScrollState == SCROLL_STATE_NONE)
			{
				if (InputWrapper.InputDown)
				{
					if (this.miniRect.Contains(InputWrapper.InputPosition))
					{
						for (int i = 0; i < this.currentPlayedCards.Count; i++)
						{
							if (this.miniColours[this.currentPlayedCards[i].colour][this.currentPlayedCards[i].good].lastDrawRect.Contains(InputWrapper.InputPosition))
							{
								this.miniSlideCard = i;
								break;
							}
						}
						// miniSlideCard uses -1 for "no card hit" and is reset to -1 after use, so
						// the next press starts clean.
						if (this.miniSlideCard == -1)
						{
							this.miniScrollState = SCROLL_STATE_SCROLL;
						}
						else
						{
							this.pendingCard = this.currentPlayedCards[this.miniSlideCard];
							this.miniSlideCard = -1;
							this.miniScrollState = SCROLL_STATE_PENDING;
						}
					}
				}
				else
				{
					// A release inside the rect takes the swipe velocity as the start speed. It
					// then decays to zero over about 0.4 s (perc rises by 2.5 per second).
					if (InputWrapper.InputUp && this.miniRect.Contains(InputWrapper.InputPosition))
					{
						this.miniScrollStartSpeed = InputWrapper.SmoothMovement.x;
						this.miniScrollPerc = 0f;
					}
					this.miniScrollPerc += Time.deltaTime * 2.5f;
					this.miniScrollSpeed = Mathf.Lerp(this.miniScrollStartSpeed, 0f, this.miniScrollPerc);
				}
			}
			else if (this.miniScrollState == SCROLL_STATE_SCROLL || this.miniScrollState == SCROLL_STATE_PENDING)
			{
				// A release on a played card toggles its inspection; the release velocity then
				// feeds the coasting scroll.
				if (InputWrapper.InputUp)
				{
					for (int j = 0; j < this.currentPlayedCards.Count; j++)
					{
						if (this.miniColours[this.currentPlayedCards[j].colour][this.currentPlayedCards[j].good].lastDrawRect.Contains(InputWrapper.InputPosition))
						{
							if (this.inspectCard == this.currentPlayedCards[j])
							{
								this.inspectCard = null;
							}
							else
							{
								this.inspectCard = this.currentPlayedCards[j];
							}
							break;
						}
					}
					this.miniScrollStartSpeed = InputWrapper.SmoothMovement.x;
					this.miniScrollPerc = 0f;
					this.pendingCard = null;
					this.miniScrollState = SCROLL_STATE_NONE;
				}
				else if (!InputWrapper.InputDown)
				{
					this.miniScrollSpeed = InputWrapper.MoveSpeed.x;
					if (!this.miniRect.Contains(InputWrapper.InputPosition) && this.pendingCard != null)
					{
						this.dragCard = this.pendingCard;
						this.RemoveCard(this.currentPlayedCards.IndexOf(this.pendingCard));
						this.pendingCard = null;
						this.scrollState = SCROLL_STATE_DRAG;
						this.miniScrollState = SCROLL_STATE_NONE;
					}
				}
				// After a hold longer than CHECK_TIME, fast or far movement turns the gesture into
				// a scroll. Otherwise the card under the pointer is picked up for dragging.
				if (this.miniScrollState == SCROLL_STATE_PENDING && InputWrapper.DownTime > CHECK_TIME)
				{
					if (InputWrapper.SmoothMoveSpeed > MOVE_SPEED_NEEDED || InputWrapper.TotalMovement.magnitude > MAX_MOVEMENT)
					{
						this.miniScrollState = SCROLL_STATE_SCROLL;
					}
					else
					{
						for (int k = 0; k < this.currentPlayedCards.Count; k++)
						{
							if (this.miniColours[this.currentPlayedCards[k].colour][this.currentPlayedCards[k].good].lastDrawRect.Contains(InputWrapper.InputPosition))
							{
								this.dragCard = this.currentPlayedCards[k];
								this.pendingCard = null;
								this.RemoveCard(k);
								SoundManager.Instance.PlaySound("geld_afhalen_stop");
								break;
							}
						}
						this.miniScrollState = SCROLL_STATE_NONE;
						this.scrollState = SCROLL_STATE_DRAG;
					}
				}
			}
			// The position follows the speed freely while scrolling; at rest or while dragging it
			// is held inside the strip's range.
			if (this.miniScrollState != SCROLL_STATE_DRAG && this.miniScrollState != SCROLL_STATE_NONE)
			{
				this.miniScrollPos += this.miniScrollSpeed;
			}
			else
			{
				float stripWidth = this.currentPlayedCards.Count * this.miniColours[0][0].size.x + (this.currentPlayedCards.Count - 1) * OFFSET_BETWEEN_CARDS;
				float overflow = stripWidth - this.miniRect.width + 14f;
				float minScrollPos = -Mathf.Max(0f, overflow);
				if (this.miniScrollPos < minScrollPos)
				{
					this.miniScrollPos = Mathf.Lerp(this.miniScrollPos, minScrollPos, Time.deltaTime * 5f);
				}
				else if (this.miniScrollPos > 0f)
				{
					this.miniScrollPos = Mathf.Lerp(this.miniScrollPos, 0f, Time.deltaTime * 5f);
				}
				else
				{
					this.miniScrollPos += this.miniScrollSpeed;
				}
			}
		}
	}

	/// <summary>
	/// Same gesture machine for the player's card strip, whose touch area is the band below
	/// SCREEN_SIZE.y-175. It adds a DRAG state in which cards are dropped onto the calendar.
	/// </summary>
	private void UpdateNetworkCards()
	{
		if (this.scrollState == SCROLL_STATE_NONE)
		{
			if (InputWrapper.InputDown)
			{
				if (InputWrapper.InputPosition.y > Screen.SCREEN_SIZE.y - 175f + Screen.SCREEN_OFFSET_FACTOR.y)
				{
					for (int i = 0; i < this.playerCards.Count; i++)
					{
						if (this.networkPeople[this.playerCards[i].colour][this.playerCards[i].good].lastDrawRect.Contains(InputWrapper.InputPosition))
						{
							this.slideCard = i;
							break;
						}
					}
					if (this.slideCard == -1)
					{
						this.scrollState = SCROLL_STATE_SCROLL;
					}
					else
					{
						this.pendingCard = this.playerCards[this.slideCard];
						this.slideCard = -1;
						this.scrollState = SCROLL_STATE_PENDING;
					}
				}
			}
			else
			{
				if (InputWrapper.InputUp && InputWrapper.InputPosition.y > Screen.SCREEN_SIZE.y - 175f + Screen.SCREEN_OFFSET_FACTOR.y)
				{
					this.scrollStartSpeed = InputWrapper.SmoothMovement.x;
					this.scrollPerc = 0f;
					this.dragCard = null;
				}
				this.scrollPerc += Time.deltaTime * 2.5f;
				this.scrollSpeed = Mathf.Lerp(this.scrollStartSpeed, 0f, this.scrollPerc);
			}
		}
		else if (this.scrollState == SCROLL_STATE_SCROLL || this.scrollState == SCROLL_STATE_PENDING)
		{
			if (InputWrapper.InputUp)
			{
				// A release counts as a tap only when the pointer moved slowly and not far.
				if (this.scrollState == SCROLL_STATE_PENDING && InputWrapper.SmoothMoveSpeed < MOVE_SPEED_NEEDED && InputWrapper.TotalMovement.magnitude < MAX_MOVEMENT)
				{
					for (int j = 0; j < this.playerCards.Count; j++)
					{
						if (this.networkPeople[this.playerCards[j].colour][this.playerCards[j].good].lastDrawRect.Contains(InputWrapper.InputPosition))
						{
							if (this.inspectCard == this.playerCards[j])
							{
								this.inspectCard = null;
							}
							else
							{
								this.inspectCard = this.playerCards[j];
							}
							break;
						}
					}
				}
				this.scrollStartSpeed = InputWrapper.SmoothMovement.x;
				this.scrollPerc = 0f;
				this.scrollState = SCROLL_STATE_NONE;
				this.dragCard = null;
				this.pendingCard = null;
			}
			else if (!InputWrapper.InputDown)
			{
				// Drag speed is divided by WIDTH_FACTOR, so scrolling matches the scaled layout.
				this.scrollSpeed = InputWrapper.MoveSpeed.x / Screen.WIDTH_FACTOR;
				// Moving the pointer above the strip with a card pending turns the gesture into a
				// drag.
				if (InputWrapper.InputPosition.y < Screen.SCREEN_SIZE.y - 175f + Screen.SCREEN_OFFSET_FACTOR.y && this.pendingCard != null)
				{
					this.dragCard = this.pendingCard;
					this.pendingCard = null;
					this.scrollState = SCROLL_STATE_DRAG;
				}
			}
			if (this.scrollState == SCROLL_STATE_PENDING && InputWrapper.DownTime > CHECK_TIME)
			{
				if (InputWrapper.SmoothMoveSpeed > MOVE_SPEED_NEEDED || InputWrapper.TotalMovement.magnitude > MAX_MOVEMENT)
				{
					this.scrollState = SCROLL_STATE_SCROLL;
				}
				else
				{
					for (int k = 0; k < this.playerCards.Count; k++)
					{
						if (this.networkPeople[this.playerCards[k].colour][this.playerCards[k].good].lastDrawRect.Contains(InputWrapper.InputPosition))
						{
							this.dragCard = this.playerCards[k];
							this.pendingCard = null;
							break;
						}
					}
					this.scrollState = SCROLL_STATE_DRAG;
				}
			}
		}
		else if (this.scrollState == SCROLL_STATE_DRAG)
		{
			if (InputWrapper.InputUp)
			{
				if (this.dragCard != null)
				{
					// The drop zone is above y 171 or inside miniRect. A drop elsewhere only plays
					// a sound, and the card stays in the strip.
					if (InputWrapper.InputPosition.y < 171f || this.miniRect.Contains(InputWrapper.InputPosition))
					{
						// dragPreviewAdded 1 means the dragged card is already listed as a hover preview,
						// so it must not be added twice on release.
						if (this.dragPreviewAdded == 0)
						{
							// The card goes into its loanTickStart slot, or into payTime when
							// loanTickStart is 0, and its offer is added to offeredMoney.
							this.outgoCards[(this.dragCard.loanTickStart == 0) ? this.dragCard.payTime : this.dragCard.loanTickStart].Add(this.dragCard);
							this.offeredMoney += this.dragCard.OfferMoney;
							this.UpdateIncomesOutgoes();
							SoundManager.Instance.PlaySound("kaart_hover_statistieken");
						}
						this.PlaceCard();
						SoundManager.Instance.PlaySound("geld_bijstoppen_ok");
					}
					else
					{
						SoundManager.Instance.PlaySound("kaart_neerleggen");
					}
					this.dragCard = null;
				}
				this.slideCard = -1;
				this.dragPreviewAdded = 0;
				this.scrollState = SCROLL_STATE_NONE;
			}
			else
			{
				// While hovering over the drop zone the card is added once as a preview. Leaving
				// the zone removes it and subtracts its offer, so the totals always show the
				// hovered card and nothing else.
				if ((InputWrapper.InputPosition.y < 171f || this.miniRect.Contains(InputWrapper.InputPosition)) && this.dragCard != null)
				{
					if (this.dragPreviewAdded == 0)
					{
						this.outgoCards[(this.dragCard.loanTickStart == 0) ? this.dragCard.payTime : this.dragCard.loanTickStart].Add(this.dragCard);
						this.offeredMoney += this.dragCard.OfferMoney;
						this.UpdateIncomesOutgoes();
						SoundManager.Instance.PlaySound("kaart_hover_statistieken");
						this.dragPreviewAdded = 1;
					}
				}
				else if (this.dragCard != null && this.dragPreviewAdded != 0)
				{
					this.outgoCards[(this.dragCard.loanTickStart == 0) ? this.dragCard.payTime : this.dragCard.loanTickStart].Remove(this.dragCard);
					this.offeredMoney -= this.dragCard.OfferMoney;
					this.UpdateIncomesOutgoes();
					this.dragPreviewAdded = 0;
				}
			}
		}
		if (this.scrollState != SCROLL_STATE_DRAG && this.scrollState != SCROLL_STATE_NONE)
		{
			this.scrollPos += this.scrollSpeed;
		}
		else
		{
			// The strip range is measured against the full screen width plus both side offsets,
			// with a 20 px margin.
			float stripWidth = this.playerCards.Count * this.networkPeople[0][0].size.x + (this.playerCards.Count - 1) * OFFSET_BETWEEN_CARDS;
			float overflow = stripWidth - (Screen.WIDTH + Screen.SCREEN_OFFSET_FACTOR.x * 2f) + 20f;
			if (this.scrollPos < -Mathf.Max(0f, overflow))
			{
				this.scrollPos = Mathf.Lerp(this.scrollPos, -Mathf.Max(0f, overflow), Time.deltaTime * 5f);
			}
			else if (this.scrollPos > 0f)
			{
				this.scrollPos = Mathf.Lerp(this.scrollPos, 0f, Time.deltaTime * 5f);
			}
			else
			{
				this.scrollPos += this.scrollSpeed;
			}
		}
	}

	/// <summary>
	/// Returning to the start screen needs a second yes/no confirmation. The sound button shown
	/// depends on the current setting and flips it.
	/// </summary>
	private void UpdateMainMenu()
	{
		if (!this.showConfirmMain)
		{
			if (this.menuContinueButton.Pressed)
			{
				this.showMenu = false;
				SoundManager.Instance.PlaySound("interface_click");
			}
			else if (this.menuHighscoreButton.Pressed)
			{
				this.highscoreWindow = new HighscoreWindow();
				this.showMenu = false;
				SoundManager.Instance.PlaySound("interface_click");
			}
			else if (this.menuMainButton.Pressed)
			{
				this.showConfirmMain = true;
				SoundManager.Instance.PlaySound("interface_click");
			}
			else if ((SoundManager.Instance.soundEnabled ? this.menuSoundOffButton.Pressed : this.menuSoundOnButton.Pressed))
			{
				SoundManager.Instance.SoundEnabled = !SoundManager.Instance.soundEnabled;
				SoundManager.Instance.PlaySound("interface_click");
			}
		}
		else if (this.no.PressedScaled(2f, 2f))
		{
			this.showConfirmMain = false;
			SoundManager.Instance.PlaySound("interface_click");
		}
		else if (this.yes.PressedScaled(2f, 2f))
		{
			SoundManager.Instance.PlaySound("interface_click");
			this.showConfirmMain = false;
			this.showMenu = false;
			ScreenManager.Instance.EnterScreen<StartScreen>(null);
		}
	}

	/// <summary>
	/// No accepts the haggle without insurance; yes accepts it with insurance.
	/// </summary>
	private void UpdateOfferInsurance()
	{
		if (this.no.PressedScaled(2f, 2f))
		{
			SoundManager.Instance.PlaySound("interface_click");
			this.AcceptHaggle(false);
		}
		else if (this.yes.PressedScaled(2f, 2f))
		{
			SoundManager.Instance.PlaySound("interface_click");
			this.AcceptHaggle(true);
		}
	}

	/// <summary>
	/// Modal layers are checked in priority order, and each one that handles the frame returns
	/// early: menu, highscore window, karel, ending, no-tutorial prompt, tutorial. Only then does
	/// the calendar animate and pass-time, haggling or the map run.
	/// </summary>
	public override void Update()
	{
		if (this.showMenu)
		{
			this.UpdateMainMenu();
			return;
		}
		if (this.highscoreWindow != null && this.endState == MapHaggleScreen.EndState.None)
		{
			if (this.highscoreWindow.Update())
			{
				this.highscoreWindow = null;
			}
			return;
		}
		if (this.karel.Active && !this.showPasstime && this.menuState == MapHaggleScreen.MenuState.None && !TutorialManager.Instance.IsActive && this.endState == MapHaggleScreen.EndState.None)
		{
			this.karel.Update();
			return;
		}
		if (this.endState != MapHaggleScreen.EndState.None)
		{
			this.UpdateEnding();
			return;
		}
		// The no-tutorial prompt reads yes/no only once askNoTutorial exceeds 1; until then each
		// frame just adds 1.
		if (this.showNoTutorial && this.askNoTutorial > 1)
		{
			if (this.yes.PressedScaled(2f, 2f))
			{
				this.ActivateNewGame(false);
				SoundManager.Instance.PlaySound("interface_click");
			}
			else if (this.no.PressedScaled(2f, 2f))
			{
				this.ActivateNewGame(true);
				SoundManager.Instance.PlaySound("interface_click");
			}
			return;
		}
		if (this.showNoTutorial && this.askNoTutorial <= 1)
		{
			this.askNoTutorial += 1;
			return;
		}
		if (this.UpdateTutorial())
		{
			return;
		}
		this.UpdateCalenderFlow();
		// Pass-time runs unless a haggle is being edited, except when passTimeStatus is 8.
		if (this.showPasstime && (!this.editHaggle || this.passTimeStatus == 8))
		{
			this.UpdatePasstime();
		}
		else if (this.doHaggle && this.selectedCard != null)
		{
			if (this.inspectCard != null)
			{
				if (InputWrapper.InputUp)
				{
					this.inspectCard = null;
				}
			}
			else if (this.offerInsurance)
			{
				this.UpdateOfferInsurance();
			}
			else
			{
				// Accept and cancel buttons are read only when no slider drag or strip gesture is
				// active.
				if (!this.slideMoney && this.scrollState == SCROLL_STATE_NONE && this.miniScrollState == SCROLL_STATE_NONE)
				{
					// For non-BELEGGEN cards, yes needs money offered or stocks held, and cancel
					// aborts. For BELEGGEN cards, yes accepts when shares are owned and otherwise
					// aborts.
					if (this.selectedCard.colour != BELEGGEN)
					{
						if (this.offeredMoney > 0 || this.numStocks > 0)
						{
							if (this.yes.PressedScaled(2f, 1f))
							{
								this.AcceptHaggle(false);
								return;
							}
						}
						if (this.cancel.PressedScaled(2f, 1f))
						{
							this.removeHaggle = true;
							this.AbortHaggle(true, false);
							return;
						}
					}
					else if (this.yes.PressedScaled(2f, 1f))
					{
						if (this.selectedCard.ownPay > 0)
						{
							this.AcceptHaggle(false);
							SoundManager.Instance.PlaySound("geld_bijstoppen_ok");
							return;
						}
						this.AbortHaggle(true, false);
						SoundManager.Instance.PlaySound("geld_afhalen_stop");
						return;
					}
				}
				this.UpdateNetworkCards();
				this.UpdateMiniScroll();
				if (this.selectedCard.colour != BELEGGEN)
				{
					this.UpdateMoneySlider();
				}
				else
				{
					this.UpdateBuySellStocks();
				}
			}
		}
		else if (!this.doHaggle && this.selectedCard == null)
		{
			if (this.UpdateMenu())
			{
				return;
			}
			if (this.menuState == MapHaggleScreen.MenuState.None)
			{
				if (!this.showMenu)
				{
					this.UpdateMap();
					// Pass-time can only be started while no colour is chosen on the map.
					if (this.chosenColour == -1 && this.passtime.PressedScaled(2f, 2f))
					{
						this.InitPassTime();
					}
				}
				if (this.menuButton.PressedScaled(1f, 2f))
				{
					SoundManager.Instance.PlaySound("interface_click");
					this.showMenu = !this.showMenu;
				}
			}
		}
	}

	/// <summary>
	/// Missing keys read as 0, which restores no cards. The calendar is rebuilt from the player's
	/// investments and creditors before the totals are recomputed.
	/// </summary>
	public void Load()
	{
		this.SetMapCards(PlayerPrefs.GetInt("mapcards"));
		this.SetPlayerCards(PlayerPrefs.GetInt("playercards"));
		this.SetNewAdded(PlayerPrefs.GetInt("newadded"));
		this.LoadIncomesOutgoes();
		this.UpdateIncomesOutgoes();
		this.UpdateNumInvestments();
	}

	private void LoadIncomesOutgoes()
	{
		// slotOffset is the number of months until the next tick with TickCount%12 == 4. For
		// example, tick 14 (month 2) gives 2, tick 17 (month 5) gives 11, and tick 16 gives 0.
		int monthInYear = GameManager.Instance.TickCount % 12;
		int slotOffset = 4 - monthInYear;
		if (slotOffset < 0)
		{
			slotOffset = 12 + slotOffset;
		}
		foreach (NetworkCard investment in GameManager.Instance.Player.CalenderInvestments)
		{
			if (investment.colour != BELEGGEN || !investment.SpecialPayoff)
			{
				// Investments without a slot are placed at slotOffset; the others keep their saved
				// slot.
				if (investment.investTickStart == 0)
				{
					investment.investTickStart = slotOffset;
				}
				this.incomeCards[investment.investTickStart].Add(investment);
			}
		}
		foreach (NetworkCard creditor in GameManager.Instance.Player.Creditors)
		{
			this.outgoCards[creditor.loanTickStart].Add(creditor);
		}
	}

	/// <summary>
	/// Reads 27 bits. Bit i adds GameCards[i] to map list i/9; for example, bit 10 lands in list 1.
	/// GetMapCards writes bit colour*9+good, so the round trip restores the right card only when
	/// GameCards[colour*9+good] is that card.
	/// </summary>
	private void SetMapCards(int mask)
	{
		int index = 0;
		int bit = 1;
		while (index < 27)
		{
			if ((bit & mask) == bit)
			{
				this.mapCards[index / 9].Add(GameManager.Instance.GameCards[index]);
			}
			index++;
			bit <<= 1;
		}
	}

	/// <summary>
	/// Reads all 32 bits. Bit 31 is the sign bit, and the shifted mask still matches it because the
	/// test compares bit patterns.
	/// </summary>
	private void SetPlayerCards(int mask)
	{
		int index = 0;
		int bit = 1;
		while (index < 32)
		{
			if ((bit & mask) == bit)
			{
				this.playerCards.Add(GameManager.Instance.GameCards[index]);
			}
			index++;
			bit <<= 1;
		}
	}

	/// <summary>
	/// Unpacks three 8-bit counts; each must stay within 0–255 to survive a save and load.
	/// </summary>
	private void SetNewAdded(int added)
	{
		this.newInvestAdded[0] = (added & 255);
		this.newInvestAdded[1] = (added >> 8 & 255);
		this.newInvestAdded[2] = (added >> 16 & 255);
	}

	public void Save()
	{
		PlayerPrefs.SetInt("mapcards", this.GetMapCards());
		PlayerPrefs.SetInt("playercards", this.GetPlayerCards());
		PlayerPrefs.SetInt("newadded", this.GetNewAdded());
	}

	/// <summary>
	/// Sets bit colour*9+good for each map card. Setting a bit twice has no further effect, so
	/// duplicates are harmless.
	/// </summary>
	private int GetMapCards()
	{
		int mask = 0;
		for (int i = 0; i < this.mapCards.Length; i++)
		{
			foreach (NetworkCard card in this.mapCards[i])
			{
				mask |= 1 << (card.colour * 9 + card.good);
			}
		}
		return mask;
	}

	private int GetPlayerCards()
	{
		int mask = 0;
		foreach (NetworkCard card in this.playerCards)
		{
			mask |= 1 << (card.colour * 9 + card.good);
		}
		return mask;
	}

	/// <summary>
	/// Packs the three counts into the low three bytes, the layout SetNewAdded reads.
	/// </summary>
	private int GetNewAdded()
	{
		return this.newInvestAdded[0] | this.newInvestAdded[1] << 8 | this.newInvestAdded[2] << 16;
	}

	/// <summary>
	/// Nulls every non-public instance field of reference type found on the runtime type (strings,
	/// arrays and lists included) so the screen drops its references. Value-type fields keep their
	/// values.
	/// </summary>
	public override void Leave()
	{
		FieldInfo[] fields = base.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
		for (int i = 0; i < fields.Length; i++)
		{
			FieldInfo fieldInfo = fields[i];
			if (fieldInfo.FieldType.IsClass)
			{
				fieldInfo.SetValue(this, null);
			}
		}
	}

	/// <summary>
	/// taxIndex below 1 gives 0, 1 to 6 gives 1, and 7 or more gives 2.
	/// </summary>
	private int PlayerGraphic(int taxIndex)
	{
		if (taxIndex < 1)
		{
			return 0;
		}
		if (taxIndex < 7)
		{
			return 1;
		}
		return 2;
	}

	private bool WifeUnlocked
	{
		get
		{
			// Strictly greater, so the wife appears from tick 61.
			return GameManager.Instance.TickCount > 60;
		}
	}

	/// <summary>
	/// taxIndex below 3 gives 0, 3 to 6 gives 1, and 7 or more gives 2.
	/// </summary>
	private int WifeGraphic(int taxIndex)
	{
		if (taxIndex < 3)
		{
			return 0;
		}
		if (taxIndex < 7)
		{
			return 1;
		}
		return 2;
	}

	private bool SonUnlocked
	{
		get
		{
			return GameManager.Instance.TickCount > 75;
		}
	}

	/// <summary>
	/// Only two stages: taxIndex below 7 gives 0, otherwise 1.
	/// </summary>
	private int SonGraphic(int taxIndex)
	{
		if (taxIndex < 7)
		{
			return 0;
		}
		return 1;
	}

	private bool DaughterUnlocked
	{
		get
		{
			return GameManager.Instance.TickCount > 97;
		}
	}

	private int DaughterGraphic(int taxIndex)
	{
		if (taxIndex < 7)
		{
			return 0;
		}
		return 1;
	}

	/// <summary>
	/// Returns the index of the first threshold above income, or the table length when income
	/// reaches every threshold. With an ascending table this is the number of thresholds reached;
	/// for example, an income below the first entry gives 0.
	/// </summary>
	public static int CalcIncomeTaxLevel(int type, int income)
	{
		for (int i = 0; i < MapHaggleScreen.INCOME_TAX_INCOME_NEEDED.Length; i++)
		{
			if (income < MapHaggleScreen.INCOME_TAX_INCOME_NEEDED[i])
			{
				return i;
			}
		}
		return MapHaggleScreen.INCOME_TAX_INCOME_NEEDED.Length;
	}
}
