/*
 * Adapts a Gecko textarea element to the quavitra IHTMLTextAreaElement interface, building on
 * HTMLElementAdaptor for the shared element behaviour. createTextRange hands the editor and this
 * adaptor to HtmlTextAreaRangeObjectAdaptor, which reads the textarea's value and selection
 * through the wrapped element. innerTextInternal converts Gecko's "\n" line endings to "\r\n" when
 * reading.
 */
using System;
using Gecko;
using Gecko.DOM;
using quavitra;

namespace Adaptor
{
	public class HTMLTextAreaElementAdaptor : HTMLElementAdaptor,  quavitra.IHTMLTextAreaElement
	{
		/// <summary>
		/// The wrapped element must be a GeckoTextAreaElement, because innerTextInternal casts
		/// m_wrappedElement to that type on every read and write.
		/// </summary>
		internal HTMLTextAreaElementAdaptor(FirefoxHtmlEditor adaptor, Gecko.GeckoHtmlElement wrappedElement) : base(adaptor, wrappedElement)
		{
		}

		#region IHTMLTextAreaElement Members

		string IHTMLTextAreaElement.type
		{
			get { throw new NotImplementedException(); }
		}

		string IHTMLTextAreaElement.value
		{
			get {
				throw new NotImplementedException();
			}
			set {
				throw new NotImplementedException();
			}
		}

		string IHTMLTextAreaElement.name
		{
			get { throw new NotImplementedException(); }
			set {
				throw new NotImplementedException();
			}
		}

		object IHTMLTextAreaElement.status
		{
			get { throw new NotImplementedException(); }
			set
			{
				throw new NotImplementedException();
			}
		}

		bool IHTMLTextAreaElement.disabled
		{
			get { throw new NotImplementedException(); }
			set {
				throw new NotImplementedException();
			}
		}

		IHTMLFormElement IHTMLTextAreaElement.form
		{
			get { throw new NotImplementedException(); }
		}

		string IHTMLTextAreaElement.defaultValue
		{
			get { throw new NotImplementedException(); }
			set {
				throw new NotImplementedException();
			}
		}

		object IHTMLTextAreaElement.onchange
		{
			get { throw new NotImplementedException(); }
			set {
				throw new NotImplementedException();
			}
		}
		object IHTMLTextAreaElement.onselect
		{
			get { throw new NotImplementedException(); }
			set
			{
				throw new NotImplementedException();
			}
		}
		bool IHTMLTextAreaElement.readOnly
		{
			get { throw new NotImplementedException(); }
			set {
				throw new NotImplementedException();
			}
		}

		int IHTMLTextAreaElement.rows
		{
			get { throw new NotImplementedException(); }
			set {
				throw new NotImplementedException();
			}
		}

		int IHTMLTextAreaElement.cols
		{
			get { throw new NotImplementedException(); }
			set {
				throw new NotImplementedException();
			}
		}

		string IHTMLTextAreaElement.wrap
		{
			get { throw new NotImplementedException(); }
			set
			{
				throw new NotImplementedException();
			}
		}

		void IHTMLTextAreaElement.select()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Each call builds a new range whose start and end come from the textarea's selection at
		/// construction time, so later selection changes do not move an existing range.
		/// </summary>
		IHTMLTxtRange IHTMLTextAreaElement.createTextRange()
		{
			return new HtmlTextAreaRangeObjectAdaptor(m_firefoxHtmlEditor, this);
		}

		#endregion

		/// <summary>
		/// The getter adds one character for each newline: a value of "ab\ncd" (5 characters) reads
		/// as "ab\r\ncd" (6 characters).
		/// </summary>
		protected override string innerTextInternal
		{
			get
			{
				// Firefox (xulrunner) always returns text with \n as line endings regardless of the OS.
				// Replace all occurronces of "\n" with "\r\n" to translate to the OS's line endings.
				return ((GeckoTextAreaElement) m_wrappedElement).Value.Replace("\n", "\r\n");
			}
			// The value is written as given, with no line-ending conversion in this direction.
			set
			{
				((GeckoTextAreaElement) m_wrappedElement).Value = value;
			}
		}
	}
}
