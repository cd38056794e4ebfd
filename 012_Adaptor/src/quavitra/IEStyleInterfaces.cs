/*
 * Declares COM-style result codes, markup enums and the IE-style interfaces the editor code is
 * written against, so the same callers can work over an adaptor of the Gecko DOM. Documents lead
 * to elements, elements to styles and text ranges, and markup pointers with IMarkupServices2
 * convert between positions and text ranges.
 */
using System.Collections;

namespace quavitra
{
	// The IE-style object model that the adaptors in this part implement over the Gecko DOM.
	// Each interface holds the members the code calls or implements; types only named as types
	// are empty.

	/// <summary>Results passed and returned as int by edit designers and markup calls.</summary>
	public static class HRESULT
	{
		/// <summary>
		/// Both count as success in COM terms; S_FALSE marks a negative or no-action outcome.
		/// </summary>
		public const int S_OK = 0;
		public const int S_FALSE = 1;
	}

	/// <summary>What a markup pointer passed over when it moved.</summary>
	public enum MARKUP_CONTEXT_TYPE
	{
		/// <summary>
		/// Left and Right report one of these through their ref context argument.
		/// </summary>
		CONTEXT_TYPE_None = 0,
		CONTEXT_TYPE_Text = 1,
		CONTEXT_TYPE_EnterScope = 2,
		CONTEXT_TYPE_ExitScope = 3,
		CONTEXT_TYPE_NoScope = 4,
	}

	/// <summary>Where a markup pointer is placed against an element (passed as int).</summary>
	public static class _ELEMENT_ADJACENCY
	{
		/// <summary>
		/// The values follow document order around an element: before its start tag, just inside
		/// it, just inside its end tag, and after its end tag. MoveAdjacentToElement takes one as
		/// its eAdj int.
		/// </summary>
		public const int ELEM_ADJ_BeforeBegin = 0;
		public const int ELEM_ADJ_AfterBegin = 1;
		public const int ELEM_ADJ_BeforeEnd = 2;
		public const int ELEM_ADJ_AfterEnd = 3;
	}

	/// <summary>The engine's own document object; the Gecko editor does not give one.</summary>
	public interface HTMLDocument
	{
	}

	public interface IHTMLDocument2
	{
		IHTMLElement GetBody();
		IHTMLSelectionObject GetSelection();
		IHTMLStyleSheetsCollection GetStyleSheets();
		IHTMLWindow2 GetParentWindow();
	}

	public interface IHTMLDocument3
	{
		/// <summary>
		/// Returns the root html element; HtmlDocumentAdaptor reaches it as the body's parent.
		/// </summary>
		IHTMLElement documentElement();
		IHTMLElement getElementById(string v);
	}

	public interface IHTMLDOMNode
	{
		/// <summary>
		/// Standard DOM node type codes, such as 1 for an element and 3 for text.
		/// </summary>
		int nodeType { get; }
		IHTMLDOMNode parentNode { get; }
		bool hasChildNodes();
		IHTMLDOMChildrenCollection childNodes { get; }
		string nodeName { get; }
		/// <summary>
		/// An object, because text and attribute nodes carry a value while elements have none.
		/// </summary>
		object nodeValue { get; set; }
		IHTMLDOMNode firstChild { get; }
		IHTMLDOMNode lastChild { get; }
		IHTMLDOMNode previousSibling { get; }
		IHTMLDOMNode nextSibling { get; }
	}

	/// <summary>
	/// Both enumerable and indexed, so callers can foreach over the children or loop item up to
	/// length.
	/// </summary>
	public interface IHTMLDOMChildrenCollection : IEnumerable
	{
		int length { get; }
		object item(int index);
	}

	public interface IHTMLElement
	{
		void SetAttribute(string strAttributeName, object attributeValue, int lFlags);
		object GetAttribute(string strAttributeName, int lFlags);
		void insertAdjacentHTML(string where, string html);
		string className { get; set; }
		string id { get; set; }
		string tagName { get; }
		IHTMLElement parentElement { get; }
		IHTMLStyle style { get; }
		object document { get; }
		/// <summary>
		/// Offsets are in pixels, relative to offsetParent.
		/// </summary>
		int offsetLeft { get; }
		int offsetTop { get; }
		int offsetWidth { get; }
		int offsetHeight { get; }
		IHTMLElement offsetParent { get; }
		string innerHTML { get; set; }
		string innerText { get; set; }
		string outerHTML { get; set; }
		string outerText { get; set; }
		void scrollIntoView(object varargStart);
	}

