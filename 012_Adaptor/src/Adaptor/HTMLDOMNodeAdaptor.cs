using System;
using quavitra;

namespace Adaptor
{
	public class HTMLDOMNodeAdaptor : IHTMLDOMNode
	{
		/// <summary>
		/// The owning editor converts related Gecko nodes back into adaptors for the navigation
		/// properties.
		/// </summary>
		internal FirefoxHtmlEditor m_firefoxHtmlEditor; // ADAPT: owns this

		internal Gecko.GeckoNode m_wrappedNode; // ADAPT: wraps this

		public HTMLDOMNodeAdaptor(FirefoxHtmlEditor adaptor, Gecko.GeckoNode wrappedNode)
		{
			if (wrappedNode == null)
			{
				// A node is required; every member dereferences it.
				throw new ArgumentException("wrappedNode");
			}

			m_firefoxHtmlEditor = adaptor;
			m_wrappedNode = wrappedNode;
		}

		#region IHTMLDOMNode Members (maps to DOMNode)

		// Class names come from the W3C DOM Recommendation: http://www.w3.org/TR/REC-DOM-Level-1/
		public int nodeType
		{
			get
			{
				// Gecko node type values are passed through as the integer DOM node type codes.
				return ((int)m_wrappedNode.NodeType);
			}
		}

		public IHTMLDOMNode parentNode
		{
			// Navigation results go through the owning editor for conversion rather than building
			// adaptors here.
			get { return m_firefoxHtmlEditor.ConvertGeckoNodeToIHTMLDomNode(m_wrappedNode.ParentNode); }
		}

		public bool hasChildNodes()
		{
			return m_wrappedNode.HasChildNodes;
		}

		public IHTMLDOMChildrenCollection childNodes
		{
			get { return new HTMLDOMChildrenCollectionAdaptor(m_firefoxHtmlEditor, m_wrappedNode.ChildNodes); }
		}

		public IHTMLAttributeCollection attributes
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public IHTMLDOMNode insertBefore(IHTMLDOMNode newChild)
		{
			throw new System.NotImplementedException();
		}

		public IHTMLDOMNode removeChild(IHTMLDOMNode oldChild)
		{
			throw new System.NotImplementedException();
		}

		public IHTMLDOMNode replaceChild(IHTMLDOMNode newChild, IHTMLDOMNode oldChild)
		{
			throw new System.NotImplementedException();
		}

		public IHTMLDOMNode cloneNode(bool fDeep)
		{
			throw new System.NotImplementedException();
		}

		public IHTMLDOMNode removeNode(bool fDeep)
		{
			throw new System.NotImplementedException();
		}

		public IHTMLDOMNode swapNode(IHTMLDOMNode otherNode)
		{
			throw new System.NotImplementedException();
		}

		public IHTMLDOMNode replaceNode(IHTMLDOMNode replacement)
		{
			throw new System.NotImplementedException();
		}

		public IHTMLDOMNode appendChild(IHTMLDOMNode newChild)
		{
			throw new System.NotImplementedException();
		}

		/// <summary>
		/// Specifies the name of node. Cannot be set for the editor, read-only.
		/// </summary>
		public string nodeName
		{
			get
			{
				// Only HTML elements report a tag name; every other node type reports "#text".
				if (m_wrappedNode is Gecko.GeckoHtmlElement)
				{
					return ((Gecko.GeckoHtmlElement)m_wrappedNode).TagName;
				}
				// For the other node types, return "#text". Most code expects it to return "#text" if it's not null,
				// but the other cases need to just use nodeValue.
				return "#text";
			}
		}

		/// <summary>
		/// IE's nodeValue is either string or null.
		/// This class assumes all element nodes to have null node value.
		/// </summary>
		public object nodeValue
		{
			get
			{
				// element nodes have null value.
				if (m_wrappedNode is Gecko.GeckoHtmlElement)
				{
					// Elements report DBNull.Value, not null, as their value.
					return DBNull.Value;
				}
				string sNodeValue = m_wrappedNode.TextContent;
				// An empty text content is reported as null to match IE's string-or-null value.
				return (sNodeValue == string.Empty) ? null : sNodeValue;
			}

			set
			{
				// Do nothing if it is an GeckoHtmlElement. It is read-only.
				// Gecko doesn't currently use the Value property to save the text of a text node, so we
				// need to use TextContent instead (see http://developer.mozilla.org/en/DOM/element.innerHTML)
				if (m_wrappedNode is Gecko.GeckoHtmlElement)
				{
					return;
				}
				// Setting on a non-element writes its whole text content; the value must be a
				// string or null, or the cast throws.
				m_wrappedNode.TextContent = (string)value;
			}
		}

		public IHTMLDOMNode firstChild
		{
			get { return m_firefoxHtmlEditor.ConvertGeckoNodeToIHTMLDomNode(m_wrappedNode.FirstChild); }
		}

		public IHTMLDOMNode lastChild
		{
			get { return m_firefoxHtmlEditor.ConvertGeckoNodeToIHTMLDomNode(m_wrappedNode.LastChild); }
		}

		public IHTMLDOMNode previousSibling
		{
			get { return m_firefoxHtmlEditor.ConvertGeckoNodeToIHTMLDomNode(m_wrappedNode.PreviousSibling); }
		}

		public IHTMLDOMNode nextSibling
		{
			get { return m_firefoxHtmlEditor.ConvertGeckoNodeToIHTMLDomNode(m_wrappedNode.NextSibling); }
		}
		#endregion
	}
}
