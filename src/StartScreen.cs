/*
 * Runs the title screen: a splash sequence of two logos, then the menu with continue and new-game
 * buttons, a name popup, a difficulty picker and a language flag. Render draws whichever stage the
 * flags select, and Update handles its input. Choosing a difficulty or continuing sets a counter
 * that Update advances once per frame before asking ScreenManager for the map screen. Activate
 * rebuilds the widgets each time the screen is entered, and Leave drops some of them again.
 */
using UnityEngine;
using System;

public class StartScreen : BaseScreen {
	
	private const int NUM_LOGOS = 2;
	private const float LOGO_TIME = 2f;
	
	private Background background;
	
	private GUIWrapper logo;
	private GUIWrapper continueButton, newButton;
	
	private GUIWrapper accept, deny;
	private GUIWrapper nameBox, namePopup;
	
	private GUIWrapper difficultyBox;
	private GUIWrapper[] difficultyButtons;
	
	private GUIWrapper difficultyBanner;	
	
	private GUIWrapper flagEnglish, flagDutch;
	
	private Label enterNameText;
	
	private bool enterName = false;
	private bool canContinue;
	
	/// <summary>
	/// The name field starts with the operating system's user name and is edited in Render through
	/// GUI.TextField.
	/// </summary>
	private string name = Environment.UserName;
	
	/// <summary>
	/// Both counters go 0 when idle, 1 on the click and 2 on the next Update; on the Update after
	/// that the screen switch starts, leaving frames in between for Render to draw the dimmed
	/// screen.
	/// </summary>
	private byte willLoad = 0;
	private byte willContinue = 0;
	
	private Texture2D[] logos;
	
	private float logoTimer = 0f;
	/// <summary>
	/// Set only here and never back to true, and ScreenManager caches the screen object, so the
	/// logos play once per run; a later Activate starts the music itself instead.
	/// </summary>
	private bool displayLogos = true;
	
	private bool displayDifficulty = false;
	
	private GUIStyle textfieldStyle;
	
