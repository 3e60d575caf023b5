/*
 * Joins sequence items into strings, with optional per-item formatting or numeric format strings,
 * and adds loop helpers and element-wise comparison. Every string overload funnels into the
 * delimiter-based ToString, and the ContentEquals overloads all narrow down to the six-argument
 * version that compares by index.
 */
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;

namespace garsaLio.Extensions;

public static class EnumerableExtensions
{
    public static string ToString<T>(this IEnumerable<T> e, Func<object, string> formatting) => e.ToString("", formatting);
    public static string ToString<T>(this IEnumerable<T> e, char delimiter, Func<object, string>? formatting = null) => e.ToString($"{delimiter}", formatting);

    /// <summary>
    /// Appends each item followed by the delimiter; without a formatter a null item contributes an
    /// empty string. If nothing was appended, the trimming step is skipped and an empty string is
    /// returned.
    /// </summary>
    public static string ToString<T>(this IEnumerable<T> e, string delimiter, Func<object, string>? formatting = null)
    {
        var sb = new StringBuilder();

        foreach (T t in e)
            sb.Append($"{(formatting == null ? t?.ToString() : formatting(t!))}{delimiter}");

        if (sb.Length > 0)
            sb.Cut(-delimiter.Length);

        return sb.ToString();
    }

    public static string Print<T>(this IEnumerable<T> e) => e.ToString(",");

    /// <summary>
    /// Counts and then formats the sequence, so it is enumerated twice; for bytes {1, 255} named k
    /// the result is "k[2] {01, FF}".
    /// </summary>
    public static string PrintHexadecimal<T>(this IEnumerable<byte> e, string name) => $"{name}[{e.Count()}] {{{e.ToString(", ", b => $"{b:X2}")}}}";


    /// <summary>
    /// Each element is padded to two digits a byte of its type, so the result reads back with
    /// FromHexadecimalString.
    /// </summary>
    public static string ToHexadecimalString<T>(this IEnumerable<T> e, bool lowercase = false) where T : unmanaged, IComparable, IComparable<T>, IConvertible, IEquatable<T>, IFormattable => e.ToNumericFormatString($"{(lowercase ? "x" : "X")}{Unsafe.SizeOf<T>() * 2}");

    public static string ToNumericFormatString<T>(this IEnumerable<T> e, string format) where T : unmanaged, IComparable, IComparable<T>, IConvertible, IEquatable<T>, IFormattable => e.ToNumericFormatString(format, CultureInfo.CurrentCulture);

    /// <summary>
    /// Each value is boxed to IFormattable and the results are joined with no delimiter, so an int
    /// 255 with "X8" gives "000000FF".
    /// </summary>
    public static string ToNumericFormatString<T>(this IEnumerable<T> e, string format, CultureInfo culture) where T : unmanaged, IComparable, IComparable<T>, IConvertible, IEquatable<T>, IFormattable => e.ToString(v => ((IFormattable)v).ToString(format, culture));



    public static void ForEach<T>(this IEnumerable<T> e, Action<T> action)
    {
        foreach (T b in e)
            action(b);
    }

    /// <summary>
    /// Returns null when every call succeeded. Otherwise it returns the last exception caught, or
    /// the first one when stopOnError ends the loop.
    /// </summary>
    public static Exception? TryForEach<T>(this IEnumerable<T> e, Action<T> action, bool stopOnError = false)
    {
        Exception? exception = null;

        foreach (T b in e)
        {
            try
            {
                action(b);
            }
            catch (Exception ex)
            {
                exception = ex;

                if (stopOnError)
                    break;
            }
        }

        return exception;
    }


    public static bool ContentEquals<T>(this IEnumerable<T> a, IEnumerable<T> b) => a.ContentEquals(b, 0, b.Count());

    /// <summary>
    /// Requires a to fit inside b after offset. For a=[2,3], b=[1,2,3] and offset 1, the length is
    /// min(2, 2)=2, which matches a's count, so the elements are compared.
    /// </summary>
    public static bool ContentEquals<T>(this IEnumerable<T> a, IEnumerable<T> b, int offset) => a.ContentEquals(b, offset, Math.Min(a.Count(), b.Count() - offset));

    public static bool ContentEquals<T>(this IEnumerable<T> a, IEnumerable<T> b, int offset, int length) => a.ContentEquals(0, a.Count(), b, offset, length);

    /// <summary>
    /// Lengths must match before any element is read; each ElementAt call may re-walk a sequence
    /// that is not a list.
    /// </summary>
    public static bool ContentEquals<T>(this IEnumerable<T> a, int aOffset, int aLenght, IEnumerable<T> b, int offset, int length)
    {
        if(aLenght != length)
            return false;

        for (int i = 0; i < aLenght; i++)
        {
            if(!a.ElementAt(i + aOffset).Equals(b.ElementAt(i + offset)))
                return false;
        }

        return true;
    }
}
