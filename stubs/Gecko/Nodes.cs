// Stands in for the Gecko browser engine (Geckofx): the DOM node wrappers, kept over an AngleSharp DOM.
// Each AngleSharp node has exactly one wrapper (an identity map), so the same DOM node always gives the
// same GeckoNode and callers may compare nodes by reference or with Equals.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using AngleSharp.Dom;
using Gecko.DOM;

namespace Gecko
{
	/// <summary>The DOM node types, with the DOM's numbers.</summary>
	public enum NodeType
	{
		Element = 1,
		Attribute = 2,
		Text = 3,
		CDataSection = 4,
		EntityReference = 5,
		Entity = 6,
		ProcessingInstruction = 7,
		Comment = 8,
		Document = 9,
		DocumentType = 10,
		DocumentFragment = 11,
		Notation = 12
	}

	/// <summary>A DOM node: a wrapper over one AngleSharp node.</summary>
	public class GeckoNode : nsIDOMNode
	{
		static readonly ConditionalWeakTable<INode, GeckoNode> s_wrappers = new ConditionalWeakTable<INode, GeckoNode>();

		readonly INode m_node;

		protected GeckoNode(INode node)
		{
			m_node = node;
		}

		/// <summary>The one wrapper of an AngleSharp node (null for null).</summary>
		public static GeckoNode Create(INode node)
		{
			if (node == null)
				return null;
			return s_wrappers.GetValue(node, MakeWrapper);
		}

		static GeckoNode MakeWrapper(INode node)
		{
			switch (node.NodeType)
			{
				case AngleSharp.Dom.NodeType.Element:
					return GeckoHtmlElement.MakeElement((IElement)node);
				case AngleSharp.Dom.NodeType.Comment:
					return new GeckoComment((IComment)node);
				case AngleSharp.Dom.NodeType.Document:
					return new GeckoDocument((IDocument)node);
				default:
					return new GeckoNode(node);
			}
		}

		/// <summary>The AngleSharp node behind this wrapper.</summary>
		public INode AngleSharpNode
		{
			get { return m_node; }
		}

		/// <summary>The XPCOM face of the node; the wrapper itself implements the nsIDOM* interfaces.</summary>
		public nsIDOMNode DomObject
		{
			get { return this; }
		}

		public NodeType NodeType
		{
			get { return (NodeType)(int)m_node.NodeType; }
		}

		public string NodeName
		{
			get { return m_node.NodeName; }
		}

		public string NodeValue
		{
			get { return m_node.NodeValue; }
		}

		/// <summary>The text of the node and its descendants; setting it on an element replaces its children with one text node.</summary>
		public virtual string TextContent
		{
			get { return m_node.TextContent ?? string.Empty; }
			set { m_node.TextContent = value; }
		}

		public GeckoNode ParentNode
		{
			get { return Create(m_node.Parent); }
		}

		public GeckoHtmlElement ParentElement
		{
			get { return (GeckoHtmlElement)Create(m_node.ParentElement); }
		}

		public GeckoNode FirstChild
		{
			get { return Create(m_node.FirstChild); }
		}

		public GeckoNode LastChild
		{
			get { return Create(m_node.LastChild); }
		}

		public GeckoNode NextSibling
		{
			get { return Create(m_node.NextSibling); }
		}

		public GeckoNode PreviousSibling
		{
			get { return Create(m_node.PreviousSibling); }
		}

		public bool HasChildNodes
		{
			get { return m_node.HasChildNodes; }
		}

		public GeckoNodeCollection ChildNodes
		{
			get { return new GeckoNodeCollection(m_node.ChildNodes); }
		}

		public GeckoDocument OwnerDocument
		{
			get { return (GeckoDocument)Create(m_node as IDocument ?? m_node.Owner); }
		}

		public GeckoNode AppendChild(GeckoNode child)
		{
			return Create(DomCall.Run(() => m_node.AppendChild(child.m_node)));
		}

		public GeckoNode InsertBefore(GeckoNode newChild, GeckoNode before)
		{
			return Create(DomCall.Run(() => m_node.InsertBefore(newChild.m_node, before == null ? null : before.m_node)));
		}

		public GeckoNode RemoveChild(GeckoNode child)
		{
			return Create(DomCall.Run(() => m_node.RemoveChild(child.m_node)));
		}

		/// <summary>Puts newChild where oldChild is and returns oldChild.</summary>
		public GeckoNode ReplaceChild(GeckoNode newChild, GeckoNode oldChild)
		{
			return Create(DomCall.Run(() => m_node.ReplaceChild(newChild.m_node, oldChild.m_node)));
		}

		public GeckoNode CloneNode(bool deep)
		{
			return Create(m_node.Clone(deep));
		}

		public override bool Equals(object obj)
		{
			var other = obj as GeckoNode;
			return other != null && ReferenceEquals(other.m_node, m_node);
		}

