namespace Synozo
{
	/// <summary>
	/// A run of text for the checks, with where it stands (verse, offset into the verse's USFM,
	/// paragraph, note and character style) and its neighbours in the list it came from.
	/// </summary>
	public class SynozoTextToken : ITextToken
	{
		private readonly string text;
		private readonly VerseRef verseRef;
		private readonly int verseOffset;
		private readonly ScrTag paraTag;
		private readonly ScrTag noteTag;
		private readonly ScrTag charTag;
		private readonly TextType textType;
		private readonly bool isParagraphStart;
		private readonly bool isNoteStart;
		private readonly bool isCellStart;
		private readonly string locale;

		public SynozoTextToken PrevToken;
		public SynozoTextToken NextToken;

		public SynozoTextToken(string text, VerseRef verseRef, int verseOffset, ScrTag paraTag, ScrTag noteTag,
			ScrTag charTag, TextType textType, bool isParagraphStart, bool isNoteStart, bool isCellStart)
			: this(text, verseRef, verseOffset, paraTag, noteTag, charTag, textType, isParagraphStart, isNoteStart,
				isCellStart, null)
		{
		}

		/// <param name="locale">the locale of a text not in the project's language, else null</param>
		public SynozoTextToken(string text, VerseRef verseRef, int verseOffset, ScrTag paraTag, ScrTag noteTag,
			ScrTag charTag, TextType textType, bool isParagraphStart, bool isNoteStart, bool isCellStart, string locale)
		{
			this.text = text;
			this.verseRef = verseRef;
			this.verseOffset = verseOffset;
			this.paraTag = paraTag;
			this.noteTag = noteTag;
			this.charTag = charTag;
			this.textType = textType;
			this.isParagraphStart = isParagraphStart;
			this.isNoteStart = isNoteStart;
			this.isCellStart = isCellStart;
			this.locale = locale;
		}

		public string Text
		{
			get { return text; }
		}

		public bool IsParagraphStart
		{
			get { return isParagraphStart; }
		}

		public bool IsNoteStart
		{
			get { return isNoteStart; }
		}

		public bool IsCellStart
		{
			get { return isCellStart; }
		}

		public string Locale
		{
			get { return locale; }
		}

		public TextType TextType
		{
			get { return textType; }
		}

		/// <summary>
		/// The marker of the innermost style: character, else note, else paragraph ("" if none).
		/// </summary>
		public string StyleName
		{
			get
			{
				ScrTag tag = charTag ?? noteTag ?? paraTag;
				return tag == null ? "" : tag.Marker;
			}
		}

		/// <summary>
		/// "BBBCCCVVV" of the verse, e.g. "001002003" for GEN 2:3.
		/// </summary>
		public string ScrRefString
		{
			get { return verseRef.BBBCCCVVV.ToString("000000000"); }
		}

		public override string ToString()
		{
			return verseRef + " (" + verseOffset + ") " + text;
		}
	}
}
