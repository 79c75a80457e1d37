using UnityEngine;

/// <summary>
/// One good of the market: one milestone per game year from rendement_v1, the months an
/// investment in it takes, and this month's rolled profit, share worth (colour 2 only), income tax
/// and insurance. History arrays run oldest first, this month last.
/// </summary>
public class Good
{
	private const int YEARS = 18;

	public Month[] milestones;
	public int time;

	private float profit;
	public int baseProfit;
	public int bonusProfitTime;

	public float[] history = new float[5];
	public float[] worthHistory = new float[4];
	public float highestHistory, highestWorth;

	public float currentWorth;
	public float currentIncomeTax, currentInsurance;

	public Good ()
	{
		milestones = new Month[YEARS];
		for (int i = 0; i < milestones.Length; i++) {
			milestones [i] = new Month ();
		}
	}

	public float CurrentProfit {
		get { return profit + baseProfit; }
	}

	public float BonusProfit { get; set; }

	/// <summary>
	/// The milestone of the current game year, 1594 being 0.
	/// </summary>
	private Month Milestone {
		get { return milestones [Mathf.Clamp (GameManager.Instance.TickCount / 12, 0, milestones.Length - 1)]; }
	}

	/// <summary>
	/// Starts from the first milestone, since a new game's tick is reset only after this runs.
	/// </summary>
	public void Init (bool worth)
	{
		Month start = milestones [0];
		profit = start.profit;
		BonusProfit = 0;
		bonusProfitTime = 0;
		baseProfit = 0;
		Fill (history, CurrentProfit);
		currentWorth = worth ? start.worth : 0;
		Fill (worthHistory, currentWorth);
		currentIncomeTax = start.incomeTax;
		currentInsurance = start.insurance;
		UpdateHighest ();
	}

	/// <summary>
	/// Runs once a month after the tick has advanced: the bonus runs out after its months, and the
	/// profit is rolled between the year's min and max.
	/// </summary>
	public void UpdateProfit (bool worth)
	{
		if (bonusProfitTime > 0 && --bonusProfitTime == 0) {
			BonusProfit = 0;
		}

		Month milestone = Milestone;
		profit = GameManager.random.Next (milestone.min, milestone.max + 1);
		Shift (history, CurrentProfit);
		currentIncomeTax = milestone.incomeTax;
		currentInsurance = milestone.insurance;

		if (worth) {
			currentWorth = milestone.worth;
			Shift (worthHistory, currentWorth);
		}
		UpdateHighest ();
	}

	private static void Fill (float[] values, float value)
	{
		for (int i = 0; i < values.Length; i++) {
			values [i] = value;
		}
	}

	private static void Shift (float[] values, float newest)
	{
		System.Array.Copy (values, 1, values, 0, values.Length - 1);
		values [values.Length - 1] = newest;
	}

	private void UpdateHighest ()
	{
		highestHistory = highestWorth = 0;
		foreach (float h in history) {
			highestHistory = Mathf.Max (highestHistory, Mathf.Abs (h));
		}
		foreach (float w in worthHistory) {
			highestWorth = Mathf.Max (highestWorth, w);
		}
	}

	public void Load (int key)
	{
		string prefix = "market" + key;
		profit = PlayerPrefs.GetFloat (prefix + "profit");
		BonusProfit = PlayerPrefs.GetFloat (prefix + "bonus");
		bonusProfitTime = PlayerPrefs.GetInt (prefix + "bonustime");
		baseProfit = PlayerPrefs.GetInt (prefix + "base");
		time = PlayerPrefs.GetInt (prefix + "time");
		currentWorth = PlayerPrefs.GetFloat (prefix + "worth");
		for (int i = 0; i < history.Length; i++) {
			history [i] = PlayerPrefs.GetFloat (prefix + "history" + i);
		}
		for (int i = 0; i < worthHistory.Length; i++) {
			worthHistory [i] = PlayerPrefs.GetFloat (prefix + "worthhistory" + i);
		}
		currentIncomeTax = Milestone.incomeTax;
		currentInsurance = Milestone.insurance;
		UpdateHighest ();
	}

	public void Save (int key)
	{
		string prefix = "market" + key;
		PlayerPrefs.SetFloat (prefix + "profit", profit);
		PlayerPrefs.SetFloat (prefix + "bonus", BonusProfit);
		PlayerPrefs.SetInt (prefix + "bonustime", bonusProfitTime);
		PlayerPrefs.SetInt (prefix + "base", baseProfit);
		PlayerPrefs.SetInt (prefix + "time", time);
		PlayerPrefs.SetFloat (prefix + "worth", currentWorth);
		for (int i = 0; i < history.Length; i++) {
			PlayerPrefs.SetFloat (prefix + "history" + i, history [i]);
		}
		for (int i = 0; i < worthHistory.Length; i++) {
			PlayerPrefs.SetFloat (prefix + "worthhistory" + i, worthHistory [i]);
		}
	}
}
