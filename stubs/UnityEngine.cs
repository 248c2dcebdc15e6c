// Stand-in for UnityEngine, the game engine the game runs on: only the colours, vectors, maths,
// random numbers and log that the mod uses. Random is a small seeded generator of its own.
using System;
using System.Linq;

namespace UnityEngine;

public record struct Color(float r, float g, float b, float a)
{
    public Color(float r, float g, float b) : this(r, g, b, 1f) { }
    public static Color red => new(1f, 0f, 0f);
    public static Color green => new(0f, 1f, 0f);
    public static Color blue => new(0f, 0f, 1f);
    public static Color yellow => new(1f, 1f, 0f);

    public static Color Lerp(Color a, Color b, float t)
    {
        t = Mathf.Clamp01(t);
        return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }

    public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
}

public record struct Vector2(float x, float y)
{
    public static Vector2 zero => default;
    public float magnitude => (float)Math.Sqrt(x * x + y * y);
    public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
    public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
    public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * Mathf.Clamp01(t);
    public override string ToString() => $"({x:F2}, {y:F2})";
}

public static class Mathf
{
    public const float PI = (float)Math.PI;
    public static float Pow(float f, float p) => (float)Math.Pow(f, p);
    public static float Sin(float f) => (float)Math.Sin(f);
    public static int Abs(int value) => Math.Abs(value);
    /// <summary>
    /// With no values this throws, while Unity's Mathf.Min returns 0.
    /// </summary>
    public static float Min(params float[] values) => values.Min();
    public static int RoundToInt(float f) => (int)Math.Round(f);
    public static float Clamp01(float value) => value < 0f ? 0f : value > 1f ? 1f : value;
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    public static float InverseLerp(float a, float b, float value) => a != b ? Clamp01((value - a) / (b - a)) : 0f;
}

public static class Random
{
    public struct State
    {
        internal ulong seed;
    }

    private static ulong seed = (ulong)Environment.TickCount;

    public static State state
    {
        get => new State { seed = seed };
        set => seed = value.seed;
    }

    public static void InitState(int seed) => Random.seed = (uint)seed;

    // A 64-bit linear congruential step; its top 24 bits give a value in [0, 1).
    public static float value
    {
        get
        {
            seed = seed * 6364136223846793005UL + 1442695040888963407UL;
            return (seed >> 40) / 16777216f;
        }
    }

    public static int Range(int minInclusive, int maxExclusive) => minInclusive + (int)(value * (maxExclusive - minInclusive));
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}
