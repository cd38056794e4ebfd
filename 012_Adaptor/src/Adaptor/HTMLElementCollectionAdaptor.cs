using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using quavitra;
using Gecko;

namespace Adaptor
{
	/// <summary>
	/// GeckoClass based wrapper to make the Bridge interfaces mirror
	/// the .Net mshtml interfaces.
	/// </summary>
	internal class HTMLElementCollectionAdaptor : IHTMLElementCollection, IEnumerable
	{
		private readonly FirefoxHtmlEditor m_geckoWebBrowser;
		private readonly IEnumerable<GeckoHtmlElement> m_wrappedElements;

		public HTMLElementCollectionAdaptor(FirefoxHtmlEditor adaptor, IEnumerable<GeckoHtmlElement> elements)
		{
			m_geckoWebBrowser = adaptor;
			m_wrappedElements = elements;
		}

		#region IHTMLElementCollection Implementation
		public string toString()
		{
			throw new NotImplementedException();
		}
		#endregion

		#region IEnumerable Implementation
		/// <summary>
		/// Each call returns a new enumerator, so callers do not share a cursor.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return new HTMLElementCollectionEnumerator(m_geckoWebBrowser, m_wrappedElements.GetEnumerator());
		}
		public object Item(object name, object index)
		{
			throw new NotImplementedException();
		}

		public object item(object name, object index)
		{
			throw new NotImplementedException();
		}

		public object tags(object tagName)
		{
			throw new NotImplementedException();
		}
		#endregion

		#region Properties
		public int length {
			// Count() walks the whole sequence on each read, and for a lazy sequence it re-runs
			// the query against the live page each time.
			get { return m_wrappedElements.Count(); }
			set { throw new NotImplementedException(); }
		}
		#endregion Properties


		/// <summary>
		/// MSHTML HTMLElementCollection enumerator that wraps the access to the underlying nsIHTMLCollection enumerator
		/// </summary>
		protected class HTMLElementCollectionEnumerator : IEnumerator
		{
			private readonly FirefoxHtmlEditor m_geckoWebBrowser;
			private readonly IEnumerator m_geckoEnumerator;

			public HTMLElementCollectionEnumerator(FirefoxHtmlEditor adaptor, IEnumerator geckoEnumerator)
			{
				m_geckoWebBrowser = adaptor;
				m_geckoEnumerator = geckoEnumerator;
			}
			public object Current
			{
				get
				{
					// The cast requires every wrapped item to be a GeckoNode. Reading Current
					// before MoveNext returns true, or after it returns false, follows the inner
					// enumerator's rules.
					var geckoNode = ((GeckoNode)m_geckoEnumerator.Current);
					return m_geckoWebBrowser.ConvertGeckoNodeToIHTMLDomNode(geckoNode);
				}
			}

			public bool MoveNext()
			{
				return m_geckoEnumerator.MoveNext();
			}

			public void Reset()
			{
				// Many LINQ and iterator enumerators throw NotSupportedException from Reset, so
				// rewinding depends on the sequence passed in.
				m_geckoEnumerator.Reset();
			}
		}
	}
}
