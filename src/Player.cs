/*
 * Tracks the player's cash, their network, investments and calendar investments, income tax,
 * status upgrades and wealth history. Card lists are saved as bitmasks over GameCards indices
 * colour*9+good. Load rebuilds the lists before recomputing totals, and it loads creditors from
 * the calendar investments' loaners. Derived values such as totalWealth, expectedProfit and debt
 * are cached and change only when their Update methods run. Yearly snapshots are indexed by
 * TickCount/12 and monthly wealth by TickCount-1.
 */
using UnityEngine;
using System.Collections.Generic;

public class Player {
	private MapHaggleScreen.MyList<NetworkCard> investments, calenderInvestments, network, creditors;
	private Difficulty difficulty;
	/// <summary>
	/// Starting cash, also copied into snapshot slot 0 by the constructor.
	/// </summary>
	private int wealth = 2000;
	/// <summary>
	/// One entry for each of the two income types, 0 and 1.
	/// </summary>
	private int[] totalIncome = new int[2], currentIncomeTax = new int[2];
    /// <summary>
    /// 19 slots: one per 12 ticks, plus the extra slot that EndSnapshot writes at TickCount/12+1.
    /// </summary>
    private int[] wealthSnapshots;
    private float debt, eventMoney;
    /// <summary>
    /// 18*12 = 216 months, indexed by tick minus one.
    /// </summary>
    private float[] monthWealth;

    private int totalWealth, highestSnapshot, roundedHighestSnapshot, expectedProfit;

    private int unlocked, investmentsUnlocked, numInvestmentsUnlocked;

    private string name;

	public Player() {
        network = new MapHaggleScreen.MyList<NetworkCard>();
        creditors = new MapHaggleScreen.MyList<NetworkCard>();
        investments = new MapHaggleScreen.MyList<NetworkCard>();
        calenderInvestments = new MapHaggleScreen.MyList<NetworkCard>();
        eventMoney = 0.0f;
        wealthSnapshots = new int[19];
        monthWealth = new float[18*12];
        wealthSnapshots[0] = wealth;
    }

    public MapHaggleScreen.MyList<NetworkCard> Investments { get { return investments; } }
    public MapHaggleScreen.MyList<NetworkCard> CalenderInvestments { get { return calenderInvestments; } }
    public MapHaggleScreen.MyList<NetworkCard> Network { get { return network; } }
    public MapHaggleScreen.MyList<NetworkCard> Creditors { get { return creditors; } }

    public Difficulty GetDifficulty { get { return difficulty; } }
    public void SetDifficulty(Difficulty diff) {
    	difficulty = diff;
    }

    public int Wealth { get { return wealth; } }

    public int[] WealthSnapshots { get { return wealthSnapshots; } }

    /// <summary>
    /// Each type's income is taxed at its base rate plus its current level, as a percentage; for
    /// example, 10000 at 10+5 gives 1500.
    /// </summary>
    public int IncomeTax {
        get {
            int newIncomeTax = 0;
            
            for (int i = 0; i < totalIncome.Length; i++) {
                newIncomeTax += Mathf.RoundToInt(totalIncome[i] * ((MapHaggleScreen.INCOME_TAX_BASE[i] + currentIncomeTax[i])*0.01f));            
            }

            return newIncomeTax;
        }
    }

    /// <summary>
    /// Negative amounts are ignored, so income never decreases here.
    /// </summary>
    public void IncreaseIncome(int type, int income) { 
    	if (income < 0) { return; }
    	totalIncome[type] += income;
    }

    public void ResetIncome() {
    	for (int i = 0; i < totalIncome.Length; i++) { totalIncome[i] = 0; }
    }

    public int[] CurrentIncomeTax { get { return currentIncomeTax; } }

    /// <summary>
    /// Recomputes the levels from the running totals; IncomeTax reads these levels, so call this
    /// first.
    /// </summary>
    public void UpdateIncomeTax() {
    	for (int i = 0; i < currentIncomeTax.Length; i++) {
            currentIncomeTax[i] = MapHaggleScreen.CalcIncomeTaxLevel(i, totalIncome[i]);
        }
    }

