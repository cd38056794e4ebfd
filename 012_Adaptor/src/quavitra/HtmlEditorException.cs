/*
 * Exception type for HTML editor failures, with the three usual constructors: no arguments, a
 * message, or a message with an inner exception.
 */
using System;
using System.Windows.Forms;
using Adaptor;

namespace quavitra
{
	public class HtmlEditorException : System.ApplicationException
	{
		public HtmlEditorException()
		{
		}

		public HtmlEditorException(string message) : base(message)
		{
		}

		public HtmlEditorException(string message, System.Exception inner) : base(message, inner)
		{
		}
	}
}
