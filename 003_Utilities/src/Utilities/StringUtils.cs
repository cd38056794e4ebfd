using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Management;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Linq;
using Utilities.Text;

namespace Utilities {
public static partial class StringUtils {
	/// <summary>
	/// This marker indicates the writing direction for the segment of text that follows it.
	/// </summary>
	/// <remarks>From Unicode 3.0 http://www.unicode.org/reports/tr9/</remarks>
	public const char ltrMarker = '\u200E';
	/// <summary>
	/// This marker indicates the writing direction for the segment of text that follows it.
	/// </summary>
	/// <remarks>From Unicode 3.0 http://www.unicode.org/reports/tr9/</remarks>
	public const char rtlMarker = '\u200F';
	/// <summary>
	/// Adding a LEFT-TO-RIGHT EMBEDDING (LRE) to a text stream puts the CRE recognizer into left-to-right mode.
	/// </summary>
	/// <remarks>From Unicode 3.0 http://www.unicode.org/reports/tr9/#Directional_Formatting_Codes</remarks>
	public const char ltrEmbedding = '\u202A';
	/// <summary>
	/// Adding a RIGHT-TO-LEFT EMBEDDING (RLE) to a text stream puts the CRE recognizer into right-to-left mode.
	/// </summary>
	/// <remarks>From Unicode 3.0 http://www.unicode.org/reports/tr9/#Directional_Formatting_Codes</remarks>
	public const char rtlEmbedding = '\u202B';
	/// <summary>
	/// Adding a POP DIRECTIONAL FORMATTING (PDF) to a text stream puts the CRE recognizer back to the
	/// previous direction mode (either right-to-left or left-to-right).
	/// </summary>
	/// <remarks>From Unicode 3.0 http://www.unicode.org/reports/tr9/#Directional_Formatting_Codes</remarks>
	public const char popDirectionFormatting = '\u202C';
	/// <summary>
	/// Adding a LEFT-TO-RIGHT OVERRIDE (LRO) to a text stream puts the CRE recognizer into left-to-right
	/// mode regardless of the natural direction of the text.
	/// </summary>
	/// <remarks>From Unicode 3.0 http://www.unicode.org/reports/tr9/#Directional_Formatting_Codes</remarks>
	public const char ltrOverride = '\u202D';
	/// <summary>
	/// Adding a RIGHT-TO-LEFT OVERRIDE (RLO) to a text stream puts the CRE recognizer into right-to-left
	/// mode regardless of the natural direction of the text.
	/// </summary>
	/// <remarks>From Unicode 3.0 http://www.unicode.org/reports/tr9/#Directional_Formatting_Codes</remarks>
	public const char rtlOverride = '\u202E';

	/// <summary>
	/// This character allows you to insert characters into a string that won't break across lines.
	/// </summary>
	public const char nonBreakingSpace = '\u00A0';

	private const int cHEB = 0x10000;
	private const int cGRK = 0x20000;
	private const int c2ND = 0x40000;

	/// <summary>
	/// All defined Bi-Directional mode characters (can be embeddings or start/end codes)
	/// </summary>
	public static readonly char[] bidiFormattingChars = new char[] { ltrMarker, rtlMarker,
		ltrEmbedding, rtlEmbedding, popDirectionFormatting, ltrOverride, rtlOverride };

	private static readonly UnicodeEncoding UE = new UnicodeEncoding();
	private static readonly char[] hexDigits = "0123456789ABCDEF".ToCharArray();
	private static readonly byte[] passwordSalt = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };

	private static Dictionary<int, GrkHebSortElement> grkHebSortDictionary;

	/// <summary>
	/// Replace all of the instances in a string which match any of the provided strings
	/// with a specific replacement string
	/// </summary>
	/// <param name="s">String to search and replace within</param>
	/// <param name="toReplaceList">Strings to search for</param>
	/// <param name="replaceWith">String to replace with</param>
	/// <returns>String with replacements</returns>
	public static string ReplaceAll(this string s, IEnumerable<string> toReplaceList, string replaceWith)
	{
		foreach (string toReplace in toReplaceList)
		{
			s = s.Replace(toReplace, replaceWith);
		}
		return s;
	}

