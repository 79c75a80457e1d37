/*
 * Central MonoBehaviour singleton that sets up language and analytics at startup, starts a new
 * game, and keeps the game clock as a tick count and a date beginning January 1594. It owns the
 * player and the network cards, which are indexed by colour and good, nine goods per colour.
 * LoadGame and SaveGame run every subsystem's persistence in a fixed order; Load rebuilds the date
 * from the tick count alone.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class GameManager : MonoBehaviour {

    /// <summary>
    /// Seeded with the current millisecond, so only 1000 different seeds occur.
    /// </summary>
    public static System.Random random = new System.Random(System.DateTime.UtcNow.Millisecond);

    /// <summary>
    /// Enum names double as language keys for the month names.
    /// </summary>
    public enum Months { Jan = 1, Feb, Maa, Apr, Mei, Jun, Jul, Aug, Sep, Okt, Nov, Dec }
    
    private string[] monthNames;

    private int tickCount;
    private System.DateTime date;

    private static GameManager instance;

    private Player player;
    private List<NetworkCard> gameCards;

    public string Month {
        get { return monthNames[date.Month - 1]; }
    }

    /// <summary>
    /// Must run after a language is chosen, since each name is looked up in the current language.
    /// </summary>
    public void InitMonthNames()
    {
        monthNames = new string[12];
        for (int i = 0; i < monthNames.Length; i++)
        {
            monthNames[i] = LanguageManager.Instance.GetValue("onscreen", ((Months)(i + 1)).ToString());
        }
    }

    public int TickCount {
        get { return tickCount; }
    }

    public System.DateTime Date {
        get { return date; }
    }

    public string DateString {
        get { return Month + " " + date.Year; }
    }

    public static GameManager Instance {
        get { return instance; }
    }

    public Player Player {
        get { return player; }
    }

    public List<NetworkCard> GameCards {
        get { return gameCards; }
    }

    /// <summary>
    /// The instance is set here, so Instance is null until this object has woken.
    /// </summary>
    void Awake() {
        instance = this;
        Application.targetFrameRate = 60;

        LanguageManager.Instance.SetResourceFiles("tutorial", "events", "goodnames", "ingame_events", "onscreen");
		
        if (!PlayerPrefs.HasKey("language"))
		{
 			// Dutch system language selects nl-NL; every other language falls back to English.
 			switch (Application.systemLanguage) {
				case SystemLanguage.Dutch:
					LanguageManager.Instance.ChangeLanguage("nl-NL");
					break;
				case SystemLanguage.English:
				default:
					LanguageManager.Instance.ChangeLanguage("en");
					break;
			}
		} else {
			string language = PlayerPrefs.GetString("language");
			LanguageManager.Instance.ChangeLanguage(language);
		}

        NetworkCard.InitGoodNames();
        InitMonthNames();
        MonkeyAnalytics.Instance.StartSession();
    }

    void Start()
    {
        ScreenManager.Instance.EnterScreen<StartScreen>();
    }

	/// <summary>
	/// Resets to January 1594 and tick 0; events load before cards here.
	/// </summary>
	public void Init() {
        MarketManager.Instance.Init();
        EventManager.Instance.Init();
        player = new Player();
        player.UpdateTotalWealth();

        date = new System.DateTime(1594, 1, 1);
        tickCount = 0;

        gameCards = new List<NetworkCard>();
        LoadCardsFromXML();
	}

    public bool CardDie(int colour, int good, int time, out int eventMoney) {
        if (!ScreenManager.Instance.GetScreen<MapHaggleScreen>().InvestAvailable(colour, good)) {
            eventMoney = 0;
            return false;
        }
        
        // Cards are stored nine per colour: colour 2, good 4 is card 22.
        eventMoney = ScreenManager.Instance.GetScreen<MapHaggleScreen>().CardDie(gameCards[colour * 9 + good], time);

        // A positive time makes the card available again that many ticks later; zero or negative
        // keeps it unavailable for good.
        gameCards[colour * 9 + good].tickAvailable = time > 0 ? tickCount + time : int.MaxValue;
        return true;
    }

    void LoadCardsFromXML() {
        TextAsset xmlCards = Resources.Load("personages") as TextAsset;

        // Create xml reader
        XmlDocument doc = new XmlDocument();
        try {
			doc.Load(new System.IO.StringReader(xmlCards.text));
            // Get cards
            XmlNodeList nodes = doc.GetElementsByTagName("cards");

            for (int i = 0; i < nodes[0].ChildNodes.Count; i++) {
                // Load card
                XmlAttributeCollection cardAttributes = nodes[0].ChildNodes[i].Attributes;
                // Position in the XML fixes colour and good: the 14th card (i = 13) becomes colour
                // 1, good 4.
                NetworkCard card = new NetworkCard(i / 9, i % 9);
                card.FromXml(cardAttributes);
                card.UpdateOfferMoney();
                
                // Add to list
                gameCards.Add(card);
            }
        } catch (System.Exception e) {
            Debug.Log(e.Message + "\n" + e.StackTrace); 
        }
    }

    /// <summary>
    /// One tick is one month; each new January triggers a player snapshot.
    /// </summary>
    public void PassTime() {
        tickCount++;
        date = date.AddMonths(1);

        if(date.Month == 1) {
            player.TakeSnapshot();
        }

    }

	/// <summary>
	/// The order matters: cards load before offer money is recalculated, debt is summed from the
	/// recalculated offers, and the game ends on December 1611 or negative wealth.
	/// </summary>
	public void LoadGame () {
		Load ();
		player.Load ();
        LoadOfferMoney();
        player.UpdateDebt();
		MarketManager.Instance.Load ();
        ScreenManager.Instance.GetScreen<MapHaggleScreen>().LoadTutorials();
        ScreenManager.Instance.GetScreen<MapHaggleScreen>().Load();
		EventManager.Instance.Load ();
        // && binds tighter than ||, so the ending is triggered in December 1611 or whenever wealth
        // is negative.
        if (date.Year == 1611 && date.Month == 12 || player.TotalWealth < 0)
        {
            ScreenManager.Instance.GetScreen<MapHaggleScreen>().ActivateEnding(true, (player.TotalWealth < 0));
        }
	}
	
	private void Load()	{
		tickCount = PlayerPrefs.GetInt ("tickcount");
		
		// Rebuilds the date from ticks alone: 27 ticks gives year 1594 + 2 and month 3 + 1, April
		// 1596.
		int year = tickCount / 12;
		int month = tickCount % 12;
		
		date = new System.DateTime(1594 + year, month + 1, 1);

        foreach (NetworkCard card in gameCards) {
            card.Load();
        }
	}
	
    private void LoadOfferMoney() {
        foreach (NetworkCard card in gameCards)
        {
            card.UpdateOfferMoney();
        }
    }

	public void SaveGame() {
		Save ();
		player.Save ();
		MarketManager.Instance.Save ();
        ScreenManager.Instance.GetScreen<MapHaggleScreen>().SaveTutorials();
        ScreenManager.Instance.GetScreen<MapHaggleScreen>().Save();
		EventManager.Instance.Save ();
        // Removes the "completed" key, then PlayerPrefs.Save writes all values set above to disk.
        PlayerPrefs.DeleteKey("completed");
		PlayerPrefs.Save();
	}

	private void Save() {
		PlayerPrefs.SetInt ("tickcount", tickCount);
        foreach (NetworkCard card in gameCards) {
            card.Save();
        }
	}
}
