using UnityEngine;

/// <summary>
/// Utility class to calculate animation progress with easing.
/// </summary>
public class EasingFunctions
{
    #region Easing functions

    /// <summary>
    /// Modeled after the parabola y = x^2
    /// </summary>
    public static float SmoothStart2(float t)
    {
        // t = 0.5 gives 0.25: slow at the start, full speed at the end.
        return t * t;
    }

    /// <summary>
    /// Modeled after the parabola y = -x^2 + 2x
    /// </summary>
    public static float SmoothStop2(float t)
    {
        float oneMinusT = 1f - t;
        // t = 0.5 gives 0.75, the mirror of SmoothStart2 with a fast start.
        return 1f - oneMinusT * oneMinusT;
    }

    /// <summary>
    /// Modeled after the line y = x
    /// </summary>
    public static float CrossFade(float a, float b, float t)
    {
        // Not clamped: t outside 0..1 extrapolates, e.g. a = 10, b = 20, t = 1.5 gives 25.
        return a + t * (b - a);
    }

    ///<summary>
    ///Modeled after the line y = x
    ///</summary>
    public static float Scale(float a, float t)
    {
        return t * a;
    }

    ///<summary>
    ///Modeled after the parabolic y = x^2
    ///</summary>
    public static float Arch(System.Func<float, float> a, float t)
    {
        // Zero at both ends when a(0) = 0; with SmoothStart2, t = 0.5 gives 0.25 * 0.25 = 0.0625.
        return a(t) * a(1 - t);
    }


    ///<summary>
    ///Modeled after the piecewise y = |x|
    ///</summary>
    public static float BounceClampBottom(float t) { return Mathf.Abs(t); }

    ///<summary>
    ///Modeled after the piecewise y = 1 - |x|
    ///</summary>
    public static float BounceClampTop(float x) { return 1.0f - Mathf.Abs(x); }

    ///<summary>
    ///Modeled after the piecewise y = -|x| + 1, y = |x|
    ///</summary>
    public static float BounceClampBottomTop(float x) { return BounceClampTop(BounceClampBottom(x)); }


    /// <summary>
    /// Cubic Bezier curve function with normalized end points
    /// </summary>
    public static float NormalizedBezier3(float B, float C, float t)
    {
        float u = 1 - t;
        float tt = t * t;
        float uu = u * u;
        float ttt = tt * t;

        // Bernstein form with P0 = 0 and P3 = 1, so t = 0 gives 0 and t = 1 gives 1; B and C are
        // the inner control values.
        return (3 * B) * uu * t + (3 * C) * u * tt + ttt;
    }

    public static float NormalizedBezier7(float B, float C, float D, float E, float F, float G, float t)
    {
        float u = 1 - t;
        float tt = t * t;
        float uu = u * u;
        float ttt = tt * t;
        float uuu = uu * u;
        float tttt = tt * tt;
        float uuuu = uu * uu;
        float t5 = ttt * tt;
        float u5 = uuu * uu;
        float t6 = ttt * ttt;
        float u6 = uuu * uuu;
        float t7 = ttt * tt * tt;

        // Degree-7 Bernstein terms with binomial weights 1, 7, 21, 35, 35, 21, 7, 1; the end
        // points are fixed at 0 and 1.
        return (7 * B) * u6 * t + (21 * C) * u5 * tt + (35 * D) * uuuu * ttt +
            (35 * E) * uuu * tttt + (21 * F) * uu * t5 + (7 * G) * u * t6 + t7;
    }

    public static float BounceEaseOut(float t)
    {
        // Four parabolas scaled by 121/16 that reach 1 at t = 4/11, 8/11, 10/11 and 1; each later
        // bounce dips less, to 3/4, 15/16 and then 63/64.
        if (t < 4 / 11f)
        {
            return (121 * t * t) / 16;
        }
        else if (t < 8 / 11f)
        {
            t = t - 6 / 11f;
            return 121 / 16f * t * t + 3 / 4f;
        }
        else if (t < 10 / 11.0)
        {
            t = t - 9 / 11f;
            return 121 / 16f * t * t + 15 / 16f;
        }
        else
        {
            t = t - 21 / 22f;
            return 121 / 16f * t * t + 63 / 64f;
        }
    }

    public static float BounceEaseIn(float t)
    {
        return BounceEaseOut(1 - t);
    }
    
    #endregion
}
