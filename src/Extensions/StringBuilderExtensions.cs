/*
 * Treats a StringBuilder as a character stream that is used up from the front. NextChar removes
 * and returns the first character. SkipUntil and ReadUntil call NextChar repeatedly until a
 * predicate accepts a character, and the char overloads wrap those with an equality test.
 */
using System;
using System.Text;

namespace garsaLio.Extensions
{
    public static class StringBuilderExtensions
    {
        /// <summary>
        /// A negative count trims from the end and a positive count trims from the start. For
        /// example, on "abcdef", Cut(-2) leaves "abcd" and Cut(2) leaves "cdef".
        /// </summary>
        public static void Cut(this StringBuilder sb, int count)
        {
            if (count < 0)
            {
                sb.Remove(sb.Length + count, (count * -1));
            }
            else
            {
                sb.Remove(0, count);
            }
        }

        public static char PeakChar(this StringBuilder sb)
        {
            return sb[0];
        }

        public static char NextChar(this StringBuilder sb)
        {
            char c = sb[0];
            sb.Remove(0, 1);
            return c;
        }

        public static void SkipUntil(this StringBuilder sb, char value)
        {
            SkipUntil(sb, (c) => { return c == value; });
        }

        public static char SkipUntil(this StringBuilder sb, Predicate<char> p)
        {
            char nChar;
            do
            { nChar = NextChar(sb); } while (!p(nChar));
            return nChar;
        }

        public static string ReadUntil(this StringBuilder sb, char value)
        {
            return ReadUntil(sb, (nChar) => { return nChar == value; });
        }

        public static string ReadUntil(this StringBuilder sb, Predicate<char> p)
        {
            return ReadUntil(sb, p, out char _);
        }

        /// <summary>
        /// The matching character is consumed and handed back through nChar, but it is left out of
        /// the result. Reading "ab;c" until ';' returns "ab" and leaves "c". With no match,
        /// NextChar throws once the builder is empty.
        /// </summary>
        public static string ReadUntil(this StringBuilder sb, Predicate<char> p, out char nChar)
        {
            StringBuilder value = new();
            nChar = NextChar(sb);
            while (!p(nChar))
            {
                value.Append(nChar);
                nChar = NextChar(sb);
            }
            return value.ToString();
        }
    }
}
