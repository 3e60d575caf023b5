/*
 * Compares, prints and creates byte sequences. Every ContentEquals overload ends in the
 * six-argument form, which returns false unless the lengths match and then compares element by
 * element at the given offsets.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace garsaLio.ExtensionsLegacy
{
    [Obsolete]
    public static class ByteArrayExtensions
    {
        public static bool ContentEquals(this IEnumerable<byte> a, IEnumerable<byte> b) => ContentEquals(a, b, 0, a.Count(), 0, b.Count());
        /// <summary>
        /// Compares all of a against b from offset, over min(a.Count, b.Count - offset) bytes. For
        /// example, a of 3 bytes and b of 5 with offset 2 gives 3, matching a against b[2..4]. If a
        /// is longer than that remainder, the lengths differ and the result is false.
        /// </summary>
        public static bool ContentEquals(this IEnumerable<byte> a, IEnumerable<byte> b, int offset) => ContentEquals(a, b, offset, Math.Min(a.Count(), b.Count() - offset));
        public static bool ContentEquals(this IEnumerable<byte> a, IEnumerable<byte> b, int offset, int lenght) => ContentEquals(a, b, 0, a.Count(), offset, lenght);
        public static bool ContentEquals(this IEnumerable<byte> a, IEnumerable<byte> b, int aOffset, int aLenght, int bOffset, int bLenght)
        {
            if (aLenght == bLenght)
            {
                for (int i = 0; i < aLenght; i++)
                {
                    if (a.ElementAt(i + aOffset) != b.ElementAt(i + bOffset)) return false;
                }
            }
            else return false;
            return true;
        }

        public static string ToContentString(this IEnumerable<byte> array, string name = "byte")
        {
            // Relies on EnumerableExtensions.ToString, so bytes 0x0A and 0xFF print as "byte[2]
            // {0A, FF}".
            return $"{name}[{array.Count()}] {{{array.ToString(", ", (b) => $"{b:X2}")}}}";
        }

        public static byte[] CreateRandom(int size)
        {
            byte[] value = new byte[size];
            RandomNumberGenerator.Fill(value);
            return value;
        }
    }
}
