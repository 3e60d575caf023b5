/*
 * Supplies static clamping, interpolation and range-mapping helpers for float, double, int and
 * long, plus a running mean. Interpolate and the Cap methods keep results inside [min, max].
 * Percentage measures where a value sits in a range, and Remap feeds that ratio into a second
 * range. MovingAverage keeps only a sample count and a mean, which Add updates one value at a time
 * without storing the samples.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;

namespace garsaLio.Maths
{
	public static class MathX
	{
		public static float  Interpolate(float  min, float  max, float  percentage, bool allowOverflow = false) { return (float)Interpolate((double)min, (double)max, (double)percentage, allowOverflow); }
		public static double Interpolate(double min, double max, double percentage, bool allowOverflow = false)
		{
			// Example: min 10, max 20 and percentage 0.25 give 12.5. Percentage 1.5 gives 25,
			// which is cut to 20 unless allowOverflow is true.
			double result = ((max - min) * percentage) + min;

			if (allowOverflow == false && result > max) result = max;
			else if (allowOverflow == false && result < min) result = min;

			return result;
		}

		/// <summary>
		/// Max is applied before Min, so when min exceeds max the result is max: Cap(5, 10, 0)
		/// gives 0.
		/// </summary>
		public static float  Cap(float  value, float  min, float  max) { return MathF.Min(MathF.Max(value, min), max); }
		public static double Cap(double value, double min, double max) { return Math.Min(Math.Max(value, min), max); }
		public static  int   Cap(int    value, int    min, int    max) { return Math.Min(Math.Max(value, min), max); }
		public static long   Cap(long   value, long   min, long   max) { return Math.Min(Math.Max(value, min), max); }

		public static float  CapMin(float  value, float  min) { return MathF.Max(value, min); }
		public static double CapMin(double value, double min) { return Math.Max(value, min); }
		public static  int   CapMin(int    value, int    min) { return Math.Max(value, min); }
		public static long   CapMin(long   value, long   min) { return Math.Max(value, min); }

		public static float  CapMax(float  value, float  max) { return MathF.Min(value, max); }
		public static double CapMax(double value, double max) { return Math.Min(value, max); }
		public static  int   CapMax(int    value, int    max) { return Math.Min(value, max); }
		public static long   CapMax(long   value, long   max) { return Math.Min(value, max); }

		public static float CapPercentage(float percentage)
		{
			return Cap(percentage, 0f, 1f);
		}

		public static double CapPercentage(double percentage)
		{
			return Cap(percentage, 0d, 1d);
		}

		public static float CapNormalize(float value)
		{
			return Cap(value, -1f, 1f);
		}

		public static double CapNormalize(double value)
		{
			return Cap(value, -1d, 1d);
		}

		public static float  Reverse(float  value, float  max = float.MaxValue     ) { return max - value; }
		public static double Reverse(double value, double max = double.MaxValue    ) { return max - value; }
		public static  int   Reverse(int    value, int    max = int.MaxValue       ) { return max - value; }
		public static long   Reverse(long   value, long   max = long.MaxValue      ) { return max - value; }

		public static float  ReversePercentage(float  percentage) { return Reverse(percentage, 1f); }
		public static double ReversePercentage(double percentage) { return Reverse(percentage, 1d); }

		public static float  OneMinus(float  value) { return 1f - value; }
		public static double OneMinus(double value) { return 1d - value; }

		/// <summary>
		/// Example: value 25 with the defaults 0 and 100 gives 0.25. Abs keeps the result
		/// non-negative, so 150 gives 1.5 and -50 gives 0.5.
		/// </summary>
		public static float  Percentage(float  value, float  min = 0f, float  max = 100f) { return MathF.Abs((value - min) / (max - min)); }
		public static double Percentage(double value, double min = 0d, double max = 100d) { return  Math.Abs((value - min) / (max - min)); }

		/// <summary>
		/// Example: Remap(5, 0, 10, 100, 200) takes Percentage 0.5 and gives 0.5 * 100 + 100 = 150.
		/// </summary>
		public static float  Remap(float  value, float  fromMin, float  fromMax, float  toMin, float  toMax) { return (Percentage(value, fromMin, fromMax) * (toMax - toMin)) + toMin; }
		public static double Remap(double value, double fromMin, double fromMax, double toMin, double toMax) { return (Percentage(value, fromMin, fromMax) * (toMax - toMin)) + toMin; }

		/// <summary>
		/// Shifts a value that leaves [-max, max] by one span of 2 * max back toward the range.
		/// With max 180, 190 becomes -170 and -200 becomes 160.
		/// </summary>
		public static float Overflow(float value, float max)
		{
			float dMax = max * 2;

			if (value > max)
			{
				return value - dMax;
			}
			else if (value < -max)
			{
				return value + dMax;
			}

			return value;
		}
	}

	/// <summary>
	/// A running arithmetic mean that keeps only the count and the current average. Value is 0
	/// until the first Add or Initialize.
	/// </summary>
	public class MovingAverage
	{
		private int   samples;
		private float average;

		#region Properties
		public bool  Initialized => this.samples > 0;
		public int   Samples     => this.samples;
		public float Value       => this.average;
		#endregion

		public MovingAverage()
		{
			Clear();
		}

		public void Initialize(float value)
		{
			samples = 1;
			average = value;
		}

		/// <summary>
		/// The first value seeds the average directly. Each later value weights the old mean by
		/// (n-1)/n and adds value/n. Example: with average 4 over one sample, Add(10) makes samples
		/// 2 and the average 4/2 + 10/2 = 7.
		/// </summary>
		public void Add(float value)
		{
			if (Initialized)
			{
				samples++;

				average = ((average * (samples - 1)) / samples) + (value / samples);
			}
			else
			{
				Initialize(value);
			}
		}

		public void Clear()
		{
			this.samples = 0;
			this.average = 0f;
		}
	}
}
