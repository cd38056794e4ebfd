// Stands in for the Internet Explorer (MSHTML) browser control hosted in edit mode, which the
// IE editor path (quavitra.HtmlEditor) wraps. That control is a Windows COM component and can't
// be had here: this one keeps the page source it is given and has no engine behind it, so
// nothing is laid out, shown or edited.
using System;
using System.Windows.Forms;

namespace IEHtmlEditor
{
	public class IEBrowserControl : Control
	{
		string m_source;

		/// <summary>Loads a page from its source; the stand-in only keeps the text.</summary>
		public void LoadSource(string source)
		{
			m_source = source;
			ReadyState = "complete";
		}

		/// <summary>The source of the current page, or null before any page is loaded.</summary>
		public string Source
		{
			get { return m_source; }
		}

		/// <summary>"uninitialized" until a page is loaded, then "complete".</summary>
		public string ReadyState { get; private set; } = "uninitialized";

		/// <summary>Whether the page is open for editing.</summary>
		public bool DesignMode { get; set; }

		/// <summary>What needs the engine itself: always refused here.</summary>
		public Exception NoEngine(string what)
		{
			return new PlatformNotSupportedException("The Internet Explorer engine is not available: " + what);
		}
	}
}
