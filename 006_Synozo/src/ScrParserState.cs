using System.Collections.Generic;
using System.Linq;

namespace Synozo
{
	/// <summary>
	/// Follows a list of USFM tokens, one index at a time, through a UsfmParser: the verse, the
	/// offset of the current token in that verse's USFM, the open paragraph, note and character
	/// style, and what kind of text the current token is.
	/// </summary>
	public class ScrParserState
	{
		private readonly ScrStylesheet scrStylesheet;
		private readonly VerseRef startRef;
		private UsfmParserState state;
		private UsfmParser parser;
		private List<UsfmToken> tokens;

		/// <summary>
		/// Offset of the current token from the start of its verse's USFM (the verse marker).
		/// </summary>
		public int VerseOffset;

		private bool paraStart;
		private bool cellStart;

		public ScrParserState(ScrText scrText, VerseRef verseRef)
			: this(scrText.ScrStylesheet(verseRef.BookNum), verseRef)
		{
		}

		public ScrParserState(ScrStylesheet scrStylesheet, VerseRef verseRef)
		{
			this.scrStylesheet = scrStylesheet;
			startRef = verseRef.Clone();
			state = new UsfmParserState(scrStylesheet, startRef.Clone());
		}

		/// <summary>
		/// Brings the state to tokens[index]. Called with each index in turn; another list or an
		/// earlier index starts again from the first token.
		/// </summary>
		public void UpdateState(List<UsfmToken> tokens, int index)
		{
			if (tokens != this.tokens || parser == null || index < parser.Index)
			{
				this.tokens = tokens;
				state = new UsfmParserState(scrStylesheet, startRef.Clone());
				parser = new UsfmParser(scrStylesheet, tokens, state, null);
				VerseOffset = 0;
				paraStart = false;
				cellStart = false;
			}

			while (parser.Index < index)
			{
				if (parser.Index >= 0)
				{
					VerseOffset += tokens[parser.Index].ToUsfm().Length;
					if (tokens[parser.Index].Type == UsfmTokenType.Text)
						cellStart = false;
				}

				int refBefore = state.VerseRef.BBBCCCVVV;
				UsfmParserElement topBefore = state.Stack.LastOrDefault();
				if (!parser.ProcessToken())
					break;
				UsfmParserElement top = state.Stack.LastOrDefault();
				bool pushed = top != null && !ReferenceEquals(top, topBefore);
				UsfmToken token = parser.Token;

				paraStart = pushed && (top.Type == UsfmElementTypes.Para || top.Type == UsfmElementTypes.Row);
				if (pushed && top.Type == UsfmElementTypes.Cell)
					cellStart = true;
				// A chapter marker that leaves the reference as it was (\c 1 after the introduction, already
				// 1:0) goes on with the same verse's USFM, as ScrParser groups verses.
				if (!state.SpecialToken && (token.Type == UsfmTokenType.Verse
					|| (token.Type == UsfmTokenType.Chapter && state.VerseRef.BBBCCCVVV != refBefore)))
					VerseOffset = 0;
			}
		}

		public VerseRef VerseRef
		{
			get { return state.VerseRef; }
		}

		public ScrTag ParaTag
		{
			get { return state.ParaTag; }
		}

		public ScrTag NoteTag
		{
			get { return state.NoteTag; }
		}

		public ScrTag CharTag
		{
			get { return state.CharTag; }
		}

		/// <summary>
		/// True from a table cell's marker up to and including the first text after it.
		/// </summary>
		public bool CellStart
		{
			get { return cellStart; }
		}

		/// <summary>
		/// True when the current token starts a paragraph (or table row).
		/// </summary>
		public bool ParaStart
		{
			get { return paraStart; }
		}

		public bool IsVerseText
		{
			get { return state.IsVerseText; }
		}

		public bool IsSpecialText
		{
			get { return state.IsSpecialText; }
		}

		/// <summary>
		/// True unless an open paragraph, note or character style is marked nonpublishable.
		/// </summary>
		public bool IsPublishable
		{
			get { return !OpenTags.Any(t => t.HasTextProperty(TextProperties.scNonpublishable)); }
		}

		/// <summary>
		/// Publishable text in the project's language: not special text and in no style marked
		/// nonvernacular.
		/// </summary>
		public bool IsPublishableVernacular
		{
			get
			{
				return IsPublishable && !state.IsSpecialText &&
					!OpenTags.Any(t => t.HasTextProperty(TextProperties.scNonvernacular));
			}
		}

		private IEnumerable<ScrTag> OpenTags
		{
			get
			{
				return state.Stack.Where(e => e.Type == UsfmElementTypes.Para || e.Type == UsfmElementTypes.Book ||
					e.Type == UsfmElementTypes.Char || e.Type == UsfmElementTypes.Note).Select(e => state.TagOf(e.Marker));
			}
		}
	}
}
