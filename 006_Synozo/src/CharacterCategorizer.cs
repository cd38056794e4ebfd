using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Synozo
{
	/// <summary>
	/// Tells which characters of a language form words, which are word-medial punctuation or
	/// diacritics, and how letters change case. Built by ScrLanguage from its character
	/// inventory, punctuation, diacritics and case pairs; Unicode letters and combining marks count
	/// as well, so a language without an inventory still has words.
	/// </summary>
	public class CharacterCategorizer
	{
		private readonly string wordFormingCharacters;
		private readonly string wordMedialPunctuation;
		private readonly string diacritics;
		private readonly string lowerCaseLetters;
		private readonly string upperCaseLetters;
		private readonly bool diacriticsFollowBase;

		/// <param name="wordFormingCharacters">the character inventory</param>
		/// <param name="wordMedialPunctuation">punctuation that may stand inside a word (spaces are ignored)</param>
		/// <param name="diacritics">characters that are diacritics (spaces are ignored)</param>
		/// <param name="lowerCaseLetters">lower case letter of each explicit case pair</param>
		/// <param name="upperCaseLetters">upper case letter of each pair, at the same position</param>
		/// <param name="graphemes">the items of the inventory (letters and letter groups); their
		/// characters are all in the inventory already</param>
		/// <param name="diacriticsFollowBase">whether diacritics are written after their base character</param>
		public CharacterCategorizer(string wordFormingCharacters, string wordMedialPunctuation, string diacritics,
			string lowerCaseLetters, string upperCaseLetters, List<string> graphemes, bool diacriticsFollowBase)
		{
			this.wordFormingCharacters = wordFormingCharacters ?? "";
			this.wordMedialPunctuation = (wordMedialPunctuation ?? "").Replace(" ", "");
			this.diacritics = (diacritics ?? "").Replace(" ", "");
			this.lowerCaseLetters = lowerCaseLetters ?? "";
			this.upperCaseLetters = upperCaseLetters ?? "";
			this.diacriticsFollowBase = diacriticsFollowBase;
			AllowSingleCharacterWords = true;
		}

		/// <summary>
		/// Whether characters of scripts written without spaces (e.g. Han) count as words by
		/// themselves.
		/// </summary>
		public bool AllowSingleCharacterWords { get; set; }

		/// <summary>
		/// True when the language defines no case pairs of its own; case then follows Unicode
		/// only.
		/// </summary>
		public bool IgnoreCase { get; set; }

		public bool IsWordFormingCharacter(char c)
		{
			if (wordFormingCharacters.IndexOf(c) >= 0 || diacritics.IndexOf(c) >= 0)
				return true;
			if (wordMedialPunctuation.IndexOf(c) >= 0)
				return false;
			return char.IsLetter(c) || IsUnicodeMark(c);
		}

		public bool IsWordMedialPunctuation(char c)
		{
			return wordMedialPunctuation.IndexOf(c) >= 0;
		}

		public bool IsDiacritic(char c)
		{
			return diacritics.IndexOf(c) >= 0 || IsUnicodeMark(c);
		}

		public bool DiacriticsFollowBaseCharacters()
		{
			return diacriticsFollowBase;
		}

		/// <summary>
		/// Whether the character is a word by itself in this language (see
		/// AllowSingleCharacterWords).
		/// </summary>
		public bool IsSingleCharacterWord(char c)
		{
			return AllowSingleCharacterWords && IsSingleCharacterWordStatic(c);
		}

		/// <summary>
		/// Whether the character belongs to a script written without spaces between words, where
		/// each character is a word: Han ideographs, kana, Yi and Hangul compatibility syllables.
		/// </summary>
		public static bool IsSingleCharacterWordStatic(char c)
		{
			return (c >= '\u2E80' && c <= '\u2FDF') ||   // CJK radicals, Kangxi radicals
				(c >= '\u3040' && c <= '\u30FF') ||     // Hiragana, Katakana
				(c >= '\u3400' && c <= '\u4DBF') ||     // CJK extension A
				(c >= '\u4E00' && c <= '\u9FFF') ||     // CJK unified ideographs
				(c >= '\uA000' && c <= '\uA4CF') ||     // Yi
				(c >= '\uF900' && c <= '\uFAFF');       // CJK compatibility ideographs
		}

		/// <summary>
		/// The upper case of the character: from the language's case pairs first, else Unicode's.
		/// </summary>
		public char ToUpper(char c)
		{
			int index = lowerCaseLetters.IndexOf(c);
			if (index >= 0 && index < upperCaseLetters.Length)
				return upperCaseLetters[index];
			if (upperCaseLetters.IndexOf(c) >= 0)
				return c;
			return char.ToUpperInvariant(c);
		}

		/// <summary>
		/// The lower case of the character: from the language's case pairs first, else Unicode's.
		/// </summary>
		public char ToLower(char c)
		{
			int index = upperCaseLetters.IndexOf(c);
			if (index >= 0 && index < lowerCaseLetters.Length)
				return lowerCaseLetters[index];
			if (lowerCaseLetters.IndexOf(c) >= 0)
				return c;
			return char.ToLowerInvariant(c);
		}

		/// <summary>Contents of a regex character class matching word-forming base characters.</summary>
		public string BaseCharacterRegex
		{
			get { return @"\p{L}" + EscapeForClass(wordFormingCharacters.Where(c => !IsDiacritic(c) && !IsWordMedialPunctuation(c))); }
		}

		/// <summary>Contents of a regex character class matching diacritics.</summary>
		public string DiacriticCharacterRegex
		{
			get { return @"\p{Mn}\p{Mc}\p{Me}" + EscapeForClass(diacritics); }
		}

		/// <summary>Contents of a regex character class matching word-medial punctuation.</summary>
		public string WordMedialRegex
		{
			get { return EscapeForClass(wordMedialPunctuation.Length > 0 ? wordMedialPunctuation : "\u200D"); }
		}

		private static bool IsUnicodeMark(char c)
		{
			UnicodeCategory category = char.GetUnicodeCategory(c);
			return category == UnicodeCategory.NonSpacingMark || category == UnicodeCategory.SpacingCombiningMark ||
				category == UnicodeCategory.EnclosingMark;
		}

		/// <summary>Each distinct character as \uXXXX, which is safe anywhere in a class.</summary>
		private static string EscapeForClass(IEnumerable<char> chars)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in chars.Distinct())
				sb.AppendFormat(@"\u{0:X4}", (int)c);
			return sb.ToString();
		}
	}
}
