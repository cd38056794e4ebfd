/*
 * Wraps Gecko HTML elements behind the IE-style IHTMLElement and IHTMLElement2 interfaces, so
 * callers written for that model can work on a Firefox-hosted editor. Wrappers are obtained
 * through CreateElementAdaptor, which goes to a static cache whose factory picks a subclass from
 * the element's tag and input type. Members that return other elements, such as the sibling
 * getters, parentElement and offsetParent, go back through that same entry point. Text and markup
 * members translate between IE conventions (null for empty, CRLF line breaks) and Gecko's DOM.
 * Setting the body's inner HTML empties the cache and resets the editor's selection listener and
 * change monitor.
 */
using System;
using Adaptor.GeckoExtenstions;
using Gecko;
using Gecko.DOM;
using quavitra;

namespace Adaptor
{
	public class HTMLElementAdaptor : HTMLDOMNodeAdaptor, IHTMLElement, IHTMLElement2
	{
		/// <summary>
		/// The cache is static, so it is shared across all editor instances. The delegate builds a
		/// wrapper for one element, and its checks run in order: an input whose type is text or
		/// missing becomes HTMLInputTextAdaptor before the general input branch is tested. Tag
		/// names are lowered with the invariant culture, so "BODY" and "body" select the same
		/// subclass.
		/// </summary>
		private static AdaptorWrapperCache<GeckoHtmlElement, HTMLElementAdaptor> m_cache =
			new AdaptorWrapperCache<GeckoHtmlElement, HTMLElementAdaptor>(delegate(FirefoxHtmlEditor editor, GeckoHtmlElement element)
			{
				// The body wrapper is built from the editor alone; the element passed in is not
				// handed to it.
				if (element.TagName.ToLowerInvariant() == "body")
					return new HTMLBodyAdaptor(editor);

				// The type comparison ignores case, and an input with no type attribute is treated
				// as a text input.
				if (element.TagName.ToLowerInvariant() == "input" && (String.IsNullOrEmpty(element.GetAttribute("type")) || String.Equals(element.GetAttribute("type"), "text", StringComparison.OrdinalIgnoreCase)))
					return new HTMLInputTextAdaptor(editor, element);

				// Reached only when the text-input test above failed, so an input such as
				// type="checkbox" gets the general input wrapper.
				if (element.TagName.ToLowerInvariant() == "input")
					return new HTMLInputAdaptor(editor, element);

				// Textarea gets its own subclass; every other tag, such as div or span, gets the
				// base HTMLElementAdaptor.
				if (element.TagName.ToLowerInvariant() == "textarea")
					return new HTMLTextAreaElementAdaptor(editor, element);
				else
					return new HTMLElementAdaptor(editor, element);
			});

		/// <summary>
		/// The constructor is protected, so code outside the class hierarchy gets wrappers only
		/// through here and therefore through the cache.
		/// </summary>
		public static HTMLElementAdaptor CreateElementAdaptor(FirefoxHtmlEditor adaptor, GeckoHtmlElement wrappedElement)
		{
			return m_cache.Get(adaptor, wrappedElement);
		}

		/// <summary>
		/// Typed as an element so that element members are reachable without casts; subclasses and
		/// parentElement on other instances read it directly.
		/// </summary>
		internal readonly GeckoHtmlElement m_wrappedElement;

		protected HTMLElementAdaptor(FirefoxHtmlEditor adaptor, GeckoHtmlElement wrappedElement)
			: base(adaptor, wrappedElement)
		{
			m_wrappedElement = wrappedElement;
		}

		/// <summary>
		/// Backing store for className: null means not read yet, and an empty string means it was
		/// read and found empty.
		/// </summary>
		private string m_cachedClassName;

		/// <summary>
		/// Returns null when the Gecko lookup gives null; otherwise it wraps the result through
		/// CreateElementAdaptor with this wrapper's editor.
		/// </summary>
		public IHTMLElement GetPreviousElement()
		{
			GeckoHtmlElement previousElement = m_wrappedElement.GetPreviousElement();
			if (previousElement == null)
				return null;

			return CreateElementAdaptor(m_firefoxHtmlEditor, previousElement);
		}

		/// <summary>
		/// Mirrors GetPreviousElement for the following sibling.
		/// </summary>
		public IHTMLElement GetNextElement()
		{
			GeckoHtmlElement nextElement = m_wrappedElement.GetNextElement();
			if (nextElement == null)
				return null;

			return CreateElementAdaptor(m_firefoxHtmlEditor, nextElement);
		}

