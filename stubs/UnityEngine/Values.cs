/*
 * Stand-in for Unity's value types, not Unity itself: vectors, colours, rectangles, bounds and the
 * maths helpers, with the arithmetic the game's scripts use.
 */
using System;
using System.Globalization;

namespace UnityEngine {
    public struct Vector2 {
        public float x, y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector3(Vector2 v) {
            return new Vector3(v.x, v.y, 0);
        }

        public static implicit operator Vector2(Vector3 v) {
            return new Vector2(v.x, v.y);
        }

        public override string ToString() {
            return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
        }
    }

    public struct Vector3 {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero {
            get { return new Vector3(0, 0, 0); }
        }

        public static Vector3 one {
            get { return new Vector3(1, 1, 1); }
        }

        public float magnitude {
            get { return (float)Math.Sqrt(x * x + y * y + z * z); }
        }

        public Vector3 normalized {
            get { return magnitude > 1e-5f ? this / magnitude : zero; }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b) {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d) {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public static Vector3 operator *(float d, Vector3 a) {
            return a * d;
        }

        public static Vector3 operator /(Vector3 a, float d) {
            return new Vector3(a.x / d, a.y / d, a.z / d);
        }

        public static float Distance(Vector3 a, Vector3 b) {
            return (a - b).magnitude;
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
            return a + (b - a) * Mathf.Clamp01(t);
        }

        public static Vector3 Scale(Vector3 a, Vector3 b) {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        public static Vector3 Min(Vector3 a, Vector3 b) {
            return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
        }

        public static Vector3 Max(Vector3 a, Vector3 b) {
            return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
        }

        public override string ToString() {
            return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
        }
    }

    public struct Quaternion {
        /// <summary>
        /// The struct holds no components, so identity is an empty value rather than Unity's (0, 0,
        /// 0, 1).
        /// </summary>
        public static Quaternion identity {
            get { return new Quaternion(); }
        }
    }

    public struct Ray {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction) {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct Color {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white {
            get { return new Color(1, 1, 1); }
        }

        public static Color red {
            get { return new Color(1, 0, 0); }
        }

        public static Color Lerp(Color x, Color y, float t) {
            t = Mathf.Clamp01(t);
            return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
        }

        public static implicit operator Color32(Color c) {
            return new Color32(Byte(c.r), Byte(c.g), Byte(c.b), Byte(c.a));
        }

        static byte Byte(float f) {
            return (byte)Math.Round(Mathf.Clamp01(f) * 255);
        }

        public override string ToString() {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }

    public struct Color32 {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color(Color32 c) {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }
    }

    public static class ColorUtility {
        /// <summary>
        /// Accepts only "#RRGGBB", which gets alpha FF, and "#RRGGBBAA". Unity also reads "#RGB",
        /// "#RGBA" and colour names such as "red", which return false here. For example, "#FF8000"
        /// parses to 0xFF8000, shifts to 0xFF8000FF and gives Color32(255, 128, 0, 255).
        /// </summary>
        public static bool TryParseHtmlString(string html, out Color color) {
            color = new Color();
            uint v;
            if (html == null || !html.StartsWith("#") || !uint.TryParse(html.Substring(1), NumberStyles.HexNumber, null, out v)) {
                return false;
            }
            if (html.Length == 7) {
                v = v << 8 | 0xFF;
            } else if (html.Length != 9) {
                return false;
            }
            color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            return true;
        }
    }

    public struct Rect {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) {
        }

        public Vector2 size {
            get { return new Vector2(width, height); }
        }

        public float yMin {
            get { return y; }
        }

        public float yMax {
            get { return y + height; }
        }
    }

    public struct Bounds {
        public Vector3 center, size;

        public Bounds(Vector3 center, Vector3 size) {
            this.center = center;
            this.size = size;
        }

        public Vector3 min {
            get { return center - size / 2; }
        }

        public Vector3 max {
            get { return center + size / 2; }
        }

        public void Encapsulate(Bounds other) {
            var low = Vector3.Min(min, other.min);
            var high = Vector3.Max(max, other.max);
            center = (low + high) / 2;
            size = high - low;
        }
    }

    public static class Mathf {
        public static float Clamp01(float value) {
            return Clamp(value, 0, 1);
        }

        public static float Clamp(float value, float min, float max) {
            return value < min ? min : value > max ? max : value;
        }

        public static float Lerp(float a, float b, float t) {
            return a + (b - a) * Clamp01(t);
        }

        public static float Max(float a, float b) {
            return Math.Max(a, b);
        }
    }

    public static class Random {
        static System.Random random = new System.Random();

        public static float Range(float min, float max) {
            // NextDouble stays below 1, so max is never returned, whereas Unity's float Range can
            // return max.
            return min + (float)random.NextDouble() * (max - min);
        }
    }
}
