/*
 * Describes one scheduled game event, reads its settings from XML attributes and decides each
 * month whether it fires and what it does to the game. FromXml fills the date window, probability,
 * type and type-specific arguments. Happened checks the current game date against that window,
 * rolls a percentage and on success calls Execute. Execute dispatches on the event type to the map
 * screen, market, game or player managers. Execute writes its results into eventMoney and
 * extraEvent, which callers read through EventMoney and ExtraEvent after the call.
 */
using System;
using System.Collections.Generic;
using System.Xml;
public class Event
{
    public int id;

    #region Between which month these event should occur
    /// <summary>
    /// When true the event is tied to one month. Happened then only compares startYear and
    /// startMonth, and EndMonth/EndYear report that month instead of the stored end fields.
    /// </summary>
    private bool once;
    /// <summary>
    /// Happened compares these months with Date.Month - 1, so a stored month of 0 matches the first
    /// month of a year.
    /// </summary>
    private int startMonth;
    private int startYear;
    private int endMonth;
    private int endYear;
    #endregion

    /// <summary>
    /// Chance in percent per check, compared against Next(100). A value of 0 never fires, and 100
    /// or more always passes the roll.
    /// </summary>
    private int probability;

    private GUIWrapper visual;
    private string description;

    private EventType type;
    /// <summary>
    /// For single-target types, colour and good name one investment. For Omloop, Rendement and
    /// Uitstel, good is a bit mask instead: bit i stands for colour i / 9 and good i % 9.
    /// </summary>
    private int colour, good;

    private Difficulty difficulty;

    /// <summary>
    /// The meaning of arg0 depends on type. It is an amount for the money and time types. For
    /// UnlockGood it is a bit mask of card indices whose thresholds are held in ticks.
    /// </summary>
    private int arg0, arg1, arg2;
    /// <summary>
    /// Set by FailInvestment through ref during Execute.
    /// </summary>
    private Event extraEvent;

    /// <summary>
    /// Maps a card index to the investment count that card must reach before an UnlockGood event
    /// can apply. FromXml fills it only for UnlockGood events.
    /// </summary>
    private Dictionary<uint, uint> ticks;

    /// <summary>
    /// Creates the ticks dictionary that FromXml writes into for UnlockGood events.
    /// </summary>
    public Event(int id)
    {
        ticks = new Dictionary<uint, uint>();
        this.id = id;
    }

    /// <summary>
    /// Builds an event straight from display text and a colour/good pair without XML. The date
    /// window, probability and type keep their default values.
    /// </summary>
    public Event(string text, int colour, int good, bool special = false, int eventMoney = 0)
    {
        this.description = text;
        this.colour = colour;
        this.good = good;
        this.special = special;
        this.eventMoney = eventMoney;
    }

    public string Description
    {
        get
        {
            return description;
        }
    }

    public int Arg0
    {
        get
        {
            return arg0;
        }
    }

    public Event ExtraEvent
    {
        get
        {
            return extraEvent;
        }
    }
    #region Date properties

    public int StartMonth
    {
        get
        {
            return startMonth;
        }
    }

    public int StartYear
    {
        get
        {
            return startYear;
        }
    }
    public int EndMonth
    {
        get
        {
            // A single-month event reports the month after its start as its end. For example,
            // startMonth 4 gives EndMonth 5 within startYear.
            return once ? startMonth + 1 : endMonth;
        }
    }

    public int EndYear
    {
        get
        {
            return once ? startYear : endYear;
        }
    }
    #endregion

    public EventType Type
    {
        get
        {
            return type;
        }
    }

    public int Arg
    {
        get
        {
            // Combines colour and good into one index, colour * 9 + good, so colour 2 and good 3
            // give 21. If either field is 99 the result is 99.
            return this.good != 99 && this.colour != 99 ? (this.colour * 9 + this.good) : 99;
        }
    }

    public string label;
    private int eventMoney;
    public bool special;

    public int EventMoney {
        get {
            return eventMoney;
        }
    }
    