		/// <summary>
		/// Two wrappers count as equal when the hash codes of their wrapped nodes match. Anything
		/// that is not an HTMLElementAdaptor, null included, is unequal.
		/// </summary>
		public override bool Equals(object o)
		{
			if (!(o is HTMLElementAdaptor))
				return false;

			var otherElement = (HTMLElementAdaptor)o;

			return (otherElement.m_wrappedNode.GetHashCode()) == m_wrappedNode.GetHashCode();
		}

		/// <summary>
		/// Hashes by the wrapped element and returns 0 when there is none.
		/// </summary>
		public override int GetHashCode()
		{
			if (m_wrappedElement == null)
				return 0;

			return m_wrappedElement.GetHashCode();
		}

		/// <summary>
		/// Reads and writes the zoom of the editor's window, not of this element, so every element
		/// in one editor reports the same value. On write, the double is narrowed to float.
		/// </summary>
		public double TextZoom
		{
			get
			{
				return m_firefoxHtmlEditor.Window.TextZoom;
			}
			set
			{
				m_firefoxHtmlEditor.Window.TextZoom = (float)value;
			}
		}
		/// <summary>
		/// lFlags is ignored, and the value is stored as its ToString() text, so a null
		/// attributeValue throws a NullReferenceException.
		/// </summary>
		public void SetAttribute(string strAttributeName, object attributeValue, int lFlags)
		{
			m_wrappedElement.SetAttribute(strAttributeName, attributeValue.ToString());

		}
		/// <summary>
		/// A missing attribute gives DBNull.Value rather than null, and lFlags is ignored.
		/// </summary>
		public object GetAttribute(string strAttributeName, int lFlags)
		{
			// IE names the class attribute by its property name, className.
			if (strAttributeName == "className")
				strAttributeName = "class";
			// For example, GetAttribute("title", 0) returns DBNull.Value on an element with no
			// title, but returns an empty string for title="".
			if (!m_wrappedElement.HasAttribute(strAttributeName))
				return DBNull.Value;

			return m_wrappedElement.GetAttribute(strAttributeName);
		}
		public bool RemoveAttribute(string strAttributeName, int lFlags)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// varargStart must be a boxed bool; null or any other type makes the unboxing cast throw.
		/// </summary>
		public void scrollIntoView(object varargStart)
		{
			m_wrappedElement.ScrollIntoView((bool)varargStart);
		}
		public bool Contains(IHTMLElement pChild)
		{
			throw new NotImplementedException();
		}
		public void insertAdjacentHTML(string where, string html)
		{
			throw new NotImplementedException();
		}
		public void insertAdjacentText(string where, string text)
		{
			throw new NotImplementedException();
		}
		public void Click()
		{
			throw new NotImplementedException();
		}
		public string toString()
		{
			throw new NotImplementedException();
		}
		/// <summary>
		/// Caches the class name on first read. An empty or missing class is stored as an empty
		/// string but still reported as null, on the first read and on later reads.
		/// Changes made to the element outside this setter are not seen once a value is cached.
		/// </summary>
		public string className
		{
			get
			{
				if (m_cachedClassName != null)
					return m_cachedClassName == string.Empty ? null : m_cachedClassName;

				var name = m_wrappedElement.ClassName;

				if (String.IsNullOrEmpty(name))
				{
					m_cachedClassName = string.Empty;
					return null;
				}

				return m_cachedClassName = name;
			}
			// The cache and the element are written together. Setting null stores null in the
			// cache, so the next read goes back to the element.
			set
			{
				m_cachedClassName = value;
				m_wrappedElement.ClassName = value;
			}
		}

		public string id
		{
			get
			{
				// An empty or missing id is reported as null, as className is; the setter passes
				// its value through unchanged.
				var id = m_wrappedElement.Id;
				if (String.IsNullOrEmpty(id))
					return null;

				return id;
			}
			set
			{
				m_wrappedElement.Id = value;
			}
		}

		/// <summary>
		/// Read from Gecko once per wrapper and kept in whatever case Gecko reports, so compare it
		/// without assuming lower case.
		/// </summary>
		private string cachedTagName;
		public string tagName
		{
			get
			{
				if (cachedTagName != null)
					return cachedTagName;

				return cachedTagName = m_wrappedElement.TagName;
			}
		}

