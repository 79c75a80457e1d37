/*
 * Keeps one lazily created market of goods in three colour groups of nine goods each. Init fills
 * the groups from an XML resource, and the goods are then advanced each turn and saved or loaded
 * one by one. Init must run before any other method, because the goods array is only allocated
 * there. Group 2 gets a true flag in Init and PassTime, and the worth getters read only from that
 * group.
 */
using UnityEngine;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System;

public class MarketManager
{
		static MarketManager instance;
		/// <summary>
		/// Indexed as goods[colour][good]; null until Init runs.
		/// </summary>
		List<Good>[] goods;
		private MarketManager ()
		{
		}
		
		public static MarketManager Instance {
				get {
						if (instance == null)
								instance = new MarketManager ();
						return instance;
				}
		}

		public float GetProfit (int colour, int good)
		{
				return goods [colour] [good].CurrentProfit + goods [colour] [good].BonusProfit;
		}

		public float GetWorth (int good)
		{
				// Worth is stored scaled by 100, so a currentWorth of 250 is returned as 2.5.
				return goods [2] [good].currentWorth * 0.01f;
		}

		public float GetBonusProfit (int colour, int good)
		{
				return goods [colour] [good].BonusProfit;
		}
		
		public float[] GetHistory (int colour, int good)
		{
				return goods [colour] [good].history;
		}
		
		public float[] GetWorthHistory (int good)
		{
				return goods [2] [good].worthHistory;
		}

		public float GetHighestHistory (int colour, int good)
		{
				// Values within 0.01 of zero fall back to 20, so 0.005 returns 20 while -3 returns
				// -3.
				return Mathf.Abs (goods [colour] [good].highestHistory) > 0.01f ? goods [colour] [good].highestHistory : 20;
		}

		public float GetHighestWorth (int good)
		{
				return goods [2] [good].highestWorth;
		}

		public int GetTime (int colour, int good)
		{
				return goods [colour] [good].time;
		}

		public float GetIncomeTax (int colour, int good)
		{
				return goods [colour] [good].currentIncomeTax;
		}

		public float GetInsurance (int colour, int good)
		{
				return goods [colour] [good].currentInsurance;
		}

		public void Init ()
		{
				this.goods = new List<Good>[3];
				for (int i = 0; i < goods.Length; i++) {
						goods [i] = new List<Good> ();
						for (int j = 0; j < 9; j++) {
								goods [i].Add (new Good ());
						}
				}
				// This runs after all 27 goods exist, because it writes into them, and before
				// g.Init, so Init sees the loaded milestones and times.
				LoadXmlMarket ();
				for (int i = 0; i < goods.Length; i++) {
						foreach (Good g in goods[i]) {
								g.Init (i == 2);
						}
				}
		}

		void LoadXmlMarket ()
		{
				TextAsset file = (TextAsset)Resources.Load ("rendement_v1");
				XmlDocument doc = new XmlDocument ();

				try {
						doc.Load (new StringReader (file.text));	
						// Only the first months element is read, and its children are either month
						// milestone rows or good rows carrying a time.
						XmlNodeList dataset = doc.GetElementsByTagName ("months");
						int milestoneIndex = 0, 
						oldGood = 0, 
						oldColour = 0;
						for (int i = 0; i < dataset [0].ChildNodes.Count; i++) {
								XmlAttributeCollection atts = dataset [0].ChildNodes [i].Attributes;
								if (dataset [0].ChildNodes [i].Name == "month") {
										int colour = ToInt (atts.GetNamedItem ("colour")),
										good = ToInt (atts.GetNamedItem ("good"));
										// The index restarts only when good or colour rises above
										// the previous row's value. A row that returns to a lower
										// good without raising colour keeps counting from the old
										// index.
										if (good > oldGood || colour > oldColour) {
												milestoneIndex = 0;
										}
										Month milestone = goods [colour] [good].milestones [milestoneIndex];
										milestone.profit = ToInt (atts.GetNamedItem ("profit"));
										milestone.min = ToInt (atts.GetNamedItem ("min"));
										milestone.max = ToInt (atts.GetNamedItem ("max"));
										milestone.worth = ToInt (atts.GetNamedItem ("worth"));
										// Tax and insurance are whole percentages in the file, so
										// a tax of 15 becomes 0.15.
										milestone.incomeTax = ToInt (atts.GetNamedItem ("tax")) * 0.01f;
										milestone.insurance = ToInt (atts.GetNamedItem ("insurance")) * 0.01f;
										oldGood = good;
										oldColour = colour;
										milestoneIndex++;
								} else if (dataset [0].ChildNodes [i].Name == "good") {
										int colour = ToInt (atts.GetNamedItem ("colour")),
										good = ToInt (atts.GetNamedItem ("good"));
										goods [colour] [good].time = ToInt (atts.GetNamedItem ("time"));
								}
						}
				} catch (Exception ex) {
						// An error stops reading at that row, and the rows before it stay loaded.
						Debug.LogError (ex.Message + "\n" + ex.StackTrace);
				}
		}

		int ToInt (XmlNode node)
		{
				return int.Parse (node.InnerText);
		}

		public void ResetBonusProfit (int colour, int good)
		{
				// Colour 3 lies outside the three groups, so it is ignored here.
				if (colour == 3)
						return;
				goods [colour] [good].BonusProfit = 0;
				goods [colour] [good].bonusProfitTime = 0;
		}

		public void EditTime (int colour, int good, int extraTime)
		{
				// Time is floored at 1, so a time of 4 with an extraTime of -10 becomes 1.
				goods [colour] [good].time = Mathf.Max (goods [colour] [good].time + extraTime, 1);
		}

		public void EditProfit (int colour, int good, int extraProfit)
		{
				// This replaces any earlier bonus rather than adding to it, and bonusProfitTime
				// restarts at 6.
				goods [colour] [good].BonusProfit = extraProfit;
				goods [colour] [good].bonusProfitTime = 6;
		}

		public void EditBaseProfit (int colour, int good, int extraBase)
		{
				// Unlike EditProfit, this adds to the existing base profit.
				goods [colour] [good].baseProfit += extraBase;
		}

		public void PassTime ()
		{
				for (int i = 0; i < goods.Length; i++) {
						foreach (Good g in goods[i]) {
								g.UpdateProfit (i == 2);
						}
				}
		}

		public void Load ()
		{

				for (int i = 0; i < goods.Length; i++) {
						for (int j = 0; j < goods[i].Count; j++) {
								// The slot number is colour * 9 + good, so colour 1, good 4 uses
								// slot 13, and Save uses the same numbering.
								goods [i] [j].Load (i * 9 + j);
						}
				}
		}
		
		public void Save ()
		{
				for (int i = 0; i < goods.Length; i++) {
						for (int j = 0; j < goods[i].Count; j++) {
								goods [i] [j].Save (i * 9 + j);
						}
				}
		}
}
