/*
 * Shows an advisor speech balloon with a title, wrapped text and a skip button, all anchored to
 * the bottom left. Activate loads the text together with an optional extra index and a money
 * amount. Update, polled while the balloon is active, adds that amount to the player's wealth when
 * skip is pressed and then hides the balloon. PrepareForDraw, Draw and Reset maintain the drawn
 * flag that callers read.
 */
using UnityEngine;

public class Karel
{
	private GUIWrapper visual, button;
	
	private Label counselorTitle, counselorText;
	
	private int displayExtra;
	private bool active;
	
	private bool drawn;
	
	private int moneyEvent;
	
	public Karel()
	{
		visual = new GUIWrapper(GUIType.Texture,new Vector2(-3,394),"adviseur_tekstballon.png",null);
		visual.AnchorFlag = AnchorPointFlag.Left | AnchorPointFlag.Bottom;
		
		button = new GUIWrapper(GUIType.Button,"button_skip_tekst.png",null);
		button.AnchorFlag = visual.AnchorFlag;
		button.Position = new Vector2(799,414);
		
		counselorTitle = new Label("Raadgever",38);
		counselorTitle.Font = Label.BOLD_FONT;
		counselorTitle.AnchorFlag = visual.AnchorFlag;
		counselorTitle.Position = new Vector2(187,406);
		counselorTitle.Colour = Screen.COLOUR_DARK;
		
		counselorText = new Label(string.Empty,27);
		counselorText.Font = Label.TITLE_FONT;
		counselorText.AnchorFlag = visual.AnchorFlag;
		counselorText.TextWrap = true;
		counselorText.Position = new Vector2(187,447);
		counselorText.Size = new Vector2(570,400);
		counselorText.Colour = new Color32(107,69,33,255);
		
		displayExtra = -1;
	}
	
	public int DisplayExtra
	{
		// Reads -1 whenever the balloon is inactive, whatever Activate stored.
		get{ return active ? displayExtra : -1;}
	}
	
	public bool Active
	{
		get{ return active;}
	}
	
	public bool Drawn
	{
		get{return drawn;}
	}
	
	public void Activate(string newText,int extra = -1, int moneyEvent = 0)
	{
		// Empty text leaves the earlier text, extra index and money amount untouched.
		if(string.IsNullOrEmpty(newText))
		{
			return;
		}
		
		counselorText.TextAbs = newText;
		displayExtra = extra;
		active = true;
		this.moneyEvent = moneyEvent;
	}
	
	public void Show()
	{
		active = true;
	}
	
	public void Hide()
	{
		active = false;
	}
	
	public void PrepareForDraw()
	{
		drawn = active;
	}
	
	public void Draw(bool down = false)
	{
		if(!active)
		{
			return;
		}

		down = true;
		// Everything is drawn 64 units lower. The title and text positions are shifted only for
		// rendering and restored afterwards, so their stored positions never change.
		visual.Render(new Vector2(0,down ? 64 : 0));
		Vector2 pos = counselorTitle.Position;
		if(down)
		{
			counselorTitle.Position = new Vector2(counselorTitle.Position.x,counselorTitle.Position.y+64);
		}
		counselorTitle.Render();
		counselorTitle.Position = pos;
		button.Render(new Vector2(0,down ? 64 : 0));
		
		pos = counselorText.Position;
		if(down)
		{
			counselorText.Position += new Vector2(0,64);
		}
		counselorText.Render();
		counselorText.Position = pos;
		
		drawn = true;
	}
	
	public void Reset()
	{
		drawn = false;
	}
	
	public bool Update()
	{
		if(!active)
		{
			return false;
		}

		if(button.PressedScaled(2f,2f))
		{
			SoundManager.Instance.PlaySound("interface_click");
			
			// The amount is applied once and then cleared, so a later Show without Activate adds
			// nothing.
			GameManager.Instance.Player.EditWealth(moneyEvent);
			moneyEvent = 0;
			
			// Clears active and returns true to report that the skip button closed the balloon.
			return !(active = false);
		}
		
		return false;
	}
}
