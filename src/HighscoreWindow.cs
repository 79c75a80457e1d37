/*
 * Draws a highscore screen that lists up to five names and scores for one difficulty, with one
 * button per difficulty to switch lists. The constructor lays out fixed labels and requests the
 * list for the player's saved difficulty. Each reply arrives later through HighscoreCallback,
 * which rebuilds the rows that Render draws. Update is polled by the caller and reports whether
 * the window should close.
 */
using UnityEngine;

class HighscoreWindow
{
	private HighscorePlayer[] highscorePlayers;
	
	private GUIWrapper background;
	private GUIWrapper banner;
	private GUIWrapper[] difficultyButtons;
	
	private Label positionLabel;
	private Label nameLabel;
	private Label scoreLabel;
	
	private Label playerNameLabel;
	private Label playerScoreLabel;
	
	private Difficulty playerDifficulty;
	private Difficulty currentDifficulty;
	
	public HighscoreWindow()
	{
		background = new GUIWrapper("background_scherm_algemeen.png");
		background.Position = new Vector2(209,126);
		
		banner = new GUIWrapper("banner_medium.png");
		banner.Position = new Vector2(310,100);
		
		Label bannerLabel = new Label(string.Empty,36);
		bannerLabel.Font = Label.TITLE_FONT;
		bannerLabel.alignment = Alignment.TopCentre;
		bannerLabel.Colour = new Color32(255,204,0,255);
		bannerLabel.Position = new Vector2(480,105);
		bannerLabel.TextAbs = "HIGHSCORES";
		banner.label = bannerLabel;
		
		// The cast (Difficulty)i ties button index i to enum value i, so the buttons match the
		// enum only while its values run consecutively from zero.
		difficultyButtons = new GUIWrapper[System.Enum.GetNames(typeof(Difficulty)).Length];
		for(int i = 0; i != difficultyButtons.Length; ++i)
		{
			difficultyButtons[i] = new GUIWrapper(GUIType.Button,"button_medium.png",null);
			// Buttons sit 187 units apart: index 2 lands at x = 210 + 374 = 584.
			difficultyButtons[i].Position = new Vector2(210 + 187f * i,483);
			
			Label diffLabel = new Label(((Difficulty)i).ToString(),32);
			diffLabel.alignment = Alignment.TopCentre;
			diffLabel.Font = Label.TITLE_FONT;
			diffLabel.Colour = new Color32(0,0,0,255);
			// The label's x is the button's horizontal centre, which suits its TopCentre
			// alignment.
			diffLabel.Position = new Vector2(difficultyButtons[i].Position.x + difficultyButtons[i].size.x * 0.5f, 492);
			difficultyButtons[i].label = diffLabel;
		}
		
		positionLabel = new Label("Positie",21);
		positionLabel.alignment = Alignment.TopRight;
		positionLabel.Font = Label.TITLE_FONT;
		positionLabel.Colour = new Color32(255,204,0,255);
		positionLabel.Position = new Vector2(326,173);
		
		nameLabel = new Label(string.Empty,21);
		nameLabel.alignment = Alignment.TopLeft;
		nameLabel.Font = Label.TITLE_FONT;
		nameLabel.Colour = new Color32(255,204,0,255);
		nameLabel.Position = new Vector2(378,173);
		nameLabel.TextAbs = LanguageManager.Instance.GetValue("onscreen","Naam").Replace(":",string.Empty);
		
		scoreLabel = new Label("Vermogen",21);
		scoreLabel.alignment = Alignment.TopRight;
		scoreLabel.Font = Label.TITLE_FONT;
		scoreLabel.Colour = new Color32(255,204,0,255);
		scoreLabel.Position = new Vector2(680,173);
		
		playerNameLabel = new Label(string.Empty,21);
		playerNameLabel.alignment = Alignment.TopLeft;
		playerNameLabel.Font = Label.TITLE_FONT;
		playerNameLabel.Colour = new Color32(255,204,0,255);
		playerNameLabel.Position = new Vector2(378,401);
		playerNameLabel.TextAbs = PlayerPrefs.GetString("name");
		
		playerScoreLabel = new Label(string.Empty,21);
		playerScoreLabel.alignment = Alignment.TopRight;
		playerScoreLabel.Font = Label.TITLE_FONT;
		playerScoreLabel.Colour = new Color32(255,204,0,255);
		playerScoreLabel.Position = new Vector2(680,401);
		// Shows the letter f, then the saved wealth, then ",-": 1200 becomes f1200,-.
		playerScoreLabel.TextAbs = string.Format("f{0},-",PlayerPrefs.GetInt("totalWealth"));
		
		// Both start equal, so the player's own row shows until another difficulty is chosen.
		currentDifficulty = playerDifficulty = (Difficulty)PlayerPrefs.GetInt("difficulty");
		
		Highscore.Instance.GetHighscores((int)currentDifficulty,5,HighscoreCallback);
	}

