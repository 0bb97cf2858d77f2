/*
 * Generic wrappers over Enum.Parse; TryParse turns any exception into false with the given
 * default.
 */
using System;

namespace Cribbage
{
	public static class Enums
	{
		public static T Parse<T>(string value)
		{
			return (T) Enum.Parse(typeof(T), value);
		}

		public static bool TryParse<T>(string value, T defaultValue, out T parsedValue)
		{
			try
			{
				parsedValue = Parse<T>(value);
				return true;
			}
			catch
			{
				parsedValue = defaultValue;
				return false;
			}
		}
	}
}