    public float Debt { get { return debt; } }

    public float EventMoney { get { return eventMoney; } }
    public float[] MonthWealth { get { return monthWealth; } }

    public void ResetEventMoney() { 
        eventMoney = 0.0f;
    }
    public void AddEventMoney(float amount) { eventMoney += amount; }

    public void SaveMonthWealth(float monthTotalWealth) {
        // Tick 1 writes index 0, so this needs TickCount of at least 1.
        int month = GameManager.Instance.TickCount-1;
        monthWealth[month] = monthTotalWealth;
    }

    public int TotalWealth { get { return totalWealth; } }
    public int HighestSnapshot { get { return highestSnapshot; } }
    public int RoundedHighestSnapshot { get { return roundedHighestSnapshot; } }
    /// <summary>
    /// Uses the cached totalWealth, so it can be stale until UpdateTotalWealth runs.
    /// </summary>
    public int MoneyInvested { get { return totalWealth - wealth; } }

    public int ExpectedProfit { get { return expectedProfit; } }

    public int Unlocked { get { return unlocked; } }

    public int InvestmentsUnlocked { get { return investmentsUnlocked; } }
    /// <summary>
    /// Lists every unlocked bit among 0..26 as a name followed by "; ", or an empty string if none
    /// are set; it needs GOOD_NAMES to be initialized.
    /// </summary>
    public string InvestmentsUnlockedString {
        get {
            string names = string.Empty;
            int position = 0, value = 1;
        
            while (position < 27) {
                if ((value&investmentsUnlocked) == value) {
                    names += NetworkCard.GOOD_NAMES[position/9][position%9] + "; ";
                }
                position += 1;
                value <<= 1;
            }

            return names;
        } 
    }

    public bool InvestmentUnlocked(int colour, int good) {
        // Bit colour*9+good; for example, colour 1, good 2 is bit 11.
        int mask = (1<<(colour*9+good));
        return (mask&investmentsUnlocked) == mask;
    }

    public void UnlockInvestment(int colour, int good) {
        investmentsUnlocked |= (1<<(colour*9+good));
        UpdateNumUnlocked();
    }

    /// <summary>
    /// Counts the set bits among the low 27 of investmentsUnlocked.
    /// </summary>
    private void UpdateNumUnlocked() {
        numInvestmentsUnlocked = 0;
        int position = 0, value = 1;
        while (position < 27) {
            if ((value&investmentsUnlocked) == value) {
                numInvestmentsUnlocked++;
            }
            position++;
            value <<= 1;
        }
    }

    public int NumInvestmentsUnlocked { get { return numInvestmentsUnlocked; } }

    public string Name { get { return name; } }

    /// <summary>
    /// Stops the red flashing only when wealth crosses from below zero to zero or above; -100 + 150
    /// = 50 stops it. Returns the new wealth.
    /// </summary>
    public int EditWealth(int increase) {
        if (wealth < 0 && wealth + increase >= 0) {
            ScreenManager.Instance.GetScreen<MapHaggleScreen>().StopRedFlashing();
        }

        return wealth += increase;
    }

    public void SetName(string newName) {
    	name = newName;
    }

    /// <summary>
    /// Status upgrades use three bits per category, at category*3+upgrade.
    /// </summary>
    public void Unlock(int category, int upgrade) {
        int mask = (1 << (category*3 + upgrade));

        unlocked |= mask;
    }

    public void Lock(int category, int upgrade) {
        int mask = (1 << (category*3 + upgrade));

        unlocked &= ~mask;
    }

    /// <summary>
    /// Returns the highest set upgrade index in the category, or -1 if none is set; with bits 3 and
    /// 4 set, category 1 returns 1.
    /// </summary>
    public int StatusEquiped(int category) {
        int equiped = -1;
        int position = 0, value = (1 << category*3);
        while (position < 3) {
            if ((value&unlocked) == value) { equiped = position; }
            position += 1;
            value <<= 1;
        }
        return equiped;
    }

