// Stand-in for the Unity engine's value types and static services (the engine is not here): math,
// Time, Random, Debug, PlayerPrefs, Input, Camera, Application and Handheld. No device, no rendering.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0f, 0f);
        public static Vector2 one => new Vector2(1f, 1f);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y) : this(x, y, 0f) { }
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static float Distance(Vector3 a, Vector3 b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Quaternion
    {
        public Vector3 eulerAngles;
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color red => new Color(1f, 0f, 0f);
        public static Color black => new Color(0f, 0f, 0f);
        public static Color white => new Color(1f, 1f, 1f);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents => size * 0.5f;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public Vector3 ClosestPoint(Vector3 p) =>
            new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
        public float SqrDistance(Vector3 p)
        {
            var d = p - ClosestPoint(p);
            return d.x * d.x + d.y * d.y + d.z * d.z;
        }
    }

    public static class Mathf
    {
        public const float Rad2Deg = 57.29578f;
        public static float Floor(float f) => (float)Math.Floor(f);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => Clamp(v, 0f, 1f);
    }

    public static class Time
    {
        /// <summary>
        /// Plain fields that nothing in this stub advances; Unity updates them each frame.
        /// </summary>
        public static float deltaTime, unscaledDeltaTime, time, realtimeSinceStartup;
        public static float timeScale = 1f;
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        /// <summary>
        /// Seeds a System.Random, so a given seed yields other numbers than Unity's generator does.
        /// </summary>
        public static void InitState(int seed) { random = new System.Random(seed); }
        /// <summary>Integer range: max exclusive (a range of one number, min == max, gives min).</summary>
        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);
        /// <summary>
        /// max itself is never drawn here, since NextDouble stays below one; Unity's float Range
        /// includes max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Held in memory only, so values are gone when the process ends; Unity's PlayerPrefs are
        /// saved to disk.
        /// </summary>
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public static void SetInt(string key, int value) => ints[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => ints.TryGetValue(key, out var v) ? v : defaultValue;
    }

    public enum KeyCode { None, Escape }

    public struct Touch { public int fingerId; public Vector2 position; }

    /// <summary>Keys, pointer and touches as the host delivers them; a held key lasts one frame.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> heldKeys = new HashSet<KeyCode>();
        public static Vector3 mousePosition;
        public static Touch[] touches = new Touch[0];
        public static void Hold(KeyCode key) => heldKeys.Add(key);
        public static bool GetKey(KeyCode key) => heldKeys.Contains(key);
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
    }

    /// <summary>One fixed orthographic camera: a 1080 x 1920 screen over the field x -2.5..2.5, y -2..3.</summary>
    public class Camera
    {
        /// <summary>
        /// Always this one instance and never null, unlike Unity, where main is the enabled camera
        /// tagged MainCamera or null when there is none.
        /// </summary>
        public static Camera main { get; } = new Camera();
        public Vector3 ScreenToWorldPoint(Vector3 p) =>
            new Vector3((p.x - 540f) * 5f / 1920f, (p.y - 960f) * 5f / 1920f + 0.5f, 0f);
    }

    public enum SystemLanguage { English, Japanese, Korean, Unknown }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string persistentDataPath = ".";
        public static int targetFrameRate = -1;
        public static bool isEditor => false;
        public static bool isMobilePlatform = false;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>From the machine's locale: ko is Korean, ja Japanese, anything else English.</summary>
        public static SystemLanguage systemLanguage = LanguageOf(
            Environment.GetEnvironmentVariable("LC_ALL") is string all && all.Length > 0 ? all
            : Environment.GetEnvironmentVariable("LANG") ?? "");

        public static SystemLanguage LanguageOf(string locale) =>
            locale.StartsWith("ko") ? SystemLanguage.Korean : locale.StartsWith("ja") ? SystemLanguage.Japanese : SystemLanguage.English;

        public static void Quit()
        {
            // Only calls OnApplicationQuit on each live behaviour; Unity's Quit also closes the
            // player.
            foreach (var b in Engine.Live().ToList()) Engine.Call(b, "OnApplicationQuit");
        }
    }

    public enum AndroidActivityIndicatorStyle { DontShow, Large, InversedLarge, Small, InversedSmall }

    /// <summary>The device: there is none here, so these do nothing.</summary>
    public static class Handheld
    {
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class HideInInspector : Attribute { }
}