	public override void Activate(){
		background = new Background();
		
		Label continueLabel = new Label("Verder_met_spel", 39);
		continueLabel.Font = "Cafeteria-Bold";
		continueLabel.Colour = new Color32(051, 029, 006, 255);
		continueLabel.alignment = Alignment.TopCentre;
		continueButton = new GUIWrapper(GUIType.Button, "button_groot.png", continueLabel);
		continueButton.Position = new Vector2(546f, 534f);
		continueLabel.Position = new Vector2(670f, 540f);
		
		Label newLabel = new Label("Nieuw_spel", 39);
		newLabel.Font = "Cafeteria-Bold";
		newLabel.Colour = new Color32(051, 029, 006, 255);
		newLabel.alignment = Alignment.TopCentre;
		newButton = new GUIWrapper(GUIType.Button, "button_groot.png", newLabel);
		newButton.Position = new Vector2(175f, 534f);
		newLabel.Position = new Vector2(301f, 540f);
		
		nameBox = new GUIWrapper("tekstveld_groot.png");
		nameBox.Position = new Vector2(315f, 306f);
		namePopup = new GUIWrapper("name_popup.png");
		namePopup.Position = new Vector2(294f, 170f);
		
		accept = new GUIWrapper(GUIType.Button, "button_ja.png", null);
		accept.Position = new Vector2(555f, 378f);
		deny = new GUIWrapper(GUIType.Button, "button_nee.png", null);
		deny.Position = new Vector2(315f, 378f);
		
		difficultyBox = new GUIWrapper("name_popup.png");
		difficultyBox.Position = new Vector2(295f, 134f);
		difficultyButtons = new GUIWrapper[Enum.GetNames(typeof(Difficulty)).Length];
		float difficultyY = Screen.MID_SCREEN.y + 15f;
		for(int i=0; i<difficultyButtons.Length; ++i){
			// The loop index becomes the enum value, so button i stands for the Difficulty
			// declared i-th.
			Label buttonLabel = new Label(((Difficulty)i).ToString(), 32);
			buttonLabel.Font = "Cafeteria-Regular";
			buttonLabel.alignment = Alignment.TopCentre;
			buttonLabel.Colour = Screen.COLOUR_DARK;
			difficultyButtons[i] = new GUIWrapper(GUIType.Button, "button_groot.png", buttonLabel);
			
			// For n buttons of height h the stack is n·h plus 8 px between each pair, centred 35
			// px above the vertical middle; with three buttons the stack is 3h + 16 tall and
			// button i sits at its top plus (h + 8)·i.
			float totalDifficultyHeight = difficultyButtons[i].size.y * difficultyButtons.Length + 8 * (difficultyButtons.Length - 1);
			float difficultyStart = difficultyY - 50f - totalDifficultyHeight * .5f;
			
			difficultyButtons[i].Position = new Vector2(Screen.MID_SCREEN.x - difficultyButtons[i].size.x * .5f, difficultyStart + (difficultyButtons[i].size.y + 8) * i);
			buttonLabel.Position = new Vector2(Screen.MID_SCREEN.x, difficultyButtons[i].Position.y + 10f);
		}
		
		difficultyBanner = new GUIWrapper("banner_medium.png");
		difficultyBanner.Position = new Vector2(310, 100);
		
		Label difficultyBannerLabel = new Label("Difficulty", 36);
		difficultyBannerLabel.Font = "Cafeteria-Regular";
		difficultyBannerLabel.alignment = Alignment.TopCentre;
		difficultyBannerLabel.Colour = new Color32(255, 204, 000, 255);
		difficultyBannerLabel.Position = new Vector2(480, 104);
		difficultyBanner.label = difficultyBannerLabel;
		
		// Both flags share the bottom-left spot 10 px from the edges; Render shows only one of
		// them, chosen by the current language.
		flagDutch = new GUIWrapper(GUIType.Button, new Vector2(10, Screen.SCREEN_SIZE.y - 79f), "button_taal_nl.png", null);
		flagDutch.AnchorFlag = AnchorPointFlag.Left | AnchorPointFlag.Bottom;
		flagDutch.ScaleMode = ScaleMode.WidthFactor;
		flagDutch.Position = new Vector2(10, Screen.SCREEN_SIZE.y - flagDutch.size.y - 10);
		
        flagEnglish = new GUIWrapper(GUIType.Button, new Vector2(10, Screen.SCREEN_SIZE.y - 79f), "button_taal_uk.png", null);
        flagEnglish.AnchorFlag = flagDutch.AnchorFlag;
        flagEnglish.ScaleMode = flagDutch.ScaleMode;
        flagEnglish.Position = flagDutch.Position;
        
        enterNameText = new Label("Vul_je_naam", 39);
        enterNameText.Font = "Cafeteria-Regular";
        enterNameText.Colour = new Color32(255, 255, 153, 255);
        enterNameText.Position = new Vector2(322f, 198f);
        
        textfieldStyle = new GUIStyle();
        textfieldStyle.font = Resources.Load<Font>(String.Format("Fonts/{0}", "Cafeteria-Regular"));
        textfieldStyle.fontSize = 32;
        textfieldStyle.normal.textColor = textfieldStyle.active.textColor = new Color32(051, 029, 006, 255);
        
		logo = new GUIWrapper(String.Format("titel_{0}.png", LanguageManager.Instance.language == "en" ? "en" : "nl"));
		
		logo.Position = new Vector2(Screen.MID_SCREEN.x - logo.size.x * 0.5f, Screen.MID_SCREEN.y - 231);
		
		logoTimer = 0f;
		
		logos = new Texture2D[NUM_LOGOS];
		for(int i=0; i<logos.Length; ++i){
			logos[i] = Resources.Load<Texture2D>(String.Format("Prototype_v3/logo_{0}", i));
		}
		
		willLoad = 0;
		willContinue = 0;
		
		enterName = false;
		displayDifficulty = false;
		
		// Continue is offered only when a saved name exists and no completed key is stored.
		canContinue = PlayerPrefs.HasKey("name") && !PlayerPrefs.HasKey("completed");
		
		if(!displayLogos){
        	SoundManager.Instance.PlayMusic("background_1", 2f);
        }
	}
	