	public interface IHTMLElement2
	{
		/// <summary>
		/// Scroll position of the element's content, read and written through methods rather than a
		/// property.
		/// </summary>
		void SetScrollTop(int p);
		int GetScrollTop();
	}

	public interface IHTMLBodyElement
	{
		void temp1();
		void temp2();
		void temp3();
		void temp4();
		void temp5();
		void temp6();
		void temp7();
		void temp8();
		void temp9();
		void temp10();
		void temp11();
		void temp12();
		void temp13();
		void temp14();
		void temp15();
		void temp16();
		void temp17();
		void temp18();
		void temp19();
		void temp20();
		void temp21();
		void temp22();
		void temp23();
		void temp24();
		void temp25();
		void temp26();
		void temp27();
		void temp28();
		void temp29();
		void temp30();
		void temp31();
		void temp32();
		void temp33();
		void temp34();
		IHTMLTxtRange createTextRange();
	}

	public interface IHTMLTxtRange
	{
		string htmlText { get; }
		string text { get; set; }
		IHTMLElement parentElement();
		IHTMLTxtRange duplicate();
		void temp5();
		void temp6();
		void temp7();
		void collapse(bool start);
		void temp9();
		/// <summary>
		/// move, moveStart and moveEnd shift by count units named by a string. They return the
		/// number of units actually moved, which can be less than count at the ends of the
		/// document.
		/// </summary>
		int move(string unit, int count);
		int moveStart(string unit, int count);
		int moveEnd(string unit, int count);
		void select();
		void pasteHTML(string html);
		void moveToElementText(IHTMLElement element);
		void setEndPoint(string how, IHTMLTxtRange sourceRange);
		/// <summary>
		/// Returns -1, 0 or 1 as the chosen end point of this range lies before, at or after that
		/// of sourceRange; how names both ends, as in "StartToEnd".
		/// </summary>
		int compareEndPoints(string how, IHTMLTxtRange sourceRange);
		void temp18();
		void temp19();
		/// <summary>
		/// A bookmark string saves a range's position; moveToBookMark restores it and returns
		/// whether it could.
		/// </summary>
		string getBookmark();
		bool moveToBookMark(string bookmark);
		void temp22();
		void temp23();
		void temp24();
		void temp25();
		void temp26();
		void temp27();
		/// <summary>
		/// Runs an editing command on the range; showUI asks for the command's dialog, and value is
		/// its argument.
		/// </summary>
		bool execCommand(string cmdID, bool showUI, object value);
		void temp29();
	}

	public interface IHTMLTextRangeMetrics
	{
		/// <summary>
		/// Bounding box of the range's rendered text, in pixels.
		/// </summary>
		int boundingHeight { get; }
		int boundingLeft { get; }
		int boundingTop { get; }
		int boundingWidth { get; }
		int offsetLeft { get; }
		int offsetTop { get; }
	}

	public interface IHTMLTextAreaElement
	{
		string type { get; }
		string value { get; set; }
		string name { get; set; }
		object status { get; set; }
		bool disabled { get; set; }
		IHTMLFormElement form { get; }
		string defaultValue { get; set; }
		object onchange { get; set; }
		object onselect { get; set; }
		bool readOnly { get; set; }
		int rows { get; set; }
		int cols { get; set; }
		string wrap { get; set; }
		void select();
		IHTMLTxtRange createTextRange();
	}

	public interface IHTMLSelectionObject
	{
		/// <summary>
		/// Returns an object because the selection may be a text range or an IHTMLControlRange;
		/// SelectionType tells which.
		/// </summary>
		object createRange();
		string SelectionType { get; }
	}

	public interface IHTMLControlRange
	{
		IHTMLElement Item(int index);
	}

	public interface IHTMLStyle
	{
		void SetAttribute(string strAttributeName, object AttributeValue, int lFlags);
		void SetFontFamily(string p);
		void SetFontSize(object p);
		void SetFontWeight(string p);
		void SetWidth(object p);
		void SetLeft(object p);
		void SetTop(object p);
		void SetPosTop(float p);
		void SetVisibility(string p);
	}

	public interface IHTMLStyleSheet
	{
		void SetCssText(string p);
	}

