/*
 * Converts strings to typed values through a table of parsers keyed by target type. The static
 * constructor fills the table with parsers for common primitive and framework types, and Register
 * can add or replace entries. TryConvert unwraps Nullable<T>, looks the type up in the table, and
 * falls back to Enum.TryParse for enums. The generic and throwing forms all go through it, and
 * HasConverter answers the same lookup without parsing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace garsaLio.Utils
{
	public static class StringConverter
	{
		/// <summary>
		/// The shape of the parsers Register accepts, matching the framework's TryParse pattern.
		/// </summary>
		public delegate bool TryParseFunc<T>(string value, out T result);
		/// <summary>
		/// Each entry boxes the parser's out value together with its success flag, so one table can
		/// hold every type.
		/// </summary>
		private static readonly Dictionary<Type, Func<string, (bool success, object value)>> _converters;


		static StringConverter()
		{
			_converters = [];


			// object and string accept any non-null input unchanged.
			Register<object>((string s, out object r) => { r = s; return true; });
			Register<string>((string s, out string r) => { r = s; return true; });
			// char needs exactly one character, so "ab" and an empty string both fail.
			Register<char>((string s, out char r) => { if (s.Length == 1) { r = s[0]; return true; } r = char.MinValue; return false; });
			// bool.TryParse accepts True or False in any letter case, and "1" and "0" are accepted
			// as well.
			Register<bool>((string s, out bool r) => { if (bool.TryParse(s, out r)) return true; if (s == "1") { r = true; return true; } if (s == "0") { r = false; return true; } return false; });
			// Integer styles use the invariant culture and allow surrounding whitespace and a
			// leading sign, but no thousands separators.
			Register<sbyte>((string s, out sbyte r) => sbyte.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out r));
			Register<short>((string s, out short r) => short.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out r));
			Register<int>((string s, out int r) => int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out r));
			Register<long>((string s, out long r) => long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out r));
			Register<byte>((string s, out byte r) => byte.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out r));
			Register<ushort>((string s, out ushort r) => ushort.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out r));
			Register<uint>((string s, out uint r) => uint.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out r));
			Register<ulong>((string s, out ulong r) => ulong.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out r));
			// Float styles accept a decimal point and an exponent in the invariant culture, so
			// "1.5e3" parses as 1500 while "1,5" fails.
			Register<float>((string s, out float r) => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out r));
			Register<double>((string s, out double r) => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out r));
			Register<decimal>((string s, out decimal r) => decimal.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out r));
			Register<Guid>((string s, out Guid r) => Guid.TryParse(s, out r));
			Register<Version>((string s, out Version r) => Version.TryParse(s, out r));
			Register<Uri>((string s, out Uri r) => Uri.TryCreate(s, UriKind.RelativeOrAbsolute, out r));
			Register<DateTime>((string s, out DateTime r) => DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out r));
			Register<DateTimeOffset>((string s, out DateTimeOffset r) => DateTimeOffset.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out r));
			Register<TimeSpan>((string s, out TimeSpan r) => TimeSpan.TryParse(s, CultureInfo.InvariantCulture, out r));
			Register<Half>((string s, out Half r) => Half.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out r));
			Register<DateOnly>((string s, out DateOnly r) => DateOnly.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out r));
			Register<TimeOnly>((string s, out TimeOnly r) => TimeOnly.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out r));
			Register<Int128>((string s, out Int128 r) => Int128.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out r));
			Register<UInt128>((string s, out UInt128 r) => UInt128.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out r));
			Register<nint>((string s, out nint r) => nint.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out r));
			Register<nuint>((string s, out nuint r) => nuint.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out r));
		}

		public static bool HasConverter(Type targetType)
		{
			if (Nullable.GetUnderlyingType(targetType) is Type nullableBase)
			{
				return HasConverter(nullableBase);
			}

			return _converters.ContainsKey(targetType) || targetType.IsEnum;
		}

		public static bool HasConverter<T>()
		{
			return HasConverter(typeof(T));
		}

		public static void Register<T>(TryParseFunc<T> parser)
		{
			// Indexer assignment overwrites an existing entry, so a later Register for the same
			// type replaces the built-in parser.
			_converters[typeof(T)] = (string s) =>
			{
				bool success = parser(s, out T result);
				return (success, result);
			};
		}

		public static bool TryConvert(string value, Type targetType, out object result)
		{
			// A null string fails for every target, Nullable types included.
			if (value is null)
			{
				result = null;
				return false;
			}

			if (Nullable.GetUnderlyingType(targetType) is Type nullableBase)
			{
				return TryConvert(value, nullableBase, out result);
			}

			// The table is checked before the enum test, so a parser registered for an enum type
			// takes precedence. On failure, result still holds whatever the parser left in its out
			// value, such as a boxed 0.
			if (_converters.TryGetValue(targetType, out var converter))
			{
				(bool success, object parsedValue) = converter(value);
				result = parsedValue;
				return success;
			}

			if (targetType.IsEnum)
			{
				// Letter case is ignored, and Enum.TryParse also accepts numeric strings.
				if (Enum.TryParse(targetType, value, true, out object enumResult))
				{
					result = enumResult;
					return true;
				}

				result = null;
				return false;
			}

			result = null;
			return false;
		}

		public static bool TryConvert<T>(string value, out T result)
		{
			if (TryConvert(value, typeof(T), out object tempResult))
			{
				// For a Nullable T, the boxed underlying value unboxes into T.
				result = (T) tempResult;
				return true;
			}

			result = default;
			return false;
		}

		public static object Convert(string value, Type targetType)
		{
			if (TryConvert(value, targetType, out object result) == false)
			{
				// A null value makes the interpolated message show empty quotes.
				throw new InvalidCastException($"Cannot convert \"{value}\" to {targetType.Name}.");
			}

			return result;
		}

		public static T Convert<T>(string value)
		{
			if (TryConvert(value, out T result) == false)
			{
				throw new InvalidCastException($"Cannot convert \"{value}\" to {typeof(T).Name}.");
			}

			return result;
		}


	}
}
