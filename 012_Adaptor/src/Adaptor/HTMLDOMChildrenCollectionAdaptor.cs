using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Gecko;
using quavitra;

namespace Adaptor
{
	/// <summary>
	/// The child nodes of a Gecko node as an IE-style collection of IHTMLDOMNode adaptors, in
	/// document order.
	/// </summary>
	public class HTMLDOMChildrenCollectionAdaptor : IHTMLDOMChildrenCollection
	{
		private readonly FirefoxHtmlEditor m_firefoxHtmlEditor;
		private readonly List<GeckoNode> m_nodes;

		public HTMLDOMChildrenCollectionAdaptor(FirefoxHtmlEditor adaptor, IEnumerable<GeckoNode> nodes)
		{
			m_firefoxHtmlEditor = adaptor;
			m_nodes = nodes.ToList();
		}

		public int length
		{
			get { return m_nodes.Count; }
		}

		/// <summary>The adaptor of the child at index, or null past either end.</summary>
		public object item(int index)
		{
			if (index < 0 || index >= m_nodes.Count)
				return null;
			return m_firefoxHtmlEditor.ConvertGeckoNodeToIHTMLDomNode(m_nodes[index]);
		}

		public IEnumerator GetEnumerator()
		{
			return m_nodes.Select(n => m_firefoxHtmlEditor.ConvertGeckoNodeToIHTMLDomNode(n)).GetEnumerator();
		}
	}
}
