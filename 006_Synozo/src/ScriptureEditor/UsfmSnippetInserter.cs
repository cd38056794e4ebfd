/*
 * Builds new UsfmSelection values (text before, selected text, text after) with USFM markup added
 * at or around the user's selection. The instance methods compute a new selection from an old one.
 * The static wrappers read the selection from an editor or a UsfmSelectable and return early when
 * it is null. Otherwise they create a short-lived inserter and write its result back. The chapter
 * and verse used in reference markers come from DetermineReference, which parses the text before
 * the selection, starting from baseVerseRef.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Synozo.ScriptureEditor
{
	public class UsfmSnippetInserter
	{
		private readonly ScrStylesheet scrStylesheet;
		private readonly VerseRef baseVerseRef;

		public UsfmSnippetInserter(ScrStylesheet scrStylesheet, VerseRef baseVerseRef)
		{
			this.scrStylesheet = scrStylesheet;
			this.baseVerseRef = baseVerseRef;
		}

		/// <summary>
		/// A marker starting with "f" gets a "+" caller and \fr; one starting with "x" gets "-" and
		/// \xo. Both keep the selection ahead of the note and, when text is selected, quote it
		/// without markup. The result has an empty selection, so the caret lands after the text
		/// marker and before the closing marker. Example: marker "f", "word" selected at 3:16 with
		/// ":" gives before ending "word\f + \fr 3:16 \fq word \ft " and after starting "\f*".
		/// Other markers throw ArgumentException.
		/// </summary>
		public UsfmSelection InsertNote(UsfmSelection sel, string marker, string chapterVerseSeparator)
		{
			var vref = DetermineReference(sel);

			if (marker.StartsWith("f"))
			{
				var before = sel.Before + sel.Selection +
					string.Format("\\{0} + \\fr {1}{2}{3}",
						marker, vref.Chapter, chapterVerseSeparator, vref.Verse) +
					(sel.Selection != "" ? " \\fq " + RemoveMarkersAndFootnotes(sel.Selection) : "") +
					" \\ft ";
				return new UsfmSelection(before, "", string.Format("\\{0}*", marker) + sel.After);
			}

			if (marker.StartsWith("x"))
			{
				var before = sel.Before + sel.Selection +
					string.Format("\\{0} - \\xo {1}{2}{3}",
						marker, vref.Chapter, chapterVerseSeparator, vref.Verse) +
					(sel.Selection != "" ? " \\xq " + RemoveMarkersAndFootnotes(sel.Selection) : "") +
					" \\xt ";
				return new UsfmSelection(before, "", string.Format("\\{0}*", marker) + sel.After);
			}

			if (marker == "ef")
			{
				return InsertStudyBibleNote(sel, "ef", "fr", "fq", "ft", chapterVerseSeparator);
			}

			if (marker == "ex")
			{
				return InsertStudyBibleNote(sel, "ex", "xo", "xq", "xt", chapterVerseSeparator);
			}

			throw new ArgumentException("Unknown note type: " + marker);
		}

		/// <summary>
		/// Same layout as the footnote and cross-reference branches of InsertNote, but the caller
		/// is always "-" and every marker name is passed in.
		/// </summary>
		public UsfmSelection InsertStudyBibleNote(UsfmSelection sel, string style, string refStyle, string quoteStyle,
			string textStyle, string chapterVerseSeparator)
		{
			var vref = DetermineReference(sel);
			var before = sel.Before + sel.Selection +
				string.Format("\\{0} - \\{1} {2}{3}{4}",
					style, refStyle, vref.Chapter, chapterVerseSeparator, vref.Verse) +
				(sel.Selection != "" ? string.Format(" \\{0} ", quoteStyle) + RemoveMarkersAndFootnotes(sel.Selection) : "") +
				string.Format(" \\{0} ", textStyle);
			return new UsfmSelection(before, "", string.Format("\\{0}*", style) + sel.After);
		}

		/// <summary>
		/// Yields "\esb \ms " then an empty selection then "\esbe ", so the caret sits in the
		/// sidebar heading. If the text from the selection onward is empty or starts with a
		/// paragraph marker, the sidebar goes at the cursor. Otherwise the opening moves back to
		/// the last paragraph marker in Before, so that paragraph follows \esbe. If Before has no
		/// paragraph marker, the sidebar again goes at the cursor.
		/// </summary>
		public UsfmSelection InsertStudyBibleSidebar(UsfmSelection sel)
		{
			var afterToks = UsfmToken.Tokenize(scrStylesheet, sel.Selection + sel.After).ToList();
			if (afterToks.Count == 0 || afterToks[0].Type == UsfmTokenType.Paragraph)
				return new UsfmSelection(sel.Before + "\\esb \\ms ", "", "\\esbe " + sel.Selection + sel.After);

			var beforeToks = UsfmToken.Tokenize(scrStylesheet, sel.Before).ToList();
			var paraIndex = beforeToks.FindLastIndex(t => t.Type == UsfmTokenType.Paragraph);
			if (paraIndex == -1)
				return new UsfmSelection(sel.Before + "\\esb \\ms ", "", "\\esbe " + sel.Selection + sel.After);

			var before = string.Join("", beforeToks.Take(paraIndex).Select(t => t.ToUsfm()).ToArray()) + "\\esb \\ms ";
			var after = "\\esbe " + string.Join("", beforeToks.Skip(paraIndex).Select(t => t.ToUsfm()).ToArray()) +
				sel.Selection + sel.After;
			return new UsfmSelection(before, "", after);
		}

		/// <summary>
		/// Takes the last verse from AllVerses(true) of the current reference and advances it. The
		/// selection comes back unchanged if the reference is invalid, or if the next verse is in
		/// another chapter or book. It also comes back unchanged if the parser reaches that verse
		/// anywhere in the whole text. Otherwise "\v N " goes before the selection, and the
		/// selected text moves into After.
		/// </summary>
		public UsfmSelection InsertVerseNumber(UsfmSelection sel)
		{
			VerseRef vref = DetermineReference(sel);
			if (!vref.Valid)
				return sel;
			VerseRef lastVerse = vref.AllVerses(true).Last();
			lastVerse.NextVerse();
			if (lastVerse.Chapter != vref.Chapter || lastVerse.Book != vref.Book)
				return sel;

			var state = new ScrParserState(scrStylesheet, baseVerseRef);
			var toks = UsfmToken.Tokenize(scrStylesheet, sel.Before + sel.Selection + sel.After).ToList();
			for (int i = 0; i < toks.Count; i++)
			{
				state.UpdateState(toks, i);
				if (state.VerseRef.Equals(lastVerse))
					return sel;
			}

			return new UsfmSelection(sel.Before + string.Format("\\v {0} ", lastVerse.Verse), "", sel.Selection + sel.After);
		}

		/// <summary>
		/// The selection stays selected, and the figure goes right after it.
		/// </summary>
		public UsfmSelection InsertFigure(UsfmSelection sel, string figureData)
		{
			return new UsfmSelection(sel.Before, sel.Selection,
				string.Format("\\fig {0}\\fig*", figureData) + sel.After);
		}

		public UsfmSelection InsertCategoty(UsfmSelection sel, string category)
		{
			return new UsfmSelection(sel.Before, sel.Selection,
				string.Format("\\cat {0}\\cat*", category) + sel.After);
		}

		/// <summary>
		/// The inserted USFM becomes the new selection, so it stays selected.
		/// </summary>
		public static void InsertUsfm(ScriptureEditorControl scriptureEditor, string usfm)
		{
			var sel = scriptureEditor.UsfmSelection;
			if (sel == null)
				return;

			scriptureEditor.UsfmSelection = new UsfmSelection(sel.Before, usfm, sel.After);
		}

		public static void InsertVerseNumber(ScrStylesheet scrStylesheet, VerseRef baseVerseRef, UsfmSelectable usfmSelectable)
		{
			var sel = usfmSelectable.UsfmSelection;
			if (sel == null)
				return;

			UsfmSnippetInserter inserter = new UsfmSnippetInserter(scrStylesheet, baseVerseRef);
			usfmSelectable.UsfmSelection = inserter.InsertVerseNumber(sel);
		}

		public static void InsertNote(ScrStylesheet scrStylesheet, VerseRef baseVerseRef, UsfmSelectable usfmSelectable, string marker, string chapterVerseSeparator)
		{
			var sel = usfmSelectable.UsfmSelection;
			if (sel == null)
				return;

			UsfmSnippetInserter inserter = new UsfmSnippetInserter(scrStylesheet, baseVerseRef);
			usfmSelectable.UsfmSelection = inserter.InsertNote(sel, marker, chapterVerseSeparator);
		}

		public static void InsertStudyBibleSidebar(ScrStylesheet scrStylesheet, VerseRef baseVerseRef,
			UsfmSelectable usfmSelectable)
		{
			var sel = usfmSelectable.UsfmSelection;
			if (sel == null)
				return;

			var inserter = new UsfmSnippetInserter(scrStylesheet, baseVerseRef);
			usfmSelectable.UsfmSelection = inserter.InsertStudyBibleSidebar(sel);
		}

		public static void InsertFigure(ScrStylesheet scrStylesheet, VerseRef baseVerseRef, UsfmSelectable usfmSelectable, string figureData)
		{
			var sel = usfmSelectable.UsfmSelection;
			if (sel == null)
				return;

			var inserter = new UsfmSnippetInserter(scrStylesheet, baseVerseRef);
			usfmSelectable.UsfmSelection = inserter.InsertFigure(sel, figureData);
		}

		public static void InsertCategory(ScrStylesheet scrStylesheet, VerseRef baseVerseRef, UsfmSelectable usfmSelectable, string category)
		{
			var sel = usfmSelectable.UsfmSelection;
			if (sel == null)
				return;

			var inserter = new UsfmSnippetInserter(scrStylesheet, baseVerseRef);
			usfmSelectable.UsfmSelection = inserter.InsertCategoty(sel, category);
		}

		/// <summary>
		/// Only Before is parsed, so the result is the reference in effect where the selection
		/// starts. With an empty Before, it is whatever the parser state holds for baseVerseRef.
		/// </summary>
		private VerseRef DetermineReference(UsfmSelection sel)
		{
			var state = new ScrParserState(scrStylesheet, baseVerseRef);
			var toks = UsfmToken.Tokenize(scrStylesheet, sel.Before).ToList();
			for (int i = 0; i < toks.Count; i++)
			{
				state.UpdateState(toks, i);
			}
			return state.VerseRef;
		}

		/// <summary>
		/// inNote changes only on markers that have a stylesheet tag: note-type tags set it and
		/// other tagged markers clear it. Untagged markers leave it as it was. Text tokens outside
		/// notes are trimmed and joined with single spaces.
		/// </summary>
		private string RemoveMarkersAndFootnotes(string text)
		{
			var bldr = new List<string>();
			var inNote = false;
			foreach (var token in UsfmToken.Tokenize(scrStylesheet, text))
			{
				if (token.Marker != null)
				{
					var tag = scrStylesheet.GetTag(token.Marker);
					if (tag != null)
						inNote = (tag.TextProperties & TextProperties.scNote) != 0;
				}
				if (!inNote && token.Type == UsfmTokenType.Text)
					bldr.Add(token.Text.Trim());
			}
			return string.Join(" ", bldr.ToArray()).Trim();
		}
	}
}