	void HighscoreCallback(string result)
	{
		// A fresh array replaces the old one, so rows from a previous list disappear even when
		// fewer rows come back.
		highscorePlayers = new HighscorePlayer[5];
		
		// The reply holds records separated by character code 3, and each record holds a name and
		// a score separated by code 2. Empty records are dropped.
		string[] players = result.Split(new char[]{(char)3}, System.StringSplitOptions.RemoveEmptyEntries);
		for(int i = 0; i != players.Length; ++i)
		{
			string[] parts = players[i].Split((char)2);
			highscorePlayers[i] = new HighscorePlayer(i,parts[0],parts[1]);
		}
	}
	
	public void Render()
	{
		background.Render();
		banner.Render();
		
		positionLabel.Render();
		nameLabel.Render();
		scoreLabel.Render();
		
		// The player's saved name and score appear only on the list for their saved difficulty.
		if(currentDifficulty == playerDifficulty)
		{
			playerNameLabel.Render();
			playerScoreLabel.Render();
		}
		
		for(int i = 0; i != difficultyButtons.Length; ++i)
		{
			if(i == (int)currentDifficulty)
			{
				// The selected difficulty's button is tinted grey. White is restored after each
				// button so the tint reaches only that one.
				GUI.color = new Color(0.7f,0.7f,0.7f);
			}
			
			difficultyButtons[i].Render();
			
			GUI.color = Color.white;
		}
		
		if(highscorePlayers != null)
		{
			foreach(HighscorePlayer highScorePlayer in highscorePlayers)
			{
				if(highScorePlayer != null)
				{
					highScorePlayer.Render();
				}
			}
		}
	}
	
	/// <summary>
	/// Returns true only when the input is released this frame outside the background. A button
	/// press, a release inside the background, or a frame with no release all return false.
	/// </summary>
	public bool Update()
	{
		bool retVal = true;
		
		for(int i = 0; i != difficultyButtons.Length; ++i)
		{
			if(difficultyButtons[i].Pressed)
			{
				// Pressing the difficulty already shown sends no new request.
				if(i != (int)currentDifficulty)
				{
					currentDifficulty = (Difficulty)i;
					Highscore.Instance.GetHighscores(i,5,HighscoreCallback);
				}
				
				retVal = false;
				// Only the first pressed button counts in a frame.
				break;
			}
		}
		
		if(!InputWrapper.InputUp)
		{
			retVal = false;
		}
		else if(background.lastDrawRect.Contains(InputWrapper.InputPosition))
		{
			retVal = false;
		}
		
		return retVal;
	}
	
	private class HighscorePlayer
	{
		private string name;
		private string score;
		
		Label positionLabel;
		Label nameLabel;
		Label wealthLabel;
		
		public HighscorePlayer(int row, string name, string score)
		{
			this.name = name;
			this.score = score;
			
			positionLabel = new Label(string.Empty,21);
			positionLabel.Font = Label.TITLE_FONT;
			positionLabel.alignment = Alignment.TopRight;
			positionLabel.Colour = new Color32(255,204,0,255);
			// Rows step 34 units down from 214: row 0 sits at 214 and row 4 at 350.
			positionLabel.Position = new Vector2(326,214 + (34 * row));
			// The row index is zero-based; the position shown is one-based.
			positionLabel.TextAbs = (row+1).ToString();
		
			nameLabel = new Label(string.Empty,21);
			nameLabel.Font = Label.TITLE_FONT;
			nameLabel.Colour = new Color32(255,204,0,255);
			nameLabel.Position = new Vector2(378,214 + (34 * row));
			nameLabel.TextAbs = this.name;
			
			wealthLabel = new Label(string.Empty,21);
			wealthLabel.Font = Label.TITLE_FONT;
			wealthLabel.alignment = Alignment.TopRight;
			wealthLabel.Colour = new Color32(255,204,0,255);
			wealthLabel.Position = new Vector2(680,214 + (34 * row));
			wealthLabel.TextAbs = string.Format("f{0},-",this.score);
		}
		
		public void Render()
		{
			positionLabel.Render();
			nameLabel.Render();
			wealthLabel.Render();
		}
	}
}