	private void DrawDifficulty(){
		difficultyBox.Render();
		
		difficultyBanner.Render();
		
		foreach(GUIWrapper difficultyButton in difficultyButtons){
			difficultyButton.Render();
		}
	}
	
	public override void Render(){
		
		if(displayLogos){
			
			// Each logo gets LOGO_TIME seconds: it fades in over the first 0.5 s, holds, and fades
			// out over the last 0.5 s; at logoTimer 2.25 the index is 1 and the alpha 0.5.
			int logoIndex = (int)(logoTimer / LOGO_TIME);
			float logoFade = Mathf.Repeat(logoTimer, LOGO_TIME);
			
			Color fadeColor;
			
			if(logoFade < .5f){
				fadeColor = new Color(1, 1, 1, logoFade * 2);
			} else if(logoFade > 1.5f){
				fadeColor = new Color(1, 1, 1, 1f - (logoFade - 1.5f) * 2);
			} else {
				fadeColor = Color.white;
			}
			GUI.color = fadeColor;
			
			Matrix4x4 defaultMatrix = GUI.matrix;
			
			GUI.matrix = Matrix4x4.identity;
			// The logo is laid out in unscaled coordinates, then scaled by the larger of the width
			// and height factors around the centre of the absolute screen size, so it keeps its
			// aspect ratio.
			float scaleFactor = Mathf.Max(Screen.WIDTH_FACTOR, Screen.HEIGHT_FACTOR);
			GUIUtility.ScaleAroundPivot(new Vector2(scaleFactor, scaleFactor), new Vector2(Screen.ABSOLUTE_WIDTH * .5f, Screen.ABSOLUTE_HEIGHT * .5f));
			GUI.DrawTexture(new Rect(Screen.ABSOLUTE_WIDTH * 0.5f - logos[logoIndex].width * 0.5f, Screen.ABSOLUTE_HEIGHT * 0.5f - logos[logoIndex].height * 0.5f, logos[logoIndex].width, logos[logoIndex].height), logos[logoIndex]);
			
			GUI.matrix = defaultMatrix;
			GUI.color = Color.white;
			
			return;
		}
		Color defaultColor = GUI.color;
		// Any open popup or pending load dims the menu behind it. The popups below reset the
		// colour to white so they stay bright, but while a load is pending the difficulty box
		// stays dimmed too.
		if(enterName || displayDifficulty || willLoad > 0 || willContinue > 0){
			GUI.color *= Color.grey;
		}
		background.Render();
		
		logo.Render();
		
		if(canContinue){
			continueButton.Render();
		}
		newButton.Render();
		
		// Only nl-NL shows the English flag; any other language shows the Dutch one.
		if(LanguageManager.Instance.language == "nl-NL"){
			 flagEnglish.Render();
		} else {
			flagDutch.Render();
		}
		
		if(enterName){
            GUI.color = Color.white;
            
			namePopup.Render();
			nameBox.Render();
			
			name = GUI.TextField(new Rect(330f, 315f, 320f, 70f), name, textfieldStyle);
			
			enterNameText.Render();
			
			accept.Render();
			deny.Render();
		}
        
        if(displayDifficulty){
            if(willLoad == 0 && willContinue == 0){
                GUI.color = Color.white;
            }
            DrawDifficulty();
        }
		
		GUI.matrix = Screen.DEFAULT_MATRIX;
		GUI.color = defaultColor;
	}
	
