/*
 * Wraps another exception so that its Message also reports the editor's body HTML and the current
 * selection's character offset and length. If reading them throws, the message falls back to
 * "Unknown" and -1.
 */
using System;
using quavitra;

namespace Adaptor
{
	public class FirefoxHtmlEditorException : Exception
	{
		private Exception _inner;
		private FirefoxHtmlEditor _editor;


		public FirefoxHtmlEditorException(Exception exception, FirefoxHtmlEditor firefoxHtmlEditor)
		{
			_inner = exception;
			_editor = firefoxHtmlEditor;
		}

		public override string Message
		{
			get
			{
				int selectionStart = -1;
				int selectionLength = -1;
				string htmlBody = "Unknown";
				try
				{
					htmlBody = _editor.HtmlDocument2.GetBody().outerHTML;
					var range = _editor.HtmlDocument2.GetSelection().createRange() as IHTMLTxtRange;
					// Moving an edge back by int.MinValue stops it at the document start and
					// returns the negative distance moved. For a selection covering characters 5
					// to 8, moveStart returns -5, giving a start of 5, and moveEnd returns -8,
					// giving a length of 8 - 5 = 3.
					selectionStart = -range.moveStart("character", int.MinValue);
					selectionLength = -range.moveEnd("character", int.MinValue) - selectionStart;
				}
				catch { }

				return string.Format("Body = {0} selection start = {1} selection length = " +
						"{2} For inner Exception {3}",
						   htmlBody, selectionStart, selectionLength, _inner.Message);
			}
		}
	}
}
