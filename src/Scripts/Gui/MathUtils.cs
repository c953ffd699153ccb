using UnityEngine;
using System;

public class MathUtils
{
    public delegate float EaseEquation(float start, float end, float t);

    public static float EaseInSine(float start, float end, float t)
    {
        return start + (end - start) * (1f - Mathf.Cos(Mathf.Clamp01(t) * Mathf.PI * 0.5f));
    }

    public static float EaseOutQuad(float start, float end, float t)
    {
        t = Mathf.Clamp01(t);
        return start - (end - start) * t * (t - 2f);
    }

    public static float EaseInOutQuad(float start, float end, float t)
    {
        t = Mathf.Clamp01(t) * 2f;
        if (t < 1f)
            return start + (end - start) * 0.5f * t * t;
        t -= 1f;
        return start - (end - start) * 0.5f * (t * (t - 2f) - 1f);
    }

    public static float DistanceVector2d(Vector2 a, Vector2 b)
    {
        return Vector2.Distance(a, b);
    }

    // "x,y,z,w": missing parts are 0
    public static Vector4 ParseVector4(string text)
    {
        string[] parts = text.Split(',');
        float[] v = new float[4];
        for (int i = 0; i < parts.Length && i < 4; i++)
            v[i] = float.Parse(parts[i].Trim(), System.Globalization.CultureInfo.InvariantCulture);
        return new Vector4(v[0], v[1], v[2], v[3]);
    }

    public static EaseEquation GetEaseEquationByName(string name, string XMLFile)
    {
        switch (name.Trim())
        {
            case "Linear": return Mathf.Lerp;
            case "EaseInSine": return EaseInSine;
            case "EaseOutQuad": return EaseOutQuad;
            case "EaseInOutQuad": return EaseInOutQuad;
        }
        Debug.LogError("Ease equation not found:" + name + ": " + XMLFile);
        return EaseInOutQuad;
    }
}
