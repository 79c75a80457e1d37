/*
 * Wraps one sprite from a sprite sheet as a GUI element that draws itself clipped to a rectangle,
 * tinted, mirrored and scaled, and reports clicks against where it was last drawn. The constructor
 * turns the sheet's pixel rectangle into UV coordinates. Render records the unclipped draw
 * rectangle in lastDrawRect, which Pressed, Hold and PressedScaled test, while Pressed and
 * PressedScaled store the rectangle they checked for Render's pressed-button look. Static Label
 * helpers draw word-wrapped text, optionally scaled and clipped.
 */
using UnityEngine;

public class GUIWrapper : DisplayObject {
    public Material renderMaterial;

    private Material disabledMaterial;

    private Color colour = Color.white;
    private bool enabled = true;

    public Vector2 size;
    public Vector2 stretch = new Vector2(1, 1);

    public Alignment alignment;

    public GUIType type;
    public string text;

    public GUIStyle style;
    public Rect lastDrawRect;
    private Rect lastCheckedRect;
    /// <summary>
    /// UV rectangle of the sprite within its sheet after the constructor runs, with y measured from
    /// the bottom.
    /// </summary>
    public Rect texRect;

    public float currentScale = 1;

    public Label label;

    private string normalTexName;

    public bool mirrorHorizontal;
    public bool mirrorVertical;

    /// <summary>
    /// Every constructor ends in the four-argument one; the shorter ones default to a texture type,
    /// zero position and no label.
    /// </summary>
    public GUIWrapper(string texture)
        : this(GUIType.Texture, Vector2.zero, texture, null) {

    }

    public GUIWrapper(Vector2 position, string texture, Label label = null)
        : this(GUIType.Texture, position, texture, label) {

    }

    public GUIWrapper(GUIType type, string texture, Label label = null)
        : this(type, Vector2.zero, texture, label) {

    }

    public GUIWrapper(GUIType type, Vector2 position, string texture, Label label = null) {
        this.type = type;
        this.Position = position;
        style = new GUIStyle();
        
        // Get texture info
        TextureManager.TextureInfo texInfo = TextureManager.Instance.GetTextureInfo(texture);
        
        // Load texture and store in texture
		string sheetPath = string.Format("Spritesheets/{0}", texInfo.texture);
        style.normal.background = Resources.Load<Texture2D>(sheetPath);
        try {
            // Store some rect info for targetUV
            texRect = texInfo.texRect;
            // size keeps the sprite's pixel size, while texRect is divided by the sheet size into
            // UV units. If the sheet did not load, Visual is null, the division throws, and
            // texRect stays in pixels.
            size = new Vector2(texRect.width, texRect.height);
            texRect.x /= Visual.width;
            texRect.y /= Visual.height;
            texRect.width /= Visual.width;
            texRect.height /= Visual.height;
            // Flips y because UV origin is the bottom-left: on a 512-pixel-high sheet a sprite at
            // y 0 with height 64 gets UV y 1 - 0 - 0.125 = 0.875.
            texRect.y = 1 - texRect.y - texRect.height;
        } catch (System.Exception e) {
            Debug.LogError(string.Format("Image: {2}\n{0}\n{1}", e.Message, e.StackTrace, texture));
        }

        this.label = label;
        
        disabledMaterial = Resources.Load<Material>("Materials/Greyscale");
    }

    /// <summary>
    /// With TopCentre the stored position is the left edge and this property exposes the top
    /// centre, adding or subtracting half the width; for alignments other than TopLeft and
    /// TopCentre the setter leaves the position unchanged.
    /// </summary>
    public override Vector2 Position {
        get {
            switch(alignment) {
                case Alignment.TopLeft: return base.Position;
                case Alignment.TopCentre:
                    return new Vector2(base.Position.x + (size.x * 0.5f), base.Position.y);
                default: return base.Position;
            }
        }
        set {
            switch (alignment) {
                case Alignment.TopLeft: base.Position = value; break;
                case Alignment.TopCentre: base.Position = new Vector2(value.x - size.x * 0.5f, value.y); break;
                default: break;
            }
        }
    }

    public override Color Colour {
        get { return colour; }
        set { colour = value; }
    }

    public bool Enabled {
        get { return enabled; }
        set { enabled = value; }
    }

