/*
 * Exposes the Gecko editor's window through the IE IHTMLWindow2 interface. Of its members, only
 * the scrolling methods reach the editor: each forwards its coordinates to the editor's Window and
 * returns nothing. The adaptor keeps no state beyond the editor reference given at construction,
 * so several adaptors over one editor scroll the same view.
 */
using Adaptor.GeckoExtenstions;
using Gecko;
using quavitra;
using System.Runtime.InteropServices;
namespace Adaptor
{
	/// <summary>
	/// Mimics the IE window object (IHTMLWindow2) on top of the Gecko editor.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	public class HTMLWindowAdaptor : IHTMLWindow2
	{
		/// <summary>
		/// Shared with other code in the assembly. Each call reads its Window from this editor at
		/// the moment of the call, so the adaptor follows whatever window the editor exposes at
		/// that time.
		/// </summary>
		internal FirefoxHtmlEditor m_firefoxHtmlEditor;
		/// <summary>
		/// The editor is stored without a null check. A null editor is only noticed when a
		/// scrolling method first dereferences it.
		/// </summary>
		public HTMLWindowAdaptor(FirefoxHtmlEditor adaptor)
		{
			m_firefoxHtmlEditor = adaptor;
		}

		public object item(object pvarIndex)
		{
			throw new System.NotImplementedException();
		}

		public int length
		{
			get { throw new System.NotImplementedException(); }
		}

		public IHTMLFramesCollection2 frames
		{
			get { throw new System.NotImplementedException(); }
		}

		public string defaultStatus
		{
			get { throw new System.NotImplementedException(); }
			set { throw new System.NotImplementedException(); }
		}

		public string status
		{
			get { throw new System.NotImplementedException(); }
			set { throw new System.NotImplementedException(); }
		}

		public int setTimeout(string expression, int msec, object language)
		{
			throw new System.NotImplementedException();
		}

		public void clearTimeout(int timerID)
		{
			throw new System.NotImplementedException();
		}

		public void alert(string message)
		{
			throw new System.NotImplementedException();
		}

		public bool confirm(string message)
		{
			throw new System.NotImplementedException();
		}

		public object prompt(string message, string defstr)
		{
			throw new System.NotImplementedException();
		}

		public object Image
		{
			get { throw new System.NotImplementedException(); }
		}

		public object location
		{
			get { throw new System.NotImplementedException(); }
		}

		public object history
		{
			get { throw new System.NotImplementedException(); }
		}

		public void close()
		{
			throw new System.NotImplementedException();
		}

		public object opener
		{
			get { throw new System.NotImplementedException(); }
			set { throw new System.NotImplementedException(); }
		}

		public object navigator
		{
			get { throw new System.NotImplementedException(); }
		}

		public string name
		{
			get { throw new System.NotImplementedException(); }
			set { throw new System.NotImplementedException(); }
		}

		public IHTMLWindow2 parent
		{
			get { throw new System.NotImplementedException(); }
		}

		public IHTMLWindow2 open(string url, string name, string features, bool replace)
		{
			throw new System.NotImplementedException();
		}

		public IHTMLWindow2 self
		{
			get { throw new System.NotImplementedException(); }
		}

		public IHTMLWindow2 top
		{
			get { throw new System.NotImplementedException(); }
		}

		public IHTMLWindow2 window
		{
			get { throw new System.NotImplementedException(); }
		}

		public void navigate(string url)
		{
			throw new System.NotImplementedException();
		}

		public object onfocus
		{
			get { throw new System.NotImplementedException(); }
			set { throw new System.NotImplementedException(); }
		}

		public object onblur
		{
			get { throw new System.NotImplementedException(); }
			set { throw new System.NotImplementedException(); }
		}

		public object onload
		{
			get { throw new System.NotImplementedException(); }
			set { throw new System.NotImplementedException(); }
		}

		public object onbeforeunload
		{
			get { throw new System.NotImplementedException(); }
			set { throw new System.NotImplementedException(); }
		}

		public object onunload
		{
			get { throw new System.NotImplementedException(); }
			set { throw new System.NotImplementedException(); }
		}

		public object onhelp
		{
			get { throw new System.NotImplementedException(); }
			set { throw new System.NotImplementedException(); }
		}

		public object onerror
		{
			get { throw new System.NotImplementedException(); }
			set { throw new System.NotImplementedException(); }
		}

		public object onresize
		{
			get { throw new System.NotImplementedException(); }
			set { throw new System.NotImplementedException(); }
		}

		public object onscroll
		{
			get { throw new System.NotImplementedException(); }
			set { throw new System.NotImplementedException(); }
		}

		public IHTMLDocument2 document
		{
			get { throw new System.NotImplementedException(); }
		}

		public IHTMLEventObj eventobj
		{
			get { throw new System.NotImplementedException(); }
		}

		public object _newEnum
		{
			get { throw new System.NotImplementedException(); }
		}

		public object showModalDialog(string dialog, object varArgIn, object varOptions)
		{
			throw new System.NotImplementedException();
		}

		public void showHelp(string helpURL, object helpArg, string features)
		{
			throw new System.NotImplementedException();
		}

		public object screen
		{
			get { throw new System.NotImplementedException(); }
		}

		public object Option
		{
			get { throw new System.NotImplementedException(); }
		}

		public void focus()
		{
			throw new System.NotImplementedException();
		}

		public bool closed
		{
			get { throw new System.NotImplementedException(); }
		}

		public void blur()
		{
			throw new System.NotImplementedException();
		}

		/// <summary>
		/// Treated exactly like scrollTo: the coordinates are an absolute position passed to
		/// Window.ScrollTo, so scroll(0, 0) returns to the top-left corner.
		/// </summary>
		public void scroll(int x, int y)
		{
			m_firefoxHtmlEditor.Window.ScrollTo(x, y);
		}

		public object clientInformation
		{
			get { throw new System.NotImplementedException(); }
		}

		public int setInterval(string expression, int msec, object language)
		{
			throw new System.NotImplementedException();
		}

		public void clearInterval(int timerID)
		{
			throw new System.NotImplementedException();
		}

		public object offscreenBuffering
		{
			get { throw new System.NotImplementedException(); }
			set { throw new System.NotImplementedException(); }
		}

		public object execScript(string code, string language)
		{
			throw new System.NotImplementedException();
		}

		public string toString()
		{
			throw new System.NotImplementedException();
		}

		/// <summary>
		/// Relative form: x and y are added to the current scroll position by the editor window.
		/// For example, scrollBy(0, 40) moves the view 40 units down from wherever it is, and
		/// negative values move it back.
		/// </summary>
		public void scrollBy(int x, int y)
		{
			m_firefoxHtmlEditor.Window.ScrollBy(x, y);
		}

		/// <summary>
		/// Absolute position handed unchanged to the editor window. Calling it repeatedly with the
		/// same values leaves the view where the first call put it.
		/// </summary>
		public void scrollTo(int x, int y)
		{
			m_firefoxHtmlEditor.Window.ScrollTo(x, y);
		}

		public void moveTo(int x, int y)
		{
			throw new System.NotImplementedException();
		}

		public void moveBy(int x, int y)
		{
			throw new System.NotImplementedException();
		}

		public void resizeTo(int x, int y)
		{
			throw new System.NotImplementedException();
		}

		public void resizeBy(int x, int y)
		{
			throw new System.NotImplementedException();
		}

		public object external
		{
			get { throw new System.NotImplementedException(); }
		}
	}
}
