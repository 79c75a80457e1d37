/*
 * Tracks progress through a numbered tutorial whose step texts come from LanguageManager. A
 * resource file split into blank-line-separated blocks only fixes how many steps there are.
 * Activate resets the step index, each read of CurrentTutorial advances it, and EndTutorial
 * switches the tutorial off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class TutorialManager : MonoBehaviour {
	
	private static TutorialManager instance;
	
	private bool active;
	private int currentTutorial;
	
	private List<string> tutorialTexts;
	
	void Awake(){
		instance = this;
		
		tutorialTexts = new List<string>();
		LoadTutorialText();
		
		currentTutorial = -1;
		active = false;
	}
	
	public static TutorialManager Instance {
		get {
			return instance;
		}
	}
	
	public bool IsActive {
		get {
			return currentTutorial < tutorialTexts.Count && active;
		}
	}
	
	public int TutorialIndex {
		get { return currentTutorial; }
	}
	
	public string CurrentTutorial {
		get {
			// Each read pre-increments the index, so the first read after Activate fetches
			// Tutorial0 and reading twice skips a step; when inactive it returns null without
			// advancing.
			return !active ? null : LanguageManager.Instance.GetValue("tutorial", "Tutorial" + (++currentTutorial));
		}
	}
	
	public void Activate(){
		currentTutorial = -1;
		active = true;
	}
	
	public string GetCashFlowTutorial(){
		return LanguageManager.Instance.GetValue("tutorial", "Cashflow");
	}
	
	public string GetInvestmentsTutorial(){
		return LanguageManager.Instance.GetValue("tutorial", "Investeringen");
	}
	
	public string GetNetworkTutorial(){
		return LanguageManager.Instance.GetValue("tutorial", "Crediteuren");
	}
	
	public string GetStatusTutorial(){
		return LanguageManager.Instance.GetValue("tutorial", "Status");
	}
	
	public string GetCustomiseTutorial(){
		return LanguageManager.Instance.GetValue("tutorial", "Unlockables");
	}
	
	public void EndTutorial(){
		active = false;
	}
	
	private void LoadTutorialText(){
		TextAsset textAsset = (TextAsset)Resources.Load("Prototype_v3/tutorial");
		
		using(StringReader stringReader = new StringReader(textAsset.text)){
			string line;
			
			string block = string.Empty;
			while((line = stringReader.ReadLine()) != null){
				// A blank line closes a block, so two blank lines in a row add an empty block;
				// lines a, b, blank, c give the blocks a+b and c, with each line ending in a
				// newline.
				if(String.IsNullOrEmpty(line)){
					tutorialTexts.Add(block);
					block = string.Empty;
				} else {
					block += line + "\n";
				}
			}
			
			if(!String.IsNullOrEmpty(block)){
				tutorialTexts.Add(block);
			}
		}
	}
}
