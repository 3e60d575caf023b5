using System;

namespace garsaLio.ExtensionsLegacy
{
    [Obsolete]
    public static class HumanReadableExtensions
    {
        public enum HumanByteUnit { B, KB, MB, GB, TB, PB, EB, ZB, YB }
        public enum HumanByteUnitName { Byte, Kilobyte, Megabyte, Gigabyte, Terabyte, Petabyte, Exabyte, Zettabyte, Yottabyte }

        /// <summary>
        /// Gets the file size type.
        /// </summary>
        /// <param name="input">The file size.</param>
        public static HumanByteUnit GetHumanByteUnit(this int input)
        {
            return GetHumanByteUnit((double)input);
        }

        /// <summary>
        /// Gets the file size type.
        /// </summary>
        /// <param name="input">The file size.</param>
        public static HumanByteUnit GetHumanByteUnit(this long input)
        {
            return GetHumanByteUnit((double)input);
        }

        /// <summary>
        /// Gets the file size type.
        /// </summary>
        /// <param name="input">The file size.</param>
        public static HumanByteUnit GetHumanByteUnit(this double input)
        {
            // Moves to the next unit while the value is at least 1 in that unit: 1500 is 1.5 in KB
            // but 0.0015 in MB, so KB. Values below 1000, including negatives, give B; the loop
            // does not stop at YB.
            int i;
            for (i = 0; Math.Floor(input.ConvertToHumanByteUnit((HumanByteUnit)i + 1)) > 0; i++) ;
            return (HumanByteUnit)i;
        }

        public static double ConvertToHumanByteUnit(this int input, HumanByteUnit unit)
        {
            return ConvertToHumanByteUnit((double)input, unit);
        }

        public static double ConvertToHumanByteUnit(this long input, HumanByteUnit unit)
        {
            return ConvertToHumanByteUnit((double)input, unit);
        }

        /// <summary>
        /// Decimal steps of 1000, not 1024: 2,500,000 bytes in MB is 2.5.
        /// </summary>
        public static double ConvertToHumanByteUnit(this double input, HumanByteUnit unit)
        {
            return input / Math.Pow(1000.0, (int)unit);
        }

        public static long ConvertFromHumanByteUnit(this double input, HumanByteUnit unit)
        {
            // Truncates toward zero when cast, so 1.0000005 KB gives 1000 bytes.
            return (long)(input * Math.Pow(1000.0, (int)unit));
        }

        /// <summary>
        /// To the human readable file size.
        /// </summary>
        /// <param name="input">The file size.</param>
        public static string ToHumanByteSize(this int input)
        {
            return ToHumanByteSize((double)input);
        }

        /// <summary>
        /// To the human readable file size.
        /// </summary>
        /// <param name="input">The file size.</param>
        public static string ToHumanByteSize(this long input)
        {
            return ToHumanByteSize((double)input);
        }

        /// <summary>
        /// To the human readable file size.
        /// </summary>
        /// <param name="input">The file size.</param>
        public static string ToHumanByteSize(this double input)
        {
            return ToHumanByteSize(input, GetHumanByteUnit(input), false);
        }

        /// <summary>
        /// To the human readable file size.
        /// </summary>
        /// <param name="input">The file size.</param>
        /// <param name="type">The type.</param>
        /// <param name="useFullName">if set to <c>true</c> [use full name].</param>
        public static string ToHumanByteSize(this int input, HumanByteUnit type, bool useFullName = false)
        {
            return ToHumanByteSize((double)input, type, useFullName);
        }

        /// <summary>
        /// To the human readable file size.
        /// </summary>
        /// <param name="input">The file size.</param>
        /// <param name="type">The type.</param>
        /// <param name="useFullName">if set to <c>true</c> [use full name].</param>
        public static string ToHumanByteSize(this long input, HumanByteUnit type, bool useFullName = false)
        {
            return ToHumanByteSize((double)input, type, useFullName);
        }

        /// <summary>
        /// To the human readable file size.
        /// </summary>
        /// <param name="input">The file size.</param>
        /// <param name="type">The type.</param>
        /// <param name="useFullName">if set to <c>true</c> [use full name].</param>
        public static string ToHumanByteSize(this double input, HumanByteUnit type, bool useFullName = false)
        {
            var byteSize = input;
            if (type != HumanByteUnit.B) byteSize = input.ConvertToHumanByteUnit(type);

            // Rounded to two decimals and printed with the current culture, so 1234567 becomes
            // "1.23 MB"; the full name comes from the parallel enum with the same ordinal.
            return $"{Math.Round(byteSize, 2)} {(useFullName ? ((HumanByteUnitName)type).ToString() : type.ToString())}";
        }
    }
}
