// Stand-in for the Unity engine's immediate-mode GUI (GUI, GUIUtility, GUIStyle, GUIContent,
// Graphics, Event): only the members the game calls. GUI keeps a real matrix and colour, and in
// the Repaint pass every draw is recorded into the frame's draw list instead of rendered.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public enum EventType { Layout, Repaint }

    public class Event
    {
        public static Event current { get; } = new Event();
        public EventType type { get; internal set; }
    }

    public enum TextAnchor { UpperCenter, MiddleCenter }

    public class GUIContent
    {
        internal string text;
        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; } = Color.white;
    }

    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public Font font { get; set; }
        public int fontSize { get; set; }
        public bool wordWrap { get; set; }
        public TextAnchor alignment { get; set; }

        /// <summary>Each character is half the font size wide and each line 1.2 times it tall (13 when unset).</summary>
        public Vector2 CalcSize(GUIContent content) {
            float size = fontSize > 0 ? fontSize : 13;
            string[] lines = (content.text ?? string.Empty).Split('\n');
            int longest = 0;
            foreach (string line in lines) { longest = Math.Max(longest, line.Length); }
            return new Vector2(longest * size * 0.5f, lines.Length * size * 1.2f);
        }
    }

    public class GUISkin
    {
        public GUIStyle label { get; set; } = new GUIStyle();
    }

    /// <summary>One recorded draw: a label's text or a texture with its source pixel rect, the rect in window pixels, the colour.</summary>
    public class DrawItem
    {
        public string Text;
        public string Texture;
        public Rect Source;
        public Rect Rect;
        public Color Colour;
        public string Material;

        public override string ToString() {
            string where = string.Format(CultureInfo.InvariantCulture, "{0},{1} {2}x{3}", Round(Rect.x), Round(Rect.y), Round(Rect.width), Round(Rect.height));
            if (Text != null) {
                return "label \"" + Text.Replace("\n", "\\n") + "\" " + where;
            }
            return string.Format(CultureInfo.InvariantCulture, "texture {0}[{1},{2} {3}x{4}] {5}", Texture, Round(Source.x), Round(Source.y), Round(Source.width), Round(Source.height), where);
        }

        private static int Round(float f) { return (int)Math.Round(f); }
    }

    public static class GUI
    {
        private static readonly Stack<Matrix4x4> scrollViews = new Stack<Matrix4x4>();

        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static Color color { get; set; } = Color.white;
        public static GUISkin skin { get; internal set; } = new GUISkin();

        public static void Label(Rect position, string text) { Label(position, new GUIContent(text), skin.label); }
        public static void Label(Rect position, GUIContent content) { Label(position, content, skin.label); }
        public static void Label(Rect position, GUIContent content, GUIStyle style) {
            Record(new DrawItem { Text = content.text ?? string.Empty, Colour = color * style.normal.textColor }, position);
        }

        public static void DrawTexture(Rect position, Texture image) {
            DrawTextureWithTexCoords(position, image, new Rect(0, 0, 1, 1));
        }

        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) {
            Record(TextureItem(image, texCoords, color, null), position);
        }

        /// <summary>Returns the text typed with the `type` command once one was given, else the text passed in.</summary>
        public static string TextField(Rect position, string text, GUIStyle style) {
            string shown = EngineLoop.TypedText ?? text;
            Record(new DrawItem { Text = shown, Colour = color * style.normal.textColor }, position);
            return shown;
        }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) {
            scrollViews.Push(matrix);
            matrix = matrix * Matrix4x4.TRS(new Vector3(position.x - scrollPosition.x, position.y - scrollPosition.y, 0), Quaternion.identity, Vector3.one);
            return scrollPosition;
        }

        public static void EndScrollView() {
            matrix = scrollViews.Pop();
        }

        internal static DrawItem TextureItem(Texture image, Rect uv, Color colour, Material material) {
            float w = image != null ? image.width : 0, h = image != null ? image.height : 0;
            return new DrawItem {
                Texture = image == null ? "null" : image.name.Length > 0 ? image.name : "-",
                // UV y starts at the bottom of the texture; the source rect is given from the top.
                Source = new Rect(uv.x * w, (1 - uv.y - uv.height) * h, uv.width * w, uv.height * h),
                Colour = colour,
                Material = material != null ? material.name : null,
            };
        }

        /// <summary>In the Repaint pass, maps the rect's corners through the matrix into window pixels and records the item.</summary>
        internal static void Record(DrawItem item, Rect position) {
            if (Event.current.type != EventType.Repaint) { return; }
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            foreach (Vector2 corner in new[] { new Vector2(position.x, position.y), new Vector2(position.x + position.width, position.y),
                                               new Vector2(position.x, position.y + position.height), new Vector2(position.x + position.width, position.y + position.height) }) {
                Vector2 p = matrix.MultiplyPoint(corner.x, corner.y);
                minX = Math.Min(minX, p.x); minY = Math.Min(minY, p.y);
                maxX = Math.Max(maxX, p.x); maxY = Math.Max(maxY, p.y);
            }
            item.Rect = new Rect(minX, minY, maxX - minX, maxY - minY);
            // A texture of no area shows nothing; a label's text shows past its rect.
            if (item.Text != null || (item.Rect.width >= 0.5f && item.Rect.height >= 0.5f)) { EngineLoop.DrawList.Add(item); }
        }
    }

    public static class GUIUtility
    {
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint) {
            AroundPivot(Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, new Vector3(scale.x, scale.y, 1)), pivotPoint);
        }

        public static void RotateAroundPivot(float angle, Vector2 pivotPoint) {
            AroundPivot(Matrix4x4.RotateZ(angle), pivotPoint);
        }

        /// <summary>matrix = T(p)·M·T(-p)·matrix, with the pivot mapped by the current matrix.</summary>
        private static void AroundPivot(Matrix4x4 m, Vector2 pivotPoint) {
            Vector2 p = GUI.matrix.MultiplyPoint(pivotPoint.x, pivotPoint.y);
            GUI.matrix = Matrix4x4.TRS(new Vector3(p.x, p.y, 0), Quaternion.identity, Vector3.one) * m
                * Matrix4x4.TRS(new Vector3(-p.x, -p.y, 0), Quaternion.identity, Vector3.one) * GUI.matrix;
        }
    }

    public static class Graphics
    {
        /// <summary>Draws with the material's _Colour tint, as the game's materials do.</summary>
        public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Material mat) {
            Color colour = mat != null && mat.colours.TryGetValue("_Colour", out Color c) ? c : Color.white;
            GUI.Record(GUI.TextureItem(texture, sourceRect, colour, mat), screenRect);
        }
    }
}
