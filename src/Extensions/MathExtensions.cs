/*
 * Exposes the MathX helpers as extension methods on float, double, int and long, so they can be
 * called on a value, and adds counted loop helpers. The math members only reorder arguments and
 * forward them. The loop members all end in the two For methods, which run a callback over a
 * half-open integer range.
 */
using garsaLio.Maths;

namespace garsaLio.Extensions;

public static class MathExtensions
{
    /// <summary>
    /// The receiver is the start value; InterpolateBetween below makes the percentage the receiver
    /// instead, with the same call to MathX.
    /// </summary>
    public static float InterpolateTo(this float a, float b, float percentage, bool allowOverflow = false) => MathX.Interpolate(a, b, percentage, allowOverflow);
    public static double InterpolateTo(this double a, double b, double percentage, bool allowOverflow = false) => MathX.Interpolate(a, b, percentage, allowOverflow);

    public static float InterpolateBetween(this float percentage, float a, float b, bool allowOverflow = false) => MathX.Interpolate(a, b, percentage, allowOverflow);
    public static double InterpolateBetween(this double percentage, double a, double b, bool allowOverflow = false) => MathX.Interpolate(a, b, percentage, allowOverflow);


    public static float Cap(this float value, float min, float max) => MathX.Cap(value, min, max);
    public static double Cap(this double value, double min, double max) => MathX.Cap(value, min, max);
    public static int Cap(this int value, int min, int max) => MathX.Cap(value, min, max);
    public static long Cap(this long value, long min, long max) => MathX.Cap(value, min, max);

    public static float CapMin(this float value, float min) => MathX.CapMin(value, min);
    public static double CapMin(this double value, double min) => MathX.CapMin(value, min);
    public static int CapMin(this int value, int min) => MathX.CapMin(value, min);
    public static long CapMin(this long value, long min) => MathX.CapMin(value, min);

    public static float CapMax(this float value, float max) => MathX.CapMax(value, max);
    public static double CapMax(this double value, double max) => MathX.CapMax(value, max);
    public static int CapMax(this int value, int max) => MathX.CapMax(value, max);
    public static long CapMax(this long value, long max) => MathX.CapMax(value, max);


    public static float CapPercentage(this float percentage) => MathX.CapPercentage(percentage);
    public static double CapPercentage(this double percentage) => MathX.CapPercentage(percentage);
    public static float CapNormalize(this float value) => MathX.CapNormalize(value);
    public static double CapNormalize(this double value) => MathX.CapNormalize(value);



    /// <summary>
    /// When max is omitted, it defaults to the largest value of the type.
    /// </summary>
    public static float Reverse(this float value, float max = float.MaxValue) => MathX.Reverse(value, max);
    public static double Reverse(this double value, double max = double.MaxValue) => MathX.Reverse(value, max);
    public static int Reverse(this int value, int max = int.MaxValue) => MathX.Reverse(value, max);
    public static long Reverse(this long value, long max = long.MaxValue) => MathX.Reverse(value, max);
    public static float ReversePercentage(this float percentage) => MathX.ReversePercentage(percentage);
    public static double ReversePercentage(this double percentage) => MathX.ReversePercentage(percentage);
  
    

    public static float OneMinus(this float value) => MathX.OneMinus(value);
    public static double OneMinus(this double value) => MathX.OneMinus(value);
    /// <summary>
    /// Defaults min and max to 0 and 100 when only the value is given.
    /// </summary>
    public static float Percentage(this float value, float min = 0f, float max = 100f) => MathX.Percentage(value, min, max);
    public static double Percentage(this double value, double min = 0, double max = 100) => MathX.Percentage(value, min, max);
    public static float Remap(this float value, float fromMin, float fromMax, float toMin, float toMax) => MathX.Remap(value, fromMin, fromMax, toMin, toMax);
    public static double Remap(this double value, double fromMin, double fromMax, double toMin, double toMax) => MathX.Remap(value, fromMin, fromMax, toMin, toMax);
    /// <summary>
    /// Only a float overload exists.
    /// </summary>
    public static float Overflow(this float value, float max) => MathX.Overflow(value, max);

    
    /// <summary>
    /// Calls back with from up to but not including to; when from is at least to, no call is made.
    /// This is not an extension method, so it is called on the class.
    /// </summary>
    public static void For(int from, int to, Action<int> callback)
    {
        for (int i = from; i < to; i++)
            callback(i);
    }

    /// <summary>
    /// Runs every callback immediately and collects the results into a list before returning,
    /// rather than yielding lazily, so side effects happen at call time.
    /// </summary>
    public static IEnumerable<T> For<T>(int from, int to, Func<int, T> callback)
    {
        List<T> list = [];

        for (int i = from; i < to; i++)
            list.Add(callback(i));

        return list;
    }

    /// <summary>
    /// The receiver is the exclusive end: 3.AsForTo(0, cb) calls cb with 0, 1 and 2. This overload
    /// only swaps the arguments into the one below.
    /// </summary>
    public static void AsForTo(this int to, int from, Action<int> callback) => AsForTo(to, callback, from);
    public static void AsForTo(this int to, Action<int> callback, int from = 0) => For(from, to, callback);
    public static IEnumerable<T> AsForTo<T>(this int to, Func<int, T> callback, int from = 0) => For(from, to, callback);

    /// <summary>
    /// The receiver is the inclusive start: 2.AsForFrom(5, cb) calls cb with 2, 3 and 4.
    /// </summary>
    public static void AsForFrom(this int from, int to, Action<int> callback) => For(from, to, callback);
    public static IEnumerable<T> AsForFrom<T>(this int from, int to, Func<int, T> callback) => For(from, to, callback);
}
