/*
 * A WinForms user control wraps an HTML editing engine chosen by HtmlEditorFactory and forwards
 * its methods and properties to that engine. The constructor creates the engine, passing itself as
 * a back reference. It then re-raises each engine event through this control's own events and
 * docks the engine's control inside itself. At design time it stops after setting a white
 * background, so no events are wired and no child control is added. Work that needs a loaded
 * document can be queued with Perform and is run by PerformIfReady when a ready-state change finds
 * the document ready.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Adaptor;
using System.ComponentModel;

namespace quavitra
{
	/// <summary>
	/// Besides delegating IHtmlEditorAdaptor, it implements IManuallyInvokedEventForwarder so the
	/// engine can raise this control's protected mouse and double-click events through the Invoke
	/// methods at the end.
	/// </summary>
	public class HtmlEditorAdaptor : System.Windows.Forms.UserControl, IHtmlEditorAdaptor, IHtmlEditorAdaptorEvents, IManuallyInvokedEventForwarder
	{
		/// <summary>
		/// Engine-specific implementation, created once in the constructor; every forwarding member
		/// reads through it.
		/// </summary>
		private readonly IHtmlEditorAdaptor m_adaptor;

		/// <summary>
		/// Null options leave the engine choice to HtmlEditorFactory's environment check.
		/// </summary>
		public HtmlEditorAdaptor() : this (null)
		{
		}

		// Create the adaptor via a factory so that can swith between IE and Gecko
		public HtmlEditorAdaptor(HtmlEditorAdaptorOptions options)
		{
			// This adaptor object is passed to the implementation object, so that
			// it can invoke events on it (as presumably won't be able to do this more directly)
			m_adaptor = HtmlEditorFactory.Create(this, options);

			// Need to set up the back references here - can set up more on-the-fly through properties
			bool designMode = this.DesignMode || GetService(typeof(System.ComponentModel.Design.IDesignerHost)) != null || LicenseManager.UsageMode == LicenseUsageMode.Designtime;
			// Any one of the three checks counts as design time; the engine object has already
			// been created, but nothing after this point runs, so events stay unwired and the
			// child control is never added.
			if (designMode)
			{
				BackColor = System.Drawing.Color.White;
				return;
			}

			// Each forwarder checks for null because an event with no subscribers is null;
			// subscribers receive the engine's sender, not this control.
			m_adaptor.Navigate += new HtmlNavigateEventHandler((s, e) => { if (Navigate != null) { Navigate(s, e); } });
			// Queued actions run before ReadyStateChanged subscribers are notified, so subscribers
			// see that work already done.
			m_adaptor.ReadyStateChanged += new ReadyStateChangedHandler((s, e) => { PerformIfReady(); if (ReadyStateChanged != null) { ReadyStateChanged(s, e); } });
			m_adaptor.UpdateUI += new UpdateUIHandler((s, e) => { if (UpdateUI != null) { UpdateUI(s, e); } });
			m_adaptor.HtmlKeyPress += new HtmlKeyPressHandler((s, e) => { if (HtmlKeyPress != null) { HtmlKeyPress(s, e); } });
			m_adaptor.HtmlEvent += new HtmlEventHandler((s, e) => { if (HtmlEvent != null) { HtmlEvent(s, e); } });
			m_adaptor.BeforeNavigate += new BeforeNavigateEventHandler((s, e) => { if (BeforeNavigate != null) { BeforeNavigate(s, e); } });
			m_adaptor.BeforeShortcut += new BeforeShortcutEventHandler((s, e) => { if (BeforeShortcut != null) { BeforeShortcut(s, e); } });
			m_adaptor.BeforePaste += new BeforePasteHandler((s, e) => { if (BeforePaste != null) { BeforePaste(s, e); } });
			m_adaptor.ContentChanged += new EventHandler((s, e) => { if (ContentChanged != null) { ContentChanged(s, e); } });

			m_adaptor.DragLeaved += new DragLeavedHandler(() => { if (DragLeaved != null) { DragLeaved(); } });
			// With no subscribers, a drag start reports false and DragEntered and GetDropType
			// report DragDropEffects.None, so the drop is refused.
			m_adaptor.DragDropStarted += new DragDropStartedHandler(() => DragDropStarted != null && DragDropStarted());
			m_adaptor.DragEntered += new DragEnteredHandler((d, p) => DragEntered != null ? DragEntered(d, p) : DragDropEffects.None);
			m_adaptor.GetDropType += new GetDropTypeHandler((d, p) => GetDropType != null ? GetDropType(d, p) : DragDropEffects.None);
			// The engine control covers this control, so its mouse moves are re-raised here as
			// this control's MouseMove.
			m_adaptor.Control.MouseMove += new MouseEventHandler((s, e) => InvokeOnMouseMove(e));

			// Get the implementation object's control and add to overall control
			m_adaptor.Control.Dock = DockStyle.Fill;
			// The control is added only after Dock is set to Fill, so it occupies the whole client
			// area.
			this.Controls.Add(m_adaptor.Control);
		}

		/// <summary>
		/// Static shutdown of the Gecko runtime; when Gecko was never initialized it does nothing.
		/// </summary>
		public static void Shutdown()
		{
			if (Gecko.Xpcom.IsInitialized)
				Gecko.Xpcom.Shutdown();
		}

		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			bool processed = false;

			switch (m.Msg)
			{
				// Outside design mode, focus is passed on to the engine's window with the
				// previously focused window handle as wParam, and the base handler is skipped for
				// this message.
				case win32.WM_SETFOCUS:
					if(!this.DesignMode)
					{
						// received focus via key?
						IntPtr previousWindow = win32.GetFocus();
						win32.SendMessage(m_adaptor.Control.Handle, win32.WM_SETFOCUS, (int)previousWindow, 0);
						processed = true;
					}
					break;
			}

			if (!processed)
				base.WndProc(ref m);
		}

		/// <summary>
		/// Only the Firefox engine supports this; when the environment selects IE, the getter
		/// returns false and the setter does nothing.
		/// </summary>
		public bool WhiteSpacePreWrap
		{
			get
			{
				if (!HtmlEditorFactory.IsFireFox())
					return false;

				FirefoxHtmlEditor editor = (FirefoxHtmlEditor)m_adaptor;

				return editor.WhiteSpacePreWrap;
			}
			set
			{
				if (!HtmlEditorFactory.IsFireFox())
					return;

				FirefoxHtmlEditor editor = (FirefoxHtmlEditor)m_adaptor;
				editor.WhiteSpacePreWrap = value;
			}
		}

		/// <summary>
		/// Firefox counts as ready only at "complete", while IE also accepts "interactive"; an IE
		/// document reporting "interactive" is ready, but a Firefox one is not.
		/// </summary>
		private bool IsReady
		{
			get
			{
				// gecko browser control does not send readyStateChange events, so check differently
				return utils.IsFirefox(this) && m_adaptor.ReadyState == "complete" ||
					   !utils.IsFirefox(this) && (m_adaptor.ReadyState == "complete" || m_adaptor.ReadyState == "interactive");
			}
		}

		/// <summary>
		///  If document is ready, then perform action, otherwise queue action for later.
		/// </summary>
		public void Perform(Action action)
		{
			// When ready, the action runs at once on the caller's thread; otherwise it waits in
			// pendingActions until a later ready-state change.
			if (IsReady)
			{
				action();
				return;
			}

			pendingActions.Add(action);
		}

		/// <summary>
		/// Queue of actions waiting for readiness, kept in the order Perform received them and
		/// emptied only by PerformIfReady.
		/// </summary>
		List<Action> pendingActions = new List<Action>();

		private void PerformIfReady()
		{
			if (!IsReady)
				return;

			// Taking a copy and clearing before running means an action that calls Perform again
			// does not change the list being enumerated, and no action runs twice. If an action
			// throws, the rest of the copied actions are dropped because the list is already
			// empty.
			var items = pendingActions.ToArray();
			pendingActions.Clear();

			foreach (var item in items)
			{
				item();
			}
		}

		public bool IsDocumentLoaded 
		{
        get
        {
            bool ret = false;
            // The lambda writes into the captured ret, and the getter returns whatever ret holds
            // once InvokeOnUIThread returns. Both HtmlDocument2 and DocumentHTML must be non-null
            // to count as loaded.
            Utilities.Progress.ProgressUtils.InvokeOnUIThread( () => { 
                              // For some reason, HtmlDocument2 can return non-null even though document is not yet set for IE case
                              ret = m_adaptor.HtmlDocument2 != null && m_adaptor.DocumentHTML != null; } );
            return ret;
        }
    }
			  

		#region IHtmlEditorAdaptor Members

		/// <summary>
		/// Each member in this region passes its arguments straight to the engine and returns its
		/// result unchanged.
		/// </summary>
		public void BeginUpdateSelection()
		{
			m_adaptor.BeginUpdateSelection();
		}

		public void EndUpdateSelection()
		{
			m_adaptor.EndUpdateSelection();
		}

		public void SetEditDesigner(IHTMLEditDesigner ds)
		{
			m_adaptor.SetEditDesigner(ds);
		}

		public void LoadDocument(string documentVal)
		{
			m_adaptor.LoadDocument(documentVal);
		}

		public bool ActivateDocument()
		{
			return m_adaptor.ActivateDocument();
		}

		public bool Cut()
		{
			return m_adaptor.Cut();
		}

		public bool Copy()
		{
			return m_adaptor.Copy();
		}

		public bool Paste()
		{
			return m_adaptor.Paste();
		}

		public void DeleteSelection()
		{
			m_adaptor.DeleteSelection();
		}

		public string GetDocumentSource()
		{
			return m_adaptor.GetDocumentSource();
		}

		public void Print(bool bPreview)
		{
			m_adaptor.Print(bPreview);
		}

		public bool SetSelectionBold()
		{
			return m_adaptor.SetSelectionBold();
		}

		public bool SetSelectionItalic()
		{
			return m_adaptor.SetSelectionItalic();
		}

		public bool SetDefaultFont()
		{
			return m_adaptor.SetDefaultFont();
		}
		
		/// <summary>
		/// Drag queries return whatever drop effect the engine decides; the engine in turn raises
		/// DragEntered or GetDropType, which the constructor routes to this control's subscribers.
		/// </summary>
		public DragDropEffects OnDragEntered(DataObject dataObject, System.Drawing.Point screenPoint)
		{
			return m_adaptor.OnDragEntered(dataObject, screenPoint);
		}

		public DragDropEffects OnGetDropType(DataObject dataObject, System.Drawing.Point screenPoint)
		{
			return m_adaptor.OnGetDropType(dataObject, screenPoint);
		}

		public bool OnDragStarted()
		{
			return m_adaptor.OnDragStarted();
		}

		public void OnDragLeave()
		{
			m_adaptor.OnDragLeave();
		}

		public void SetupWndProc()
		{
			m_adaptor.SetupWndProc();
		}

		public void ReleaseWndProc()
		{
			m_adaptor.ReleaseWndProc();
		}

		public void Uninitialize()
		{
			m_adaptor.Uninitialize();
		}

		public void InvokeUpdateUI(IHTMLElement ae)
		{
			m_adaptor.InvokeUpdateUI(ae);
		}

		public void OnBeforePaste(BeforePasteArgs e)
		{
			m_adaptor.OnBeforePaste(e);
		}

		public void OnBeforeNavigate(BeforeNavigateEventArgs e)
		{
			m_adaptor.OnBeforeNavigate(e);
		}

		public void ReadyStateChangeActions(IHTMLEventObj o)
		{
			m_adaptor.ReadyStateChangeActions(o);
		}

		public void InvokeHtmlKeyPress(ref IHTMLEventObj eobj)
		{
			m_adaptor.InvokeHtmlKeyPress(ref eobj);
		}

		public void InvokeContentChanged()
		{
			m_adaptor.InvokeContentChanged();
		}

		public void LoadUrl(string url)
		{
			m_adaptor.LoadUrl(url);
		}

		#endregion

		#region Properties
		/// <summary>
		/// Every property in this region reads and writes the engine's state directly; none caches
		/// a value in this control.
		/// </summary>
		public bool IsDesignMode
		{
			get { return m_adaptor.IsDesignMode; }
			set { m_adaptor.IsDesignMode = value; }
		}

		public bool IsActivationEnabled
		{
			get { return m_adaptor.IsActivationEnabled; }
			set { m_adaptor.IsActivationEnabled = value; }
		}

		public bool IsFirefox
		{
			get { return m_adaptor.IsFirefox; }
		}

		/// <summary>
		///  May return null if control is Document is not yet available
		/// </summary>
		public IHTMLDocument2 HtmlDocument2
		{
			get
			{
				return m_adaptor.HtmlDocument2;
			}
		}

		public HTMLDocument Document
		{
			get
			{
				return m_adaptor.Document;
			}
		}

		/// <summary>
		///  May return null if control is Document is not yet available
		/// </summary>
		public ComposeSettings DefaultComposeSettings
		{
			get
			{
				return m_adaptor.DefaultComposeSettings;
			}
		}

		public EncodingType DefaultPreamble   // Only used by Firefox adaptor
		{
			get { return m_adaptor.DefaultPreamble; }
			set { m_adaptor.DefaultPreamble = value; }
		}

		public EncodingType DocumentEncoding
		{
			get { return m_adaptor.DocumentEncoding; }
			set { m_adaptor.DocumentEncoding = value; }
		}

		public System.Windows.Forms.HorizontalAlignment SelectionAlignment
		{
			get
			{
				return m_adaptor.SelectionAlignment;
			}
			set
			{
				m_adaptor.SelectionAlignment = value;
			}
		}

		public System.Drawing.Color SelectionBackColor
		{
			get
			{
				return m_adaptor.SelectionBackColor;
			}
			set
			{
				m_adaptor.SelectionBackColor = value;
			}
		}

		public bool SelectionBullets
		{
			get
			{
				return m_adaptor.SelectionBullets;
			}
			set
			{
				m_adaptor.SelectionBullets = value;
			}
		}

		public System.Drawing.Font SelectionFont
		{
			get
			{
				return m_adaptor.SelectionFont;
			}
			set
			{
				m_adaptor.SelectionFont = value;
			}
		}

		public System.Drawing.Color SelectionForeColor
		{
			get
			{
				return m_adaptor.SelectionForeColor;
			}
			set
			{
				m_adaptor.SelectionForeColor = value;
			}
		}

		public bool SelectionNumbering
		{
			get
			{
				return m_adaptor.SelectionNumbering;
			}
			set
			{
				m_adaptor.SelectionNumbering = value;
			}
		}

		public System.Drawing.Point SelectionScreenLocation
		{
			get
			{
				return m_adaptor.SelectionScreenLocation;
			}
		}

		public bool AcceptsTab
		{
			get
			{
				return m_adaptor.AcceptsTab;
			}
			set
			{
				m_adaptor.AcceptsTab = value;
			}
		}

		public IDocHTML DocumentHTML
		{
			get
			{
				return m_adaptor.DocumentHTML;
			}
		}

		public bool IsScrollBarShown
		{
			get
			{
				return m_adaptor.IsScrollBarShown;
			}
			set
			{
				m_adaptor.IsScrollBarShown = value;
			}
		}

		public string ReadyState
		{
			get
			{
				return m_adaptor.ReadyState;
			}
		}

		public bool IsAutoCompleteEnabled
		{
			get
			{
				return m_adaptor.IsAutoCompleteEnabled;
			}
			set
			{
				m_adaptor.IsAutoCompleteEnabled = value;
			}
		}
		
		public bool IsActiveContentEnabled
		{
			get
			{
				// This property reads and writes the engine's IsActivationEnabled, so it shares
				// its value with IsActivationEnabled above.
				return m_adaptor.IsActivationEnabled;
			}
			set
			{
				m_adaptor.IsActivationEnabled = value;
			}
		}
		
		public bool NeedsActivation
		{
			get
			{
				return m_adaptor.NeedsActivation;
			}
			set
			{
				m_adaptor.NeedsActivation = value;
			}
		}

		public uint ChangeCookie
		{
			get
			{
				return m_adaptor.ChangeCookie;
			}
			set
			{
				m_adaptor.ChangeCookie = value;
			}
		}

		/// <summary>
		/// May be null if IHTMLDocument2 not yet available
		/// </summary>
		Control IHtmlEditorAdaptor.Control
		{
			// Reachable only through an IHtmlEditorAdaptor reference, because the implementation
			// is explicit.
			get { return m_adaptor.Control; }
		}

		public bool IsContextMenuEnabled
		{
			get
			{
				return m_adaptor.IsContextMenuEnabled;
			}
			set
			{
				m_adaptor.IsContextMenuEnabled = value;
			}
		}

		public bool IsDivOnEnter
		{
			get
			{
				return m_adaptor.IsDivOnEnter;
			}
			set
			{
				m_adaptor.IsDivOnEnter = value;
			}
		}

		/// <summary>
		///  current element in cursor currently
		/// </summary>
		public IHTMLElement CurrentElement
		{
			get
			{
				return m_adaptor.CurrentElement;
			}
			set
			{
				m_adaptor.CurrentElement = value;
			}
		}

		public string OptionKeyPath
		{
			get
			{
				return m_adaptor.OptionKeyPath;
			}
			set
			{
				m_adaptor.OptionKeyPath = value;
			}
		}


		public bool OpenLinksInNewWindow
		{
			get
			{
				return m_adaptor.OpenLinksInNewWindow;
			}
			set
			{
				m_adaptor.OpenLinksInNewWindow = value;
			}
		}


		public bool AcceptsReturn
		{
			get
			{
				return m_adaptor.AcceptsReturn;
			}
			set
			{
				m_adaptor.AcceptsReturn = value;
			}
		}


		#endregion

		#region IHtmlEditorAdaptorEvents
		/// <summary>
		/// These events are raised only by the forwarders wired in the constructor, so at design
		/// time none of them ever fires.
		/// </summary>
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

		public void DisableTableResize()
		{
			m_adaptor.DisableTableResize();
		}

		/// <summary>
		/// The Invoke methods let the engine raise this control's protected On events, which it
		/// cannot call directly.
		/// </summary>
		public void InvokeOnDoubleClick()
		{
			OnDoubleClick(EventArgs.Empty);
		}

		public void InvokeOnMouseDown(MouseEventArgs e)
		{
			OnMouseDown(e);
		}

		public void InvokeOnMouseUp(MouseEventArgs e)
		{
			OnMouseUp(e);
		}

		public void InvokeOnMouseMove(MouseEventArgs e)
		{
            OnMouseMove(e);
		}
	}

	/// <summary>
	/// Fixed-options variant for use without constructor arguments: it keeps the default engine
	/// choice but turns off Firefox pre-wrap white space.
	/// </summary>
	public class HtmlEditorAdaptorWithoutWsPreWrap : HtmlEditorAdaptor
	{
		public HtmlEditorAdaptorWithoutWsPreWrap()
			: base(new HtmlEditorAdaptorOptions { FirefoxOptions = new FirefoxHtmlEditorOptions { WhiteSpacePreWrap = false } })
		{
		}
	}

	/// <summary>
	/// Same as above, but it also enables the Firefox find dialog.
	/// </summary>
	public class HtmlEditorAdaptorWithoutWsPreWrapAndFindDialogEnabled : HtmlEditorAdaptor
	{
		public HtmlEditorAdaptorWithoutWsPreWrapAndFindDialogEnabled()
			: base(new HtmlEditorAdaptorOptions { FirefoxOptions = new FirefoxHtmlEditorOptions { WhiteSpacePreWrap = false, EnableFindDialog = true } })
		{
		}
	}
}