    public Texture2D Visual {
        get { return style.normal.background; }
    }

    /// <summary>
    /// Scales the element about the screen centre: with centre x 400, Position.x 300 and
    /// currentScale 2, the left edge is 400 - 100 * 2 = 200.
    /// </summary>
    public Rect rect {
        get {
            return new Rect(
                Screen.MID_SCREEN.x - (Screen.MID_SCREEN.x - Position.x) * currentScale,
                Screen.MID_SCREEN.y - (Screen.MID_SCREEN.y - Position.y) * currentScale,
                size.x * currentScale,
                size.y * currentScale);
        }
    }

    /// <summary>
    /// Tests against the rectangle from the last Render call, so it is only meaningful after a
    /// render; it also stores that rectangle for Render's pressed-button look.
    /// </summary>
    public bool Pressed {
        get {
            lastCheckedRect = lastDrawRect;
            return InputWrapper.InputUp &&
                lastDrawRect.Contains(InputWrapper.InputPosition);
        }
    }

    public bool Hold {
        get {
            return InputWrapper.InputHold &&
                lastDrawRect.Contains(InputWrapper.InputPosition);
        }
    }

    /// <summary>
    /// Grows or shrinks the hit area about its centre: width 100 with scaleX 1.2 becomes 120 and
    /// the left edge moves 10 pixels left.
    /// </summary>
    public bool PressedScaled(float scaleX = 1, float scaleY = 1) {
        float scaledWidth = lastDrawRect.width * scaleX;
        float scaledHeight = lastDrawRect.height * scaleY;
        Rect rect = new Rect(lastDrawRect.x - (scaledWidth - lastDrawRect.width) * 0.5f, lastDrawRect.y - (scaledHeight - lastDrawRect.height) * 0.5f, scaledWidth, scaledHeight);
        lastCheckedRect = rect;
        return InputWrapper.InputUp &&
                rect.Contains(InputWrapper.InputPosition);
    }

    /// <summary>
    /// Reports overlap when any corner of either rectangle lies inside the other.
    /// </summary>
    private static bool Intersect(Rect lhs, Rect rhs) {
        if (lhs.Contains(new Vector2(rhs.x, rhs.y)))
            return true;
        if (lhs.Contains(new Vector2(rhs.x + rhs.width, rhs.y)))
            return true;
        if (lhs.Contains(new Vector2(rhs.x, rhs.y + rhs.height)))
            return true;
        if (lhs.Contains(new Vector2(rhs.x + rhs.width, rhs.y + rhs.height)))
            return true;
        if (rhs.Contains(new Vector2(lhs.x, lhs.y)))
            return true;
        if (rhs.Contains(new Vector2(lhs.x + lhs.width, lhs.y)))
            return true;
        if (rhs.Contains(new Vector2(lhs.x, lhs.y + lhs.height)))
            return true;
        if (rhs.Contains(new Vector2(lhs.x + lhs.width, lhs.y + lhs.height)))
            return true;
        return false;
    }

    /// <summary>
    /// Multiplies position and size by the scale, without clipping, tint or input handling.
    /// </summary>
    public void DrawScaled(Vector2 pos, float scale) {
        Rect drawRect = new Rect(pos.x * scale, pos.y * scale, size.x * scale, size.y * scale);
        GUI.DrawTextureWithTexCoords(drawRect, style.normal.background, texRect);
    }

    public bool Render() {
        return Render(Vector2.zero, 1);
    }

    public bool Render(Rect drawRect) {
        return Render(Vector2.zero, Vector2.one, drawRect);
    }

    public bool Render(float scale) {
        return Render(Vector2.zero, scale);
    }

    public bool Render(Vector2 offsetPosition) {
        return Render(offsetPosition, 1);
    }

    public bool Render(Vector2 offsetPosition, Rect drawRect) {
        return Render(offsetPosition, Vector2.one, drawRect);
    }

    public bool Render(Vector2 offsetPosition, float scale) {
        return Render(offsetPosition, new Vector2(scale, scale));
    }

    public bool Render(Vector2 offsetPosition, float scale, Rect drawRect) {
        return Render(offsetPosition, new Vector2(scale, scale), drawRect);
    }

