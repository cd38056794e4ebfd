/*
 * Turns a number typed just before a space into a USFM verse marker. On a space keypress with no
 * selected text, it reads the USFM of the ten preceding characters and matches a trailing verse
 * number or range. It rejects the number if it is past the chapter's last verse, contains "000",
 * or already occurs in the text. Otherwise it types the space, reformats, reselects the number and
 * inserts "\v " before it, returning S_OK; every rejection returns S_FALSE.
 */
using System;
using System.Collections.Generic;
using Synozo.FormattedEditor;
using quavitra;
using System.Text.RegularExpressions;

namespace Synozo.ScriptureEditor.EditHandlers
{
	/// <summary>
	/// Turns a verse number typed at the end of the text and followed by a space into a verse marker.
	/// </summary>
	public class AutoVerseNumberEditHandler : BasicEditHandler
	{
		private readonly EditHandlerContext context;

		public AutoVerseNumberEditHandler(FormattedEditorControl editor, EditHandlerContext context)
			: base(editor)
		{
			this.context = context;
		}

		override public int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			if (e.EventType != "keypress" || e.keyCode != ' ')
				return HRESULT.S_FALSE;

			IHTMLTxtRange range = HtmlUtilities.GetSelection(editorControl.HtmlEditor.HtmlDocument2);
			if (range == null || range.text != null)
				return HRESULT.S_FALSE;

			range.moveStart("character", -10);
			if (range.text == null)
				return HRESULT.S_FALSE;
			string usfm = UsfmHtmlUtilities.GetUsfmAfter(HtmlUtilities.GetStartPointer(range),
				HtmlUtilities.GetEndPointer(range));

			// The lookbehind rejects numbers that follow "\v ", a period or a digit: "ab 12-14a"
			// matches "12-14a", while "\v 15" gives no match because both "15" and "5" are
			// excluded.
			Match mVerse = Regex.Match(usfm, @"(?<!(\\v |\.|\d))\d+[a-z]*([\-,]\d+[a-z]*)*$");
			if (!mVerse.Success)
				return HRESULT.S_FALSE;
			Match mFirstVerse = Regex.Match(mVerse.Value, @"^\d+");
			if (!mFirstVerse.Success)
				return HRESULT.S_FALSE;
			int versenum = int.Parse(mFirstVerse.Value);
			VerseRef testRef = context.Reference.Clone();
			if (versenum > testRef.Versification.LastVerse(testRef.BookNum, testRef.ChapterNum))
				return HRESULT.S_FALSE;

			if (mVerse.Value.Contains("000"))
				return HRESULT.S_FALSE;

			testRef.Verse = mVerse.Value;
			ScrParserState state = new ScrParserState(context.ScrStylesheet, context.BaseReference);
			List<UsfmToken> toks = UsfmToken.Tokenize(context.ScrStylesheet, context.Usfm, false);
			// Every token of the whole text updates the parser state, so a reference equal to
			// testRef means this verse already exists.
			for (int i = 0; i < toks.Count; i++)
			{
				state.UpdateState(toks, i);
				if (state.VerseRef.Equals(testRef))
					return HRESULT.S_FALSE;
			}

			range = HtmlUtilities.GetSelection(editorControl.HtmlEditor.HtmlDocument2);
			if (range == null || range.text != null)
				return HRESULT.S_FALSE;
			IHTMLTxtRange newText = range.duplicate();
			newText.text = " ";
			context.ReformatNow();
			range = HtmlUtilities.GetSelection(editorControl.HtmlEditor.HtmlDocument2);
			if (range == null || range.text != null)
				return HRESULT.S_FALSE;
			// The space typed above sits before the caret, so the range steps back over it and
			// then extends its start by the matched length; after reformatting it must still read
			// exactly the number.
			range.move("character", -1);
			range.moveStart("character", -mVerse.Length);
			if (mVerse.Value != range.text)
				return HRESULT.S_FALSE;
			newText = range.duplicate();
			newText.collapse(true);
			newText.text = @"\v ";
			context.ReformatNow();
			return HRESULT.S_OK;
		}
	}
}
