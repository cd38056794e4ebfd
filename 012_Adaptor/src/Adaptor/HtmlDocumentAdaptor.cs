/*
 * Presents a FirefoxHtmlEditor's Gecko document through the IE-style IHTMLDocument2 and
 * IHTMLDocument3 interfaces. Each getter builds a new adaptor object around the same editor on
 * every call, so two calls return distinct objects.
 */
using System.Linq;
using Gecko;
using quavitra;

namespace Adaptor
{
	/// <summary>
	/// Shows the editor's Gecko document as an IE-style document.
	/// </summary>
	public class HtmlDocumentAdaptor : IHTMLDocument2, IHTMLDocument3
	{
		public HtmlDocumentAdaptor(FirefoxHtmlEditor adaptor)
		{
			FirefoxHtmlEditor = adaptor;
		}

		public FirefoxHtmlEditor FirefoxHtmlEditor { get; private set; }

		#region IHTMLDocument2 Members

		public IHTMLElement GetBody()
		{
			// With no document or no body yet, the result is null instead of an adaptor.
			if (FirefoxHtmlEditor.Document == null || FirefoxHtmlEditor.Document.Body == null)
				return null;
			return new HTMLBodyAdaptor(FirefoxHtmlEditor);
		}

		public IHTMLSelectionObject GetSelection()
		{
			return new HTMLSelectionObjectAdaptor(FirefoxHtmlEditor);
		}

		public IHTMLStyleSheetsCollection GetStyleSheets()
		{
			return new HTMLStyleSheetCollectionAdaptor(FirefoxHtmlEditor);
		}

		public IHTMLWindow2 GetParentWindow()
		{
			return new HTMLWindowAdaptor(FirefoxHtmlEditor);
		}

		#endregion

		#region IHTMLDocument3 Members

		/// <summary>The html element of the document.</summary>
		public IHTMLElement documentElement()
		{
			// The html element is reached as the body's parent; the result is null when there is
			// no body or the body has no parent.
			var body = FirefoxHtmlEditor.Document.Body;
			if (body == null || body.Parent == null)
				return null;
			return HTMLElementAdaptor.CreateElementAdaptor(FirefoxHtmlEditor, body.Parent);
		}

		public IHTMLElement getElementById(string v)
		{
			return FirefoxHtmlEditor.DocumentHTML.GetElementByID(v);
		}

		#endregion
	}
}
