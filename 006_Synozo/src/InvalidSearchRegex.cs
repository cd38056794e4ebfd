/*
 * Holds the pattern string for a search-pattern exception and four public find/replace flags, each
 * copied from its constructor argument and left writable for callers.
 */
using System;

namespace Synozo
{
	public class SearchRegexInvalidException : Exception
	{
		public readonly string RegexStr;

		/// <summary>
		/// Passes no message to the base Exception, so the pattern is read only through RegexStr.
		/// </summary>
		public SearchRegexInvalidException(string regexStr)
		{
			RegexStr = regexStr;
		}
	}

	public class FindReplaceOptions
	{
		public bool MatchCase;
		public bool IgnoreDiacritics;
		public bool MatchAtBeginningOfWord;
		public bool MatchAtEndOfWord;

		public FindReplaceOptions(bool matchCase, bool ignoreDiacritics,
			bool matchAtBeginningOfWord, bool matchAtEndOfWord)
		{
			MatchCase = matchCase;
			IgnoreDiacritics = ignoreDiacritics;
			MatchAtBeginningOfWord = matchAtBeginningOfWord;
			MatchAtEndOfWord = matchAtEndOfWord;
		}
	}
}
