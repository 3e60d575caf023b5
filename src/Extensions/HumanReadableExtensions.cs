/*
 * Picks a decimal byte unit for a size and formats the size as a rounded value with a short or
 * full unit name. Units are powers of 1000 indexed by the enum's position, and the full name comes
 * from casting to a second enum kept in the same order.
 */
namespace garsaLio.Extensions;

public static class HumanReadableExtensions
{
    public enum HumanByteUnit
    {
        B,
        KB,
        MB,
        GB,
        TB,
        PB,
        EB,
        ZB,
        YB
    }

    public enum HumanByteUnitName
    {
        Byte,
        Kilobyte,
        Megabyte,
        Gigabyte,
        Terabyte,
        Petabyte,
        Exabyte,
        Zettabyte,
        Yottabyte
    }



    public static HumanByteUnit GetHumanByteUnit(this int input) => ((double)input).GetHumanByteUnit();
    public static HumanByteUnit GetHumanByteUnit(this long input) => ((double)input).GetHumanByteUnit();

    /// <summary>
    /// Steps up while at least one whole next unit fits. For 1,500,000 that is 1500 KB, then 1.5
    /// MB, then 0 GB stops, so the result is MB; zero, negatives and values under 1000 stay B.
    /// </summary>
    public static HumanByteUnit GetHumanByteUnit(this double input)
    {
        int power = 0;

        while (Math.Floor(input.ConvertToHumanByteUnit((HumanByteUnit)(power + 1))) > 0)
            power++;

        return (HumanByteUnit)power;
    }



    public static double ConvertToHumanByteUnit(this int input, HumanByteUnit unit) => ((double)input).ConvertToHumanByteUnit(unit);
    public static double ConvertToHumanByteUnit(this long input, HumanByteUnit unit) => ((double)input).ConvertToHumanByteUnit(unit);
    public static double ConvertToHumanByteUnit(this double input, HumanByteUnit unit) => input / Math.Pow(1000, (int)unit);
    /// <summary>
    /// The cast to long truncates toward zero.
    /// </summary>
    public static long ConvertFromHumanByteUnit(this double input, HumanByteUnit unit) => (long)(input * Math.Pow(1000, (int)unit));


    public static string ToHumanByteSize(this int input) => ((double)input).ToHumanByteSize();
    public static string ToHumanByteSize(this long input) => ((double)input).ToHumanByteSize();
    public static string ToHumanByteSize(this double input) => input.ToHumanByteSize(input.GetHumanByteUnit(), false);

    public static string ToHumanByteSize(this int input, HumanByteUnit type, bool useFullName = false) => ((double)input).ToHumanByteSize(type, useFullName);
    public static string ToHumanByteSize(this long input, HumanByteUnit type, bool useFullName = false) => ((double)input).ToHumanByteSize(type, useFullName);

    /// <summary>
    /// Rounds to two decimals and formats with the current culture, so 1,500,000 as MB prints "1.5
    /// MB", or "1.5 Megabyte" with useFullName.
    /// </summary>
    public static string ToHumanByteSize(this double input, HumanByteUnit type, bool useFullName = false)
    {
        double value = input;
        
        if(type != HumanByteUnit.B)
            value = ConvertToHumanByteUnit(input, type);

        return $"{Math.Round(value, 2)} {(useFullName ? ((HumanByteUnitName)type).ToString() : type.ToString())}";
    }
}
