/*
 * Draws a line or a wrapped block of text through IMGUI, with its own font, size, colour, rotation
 * and alignment. Text is normally looked up in the onscreen language table and unescaped, while
 * TextAbs stores it exactly as given. The base class stores the top-left corner, but Position
 * reads and writes the alignment point. Each text change therefore saves and restores Position so
 * the anchor stays put when the width changes.
 */
using UnityEngine;

public class Label : DisplayObject
{
	public const string TITLE_FONT = "Cafeteria-Regular";
	public const string BOLD_FONT = "Cafeteria-Bold";

	private string text;
	
	private GUIStyle style;
	private Color colour;
	private Vector2 size;
	private float rotation;
	
	public Alignment alignment;
	public Label(string text, int fontSize)
	{
		// Non-empty text is treated as a lookup key. Empty text stays empty and skips the lookup.
		this.text = text.Length > 0 ? System.Text.RegularExpressions.Regex.Unescape(LanguageManager.Instance.GetValue("onscreen",text)) : text;
		
		style = new GUIStyle();
		style.font = Resources.Load<Font>("Skia");
		style.fontSize = fontSize;
		style.wordWrap = false;
		
		GUIContent content = new GUIContent(this.text);
		// Size is measured here, and again only when the font changes on an unwrapped label. Text
		// changes do not remeasure it.
		size = style.CalcSize(content);
		
		colour = Color.white;
	}
	
	public string Text
	{
		get{return text;}
		set{
			// The aligned position must be read before the text changes, because the getter
			// depends on the current text width.
			Vector2 position = Position;
			text = System.Text.RegularExpressions.Regex.Unescape(LanguageManager.Instance.GetValue("onscreen",value)); 
			Position = position;
		}
	}
	
	public string TextAbs
	{
		set{
			Vector2 position = Position;
			text = value; 
			Position = position;
		}
	}
	
	public void SetTextWithFormat(string text,params string[] args)
	{
		Vector2 position = Position;
		this.text = string.Format(System.Text.RegularExpressions.Regex.Unescape(LanguageManager.Instance.GetValue("onscreen",text)),args);
		Position = position;
	}
	
	public GUIStyle Style
	{
		get{return style;}
		set{style = value;}
	}
	
	public override Vector2 Position
	{
		get
		{
			GUIContent content = new GUIContent(text);
			
			Vector2 sizeInUnits = style.CalcSize(content);
			
			switch(alignment)
			{
			case Alignment.TopLeft: 
				return base.Position;
			case Alignment.TopCentre: 
				// Wrapped labels centre on their fixed Size width and others on the measured text
				// width. With a stored x of 400 and a width of 160, x reads as 480.
				return new Vector2(base.Position.x + (TextWrap ? Size.x : sizeInUnits.x) * 0.5f, base.Position.y); 
			case Alignment.TopRight: 
				return new Vector2(base.Position.x + sizeInUnits.x, base.Position.y); 
			}
			
			return base.Position;
		}
		set
		{
			GUIContent content = new GUIContent(text);
			
			Vector2 sizeInUnits = style.CalcSize(content);
			
			switch(alignment)
			{
			case Alignment.TopLeft: 
				base.Position = value;
				break;
			case Alignment.TopCentre: 
				base.Position = new Vector2(value.x - (TextWrap ? Size.x : sizeInUnits.x) * 0.5f, value.y); 
				break;
			case Alignment.TopRight: 
				// Right alignment moves the corner left by the text width: a value x of 680 with a
				// width of 80 stores 600.
				base.Position = new Vector2(value.x - sizeInUnits.x, value.y); 
				break;
			}
		}
	}
	
	public override Color Colour
	{
		get{return colour;}
		set{colour = value;}
	}
	
	public Vector2 Size
	{
		get{return size;}
		set{size = value;}
	}
	
	public float Rotation
	{
		get{return rotation;}
		set{rotation = value;}
	}

	public bool TextWrap
	{
		get{return style.wordWrap;}
		set{style.wordWrap = value;}
	}
	
	public string Font
	{
		set{
			style.font = Resources.Load<Font>(string.Format("Fonts/{0}",value));
			// Wrapped labels keep the Size that was set by hand.
			if(!style.wordWrap)
			{
				GUIContent content = new GUIContent(text);
				size = style.CalcSize(content);
			}
		}
	}
	
	public void Render()
	{
		Render(Vector2.zero);
	}
	
	public void Render(Vector2 offset)
	{
		GUIContent content = new GUIContent(text);
		
		Matrix4x4 oldGuiMatrix = GUI.matrix;
		GUI.matrix = Matrix4x4.identity;
		
		// Rotation and scale both pivot on the label's centre, offset included. The rotation is
		// built on an identity matrix and then combined with the previous GUI matrix.
		GUIUtility.RotateAroundPivot(rotation, new Vector2(DrawPosition.x + offset.x + size.x * 0.5f,DrawPosition.y + offset.y + size.y * 0.5f));
		GUI.matrix = oldGuiMatrix * GUI.matrix;
		
		GUIUtility.ScaleAroundPivot(Scale, new Vector2(DrawPosition.x + offset.x + size.x * 0.5f,DrawPosition.y + offset.y + size.y * 0.5f));
		
		style.normal.textColor = Colour;
		
		GUI.Label(new Rect(DrawPosition.x + offset.x,DrawPosition.y + offset.y,size.x,size.y), content, style);
		
		// Restoring the matrix keeps this label's rotation and scale out of later GUI calls.
		GUI.matrix = oldGuiMatrix;
	}
}
