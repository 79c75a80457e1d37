// Stand-in for the Unity engine's maths types (UnityEngine.Vector2/3/4, Quaternion, Matrix4x4,
// Color, Color32, Rect, Mathf): only the members the game calls, computing for real.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static Vector2 one { get { return new Vector2(1, 1); } }
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) {
            t = Mathf.Clamp01(t);
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
        public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).magnitude < 1e-5f; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
        public override bool Equals(object o) { return o is Vector2 v && x == v.x && y == v.y; }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector4 v) { return new Vector2(v.x, v.y); }
        public override string ToString() { return string.Format("({0:F1}, {1:F1})", x, y); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    }

    public struct Vector4
    {
        public float x, y, z, w;
        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }
    }

    public struct Matrix4x4
    {
        // Row-major: m[row * 4 + column].
        private float[] m;

        private float this[int r, int c] {
            // An unset matrix, whose array is null, reads as the identity in this stub, and the
            // setter copies in an identity before its first write, so its other cells stay
            // identity; a default Unity Matrix4x4 is all zeros instead.
            get { return m == null ? (r == c ? 1 : 0) : m[r * 4 + c]; }
            set { if (m == null) { m = Identity(); } m[r * 4 + c] = value; }
        }

        private static float[] Identity() { return new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 }; }

        public static Matrix4x4 identity { get { return new Matrix4x4 { m = Identity() }; } }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) {
            float x = q.x, y = q.y, z = q.z, w = q.w;
            Matrix4x4 r = identity;
            r[0, 0] = (1 - 2 * (y * y + z * z)) * s.x; r[0, 1] = 2 * (x * y - z * w) * s.y; r[0, 2] = 2 * (x * z + y * w) * s.z;
            r[1, 0] = 2 * (x * y + z * w) * s.x; r[1, 1] = (1 - 2 * (x * x + z * z)) * s.y; r[1, 2] = 2 * (y * z - x * w) * s.z;
            r[2, 0] = 2 * (x * z - y * w) * s.x; r[2, 1] = 2 * (y * z + x * w) * s.y; r[2, 2] = (1 - 2 * (x * x + y * y)) * s.z;
            r[0, 3] = pos.x; r[1, 3] = pos.y; r[2, 3] = pos.z;
            return r;
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) {
            Matrix4x4 r = identity;
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++) {
                    float sum = 0;
                    for (int k = 0; k < 4; k++) { sum += a[i, k] * b[k, j]; }
                    r[i, j] = sum;
                }
            return r;
        }

        public static Vector4 operator *(Matrix4x4 a, Vector4 v) {
            float[] p = { v.x, v.y, v.z, v.w };
            float[] o = new float[4];
            for (int i = 0; i < 4; i++) { o[i] = a[i, 0] * p[0] + a[i, 1] * p[1] + a[i, 2] * p[2] + a[i, 3] * p[3]; }
            return new Vector4(o[0], o[1], o[2], o[3]);
        }

        /// <summary>Gauss-Jordan elimination with partial pivoting; a singular matrix gives zeros.</summary>
        public Matrix4x4 inverse {
            get {
                double[,] a = new double[4, 8];
                for (int i = 0; i < 4; i++) {
                    for (int j = 0; j < 4; j++) { a[i, j] = this[i, j]; }
                    a[i, 4 + i] = 1;
                }
                for (int c = 0; c < 4; c++) {
                    int p = c;
                    for (int r = c + 1; r < 4; r++) { if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) { p = r; } }
                    if (Math.Abs(a[p, c]) < 1e-12) { return new Matrix4x4 { m = new float[16] }; }
                    for (int j = 0; j < 8; j++) { double t = a[c, j]; a[c, j] = a[p, j]; a[p, j] = t; }
                    double d = a[c, c];
                    for (int j = 0; j < 8; j++) { a[c, j] /= d; }
                    for (int r = 0; r < 4; r++) {
                        if (r == c) { continue; }
                        double f = a[r, c];
                        for (int j = 0; j < 8; j++) { a[r, j] -= f * a[c, j]; }
                    }
                }
                Matrix4x4 inv = identity;
                for (int i = 0; i < 4; i++)
                    for (int j = 0; j < 4; j++) { inv[i, j] = (float)a[i, 4 + j]; }
                return inv;
            }
        }

        /// <summary>Maps a 2D point (z 0, w 1) through the matrix.</summary>
        internal Vector2 MultiplyPoint(float x, float y) { return this * new Vector4(x, y, 0, 1); }

        /// <summary>Rotation about the z axis by degrees, as GUIUtility.RotateAroundPivot applies it.</summary>
        internal static Matrix4x4 RotateZ(float degrees) {
            double a = degrees * Math.PI / 180.0;
            Matrix4x4 r = identity;
            r[0, 0] = (float)Math.Cos(a); r[0, 1] = (float)-Math.Sin(a);
            r[1, 0] = (float)Math.Sin(a); r[1, 1] = (float)Math.Cos(a);
            return r;
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public static Color black { get { return new Color(0, 0, 0, 1); } }
        public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1); } }
        public static Color red { get { return new Color(1, 0, 0, 1); } }
        public static Color yellow { get { return new Color(1, 0.92156863f, 0.015686275f, 1); } }
        public static Color operator *(Color a, Color b) { return new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a); }
        public static Color operator *(Color a, float d) { return new Color(a.r * d, a.g * d, a.b * d, a.a * d); }
        public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public bool Contains(Vector2 p) { return p.x >= x && p.x < x + width && p.y >= y && p.y < y + height; }
        public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Rad2Deg = 180f / PI;
        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int i) { return Math.Abs(i); }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
        public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
        public static float Clamp01(float v) { return Clamp(v, 0f, 1f); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
        public static float Repeat(float t, float length) { return Clamp(t - Floor(t / length) * length, 0f, length); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
        public static bool Approximately(float a, float b) {
            return Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8);
        }
    }
}
