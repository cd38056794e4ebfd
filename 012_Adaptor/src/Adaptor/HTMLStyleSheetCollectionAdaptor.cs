using System;
using System.Collections;
using Gecko;
using quavitra;

namespace Adaptor
{
	public class HTMLStyleSheetCollectionAdaptor: IHTMLStyleSheetsCollection, IEnumerable
	{
		readonly FirefoxHtmlEditor m_geckoWebBrowser;

		public HTMLStyleSheetCollectionAdaptor(FirefoxHtmlEditor adaptor)
		{
			m_geckoWebBrowser = adaptor;
		}

		/// <summary>
		/// Counts every style sheet of the current document.
		/// </summary>
		public int length // "Equivalent" property name length
		{
			get
			{
				return m_geckoWebBrowser.Document.StyleSheets.Count;
			}
		}

		public IEnumerator GetEnumerator()
		{
			throw new NotImplementedException();
		}

		public object Item(ref object pvarIndex)
		{
			// Only a boxed int index is accepted; any other type throws ArgumentException.
			if (!(pvarIndex is int))
				throw new ArgumentException("pvarIndex");

			// The style sheet at the given index is returned, wrapped in a
			// new adaptor on each call.
			return new HTMLStyleSheetAdaptor(m_geckoWebBrowser.Document.StyleSheets[(int)pvarIndex]);
		}
	}
}
