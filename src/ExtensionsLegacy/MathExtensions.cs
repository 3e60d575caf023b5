using System;
using System.Collections.Generic;

using garsaLio.Maths;

namespace garsaLio.ExtensionsLegacy
{
    /// <summary>
    /// Mathematische Hilfsmethoden.
    /// </summary>
    [Obsolete]
    public static class MathExtensions
    {
        /// <summary>
        /// Berechnet mittels Prozentzahl einen Wert zwischen der Quelle und einem Ziel.
        /// Für weitere Informationen <see cref="MathX.Interpolate(float, float, float, bool)"/>.
        /// </summary>
        public static float   InterpolateTo(this float   a, float   b, float   percentage, bool allowOverflow = false) => MathX.Interpolate(a, b, percentage, allowOverflow);
        /// <summary>
        /// Berechnet mittels Prozentzahl einen Wert zwischen der Quelle und einem Ziel.
        /// Für weitere Informationen <see cref="MathX.Interpolate(float, float, float, bool)"/>.
        /// </summary>
        public static double  InterpolateTo(this double  a, double  b, double  percentage, bool allowOverflow = false) => MathX.Interpolate(a, b, percentage, allowOverflow);

        /// <summary>
        /// Berechnet mittels dieser Prozentzahl einen Wert zwischen zwei Punkten.
        /// Für weitere Informationen <see cref="MathX.Interpolate(float, float, float, bool)"/>.
        /// </summary>
        public static float   InterpolateBetween(this float   percentage, float   a, float   b, bool allowOverflow = false) => MathX.Interpolate(a, b, percentage, allowOverflow);
        /// <summary>
        /// Berechnet mittels dieser Prozentzahl einen Wert zwischen zwei Punkten.
        /// Für weitere Informationen <see cref="MathX.Interpolate(float, float, float, bool)"/>.
        /// </summary>
        public static double  InterpolateBetween(this double  percentage, double  a, double  b, bool allowOverflow = false) => MathX.Interpolate(a, b, percentage, allowOverflow);

        /// <summary>
        /// Stellt sicher dass der Wert innerhalb einer Spanne bleibt.
        /// Für weitere Informationen <see cref="MathX.Cap(float, float, float)"/>.
        /// </summary>
        public static float   Cap(this float    value, float   min, float   max) => MathX.Cap(value, min, max);
        /// <summary>
        /// Stellt sicher dass der Wert innerhalb einer Spanne bleibt.
        /// Für weitere Informationen <see cref="MathX.Cap(float, float, float)"/>.
        /// </summary>
        public static double  Cap(this double   value, double  min, double  max) => MathX.Cap(value, min, max);
        /// <summary>
        /// Stellt sicher dass der Wert innerhalb einer Spanne bleibt.
        /// Für weitere Informationen <see cref="MathX.Cap(float, float, float)"/>.
        /// </summary>
        public static int     Cap(this int      value, int     min, int     max) => MathX.Cap(value, min, max);
        /// <summary>
        /// Stellt sicher dass der Wert innerhalb einer Spanne bleibt.
        /// Für weitere Informationen <see cref="MathX.Cap(float, float, float)"/>.
        /// </summary>
        public static long    Cap(this long     value, long    min, long    max) => MathX.Cap(value, min, max);

        /// <summary>
        /// Stellt sycher dass ein Wert über einem Minimum bleibt.
        /// Für weitere Informationen <see cref="MathX.CapMin(float, float)"/>.
        /// </summary>
        public static float   CapMin(this float  value, float  min) => MathX.CapMin(value, min);
        /// <summary>
        /// Stellt sycher dass ein Wert über einem Minimum bleibt.
        /// Für weitere Informationen <see cref="MathX.CapMin(float, float)"/>.
        /// </summary>
        public static double  CapMin(this double value, double min) => MathX.CapMin(value, min);
        /// <summary>
        /// Stellt sycher dass ein Wert über einem Minimum bleibt.
        /// Für weitere Informationen <see cref="MathX.CapMin(float, float)"/>.
        /// </summary>
        public static int     CapMin(this int    value, int    min) => MathX.CapMin(value, min);
        /// <summary>
        /// Stellt sycher dass ein Wert über einem Minimum bleibt.
        /// Für weitere Informationen <see cref="MathX.CapMin(float, float)"/>.
        /// </summary>
        public static long    CapMin(this long   value, long   min) => MathX.CapMin(value, min);

