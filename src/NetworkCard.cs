/*
 * Models one good in a grid of three rows by nine (colour picks the row, good the column) and
 * holds its loan and investment state, its two trust levels and the cards that lend it money.
 * Fixed rates come from XML through FromXml, live prices come from MarketManager, and saved state
 * goes to PlayerPrefs under the key colour*9+good. Loaners are saved as a bitmask over that same
 * index. The trust setters clamp to 0..100, and invest trust reaching 100 fires a single unlock.
 * UpdateLoaners reads each loaner's share of the player's TotalWealth, so that total must be
 * current before it runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// CompareTo orders cards by their end tick, investTickStart+payTime, so sorting ascending puts the
/// card that finishes soonest first.
/// </summary>
public class NetworkCard : IComparable<NetworkCard> {
    public static readonly string[][] GOOD_NAMES_DUTCH = new string[][] {
        new string[] { "Graan", "Zout", "Hout", "Haring", "Wijn", "Leer", "Koper", "Hennep", "Vlas" },
        new string[] { "Peper", "Suiker", "Diamanten (klein)", "Diamanten (groot)", "Zijde", "Castiliaanse Wol", "Boter", "Indigo", "Linnen Lakens" },
        new string[] { "Huizen", "Polders", "Obligaties", "Schepenkennissen", "Voorcompangnieen", "Buitenverblijf", "VOC", "Juwelen", "Staatsschuld" }
    };
    /// <summary>
    /// Stays null until InitGoodNames runs; GOOD_NAMES, Good and ToString all index it, so that
    /// call must come first.
    /// </summary>
    private static string[][] good_names = null;

    private static readonly string[] TYPE_NAMES = new string[] { "Bulk", "Luxe", "Beleggen" };
    /// <summary>
    /// Indexed by good alone, so a given good index starts at the same value in every colour; for
    /// example, good 2 gives 1200.
    /// </summary>
    private static readonly int[] START_STOCK_VALUES = new int[] { 400, 400, 1200, 600, 600, 1000, 1200, 500, 1000 };
    /// <summary>
    /// Good indices within colour 2; SpecialPayoff checks these three.
    /// </summary>
    private const int POLDERS = 1;
    private const int VOORCOMPAGNIEEN = 4;
    private const int VOC = 6; 
    
    /// <summary>
    /// Refers to this card for every colour but 3, where it is null, so a colour-3 card never
    /// triggers an unlock. It is cleared after the unlock fires so the unlock happens only once.
    /// </summary>
    private NetworkCard unlockCard;

    public string name;
    public int money;
    public int ownPay;
    private int payBack;
    public int stockValue;
    private int minProfit, maxProfit, payOff;
    public int colour, good;
    public int payTime;
    public int investTickStart, loanTickStart;
    private bool insured;
    public int tickAvailable;
    public bool unable;

    private int offerMoney;
    private int minOffer, maxOffer;

    private int oldInvestTrust, investTrust, oldLoanTrust, loanTrust;

    private int trustIncrease;

    public int investments;
    

    public List<NetworkCard> loaners;

    public NetworkCard(int colour, int good) {
        this.colour = colour;
        this.good = good;
        if (colour == 3) { unlockCard = null; }
        else { unlockCard = this; }
        stockValue = START_STOCK_VALUES[good];
        loaners = new List<NetworkCard>();
    }

    public string GoodName { get { return GOOD_NAMES_DUTCH[colour][good]; } }

    public string TypeName { get { return TYPE_NAMES[colour]; } }

    public static string[][] GOOD_NAMES { get { return good_names; } }
    /// <summary>
    /// Fills three rows of nine localized names, looking up keys such as "Luxe" + 3 = "Luxe3" in
    /// the "goodnames" table.
    /// </summary>
    public static void InitGoodNames() {
        good_names = new string[TYPE_NAMES.Length][];
        for (int i = 0; i < good_names.Length; i++) {
            good_names[i] = new string[9];
            for (int j = 0; j < good_names[i].Length; j++) {
                good_names[i][j] = LanguageManager.Instance.GetValue("goodnames", TYPE_NAMES[i]+j);
            }
        }
    }

    /// <summary>
    /// True only for colour 2 goods 1, 4 and 6; EditPayoff returns 0 for these cards.
    /// </summary>
    public bool SpecialPayoff { get { return colour == 2 && (good == POLDERS || good == VOORCOMPAGNIEEN || good == VOC); } }

    public string Good { get { return GOOD_NAMES[colour][good]; } }

    /// <summary>
    /// Moves from maxProfit at loan trust 0 toward minProfit at 100; for example, min 5, max 15 and
    /// trust 40 give 15 - 10*0.4 = 11.
    /// </summary>
    public int WantedProfit { get { return Mathf.RoundToInt(maxProfit - (maxProfit - minProfit) * (loanTrust*0.01f)); } }
    public int ExpectedPayBack {
        get {
            // WantedProfit divided by 12, times payTime, read as a percentage; for example,
            // 12/12*6*0.01 = 0.06, so an OfferMoney of 1000 pays back 60.
            float payBackShare = (WantedProfit / 12.0f)*payTime*0.01f;

            return Mathf.RoundToInt(OfferMoney*payBackShare);
        }
    }
    public int PayBack { get { return payBack; } }
    /// <summary>
    /// Freezes the current ExpectedPayBack so later trust or offer changes do not alter PayBack.
    /// </summary>
    public void SavePayBack() { payBack = ExpectedPayBack; }

    /// <summary>
    /// Scales the base stockValue by the market's worth factor for this good index.
    /// </summary>
    public int CurrentStockValue { get { return Mathf.RoundToInt(stockValue * MarketManager.Instance.GetWorth(good)); } }

    /// <summary>
    /// Colour 2 treats ownPay as a count of units at the starting value: 3 units of good 0 at 10%
    /// profit give 3*400*0.1 = 120. Other colours take Profit percent of money: 1000 at 8% gives
    /// 80.
    /// </summary>
    public int ExpectedPayOff { get { return (colour == 2) ? Mathf.RoundToInt(ownPay * (START_STOCK_VALUES[good]*(Profit*0.01f))) : Mathf.RoundToInt(money * (Profit * 0.01f)); } }
    public int PayOff { get { return payOff; } }
    public void SavePayOff() { payOff = ExpectedPayOff; }
    /// <summary>
    /// Prorates the payoff by the months elapsed since the investment began; an ExpectedPayOff of
    /// 120 with TimeAway - investTickStart = 6 gives 60.
    /// </summary>
    public int EditPayoff { get { return (colour == 2 && !SpecialPayoff) ? Mathf.RoundToInt(ExpectedPayOff * ((TimeAway - investTickStart) / 12.0f)) : 0; } }

    public int BonusPay { get { return Mathf.RoundToInt(money * (MarketManager.Instance.GetBonusProfit(colour, good) * 0.01f)); } }

    public float Profit { get { return MarketManager.Instance.GetProfit(colour, good); } }
    public float[] History { get { return MarketManager.Instance.GetHistory(colour, good); } }
    public float[] WorthHistory { get { return MarketManager.Instance.GetWorthHistory(good); } }

    public float HighestHistory { get { return MarketManager.Instance.GetHighestHistory(colour, good); } }

    public float HighestWorth { get { return MarketManager.Instance.GetHighestWorth(good); } }

    public bool Insured { get { return insured; } }
    public void ActivateInsurance(bool activate) {
        insured = activate;
    }

    /// <summary>
    /// Becomes true once the game tick reaches tickAvailable.
    /// </summary>
    public bool Available { get { return tickAvailable <= GameManager.Instance.TickCount; } }

    public int TimeAway { get { return MarketManager.Instance.GetTime(colour, good); } }
    
    /// <summary>
    /// Interpolates from minOffer at invest trust 0 to maxOffer at 100.
    /// </summary>
    public int OfferPerc { get { return Mathf.RoundToInt(minOffer + (maxOffer-minOffer) * (investTrust*0.01f)); } }
    /// <summary>
    /// Rounds the raw offer to the nearest 50; for example, 1234*0.02 = 24.68, which rounds to 25,
    /// and 25*50 = 1250.
    /// </summary>
    public int OfferMoney { get { return Mathf.RoundToInt(offerMoney*0.02f)*50; } }
    public void UpdateOfferMoney() {
        // Takes the same interpolated percentage as OfferPerc, left unrounded, of the player's
        // TotalWealth. The offer is 0 while that wealth is negative.
        offerMoney = (GameManager.Instance.Player.TotalWealth >= 0) ? Mathf.RoundToInt(GameManager.Instance.Player.TotalWealth * ((minOffer + (maxOffer-minOffer) * (investTrust*0.01f))*0.01f)) : 0;
    }

    public int OldInvestTrust { get { return oldInvestTrust; } }
    public int InvestTrust { 
        get { return investTrust; }
        set { 
            // The previous value is kept before clamping so OldInvestTrust can report the change.
            oldInvestTrust = investTrust;
            investTrust = Mathf.Clamp(value, 0, 100);

            // Tells the haggle screen, then the event system, and then clears unlockCard so
            // reaching 100 again does nothing.
            if (unlockCard != null && investTrust == 100) {
                ScreenManager.Instance.GetScreen<MapHaggleScreen>().UnlockCard(unlockCard.colour, unlockCard.good);
                ScreenManager.Instance.GetScreen<MapHaggleScreen>().FlashGreen(unlockCard.colour);

                EventManager.Instance.UnlockCardEvent(unlockCard.colour, unlockCard.good, TutorialManager.Instance.IsActive);

                unlockCard = null;
            }
        }
    }

    public int OldLoanTrust { get { return oldLoanTrust; } }
    public int LoanTrust {
        get { return loanTrust; }
        set {
            oldLoanTrust = loanTrust;
            loanTrust = Mathf.Clamp(value, 0, 100);
        }
    }
    
    /// <summary>
    /// Each attribute must be present and parse as an integer; GetNamedItem returns null for a
    /// missing attribute, and int.Parse throws on text that is not a number.
    /// </summary>
    public void FromXml(System.Xml.XmlAttributeCollection attributes) {
        name = attributes.GetNamedItem("name").InnerText;
        minProfit = ToInt(attributes.GetNamedItem("minR"));
        maxProfit = ToInt(attributes.GetNamedItem("maxR"));
        payTime = ToInt(attributes.GetNamedItem("time"));
        trustIncrease = ToInt(attributes.GetNamedItem("trust"));
        minOffer = ToInt(attributes.GetNamedItem("minL"));
        maxOffer = ToInt(attributes.GetNamedItem("maxL"));
    }

    public int ToInt(System.Xml.XmlNode node) {
        return int.Parse(node.InnerText);
    }

    public void IncreaseInvestTrust() {
        // Goes through the property so clamping and the unlock check at 100 still apply.
        InvestTrust += trustIncrease;
    }

    public void IncreaseLoanTrust() {
        LoanTrust += trustIncrease;
    }

    /// <summary>
    /// Writes the field directly, so there is no clamp and OldLoanTrust is not updated. A result
    /// below zero fires the screw event, calls Player.Lock and removes the card from the network
    /// screen. Otherwise only the unable event fires.
    /// </summary>
    public void DecreaseLoanTrust() {
        loanTrust -= trustIncrease;
        if (loanTrust < 0) { 
            EventManager.Instance.ScrewCardEvent(colour, good);

            GameManager.Instance.Player.Lock(colour, good);
            ScreenManager.Instance.GetScreen<MapHaggleScreen>().NetworkDie(this);
        } else {
            EventManager.Instance.UnableCardEvent(colour, good);
        }
    }

    public void ResetBonusProfit() {
        MarketManager.Instance.ResetBonusProfit(colour, good);
    }

    public void UpdateLoaners() {
        // Starts from the player's own stake and adds each loaner's offer, recomputed against the
        // player's current TotalWealth.
        money = ownPay;

        foreach (NetworkCard loaner in loaners) {
            loaner.UpdateOfferMoney();
            money += loaner.OfferMoney;
        }
    }

    

    public void Load() {
        // Gives 0..26 for colours 0..2; Save uses the same key, so the two must stay matched.
        string key = (colour*9 + good).ToString();
        money = PlayerPrefs.GetInt("money" + key);
        ownPay = PlayerPrefs.GetInt("ownpay" + key);
        investTickStart = PlayerPrefs.GetInt("investtickstart" + key);
        loanTickStart = PlayerPrefs.GetInt("loantickstart" + key);
        tickAvailable = PlayerPrefs.GetInt("tickavailable" + key);
        investTrust = PlayerPrefs.GetInt("investtrust" + key);
        loanTrust = PlayerPrefs.GetInt("loantrust" + key);
        investments = PlayerPrefs.GetInt("numinvestments" + key);
        // Turns the saved bitmask back into card references in GameManager.Instance.GameCards.
        SetLoaners(PlayerPrefs.GetInt("loaners" + key));
        insured = (PlayerPrefs.GetInt("insured" + key)==1);
        // Invest trust is set directly here, without the setter, so no unlock fires on load; a
        // card already at 100 is marked as spent.
        if (investTrust == 100) {
            unlockCard = null;
        }
    }

    /// <summary>
    /// Bit i set means GameCards[i] is a loaner; all 32 bits of the mask are scanned.
    /// </summary>
    private void SetLoaners(int loanerMask) {
        int position = 0, value = 1;
        while (position < 32) {
            if ((value&loanerMask) == value) {
                loaners.Add(GameManager.Instance.GameCards[position]);
            }
            position += 1;
            value <<= 1;
        }
    }

    public void Save() {
        string key = (colour*9 + good).ToString();
        PlayerPrefs.SetInt("money" + key, money);
        PlayerPrefs.SetInt("ownpay" + key, ownPay);
        PlayerPrefs.SetInt("investtickstart" + key, investTickStart);
        PlayerPrefs.SetInt("loantickstart" + key, loanTickStart);
        PlayerPrefs.SetInt("tickavailable" + key, tickAvailable);
        PlayerPrefs.SetInt("investtrust" + key, investTrust);
        PlayerPrefs.SetInt("loantrust" + key, loanTrust);
        PlayerPrefs.SetInt("numinvestments" + key, investments);
        PlayerPrefs.SetInt("loaners" + key, GetLoaners());
        PlayerPrefs.SetInt("insured" + key, insured ? 1 : 0);
    }

    /// <summary>
    /// Each loaner sets bit colour*9+good, so a loaner listed twice still sets just one bit.
    /// </summary>
    private int GetLoaners() {
        int mask = 0;
        foreach (NetworkCard loaner in loaners) {
            mask |= (1 << (loaner.colour*9 + loaner.good));
        }
        return mask;
    }

    public int CompareTo(NetworkCard other) {
        // TickCount is subtracted on both sides and cancels, so the result is the gap between end
        // ticks; ends at 10 and 14 give -4.
        return (investTickStart+payTime) - GameManager.Instance.TickCount - ((other.investTickStart+other.payTime) - GameManager.Instance.TickCount);
    }

    public override string ToString() {
        // Reads GOOD_NAMES, so InitGoodNames must have run or this throws.
        return "NetworkCard -> Colour: " + colour + " -> Good: " + GOOD_NAMES[colour][good] + " (" + good + ")";
    }
}
