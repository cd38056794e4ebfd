using System;
using System.Linq;

namespace Utilities
{
	/// <summary>
	/// This static class contains useful utility methods on Strings.
	/// </summary>
	public static partial class StringUtils
	{
		/// <summary>
		/// Method to remove the formatting bidirectional characters
		/// </summary>
		/// <returns></returns>
		public static string RemoveBidiFormattingChars(string p)
		{
			return ReplaceAll(p, bidiFormattingChars.Select(x => x.ToString()), String.Empty);
		}

		/// <summary>
		/// Parse the Url to get ActiveWS ID or the ActiveObject.
		/// Return true if either ActiveWS or ActiveObject exists in url string, otherwise return false.
		/// </summary>
		/// <param name="targetUrl"></param>
		/// <param name="idString">ActiveWS= OR ActiveObject=</param>
		/// <param name="arguments">the Id of workspace or ActiveObject</param>
		/// <returns></returns>
		public static bool ParseUrl(string targetUrl, string idString, ref string arguments)
		{
			// Default set arguments to String.Empty
			arguments = String.Empty;

			if (targetUrl.IndexOf(idString) == -1)
				return false;

			int index = targetUrl.IndexOf(idString);
			// Start skips one character past the match, such as a following "=". For
			// "x?ActiveWS=42" with idString "ActiveWS", index is 2 and start is 2 + 8 + 1 = 11,
			// giving "42".
			int start = index + idString.Length + 1;
			// Substring throws when start exceeds the length, so a match at the very end returns
			// true with arguments left empty.
			if (start > targetUrl.Length)
				return true;

			string everyThingAftereIdString = targetUrl.Substring(start);  

			// in case of no active ws available
			if (!String.IsNullOrEmpty(everyThingAftereIdString))
				arguments = everyThingAftereIdString;

			// A match always returns true, even when no identifier follows.
			return true;
		}
	}
}
