using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Synozo
{
	/// <summary>
	/// One token of USFM: a marker (book, chapter, verse, paragraph, character, note, end or
	/// unknown) or a run of text. Marker is written without its backslash; a nested character
	/// marker keeps its "+" and an end marker its "*". Data holds the book id of a book marker,
	/// the number of a chapter or verse, or the caller of a note.
	/// </summary>
	public sealed class UsfmToken
	{
		public readonly UsfmTokenType Type;
		public readonly string Marker;
		public string Text;
		public readonly string EndMarker;
		public readonly string[] Data;

		private const char rtlMark = '\u200F';
		private static readonly Regex verseForRtl = new Regex(@"(\\v [^\s\\]+ )(?!\u200F)");

		public UsfmToken(UsfmTokenType type, string marker)
			: this(type, marker, null, null, new string[0])
		{
		}

		public UsfmToken(UsfmTokenType type, string marker, string text)
			: this(type, marker, text, null, new string[0])
		{
		}

		public UsfmToken(UsfmTokenType type, string marker, string text, string endMarker)
			: this(type, marker, text, endMarker, new string[0])
		{
		}

		public UsfmToken(UsfmTokenType type, string marker, string text, string endMarker, string[] data)
		{
			Type = type;
			Marker = marker;
			Text = text;
			EndMarker = endMarker;
			Data = data ?? new string[0];
		}

		/// <summary>
		/// The USFM this token stands for. A start marker is followed by its data and one space,
		/// so that joining the tokens of a text gives the text back.
		/// </summary>
		public string ToUsfm()
		{
			switch (Type)
			{
				case UsfmTokenType.Text:
					return Text ?? "";
				case UsfmTokenType.End:
					return "\\" + Marker;
				case UsfmTokenType.Book:
				case UsfmTokenType.Chapter:
				case UsfmTokenType.Verse:
				case UsfmTokenType.Note:
					return "\\" + Marker + " " + (Data.Length > 0 ? Data[0] + " " : "");
				default:
					return "\\" + Marker + " ";
			}
		}

		public override string ToString()
		{
			return ToUsfm();
		}

		public override bool Equals(object obj)
		{
			UsfmToken other = obj as UsfmToken;
			if (other == null)
				return false;
			return other.Type == Type && other.Marker == Marker && other.Text == Text &&
				other.EndMarker == EndMarker && other.Data.SequenceEqual(Data);
		}

		public override int GetHashCode()
		{
			return Type.GetHashCode() ^ (Marker ?? "").GetHashCode() ^ (Text ?? "").GetHashCode();
		}

		#region Tokenizing
		public static List<UsfmToken> Tokenize(ScrText scrText, int bookNum, string usfm)
		{
			return Tokenize(scrText.ScrStylesheet(bookNum), usfm, false);
		}

		public static List<UsfmToken> Tokenize(ScrStylesheet scrStylesheet, string usfm)
		{
			return Tokenize(scrStylesheet, usfm, false);
		}

		/// <summary>
		/// Splits USFM into tokens, classifying each marker by the stylesheet. Unless
		/// preserveWhitespace is set, every run of whitespace counts as one space. The one
		/// whitespace that ends a start marker (or its number or caller) belongs to the marker.
		/// </summary>
		public static List<UsfmToken> Tokenize(ScrStylesheet scrStylesheet, string usfm, bool preserveWhitespace)
		{
			List<UsfmToken> tokens = new List<UsfmToken>();
			if (string.IsNullOrEmpty(usfm))
				return tokens;
			if (!preserveWhitespace)
				usfm = RegularizeSpaces(usfm);

			int index = 0;
			while (index < usfm.Length)
			{
				int nextMarker = usfm.IndexOf('\\', index);
				if (nextMarker == -1)
					nextMarker = usfm.Length;
				if (nextMarker > index)
				{
					tokens.Add(new UsfmToken(UsfmTokenType.Text, null, usfm.Substring(index, nextMarker - index)));
					index = nextMarker;
					continue;
				}

				// read the marker: up to whitespace, a backslash or just past a '*'
				int end = index + 1;
				while (end < usfm.Length && !IsWhiteSpace(usfm[end]) && usfm[end] != '\\' && usfm[end] != '*')
					end++;
				if (end < usfm.Length && usfm[end] == '*')
				{
					tokens.Add(new UsfmToken(UsfmTokenType.End, usfm.Substring(index + 1, end - index)));
					index = end + 1;
					continue;
				}
				string marker = usfm.Substring(index + 1, end - index - 1);
				index = SkipSeparator(usfm, end);

				string baseMarker = marker.TrimStart('+');
				ScrTag tag = scrStylesheet.GetTag(baseMarker);
				if (tag == null)
				{
					tokens.Add(new UsfmToken(UsfmTokenType.Unknown, marker, null, marker + "*"));
					continue;
				}

				if (tag.HasTextProperty(TextProperties.scBook))
					tokens.Add(new UsfmToken(UsfmTokenType.Book, marker, null, null, new[] { ReadWord(usfm, ref index) }));
				else if (tag.HasTextProperty(TextProperties.scChapter))
					tokens.Add(new UsfmToken(UsfmTokenType.Chapter, marker, null, null, new[] { ReadWord(usfm, ref index) }));
				else if (tag.HasTextProperty(TextProperties.scVerse))
					tokens.Add(new UsfmToken(UsfmTokenType.Verse, marker, null, null, new[] { ReadWord(usfm, ref index) }));
				else if (tag.StyleType == ScrStyleType.scNoteStyle)
					tokens.Add(new UsfmToken(UsfmTokenType.Note, marker, null, tag.Endmarker, new[] { ReadWord(usfm, ref index) }));
				else if (tag.StyleType == ScrStyleType.scCharacterStyle)
				{
					string endMarker = marker.StartsWith("+") ? "+" + tag.Endmarker : tag.Endmarker;
					tokens.Add(new UsfmToken(UsfmTokenType.Character, marker, null, endMarker));
				}
				else if (tag.StyleType == ScrStyleType.scParagraphStyle)
					tokens.Add(new UsfmToken(UsfmTokenType.Paragraph, marker, null, tag.Endmarker));
				else
					tokens.Add(new UsfmToken(UsfmTokenType.Unknown, marker, null, marker + "*"));
			}
			return tokens;
		}

		private static bool IsWhiteSpace(char ch)
		{
			return char.IsWhiteSpace(ch) && ch != '\u00A0';
		}

		/// <summary>
		/// Skips the one whitespace (a CR LF pair counts as one) that ends a marker.
		/// </summary>
		private static int SkipSeparator(string usfm, int index)
		{
			if (index < usfm.Length && usfm[index] == '\r' && index + 1 < usfm.Length && usfm[index + 1] == '\n')
				return index + 2;
			if (index < usfm.Length && IsWhiteSpace(usfm[index]))
				return index + 1;
			return index;
		}

		/// <summary>
		/// Reads the number, book id or caller after a marker, with its ending whitespace.
		/// </summary>
		private static string ReadWord(string usfm, ref int index)
		{
			int start = index;
			while (index < usfm.Length && !IsWhiteSpace(usfm[index]) && usfm[index] != '\\')
				index++;
			string word = usfm.Substring(start, index - start);
			index = SkipSeparator(usfm, index);
			return word;
		}
		#endregion

		#region Joining and normalizing
		/// <summary>
		/// The tokens' USFM run together, as it stands.
		/// </summary>
		public static string ToUsfm(IEnumerable<UsfmToken> tokens)
		{
			StringBuilder sb = new StringBuilder();
			foreach (UsfmToken token in tokens)
				sb.Append(token.ToUsfm());
			return sb.ToString();
		}

		/// <summary>
		/// The tokens' USFM laid out as in a book file: each book, chapter, paragraph and verse
		/// marker starts a new line, and the space that ended the line before is dropped.
		/// </summary>
		public static string Join(IEnumerable<UsfmToken> tokens)
		{
			StringBuilder sb = new StringBuilder();
			foreach (UsfmToken token in tokens)
			{
				if (sb.Length > 0 && StartsLine(token))
				{
					if (sb[sb.Length - 1] == ' ')
						sb.Length--;
					if (sb.Length > 0 && sb[sb.Length - 1] != '\n')
						sb.Append("\r\n");
				}
				sb.Append(token.ToUsfm());
			}
			return sb.ToString();
		}

		private static bool StartsLine(UsfmToken token)
		{
			return token.Type == UsfmTokenType.Book || token.Type == UsfmTokenType.Chapter ||
				token.Type == UsfmTokenType.Paragraph || token.Type == UsfmTokenType.Verse;
		}

		public static string NormalizeUsfm(ScrText scrText, int bookNum, string usfm)
		{
			return NormalizeUsfm(scrText.ScrStylesheet(bookNum), usfm, false, scrText.RightToLeft);
		}

		public static string NormalizeUsfm(ScrStylesheet scrStylesheet, string usfm, bool preserveWhitespace)
		{
			return NormalizeUsfm(scrStylesheet, usfm, preserveWhitespace, false);
		}

		/// <summary>
		/// Gives USFM its standard form: tokenized and laid out again (see Join), with the marks a
		/// right-to-left text needs. With preserveWhitespace the text keeps its own whitespace
		/// (and the end of the last line).
		/// </summary>
		public static string NormalizeUsfm(ScrStylesheet scrStylesheet, string usfm, bool preserveWhitespace, bool rightToLeft)
		{
			string result = Join(Tokenize(scrStylesheet, usfm, preserveWhitespace));
			if (!preserveWhitespace)
				result = result.TrimEnd(' ');
			return AddRtlAsNeeded(result, rightToLeft);
		}

		/// <summary>
		/// Each run of whitespace (a no-break space excepted) becomes one space.
		/// </summary>
		public static string RegularizeSpaces(string text)
		{
			if (text == null)
				return null;
			StringBuilder sb = new StringBuilder(text.Length);
			bool lastWasSpace = false;
			foreach (char ch in text)
			{
				if (IsWhiteSpace(ch))
				{
					if (!lastWasSpace)
						sb.Append(' ');
					lastWasSpace = true;
				}
				else
				{
					sb.Append(ch);
					lastWasSpace = false;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// In a right-to-left text a right-to-left mark follows each verse number, so that the
		/// number keeps its place beside the text; marks already there are not doubled.
		/// </summary>
		public static string AddRtlAsNeeded(string usfm, bool rightToLeft)
		{
			if (!rightToLeft || string.IsNullOrEmpty(usfm))
				return usfm;
			return verseForRtl.Replace(usfm, "$1" + rtlMark);
		}
		#endregion
	}
}
