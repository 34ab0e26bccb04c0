// Stand-in for the Unity engine's value types and small statics (UnityEngine): colours, vectors,
// key codes, time and sprites, with only what the plug-in, the example and the tests use.
using System;
using System.Globalization;
using System.Linq;

namespace UnityEngine;

public struct Color
{
    public float r, g, b, a;

    public Color(float r, float g, float b, float a)
    {
        this.r = r;
        this.g = g;
        this.b = b;
        this.a = a;
    }

    public static Color white => new(1f, 1f, 1f, 1f);

    public override string ToString() => FormattableString.Invariant($"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})");
}

public static class ColorUtility
{
    public static string ToHtmlStringRGBA(Color c) =>
        string.Concat(new[] { c.r, c.g, c.b, c.a }.Select(v => ((int)Math.Round(Mathf.Clamp(v, 0f, 1f) * 255)).ToString("X2")));

    /// <summary>Reads #RRGGBB or #RRGGBBAA.</summary>
    public static bool TryParseHtmlString(string html, out Color color)
    {
        color = default;
        // Here a leading '#' is optional and only six or eight hex digits parse, unlike Unity,
        // which also takes #RGB and #RGBA and reads a string without '#' as a colour name such as
        // red.
        var hex = html.TrimStart('#');
        if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v))
            return false;
        if (hex.Length == 6) v = (v << 8) | 0xFF;
        color = new Color((v >> 24) / 255f, ((v >> 16) & 0xFF) / 255f, ((v >> 8) & 0xFF) / 255f, (v & 0xFF) / 255f);
        return true;
    }
}

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    public static Vector2 zero => new(0f, 0f);
    public static Vector2 one => new(1f, 1f);
    public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
}

public struct Vector3
{
    public float x, y, z;
}

public struct Vector4
{
    public float x, y, z, w;
}

public struct Quaternion
{
    public float x, y, z, w;
}

public static class Mathf
{
    public static float Abs(float f) => Math.Abs(f);
    public static float Min(float a, float b) => Math.Min(a, b);
    public static float Max(float a, float b) => Math.Max(a, b);
    public static int Max(int a, int b) => Math.Max(a, b);
    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
}

public static class Time
{
    /// <summary>
    /// This time moves only in Frames.Run, 0.1 s a frame, unlike Unity's real time since startup.
    /// </summary>
    public static float unscaledTime { get; internal set; }
    // Not read by the plug-in: it ties an input press to the frame it was made for.
    public static int frameCount { get; internal set; }
}

public class Sprite : Object { }

public class RectOffset
{
    public int left, right, top, bottom;

    public RectOffset(int left, int right, int top, int bottom)
    {
        this.left = left;
        this.right = right;
        this.top = top;
        this.bottom = bottom;
    }
}

public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight }

public enum KeyCode
{
    None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
    Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
    A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
    RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, RightCommand, LeftCommand,
    LeftWindows = 311, RightWindows = 312,
}