    /// <summary>
    /// Every attribute read here must be present, because GetNamedItem returns null for a missing
    /// one and reading InnerText would then throw. Numeric attributes must also parse with
    /// int.Parse.
    /// </summary>
    public void FromXml(XmlAttributeCollection attributes)
    {
        label = attributes.GetNamedItem("label").InnerText;

        once = ToInt(attributes.GetNamedItem("once")) == 1;

        startMonth = ToInt(attributes.GetNamedItem("startMonth"));
        startYear = ToInt(attributes.GetNamedItem("startYear"));
        endMonth = ToInt(attributes.GetNamedItem("endMonth"));
        endYear = ToInt(attributes.GetNamedItem("endYear"));

        probability = ToInt(attributes.GetNamedItem("probability"));

        description = attributes.GetNamedItem("description").InnerText;

        type = (EventType)ToInt(attributes.GetNamedItem("type"));

        colour = ToInt(attributes.GetNamedItem("colour"));

        difficulty = (Difficulty)ToInt(attributes.GetNamedItem("difficulty"));

        good = ToInt(attributes.GetNamedItem("good"));
        arg0 = ToInt(attributes.GetNamedItem("arg0"));

        // Only UnlockGood reads per-card tick attributes: for each bit i (0 to 26) set in arg0 it
        // reads tick{i}. For example, arg0 = 5 reads tick0 and tick2.
        if (type == EventType.UnlockGood)
        {
            for (uint i = 0; i < 27; i++)
            {
                uint bit = (uint)(1 << (int)i);
                if ((arg0 & bit) == bit)
                {
                    ticks[i] = (uint)ToInt(attributes.GetNamedItem("tick" + i));
                }
            }
        } else if (type == EventType.Bonus)
        {
            // arg1 and arg2 are only read for Bonus events, where Execute passes them to
            // EditBaseProfit.
            arg1 = ToInt(attributes.GetNamedItem("arg1"));
            arg2 = ToInt(attributes.GetNamedItem("arg2"));
        }

        // The label, with spaces turned into underscores, is the key into the "events" language
        // table. The text found there replaces the description attribute read above.
        label = label.Replace(' ', '_');
        description = LanguageManager.Instance.GetValue("events", label);
    }

    private int ToInt(XmlNode node)
    {
        return int.Parse(node.InnerText);
    }

    private int ToInt(string s)
    {
        return int.Parse(s);
    }

    /// <summary>
    /// Runs the event without the date and probability checks of Happened. The force flag only
    /// changes UnlockGood, and the difficulty check still applies. The result is discarded.
    /// </summary>
    public void ForceExecute() {
        Execute(true);
    }

