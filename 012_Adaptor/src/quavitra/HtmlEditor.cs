/*
 * Implements the editor adaptor interface over an IEBrowserControl docked to fill this user
 * control. Page source goes in through LoadDocument and comes back through GetDocumentSource.
 * Focus, design mode, the ready state and the drag-and-drop and UI callbacks pass straight
 * through, each callback reaching its event only when a handler is attached. SetupWndProc hooks
 * the browser's window with a HandleWndProc that holds this control, and ReleaseWndProc or
 * Uninitialize undoes the hook. Members that need the browser engine throw the exception NoEngine
 * builds instead of returning a value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Adaptor;
using IEHtmlEditor;

namespace quavitra
{
	/// <summary>
	/// The Internet Explorer editor: hosts the IE browser control and forwards its mouse messages
	/// to the adaptor. The IE engine does not exist off Windows, so here it wraps the stand-in
	/// control: a page can be loaded and its source read back, and whatever needs the engine
	/// (its document, selection, editing commands) throws PlatformNotSupportedException.
	/// </summary>
	public class HtmlEditor : UserControl, IHtmlEditorAdaptor
	{
		private readonly IEBrowserControl m_browser = new IEBrowserControl { Dock = DockStyle.Fill };
		private HandleWndProc m_wndProc;

		public HtmlEditor()
		{
			// Activation starts enabled, so ActivateDocument focuses the browser unless a caller
			// turns it off.
			DefaultComposeSettings = new ComposeSettings(this);
			IsActivationEnabled = true;
			IsScrollBarShown = true;
			Controls.Add(m_browser);
		}

		/// <summary>The host whose WinForms mouse events this editor raises.</summary>
		internal IManuallyInvokedEventForwarder AdaptorBackReference { get; set; }

		internal void InvokeOnMouseDown(MouseEventArgs e)
		{
			// With no host set, the event is dropped; the same holds for mouse up and double
			// click.
			if (AdaptorBackReference != null)
				AdaptorBackReference.InvokeOnMouseDown(e);
		}

		internal void InvokeOnMouseUp(MouseEventArgs e)
		{
			if (AdaptorBackReference != null)
				AdaptorBackReference.InvokeOnMouseUp(e);
		}

		internal void InvokeOnDoubleClick()
		{
			if (AdaptorBackReference != null)
				AdaptorBackReference.InvokeOnDoubleClick();
		}

		/// <summary>Keyboard and other mouse messages go to this control's own procedure.</summary>
		internal void InvokeWndProc(ref Message m)
		{
			// Runs the message through UserControl's own WndProc.
			WndProc(ref m);
		}

		#region IHtmlEditorAdaptor Members

		public void SetEditDesigner(IHTMLEditDesigner ds) { throw m_browser.NoEngine("edit designers"); }

		public void LoadDocument(string documentVal)
		{
			// ReadyStateChanged fires once, synchronously, after the source is loaded, carrying
			// the browser's ReadyState at that moment.
			m_browser.LoadSource(documentVal);
			if (ReadyStateChanged != null)
				ReadyStateChanged(this, new ReadyStateChangedEventArgs(m_browser.ReadyState));
		}

		/// <summary>
		/// Returns false without touching focus when activation is disabled; otherwise returns the
		/// result of focusing the browser.
		/// </summary>
		public bool ActivateDocument() { return IsActivationEnabled && m_browser.Focus(); }
		public bool Cut() { throw m_browser.NoEngine("cut"); }
		public bool Copy() { throw m_browser.NoEngine("copy"); }
		public bool Paste() { throw m_browser.NoEngine("paste"); }
		public void DeleteSelection() { throw m_browser.NoEngine("delete"); }

		public string GetDocumentSource()
		{
			// A trailing NUL is always appended; before any load the result is "<HTML></HTML>"
			// followed by that NUL.
			return (m_browser.Source ?? "<HTML></HTML>") + "\0";
		}

		public void Print(bool bPreview) { throw m_browser.NoEngine("print"); }
		public bool SetSelectionBold() { throw m_browser.NoEngine("bold"); }
		public bool SetSelectionItalic() { throw m_browser.NoEngine("italic"); }
		public bool SetDefaultFont() { throw m_browser.NoEngine("fonts"); }

		/// <summary>
		/// With no handler, a drag does not start, and dragging over or asking for the drop type
		/// gives DragDropEffects.None.
		/// </summary>
		public bool OnDragStarted() { return DragDropStarted != null && DragDropStarted(); }
		public DragDropEffects OnDragEntered(DataObject dataObject, Point screenPoint) { return DragEntered != null ? DragEntered(dataObject, screenPoint) : DragDropEffects.None; }
		public void OnDragLeave() { if (DragLeaved != null) DragLeaved(); }
		public DragDropEffects OnGetDropType(DataObject dataObject, Point screenPoint) { return GetDropType != null ? GetDropType(dataObject, screenPoint) : DragDropEffects.None; }

		public void SetupWndProc()
		{
			// Calling again while hooked does nothing, so the browser window is never assigned
			// twice.
			if (m_wndProc != null)
				return;
			m_wndProc = new HandleWndProc { thecontrol = this };
			// Reading Handle creates the browser's window if it does not exist yet.
			m_wndProc.AssignHandle(m_browser.Handle);
		}

		public void ReleaseWndProc()
		{
			if (m_wndProc == null)
				return;
			m_wndProc.ReleaseHandle();
			// Clearing the field lets SetupWndProc hook the window again later.
			m_wndProc = null;
		}

		public void Uninitialize()
		{
			// The hook is released before Dispose destroys the browser's window.
			ReleaseWndProc();
			Dispose();
		}

		public void InvokeUpdateUI(IHTMLElement ae) { if (UpdateUI != null) UpdateUI(this, new HtmlUpdateUIEventArgs(ae)); }
		public void OnBeforePaste(BeforePasteArgs e) { if (BeforePaste != null) BeforePaste(this, e); }
		public void OnBeforeNavigate(BeforeNavigateEventArgs e) { if (BeforeNavigate != null) BeforeNavigate(this, e); }
		public void ReadyStateChangeActions(IHTMLEventObj o) { throw m_browser.NoEngine("ready state events"); }
		public void InvokeHtmlKeyPress(ref IHTMLEventObj eobj) { if (HtmlKeyPress != null) HtmlKeyPress(this, new HtmlKeyPressEventArgs(eobj)); }
		public void InvokeContentChanged() { if (ContentChanged != null) ContentChanged(this, EventArgs.Empty); }
		public void LoadUrl(string url) { throw m_browser.NoEngine("navigation"); }
		/// <summary>
		/// Both are empty, and Perform runs its action at once on the calling thread, so bracketing
		/// calls around a selection change have no effect here.
		/// </summary>
		public void BeginUpdateSelection() { }
		public void EndUpdateSelection() { }

		public bool IsDesignMode { get { return m_browser.DesignMode; } set { m_browser.DesignMode = value; } }
		public bool IsActivationEnabled { get; set; }
		/// <summary>
		/// Reports false, and HtmlDocument2, Document and DocumentHTML return null, so callers must
		/// handle a missing document.
		/// </summary>
		public bool IsFirefox { get { return false; } }
		public IHTMLDocument2 HtmlDocument2 { get { return null; } }
		public HTMLDocument Document { get { return null; } }
		public ComposeSettings DefaultComposeSettings { get; private set; }
		public EncodingType DefaultPreamble { get; set; }
		public EncodingType DocumentEncoding { get; set; }
		/// <summary>
		/// Every selection property throws, on get and on set.
		/// </summary>
		public HorizontalAlignment SelectionAlignment { get { throw m_browser.NoEngine("selection"); } set { throw m_browser.NoEngine("selection"); } }
		public Color SelectionBackColor { get { throw m_browser.NoEngine("selection"); } set { throw m_browser.NoEngine("selection"); } }
		public bool SelectionBullets { get { throw m_browser.NoEngine("selection"); } set { throw m_browser.NoEngine("selection"); } }
		public Font SelectionFont { get { throw m_browser.NoEngine("selection"); } set { throw m_browser.NoEngine("selection"); } }
		public Color SelectionForeColor { get { throw m_browser.NoEngine("selection"); } set { throw m_browser.NoEngine("selection"); } }
		public bool SelectionNumbering { get { throw m_browser.NoEngine("selection"); } set { throw m_browser.NoEngine("selection"); } }
		public Point SelectionScreenLocation { get { throw m_browser.NoEngine("selection"); } }
		public bool AcceptsTab { get; set; }
		public IDocHTML DocumentHTML { get { return null; } }
		public bool IsScrollBarShown { get; set; }
		public string ReadyState { get { return m_browser.ReadyState; } }
		public bool IsAutoCompleteEnabled { get; set; }
		public bool IsActiveContentEnabled { get; set; }
		public bool NeedsActivation { get; set; }
		public uint ChangeCookie { get; set; }
		public bool IsContextMenuEnabled { get; set; }
		public bool IsDivOnEnter { get; set; }
		public IHTMLElement CurrentElement { get; set; }
		public string OptionKeyPath { get; set; }
		public bool OpenLinksInNewWindow { get; set; }
		public bool AcceptsReturn { get; set; }
		/// <summary>
		/// True once the browser's Source is non-null.
		/// </summary>
		public bool IsDocumentLoaded { get { return m_browser.Source != null; } }
		public Control Control { get { return this; } }

		public void Perform(Action action)
		{
			action();
		}

		public void DisableTableResize() { }

		#endregion

		#region IHtmlEditorAdaptorEvents Members

		public event HtmlNavigateEventHandler Navigate;
		public event ReadyStateChangedHandler ReadyStateChanged;
		public event UpdateUIHandler UpdateUI;
		public event HtmlKeyPressHandler HtmlKeyPress;
		public event HtmlEventHandler HtmlEvent;
		public event BeforeNavigateEventHandler BeforeNavigate;
		public event BeforeShortcutEventHandler BeforeShortcut;
		public event BeforePasteHandler BeforePaste;
		public event EventHandler ContentChanged;
		public event DragEnteredHandler DragEntered;
		public event GetDropTypeHandler GetDropType;
		public event DragDropStartedHandler DragDropStarted;
		public event DragLeavedHandler DragLeaved;

		#endregion
	}
}
