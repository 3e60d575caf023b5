/*
 * Writes bytes as a hex string with two digits per byte and no separator, and parses such a string
 * back into bytes.
 */
using System;
using System.Collections.Generic;

namespace garsaLio.ExtensionsLegacy
{
    [Obsolete]
    public static class HexadecimalExtensions
    {
        public static string ToHexadecimalString(this IEnumerable<byte> input, bool lowercase = false)
        {
            return input.ToString((b) => lowercase ? $"{b:x2}" : $"{b:X2}");
        }

        /// <summary>
        /// There is no length check, so an odd length throws from Substring on the last lone
        /// character.
        /// </summary>
        public static byte[] ConvertHexadecimalStringToBytes(this string input)
        {
            var bytes = new List<byte>();
            for (int i = 0; i < input.Length; i += 2)
            {
                bytes.Add(Convert.ToByte(input.Substring(i, 2), 16));
            }
            return bytes.ToArray();
        }
    }
}
