using System.Collections.Generic;
using System.Linq;

namespace Synozo
{
	/// <summary>
	/// Where a UsfmParser stands: the verse, the open elements (book, sidebar, paragraph, table,
	/// row, cell, note and character styles, outermost first) and whether the current token is
	/// special, i.e. belongs to a chapter, verse, note, sidebar, figure or link marker instead of
	/// the text (alternate and published numbers, note categories, figure and link fields).
	/// </summary>
	public class UsfmParserState
	{
		private readonly ScrStylesheet scrStylesheet;

		/// <summary>
		/// The current verse; a chapter or verse marker puts a new VerseRef here.
		/// </summary>
		public VerseRef VerseRef;

		/// <summary>
		/// The open elements, outermost first.
		/// </summary>
		public List<UsfmParserElement> Stack;

		/// <summary>
		/// True while the parser is on a special token (see the class summary).
		/// </summary>
		internal bool SpecialToken;

		public UsfmParserState(ScrStylesheet scrStylesheet, VerseRef verseRef)
		{
			this.scrStylesheet = scrStylesheet;
			VerseRef = verseRef;
			Stack = new List<UsfmParserElement>();
		}

		public UsfmParserState Clone()
		{
			UsfmParserState clone = new UsfmParserState(scrStylesheet, VerseRef == null ? null : VerseRef.Clone());
			clone.Stack = new List<UsfmParserElement>(Stack);
			clone.SpecialToken = SpecialToken;
			return clone;
		}

		/// <summary>
		/// The tag of the innermost open paragraph (or book line), or null.
		/// </summary>
		internal ScrTag ParaTag
		{
			get
			{
				UsfmParserElement elem = Stack.LastOrDefault(e => e.Type == UsfmElementTypes.Para || e.Type == UsfmElementTypes.Book);
				return elem == null ? null : TagOf(elem.Marker);
			}
		}

		/// <summary>
		/// The tag of the innermost character style, if it is the innermost element; else null.
		/// </summary>
		public ScrTag CharTag
		{
			get
			{
				if (Stack.Count == 0 || Stack[Stack.Count - 1].Type != UsfmElementTypes.Char)
					return null;
				return TagOf(Stack[Stack.Count - 1].Marker);
			}
		}

		/// <summary>
		/// The tags of the character styles open at the top of the stack, outermost first.
		/// </summary>
		public IEnumerable<ScrTag> CharTags
		{
			get
			{
				int first = Stack.Count;
				while (first > 0 && Stack[first - 1].Type == UsfmElementTypes.Char)
					first--;
				for (int i = first; i < Stack.Count; i++)
					yield return TagOf(Stack[i].Marker);
			}
		}

		/// <summary>
		/// The tag of the innermost open note, or null.
		/// </summary>
		public ScrTag NoteTag
		{
			get
			{
				UsfmParserElement elem = Stack.LastOrDefault(e => e.Type == UsfmElementTypes.Note);
				return elem == null ? null : TagOf(elem.Marker);
			}
		}

		public bool IsSpecialText
		{
			get { return SpecialToken; }
		}

		/// <summary>
		/// True for the text of a verse: outside notes and special tokens, in a verse-text
		/// paragraph (or none) and in verse-text character styles only.
		/// </summary>
		public bool IsVerseText
		{
			get
			{
				if (SpecialToken || NoteTag != null)
					return false;
				if (Stack.Any(e => e.Type == UsfmElementTypes.Sidebar))
					return false;
				ScrTag paraTag = ParaTag;
				if (paraTag != null && paraTag.TextType != ScrTextType.scVerseText)
					return false;
				return CharTags.All(t => t.TextType == ScrTextType.scVerseText);
			}
		}

		/// <summary>
		/// The stylesheet's tag, or a character tag made up for a marker it doesn't define.
		/// </summary>
		internal ScrTag TagOf(string marker)
		{
			ScrTag tag = scrStylesheet.GetTag(marker);
			if (tag == null)
			{
				tag = new ScrTag();
				tag.Marker = marker;
				tag.Endmarker = marker + "*";
				tag.StyleType = ScrStyleType.scUnknownStyle;
				tag.TextType = ScrTextType.scOther;
			}
			return tag;
		}
	}
}