    public bool CanEquip(int category, int upgrade) {
        // Checks only the cached totalWealth against the threshold, not whether the upgrade is
        // unlocked.
        return totalWealth >= MapHaggleScreen.STATUS_WEALTH_NEEDED[category][upgrade];
    }

    /// <summary>
    /// Skips cards already listed, then re-sums the debt.
    /// </summary>
    public void AddCreditors(List<NetworkCard> newCreditors) {
        foreach (NetworkCard n in newCreditors) {
            if (!creditors.Contains(n)) {
                creditors.Add(n);
            }
        }
        UpdateDebt();
    }
    public void RemoveCreditors(List<NetworkCard> removeCreditors) {
        foreach (NetworkCard n in removeCreditors) {
            creditors.Remove(n);
        }
        UpdateDebt();
    }

    /// <summary>
    /// Sums each creditor's OfferMoney, which reflects its last UpdateOfferMoney call.
    /// </summary>
    public void UpdateDebt() {
        debt = 0.0f;
        foreach (NetworkCard creditor in creditors) {
            debt += creditor.OfferMoney;
        }
    }

    /// <summary>
    /// Cash, plus ownPay for calendar investments outside colour 2, plus ownPay times the current
    /// stock value for each investment.
    /// </summary>
    public void UpdateTotalWealth() {
        totalWealth = wealth;
        foreach (NetworkCard n in calenderInvestments) {
            if (n.colour == 2) {
                continue; 
            } else {
                totalWealth += n.ownPay;
            }
        }
        foreach (NetworkCard n in investments) {
            totalWealth += n.ownPay*n.CurrentStockValue;
        }
    }

    /// <summary>
    /// Skips colour 2 in the calendar list as UpdateTotalWealth does, but adds every investment's
    /// ExpectedPayOff.
    /// </summary>
    public void UpdateExpectedProfit() {
        expectedProfit = 0;
        foreach (NetworkCard n in calenderInvestments) {
            if (n.colour == 2) {
                continue; 
            }
            expectedProfit += n.ExpectedPayOff;
        }
        foreach (NetworkCard n in investments) {
            expectedProfit += n.ExpectedPayOff;
        }
    }

    public void TakeSnapshot() {
        // Tick 25 writes slot 2; the cached totalWealth is used without refreshing it.
        int slot = GameManager.Instance.TickCount/12;

        wealthSnapshots[slot] = totalWealth;
    }

    public void EndSnapshot() {
        UpdateTotalWealth();

        // Writes one slot ahead, so the final value sits after the current year's slot.
        int slot = GameManager.Instance.TickCount/12 + 1;

        wealthSnapshots[slot] = totalWealth;

        CalcHighestSnapshot();
    }

    public void CalcHighestSnapshot() {
        highestSnapshot = 0;
        // Scans slots 0 through TickCount/12.
        for (int i = 0; i < GameManager.Instance.TickCount/12 + 1; i++) {
            if (wealthSnapshots[i] > highestSnapshot) { highestSnapshot = wealthSnapshots[i]; }
        }
        // Rounds the larger of the highest snapshot and the current total up to the next thousand;
        // for example, 12345 becomes 13000.
        roundedHighestSnapshot = Mathf.CeilToInt(((highestSnapshot>totalWealth)?highestSnapshot:totalWealth)*0.001f)*1000;
    }

