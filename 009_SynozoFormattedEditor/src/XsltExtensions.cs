namespace Synozo.FormattedEditor
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Xml;
	using NetLoc;

	/// <summary>
	/// A collection of XSLT extensions and related items.
	/// </summary>
	public class XsltExtensions
	{
		#region Date Formatting
		/// <summary>
		/// Format a date or time into something more friendly.
		/// </summary>
		/// <param name="date">Date string must be formatted using sortable pattern (CultureInfo.InvariantCulture).</param>
		/// <param name="format">Format for the output string.</param>
		/// <returns>A localized date or time string.</returns>
		public static string FormatDate(string date, string format)
		{
			try
			{
				// Null or empty gives an empty string. RoundtripKind keeps the offset kind of the
				// input, and ToString uses the current culture. A malformed date gives an empty
				// string instead of failing the transform.
				return string.IsNullOrEmpty(date)
					? string.Empty
					: XmlConvert.ToDateTime(date, XmlDateTimeSerializationMode.RoundtripKind).ToString(format);
			}
			catch (FormatException)
			{
				return string.Empty;
			}
		}
		#endregion

		#region String Tools

		/// <summary>
		/// Simple string replace for use from an XSLT.
		/// </summary>
		/// <param name="str">The string to perform the replace on.</param>
		/// <param name="oldValue">The string value to replace (old value).</param>
		/// <param name="newValue">The string value to substitute in place of the old value.</param>
		/// <returns>A copy of the input string with the old value replaced with the new value.</returns>
		public static string Replace(string str, string oldValue, string newValue)
		{
			// Throws if str is null or oldValue is empty.
			return str.Replace(oldValue, newValue);
		}

		/// <summary>
		/// Convenient wrapper for <see cref="Uri.EscapeDataString"/>.
		/// </summary>
		/// <param name="data">A string or part of a string to escape.</param>
		/// <returns>A %-escaped string.</returns>
		public static string UriEscapeDataString(string data)
		{
			return Uri.EscapeDataString(data);
		}

		/// <summary>
		/// Escape a XML string.
		/// </summary>
		/// <param name="xml">The string to escape.</param>
		/// <returns>The string with special characters replaced by entities such as &amp;lt; and &amp;gt;.</returns>
		public static string EscapeXml(string xml)
		{
			// The ampersand must be replaced first. Otherwise the entities made by the later
			// replacements would be escaped again, e.g. "<" becoming "&amp;lt;".
			return xml
				.Replace("&", "&amp;")
				.Replace("<", "&lt;")
				.Replace(">", "&gt;")
				.Replace("\"", "&quot;")
				.Replace("'", "&#39;");
		}
		#endregion

		#region Comment Data Tools

		/// <summary>
		/// Use the simplest escape system possible: %[unicode hexvalue by 4 digits]
		/// </summary>
		/// <param name="data">The string to escape.</param>
		/// <returns>A string with all characters except ASCII letters escaped as in %00FF.</returns>
		public static string EscapeComment(string data)
		{
			// Digits and spaces are escaped too: "a 1" becomes "a%0020%0031". A character outside
			// the BMP becomes two %XXXX groups, one per UTF-16 unit.
			StringBuilder sb = new StringBuilder();
			foreach (char c in data)
			{
				// only escape characters that are not ASCII letters
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'))
				{
					sb.Append(c);
				}
				else
				{
					// escape the character code in Hex.
					sb.AppendFormat("%{0:X4}", (int)c);
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Unescape a string that has been escaped using EscapeComment.
		/// </summary>
		/// <param name="data">The string to unescape.</param>
		/// <returns>A unescaped string.</returns>
		public static string UnescapeComment(string data)
		{
			StringBuilder sb = new StringBuilder();

			for (int i = 0; i < data.Length; i++)
			{
				if (data[i] != '%')
				{
					sb.Append(data[i]);
				}
				else
				{
					// Every % must be followed by four hex digits, otherwise Substring or Parse
					// throws. Together with the loop step, this skips all five characters.
					sb.Append((char)Int32.Parse(data.Substring(i + 1, 4), NumberStyles.AllowHexSpecifier));
					i += 4;
				}
			}

			return sb.ToString();
		}

		#endregion

		#region Localization Tools

		/// <summary>
		/// Localize a string using an extension function in an XSLT.
		/// </summary>
		/// <param name="str">The string key to localize.</param>
		/// <returns>A localized string.</returns>
		public static string Localize(string str)
		{
			return Localizer.Default[GetLocKey(str)];
		}

		private static LocKey GetLocKey(string str)
		{
			// "Hello" gets the key Xslt."Hello". FindXsltLocKeys builds keys the same way, so both
			// agree.
			return new LocKey("Xslt.\"" + str + "\"", str);
		}

		/// <summary>
		/// Common way to find localization tags from transforms.
		/// </summary>
		/// <param name="xslts">XSLT text.</param>
		/// <returns>A list of loc keys that are embedded in the XSLT text.</returns>
		public static List<LocKey> FindXsltLocKeys(params string[] xslts)
		{
			List<LocKey> locKeys = new List<LocKey>();
			// Only single-quoted literal arguments written with the "extensions:" prefix are
			// found.
			Regex locKeyRegex = new Regex(@"extensions:Localize\(\'(.*)\'\)");

			foreach (string xslt in xslts)
			{
				MatchCollection locKeyMatches = locKeyRegex.Matches(xslt);
				foreach (Match locKeyMatch in locKeyMatches)
				{
					locKeys.Add(GetLocKey(locKeyMatch.Groups[1].Value));
				}
			}

			return locKeys;
		}
		#endregion
	}

	/// <summary>
	/// Lets callers write xslts.FindXsltLocKeys() and text.EscapeComment(); XsltExtensions itself
	/// stays an instance class, because its object is handed to the transforms.
	/// </summary>
	public static class XsltLocKeyExtensions
	{
		public static List<LocKey> FindXsltLocKeys(this string[] xslts)
		{
			return XsltExtensions.FindXsltLocKeys(xslts);
		}

		public static string EscapeComment(this string data)
		{
			return XsltExtensions.EscapeComment(data);
		}

		public static string UnescapeComment(this string data)
		{
			return XsltExtensions.UnescapeComment(data);
		}
	}
}