        /// <summary>
        /// Stellt sycher dass ein Wert unter einem Maximum bleibt.
        /// Für weitere Informationen <see cref="MathX.CapMax(float, float)"/>.
        /// </summary>
        public static float   CapMax(this float  value, float  max) => MathX.CapMax(value, max);
        /// <summary>
        /// Stellt sycher dass ein Wert unter einem Maximum bleibt.
        /// Für weitere Informationen <see cref="MathX.CapMax(float, float)"/>.
        /// </summary>
        public static double  CapMax(this double value, double max) => MathX.CapMax(value, max);
        /// <summary>
        /// Stellt sycher dass ein Wert unter einem Maximum bleibt.
        /// Für weitere Informationen <see cref="MathX.CapMax(float, float)"/>.
        /// </summary>
        public static int     CapMax(this int    value, int    max) => MathX.CapMax(value, max);
        /// <summary>
        /// Stellt sycher dass ein Wert unter einem Maximum bleibt.
        /// Für weitere Informationen <see cref="MathX.CapMax(float, float)"/>.
        /// </summary>
        public static long    CapMax(this long   value, long   max) => MathX.CapMax(value, max);

        /// <summary>
        /// Stellt sicher dass der Wert innerhalb einer Prozentzahl bleibt.
        /// Für weitere Informationen <see cref="MathX.CapPercentage(float)"/>.
        /// </summary>
        public static float   CapPercentage(this float  percentage) => MathX.CapPercentage(percentage);
        /// <summary>
        /// Stellt sicher dass der Wert innerhalb einer Prozentzahl bleibt.
        /// Für weitere Informationen <see cref="MathX.CapPercentage(float)"/>.
        /// </summary>
        public static double  CapPercentage(this double percentage) => MathX.CapPercentage(percentage);

        /// <summary>
        /// Stellt sicher dass der Wert innerhalb einer Prozentzahl 0-1 bleibt.
        /// Für weitere Informationen <see cref="MathX.CapNormalize(float)"/>.
        /// </summary>
        public static float   CapNormalize(this float  value) => MathX.CapNormalize(value);
        /// <summary>
        /// Stellt sicher dass der Wert innerhalb einer Prozentzahl 0-1 bleibt.
        /// Für weitere Informationen <see cref="MathX.CapNormalize(float)"/>.
        /// </summary>
        public static double  CapNormalize(this double value) => MathX.CapNormalize(value);

        /// <summary>
        /// Entgegengesetzt.
        /// Für weitere Informationen <see cref="MathX.Reverse(float, float)"/>.
        /// </summary>
        public static float  Reverse(this float  value, float  max = float.MaxValue) => MathX.Reverse(value, max);
        /// <summary>
        /// Entgegengesetzt.
        /// Für weitere Informationen <see cref="MathX.Reverse(float, float)"/>.
        /// </summary>
        public static double Reverse(this double value, double max = double.MaxValue) => MathX.Reverse(value, max);
        /// <summary>
        /// Entgegengesetzt.
        /// Für weitere Informationen <see cref="MathX.Reverse(float, float)"/>.
        /// </summary>
        public static int    Reverse(this int    value, int    max = int.MaxValue) => MathX.Reverse(value, max);
        /// <summary>
        /// Entgegengesetzt.
        /// Für weitere Informationen <see cref="MathX.Reverse(float, float)"/>.
        /// </summary>
        public static long   Reverse(this long   value, long   max = long.MaxValue) => MathX.Reverse(value, max);

        /// <summary>
        /// Entgegengesetzt in Prozent.
        /// Für weitere Informationen <see cref="MathX.ReversePercentage(float)"/>.
        /// </summary>
        public static float  ReversePercentage(this float  percentage) => MathX.ReversePercentage(percentage);
        /// <summary>
        /// Entgegengesetzt in Prozent.
        /// Für weitere Informationen <see cref="MathX.ReversePercentage(float)"/>.
        /// </summary>
        public static double ReversePercentage(this double percentage) => MathX.ReversePercentage(percentage);

