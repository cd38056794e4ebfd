/*
 * Presents a Gecko comment node through the IE-style IHTMLElement and IHTMLElement2 interfaces, so
 * code that walks an element tree can receive comments as elements. The comment is handed to the
 * base node adaptor and is also kept typed as GeckoComment, which hashing and HTML insertion use.
 * Members that act on the whole view, such as TextZoom and document, go through the shared
 * FirefoxHtmlEditor rather than the node. Equality is defined by the wrapped node, not by the
 * adaptor instance, so separate adaptors built for one comment can be treated as the same element.
 */
using Adaptor.GeckoExtenstions;
using Gecko;
using quavitra;
using System.Runtime.InteropServices;
namespace Adaptor
{
	/// <summary>
	/// Mimics the .NET System.Windows.Forms.HtmlElement class.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	public class HTMLCommentAdaptor : HTMLDOMNodeAdaptor, IHTMLElement, IHTMLElement2
	{
		/// <summary>
		/// Typed reference to the same comment that the constructor passes to the base class. It is
		/// needed where a GeckoComment itself is required, as in the InsertHtmlBefore call and in
		/// GetHashCode.
		/// </summary>
		public readonly GeckoComment m_wrappedComment;


		/// <summary>
		/// The editor and the comment are both passed to the base constructor before the typed copy
		/// is stored, so base members are ready once the body runs.
		/// </summary>
		public HTMLCommentAdaptor(FirefoxHtmlEditor adaptor, GeckoComment wrappedComment)
			: base(adaptor, wrappedComment)
		{
			m_wrappedComment = wrappedComment;
		}

		public IHTMLElement GetPreviousElement()
		{
			throw new System.NotImplementedException();
		}

		public IHTMLElement GetNextElement()
		{
			throw new System.NotImplementedException();
		}

		/// <summary>
		/// Only another HTMLCommentAdaptor can compare equal; an element adaptor of a different
		/// type returns false even when it wraps the same node. The test compares the wrapped
		/// nodes' hash codes rather than references, so two adaptor instances over one comment
		/// compare equal whenever those hashes agree.
		/// </summary>
		public override bool Equals(object o)
		{
			if (!(o is HTMLCommentAdaptor)) return false;
			// Nodes don't implement equals properly (the .NET COM interface just reconstructs the objects each time)
			// according to
			// http://www.geckofx.org/viewtopic.php?id=66&action=new
			var element = (HTMLCommentAdaptor)o;
			return element.m_wrappedNode.GetHashCode() == this.m_wrappedNode.GetHashCode();

		}

		/// <summary>
		/// A null comment hashes to 0, so every adaptor without a comment shares one bucket.
		/// Otherwise the adaptor's hash is the comment's own hash, which lets equal adaptors land
		/// in the same bucket.
		/// </summary>
		public override int GetHashCode()
		{
			if (m_wrappedComment == null)
				return 0;
			return m_wrappedComment.GetHashCode();
		}



		/// <summary>
		/// Zoom belongs to the editor window, not to this node, so setting it through any comment
		/// adaptor changes the zoom of the whole view. The incoming double is narrowed to float, so
		/// a value read back can differ slightly from the one written, for example after setting
		/// 1.1.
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

		public void SetAttribute(string strAttributeName, object attributeValue, int lFlags)
		{
			throw new System.NotImplementedException();
		}

		public object GetAttribute(string strAttributeName, int lFlags)
		{
			throw new System.NotImplementedException();
		}

		public bool RemoveAttribute(string strAttributeName, int lFlags)
		{
			throw new System.NotImplementedException();
		}

		public void scrollIntoView(object varargStart)
		{
			throw new System.NotImplementedException();
		}

		public bool Contains(IHTMLElement pChild)
		{
			throw new System.NotImplementedException();
		}

		/// <summary>
		/// Only the exact, case-sensitive position "beforeBegin" is handled; "BeforeBegin" and
		/// every other position throw. The anchor offset is read before the insertion, and the
		/// value returned by InsertHtmlBefore is added to it to give the new caret position. For
		/// example, an anchor offset of 5 and a return value of 12 place the insertion point at 17.
		/// </summary>
		public void insertAdjacentHTML(string where, string html)
		{
			switch (where)
			{
				case "beforeBegin":
					var lastOne = m_firefoxHtmlEditor.GetAnchorOffset();
					lastOne +=m_firefoxHtmlEditor.InsertHtmlBefore(html, m_wrappedComment);
					m_firefoxHtmlEditor.SetInsertionPoint(lastOne);
					break;
				default:
					throw new System.NotImplementedException();
			}
		}

		public void insertAdjacentText(string where, string text)
		{
			throw new System.NotImplementedException();
		}

		public void Click()
		{
			throw new System.NotImplementedException();
		}

		public string toString()
		{
			throw new System.NotImplementedException();
		}

		public string className
		{
			get
			{
				throw new System.NotImplementedException();
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		public string id
		{
			get
			{
				throw new System.NotImplementedException();
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		/// <summary>
		/// Comment adaptors report "!" as their tag name, so callers that branch on tagName can
		/// pick out comments without a type check.
		/// </summary>
		public string tagName
		{
			get { return "!"; }
		}

		public IHTMLElement parentElement
		{
			get { throw new System.NotImplementedException(); }
		}

		public IHTMLStyle style
		{
			get { throw new System.NotImplementedException(); }
		}

		public object onhelp
		{
			get
			{
				throw new System.NotImplementedException();
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		public object onclick
		{
			get
			{
				throw new System.NotImplementedException();
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		public object ondblclick
		{
			get
			{
				throw new System.NotImplementedException();
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		public object onkeydown
		{
			get { throw new System.NotImplementedException(); }
			set { throw new System.NotImplementedException(); }
		}

		public object onkeyup
		{
			get { throw new System.NotImplementedException(); }
			set { throw new System.NotImplementedException(); }
		}

		public object onkeypress
		{
			get { throw new System.NotImplementedException(); }
			set { throw new System.NotImplementedException(); }
		}

		public object onmouseout
		{
			get
			{
				throw new System.NotImplementedException();
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		public object onmouseover
		{
			get
			{
				throw new System.NotImplementedException();
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		public object onmousemove
		{
			get
			{
				throw new System.NotImplementedException();
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		public object onmousedown
		{
			get
			{
				throw new System.NotImplementedException();
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		public object onmouseup
		{
			get
			{
				throw new System.NotImplementedException();
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		/// <summary>
		/// Each read builds a new MarkupServicesAdaptor over the editor. Two reads therefore return
		/// distinct objects, and comparing them by reference fails.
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
				throw new System.NotImplementedException();
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		public string language
		{
			get
			{
				throw new System.NotImplementedException();
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		public object onselectstart
		{
			get
			{
				throw new System.NotImplementedException();
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		public int sourceIndex
		{
			get { throw new System.NotImplementedException(); }
		}

		public object recordNumber
		{
			get { throw new System.NotImplementedException(); }
		}

		public string lang
		{
			get { throw new System.NotImplementedException(); }
			set { throw new System.NotImplementedException(); }
		}

		/// <summary>
		/// All four offset properties return 0 without measuring, so code that sums offsets up a
		/// tree passes through a comment without any shift and without an exception.
		/// </summary>
		public int offsetLeft
		{
			get { return 0; }
		}

		public int offsetTop
		{
			get { return 0; }
		}

		public int offsetWidth
		{
			get { return 0; }
		}

		public int offsetHeight
		{
			get { return 0; }
		}

		public IHTMLElement offsetParent
		{
			get { throw new System.NotImplementedException(); }
		}

		public string innerHTML
		{
			get
			{
				throw new System.NotImplementedException();
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		public string innerText
		{
			get
			{
				throw new System.NotImplementedException();
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		public string outerHTML
		{
			get
			{
				throw new System.NotImplementedException();
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		public string outerText
		{
			get
			{
				throw new System.NotImplementedException();
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		public IHTMLElement parentTextEdit
		{
			get { throw new System.NotImplementedException(); }
		}

		public bool isTextEdit
		{
			get { throw new System.NotImplementedException(); }
		}

		public object filters
		{
			get { throw new System.NotImplementedException(); }
		}

		public object ondragstart
		{
			get
			{
				throw new System.NotImplementedException();
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		public object onbeforeupdate
		{
			get
			{
				throw new System.NotImplementedException();
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		public object onafterupdate
		{
			get
			{
				throw new System.NotImplementedException();
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		public object onerrorupdate
		{
			get
			{
				throw new System.NotImplementedException();
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		public object onrowexit
		{
			get
			{
				throw new System.NotImplementedException();
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		public object onrowenter
		{
			get
			{
				throw new System.NotImplementedException();
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		public object ondatasetchanged
		{
			get
			{
				throw new System.NotImplementedException();
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		public object ondataavailable
		{
			get
			{
				throw new System.NotImplementedException();
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		public object ondatasetcomplete
		{
			get
			{
				throw new System.NotImplementedException();
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		public object onfilterchange
		{
			get
			{
				throw new System.NotImplementedException();
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		public object children
		{
			get { throw new System.NotImplementedException(); }
		}

		public object all
		{
			get { throw new System.NotImplementedException(); }
		}

		public bool Equals(HTMLElementAdaptor other)
		{
			throw new System.NotImplementedException();
		}

		public string GetScopeName()
		{
			throw new System.NotImplementedException();
		}

		public void SetCapture(bool containerCapture)
		{
			throw new System.NotImplementedException();
		}

		public void ReleaseCapture()
		{
			throw new System.NotImplementedException();
		}

		public void SetOnlosecapture(object p)
		{
			throw new System.NotImplementedException();
		}

		public object GetOnlosecapture()
		{
			throw new System.NotImplementedException();
		}

		public string ComponentFromPoint(int x, int y)
		{
			throw new System.NotImplementedException();
		}

		public void DoScroll(object component)
		{
			throw new System.NotImplementedException();
		}

		public void SetOnscroll(object p)
		{
			throw new System.NotImplementedException();
		}

		public object GetOnscroll()
		{
			throw new System.NotImplementedException();
		}

		public void SetOndrag(object p)
		{
			throw new System.NotImplementedException();
		}

		public object GetOndrag()
		{
			throw new System.NotImplementedException();
		}

		public void SetOndragend(object p)
		{
			throw new System.NotImplementedException();
		}

		public object GetOndragend()
		{
			throw new System.NotImplementedException();
		}

		public void SetOndragenter(object p)
		{
			throw new System.NotImplementedException();
		}

		public object GetOndragenter()
		{
			throw new System.NotImplementedException();
		}

		public void SetOndragover(object p)
		{
			throw new System.NotImplementedException();
		}

		public object GetOndragover()
		{
			throw new System.NotImplementedException();
		}

		public void SetOndragleave(object p)
		{
			throw new System.NotImplementedException();
		}

		public object GetOndragleave()
		{
			throw new System.NotImplementedException();
		}

		public void SetOndrop(object p)
		{
			throw new System.NotImplementedException();
		}

		public object GetOndrop()
		{
			throw new System.NotImplementedException();
		}

		public void SetOnbeforecut(object p)
		{
			throw new System.NotImplementedException();
		}

		public object GetOnbeforecut()
		{
			throw new System.NotImplementedException();
		}

		public void SetOncut(object p)
		{
			throw new System.NotImplementedException();
		}

		public object GetOncut()
		{
			throw new System.NotImplementedException();
		}

		public void SetOnbeforecopy(object p)
		{
			throw new System.NotImplementedException();
		}

		public object GetOnbeforecopy()
		{
			throw new System.NotImplementedException();
		}

		public void SetOncopy(object p)
		{
			throw new System.NotImplementedException();
		}

		public object GetOncopy()
		{
			throw new System.NotImplementedException();
		}

		public void SetOnbeforepaste(object p)
		{
			throw new System.NotImplementedException();
		}

		public object GetOnbeforepaste()
		{
			throw new System.NotImplementedException();
		}

		public void SetOnpaste(object p)
		{
			throw new System.NotImplementedException();
		}

		public object GetOnpaste()
		{
			throw new System.NotImplementedException();
		}

		public IHTMLCurrentStyle GetCurrentStyle()
		{
			throw new System.NotImplementedException();
		}

		public void SetOnpropertychange(object p)
		{
			throw new System.NotImplementedException();
		}

		public object GetOnpropertychange()
		{
			throw new System.NotImplementedException();
		}

		public object GetClientRects()
		{
			throw new System.NotImplementedException();
		}

		public object GetBoundingClientRect()
		{
			throw new System.NotImplementedException();
		}

		public void SetExpression(string propname, string expression, string language)
		{
			throw new System.NotImplementedException();
		}

		public object GetExpression(object propname)
		{
			throw new System.NotImplementedException();
		}

		public bool RemoveExpression(string propname)
		{
			throw new System.NotImplementedException();
		}

		public void SetTabIndex(short p)
		{
			throw new System.NotImplementedException();
		}

		public short GetTabIndex()
		{
			throw new System.NotImplementedException();
		}

		public void Focus()
		{
			throw new System.NotImplementedException();
		}

		public void SetAccessKey(string p)
		{
			throw new System.NotImplementedException();
		}

		public string GetAccessKey()
		{
			throw new System.NotImplementedException();
		}

		public void SetOnblur(object p)
		{
			throw new System.NotImplementedException();
		}

		public object GetOnblur()
		{
			throw new System.NotImplementedException();
		}

		public void SetOnfocus(object p)
		{
			throw new System.NotImplementedException();
		}

		public object GetOnfocus()
		{
			throw new System.NotImplementedException();
		}

		public void SetOnresize(object p)
		{
			throw new System.NotImplementedException();
		}

		public object GetOnresize()
		{
			throw new System.NotImplementedException();
		}

		public void Blur()
		{
			throw new System.NotImplementedException();
		}

		public void AddFilter(object pUnk)
		{
			throw new System.NotImplementedException();
		}

		public void RemoveFilter(object pUnk)
		{
			throw new System.NotImplementedException();
		}

		public int GetClientHeight()
		{
			throw new System.NotImplementedException();
		}

		public int GetClientWidth()
		{
			throw new System.NotImplementedException();
		}

		public int GetClientTop()
		{
			throw new System.NotImplementedException();
		}

		public int GetClientLeft()
		{
			throw new System.NotImplementedException();
		}

		public bool AttachEvent(string ev, object pdisp)
		{
			throw new System.NotImplementedException();
		}

		public void DetachEvent(string ev, object pdisp)
		{
			throw new System.NotImplementedException();
		}

		public object GetReadyState()
		{
			throw new System.NotImplementedException();
		}

		public void SetOnreadystatechange(object p)
		{
			throw new System.NotImplementedException();
		}

		public object GetOnreadystatechange()
		{
			throw new System.NotImplementedException();
		}

		public void SetOnrowsdelete(object p)
		{
			throw new System.NotImplementedException();
		}

		public object GetOnrowsdelete()
		{
			throw new System.NotImplementedException();
		}

		public void SetOnrowsinserted(object p)
		{
			throw new System.NotImplementedException();
		}

		public object GetOnrowsinserted()
		{
			throw new System.NotImplementedException();
		}

		public void SetOncellchange(object p)
		{
			throw new System.NotImplementedException();
		}

		public object GetOncellchange()
		{
			throw new System.NotImplementedException();
		}

		public void SetDir(string p)
		{
			throw new System.NotImplementedException();
		}

		public string GetDir()
		{
			throw new System.NotImplementedException();
		}

		public object CreateControlRange()
		{
			throw new System.NotImplementedException();
		}

		public int GetScrollHeight()
		{
			throw new System.NotImplementedException();
		}

		public int GetScrollWidth()
		{
			throw new System.NotImplementedException();
		}

		public void SetScrollTop(int p)
		{
			throw new System.NotImplementedException();
		}

		public int GetScrollTop()
		{
			throw new System.NotImplementedException();
		}

		public void SetScrollLeft(int p)
		{
			throw new System.NotImplementedException();
		}

		public int GetScrollLeft()
		{
			throw new System.NotImplementedException();
		}

		public void ClearAttributes()
		{
			throw new System.NotImplementedException();
		}

		public void MergeAttributes(IHTMLElement mergeThis)
		{
			throw new System.NotImplementedException();
		}

		public void SetOncontextmenu(object p)
		{
			throw new System.NotImplementedException();
		}

		public object GetOncontextmenu()
		{
			throw new System.NotImplementedException();
		}

		public IHTMLElement InsertAdjacentElement(string where, IHTMLElement insertedElement)
		{
			throw new System.NotImplementedException();
		}

		public IHTMLElement ApplyElement(IHTMLElement apply, string where)
		{
			throw new System.NotImplementedException();
		}

		public string GetAdjacentText(string where)
		{
			throw new System.NotImplementedException();
		}

		public string ReplaceAdjacentText(string where, string newText)
		{
			throw new System.NotImplementedException();
		}

		public bool GetCanHaveChildren()
		{
			throw new System.NotImplementedException();
		}

		public int AddBehavior(string bstrUrl, ref object pvarFactory)
		{
			throw new System.NotImplementedException();
		}

		public bool RemoveBehavior(int cookie)
		{
			throw new System.NotImplementedException();
		}

		public IHTMLStyle GetRuntimeStyle()
		{
			throw new System.NotImplementedException();
		}

		public object GetBehaviorUrns()
		{
			throw new System.NotImplementedException();
		}

		public void SetTagUrn(string p)
		{
			throw new System.NotImplementedException();
		}

		public string GetTagUrn()
		{
			throw new System.NotImplementedException();
		}

		public void SetOnbeforeeditfocus(object p)
		{
			throw new System.NotImplementedException();
		}

		public object GetOnbeforeeditfocus()
		{
			throw new System.NotImplementedException();
		}

		public int GetReadyStateValue()
		{
			throw new System.NotImplementedException();
		}

		public IHTMLElementCollection GetElementsByTagName(string v)
		{
			throw new System.NotImplementedException();
		}

		public IHTMLStyle GetBaseStyle()
		{
			throw new System.NotImplementedException();
		}

		public IHTMLCurrentStyle GetBaseCurrentStyle()
		{
			throw new System.NotImplementedException();
		}

		public IHTMLStyle GetBaseRuntimeStyle()
		{
			throw new System.NotImplementedException();
		}

		public void SetOnmousehover(object p)
		{
			throw new System.NotImplementedException();
		}

		public object GetOnmousehover()
		{
			throw new System.NotImplementedException();
		}

		public void SetOnkeydownpreview(object p)
		{
			throw new System.NotImplementedException();
		}

		public object GetOnkeydownpreview()
		{
			throw new System.NotImplementedException();
		}

		public object GetBehavior(string bstrName, string bstrUrn)
		{
			throw new System.NotImplementedException();
		}
	}
}