	/// <summary>
	/// Replace all of the instances in a string which match any of the provided characters
	/// with a specific replacement character
	/// </summary>
	/// <param name="s">String to search and replace within</param>
	/// <param name="toReplaceList">Characters to search for</param>
	/// <param name="replaceWith">Character to replace with</param>
	/// <returns>String with replacements</returns>
	public static string ReplaceAll(this string s, IEnumerable<char> toReplaceList, char replaceWith)
	{
		if (s == null)
			throw new NullReferenceException();
		StringBuilder sb = new StringBuilder(s);
		for (int i = 0; i < sb.Length; i++)
		{
			if (toReplaceList.Contains(sb[i]))
				sb[i] = replaceWith;
		}
		return sb.ToString();
	}

	/// <summary>
	/// Converts a string that is in all UPPERCASE or all lowercase to only convert the
	/// first letter of each word to uppercase and the rest to lowercase.  Punctuation
	/// is not considered when determining the word boundaries.
	/// </summary>
	/// <param name="s">The string to convert</param>
	/// <returns>The converted string</returns>
	public static string ConvertToTitleCase(this string s)
	{
		return ConvertToTitleCase(s, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Converts a string that is in all UPPERCASE or all lowercase to only convert the
	/// first letter of each word to uppercase and the rest to lowercase.  Punctuation
	/// is not considered when determining the word boundaries.
	/// </summary>
	/// <param name="s">The string to convert</param>
	/// <returns>The converted string</returns>
	public static string ConvertToTitleCase(this string s, CultureInfo culture)
	{
		string newString = "";
		for (int count = 0; count < s.Length; count++)
		{
			if (count == 0)
				newString += char.ToUpper(s[count], culture);
			else if (char.IsWhiteSpace(s[count - 1]) || s[count - 1] == '(')
				newString += char.ToUpper(s[count], culture);
			else
				newString += char.ToLower(s[count], culture);
		}
		return newString;
	}

	/// <summary>
	/// Converts a UTF8 string to a byte array
	/// </summary>
	/// <param name="s">The UTF8 string to convert</param>
	/// <returns>The UTF8 byte array</returns>
	public static byte[] ConvertToByteArray(this string s)
	{
		UTF8Encoding utf8 = new UTF8Encoding();
		return utf8.GetBytes(s);
	}

	/// <summary>
	/// Returns true if the passed text is a valid Guid.  Note that a string with
	/// all zeroes or all of some similar character is considered a valid Guid.
	/// </summary>
	/// <param name="text"></param>
	/// <returns></returns>
	public static bool IsGuid(string text)
	{
		if (text == null || text.Length != 36)
			return false;
		try
		{
			new Guid(text);
		}
		catch (Exception)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// This function work as EscapeDataString, but also replaces _ and % with other characters
	/// </summary>
	/// <param name="str">String that needs escaping</param>
	/// <param name="safeChar">Character used for escaping one character</param>
	/// <returns>Escaped string</returns>
	public static string EscapeString(string str, char safeChar, params char[] alsoEscape)
	{
		string escaped = str;

		escaped = Uri.EscapeDataString(escaped);
		escaped = escaped.Replace("_", "%5F");
		escaped = escaped.Replace("%20", "_");
		escaped = escaped.Replace("\\", "%5C");
		// if somebody is using '%' as a safe char, it is very unsafe string anyway, maybe we should throw an exception
		escaped = escaped.Replace(safeChar.ToString(), String.Format("%{0:X2}", (int)safeChar));
		// if the string was uri then "On systems with ASCII or Unicode character encoding,
		// this method returns a string equivalent to stringToEscape, except that the following
		// characters are replaced with their hexadecimal equivalents"
		// (http://msdn.microsoft.com/en-us/library/System.Uri.EscapeDataString.aspx) - the
		// list of characters does not include ! ~ * '
		// We'll escape them here (except for _ which must be safe).
		escaped = escaped.Replace("!", "%21");
		escaped = escaped.Replace("~", "%7E");
		escaped = escaped.Replace("*", "%2A");
		escaped = escaped.Replace("'", "%27");

		foreach (char ch in alsoEscape)
		{
			escaped = escaped.Replace(ch.ToString(), String.Format("%{0:X2}", (int)ch));
		}

		escaped = escaped.Replace('%', safeChar);

		return escaped;
	}

	/// <summary>
	/// This function reverses EscapeString
	/// </summary>
	/// <param name="str">String that needs unescaping</param>
	/// <param name="safeChar">Escaping character</param>
	/// <returns>Unescaped string</returns>
	public static string UnescapeString(string str, char safeChar)
	{
		string unescaped = str;

		unescaped = unescaped.Replace(safeChar, '%');
		unescaped = unescaped.Replace("_", "%20");
		unescaped = Uri.UnescapeDataString(unescaped);

		return unescaped;
	}

	/// <summary>
	///	 Escape or quote appropriate characters in HTML.  This should be used before embedding
	/// any arbitrary string in an HTML page to render that string correctly.
	/// </summary>
	/// <param name="html">Input to be encoded</param>
	/// <returns>Resulting output</returns>
	public static string EscapeHtml(string html)
	{
		if (html == null)
			return null;

		html = html.Replace("&", "&amp;");
		html = html.Replace("<", "&lt;");
		html = html.Replace(">", "&gt;");
		html = html.Replace("\"", "&quot;");
		return html;
	}

	/// <summary>
	/// Remove diacritics and Normalize the specified string.
	/// Diacritics are character marks such as accents, vowel marks, etc.
	/// </summary>
	/// <param name="stIn">The input string.</param>
	/// <returns>String without diacritics</returns>
	public static string RemoveDiacritics(string stIn)
	{
		string strFormD = stIn.Normalize(NormalizationForm.FormD);
		StringBuilder sb = new StringBuilder();
		foreach (char ch in strFormD)
		{
			UnicodeCategory uc = ch.GetNonFrameworkDependentUnicodeCategory();
			if (uc != UnicodeCategory.NonSpacingMark)
				sb.Append(ch);
		}

		return (sb.ToString().Normalize(NormalizationForm.FormC));
	}

	/// <summary>
	/// Gets the roman letters.
	/// </summary>
	/// <param name="s">The input string.</param>
	/// <returns>String with only roman letters</returns>
	public static string GetRomanLetters(string s)
	{
		StringBuilder sb = new StringBuilder();
		s = s.Normalize(NormalizationForm.FormD);
		foreach (char ch in s)
		{
			if (ch >= 'A' && ch <= 'Z')
				sb.Append(ch);
			else if (ch >= 'a' && ch <= 'z')
				sb.Append(char.ToUpperInvariant(ch));
		}
		return sb.ToString();
	}

	/// <summary>
	/// Find up to the first 8 hex digits of the hash of the given string. If the hash is shorter,
	/// it will return that hash without padding. If you want more than 8 digits, use <see cref="FindHashHex"/>
	/// </summary>
	/// <param name="s">the string to hash</param>
	/// <returns>up to 8 hex digits of the hash as a string</returns>
	public static string FindHash(string s)
	{
		return FindHashHex(s, 8);
	}

	/// <summary>
	///		Replaces sequences of the form \uHHHH (where H is a hex digit)
	/// by the Unicode character they represent.
	/// </summary>
	/// <param name="str">Input to be translated</param>
	/// <returns>Resulting output</returns>
	public static string ReplaceUnicodeEscapeCharacters(string str)
	{
		Regex r = new Regex(@"\\u[0-9a-fA-F]{4,4}");
		foreach (Match m in r.Matches(str))
			str = str.Replace(m.Value, ((char)int.Parse(m.Value.Substring(2), NumberStyles.HexNumber)).ToString());
		return str;
	}

	/// <summary>
	/// Find the hash of the given string and return it as a hexadecimal string, and do not
	/// return more hex digits than were requested. If the maxLen is 0 or greater than the actual length of
	/// the hash, then the full hash is returned.
	/// </summary>
	/// <param name="s">the string to hash</param>
	/// <param name="maxLen">maxium number of hex digits of hash to return</param>
	/// <returns>string of hex digits</returns>
	public static string FindHashHex(string s, int maxLen)
	{
		byte[] bytes = UE.GetBytes(s);
		byte[] hashedBytes;
		lock (hashAlgorithm)
		{
			hashedBytes = hashAlgorithm.ComputeHash(bytes);
		}
		string hexHash = ByteArrToHex(hashedBytes);
		if (maxLen > 0 && hexHash.Length > maxLen)
			return hexHash.Substring(0, maxLen);
		return hexHash;
	}

	/// <summary>
	/// Find the hash of the given string and return it as a Base64 encoded string and do not
	/// return more characters than were requested. If the maxLen is 0 or greater than the actual length of
	/// the hash, then the full hash is returned.
	/// </summary>
	/// <param name="s">the string to hash</param>
	/// <param name="maxLen">maxium number of characters of hash to return</param>
	/// <returns>string of Base64 encoded bytes</returns>
	public static string FindHashBase64(string s, int maxLen)
	{
		byte[] bytes = UE.GetBytes(s);
		byte[] hashedBytes;
		lock (hashAlgorithm)
		{
			hashedBytes = hashAlgorithm.ComputeHash(bytes);
		}
		string b64Hash = Convert.ToBase64String(hashedBytes);
		if (maxLen > 0 && b64Hash.Length > maxLen)
			return b64Hash.Substring(0, maxLen);
		return b64Hash;
	}

	/// <summary>
	/// Convert a byte array to a hex string
	/// </summary>
	/// <param name="bytes">byte array to convert</param>
	/// <returns>string of hex digits for the byte array</returns>
	public static string ByteArrToHex(byte[] bytes)
	{
		StringBuilder sbHex = new StringBuilder(bytes.Length * 2);
		foreach (byte b in bytes)
		{
			sbHex.Append(hexDigits[b >> 4]);
			sbHex.Append(hexDigits[b & 0x0f]);
		}
		return sbHex.ToString();
	}

	/// <summary>
	/// Escape a text string so that special characters do not have
	/// a special meaning.  The backslash is escaped so it doesn't
	/// introduce escape sequences like \n and \t to a text string
	/// that is supposed to be displayed as is (like backslashes in a
	/// path).
	/// </summary>
	/// <param name="text">original string</param>
	/// <returns></returns>
	public static string EscapeText(string text)
	{
		string escaped = text;
		escaped = escaped.Replace("\\", "\\\\");
		escaped = escaped.Replace("\n", "\\n");
		escaped = escaped.Replace("\r", "\\r");
		return escaped;
	}

	/// <summary>
	/// Escape text that is a regular expression, passing in the set of characters
	/// that .Net regular expressions don't deal properly with
	/// </summary>
	/// <param name="text"></param>
	/// <returns></returns>
	public static string FullRegexEscape(string text)
	{
		return Regex.Escape(text).Replace("-", "\\-").Replace("]", "\\]").Replace("}", "\\}");
	}

	/// <summary>
	/// Unescape a text string that was escaped with EscapeText so
	/// that the original unescaped data remains
	/// </summary>
	/// <param name="text">escaped text</param>
	/// <returns></returns>
	public static string UnescapeText(string text)
	{
		// One pass from the left, so an escaped backslash followed by n or r stays as it was.
		return Regex.Replace(text, @"\\([\\nr])", m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value == "r" ? "\r" : "\\");
	}

	/// <summary>
	/// create a string allowing a maximum number of items with ellipses at the end (e.g., "a, b, c, d, ... m")
	/// </summary>
	/// <param name="stringList"></param>
	/// <param name="maxStrings"></param>
	/// <returns></returns>
	public static string CreateStringWithEllipses(List<string> stringList, int maxStrings)
	{
		bool ellipsisNeeded = stringList.Count > maxStrings;
		if (ellipsisNeeded)
		{
			List<string> aString = new List<string>();
			for (int i = 0; i < maxStrings - 1; i ++)
			{
				aString.Add(stringList[i]);
			}
		return string.Join(", ", aString.ToArray()) + " ... " + stringList[stringList.Count-1];
		}
		else
		{
			return string.Join(", ", stringList.ToArray());
		}

	}

	/// <summary>
	/// Create a comparer to compare two strings using String.Compare() for the specified culture.
	/// </summary>
	/// <param name="culture"></param>
	/// <returns></returns>
	public static IComparer<string> CreateStringComparer(CultureInfo culture)
	{
		return new CultureStringComparer(culture);
	}

	/// <summary>
	/// Create a comparer to compare two strings using the invariant culture.
	/// </summary>
	/// <returns></returns>
	public static IComparer<string> CreateStringComparer()
	{
		return new CultureStringComparer(CultureInfo.InvariantCulture);
	}

	// Implementing a version of C# code to compute the Levenshtein Distance
	// shown here http://en.wikibooks.org/wiki/Algorithm_implementation/Strings/Levenshtein_distance#C.23
	// and from here http://stackoverflow.com/questions/6944056/c-sharp-compare-string-similarity
	// One reference says this was ported from Python or Ruby. In general it should be efficient
	// on machines with plenty of memory, using about 4 times the number of bytes as the product
	// of the two word lengths (2 times the product of the word lengths for integers, and again
	// for characters).
	public static int LevenshteinDistance(string s, string t)
	{
		int n = s.Length;
		int m = t.Length;
		int[,] d = new int[n + 1, m + 1];

		// Step 1
		if (n == 0)
		{
			return m;
		}

		if (m == 0)
		{
			return n;
		}

		// Step 2
		for (int i = 0; i <= n; d[i, 0] = i++)
		{
		}

		for (int j = 0; j <= m; d[0, j] = j++)
		{
		}

		// Step 3
		for (int i = 1; i <= n; i++)
		{
			//Step 4
			for (int j = 1; j <= m; j++)
			{
				// Step 5
				int cost = (t.Substring(j - 1, 1) == s.Substring(i - 1, 1) ? 0 : 1);

				// Step 6
				d[i, j] = System.Math.Min(System.Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + cost);
			}
		}
		// Step 7
		return d[n, m];
	}

	/// <summary>
	/// Encrypts a string for at least some minimal obscurity.
	/// </summary>
	public static string EncryptStringToBase64(string s, string password)
	{
		DESCryptoServiceProvider des = new DESCryptoServiceProvider();
		PasswordDeriveBytes pdb = new PasswordDeriveBytes(password, passwordSalt);
		des.IV = pdb.GetBytes(des.BlockSize/8);
		des.Key = pdb.GetBytes(des.KeySize/8);
		ICryptoTransform encryptor = des.CreateEncryptor();
		MemoryStream ms = new MemoryStream();
		CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);
		StreamWriter sw = new StreamWriter(cs);
		sw.Write(s);
		sw.Close();
		return Convert.ToBase64String(ms.ToArray());
	}

	/// <summary>
	/// Decrypts a string previously obscured by EncryptStringToBase64().
	/// </summary>
	/// <returns></returns>
	public static string DecryptStringFromBase64(string s, string password)
	{
		DESCryptoServiceProvider des = new DESCryptoServiceProvider();
		PasswordDeriveBytes pdb = new PasswordDeriveBytes(password, passwordSalt);
		des.IV = pdb.GetBytes(des.BlockSize/8);
		des.Key = pdb.GetBytes(des.KeySize/8);
		ICryptoTransform decryptor = des.CreateDecryptor();
		MemoryStream ms = new MemoryStream(Convert.FromBase64String(s));
		CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read);
		StreamReader sr = new StreamReader(cs);
		return sr.ReadToEnd();
	}

	/// <summary>
	/// Find the length of the longest common subsequence.
	/// </summary>
	/// <param name="x"></param>
	/// <param name="y"></param>
	/// <returns></returns>
	public static int SubsequenceLength(string x, string y)
	{
		int m = x.Length;
		int n = y.Length;

		int[,] mat = new int[m + 1, n + 1];

		for (int i = 0; i <= m; ++i)
		{
			mat[i, 0] = 0;
		}
		for (int i = 0; i <= n; ++i)
		{
			mat[0, i] = 0;
		}
		for (int i = 1; i <= m; i++)
		{
			for (int j = 1; j <= n; j++)
			{
				if (x[i - 1] == y[j - 1])
				{
					mat[i, j] = mat[i - 1, j - 1] + 1;
				}
				else
				{
					mat[i, j] = Math.Max(mat[i, j - 1], mat[i - 1, j]);
				}
			}
		}
		return mat[m, n];
	}

	/// <summary>
	/// Match up a beginning/ending and potential new beginning/ending by using a text string as a guide,
	/// revising the potential new selection in case of mismatch.
	/// </summary>
	/// <param name="currentText">Text used to match the contexts and potential new context</param>
	/// <param name="contextBefore">Text before the selection (or before the potential new selection)</param>
	/// <param name="selection">The selection (or the potential new selection)</param>
	/// <param name="contextAfter">Text after the selection (or after the potential new selection)</param>
	/// <param name="positionBefore">Revised new text position before the selection</param>
	/// <param name="okay">Array of boolean whether or not changes are acceptable for
	/// contextBefore (0), selection (1), and contextAfter (2)</param>
	/// <param name="maintainWordBoundaries">Indicates whether or not to preserve word boundaries
	/// during revision; if set to true, will result in modification of contextBefore or contextAfter as needed.</param>
	/// <param name="contextBeforeRevised">Revised context before</param>
	/// <param name="selectionRevised">Revised new selection</param>
	/// <param name="contextAfterRevised">Revised context after</param>
	/// <param name="positionBeforeRevised">Revised new start position for selection, if committed to the
	/// current text</param>
	/// <param name="positionAfterRevised">Revised ending position for selection, if committed to the
	/// current text</param>
	/// <returns>true, if able to match the context</returns>
	public static bool MatchAndReviseContexts(string currentText, string contextBefore,
		string selection, string contextAfter, int positionBefore, bool[] okay,
		bool maintainWordBoundaries, ref string contextBeforeRevised, ref string selectionRevised,
		ref string contextAfterRevised, ref int positionBeforeRevised, ref int positionAfterRevised)
	{
		ContextMatcher matcher = new ContextMatcher(currentText, contextBefore, selection, contextAfter, okay,
			maintainWordBoundaries, positionBefore);
		return matcher.MatchAndRevise(currentText, ref contextBeforeRevised, ref selectionRevised, ref contextAfterRevised,
			okay, ref positionBeforeRevised, out positionAfterRevised);
	}

	/// <summary>
	/// Match up a beginning/ending and potential new beginning/ending by using a text string as a guide.
	/// </summary>
	/// <param name="currentText">Text used to match the contexts and potential new context</param>
	/// <param name="contextBefore">Text before the selection (or before the potential new selection)</param>
	/// <param name="selection">The selection (or the potential new selection)</param>
	/// <param name="contextAfter">Text after the selection (or after the potential new selection)</param>
	/// <param name="positionBefore">Previous text position before the selection (or potential start
	/// of new selection)</param>
	/// <param name="okay">Array of boolean whether or not changes are acceptable for
	/// contextBefore (0), selection (1), and contextAfter (2)</param>
	/// <param name="positionAfter">Stop position for matching after the selection</param>
	public static void MatchContexts(string currentText, string contextBefore,
		string selection, string contextAfter,
		bool[] okay, ref int positionBefore, ref int positionAfter)
	{
		ContextMatcher matcher = new ContextMatcher(currentText, contextBefore, selection, contextAfter, okay,
			false, positionBefore);
		matcher.Match(out positionBefore, out positionAfter);
	}

	/// <summary>
	/// Escape a string that may be too long to pass to Uri.EscapeDataString at once,
	/// by escaping it in pieces.
	/// </summary>
	/// <param name="stringToEscape">string that needs escaping</param>
	/// <returns>escaped string</returns>
	public static string EscapeLongDataString(string stringToEscape)
	{
		return EscapeLongDataString(stringToEscape, 32767);
	}

	/// <summary>
	/// This has a separate method so that unit tests can detect any bugs in large data strings
	/// more easily. This should not be used otherwise.
	/// </summary>
	/// <param name="stringToEscape"></param>
	/// <param name="pieceSize">the number of characters escaped at a time; normally 32767</param>
	/// <returns></returns>
	internal static string EscapeLongDataString(string stringToEscape, int pieceSize)
	{
		StringBuilder backBuilder = new StringBuilder();
		{
			int i = 0;
			for(int length; i < stringToEscape.Length - pieceSize; i += length)
			{
				// A piece never ends between the two halves of a surrogate pair.
				length = char.IsHighSurrogate(stringToEscape[i + pieceSize - 1]) ? pieceSize - 1 : pieceSize;
				backBuilder.Append(Uri.EscapeDataString(stringToEscape.Substring(i, length)));
			}
			if (i < stringToEscape.Length)
				backBuilder.Append(Uri.EscapeDataString(stringToEscape.Substring(i)));
		}
		return backBuilder.ToString();
	}

	/// <summary>
	/// This method reverses EscapeLongDataString
	/// </summary>
	/// <param name="stringToUnescape"></param>
	/// <returns></returns>
	public static string UnescapeLongDataString(string stringToUnescape)
	{
		return UnescapeLongDataString(stringToUnescape, 32767);
	}

	/// <summary>
	/// This method is separated out so that unit testing can detect any bugs in the worst-case scenario
	/// of handling a long string. This should not be used otherwise.
	/// </summary>
	/// <param name="stringToUnescape"></param>
	/// <param name="pieceSize"></param>
	/// <returns></returns>
	internal static string UnescapeLongDataString(string stringToUnescape, int pieceSize)
	{
		StringBuilder frontBuilder = new StringBuilder();
		{
			int i = 0;
			while (i < stringToUnescape.Length - pieceSize)
			{
				int k = pieceSize - 3;
				for (; ; )
				{
					string atEndOfPiece = stringToUnescape.Substring(i + k - 3, 3);
					string atStartOfNextPiece = stringToUnescape.Substring(i + k, 3);
					if (atEndOfPiece[2] == '%')
						k -= 1;
					else if (atEndOfPiece[1] == '%')
						k -= 2;
					else if (atStartOfNextPiece[0] == '%' &&
						(atStartOfNextPiece[1] > '7' && atStartOfNextPiece[1] < 'C'))

						k -= 3;
					else
						break;
				}
				frontBuilder.Append(Uri.UnescapeDataString(stringToUnescape.Substring(i, k)));
				i += k;
			}
			if (i < stringToUnescape.Length)
				frontBuilder.Append(Uri.UnescapeDataString(stringToUnescape.Substring(i)));
		}
		return frontBuilder.ToString();
	}

	/// <summary>
	/// This function returns an int that is the decimal representation of the string.
	/// It returns 0 if the string is invalid.
	/// </summary>
	/// <param name="stringToParse">The string to parse</param>
	/// <returns>The decimal value that this string represents</returns>
	public static int ParseDecimialString(string stringToParse)
	{
		int retVal = 0;
		int.TryParse(stringToParse, out retVal);


		return retVal;
	}
}
}