		public override int GetHashCode()
		{
			return RuntimeHelpers.GetHashCode(m_node);
		}

		public override string ToString()
		{
			return m_node.NodeName;
		}

		nsIDOMNode nsIDOMNode.GetParentNodeAttribute()
		{
			return ParentNode;
		}
	}

	/// <summary>Turns the DOM errors of AngleSharp into the COMException (HRESULT 0x8053xxxx) the engine gives.</summary>
	static class DomCall
	{
		public static T Run<T>(Func<T> call)
		{
			try
			{
				return call();
			}
			catch (DomException e)
			{
				throw new COMException(e.Message, unchecked((int)0x80530000) | e.Code);
			}
		}

		public static void Run(Action call)
		{
			Run(() =>
			{
				call();
				return 0;
			});
		}
	}

	/// <summary>A live list of child nodes.</summary>
	public class GeckoNodeCollection : IEnumerable<GeckoNode>
	{
		readonly INodeList m_list;

		internal GeckoNodeCollection(INodeList list)
		{
			m_list = list;
		}

		public int Count
		{
			get { return m_list.Length; }
		}

		public GeckoNode this[int index]
		{
			get { return GeckoNode.Create(m_list[index]); }
		}

		public IEnumerator<GeckoNode> GetEnumerator()
		{
			// A copy, so that callers may change the tree while they walk it.
			return m_list.ToList().Select(GeckoNode.Create).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>A list of elements (the result of a search by tag name).</summary>
	public class GeckoElementCollection : IEnumerable<GeckoHtmlElement>
	{
		readonly List<GeckoHtmlElement> m_elements;

		internal GeckoElementCollection(IEnumerable<IElement> elements)
		{
			m_elements = elements.Select(e => (GeckoHtmlElement)GeckoNode.Create(e)).ToList();
		}

		public int Count
		{
			get { return m_elements.Count; }
		}

		public GeckoHtmlElement this[int index]
		{
			get { return m_elements[index]; }
		}

		public IEnumerator<GeckoHtmlElement> GetEnumerator()
		{
			return m_elements.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>A DOM element: attributes and tag name.</summary>
	public class GeckoElement : GeckoNode, nsIDOMElement
	{
		internal GeckoElement(IElement element) : base(element)
		{
		}

		internal IElement Element
		{
			get { return (IElement)AngleSharpNode; }
		}

		/// <summary>The tag name as the DOM gives it (upper case for HTML elements).</summary>
		public string TagName
		{
			get { return Element.TagName; }
		}

		/// <summary>The attribute's value, or null when the element has no such attribute.</summary>
		public string GetAttribute(string name)
		{
			return Element.GetAttribute(name);
		}

		public void SetAttribute(string name, string value)
		{
			Element.SetAttribute(name, value);
		}

		public bool HasAttribute(string name)
		{
			return Element.HasAttribute(name);
		}

		public void RemoveAttribute(string name)
		{
			Element.RemoveAttribute(name);
		}
	}

	/// <summary>An HTML element. Layout values are plain constants: the stand-in lays nothing out.</summary>
	public class GeckoHtmlElement : GeckoElement, nsIDOMHTMLElement
	{
		/// <summary>The constant height of a line of text, in pixels.</summary>
		public const int LineHeight = 16;

		/// <summary>The constant width given to every element, in pixels.</summary>
		public const int ElementWidth = 400;

		int m_scrollTop;

		internal GeckoHtmlElement(IElement element) : base(element)
		{
		}

		internal static GeckoHtmlElement MakeElement(IElement element)
		{
			switch (element.LocalName.ToLowerInvariant())
			{
				case "body": return new GeckoBodyElement(element);
				case "input": return new GeckoInputElement(element);
				case "textarea": return new GeckoTextAreaElement(element);
				case "select": return new GeckoSelectElement(element);
				case "a": return new GeckoAnchorElement(element);
				case "img": return new GeckoImageElement(element);
				case "form": return new GeckoFormElement(element);
				default: return new GeckoHtmlElement(element);
			}
		}

		public new nsIDOMHTMLElement DomObject
		{
			get { return this; }
		}

		/// <summary>The parent, when it is an element.</summary>
		public GeckoHtmlElement Parent
		{
			get { return ParentElement; }
		}

		public string Id
		{
			get { return Element.Id ?? string.Empty; }
			set { Element.Id = value; }
		}

		public string ClassName
		{
			get { return Element.ClassName ?? string.Empty; }
			set { Element.ClassName = value; }
		}

		public string InnerHtml
		{
			get { return Element.InnerHtml; }
			set { Element.InnerHtml = value; }
		}

		public string OuterHtml
		{
			get { return Element.OuterHtml; }
		}

		/// <summary>The element's own contenteditable value: "true", "false" or "inherit".</summary>
		public string ContentEditable
		{
			get
			{
				string value = Element.GetAttribute("contenteditable");
				if (value == null)
					return "inherit";
				value = value.ToLowerInvariant();
				return value == "" || value == "true" ? "true" : value == "false" ? "false" : "inherit";
			}
			set { Element.SetAttribute("contenteditable", value); }
		}

		/// <summary>The inline style of the element (its style attribute).</summary>
		public GeckoStyle Style
		{
			get { return new GeckoStyle(Element); }
		}

		public int OffsetLeft
		{
			get { return 0; }
		}

		public int OffsetTop
		{
			get { return 0; }
		}

		public int OffsetWidth
		{
			get { return ElementWidth; }
		}

		public int OffsetHeight
		{
			get { return LineHeight; }
		}

		public int ScrollTop
		{
			get { return m_scrollTop; }
			set { m_scrollTop = Math.Max(0, value); }
		}

		/// <summary>Nothing to scroll: the stand-in lays nothing out.</summary>
		public void ScrollIntoView(bool alignWithTop)
		{
		}

		/// <summary>Moves the document's focus to this element (raising blur and focus events).</summary>
		public void Focus()
		{
			GeckoDocument document = OwnerDocument;
			if (document != null && document.Browser != null)
				document.Browser.FocusElement(this);
		}

		/// <summary>Parses html and puts it at where ("beforebegin", "afterbegin", "beforeend" or "afterend").</summary>
		public void InsertAdjacentHTML(string where, string html)
		{
			AdjacentPosition position;
			switch ((where ?? string.Empty).ToLowerInvariant())
			{
				case "beforebegin": position = AdjacentPosition.BeforeBegin; break;
				case "afterbegin": position = AdjacentPosition.AfterBegin; break;
				case "beforeend": position = AdjacentPosition.BeforeEnd; break;
				case "afterend": position = AdjacentPosition.AfterEnd; break;
				default: throw new ArgumentException("where");
			}
			Element.Insert(position, html);
		}

		void nsIDOMHTMLElement.GetContentEditableAttribute(nsAString value)
		{
			value.SetData(ContentEditable);
		}
	}

	/// <summary>A comment node.</summary>
	public class GeckoComment : GeckoNode
	{
		internal GeckoComment(IComment comment) : base(comment)
		{
		}

		public string Data
		{
			get { return ((IComment)AngleSharpNode).Data; }
			set { ((IComment)AngleSharpNode).Data = value; }
		}
	}

	/// <summary>The document: the page parsed into an AngleSharp DOM.</summary>
	public class GeckoDocument : GeckoNode, nsIDOMHTMLDocument
	{
		internal GeckoDocument(IDocument document) : base(document)
		{
		}

		internal IDocument Document
		{
			get { return (IDocument)AngleSharpNode; }
		}

		/// <summary>The browser showing this document (null for a document of its own).</summary>
		internal GeckoWebBrowser Browser { get; set; }

		public new nsIDOMHTMLDocument DomObject
		{
			get { return this; }
		}

		public GeckoHtmlElement Body
		{
			get { return (GeckoHtmlElement)Create(Document.Body); }
		}

		public GeckoHtmlElement DocumentElement
		{
			get { return (GeckoHtmlElement)Create(Document.DocumentElement); }
		}

		public GeckoHtmlElement CreateElement(string tagName)
		{
			return (GeckoHtmlElement)Create(Document.CreateElement(tagName));
		}

		public GeckoHtmlElement CreateHtmlElement(string tagName)
		{
			return CreateElement(tagName);
		}

		public GeckoNode CreateTextNode(string text)
		{
			return Create(Document.CreateTextNode(text));
		}

		public GeckoComment CreateComment(string data)
		{
			return (GeckoComment)Create(Document.CreateComment(data));
		}

		public GeckoRange CreateRange()
		{
			return new GeckoRange(this, Document.CreateRange());
		}

		public GeckoHtmlElement GetHtmlElementById(string id)
		{
			return (GeckoHtmlElement)Create(Document.GetElementById(id));
		}

		public GeckoElementCollection GetElementsByTagName(string tagName)
		{
			return new GeckoElementCollection(Document.GetElementsByTagName(tagName));
		}

		/// <summary>The style sheets of the page: one for each style element.</summary>
		public GeckoStyleSheetCollection StyleSheets
		{
			get { return new GeckoStyleSheetCollection(Document.GetElementsByTagName("style")); }
		}

		/// <summary>
		/// Runs an editing command on the selection of the browser showing this document: insertText,
		/// insertHTML, delete, forwardDelete, selectAll, undo and redo change the document; the
		/// editor settings (enableObjectResizing, ...) are accepted and change nothing here.
		/// </summary>
		public bool ExecCommand(string command, bool showUI, string value)
		{
			if (Browser == null)
				return false;
			return Browser.ExecCommand(command, value);
		}

		bool nsIDOMHTMLDocument.ExecCommand(nsAString command, bool showUI, nsAString value)
		{
			return ExecCommand(command.ToString(), showUI, value == null ? null : value.ToString());
		}
	}

	/// <summary>The inline style of an element, read from and written to its style attribute.</summary>
	public class GeckoStyle
	{
		readonly IElement m_element;

		internal GeckoStyle(IElement element)
		{
			m_element = element;
		}

		List<KeyValuePair<string, string>> Read()
		{
			var list = new List<KeyValuePair<string, string>>();
			foreach (string declaration in (m_element.GetAttribute("style") ?? string.Empty).Split(';'))
			{
				int colon = declaration.IndexOf(':');
				if (colon <= 0)
					continue;
				list.Add(new KeyValuePair<string, string>(declaration.Substring(0, colon).Trim().ToLowerInvariant(),
					declaration.Substring(colon + 1).Trim()));
			}
			return list;
		}

		/// <summary>The value of a property, or "" when it is not set.</summary>
		public string GetPropertyValue(string name)
		{
			name = name.Trim().ToLowerInvariant();
			foreach (var pair in Read())
			{
				if (pair.Key == name)
					return pair.Value;
			}
			return string.Empty;
		}

		/// <summary>Sets a property; an empty value removes it.</summary>
		public void SetPropertyValue(string name, string value)
		{
			name = name.Trim().ToLowerInvariant();
			var list = Read();
			int index = list.FindIndex(p => p.Key == name);
			if (string.IsNullOrEmpty(value))
			{
				if (index >= 0)
					list.RemoveAt(index);
			}
			else if (index >= 0)
				list[index] = new KeyValuePair<string, string>(name, value);
			else
				list.Add(new KeyValuePair<string, string>(name, value));
			m_element.SetAttribute("style", string.Join(" ", list.Select(p => p.Key + ": " + p.Value + ";")));
		}

		public string CssText
		{
			get { return m_element.GetAttribute("style") ?? string.Empty; }
			set { m_element.SetAttribute("style", value); }
		}
	}

	/// <summary>The style sheets of a document.</summary>
	public class GeckoStyleSheetCollection : IEnumerable<GeckoStyleSheet>
	{
		readonly List<GeckoStyleSheet> m_sheets;

		internal GeckoStyleSheetCollection(IEnumerable<IElement> styleElements)
		{
			m_sheets = styleElements.Select(e => new GeckoStyleSheet(e)).ToList();
		}

		public int Count
		{
			get { return m_sheets.Count; }
		}

		public GeckoStyleSheet this[int index]
		{
			get { return m_sheets[index]; }
		}

		public IEnumerator<GeckoStyleSheet> GetEnumerator()
		{
			return m_sheets.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>A style sheet: the text of a style element, as a list of rules.</summary>
	public class GeckoStyleSheet
	{
		readonly IElement m_styleElement;

		internal GeckoStyleSheet(IElement styleElement)
		{
			m_styleElement = styleElement;
		}

		public GeckoStyleRuleCollection CssRules
		{
			get { return new GeckoStyleRuleCollection(m_styleElement); }
		}
	}

	/// <summary>One rule of a style sheet ("selector { declarations }").</summary>
	public class GeckoStyleRule
	{
		internal GeckoStyleRule(string cssText)
		{
			CssText = cssText;
		}

		public string CssText { get; private set; }
	}

	/// <summary>The rules of a style sheet, kept as the text of its style element.</summary>
	public class GeckoStyleRuleCollection : IEnumerable<GeckoStyleRule>
	{
		readonly IElement m_styleElement;

		internal GeckoStyleRuleCollection(IElement styleElement)
		{
			m_styleElement = styleElement;
		}

		List<string> Rules()
		{
			var rules = new List<string>();
			string text = m_styleElement.TextContent ?? string.Empty;
			int start = 0;
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] != '}')
					continue;
				string rule = text.Substring(start, i + 1 - start).Trim();
				if (rule.Length > 0)
					rules.Add(rule);
				start = i + 1;
			}
			return rules;
		}

		public int Count
		{
			get { return Rules().Count; }
		}

		public GeckoStyleRule this[int index]
		{
			get { return new GeckoStyleRule(Rules()[index]); }
		}

		/// <summary>Adds a rule at the end of the sheet and returns its index.</summary>
		public int Add(string rule)
		{
			var rules = Rules();
			rules.Add(rule.Trim());
			m_styleElement.TextContent = string.Join("\n", rules);
			return rules.Count - 1;
		}

		public void Clear()
		{
			m_styleElement.TextContent = string.Empty;
		}

		public IEnumerator<GeckoStyleRule> GetEnumerator()
		{
			return Rules().Select(r => new GeckoStyleRule(r)).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
