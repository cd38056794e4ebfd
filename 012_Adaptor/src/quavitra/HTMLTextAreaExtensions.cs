using Adaptor;

namespace quavitra
{
    public static class HTMLTextAreaExtensions
    {
		/// <summary>
		/// Returns a range on the text area that matches its current selection.
		/// </summary>
		public static IHTMLTxtRange GetTextAreaSelectedTextRange(
			this IHTMLTextAreaElement textArea,
			IHTMLDocument2 document)
		{
			var result = textArea.createTextRange();
			//if the textarea is xulTextArea then the goal of this method has already been achieved, as it returns a result reflecting the current state of the textbox
			//if it is a bonefishTextArea then it no longer reflects the current state, and it seems that the way to find the selection has been to examine the current selection (in the whole document) instead, then use the bookmark from that to restore the selection to the textbox.
			if (!(textArea is HTMLTextAreaElementAdaptor))
			{
				// The document-wide selection is assumed to be a text range.
				var domTextArea = (IHTMLTxtRange) document.GetSelection().createRange();
				var bookmark = domTextArea.getBookmark();
				result.moveToBookMark(bookmark);
			}
			return result;
		}
    }
}
