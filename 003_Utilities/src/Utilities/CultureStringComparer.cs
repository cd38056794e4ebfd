using System;
using System.Collections.Generic;
using System.Globalization;

namespace Utilities
{
	/// <summary>
	/// Compares strings with String.Compare in one culture.
	/// </summary>
	public class CultureStringComparer : IComparer<string>
	{
		private readonly CultureInfo culture;

		public CultureStringComparer(CultureInfo culture)
		{
			this.culture = culture;
		}

		public int Compare(string x, string y)
		{
			return String.Compare(x, y, false, culture);
		}
	}
}
