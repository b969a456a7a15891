// Stand-in for the Unity engine (value types, Mathf, Random, Time, Debug, attributes), written for this project.
using System;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 zero => new Vector2(0, 0);
    public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01(t); return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t); }
    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    public override string ToString() => FormattableString.Invariant($"({x}, {y})");
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public Vector3(float x, float y) { this.x = x; this.y = y; z = 0; }
    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 one => new Vector3(1, 1, 1);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public override string ToString() => FormattableString.Invariant($"({x}, {y}, {z})");
}

public struct Vector2Int
{
    public int x, y;
    public Vector2Int(int x, int y) { this.x = x; this.y = y; }
    public static Vector2Int zero => default;
    public override string ToString() => $"({x}, {y})";
}

// Rotation kept as its Euler angles; no rotation math.
public struct Quaternion
{
    public Vector3 eulerAngles;
    public static Quaternion identity => default;
    public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
}

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color black => new Color(0, 0, 0);
}

public struct Rect
{
    public float x, y, width, height;
    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
}

public static class Mathf
{
    public static int FloorToInt(float f) => (int)Math.Floor(f);
    public static int RoundToInt(float f) => (int)Math.Round(f);
    public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
    public static float Clamp01(float v) => Clamp(v, 0f, 1f);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    public static float Min(float a, float b) => a < b ? a : b;
    public static int Max(int a, int b) => a > b ? a : b;
}

public static class Random
{
    static System.Random _r = new System.Random();
    public static int Range(int min, int max) => max <= min ? min : _r.Next(min, max);
    /// <summary>
    /// This never returns max, because NextDouble stays below 1. Unity's float Range can return
    /// max.
    /// </summary>
    public static float Range(float min, float max) => min + (float)_r.NextDouble() * (max - min);
}

public static class Time
{
    internal static int _frame, _levelFrame;
    /// <summary>
    /// Time is the frame count times a fixed FrameTime, so deltaTime never varies. Unity uses
    /// measured frame times.
    /// </summary>
    internal static double Now => _frame * (double)Engine.FrameTime;
    public static float time => (float)Now;
    public static float deltaTime => Engine.FrameTime;
    public static float timeSinceLevelLoad => (float)((_frame - _levelFrame) * (double)Engine.FrameTime);
}

public static class Debug
{
    public static void Log(object message) => Engine.Log(message?.ToString() ?? "Null");
}

public class YieldInstruction { }
public sealed class WaitForSeconds : YieldInstruction
{
    internal float _s;
    public WaitForSeconds(float seconds) { _s = seconds; }
}

[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
/// <summary>
/// min and max are dropped here; Unity's RangeAttribute keeps them as fields.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public sealed class RequireComponent : Attribute { public Type m_Type0; public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; } }
