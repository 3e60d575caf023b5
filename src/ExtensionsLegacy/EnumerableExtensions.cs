/*
 * Joins sequences into delimited strings and runs actions over their items. Every ToString
 * overload reaches the string-delimiter version. TryForEach keeps looping past failures unless
 * stopOnError is set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using garsaLio.Extensions;

namespace garsaLio.ExtensionsLegacy
{
    [Obsolete]
    public static class EnumerableExtensions
    {
        public static string ToString<T>(this IEnumerable<T> e, Func<object, string> formatting) => ToString(e, "", formatting);

        public static string ToString<T>(this IEnumerable<T> e, char delimiter, Func<object, string> formatting = null) => ToString(e, $"{delimiter}", formatting);

        public static string ToString<T>(this IEnumerable<T> e, string delimiter, Func<object, string> formatting = null)
        {
            StringBuilder result = new StringBuilder();
            foreach (var item in e)
            {
                result.Append($"{(formatting == null ? item.ToString() : formatting(item))}{delimiter}");
            }
            // Each item appends a trailing delimiter, so the last one is cut off. Items 1 and 2
            // with ", " build "1, 2, " and return "1, 2", while an empty sequence returns "" with
            // nothing cut.
            if (result.Length > 0) result.Cut(-delimiter.Length);
            return result.ToString();
        }

        public static string Print<T>(this IEnumerable<T> e) => ToString(e, ",");

        public static void ForEach<T>(this IEnumerable<T> e, Action<T> action)
        {
            foreach (var item in e)
            {
                action(item);
            }
        }

        /// <summary>
        /// Returns null when no action throws. Otherwise it returns the last exception caught, or
        /// the first one when stopOnError ends the loop.
        /// </summary>
        public static Exception TryForEach<T>(this IEnumerable<T> e, Action<T> action, bool stopOnError = false)
        {
            Exception ex = null;
            foreach (var item in e)
            {
                try
                {
                    action(item);
                }
                catch (Exception capEx)
                {
                    ex = capEx;
                    if (stopOnError) break;
                }
            }
            return ex;
        }
    }
}