    public bool Render(Vector2 offsetPosition, Vector2 scale) {
        // The default clip area is the screen enlarged by SCREEN_OFFSET_FACTOR on every side.
        return Render(offsetPosition, scale, new Rect(-Screen.SCREEN_OFFSET_FACTOR.x, -Screen.SCREEN_OFFSET_FACTOR.y, Screen.SCREEN_SIZE.x + Screen.SCREEN_OFFSET_FACTOR.x * 2, Screen.SCREEN_SIZE.y + Screen.SCREEN_OFFSET_FACTOR.y * 2));
    }

    /// <summary>
    /// Always returns false.
    /// </summary>
    public bool Render(Vector2 offsetPosition, Vector2 scale, Rect drawRect) {
        bool toReturn = false;

        // Half the growth from scaling, subtracted so the sprite grows about its centre.
        float offsetX = (size.x * scale.x - size.x) * 0.5f;
        float offsetY = (size.y * scale.y - size.y) * 0.5f;

        Rect renderRect = new Rect(DrawPosition.x + offsetPosition.x - offsetX, DrawPosition.y + offsetPosition.y - offsetY, size.x * scale.x, size.y * scale.y);
        Rect texCoords = texRect;
        Vector2 drawPos = CalcDrawPosition(new Vector2(drawRect.x, drawRect.y));
        drawRect.x = drawPos.x;
        drawRect.y = drawPos.y;
        
        // Stored before clipping, so hit tests use the full sprite area even when part of it is
        // clipped.
        lastDrawRect = renderRect;

        // Do clipping
        if (renderRect.x < drawRect.x) {
            float f = drawRect.x - renderRect.x;
            renderRect.x = drawRect.x;
            renderRect.width -= f;
            // Converts the clipped pixels into UV units: the scale turns them back into sheet
            // pixels, and the whole sheet size into UV.
            f /= style.normal.background.width * scale.x;
            texCoords.x += f;
            texCoords.width -= f;
        }
        if (renderRect.y < drawRect.y) {
            float f = drawRect.y - renderRect.y;
            renderRect.y = drawRect.y;
            renderRect.height -= f;
            f /= style.normal.background.height * scale.y;
            // UV y runs upward, so trimming the screen top only shortens the height, while
            // trimming the bottom raises the UV origin as well.
            texCoords.height -= f;
        }
        if (renderRect.x + renderRect.width > drawRect.x + drawRect.width) {
            float f = (renderRect.x + renderRect.width) - (drawRect.x + drawRect.width);
            renderRect.width -= f;
            f /= style.normal.background.width * scale.x;
            texCoords.width -= f;
        }
        if (renderRect.y + renderRect.height > drawRect.y + drawRect.height) {
            float f = (renderRect.y + renderRect.height) - (drawRect.y + drawRect.height);
            renderRect.height -= f;
            f /= style.normal.background.height * scale.y;
            texCoords.y += f;
            texCoords.height -= f;
        }

        // Clamps a sprite clipped away entirely to zero size instead of a negative one.
        renderRect.width = Mathf.Max(0, renderRect.width);
        renderRect.height = Mathf.Max(0, renderRect.height);
        
        Color oldColour = GUI.color;
        GUI.color = Colour * oldColour;
        
        Matrix4x4 oldMatrix = GUI.matrix;

        // Get scaled rect
        Vector2 pivot = new Vector2(lastDrawRect.x + lastDrawRect.width * 0.5f, lastDrawRect.y + lastDrawRect.height * 0.5f);

        Texture2D renderTex = null;

        // Check input
        if(type == GUIType.Button && InputWrapper.InputHold && lastCheckedRect.Contains(InputWrapper.InputPosition) && Enabled) {
            if (style.active.background) {
                renderTex = style.active.background;
            } else {
                GUI.color *= Color.yellow;
                // Without a pressed texture the button is tinted yellow and shrunk to 95% about
                // its centre.
                GUIUtility.ScaleAroundPivot(new Vector2(0.95f, 0.95f), pivot);    
            }      
        } else if(!Enabled) {
            GUI.color *= Color.grey;
        }

        renderTex = renderTex ?? style.normal.background;
        
        if(mirrorHorizontal) {
            // Mirroring is a negative scale about the sprite centre, applied before the element's
            // own Scale.
            GUIUtility.ScaleAroundPivot(new Vector2(-1, 1), pivot);
        }

        if(mirrorVertical) {
            GUIUtility.ScaleAroundPivot(new Vector2(1, -1), pivot);
        }

        // Do scaling
        GUIUtility.ScaleAroundPivot(Scale, pivot);

        // OnGUI also runs for layout and input events; drawing only on Repaint draws the sprite
        // once per frame.
        if(UnityEngine.Event.current.type.Equals(UnityEngine.EventType.Repaint)) {
            if(!renderMaterial) {
                renderMaterial = Resources.Load<Material>("Materials/Texture2D");
            }
            Material mat = Enabled ? renderMaterial : disabledMaterial;
            // Graphics.DrawTexture ignores GUI.color, so the combined tint is handed to the
            // material instead.
            mat.SetColor("_Colour", GUI.color);
            Graphics.DrawTexture(renderRect, renderTex, texCoords, 0,0,0,0, mat);
        }

        if(label != null) {
            label.Render(offsetPosition);
        }

        // Restores matrix and colour so the tint, mirroring and scaling do not leak into later GUI
        // calls.
        GUI.matrix = oldMatrix;
        GUI.color = oldColour;
        return toReturn;
    }

