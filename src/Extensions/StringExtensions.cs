/*
 * String versions of the builder helpers: Cut returns a trimmed copy, and FromHexadecimalString
 * turns pairs of hex digits into bytes.
 */
using System;

namespace garsaLio.Extensions
{
    public static class StringExtensions
    {
        public static string Cut(this string s, int count)
        {
            if (count < 0)
            {
                return s.Remove(s.Length + count, (count * -1));
            }
            else
            {
                return s.Remove(0, count);
            }
        }

        /// <summary>
        /// Odd lengths are rejected up front. Each two-character pair, in either case, becomes one
        /// byte, so "0aFF" yields 0x0A, 0xFF.
        /// </summary>
        public static byte[] FromHexadecimalString(this string input)
        {
            if (input.Length % 2 != 0) throw new ArgumentOutOfRangeException(nameof(input));

            byte[] value = new byte[input.Length / 2];
            for (int i = 0; i < input.Length; i += 2)
            {
                value[i / 2] = Convert.ToByte(input.Substring(i, 2), 16);
            }

            return value;
        }
    }
}