	public override void Update(){
		
		if(displayLogos){
			// The step is capped at 0.1 s so one long frame cannot skip most of a logo.
			logoTimer += Mathf.Min(Time.deltaTime, 0.1f);
			if(logoTimer > NUM_LOGOS * LOGO_TIME){
				displayLogos = false;
				
				logoTimer = 0f;
				
				SoundManager.Instance.PlayMusic("background_1", 2f);
			}
			
			return;
		}
        
        logoTimer = Mathf.Clamp01(logoTimer + Time.deltaTime * 2f);
		
        // GetScreen returns the same cached object that EnterScreen activates, so InitNewGame runs
        // on that screen right after its Activate.
        if(willLoad == 2){
        	ScreenManager.Instance.EnterScreen<MapHaggleScreen>(ScreenManager.Instance.GetScreen<MapHaggleScreen>().InitNewGame);
            return;
		} else if(willLoad == 1){
			++willLoad;
		} else if(willContinue == 1){
			++willContinue;
		} else if(willContinue == 2){
			GameManager.Instance.Init();
			ScreenManager.Instance.EnterScreen<MapHaggleScreen>(GameManager.Instance.LoadGame);
			return;
		}
		
		if(enterName){
			// An empty name keeps the popup open.
			if(accept.PressedScaled(2f, 1.6f) && !String.IsNullOrEmpty(name)){
				SoundManager.Instance.PlaySound("interface_click");
				
				enterName = false;
				displayDifficulty = true;
			} else if(deny.PressedScaled(2f, 1.6f)){
				SoundManager.Instance.PlaySound("interface_click");
				
				enterName = false;
			}
			// The returns keep the menu buttons and flags from reacting while a popup is open.
			return;
		} else if(displayDifficulty){
			for(int i=0; i<difficultyButtons.Length; ++i){
				if(difficultyButtons[i].Pressed){
					SoundManager.Instance.PlaySound("interface_click");
					
					// Init runs before the chosen name and difficulty are set on Player.
					GameManager.Instance.Init();
					GameManager.Instance.Player.SetName(name);
					GameManager.Instance.Player.SetDifficulty((Difficulty)i);
					++willLoad;
					break;
				}
			}
			return;
		}
		
		if(newButton.PressedScaled(1f, 2f)){
			SoundManager.Instance.PlaySound("interface_click");
			
			enterName = true;
		} else if(canContinue && continueButton.PressedScaled(1f, 2f)){
			SoundManager.Instance.PlaySound("interface_click");
			
			++willContinue;
		}
		
		// The two branches differ only in the target language; with a language other than nl-NL or
		// en, neither flag reacts here.
		if(LanguageManager.Instance.language == "nl-NL"){
			if(flagEnglish.PressedScaled(1.5f, 1.5f)){
				LanguageManager.Instance.ChangeLanguage("en");
				
				NetworkCard.InitGoodNames();
				GameManager.Instance.InitMonthNames();
				
				// The title image and every label text are set again after ChangeLanguage,
				// together with the good and month name setup.
				logo = new GUIWrapper(String.Format("titel_{0}.png", LanguageManager.Instance.language == "en" ? "en" : "nl"));
				
				logo.Position = new Vector2(Screen.MID_SCREEN.x - logo.size.x * 0.5f, Screen.MID_SCREEN.y - 231);
        		
        		continueButton.label.Text = "Verder_met_spel";
				
				newButton.label.Text = "Nieuw_spel";
				
				enterNameText.Text = "Vul_je_naam";
				
				difficultyBanner.label.Text = "Difficulty";
				
				for(int i=0; i<difficultyButtons.Length; ++i){
					difficultyButtons[i].label.Text = ((Difficulty)i).ToString();
				}
			}
		} else if(LanguageManager.Instance.language == "en"){
			if(flagDutch.PressedScaled(1.5f, 1.5f)){
				LanguageManager.Instance.ChangeLanguage("nl-NL");
				
				NetworkCard.InitGoodNames();
				GameManager.Instance.InitMonthNames();
				
				logo = new GUIWrapper(String.Format("titel_{0}.png", LanguageManager.Instance.language == "en" ? "en" : "nl"));
				
				logo.Position = new Vector2(Screen.MID_SCREEN.x - logo.size.x * 0.5f, Screen.MID_SCREEN.y - 231);
        		
        		continueButton.label.Text = "Verder_met_spel";
				
				newButton.label.Text = "Nieuw_spel";
				
				enterNameText.Text = "Vul_je_naam";
				
				difficultyBanner.label.Text = "Difficulty";
				
				for(int i=0; i<difficultyButtons.Length; ++i){
					difficultyButtons[i].label.Text = ((Difficulty)i).ToString();
				}
			}
		}
	}
	
	public override void Leave(){
		// Activate recreates these widgets, so the screen must be activated again before Render or
		// Update run.
		background = null;
		continueButton = newButton = null;
		
		accept = deny = null;
		nameBox = namePopup = null;
		
		return;
	}
}
