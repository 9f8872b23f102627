// Stand-in for the Unity engine, not the engine: the value types, time, input, logging, gizmos and the
// small components that src/ calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 up => new Vector2(0, 1);
        public static Vector2 left => new Vector2(-1, 0);
        public static Vector2 right => new Vector2(1, 0);
        public float magnitude => MathF.Sqrt(x * x + y * y);
        public Vector2 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public override string ToString() => $"({x:0.00}, {y:0.00})";
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public static Quaternion identity => new Quaternion { w = 1 };
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color green => new Color(0, 1, 0);
        public static Color blue => new Color(0, 0, 1);
        public static Color white => new Color(1, 1, 1);
        public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();

        /// <summary>
        /// The upper bound is exclusive.
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive) => rng.Next(minInclusive, maxExclusive);
        /// <summary>
        /// Never returns max itself, because NextDouble stays below 1, unlike Unity, whose float
        /// overload includes max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale = 1;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Gizmos
    {
        public static Color color;

        public static void DrawWireCube(Vector3 center, Vector3 size) =>
            Console.WriteLine($"gizmo {color}: wire box at {(Vector2)center} size {(Vector2)size}");
    }

    public enum KeyCode { Escape = 27, S = 115 }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class SpriteRenderer : Component
    {
        public bool flipX;
        public Color color = new Color(1, 1, 1);
    }

    public class Animator : Component
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public bool GetBool(string name) => bools.TryGetValue(name, out var value) && value;
        public void SetBool(string name, bool value) => bools[name] = value;
    }

    /// <summary>
    /// Keys and buttons by name: a press is down for one frame only, a held key stays until released.
    /// </summary>
    public static class Input
    {
        static readonly HashSet<string> down = new HashSet<string>(), held = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKeyDown(KeyCode key) => down.Contains(key.ToString());
        public static bool GetKey(KeyCode key) => held.Contains(key.ToString()) || GetKeyDown(key);
        public static bool GetButtonDown(string buttonName) => down.Contains(buttonName);
        /// <summary>
        /// Returns the value the host set straight away, unlike Unity, where a keyboard axis moves
        /// toward its target over several frames.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var value) ? value : 0;

        /// <summary>
        /// Host side: a key (KeyCode name) or button that is down in the next frame.
        /// </summary>
        public static void Press(string name) => down.Add(name);

        public static void Hold(string name, bool on)
        {
            if (on) held.Add(name); else held.Remove(name);
        }

        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        internal static void EndFrame() => down.Clear();

        internal static void Reset()
        {
            down.Clear();
            held.Clear();
            axes.Clear();
        }
    }
}

namespace UnityEngine.UI
{
    public class Slider : Component
    {
        float current;

        /// <summary>
        /// Kept between 0 and 1.
        /// </summary>
        public float value { get => current; set => current = Math.Clamp(value, 0, 1); }
    }
}
