using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using quavitra;
using Synozo.FormattedEditor;
using Cursors = System.Windows.Forms.Cursors;

namespace Synozo.ScriptureEditor.EditHandlers
{
	/// <summary>
	/// Handles left clicks on a footnote or cross-reference caller by moving the scripture
	/// selection to the caller's position, and shows a hand cursor over callers. It always returns
	/// S_FALSE, so the editor still processes every event itself.
	/// </summary>
	internal class CallerClickedEditHandler : BasicEditHandler
	{
		private readonly EditHandlerContext context;

		public CallerClickedEditHandler(FormattedEditorControl editor, EditHandlerContext context)
			: base(editor)
		{
			this.context = context;
		}

		public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			if (e.EventType.Equals("mouseup"))
			{
				// Only the left button (1) navigates. Other buttons fall through untouched.
				if (e.Button != 1)
				{
					return HRESULT.S_FALSE;
				}
				IHTMLElement caller = UsfmHtmlUtilities.GetCallerElement(e.SrcElement);
				if (caller == null)
				{
					return HRESULT.S_FALSE;
				}
				// The position is counted from the verse element before the caller. Without one
				// there is no reference to go to.
				IHTMLElement verseRef = VerseRefHtmlUtilities.FindVerseRefElement(caller.GetStartPointer());
				if (verseRef == null)
				{
					return HRESULT.S_FALSE;
				}
				VerseRef goToRef = VerseRefHtmlUtilities.GetReferenceForElement(verseRef, context.Reference.Book, context.ScriptureText.Versification);
				if (goToRef == null)
				{
					return HRESULT.S_FALSE;
				}

				// Get USFM of non-editable text before this caller
				string usfmBeforeCaller = UsfmHtmlUtilities.GetUsfmAfter(verseRef.GetStartPointer(), caller.GetStartPointer());

				// Tokenize USFM from start of caller through end of paragraph, and compute the offset
				// We need to compute the offset in tokenized format rather that USFM format, because
				// the first verse reference in the paragraph writes itself as "\v 2 " when the text of
				// the USFM is actually "\v 2" -- but the comment/editable USFM as given to us from the
				// HTML editor is just set to "\v 2" (without the space).  For a proper offset, we need
				// to look at the tokenized text.
				string usfmAfterCaller = UsfmHtmlUtilities.GetUsfmAfter(caller.GetStartPointer(), caller.GetEndPointer());
				List<UsfmToken> tokens = UsfmToken.Tokenize(context.ScriptureText, context.Reference.BookNum, usfmAfterCaller);
				// If tokenizing gives nothing, there is no offset to measure, so no navigation
				// happens.
				if (tokens.Count == 0)
				{
					return HRESULT.S_FALSE;
				}
				int usfmOffsetAfterCaller = 0;
				// The last token never counts. Summing stops after the first paragraph token other
				// than esb or ms, and that token's length is included. For example, token lengths
				// 3, 5 and 4 give an offset of 8.
				foreach (UsfmToken token in tokens.Take(tokens.Count - 1))
				{
					usfmOffsetAfterCaller = usfmOffsetAfterCaller + token.ToUsfm().Length;
					if (token.Type == UsfmTokenType.Paragraph && token.Marker != "esb" && token.Marker != "ms")
					{
						break;
					}
				}

				// Position scripture selection
				context.GotoScriptureSelection(new ScriptureSelection(goToRef, string.Empty,
					usfmBeforeCaller.Length + usfmOffsetAfterCaller));

				// Set the cursor before the caller (which is what we are doing to simulate double-click
				// behavior)
				IHTMLTxtRange txtRange = HtmlUtilities.GetRangeFromPointers(caller.GetStartPointer(), caller.GetStartPointer());
				txtRange.select();
			}

			if (e.EventType.Equals("mousemove"))
			{
				if (UsfmHtmlUtilities.GetCallerElement(e.SrcElement) != null)
				{
					editorControl.Cursor = Cursors.Hand;
				}
			}

			return HRESULT.S_FALSE;
		}
	}
}