        /// <summary>
        /// Gibt den Wert 1 verkleinert zurück.
        /// Für weitere Informationen <see cref="MathX.OneMinus(float)"/>.
        /// </summary>
        public static float  OneMinus(this float  value) => MathX.OneMinus(value);
        /// <summary>
        /// Gibt den Wert 1 verkleinert zurück.
        /// Für weitere Informationen <see cref="MathX.OneMinus(float)"/>.
        /// </summary>
        public static double OneMinus(this double value) => MathX.OneMinus(value);

        /// <summary>
        /// Liefert den Wert in Prozent.
        /// Für weitere Informationen <see cref="MathX.Percentage(float, float, float)"/>.
        /// </summary>
        public static float  Percentage(this float  value, float  min = 0, float  max = 100) => MathX.Percentage(value, min, max);
        /// <summary>
        /// Liefert den Wert in Prozent.
        /// Für weitere Informationen <see cref="MathX.Percentage(float, float, float)"/>.
        /// </summary>
        public static double Percentage(this double value, double min = 0, double max = 100) => MathX.Percentage(value, min, max);

        /// <summary>
        /// Berechnet den Wert in Prozent und interpoliert ihn an einen anderen Bereich.
        /// Für weitere Informationen <see cref="MathX.Remap(float, float, float, float, float)"/>.
        /// </summary>
        public static float Remap(this float value, float fromMin, float fromMax, float toMin, float toMax) => MathX.Remap(value, fromMin, fromMax, toMin, toMax);
        /// <summary>
        /// Berechnet den Wert in Prozent und interpoliert ihn an einen anderen Bereich.
        /// Für weitere Informationen <see cref="MathX.Remap(float, float, float, float, float)"/>.
        /// </summary>
        public static double Remap(this double value, double fromMin, double fromMax, double toMin, double toMax) => MathX.Remap(value, fromMin, fromMax, toMin, toMax);

        /// <summary>
        /// Lässt einen Wert von vorne beginnen wenn der Wert überschritten wird.
        /// Für weitere Informationen <see cref="MathX.Overflow(float, float)"/>.
        /// </summary>
        public static float Overflow(this float value, float max) => MathX.Overflow(value, max);

        /// <summary>
        /// Startet eine For-Schleife.
        /// </summary>
        public static void For(int from, int to, Action<int> callback)
        {
            // The end bound is exclusive, so the callback runs for from through to - 1. When from
            // is equal to or greater than to, the callback never runs. For example, For(2, 5, cb)
            // calls cb(2), cb(3), cb(4).
            for (int i = from; i < to; i++) callback(i);
        }
        /// <summary>
        /// Startet eine For-Schleife.
        /// </summary>
        public static IEnumerable<T> For<T>(int from, int to, Func<int, T> callback)
        {
            // The results are collected eagerly into a list, so every callback has already run
            // before this method returns. A caller that enumerates the result more than once will
            // not call the callbacks again.
            List<T> results = new();

            // Results are added in ascending index order, so the position in the list matches i -
            // from. For example, For(3, 6, i => i * i) yields 9, 16, 25.
            for (int i = from; i < to; i++) results.Add(callback(i));

            // An empty range (from >= to) returns an empty list, never null.
            return results;
        }

        /// <summary>
        /// Startet eine For-Schleife, vom Wert bis an diesen Wert, an dem <see langword="int"/> hängt.
        /// </summary>
        public static void AsForTo(this int to, int from, Action<int> callback) => AsForTo(to, callback, from);
        /// <summary>
        /// Startet eine For-Schleife, von 0 bis an diesen Wert, an dem <see langword="int"/> hängt.
        /// </summary>
        public static void AsForTo(this int to, Action<int> callback, int from = 0) => For(from, to, callback);
        /// <summary>
        /// Startet eine For-Schleife, vom Wert bis an diesen Wert, an dem <see langword="int"/> hängt.
        /// </summary>
        public static IEnumerable<T> AsForTo<T>(this int to, Func<int, T> callback, int from = 0) => For(from, to, callback);

        /// <summary>
        /// Startet eine For-Schleife, vom Wert bis an diesen Wert, an dem <see langword="int"/> hängt.
        /// </summary>
        public static void AsForFrom(this int from, int to, Action<int> callback) => For(from, to, callback);
        /// <summary>
        /// Startet eine For-Schleife, vom Wert bis an diesen Wert, an dem <see langword="int"/> hängt.
        /// </summary>
        public static IEnumerable<T> AsForFrom<T>(this int from, int to, Func<int, T> callback) => For(from, to, callback);
    }
}
