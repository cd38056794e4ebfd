/*
 * Parses text into an enum value, ignoring case and falling back to the default value.
 */
using System;

namespace Utilities
{
	public static class EnumUtils
	{
		public static T ParseString<T>(string str)
		{
			if (!typeof(T).IsEnum)
				throw new ArgumentException("T must be an enumeration");
			try
			{
				if (!string.IsNullOrEmpty(str))
					return (T)Enum.Parse(typeof(T), str, true);
			}
			catch (ArgumentException)
			{
			}
			// Null, empty or unknown text yields default(T), the enum's zero value.
			return default(T);
		}
	}
}
