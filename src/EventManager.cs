/*
 * Keeps the game's scripted events in three lists: events loaded from the events XML that have not
 * yet fired, a queue of fired events waiting to be shown, and a separate queue of card and cost
 * notices. Init must run first, since it creates the lists and fills the first one. PassTime moves
 * events whose Happened check succeeds into the active queue, and the Add and notice methods
 * append generated events; NextEvent and NextCardEvent then hand them out one at a time, logging
 * any that carry money. Save and Load persist which loaded events remain as 64-bit masks in
 * PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Linq;

public class EventManager {
    private static EventManager instance;
    
    /// <summary>
    /// Events loaded from XML that have not fired yet; entries are removed once they happen or are
    /// unlocked.
    /// </summary>
    List<Event> events;
    List<Event> activeEvents;
    List<Event> cardEvents;
    
    /// <summary>
    /// Count of loaded events at Init; it fixes how many 64-bit save keys exist even after entries
    /// are removed.
    /// </summary>
    int totalEvents;

    private EventManager() {
        
    }

    public static EventManager Instance {
        get {
            if(instance == null) {
                instance = new EventManager();
            }
            return instance;
        }
    }

    public List<Event> Events {
        get { return events; }
    }

    /// <summary>
    /// Dequeues from the front, so events come out in the order they were added; returns null when
    /// the queue is empty.
    /// </summary>
    public Event NextEvent {
        get {
            if(activeEvents.Count == 0) {
                return null;
            }
            Event e = activeEvents[0];
            LogEvent(e);
            activeEvents.RemoveAt(0);
            return e;
        }
    }

    public Event NextCardEvent {
        get
        {
            if (cardEvents.Count == 0)
            {
                return null;
            }
            Event e = cardEvents[0];
            LogEvent(e);
            cardEvents.RemoveAt(0);
            return e;
        }
    }

    /// <summary>
    /// Adds the money of queued active events not flagged special to the money of every queued card
    /// event, so only events not yet dequeued count.
    /// </summary>
    public int TotalEventMoney {
        get {
            int total = activeEvents.Where(ev => !ev.special).Select(ev => ev.EventMoney).Sum();
            total += cardEvents.Select(ev => ev.EventMoney).Sum();
            return total;
        }
    }

    public void Init() {
        events = new List<Event>();
        activeEvents = new List<Event>();
        cardEvents = new List<Event>();

        LoadXmlEvents();

        totalEvents = events.Count;
    }

    /// <summary>
    /// Only events with nonzero money reach analytics, tagged with the current in-game year and
    /// month.
    /// </summary>
    private void LogEvent(Event ev)
    {
        if (ev.EventMoney != 0)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict["Event"] = ev.label;
            dict["Jaar"] = GameManager.Instance.Date.Year.ToString();
            dict["Maand"] = GameManager.Instance.Date.Month.ToString();
            dict["Money"] = ev.EventMoney.ToString();

            MonkeyAnalytics.Instance.LogEvent("MoneyEvent", dict);
        }
    }

    public void UnlockCardEvent(int colour, int good, bool exception = false) {
        cardEvents.Add(new Event(
            string.Format(LanguageManager.Instance.GetValue("ingame_events", "Nieuwe_crediteur")),
            colour, good, false, 0));
    }

    public void ScrewCardEvent(int colour, int good) {
        cardEvents.Add(new Event(LanguageManager.Instance.GetValue("ingame_events", "Als_je_te_vaak_een_crediteur_niet_terug_betaalt"),
            colour, good, false, 0));
    }

    public void NoMoreMoneyEvent() {
        cardEvents.Add(new Event(LanguageManager.Instance.GetValue("ingame_events", "Wanneer_je_geen_geld_meer_hebt"),
            99, 99, false, 0));
    }

    public void ScrewInvestEvent(int colour, int good, int moneyReturned, int losses, int money) {
        activeEvents.Add(new Event(
            string.Format(LanguageManager.Instance.GetValue("ingame_events", "Negatief_rendement_investering"),NetworkCard.GOOD_NAMES[colour][good].ToLower(), losses, moneyReturned),
            colour, good, true, money));
    }

    public void UnableCardEvent(int colour, int good) {
        cardEvents.Add(new Event(LanguageManager.Instance.GetValue("ingame_events", "Als_je_niet_genoeg_in_kas_hebt_om_een_crediteur_terug_te_betalen"),
            colour, good, false, 0));
    }

    public void StatusCostEvent(int costs) {
        // The last argument is the negated cost, so this event carries the payment as a negative
        // amount.
        cardEvents.Add(new Event(string.Format(LanguageManager.Instance.GetValue("ingame_events", "Betalen_bedrijfskosten"), costs), 
            99, 99, false, -costs));
    }

    public void StatusCostUpEvent(int costs) {
        cardEvents.Add(new Event(string.Format(LanguageManager.Instance.GetValue("ingame_events", "Bedrijfskosten_verhoogd"), costs),
            99, 99, false, 0));
    }

    public void StatusCostDownEvent(int costs) {
        cardEvents.Add(new Event(string.Format(LanguageManager.Instance.GetValue("ingame_events", "Bedrijfskosten_verlaagd"), costs),
            99, 99, false, 0));
    }

    public void StatusCostFirstEvent() {
        cardEvents.Add(new Event(LanguageManager.Instance.GetValue("ingame_events", "Event_tekst_bedrijfskosten"), 
            99, 99, false, 0));
    }

    public void TaxFirstEvent() {
        cardEvents.Add(new Event(LanguageManager.Instance.GetValue("ingame_events", "Event_tekst_omzetkosten"), 
            99, 99, false, 0));
    }

    public void TaxEvent(int cost) {
        cardEvents.Add(new Event(string.Format(LanguageManager.Instance.GetValue("ingame_events", "Event_omzetkosten"), cost), 
            99, 99, false, -cost));
    }

    public void AddCustomEvent(Event ev) {
        activeEvents.Add(ev);
    }

    /// <summary>
    /// Inserts at index 1, behind the event at the head of the queue; the queue must already hold
    /// at least one event or Insert throws.
    /// </summary>
    public void AddCustomEventToFront(Event ev) {
        activeEvents.Insert(1,ev);
    }

    /// <summary>
    /// Requires the event labelled UNLOCK_ZIJDE to still be in the pending list; once found it is
    /// force-executed, queued and removed from that list.
    /// </summary>
    public void UnlockSilk() {
        Event silk = null;
        foreach(Event ev in events) {
            if(ev.label == "UNLOCK_ZIJDE") {
                silk = ev;
                break;
            }
        }
        silk.ForceExecute();
        activeEvents.Add(silk);
        events.Remove(silk);
    }

    public void UnlockHouses() {
        Event houses = null;
        foreach (Event ev in events) {
            if (ev.label == "UNLOCK_HUIZEN") {
                houses = ev;
                break;
            }
        }
        houses.ForceExecute();
        activeEvents.Add(houses);
        events.Remove(houses);
    }

    /// <summary>
    /// Does nothing while the tutorial is active.
    /// </summary>
    public void PassTime() {
        
        if(TutorialManager.Instance.IsActive) {
            return;
        }

        // Iterate over all events, starting with the last
        for(int i = events.Count - 1; i >= 0; i--) {
            // Each event is appended before Happened is asked and taken back out when it returns
            // false. Walking backwards keeps RemoveAt from shifting entries not yet visited, so
            // fired events are queued in reverse load order, each followed directly by its extra
            // event.
            activeEvents.Add(events[i]);
            if (events[i].Happened()) {
                if (events[i].ExtraEvent != null) {
                    activeEvents.Add(events[i].ExtraEvent);
                }
                events.RemoveAt(i);
            } else {
                activeEvents.Remove(events[i]);
            }
        }
    }

    private void LoadXmlEvents() {
        TextAsset xmlEvents = Resources.Load("events") as TextAsset;

		// Create xml reader
		XmlDocument doc = new XmlDocument();
		try {
			// A missing resource or malformed XML throws inside this try and is only logged,
			// leaving events with whatever was added before the failure.
			doc.Load(new System.IO.StringReader(xmlEvents.text));
		
			// Get events
			XmlNodeList nodes = doc.GetElementsByTagName("events");
			
			for(int i = 0; i < nodes[0].ChildNodes.Count; i++) {
				// Load event
				XmlAttributeCollection eventAttributes = nodes[0].ChildNodes[i].Attributes;
				// The loop index is passed in, and Save later reads each event's id to choose its
				// mask bit.
				Event ev = new Event(i);
				ev.FromXml(eventAttributes);
				
                // Add to list
                events.Add(ev);
            }
        }
        catch (System.Exception e) {
            Debug.LogError(e.Message + "\n" + e.StackTrace);
		}

        // Set some costs that were not set in the xml;
        foreach(Event ev in events) {
            // Household cost levels come from the digits in the label: a label ending in 3 keeps
            // only "3" and writes Arg0 into HouseHoldCosts[2]. A label without digits makes
            // int.Parse throw outside the try.
            if(ev.label.StartsWith("kosten_huishoud")) {
                string levelText = ev.label;
                levelText = System.Text.RegularExpressions.Regex.Replace(levelText, @"[^0-9]", string.Empty);
                int costLevel = int.Parse(levelText);
                ScreenManager.Instance.GetScreen<MapHaggleScreen>().HouseHoldCosts[costLevel - 1] = ev.Arg0;
            }
        }
    }

    /// <summary>
    /// Expects the keys Save writes and a list still in load order, because position i is read as
    /// the event's id. Walking keys and bits from high to low keeps RemoveAt from shifting
    /// unchecked entries; for example, position 70 is tested against bit 6 of key "events1".
    /// </summary>
    public void Load() {
        int maxKey = totalEvents / 64;
        for(int idx = maxKey; idx >= 0; idx--) {
            ulong eventKey = ulong.Parse(PlayerPrefs.GetString("events" + idx));
            for(int i = Mathf.Min((idx + 1) * 64, events.Count) - 1; i >= idx * 64; i--) {
                ulong bit = ((ulong)1 << (i % 64));
                if((bit & eventKey) != bit) {
                    events.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Each remaining event sets bit id % 64 in mask id / 64, and every mask is written as a
    /// decimal string, including masks that end up zero.
    /// </summary>
    public void Save() {
        int maxKey = totalEvents / 64;
        ulong[] eventKeys = new ulong[maxKey + 1];

        for (int i = 0; i < events.Count; i++) {
            int index = events[i].id / 64;
            int shift = events[i].id % 64;
            eventKeys[index] |= (ulong)1 << shift;
        }

        for(int i = 0; i < eventKeys.Length; i++) {
            PlayerPrefs.SetString("events" + i, eventKeys[i].ToString());
        }
    }
}