    /// <summary>
    /// The lists must be rebuilt before the totals and creditors are computed from them, and
    /// UpdateDebt comes last because it sums the creditors.
    /// </summary>
    public void Load() {
        wealth = PlayerPrefs.GetInt("wealth");
        unlocked = PlayerPrefs.GetInt("unlocked");
        SetNetwork(PlayerPrefs.GetInt("network"));
        SetInvestments(PlayerPrefs.GetInt("investments"));
        SetCalInvestments(PlayerPrefs.GetInt("calinvestments"));
        name = PlayerPrefs.GetString("name");
        investmentsUnlocked = PlayerPrefs.GetInt("investUnlocked");
        difficulty = (Difficulty)PlayerPrefs.GetInt("difficulty");
        UpdateNumUnlocked();
        UpdateTotalWealth();
        UpdateExpectedProfit();
        LoadCreditors();
        LoadSnapshots();
        UpdateDebt();
    }

    /// <summary>
    /// Reads every yearly slot and every month, unlike SaveSnapshots, which writes one of each.
    /// </summary>
    private void LoadSnapshots() {
        for (int i = 0; i < wealthSnapshots.Length; i++) {
            wealthSnapshots[i] = PlayerPrefs.GetInt("snapshot" + i);
        }
        for (int i = 0; i < monthWealth.Length; i++) {
            monthWealth[i] = PlayerPrefs.GetFloat("wealth" + i);
        }
    }

    /// <summary>
    /// Scans 32 bits, while investments and calendar investments scan 27.
    /// </summary>
    private void SetNetwork(int net) {
        int position = 0, value = 1;
        while (position < 32) {
            if ((value&net) == value) {
                network.Add(GameManager.Instance.GameCards[position]);
            }
            position += 1;
            value <<= 1;
        }
    }

    private void SetInvestments(int inv) {
        int position = 0, value = 1;
        while (position < 27) {
            if ((value&inv) == value) {
                investments.Add(GameManager.Instance.GameCards[position]);
            }
            position += 1;
            value <<= 1;
        }
    }

    private void SetCalInvestments(int cal) {
        int position = 0, value = 1;
        while (position < 27) {
            if ((value&cal) == value) {
                calenderInvestments.Add(GameManager.Instance.GameCards[position]);
            }
            position += 1;
            value <<= 1;
        }
    }

    private void LoadCreditors() {
        foreach (NetworkCard n in calenderInvestments) {
            // AddCreditors skips a loaner that two investments share, so it is counted once.
            AddCreditors(n.loaners);
        }
    }

    public void Save() {
    	PlayerPrefs.SetInt("wealth", wealth);
    	PlayerPrefs.SetInt("unlocked", unlocked);
    	PlayerPrefs.SetInt("network", GetNetwork());
    	PlayerPrefs.SetInt("investments", GetInvestments());
    	PlayerPrefs.SetInt("calinvestments", GetCalInvestments());
        PlayerPrefs.SetString("name", name);
        PlayerPrefs.SetInt("investUnlocked", investmentsUnlocked);
        PlayerPrefs.SetInt("difficulty", (int)difficulty);
        PlayerPrefs.SetInt("totalWealth", totalWealth);
        SaveSnapshots();
    }

    /// <summary>
    /// Writes only this year's snapshot and last month's wealth; the month is skipped at tick 0.
    /// </summary>
    private void SaveSnapshots() {
        int cur = GameManager.Instance.TickCount/12;
        PlayerPrefs.SetInt("snapshot" + cur, wealthSnapshots[cur]);
        cur = GameManager.Instance.TickCount-1;

        if (cur < 0) { return; }
        PlayerPrefs.SetFloat("wealth" + cur, monthWealth[cur]);
    }

    /// <summary>
    /// Each card sets bit colour*9+good, which is the inverse of SetNetwork.
    /// </summary>
    private int GetNetwork() {
        int net = 0;
        foreach (NetworkCard n in network) {
            net |= (1 << (n.colour*9 + n.good));
        }
        return net;
    }

    private int GetInvestments() {
        int inv = 0;
        foreach (NetworkCard n in investments) {
            inv |= (1 << (n.colour*9 + n.good));
        }
        return inv;
    }

    private int GetCalInvestments() {
        int cal = 0;
        foreach (NetworkCard n in calenderInvestments) {
            cal |= (1 << (n.colour*9 + n.good));
        }
        return cal;
    }
}
