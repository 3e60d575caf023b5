/*
 * Treats a StringBuilder as a character queue consumed from its front. NextChar removes and
 * returns the first character. The SkipUntil and ReadUntil overloads loop on NextChar until a
 * predicate matches, so they also consume the matching character. Cut trims characters from either
 * end. Every read mutates the builder, and reading an empty builder throws from the indexer.
 */
using System;
using System.Text;

namespace garsaLio.ExtensionsLegacy
{
    [Obsolete]
    public static class StringBuilderExtensions
    {
        public static void Cut(this StringBuilder sb, int count)
        {
            // A negative count trims from the end: with length 10 and count -3, Remove(7, 3) drops
            // the last three characters.
            if (count < 0)
                sb.Remove(sb.Length + count, count * -1);
            else
                sb.Remove(0, count);
        }
        public static char PeakChar(this StringBuilder sb) => sb[0];
        public static char NextChar(this StringBuilder sb)
        {
            var c = sb[0];
            sb.Remove(0, 1);
            return c;
        }
        public static void SkipUntil(this StringBuilder sb, char value)
            => sb.SkipUntil(c => c == value);
        public static char SkipUntil(this StringBuilder sb, Predicate<char> p)
        {
            char c;
            while (!p(c = sb.NextChar())) ;
            return c;
        }
        public static string ReadUntil(this StringBuilder sb, char c)
            => sb.ReadUntil(nChar => nChar == c);
        public static string ReadUntil(this StringBuilder sb, Predicate<char> p)
            => sb.ReadUntil(p, out _);
        /// <summary>
        /// The terminating character is handed back through nChar but is not appended to the
        /// returned text.
        /// </summary>
        public static string ReadUntil(this StringBuilder sb, Predicate<char> p, out char nChar)
        {
            var builder = new StringBuilder();
            while (!p(nChar = sb.NextChar()))
                builder.Append(nChar);
            return builder.ToString();
        }
    }
}