		/// <summary>
		/// The parent wrapper is cached and reused while it still wraps the element's current
		/// parent.
		/// </summary>
		private IHTMLElement cachedParent;

		public IHTMLElement parentElement
		{
			get
			{
				// The cached parent is reused only while its wrapped element equals the current
				// Gecko parent, so after the element moves, the parent is looked up again.
				if (cachedParent is HTMLElementAdaptor && Equals(((HTMLElementAdaptor)cachedParent).m_wrappedElement, m_wrappedElement.Parent))
					return cachedParent;

				// When Gecko reports no parent, the result is null and cachedParent is left as it
				// was.
				if (m_wrappedElement.Parent == null)
					return null;

				return cachedParent = HTMLElementAdaptor.CreateElementAdaptor(m_firefoxHtmlEditor, m_wrappedElement.Parent);
			}
		}

		public IHTMLStyle style
		{
			get
			{
				// Each read builds a new HTMLStyleAdaptor, so two reads give different objects
				// over the same element.
				return new HTMLStyleAdaptor(m_firefoxHtmlEditor, m_wrappedElement);
			}
		}
		public object onhelp
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}
		public object onclick
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}
		public object ondblclick
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}
		public object onkeydown
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}
		public object onkeyup
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}
		public object onkeypress
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}
		public object onmouseout
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}
		public object onmouseover
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}
		public object onmousemove
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}
		public object onmousedown
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}
		public object onmouseup
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}
		/// <summary>
		/// Each read returns a new MarkupServicesAdaptor for the whole editor, not an object tied
		/// to this element.
		/// </summary>
		public object document
		{
			get
			{
				return new MarkupServicesAdaptor(m_firefoxHtmlEditor);
			}
		}
		public string title
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}
		public string language
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}
		public object onselectstart
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}
		public int sourceIndex
		{
			get
			{
				throw new NotImplementedException();
			}
		}
		public object recordNumber
		{
			get
			{
				throw new NotImplementedException();
			}
		}
		public string lang
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}
		/// <summary>
		/// The offset and size values come straight from Gecko's element, with no conversion.
		/// </summary>
		public int offsetLeft
		{
			get
			{
				return m_wrappedElement.OffsetLeft;
			}
		}
		public int offsetTop
		{
			get
			{
				return m_wrappedElement.OffsetTop;
			}
		}
		public int offsetWidth
		{
			get
			{
				return m_wrappedElement.OffsetWidth;
			}
		}
		public int offsetHeight
		{
			get
			{
				return m_wrappedElement.OffsetHeight;
			}
		}

		public IHTMLElement offsetParent
		{
			get
			{
				// For every element except body, the result is the wrapper of the owner document's
				// body, whatever ancestors lie between; body itself gets null.
				if (m_wrappedElement.TagName.ToLowerInvariant() == "body")
					return null;

				return CreateElementAdaptor(m_firefoxHtmlEditor,
					m_wrappedElement.OwnerDocument.Body);
			}
		}
		public string innerHTML
		{
			get
			{
				// Empty markup comes back as null, following the same null-for-empty convention as
				// id and className.
				if (m_wrappedElement.InnerHtml == string.Empty)
					return null;
				return m_wrappedElement.InnerHtml;
			}
			set
			{
				m_wrappedElement.InnerHtml = value;

				// The markup is replaced first. Only when this element is body are the cache and
				// editor listeners reset; replacing the markup of any other element leaves
				// existing wrappers in the cache.
				if (m_wrappedElement.TagName.ToLowerInvariant() == "body")
				{
					//Clear the cache, since all the pages are getting thrown out
					m_cache.Clear();
					m_firefoxHtmlEditor.ResetSelectionListener();
					m_firefoxHtmlEditor.ResetChangeMonitor();
				}

			}
		}
		/// <summary>
		/// Goes through the virtual innerTextInternal so subclasses can change the conversion while
		/// this interface member stays fixed.
		/// </summary>
		public string innerText
		{
			get
			{
				return innerTextInternal;
			}
			set
			{
				innerTextInternal = value;
			}
		}

		protected virtual string innerTextInternal
		{
			get
			{
				if (m_wrappedElement is GeckoTextAreaElement)
					throw new NotImplementedException();

				// TextContent leaves out br elements, so lines separated only by br would run
				// together. When the element holds any break elements, the text is rebuilt with
				// ExtractTextHelper, which writes a newline for each br. For example,
				// <p>a<br>b</p> gives "ab" from TextContent but "a\nb" from the helper, which the
				// last replace below turns into "a\r\nb".
				var text = m_wrappedElement.TextContent;


				if (text.Length > 0 && m_wrappedElement.CountNumberOfBreakElements() > 0)
					text = ExtractTextHelper(m_wrappedElement);

				// The null check runs before trimming, so an element holding only spaces returns
				// an empty string rather than null.
				if (String.IsNullOrEmpty(text))
					return null;

				//Remove Leading Spaces
				text = text.TrimStart(' ');

				//Okay, two spaces at the end, that makes no sense.  Get rid of one of them.  Sorry, no way around this.
				if (text.EndsWith("  "))
				{
					// For example, "ab   " is trimmed to "ab" and then becomes "ab "; a single
					// trailing space is left alone.
					text = text.TrimEnd(' ');
					text += ' ';
				}

				//Replace &nbsp;s with spaces
				text = text.Replace('\xA0', ' ');  //00A0
				// Line breaks are returned in CRLF form, the reverse of the setter, which turns
				// CR, LF and CRLF into br.
				text = text.Replace("\n", "\r\n");
				return text;
			}
			set
			{
				if (m_wrappedElement is GeckoTextAreaElement)
					throw new NotImplementedException();

				// Null clears the content through TextContent rather than through markup.
				if (value == null)
				{
					m_wrappedElement.TextContent = null;
					return;
				}

				// Spaces become non-breaking only when the text has a line break, so multi-line
				// text keeps runs of spaces once rendered, while single-line text keeps ordinary
				// spaces.
				if (value.Contains("\n") || value.Contains("\r"))
					value = value.Replace(' ', '\xA0');

				// Escaping runs before the br tags are added, so those tags are the only markup in
				// the final value.
				value = Utilities.StringUtils.EscapeHtml(value);

				// Stick br back in for the newlines
				value = value.Replace("\r\n", "<br>");
				// CRLF is replaced first so it yields one br instead of two; "\n\r" likewise
				// yields one, and any lone CR or LF left over yields one each. For example,
				// "a\r\nb\rc" becomes "a<br>b<br>c".
				value = value.Replace("\n\r", "<br>");
				value = value.Replace("\n", "<br>");
				value = value.Replace("\r", "<br>");

				// The value is assigned as markup; characters such as < in the text are escaped
				// above so they stay text.
				m_wrappedElement.InnerHtml = value;

			}
		}

		//Screw You Firefox, I have to write this code for you.
		private static string ExtractTextHelper(GeckoNode node)
		{
			// Walks the subtree depth first in document order. It appends the contents of text
			// nodes and a "\n" for each node IsBr accepts; other elements contribute only through
			// their children. For example, <div>a<b>b</b><br>c</div> yields "ab\nc".
			var text = new System.Text.StringBuilder();

			if (node.NodeType == NodeType.Text)
				text.Append(node.TextContent);

			if (node.IsBr())
				text.Append("\n");

			if (node.HasChildNodes)
			{
				foreach (GeckoNode child in node.ChildNodes)
				{
					text.Append(ExtractTextHelper(child));
				}
			}

			return text.ToString();
		}

		public string outerHTML
		{
			get
			{
				return m_wrappedElement.OuterHtml;
			}
			set
			{
				// The holder is made from this element before the insertion, and the element it
				// yields afterwards is the one removed from its parent. The three steps must stay
				// in this order for the new markup to take the element's place.
				var holder = new ElementHolder(m_firefoxHtmlEditor, m_wrappedElement);
				m_firefoxHtmlEditor.InsertHtmlBefore(value, m_wrappedElement);
				var newElement = holder.GetElement();
				newElement.ParentElement.RemoveChild(newElement);
			}
		}
		public string outerText
		{
			get
			{
				// Returns raw TextContent, without the br, space and line-ending handling that
				// innerText applies.
				return m_wrappedElement.TextContent;
			}
			set
			{
				throw new NotImplementedException();
			}
		}
		public IHTMLElement parentTextEdit
		{
			get
			{
				throw new NotImplementedException();
			}
		}
		public bool isTextEdit
		{
			get
			{
				throw new NotImplementedException();
			}
		}
		public object filters
		{
			get
			{
				throw new NotImplementedException();
			}
		}
		public object ondragstart
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}
		public object onbeforeupdate
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}
		public object onafterupdate
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}
		public object onerrorupdate
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}
		public object onrowexit
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}
		public object onrowenter
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}
		public object ondatasetchanged
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}
		public object ondataavailable
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}
		public object ondatasetcomplete
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}
		public object onfilterchange
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}
		public object children
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public object all
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public bool Equals(HTMLElementAdaptor other)
		{
			if (ReferenceEquals(null, other)) return false;
			if (ReferenceEquals(this, other)) return true;
			// Unlike Equals(object), this overload compares the wrapped elements themselves, after
			// the shortcuts for null and for the same instance.
			return Equals(other.m_wrappedElement, m_wrappedElement);
		}

		public string GetScopeName()
		{
			throw new NotImplementedException();
		}

		public void SetCapture(bool containerCapture)
		{
			throw new NotImplementedException();
		}

		public void ReleaseCapture()
		{
			throw new NotImplementedException();
		}

		public void SetOnlosecapture(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOnlosecapture()
		{
			throw new NotImplementedException();
		}

		public string ComponentFromPoint(int x, int y)
		{
			throw new NotImplementedException();
		}

		public void DoScroll(object component)
		{
			throw new NotImplementedException();
		}

		public void SetOnscroll(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOnscroll()
		{
			throw new NotImplementedException();
		}

		public void SetOndrag(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOndrag()
		{
			throw new NotImplementedException();
		}

		public void SetOndragend(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOndragend()
		{
			throw new NotImplementedException();
		}

		public void SetOndragenter(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOndragenter()
		{
			throw new NotImplementedException();
		}

		public void SetOndragover(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOndragover()
		{
			throw new NotImplementedException();
		}

		public void SetOndragleave(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOndragleave()
		{
			throw new NotImplementedException();
		}

		public void SetOndrop(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOndrop()
		{
			throw new NotImplementedException();
		}

		public void SetOnbeforecut(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOnbeforecut()
		{
			throw new NotImplementedException();
		}

		public void SetOncut(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOncut()
		{
			throw new NotImplementedException();
		}

		public void SetOnbeforecopy(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOnbeforecopy()
		{
			throw new NotImplementedException();
		}

		public void SetOncopy(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOncopy()
		{
			throw new NotImplementedException();
		}

		public void SetOnbeforepaste(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOnbeforepaste()
		{
			throw new NotImplementedException();
		}

		public void SetOnpaste(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOnpaste()
		{
			throw new NotImplementedException();
		}

		public IHTMLCurrentStyle GetCurrentStyle()
		{
			throw new NotImplementedException();
		}

		public void SetOnpropertychange(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOnpropertychange()
		{
			throw new NotImplementedException();
		}

		public object GetClientRects()
		{
			throw new NotImplementedException();
		}

		public object GetBoundingClientRect()
		{
			throw new NotImplementedException();
		}

		public void SetExpression(string propname, string expression, string language)
		{
			throw new NotImplementedException();
		}

		public object GetExpression(object propname)
		{
			throw new NotImplementedException();
		}

		public bool RemoveExpression(string propname)
		{
			throw new NotImplementedException();
		}

		public void SetTabIndex(Int16 p)
		{
			throw new NotImplementedException();
		}

		public Int16 GetTabIndex()
		{
			throw new NotImplementedException();
		}

		public void Focus()
		{
			m_wrappedElement.Focus();
		}

		public void SetAccessKey(string p)
		{
			throw new NotImplementedException();
		}

		public string GetAccessKey()
		{
			throw new NotImplementedException();
		}

		public void SetOnblur(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOnblur()
		{
			throw new NotImplementedException();
		}

		public void SetOnfocus(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOnfocus()
		{
			throw new NotImplementedException();
		}

		public void SetOnresize(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOnresize()
		{
			throw new NotImplementedException();
		}

		public void Blur()
		{
			throw new NotImplementedException();
		}

		public void AddFilter(object pUnk)
		{
			throw new NotImplementedException();
		}

		public void RemoveFilter(object pUnk)
		{
			throw new NotImplementedException();
		}

		public int GetClientHeight()
		{
			throw new NotImplementedException();
		}

		public int GetClientWidth()
		{
			throw new NotImplementedException();
		}

		public int GetClientTop()
		{
			throw new NotImplementedException();
		}

		public int GetClientLeft()
		{
			throw new NotImplementedException();
		}

		public bool AttachEvent(string ev, object pdisp)
		{
			throw new NotImplementedException();
		}

		public void DetachEvent(string ev, object pdisp)
		{
			throw new NotImplementedException();
		}

		public object GetReadyState()
		{
			throw new NotImplementedException();
		}

		public void SetOnreadystatechange(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOnreadystatechange()
		{
			throw new NotImplementedException();
		}

		public void SetOnrowsdelete(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOnrowsdelete()
		{
			throw new NotImplementedException();
		}

		public void SetOnrowsinserted(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOnrowsinserted()
		{
			throw new NotImplementedException();
		}

		public void SetOncellchange(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOncellchange()
		{
			throw new NotImplementedException();
		}

		public void SetDir(string p)
		{
			throw new NotImplementedException();
		}

		public string GetDir()
		{
			throw new NotImplementedException();
		}

		public object CreateControlRange()
		{
			throw new NotImplementedException();
		}

		public int GetScrollHeight()
		{
			throw new NotImplementedException();
		}

		public int GetScrollWidth()
		{
			throw new NotImplementedException();
		}

		public void SetScrollTop(int p)
		{
			// Writes the scroll position of any element, while GetScrollTop reads it back only for
			// body and html.
			m_wrappedElement.ScrollTop = p;
		}

		public int GetScrollTop()
		{
			// Every other element reports 0, whatever its own scroll position.
			if (!m_wrappedElement.IsBodyElement() && !m_wrappedElement.IsHtmlElement())
				return 0;

			return m_wrappedElement.ScrollTop;
		}

		public void SetScrollLeft(int p)
		{
			throw new NotImplementedException();
		}

		public int GetScrollLeft()
		{
			throw new NotImplementedException();
		}

		public void ClearAttributes()
		{
			throw new NotImplementedException();
		}

		public void MergeAttributes(IHTMLElement mergeThis)
		{
			throw new NotImplementedException();
		}

		public void SetOncontextmenu(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOncontextmenu()
		{
			throw new NotImplementedException();
		}

		public IHTMLElement InsertAdjacentElement(string where, IHTMLElement insertedElement)
		{
			throw new NotImplementedException();
		}

		public IHTMLElement ApplyElement(IHTMLElement apply, string where)
		{
			throw new NotImplementedException();
		}

		public string GetAdjacentText(string where)
		{
			throw new NotImplementedException();
		}

		public string ReplaceAdjacentText(string where, string newText)
		{
			throw new NotImplementedException();
		}

		public bool GetCanHaveChildren()
		{
			throw new NotImplementedException();
		}

		public int AddBehavior(string bstrUrl, ref object pvarFactory)
		{
			throw new NotImplementedException();
		}

		public bool RemoveBehavior(int cookie)
		{
			throw new NotImplementedException();
		}

		public IHTMLStyle GetRuntimeStyle()
		{
			throw new NotImplementedException();
		}

		public object GetBehaviorUrns()
		{
			throw new NotImplementedException();
		}

		public void SetTagUrn(string p)
		{
			throw new NotImplementedException();
		}

		public string GetTagUrn()
		{
			throw new NotImplementedException();
		}

		public void SetOnbeforeeditfocus(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOnbeforeeditfocus()
		{
			throw new NotImplementedException();
		}

		public int GetReadyStateValue()
		{
			throw new NotImplementedException();
		}

		public IHTMLElementCollection GetElementsByTagName(string v)
		{
			throw new NotImplementedException();
		}

		public IHTMLStyle GetBaseStyle()
		{
			throw new NotImplementedException();
		}

		public IHTMLCurrentStyle GetBaseCurrentStyle()
		{
			throw new NotImplementedException();
		}

		public IHTMLStyle GetBaseRuntimeStyle()
		{
			throw new NotImplementedException();
		}

		public void SetOnmousehover(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOnmousehover()
		{
			throw new NotImplementedException();
		}

		public void SetOnkeydownpreview(object p)
		{
			throw new NotImplementedException();
		}

		public object GetOnkeydownpreview()
		{
			throw new NotImplementedException();
		}

		public object GetBehavior(string bstrName, string bstrUrn)
		{
			throw new NotImplementedException();
		}

		public int? CachedCharacterPostion { get; set; }
	}
}