    /// <summary>
    /// Returns whether the event took effect. An event whose difficulty is above the player's
    /// returns false before any type is handled.
    /// </summary>
    private bool Execute(bool force = false)
    {
        if (difficulty > GameManager.Instance.Player.GetDifficulty)
        {
            return false;
        }

        bool applies = false;

        switch (type)
        {
            // All-or-nothing over bits 0 to 17 of good: the loop stops at the first masked good
            // without InvestAvailable, which leaves applies false so nothing is edited. For
            // example, good = 0x401 (bits 0 and 10) changes time for (0,0) and (1,1) by arg0. An
            // empty mask also returns false.
            case EventType.Omloop:
                List<int> timeGoods = new List<int>();

                for (int i = 0; i < 18; i++)
                {
                    int bit = 1 << i;
                    if ((good & bit) == bit)
                    {
                        applies = ScreenManager.Instance.GetScreen<MapHaggleScreen>().InvestAvailable(i / 9, i % 9);

                        if (applies) timeGoods.Add(i);
                        else break;
                    }
                }
                if (applies)
                {
                    foreach (int index in timeGoods)
                        MarketManager.Instance.EditTime(index / 9, index % 9, arg0);
                }

                return applies;
            case EventType.UnlockGood:
                // Forcing unlocks at once, skipping both the availability check and the threshold
                // check.
                if (force) {
                    ScreenManager.Instance.GetScreen<MapHaggleScreen>().UnlockInvestment(this.colour, this.good);
                    return true;
                }
                // If InvestAvailable already reports this investment, nothing is unlocked and the
                // event returns false.
                if (ScreenManager.Instance.GetScreen<MapHaggleScreen>().InvestAvailable(colour, good)) {
                    return false;
                }

                // Every card in the mask must have at least its ticks threshold of investments.
                // For example, arg0 = 2 with ticks[1] = 3 unlocks once GameCards[1].investments
                // reaches 3. A zero mask unlocks without a check.
                if (arg0 != 0)
                {
                    for (int i = 0; i < 27; i++)
                    {
                        uint bit = (uint)(1 << i);
                        if ((arg0 & bit) == bit)
                        {
                            applies = GameManager.Instance.GameCards[i].investments >= ticks[(uint)i];
                            if (!applies)
                            {
                                break;
                            }
                        }
                    }
                } else
                {
                    applies = true;
                }

                if (applies)
                {
                    ScreenManager.Instance.GetScreen<MapHaggleScreen>().UnlockInvestment(this.colour, this.good);
                }

                return applies;
            case EventType.Rendement:
                // Same all-or-nothing mask rule as Omloop, but it checks InvestActive and reads
                // all 27 bits, so colour 2 goods can be targeted.
                List<int> profitGoods = new List<int>();

                for (int i = 0; i < 27; i++)
                {
                    int bit = 1 << i;
                    if ((good & bit) == bit)
                    {
                        applies = ScreenManager.Instance.GetScreen<MapHaggleScreen>().InvestActive(i / 9, i % 9);

                        if (applies) profitGoods.Add(i);
                        else break;
                    }
                }
                if (applies)
                {
                    foreach (int index in profitGoods)
                        MarketManager.Instance.EditProfit(index / 9, index % 9, this.arg0);
                }

                return applies;
            case EventType.Fail:
                // These cases return the callee's own result and pass money or a follow-up event
                // back through out or ref.
                return ScreenManager.Instance.GetScreen<MapHaggleScreen>().FailInvestment(colour, good, ref extraEvent);
            case EventType.ExtraMoney:
                return ScreenManager.Instance.GetScreen<MapHaggleScreen>().ChargeExtra(colour, good, arg0, out eventMoney);
            case EventType.Money:
                // Money and Bonus leave the switch with break and reach the final return true, so
                // once past the difficulty check they always count as applied.
                GameManager.Instance.Player.AddEventMoney(arg0);
                eventMoney = arg0;
                break;
            case EventType.Die:
                return GameManager.Instance.CardDie(colour, good, arg0, out eventMoney);
            case EventType.Bonus:
                // Bonus always unlocks card (3, good) on the screen and in the event manager.
                // colour then picks the reward: 0 reports arg0 as event money, 1 adds arg0 to the
                // base profit of (arg1, arg2), and other values add nothing.
                ScreenManager.Instance.GetScreen<MapHaggleScreen>().UnlockCard(3, good);
                EventManager.Instance.UnlockCardEvent(3, good, false);

                if (colour == 0) {
                    eventMoney = arg0;
                } else if (colour == 1)
                {
                    MarketManager.Instance.EditBaseProfit(arg1, arg2, arg0);
                }
                break;

            case EventType.Uitstel:
                List<int> delayGoods = new List<int>();
                // Same mask rule as Omloop over bits 0 to 17, but it requires InvestActive and
                // extends time through the map screen rather than the market.
                for (int i = 0, bit = 1; i < 18; i++, bit <<= 1)
                {
                    if ((good & bit) == bit)
                    {
                        applies = ScreenManager.Instance.GetScreen<MapHaggleScreen>().InvestActive(i / 9, i % 9);

                        if (applies) delayGoods.Add(i);
                        else break;
                    }
                }
                if (applies)
                {
                    foreach (int index in delayGoods)
                        ScreenManager.Instance.GetScreen<MapHaggleScreen>().ExtraTime(index / 9, index % 9, arg0);
                }

                return applies;
            case EventType.Payoff:
                return ScreenManager.Instance.GetScreen<MapHaggleScreen>().PayoffInvestment(colour, good, out eventMoney);
        }

        return true;
    }

    /// <summary>
    /// Returns true only if the game date is inside the window, the roll succeeds and Execute
    /// reports success.
    /// </summary>
    public bool Happened()
    {
        if (once)
        {
            // A single-month event matches only in exactly its month, with startMonth counted from
            // zero against Date.Month.
            if (startYear != GameManager.Instance.Date.Year) return false;
            if (startMonth != GameManager.Instance.Date.Month - 1) return false;

            // Next(100) returns 0 to 99, so rnd < probability fires with a chance of
            // probability / 100.
            int rndPercentage = GameManager.random.Next(100);
            if (rndPercentage < probability)
            {
                return Execute();
            }
            return false;
        }

        // Dates become fractional years so the window compares as plain numbers. Year 2 with
        // startMonth 6 gives 2.5, and game month 7 of year 2 also gives 2.5, so both ends of the
        // window are inclusive.
        float eventDate = startYear + startMonth / 12.0f;
        float endDate = endYear + endMonth / 12.0f;
        float curDate = GameManager.Instance.Date.Year + (GameManager.Instance.Date.Month - 1) / 12.0f;

        if (curDate < eventDate || curDate > endDate) return false;

        int rnd = GameManager.random.Next(100);
        if (rnd < probability)
        {
            return Execute();
        }
        return false;
    }
}