    public static void Label(Rect rect, GUIContent content, Color? colour = null) {
        Color oldColour = GUI.color;
        // Text defaults to black, multiplied by the current GUI tint.
        GUI.color = (colour.HasValue ? colour.Value : Color.black) * GUI.color;
		// Sets word wrap on the shared label style, so it stays on for later labels as well.
		GUI.skin.label.wordWrap = true;
        GUI.Label(new Rect(rect.x, rect.y, rect.width, rect.height), content);
        GUI.color = oldColour;
    }

    public static void Label(Rect rect, string text, Color? colour = null) {
        Label(rect, new GUIContent(text), colour);
    }

    public static void Label(Rect rect, GUIContent content, float scale, Color? colour = null) {
        // Scales near zero are skipped entirely.
        if (Mathf.Abs(scale) < 0.01f) { return; }
        Matrix4x4 oldMatrix = GUI.matrix;
		Vector2 size = GUI.skin.label.CalcSize(content);
        // The pivot is the centre of the text's unwrapped size measured from the rectangle's
        // top-left, not the centre of the rectangle.
        GUIUtility.ScaleAroundPivot(new Vector2(scale, scale), new Vector2(rect.x + size.x * 0.5f, rect.y + size.y * 0.5f));
        Label(rect, content, colour);
        GUI.matrix = oldMatrix;
    }

    public static void Label(Rect rect, string text, float scale, Color? colour = null) {
        Label(rect, new GUIContent(text), scale, colour);
    }

    public static void Label(Rect rect, GUIContent content, float scale, Rect drawRect) {
        if (Mathf.Abs(scale) < 0.01f) { return; }

        // Skips text whose rectangle lies outside the clip area, then trims the rectangle to it;
        // this overload always draws in black.
        if (!Intersect(rect, drawRect)) { return; }

        if (rect.x < drawRect.x) {
            float f = drawRect.x - rect.x;
            rect.x = drawRect.x;
            rect.width -= f;
        }
        if (rect.y < drawRect.y) {
            float f = drawRect.y - rect.y;
            rect.y = drawRect.y;
            rect.height -= f;
        }
        if (rect.x + rect.width > drawRect.x + drawRect.width) {
            float f = (rect.x + rect.width) - (drawRect.x + drawRect.width);
            rect.width -= f;
        }
        if (rect.y + rect.height > drawRect.y + drawRect.height) {
            float f = (rect.y + rect.height) - (drawRect.y + drawRect.height);
            rect.height -= f;
        }

        Matrix4x4 oldMatrix = GUI.matrix;
		Vector2 size = GUI.skin.label.CalcSize(content);
        GUIUtility.ScaleAroundPivot(new Vector2(scale, scale), new Vector2(rect.x + size.x * 0.5f, rect.y + size.y * 0.5f));
        Label(rect, content);
        GUI.matrix = oldMatrix;
    }

    public static void Label(Rect rect, string text, float scale, Rect drawRect) {
        Label(rect, new GUIContent(text), scale, drawRect);
    }
}
