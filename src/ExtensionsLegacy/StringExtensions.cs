/*
 * Returns a copy of the string with count characters removed from the start, or from the end when
 * count is negative; for example, "abcdef" with -2 becomes "abcd".
 */
using System;

namespace garsaLio.ExtensionsLegacy
{
    [Obsolete]
    public static class StringExtensions
    {
        public static string Cut(this string s, int count)
        {
            if (count < 0)
                return s.Remove(s.Length + count, count * -1);
            else
                return s.Remove(0, count);
        }
    }
}