	public interface IHTMLStyleSheetsCollection
	{
		int length { get; }
		/// <summary>
		/// The index is passed by ref as an object, and the item comes back as an object.
		/// </summary>
		object Item(ref object pvarIndex);
	}

	public interface IHTMLWindow2
	{
		/// <summary>
		/// scroll goes to an absolute position; scrollBy moves relative to the current one.
		/// </summary>
		void scroll(int x, int y);
		void scrollBy(int x, int y);
	}

	public interface IHTMLEventObj
	{
		IHTMLElement SrcElement { get; }
		bool AltKey { get; }
		bool CtrlKey { get; }
		bool ShiftKey { get; }
		int keyCode { get; set; }
		int Button { get; }
		string EventType { get; }
		int ClientX { get; }
		int ClientY { get; }
		int ScreenX { get; }
		int ScreenY { get; }
	}

	public interface IHTMLEventObj4
	{
		int wheelDelta { get; }
	}

	/// <summary>
	/// Sees the editor's events; each method returns HRESULT.S_OK to claim the event and
	/// HRESULT.S_FALSE to leave it to the browser.
	/// </summary>
	public interface IHTMLEditDesigner
	{
		int PreHandleEvent(int inEvtDispId, IHTMLEventObj pIEventObj);
		int PostHandleEvent(int inEvtDispId, IHTMLEventObj pIEventObj);
		int TranslateAccelerator(int inEvtDispId, IHTMLEventObj pIEventObj);
		int PostEditorEventNotify(int inEvtDispId, IHTMLEventObj pIEventObj);
	}

	public interface IMarkupPointer
	{
		/// <summary>
		/// Each call returns an HRESULT int instead of throwing.
		/// </summary>
		int OwningDoc(out IHTMLDocument2 ppDoc);
		int MoveAdjacentToElement(IHTMLElement pElement, int eAdj);
		int MoveToPointer(IMarkupPointer pPointer);
		/// <summary>
		/// With fMove false, Left and Right only look at what lies beside the pointer; with true
		/// they also step past it. The ref arguments receive the context type, the element, the
		/// character count and the text.
		/// </summary>
		int Left(bool fMove, ref MARKUP_CONTEXT_TYPE pContext, ref IHTMLElement ppElement, ref int pcch, ref char pchText);
		int Right(bool fMove, ref MARKUP_CONTEXT_TYPE pContext, ref IHTMLElement ppElement, ref int pcch, ref char pchText);
		int CurrentScope(ref IHTMLElement ppElemCurrent);
		/// <summary>
		/// These two report through their ref bool argument rather than a return value.
		/// </summary>
		void IsLeftOf(IMarkupPointer pPointerThat, ref bool pfResult);
		void IsEqualTo(IMarkupPointer pPointerThat, ref bool pfAreEqual);
	}

	public interface IMarkupServices2
	{
		void CreateMarkupPointer(out IMarkupPointer ppPointer);
		/// <summary>
		/// Converts a text range into a start and finish pointer pair and back, so range code and
		/// pointer code can pass positions to each other.
		/// </summary>
		void MovePointersToRange(IHTMLTxtRange pIRange, IMarkupPointer pPointerStart, IMarkupPointer pPointerFinish);
		void MoveRangeToPointers(IMarkupPointer pPointerStart, IMarkupPointer pPointerFinish, IHTMLTxtRange pIRange);
	}

	public interface IDisplayServices
	{
		/// <summary>
		/// The caret comes back through an out argument.
		/// </summary>
		void GetCaret(out IHTMLCaret ppCaret);
	}

	public interface IHTMLCaret
	{
		/// <summary>
		/// Visibility comes back through an out argument; Show can also scroll the caret into view.
		/// </summary>
		void IsVisible(out bool pIsVisible);
		void Show(bool fScrollIntoView);
		void Hide();
	}

	public interface IHTMLElementCollection
	{
	}

	public interface IHTMLAttributeCollection
	{
	}

	public interface IHTMLCurrentStyle
	{
	}

	public interface IHTMLFormElement
	{
	}

	public interface IHTMLFramesCollection2
	{
	}

	public interface IHTMLStyleSheetRulesCollection
	{
	}

	public interface IMarkupContainer
	{
	}

	public interface IHTMLInputElement
	{
	}

	public interface IHTMLInputTextElement2
	{
	}
}
