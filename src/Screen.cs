/*
 * Scales a fixed 960×640 design canvas uniformly into the real window, centering it with letterbox
 * offsets and installing the resulting GUI matrix. The sizes are computed in Awake and again in
 * Update whenever the window resolution changes. The component also registers itself as the
 * singleton and caches fonts loaded on demand from Resources.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class Screen : MonoBehaviour {
    public static readonly Color COLOUR_DARK = new Color(78f/255f, 40f/255f, 56f/255f);
    public static readonly Color COLOUR_LIGHT = new Color(253f/255f, 246f/255f, 227f/255f);

    private static float screen_factor;
    public static float SCREEN_FACTOR { get { return screen_factor; } }
    private static float width_factor, height_factor;
    public static float WIDTH_FACTOR { get { return width_factor; } }
    public static float HEIGHT_FACTOR { get { return height_factor; } }
    private static Vector2 mid_screen;
    public static Vector2 MID_SCREEN { get { return mid_screen; } }
    private static Vector2 screen_size;
    
    public static Vector2 SCREEN_SIZE { get { return screen_size; } }
    public static float WIDTH { get { return screen_size.x; } }
    public static float HEIGHT { get { return screen_size.y; } }
    public static float ABSOLUTE_WIDTH { get { return UnityEngine.Screen.width; } }
    public static float ABSOLUTE_HEIGHT { get { return UnityEngine.Screen.height; } }
    public static Vector2 SCREEN_OFFSET;
    private static Vector2 screen_offset_factor;
    public static Vector2 SCREEN_OFFSET_FACTOR { get { return screen_offset_factor; } }

    private static Matrix4x4 default_matrix;
    public static Matrix4x4 DEFAULT_MATRIX { get { return default_matrix; } }
    private static Matrix4x4 matrix;
    /// <summary>
    /// Setting the matrix also assigns it to GUI.matrix, so GUI drawing follows the stored value.
    /// </summary>
    public static Matrix4x4 Matrix { get { return matrix; } set { GUI.matrix = matrix = value; } }

    private float previousWidth, previousHeight;

    private Dictionary<string, Font> fonts;

    public Font gameFont;

    /// <summary>
    /// Loads each font from Resources/Fonts once and then serves it from the dictionary.
    /// </summary>
    public Font GetFont(string font) {
        if (!fonts.ContainsKey(font)) {
            fonts[font] = (Font)Resources.Load("Fonts/" + font);
        }
        return fonts[font];
    }

    private static Screen instance;
    public static Screen Instance { get { return instance; } }

    void Awake() {
        // Skips Unity's GUI layout pass for this component.
        useGUILayout = false;
        instance = this;

        fonts = new Dictionary<string, Font>();

        InitScreenSizes();

        previousWidth = ABSOLUTE_WIDTH;
        previousHeight = ABSOLUTE_HEIGHT;
    }

    void Update() {
        // Checks every frame and recomputes only when the window width or height has changed.
        if (previousWidth != ABSOLUTE_WIDTH || previousHeight != ABSOLUTE_HEIGHT) {
            InitScreenSizes();

            previousWidth = ABSOLUTE_WIDTH;
            previousHeight = ABSOLUTE_HEIGHT;
        }
    }

    private static void InitScreenSizes() {
        screen_size = new Vector2(960.0f, 640.0f);
        
        width_factor = ABSOLUTE_WIDTH/SCREEN_SIZE.x;
        height_factor = ABSOLUTE_HEIGHT/SCREEN_SIZE.y;

        // Uses the smaller axis factor so the whole canvas fits. At 1920×1080, the factors are 2
        // and 1.6875, so 1.6875 is used.
        screen_factor = Mathf.Min(width_factor, height_factor);

        mid_screen = SCREEN_SIZE*0.5f;

        // Centres the scaled canvas; at 1920×1080 the offset is ((1920-1620)/2, (1080-1080)/2),
        // which is (150, 0).
        SCREEN_OFFSET = new Vector2((UnityEngine.Screen.width - SCREEN_SIZE.x*SCREEN_FACTOR)*0.5f, (UnityEngine.Screen.height - SCREEN_SIZE.y*SCREEN_FACTOR)*0.5f);
        screen_offset_factor = SCREEN_OFFSET/screen_factor;

        // Translates by the pixel offset and scales by SCREEN_FACTOR, mapping canvas coordinates
        // to screen pixels.
        default_matrix = Matrix4x4.TRS(new Vector3(SCREEN_OFFSET.x, SCREEN_OFFSET.y, 0), Quaternion.identity, Vector3.one*SCREEN_FACTOR);
        Matrix = DEFAULT_MATRIX;
    }
}
