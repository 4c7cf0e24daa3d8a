// Stand-in for the Unity engine (UnityEngine.dll): Mathf, Color, Rect, Bounds, Ray, Random, LayerMask, AnimationCurve, Keyframe.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public struct Mathf {
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public static readonly float Epsilon = float.Epsilon;

        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int value) { return Math.Abs(value); }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static float Max(params float[] values) {
            float m = values.Length > 0 ? values[0] : 0f;
            foreach (float v in values) if (v > m) m = v;
            return m;
        }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static float Round(float f) { return (float)Math.Round(f, MidpointRounding.ToEven); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }
        public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
        public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
        public static float MoveTowards(float current, float target, float maxDelta) {
            return Math.Abs(target - current) <= maxDelta ? target : current + Sign(target - current) * maxDelta;
        }
        public static float DeltaAngle(float current, float target) {
            float delta = (target - current) % 360f;
            if (delta < 0f) delta += 360f;
            return delta > 180f ? delta - 360f : delta;
        }
    }

    public struct Color {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
        public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
        public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
        public static Color yellow { get { return new Color(1f, 0.921568632f, 0.0156862754f, 1f); } }
        public static Color cyan { get { return new Color(0f, 1f, 1f, 1f); } }
        public static Color magenta { get { return new Color(1f, 0f, 1f, 1f); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
        public static Color grey { get { return gray; } }
        public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

        public static Color Lerp(Color a, Color b, float t) {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
        public static bool operator ==(Color a, Color b) {
            return Math.Abs(a.r - b.r) < 1e-5f && Math.Abs(a.g - b.g) < 1e-5f && Math.Abs(a.b - b.b) < 1e-5f && Math.Abs(a.a - b.a) < 1e-5f;
        }
        public static bool operator !=(Color a, Color b) { return !(a == b); }
        public override bool Equals(object other) { return other is Color c && r.Equals(c.r) && g.Equals(c.g) && b.Equals(c.b) && a.Equals(c.a); }
        public override int GetHashCode() { return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1); }
        public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }

    public struct Rect {
        private float _x, _y, _width, _height;
        public Rect(float x, float y, float width, float height) { _x = x; _y = y; _width = width; _height = height; }

        public float x { get { return _x; } set { _x = value; } }
        public float y { get { return _y; } set { _y = value; } }
        public float width { get { return _width; } set { _width = value; } }
        public float height { get { return _height; } set { _height = value; } }
        public Vector2 size { get { return new Vector2(_width, _height); } set { _width = value.x; _height = value.y; } }
        /// <summary>
        /// These edges are the smaller and larger of x and x + width (or y and y + height), so a
        /// negative width or height swaps them and Contains still works; in Unity xMin is x and
        /// xMax is x + width whatever the sign.
        /// </summary>
        public float xMin { get { return Math.Min(_x, _x + _width); } }
        public float xMax { get { return Math.Max(_x, _x + _width); } }
        public float yMin { get { return Math.Min(_y, _y + _height); } }
        public float yMax { get { return Math.Max(_y, _y + _height); } }

        public bool Contains(Vector2 point) { return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax; }
        public bool Contains(Vector3 point) { return Contains((Vector2)point); }

        public static bool operator ==(Rect a, Rect b) { return a._x == b._x && a._y == b._y && a._width == b._width && a._height == b._height; }
        public static bool operator !=(Rect a, Rect b) { return !(a == b); }
        public override bool Equals(object other) { return other is Rect r && this == r; }
        public override int GetHashCode() { return _x.GetHashCode() ^ (_width.GetHashCode() << 2) ^ (_y.GetHashCode() >> 2) ^ (_height.GetHashCode() >> 1); }
        public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", _x, _y, _width, _height); }
    }

    public struct Bounds {
        private Vector3 _center, _extents;
        public Bounds(Vector3 center, Vector3 size) { _center = center; _extents = size * 0.5f; }

        public Vector3 center { get { return _center; } set { _center = value; } }
        public Vector3 size { get { return _extents * 2f; } set { _extents = value * 0.5f; } }
        public Vector3 extents { get { return _extents; } set { _extents = value; } }
        public Vector3 min { get { return _center - _extents; } }
        public Vector3 max { get { return _center + _extents; } }
        public override string ToString() { return "Center: " + _center + ", Extents: " + _extents; }
    }

    public struct Ray {
        private Vector3 _origin, _direction;
        public Ray(Vector3 origin, Vector3 direction) { _origin = origin; _direction = direction.normalized; }
        public Vector3 origin { get { return _origin; } set { _origin = value; } }
        public Vector3 direction { get { return _direction; } set { _direction = value.normalized; } }
        public override string ToString() { return "Origin: " + _origin + ", Dir: " + _direction; }
    }

    public sealed class Random {
        private static System.Random _random = new System.Random();
        private static int _seed;

        public static int seed { get { return _seed; } set { _seed = value; _random = new System.Random(value); } }
        /// <summary>
        /// NextDouble stays below 1, so value never gives 1 here and the float Range below never
        /// returns max, while Unity's can return both ends.
        /// </summary>
        public static float value { get { return (float)_random.NextDouble(); } }
        /// <summary>Integers: min inclusive, max exclusive (min if max &lt;= min).</summary>
        public static int Range(int min, int max) { return max <= min ? min : _random.Next(min, max); }
        /// <summary>Floats: both ends inclusive.</summary>
        public static float Range(float min, float max) { return min + (max - min) * (float)_random.NextDouble(); }
        public static Vector3 insideUnitSphere {
            get {
                Vector3 p;
                do { p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); } while (p.sqrMagnitude > 1f);
                return p;
            }
        }
    }

    public struct LayerMask {
        private static readonly string[] _builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        /// <summary>User layers by name: the project's layer names (its tag manager is not in the repository) get 8..31 in order of first use.</summary>
        private static readonly Dictionary<string, int> UserLayers = new Dictionary<string, int>();
        private int _mask;

        public int value { get { return _mask; } set { _mask = value; } }
        public static implicit operator int(LayerMask mask) { return mask._mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { _mask = intVal }; }

        /// <summary>
        /// Layer names are resolved without the project's settings: the built-in names keep their
        /// numbers, and any other new name takes the next free user layer up to 31, where Unity
        /// returns -1 for a name the project does not define.
        /// </summary>
        public static int NameToLayer(string layerName) {
            int i = Array.IndexOf(_builtIn, layerName);
            if (i >= 0 && layerName != "") return i;
            if (string.IsNullOrEmpty(layerName)) return -1;
            if (!UserLayers.TryGetValue(layerName, out int layer)) {
                if (UserLayers.Count >= 24) return -1;
                UserLayers[layerName] = layer = 8 + UserLayers.Count;
            }
            return layer;
        }
    }

    public struct Keyframe {
        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent) {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    /// <summary>Keys evaluated by cubic Hermite interpolation with each key's tangents; clamped before the first and after the last key.</summary>
    public class AnimationCurve {
        private List<Keyframe> _keys = new List<Keyframe>();
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys {
            get { return _keys.ToArray(); }
            set { _keys = new List<Keyframe>(value ?? new Keyframe[0]); _keys.Sort((a, b) => a.time.CompareTo(b.time)); }
        }
        public int length { get { return _keys.Count; } }

        public float Evaluate(float time) {
            if (_keys.Count == 0) return 0f;
            if (time <= _keys[0].time) return _keys[0].value;
            if (time >= _keys[_keys.Count - 1].time) return _keys[_keys.Count - 1].value;
            int i = 1;
            while (_keys[i].time < time) i++;
            Keyframe k0 = _keys[i - 1], k1 = _keys[i];
            float dt = k1.time - k0.time;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * dt * k0.outTangent
                 + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * dt * k1.inTangent;
        }
    }
}
