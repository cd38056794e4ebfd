using System;
using System.Text;
using Adaptor;
using quavitra;
using Synozo.FormattedEditor;

namespace Synozo.ScriptureEditor
{
	/// <summary>
	/// The "selection" is the string selected in Windows and passed as a parameter to functions.
	/// The selection must be accompanied by baseWindowsVerseRef (indicating the selection's verse-
	/// number and offset within the verse as appropriate for the selection's baseline) and scrText
	/// (in Unicode Representation Form) to be converted into a usable selection.
	///
	/// An alternative representation is the UsfmSelection, which consists of three parts:
	/// the part of the string in the editor before the selection, the selection itself, and the
	/// part after the selection.
	///
	/// In this class, the three strings are named Before, Selection, and After.
	/// These are strings that can convert back and forth to other selection representations.
	///
	/// </summary>
	public class UsfmSelection
	{
		public readonly string Before;
		public readonly string Selection;
		public readonly string After;

		public UsfmSelection(string before, string selection, string after)
		{
			Before = before;
			Selection = selection;
			After = after;
		}

		public static UsfmSelection CreateFromTextRange(IHTMLTxtRange txtRange)
		{
			return CreateFromPointers(HtmlUtilities.GetStartPointer(txtRange), HtmlUtilities.GetEndPointer(txtRange));
		}

		public static UsfmSelection CreateFromPointers(IMarkupPointer start, IMarkupPointer end)
		{
			IHTMLElement elem = null;
			start.CurrentScope(ref elem);
			// Before runs from the start of the body to the selection start, and After runs from
			// the selection end to the end of the document.
			return new UsfmSelection(
				UsfmHtmlUtilities.GetUsfmAfter(HtmlUtilities.GetStartPointer(((IHTMLDocument2)elem.document).GetBody()), start),
				UsfmHtmlUtilities.GetUsfmAfter(start, end),
				UsfmHtmlUtilities.GetUsfmAfter(end, null));
		}

		public static UsfmSelection CreateFromHtmlEditor(IHtmlEditorAdaptor htmlEditor)
		{
			var txtRange = HtmlUtilities.GetSelection(htmlEditor.HtmlDocument2);
			if (txtRange == null)
				throw new ArgumentException("No range selected");
			return CreateFromTextRange(txtRange);
		}

		public static UsfmSelection CreateFromUsfmPane(UsfmPane usfmPane, ScrText scrText)
		{
			// Line breaks become spaces, and the selection offsets are measured against this text.
			var text = usfmPane.Usfm.Replace("\r\n", " ");
			var selection = usfmPane.Selection;

			var usfmTokens = UsfmToken.Tokenize(scrText, usfmPane.BaseReference.BookNum, text);
			var before = new StringBuilder();
			var after = new StringBuilder();

			var state = new ScrParserState(scrText, usfmPane.BaseReference);
			bool setCursor = false;
			for (var i = 0; i < usfmTokens.Count; ++i)
			{
				state.UpdateState(usfmTokens, i);
				// Once the parser reaches the selected verse, everything from there on goes to
				// after. If the verse is never reached, after is empty and so is the selection.
				if (state.VerseRef.Equals(selection.VerseRef))
					setCursor = true;
				if (!setCursor)
					before.Append(usfmTokens[i].ToUsfm());
				else
					after.Append(usfmTokens[i].ToUsfm());
			}

			// Ensure the selected text fits within the 'after' part.
			int startPosition = Math.Min(after.Length, selection.StartPosition);
			// Clamps to after. For example, with after length 10, start 8 and 5 characters
			// selected, only 2 characters are kept.
			int selectedTextLen = selection.SelectedText.Length;
			if (startPosition + selectedTextLen > after.Length)
				selectedTextLen = after.Length - startPosition;

			var selectionSelected = after.ToString().Substring(startPosition, selectedTextLen);
			var afterNeedSep = after.ToString().Substring(startPosition + selectedTextLen);

			// StartPosition counts from the verse start, so the text before it moves into Before.
			return new UsfmSelection(
				before + after.ToString().Substring(0, startPosition),
				selectionSelected,
				afterNeedSep);
		}

		public static void ApplyToUsfmPane(UsfmSelection usfmSelection, UsfmPane usfmPane, ScrText scrText)
		{
			string usfm;
			ScriptureSelection newSelection;
			// The text is set before the selection because the selection refers to the new text.
			usfmSelection.ConvertToScriptureSelection(scrText, usfmPane.BaseReference, out usfm, out newSelection);
			usfmPane.Usfm = usfm;
			usfmPane.SetSelection(newSelection.VerseRef, newSelection.StartPosition, newSelection.SelectedText.Length);
		}

		/// <summary>
		/// This function allows you to convert a UsfmSelection into parts of a ScriptureSelection.
		///
		/// It returns two separate objects, because the first is typically used to give the
		/// new contents of a Synozo edit box, while the second is typically used to set the
		/// current selection within the edit box.
		/// </summary>
		public void ConvertToScriptureSelection(ScrText scrText, VerseRef baseVerseRef,
		                                       out string usfm, out ScriptureSelection scriptureSelection)
		{
			// RTL marks are added before tokenizing, so the offsets match the text that is
			// written.
			var before = UsfmToken.AddRtlAsNeeded(Before, scrText.RightToLeft);
			var selection = UsfmToken.AddRtlAsNeeded(Selection, scrText.RightToLeft);

			var tokens = UsfmToken.Tokenize(scrText, baseVerseRef.BookNum, before);
			var parserState = new ScrParserState(scrText, baseVerseRef);
			for (var i = 0; i < tokens.Count; i++)
				parserState.UpdateState(tokens, i);
			// The offset is extended by the last token's USFM length, so it points past the end of
			// Before.
			if (tokens.Count > 0)
				parserState.VerseOffset += tokens[tokens.Count - 1].ToUsfm().Length;

			usfm = UsfmToken.NormalizeUsfm(scrText,
										   baseVerseRef.BookNum,
										   before + selection + After);

			scriptureSelection = new ScriptureSelection(parserState.VerseRef, selection, parserState.VerseOffset);
		}

		public override bool Equals(object obj)
		{
			return obj is UsfmSelection &&
				((UsfmSelection)obj).Before == Before &&
				((UsfmSelection)obj).Selection == Selection &&
				((UsfmSelection)obj).After == After;
		}

		public override int GetHashCode()
		{
			// Matches Equals, but throws if any part is null.
			return Before.GetHashCode() + Selection.GetHashCode() + After.GetHashCode();
		}

		/// <summary>
		/// Produces a string representation useful for debugging
		/// </summary>
		/// <returns>String representation of UsfmSelection</returns>
		public override string ToString()
		{
			return Before + "|" + Selection + "|" + After;
		}
	}
}
