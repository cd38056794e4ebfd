using Gecko;
using Gecko.DOM;
using Utilities;
using quavitra;
using System.Windows.Forms;
using Adaptor.GeckoExtenstions;

namespace Adaptor
{
	/// <summary>
	/// Gecko current does not yet have support for clipboard operations yet.
	/// This class provides the required clipboard facilitys using javascript.
	/// </summary>
	public class DefaultCopyPasteImplementation : IHtmlEditorCopyPaste
	{
		private FirefoxHtmlEditor _browser;
		public DefaultCopyPasteImplementation(FirefoxHtmlEditor browser)
		{
			_browser = browser;
		}

		public bool Copy()
		{
			return CopySelectionToClipboard();
		}

		public bool Paste()
		{
			// GetText returns an empty string when the clipboard holds no text, so the length
			// check covers that case.
			string text = System.Windows.Forms.Clipboard.GetText();
			// If the clipboard is empty there is nothing to do.
			if (text.Length == 0)
				return false;

			// We need to have an element with focus to know where our selected range if 
			if (_browser.Window.Selection.FocusNode == null)
				return false;

			// Check that you can actually edit where we are in the document.
			if (!IsSelectionEdiable(_browser.Window.Selection))
				return false;

			// Now insert improved Synozo hack formating into document.
			IHTMLSelectionObject selection = _browser.HtmlDocument2.GetSelection();
			// No HTML selection means nothing is pasted and the caller sees false.
			if (selection == null)
				return false;

			// ReSharper disable PossibleNullReferenceException
			IHTMLTxtRange range = (IHTMLTxtRange) selection.createRange();
			// ReSharper restore PossibleNullReferenceException
			// Paste clipboard contents into selection
			var htmlFormattedText = HtmlAdaptorUtils.GetConvertedHtmlStringFromClipboard();
			var htmlContent = HtmlAdaptorUtils.ExtractHtmlContentFromClipboardFormattedHtml(htmlFormattedText, true);
			// Converted clipboard HTML is preferred. Plain text is escaped so markup characters
			// are inserted literally, e.g. "a<b" is pasted as "a&lt;b".
			range.pasteHTML(htmlContent ?? System.Security.SecurityElement.Escape(text));
			range.select();
			return true;
		}


		public bool Cut()
		{
			// Check that we can actually edit in this selection.
			if (!IsSelectionEdiable(_browser.Window.Selection))
				return false;

			// Copy selected text to clipboard - abandon Cut if copy fails.
			if (!CopySelectionToClipboard())
				return false;

			// It worked, so delete the selected text.
			DeleteSelection();
			return true;
		}

		public void DeleteSelection()
		{
			GeckoWebBrowserExtenstions.DeleteSelectionText(_browser);
		}

		/// <summary>
		/// Copy everything contained in the current selection to the windows clipboard.
		/// </summary>
		/// <returns>true if we are successful.</returns>
		private bool CopySelectionToClipboard()
		{
			// Get the text from the current selection - abort if there is none.
			string plainDataToCopy = GeckoWebBrowserExtenstions.GetSelectionText(_browser);
			// An empty selection ends here, before any HTML is serialized.
			if (plainDataToCopy.Length <= 0)
				return false;

			// We need to get the actual HTML - not just the text. So we want an XML node.
			// However we can't easily get XML from the current selection. So we need 
			// get a DOMRange of the selection and a node derived from it.
			GeckoSelection selection = _browser.Window.Selection;
			if (selection == null)
				return false;

			// Only the first range is copied; any further ranges in a multi-range selection are
			// ignored.
			GeckoRange range = selection.GetRangeAt(0);
			if (range == null)
				return false;

			string htmlDataToCopy = range.CloneContents().SerializeToHtml();

			// Set both the text and HTML flavors of this data.
			DataObject clipboardData = new DataObject();
			clipboardData.SetText(plainDataToCopy);
			// The HTML flavor is stored as a stream over the bytes that FormatAsHtml returns.
			clipboardData.SetData(DataFormats.Html, new System.IO.MemoryStream(HtmlAdaptorUtils.FormatAsHtml(htmlDataToCopy)));

			try
			{
				// Cleared first so no flavor from an earlier copy remains beside the new text and
				// HTML.
				System.Windows.Forms.Clipboard.Clear();
				System.Windows.Forms.Clipboard.SetDataObject(clipboardData, true); // Leave the clipboard data after our program exits.

				return true;
			}
			catch (System.Runtime.InteropServices.ExternalException)
			{
				// The clipboard is locked by some external program.  Just fail quietly.
				return false;
			}
		}


		private bool IsSelectionEdiable(GeckoSelection selection)
		{
			// Check that you can actually edit where we are in the document.
			if (!_browser.IsNodeEditable(selection.AnchorNode))
				return false;
			if (!_browser.IsNodeEditable(selection.FocusNode))
				return false;

			return true;
		}
	}
}
