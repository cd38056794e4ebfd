namespace Adaptor
{
	using System;
	using System.Diagnostics;
	using System.Drawing;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Text;
	using System.Windows.Forms;
	using GeckoExtenstions;
	using Gecko;
	using Gecko.DOM;
	using quavitra;
	using Utilities.Progress;
	using System.Collections.Generic;

	/// <summary>Facade wrappting <c>GeckoFxBrowser</c> dll.</summary>
	public class FirefoxHtmlEditor :
		GeckoWebBrowser,
		IHtmlEditorAdaptor,
		IHtmlEditorAdaptorEvents
	{
		internal bool SimulateBeforeNaviage { get; private set; }
		internal bool WhiteSpacePreWrap { get; set; }
		internal bool EnableFindDialog { get; set; }
		internal IHtmlEditorCopyPaste CopyPasteBehaviour { get; set; }
		internal SelectionUpdaterManager SelectionUpdaterManager { get; private set; }
		internal IManuallyInvokedEventForwarder AdaptorBackReference { get; set; }

		/// <summary>
		/// Converts IHTML* events (which are defined by Microsoft) to whatever Firefox has
		/// </summary>
		protected GeckoEventsToIHTMLEventsMapper m_eventMapper;

		/// <summary>Memoize</summary>
		private HtmlDocumentAdaptor m_document;

		/// <summary>Memoize</summary>
		private IDocHTML m_docHtml;

		/// <summary>Whether document can be loaded</summary>
		private bool m_documentReady;

		/// <summary>To detect whether the document has been initially loaded</summary>
		private bool m_initialDocumentLoaded;

		/// <summary>Value of initial document to load</summary>
		private string m_documentVal;

		/// <summary>Current readystate</summary>
		private string m_readyState;
		private bool m_loadEventHandled;

		/// <summary>Record if document has changed</summary>
		private FirefoxChangeMonitor m_firefoxChangeMonitor;
		private FirefoxSelectionListener m_firefoxSelectionListener;

		/// <summary>Firefox Adaptor Options</summary>
		private FirefoxHtmlEditorOptions m_adaptorOptions;

		/// <summary>Record the docshell</summary>
		private nsIDocShell _docShell;

		/// <summary>Keep a copy of the cached print window around</summary>
		private FirefoxHtmlEditor _cachedPrintWindow;

		/// <summary>The window counter.</summary>
		private static ulong _windowCounter;

		/// <summary>Called when navigation happens in a <c>WebBrowser</c></summary>
		private HtmlNavigateEventHandler NavigateHandler;

		/// <summary>Called when <c>readyState</c> property of the document changes</summary>
		private ReadyStateChangedHandler ReadyStateChangedHandler;

		/// <summary>Called after any Keystroke event</summary>
		private UpdateUIHandler UpdateUIHandler;

		/// <summary>Called when a keystroke happens in a document</summary>
		private HtmlKeyPressHandler HtmlKeyPressHandler;

		/// <summary>As catch-all for any events that we are not handling in particular</summary>
		private HtmlEventHandler HtmlEventHandler;

		/// <summary>Called before navigate takes place (can be used for cancelling navigate </summary>
		private BeforeNavigateEventHandler BeforeNavigateHandler;

		/// <summary>Called whenever keystroke happens</summary>
		private BeforeShortcutEventHandler BeforeShortcutHandler;

		/// <summary>Called before any Paste operation takes place</summary>
		private BeforePasteHandler BeforePasteHandler;

		/// <summary>
		/// Called when the document content changes
		/// </summary>
		private EventHandler ContentChangedHandler;

		private bool _handleCreated;

		/// <summary>
		/// Previous strong references for <c>EventHandler</c>s. Firefox holds WeakReferences,
		/// so we put these here to prevent the Handlers getting garbage collected.
		/// </summary>
		private EventHandler<GeckoDomEventArgs> LoadHandler;
		private EventHandler<GeckoNavigatedEventArgs> NavigatedHandler;
		private EventHandler<GeckoNavigatingEventArgs> NavigatingHandler;

		/// <summary>Stick the html buffer into a file for the browser to load.  The
		/// URI about:blank will not allow javascript to run, so we need to take the html
		/// and put it into a file for the browser to load.
		/// </summary>
		private string m_tempFile;

		/// <summary>
		/// List of temp files created during the lifetime. These should
		/// get deleted when the editor is deleted.
		/// </summary>
		private List<string> _tempFilesToDeletedOnDispose = new List<string>();
		/// <summary>
		/// Intialize the static instance of the FirefoxHtmlEditor
		/// </summary>
		static FirefoxHtmlEditor()
		{
			// The static constructor runs once per process. The factory is set on the static
			// PromptFactory, so it applies to prompts from every browser instance.
			PromptFactory.PromptServiceCreator = (Func<nsIPromptService2>)(() =>
			{
				return new FilteredPromptService();
			});
		}

		#region Constructor and Overrides

		/// <summary>
		/// Initializes a new instance of the <see cref="FirefoxHtmlEditor"/> class.
		/// </summary>
		public FirefoxHtmlEditor()
			: this(new FirefoxHtmlEditorOptions()
				{
					Debug = false,
					Graphite = true,
					SimulatedBeforeNavigate = true,
					WhiteSpacePreWrap = true,
					CacheX11InputFocus = true,
					EnableFindDialog = false,
				})
		{
		}

		/// <summary>Initializes a new instance of the <see cref="FirefoxHtmlEditor"/> class.</summary>
		public FirefoxHtmlEditor(FirefoxHtmlEditorOptions options)
		{
			DefaultComposeSettings = new ComposeSettings(this);
			m_eventMapper = new GeckoEventsToIHTMLEventsMapper(this);
			CopyPasteBehaviour = options.CopyPasteImplementation ?? new DefaultCopyPasteImplementation(this);
			m_adaptorOptions = options;

			NoDefaultContextMenu = true; // It is set to false, Firefox/Xulrunner will display a JavaScript Alert!

			// This is the start value until the first ReadyStateChanged. The handler keeps
			// m_readyState in step with every state raised, including those this class raises
			// itself.
			m_readyState = "interactive"; // Ensure read.
			ReadyStateChanged += (s, e) => m_readyState = e.ReadyState;

			IsActivationEnabled = true;
			IsScrollBarShown = true;

			OptionKeyPath = null;

			IsActiveContentEnabled = true;

			IsDesignMode = false;

			SelectionUpdaterManager = new SelectionUpdaterManager(this);

			// Dispose removes this registration again.
			GtkFocusFixerSingleton.Get().Add(this);

			// gfx.font_rendering.graphite.enabled=true
			if (m_adaptorOptions.Graphite == null || m_adaptorOptions.Graphite.Value)
			{
				// These are process-wide user preferences, and each new editor writes them again.
				GeckoPreferences.User["gfx.font_rendering.graphite.enabled"] = true;
			}
			// A limit of 0 turns off the slow-script timeout.
			GeckoPreferences.User["dom.max_script_run_time"] = 0; // Never report slow scripts
			GeckoPreferences.User["dom.max_chrome_script_run_time"] = 0; // Never report slow scripts
			GeckoPreferences.User["browser.xul.error_pages.enabled"] = false; // Don't want xul error handler to mask failures

			if (options.SimulatedBeforeNavigate == null || options.SimulatedBeforeNavigate.Value)
			{
				SimulateBeforeNaviage = true;
			}

			if (options.WhiteSpacePreWrap == null || options.WhiteSpacePreWrap.Value)
			{
				WhiteSpacePreWrap = true;
			}

			if (options.EnableFindDialog != null && options.EnableFindDialog.Value)
			{
				EnableFindDialog = true;
			}
		}

		/// <summary>
		/// Start listening for changes to the document
		/// </summary>
		protected void AttachChangeMonitor()
		{
			// Calling this again does nothing once a monitor exists. If no editor is available
			// yet, no monitor is created, and the next completed load tries again.
			if (m_firefoxChangeMonitor != null)
			{
				return;
			}

			nsIEditor editor = Editor;
			if (editor != null)
			{
				m_firefoxChangeMonitor = new FirefoxChangeMonitor(this, editor);
			}
		}

		/// <summary>
		/// Reattach a change monitor to the document. This can be needed
		/// if the document is recreated, which can occur with Synozo's
		/// BuildEditor function.
		/// </summary>
		public void ResetChangeMonitor()
		{
			if (m_firefoxChangeMonitor != null)
			{
				m_firefoxChangeMonitor.Dispose();
				m_firefoxChangeMonitor = null;
			}
			AttachChangeMonitor();
		}

		/// <summary>
		/// Start listening for changes to the selection
		/// </summary>
		protected void AttachSelectionListener()
		{
			if (m_firefoxSelectionListener != null)
			{
				return; // Already attached
			}

			if (Window.Selection == null)
			{
				return; // Can't attach, Window hasn't been set yet.
			}

			m_firefoxSelectionListener = new FirefoxSelectionListener(this, this.Window.Selection);
		}

		/// <summary>
		/// Reattach a change monitor to the document. This can be needed
		/// if the document is recreated, which can occur with Synozo's
		/// BuildEditor function.
		/// </summary>
		public void ResetSelectionListener()
		{
			// Only a listener attached before is replaced. Otherwise AttachSelectionListener
			// attaches one when a load completes.
			if (m_firefoxSelectionListener == null)
			{
				return; // May not have been attached previously
			}

			m_firefoxSelectionListener.Dispose();
			m_firefoxSelectionListener = new FirefoxSelectionListener(this, this.Window.Selection);
		}

		/// <summary>
		/// Cleanup on dispose.
		/// </summary>
		/// <param name="disposing">Determines whether we are really disposing.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// This is V. IMPORTANT. If we close the form (and effectively dispose the FirefoxHtmlEditor
				// the pointer to the MDIChild may not be null (if not set to null by the calling code!)
				Form lastFocusedForm = this.FindForm();
				// _lastActiveMdiWindow is static and would otherwise keep referring to a form that
				// is being closed.
				if (lastFocusedForm == _lastActiveMdiWindow)
				{
					_lastActiveMdiWindow = null;
				}

				// Application.Idle is a static event, so leaving the handler on it would keep this
				// control alive and call it after disposal.
				Application.Idle -= HandleApplicationIdle;
				if (m_firefoxChangeMonitor != null)
				{
					m_firefoxChangeMonitor.Dispose();
				}

				if (m_firefoxSelectionListener != null)
				{
					m_firefoxSelectionListener.Dispose();
				}

				GtkFocusFixerSingleton.Get().Remove(this);

				// This deletes every temp file listed by earlier loads.
				foreach (string file in _tempFilesToDeletedOnDispose)
				{
					if (File.Exists(file))
					{
						File.Delete(file);
					}
				}
				_tempFilesToDeletedOnDispose.Clear();

				// this needs to be after anything that calls InvokeQueryHandlers, as the dispose removes the backreference
				// to us, and we lose the delegates that are installed.
				AdaptorBackReference = null;

				if (_cachedPrintWindow != null
					&& !_cachedPrintWindow.IsDisposed)
				{
					_cachedPrintWindow.Dispose();
					_cachedPrintWindow = null;
				}
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Must be implemented.
		/// </summary>
		public void UpdateDebugInfo()
		{
		}
		#endregion

		// IHtmlEditorAdaptorEvents Implementation

		/// <summary>
		/// Convert a generic Gecko node to an IHTMLDOMNode
		/// </summary>
		public IHTMLDOMNode ConvertGeckoNodeToIHTMLDomNode(GeckoNode node)
		{
			if (node == null)
			{
				return null;
			}

			// HTML elements are matched before comments. Any other node gets the generic adaptor.
			if (node is GeckoHtmlElement)
			{
				return HTMLElementAdaptor.CreateElementAdaptor(this, node as GeckoHtmlElement);
			}

			if (node is Gecko.GeckoComment)
			{
				return new HTMLCommentAdaptor(this, (Gecko.GeckoComment)node);
			}

			return new HTMLDOMNodeAdaptor(this, node);
		}

		/// <summary>Called when the document goes "Ready"</summary>
		protected void HookupEventNotifications()
		{
			// Each handler is made only once, so UnHookEventNorifications can remove
			// exactly what this adds. LoadDocument unhooks before each load, so repeated loads do
			// not subscribe twice.
			if (NavigateHandler == null) NavigateHandler = (s, e) =>
			{
				Navigate?.Invoke(this, e); UpdateDebugInfo();
			};

			if (ReadyStateChangedHandler == null) ReadyStateChangedHandler = (s, e) =>
			{
				ReadyStateChanged?.Invoke(this, e); UpdateDebugInfo();
			};

			if (UpdateUIHandler == null) UpdateUIHandler = (s, e) =>
			{
				UpdateUI?.Invoke(this, e); UpdateDebugInfo();
			};

			if (HtmlKeyPressHandler == null) HtmlKeyPressHandler = (s, e) =>
			{
				HtmlKeyPress?.Invoke(this, e); UpdateDebugInfo();
			};

			if (HtmlEventHandler == null) HtmlEventHandler = (s, e) =>
			{
				HtmlEvent?.Invoke(this, e); UpdateDebugInfo();
			};

			if (BeforeNavigateHandler == null) BeforeNavigateHandler = (s, e) =>
			{
				BeforeNavigate?.Invoke(this, e); UpdateDebugInfo();
			};

			if (BeforeShortcutHandler == null) BeforeShortcutHandler = (s, e) =>
			{
				BeforeShortcut?.Invoke(s, e); UpdateDebugInfo();
			};

			if (BeforePasteHandler == null) BeforePasteHandler = (s, e) =>
			{
				BeforePaste?.Invoke(this, e); UpdateDebugInfo();
			};

			if (ContentChangedHandler == null) ContentChangedHandler = (s, e) =>
			{
				ContentChanged?.Invoke(this, e); UpdateDebugInfo();
			};

			m_eventMapper.Navigate += this.NavigateHandler;
			m_eventMapper.ReadyStateChanged += this.ReadyStateChangedHandler;
			m_eventMapper.UpdateUI += this.UpdateUIHandler;
			m_eventMapper.HtmlKeyPress += this.HtmlKeyPressHandler;
			m_eventMapper.HtmlEvent += this.HtmlEventHandler;
			m_eventMapper.BeforeNavigate += this.BeforeNavigateHandler;
			m_eventMapper.BeforeShortcut += this.BeforeShortcutHandler;
			m_eventMapper.BeforePaste += this.BeforePasteHandler;
			m_eventMapper.ContentChanged += this.ContentChangedHandler;
		}

		/// <summary>Called when the document navigates</summary>
		protected void UnHookEventNorifications()
		{
			m_eventMapper.Navigate -= this.NavigateHandler;
			m_eventMapper.ReadyStateChanged -= this.ReadyStateChangedHandler;
			m_eventMapper.UpdateUI -= this.UpdateUIHandler;
			m_eventMapper.HtmlKeyPress -= this.HtmlKeyPressHandler;
			m_eventMapper.HtmlEvent -= this.HtmlEventHandler;
			m_eventMapper.BeforeNavigate -= this.BeforeNavigateHandler;
			m_eventMapper.BeforeShortcut -= this.BeforeShortcutHandler;
			m_eventMapper.BeforePaste -= this.BeforePasteHandler;
			m_eventMapper.ContentChanged -= this.ContentChangedHandler;
		}

		/// <summary>keyboard focus</summary>
		protected override void OnEnter(EventArgs e)
		{
			// On .NET the base class handles enter. Otherwise the browser is activated directly
			// and the base is not called.
			if (Xpcom.IsDotNet)
			{
				base.OnEnter(e);
				return;
			}

			if (WebBrowserFocus != null)
			{
				WebBrowserFocus.Activate();
			}
		}

		/// <summary>OnLeave</summary>
		protected override void OnLeave(EventArgs e)
		{
			if (Xpcom.IsDotNet)
			{
				base.OnLeave(e);
				return;
			}

			if (WebBrowserFocus != null)
			{
				WebBrowserFocus.Deactivate();
			}
		}

		/// <summary>got focus</summary>
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			if (Xpcom.IsDotNet)
			{
				return;
			}

			if (WebBrowserFocus != null)
			{
				WebBrowserFocus.Activate();
			}

			Linux_EnsureFormIsActive();
		}

		public override bool Focused
		{
			get
			{
				// Focus inside the control, such as on a child window, counts as focused too.
				return base.Focused || ContainsFocus;
			}
		}

		/// <summary>Called when the document is deemed to be ready for loading</summary>
		public void ChangeReadyStateToCompleteState()
		{
			// LoadDocument clears m_documentReady, so this runs once per loaded document.
			if (m_documentReady)
			{
				return; // can only do this once
			}
			m_documentReady = true;
			// Clearing the memoized adaptor makes HtmlDocument2 build a new one for the new
			// document.
			m_document = null;

			// Only hook up event notifications after the first document has been loaded
			HookupEventNotifications();

			if (ReadyStateChanged != null)
			{
				ReadyStateChanged(this, new ReadyStateChangedEventArgs("complete"));
			}
		}

		/// <summary>Fire HandleCreated event when window is Created</summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			// base.OnHandleCreated runs only for the first handle. Later handle creations only try
			// to load the stored document.
			if (!_handleCreated)
			{
				base.OnHandleCreated(e);
				_handleCreated = true;
			}
			// Nothing is loaded until LoadDocument has supplied a document.
			if (string.IsNullOrEmpty(m_documentVal))
			{
				return;
			}

			LoadInitialDocument();
		}

		/// <summary>Called when loading the document.</summary>
		protected void LoadInitialDocument()
		{
			// LoadDocument resets this guard, so each supplied document loads once.
			if (m_initialDocumentLoaded)
			{
				return;
			}
			m_initialDocumentLoaded = true;

			if (ReadyStateChanged != null)
			{
				ReadyStateChanged(this, new ReadyStateChangedEventArgs("loading"));
			}

			// A temp file that is still present means the previous load has not yet passed
			// HandleApplicationIdle. That load is stopped, its idle polling is removed, and its
			// file is kept for deletion on dispose.
			if (File.Exists(m_tempFile))
			{
				// This stops the document being loaded twice, a minor annoyance.
				this.Stop();
				Application.Idle -= HandleApplicationIdle;
				_tempFilesToDeletedOnDispose.Add(m_tempFile);
				m_tempFile = string.Empty;
			}
			// HandleApplicationIdle polls on every idle until the new document is ready, and then
			// removes itself.
			Application.Idle += HandleApplicationIdle;
			//to avoid WebBrowserEx1.html : 437, Access to html documents is denied.
			m_tempFile = string.Format("{0}{1}synozoTemp{2}.html", Path.GetTempPath(), Path.DirectorySeparatorChar, DateTime.Now.Ticks);
			// The name includes the current tick count, so each load writes a new file rather than
			// overwriting one the browser may still hold.
			using (StreamWriter writer = new StreamWriter(m_tempFile, false, Encoding.UTF8))
			{
				writer.Write(m_documentVal);
				writer.Close();
			}

			m_loadEventHandled = false;
			// Each handler is made only once and kept across loads, so the -= in
			// HandleApplicationIdle removes exactly the instance added here.
			if (LoadHandler == null) LoadHandler = (s, e) =>
			{
				m_loadEventHandled = true;
			};

			if (NavigatingHandler == null) NavigatingHandler = (s, e) =>
			{
				if (ReadyStateChanged != null)
				{
					ReadyStateChanged(this, new ReadyStateChangedEventArgs("loading"));
				}
			};

			if (NavigatedHandler == null) NavigatedHandler = (s, e) =>
			{
				if (ReadyStateChanged != null)
				{
					ReadyStateChanged(this, new ReadyStateChangedEventArgs("interactive"));
				}
			};
			Load -= LoadHandler;
			Navigating -= NavigatingHandler;
			Navigated -= NavigatedHandler;
			Load += LoadHandler;
			Navigating += NavigatingHandler;
			Navigated += NavigatedHandler;
			// The document is loaded from a file rather than about:blank so that scripts in it can
			// run.
			base.Navigate(m_tempFile);
		}

		/// <summary>
		/// Delete the temporary file - but only after a set number
		/// of temp files have been created. If we delete them immediately
		/// we hit a problem in GeckoFX with deleting a temp file too soon. On the other
		/// hand if we don't delete the temp file then cleanup might not happen
		/// for a long time. So, once more than 10 files are recorded, the
		/// 6 oldest ones are deleted.
		/// </summary>
		private void DeleteTempFileLater()
		{
			// "There's a problem with deleting a temp file too soon with GeckoFX.
			// However, it is reasonable to delete the
			// file after some time, in order to not leave lots of rubbish"

			if (_tempFilesToDeletedOnDispose.Count > 10)
			{
				// This runs only once more than ten files are listed, and it removes the six
				// oldest, at indices 5 down to 0. Going downwards keeps the lower indices in place
				// while RemoveAt shifts the list. With eleven entries, five remain, and the
				// current file makes six.
				for (int i = 5; i >= 0; i--)
				{
					string file = _tempFilesToDeletedOnDispose[i];
					if (File.Exists(file))
					{
						File.Delete(file);
					}

					_tempFilesToDeletedOnDispose.RemoveAt(i);
				}
			}
			// The file of the load that just completed is only listed here. It is deleted by a
			// later call or on dispose.
			_tempFilesToDeletedOnDispose.Add(m_tempFile);
			m_tempFile = string.Empty;
		}

		public class ContentReadyEventArgs : EventArgs
		{
			public bool ContentReady { get; set; }
		}

		public event EventHandler<ContentReadyEventArgs> CheckContentLoaded;

		protected void HandleApplicationIdle(object sender, EventArgs e)
		{

			// Each early return leaves this handler subscribed, so the checks are repeated on the
			// next idle until the document is ready.
			if (WebBrowserFocus == null)
			{
				return;
			}

			if (_docShell == null)
			{
				// The docshell is queried once and cached for later idles.
				_docShell = Xpcom.QueryInterface<nsIDocShell>(WebBrowserFocus);
			}

			if (_docShell == null)
			{
				return;
			}

			// Non-zero busy flags mean the docshell is still loading.
			if (_docShell.GetBusyFlagsAttribute() != 0)
			{
				return;
			}

			GeckoDocument geckoDoc;
			try
			{
				// Reading the document while it loads can throw a COMException, which is treated
				// as not ready yet.
				geckoDoc = base.Document;
			}
			catch (COMException)
			{
				return;
			}

			if (geckoDoc == null || geckoDoc.Body == null)
			{
				return;
			}

			// With no subscribers, the content counts as ready. A subscriber can hold completion
			// back by leaving ContentReady false.
			EventHandler<ContentReadyEventArgs> contentReadyEvent = CheckContentLoaded;
			if (contentReadyEvent != null)
			{
				var args = new ContentReadyEventArgs();
				contentReadyEvent(this, args);
				if (!args.ContentReady)
				{
					return;
				}
			}


			// Unsubscribing here means the rest of this method runs once per load.
			DeleteTempFileLater();
			Application.Idle -= HandleApplicationIdle;
			Load -= LoadHandler;
			Navigating -= NavigatingHandler;
			Navigated -= NavigatedHandler;

			// set the body element content editable
			if (geckoDoc.Body.GetAttribute("contentEditable") != "false")
			{
				geckoDoc.Body.SetAttribute("contentEditable", (IsDesignMode) ? "true" : "false");
			}

			// setting ondragstart to return false prevents dragging of the body out of the browser control.
			geckoDoc.Body.SetAttribute("ondragstart", "return false;");

			var htmlDoc = ((nsIDOMHTMLDocument)geckoDoc.DomObject);
			try
			{
				// Table editing and object resizing are switched off only when the body is
				// editable. A COMException from either command is ignored.
				if (geckoDoc.Body.GetAttribute("contentEditable") == "true")
				{
					htmlDoc.ExecCommand(new nsAString("enableInLineTableEditing"), false, new nsAString("false"));
					htmlDoc.ExecCommand(new nsAString("enableObjectResizing"), false, new nsAString("false"));
				}
			}
			catch (COMException)
			{
			}

			// This raises the "complete" ready state and hooks up event forwarding. Handlers of
			// that event may dispose this control.
			ChangeReadyStateToCompleteState();

			// Check for disposed as something during ChangeReadyStateToCompleteState
			// may have destroyed the window.
			if (IsDisposed)
			{
				return;
			}

			if (WhiteSpacePreWrap)
			{
				// The style is applied after the complete state is raised, so ready-state handlers
				// see the body without it.
				geckoDoc.Body.Style.SetPropertyValue("white-space", "pre-wrap");
			}

			AttachChangeMonitor();
			AttachSelectionListener();

			// The counter is static, so window names stay distinct across all editors in the
			// process.
			Window.Name = string.Format("FirefoxHtmlEditor Window {0}", ++_windowCounter);
		}
		#region IHtmlEditorAdaptorEvents implementation

		/// <summary>Called when navigation happens in a <c>WebBrowser</c></summary>
		public event HtmlNavigateEventHandler Navigate;

		/// <summary>Called when <c>readyState</c> property of the document changes</summary>
		public event ReadyStateChangedHandler ReadyStateChanged;

		/// <summary>Called after any Keystroke event</summary>
		public event UpdateUIHandler UpdateUI;

		/// <summary>Called when a keystroke happens in a document</summary>
		public event HtmlKeyPressHandler HtmlKeyPress;

		/// <summary>As catch-all for any events that we are not handling in particular</summary>
		public event HtmlEventHandler HtmlEvent;

		/// <summary>Called before navigate takes place (can be used for cancelling navigate </summary>
		public event BeforeNavigateEventHandler BeforeNavigate;

		/// <summary>Called whenever keystroke happens</summary>
		public event BeforeShortcutEventHandler BeforeShortcut;

		/// <summary>Called before any Paste operation takes place</summary>
		public event BeforePasteHandler BeforePaste;

		/// <summary>
		/// Called when the document content changes
		/// </summary>
		public event EventHandler ContentChanged;

		/// <summary>Called to get DropType</summary>
		public event DragDropStartedHandler DragDropStarted;

		/// <summary>Called when an object is dragged in</summary>
		public event DragEnteredHandler DragEntered;

		/// <summary>Called to get the Drop Type</summary>
		public event GetDropTypeHandler GetDropType;

		/// <summary>Called when an object is dragged out</summary>
		public event DragLeavedHandler DragLeaved;

		/// <summary>Begins updating a selection</summary>
		public void BeginUpdateSelection()
		{
			SelectionUpdaterManager.BeginUpdateSelection();
		}

		/// <summary>begin updating a selection</summary>
		public void EndUpdateSelection()
		{
			SelectionUpdaterManager.EndUpdateSelection();
			IHTMLSelectionObject selection = HtmlDocument2.GetSelection();
			HtmlRangeObjectAdaptor range = (HtmlRangeObjectAdaptor)selection.createRange();
			if (range != null)
			{
				range.ScrollIntoView();
			}
		}

		/// <summary>Register IHTMLEditDesigner - to be called by the EditorHab</summary>
		public void SetEditDesigner(IHTMLEditDesigner designer)
		{
			m_eventMapper.SetEditDesigner(designer);
		}

		/// <summary>Gets a value indicating whether design mode or browsing mode.</summary>
		public bool IsDesignMode { get; set; }

		/// <summary>Gets or sets a value indicating whether the browser may be activated</summary>
		public bool IsActivationEnabled { get; set; }

		/// <summary>Gets or sets a value indicating whether the document needs activation</summary>
		public bool NeedsActivation { get; set; }

		/// <summary>Gets or sets the change cookie</summary>
		public uint ChangeCookie { get; set; }

		/// <summary>Gets or sets a value indicating whether context menu is enabled or not</summary>
		public bool IsContextMenuEnabled { get; set; }

		/// <summary>Hit enter creates a div (new paragraph)</summary>
		public bool IsDivOnEnter { get; set; }

		/// <summary>Gets or sets the current element</summary>
		public IHTMLElement CurrentElement { get; set; }

		/// <summary>Gets or sets application registry path (HKLM/HKCU + option key path)</summary>
		public string OptionKeyPath { get; set; }

		/// <summary>Gets or sets a value indicating whether links clicked in a browser are to be opened in a new window</summary>
		public bool OpenLinksInNewWindow { get; set; }

		/// <summary>Returns or sets true if Enter key get passed to a browser - presumably we set this to true to get a new paragraph</summary>
		public bool AcceptsReturn { get; set; }

		/// <summary>Loads document into the browser</summary>
		public void LoadDocument(string documentVal)
		{
			// Resetting these flags lets the next load and the next idle completion run again.
			// Forwarding stays unhooked until the new document reaches complete.
			m_documentVal = documentVal;
			m_initialDocumentLoaded = false;
			m_documentReady = false;
			UnHookEventNorifications();
			m_eventMapper.ClearEditDesigners();
			// Without a handle, OnHandleCreated loads the stored document once the handle exists.
			if (IsHandleCreated)
			{
				LoadInitialDocument();
			}
		}
		#endregion
		#region IHtmlEditorAdaptor impl
		/// <summary>Return true if Firefox</summary>
		public bool IsFirefox { get { return true; } }
		#endregion

		// IHtmlEditorAdaptor

		/// <summary>Gets HTML Document - Immplement for now as GetHtmlDocument</summary>
		public IHTMLDocument2 HtmlDocument2
		{
			get
			{
				if (IsDisposed)
				{
					return null;
				}

				// Need to be sure we are on the Main UI thread. If not then this call
				// is likely coming from the Mono GeckoFx garbage collection thread.
				// Cannot create any Gecko objects because of potential race
				// conditions. As this call is coming from garbage collection we can
				// simply return.
				if (!ProgressUtils.OnMainUiThread)
				{
					return null;
				}

				if (base.Document == null)
				{
					return null;
				}

				// The adaptor is memoized until a completed load clears it.
				if (m_document != null)
				{
					return m_document;
				}

				m_document = new HtmlDocumentAdaptor(this);
				return m_document;
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		/// <summary>Not supported by the Firefox adaptor</summary>
		HTMLDocument IHtmlEditorAdaptor.Document
		{
			get { throw new NotImplementedException(); }
		}

		/// <summary>Activates or does something</summary>
		public bool ActivateDocument()
		{
			if (!IsActivationEnabled)
			{
				return false;
			}

			WebBrowserFocus.Activate();
			Linux_EnsureFormIsActive();
			return true;
		}

		/// <summary>Cut</summary>
		public bool Cut()
		{
			return CopyPasteBehaviour.Cut();
		}

		/// <summary>Copy</summary>
		public bool Copy()
		{
			return CopyPasteBehaviour.Copy();
		}

		/// <summary>Paste</summary>
		public bool Paste()
		{
			return CopyPasteBehaviour.Paste();
		}

		/// <summary>Delete Selection</summary>
		public void DeleteSelection()
		{
			CopyPasteBehaviour.DeleteSelection();
		}

		/// <summary>Gets html document source</summary>
		public string GetDocumentSource()
		{
			// Check in temporal copy
			string documentSource = m_documentVal;
			if (string.IsNullOrEmpty(documentSource))
			{
				// The result is always terminated by a NUL character. With no document supplied,
				// an empty HTML document is returned.
				return "<HTML></HTML>\0";
			}

			// OK. Let's work out the current document by asking the browser
			GeckoWebBrowser browser = this;
			// This falls back to the supplied source when the DOM has no html element yet.
			if (browser.Document != null
				&& browser.Document.Body != null
				&& browser.Document.Body.Parent != null)
			{
				documentSource = browser.Document.Body.Parent.OuterHtml;
			}

			return documentSource + "\0";
		}

		/// <summary>Returns default compose settings</summary>
		public ComposeSettings DefaultComposeSettings { get; protected set; }

		/// <summary>Get default encoding type of the preamble</summary>
		public EncodingType DefaultPreamble { get; set; }

		/// <summary>Gets or sets the document encoding</summary>
		public EncodingType DocumentEncoding { get; set; }

		public HorizontalAlignment SelectionAlignment { get; set; }

		public System.Drawing.Color SelectionBackColor { get; set; }

		public bool SelectionBullets { get; set; }

		public Font SelectionFont
		{
			get
			{
				if (Window == null)
				{
					return null;
				}
				if (Window.Selection == null)
				{
					return null;
				}
				if (Window.Selection.AnchorNode == null)
				{
					return null;
				}

				IHTMLSelectionObject selection = HtmlDocument2.GetSelection();
				if (selection == null)
				{
					return null;
				}

				IHTMLTxtRange range = (IHTMLTxtRange)selection.createRange();
				// The nearest strong or em ancestor decides the style, so text inside both gets
				// only the inner one. No such ancestor returns null, and the default case cannot
				// be reached because only these two tags are searched for.
				IHTMLElement element = GetElementAncestorOfTextRange(range, "strong", "em");
				if (element == null)
				{
					return null;
				}

				FontStyle fontStyle;
				switch (element.tagName.ToLowerInvariant())
				{
					case "strong":
						fontStyle = FontStyle.Bold;
						break;
					case "em":
						fontStyle = FontStyle.Italic;
						break;
					default:
						throw new NotImplementedException();
				}

				return new Font(this.Font, fontStyle);
			}

			set { }
		}

		public System.Drawing.Color SelectionForeColor { get; set; }

		public bool SelectionNumbering { get; set; }

		/// <summary>Print HTML</summary>
		public void Print(bool bPreview)
		{
			if (bPreview)
			{
				// With preview requested, the error is traced and the document is printed
				// directly.
				Trace.TraceError("Print preview is not yet implemented in Firefox Adaptor.");
			}

			// Print the document in a separate browser instance
			string htmlDoc = base.Document.Body.Parent.OuterHtml;

			if (_cachedPrintWindow != null
				&& !_cachedPrintWindow.IsDisposed)
			{
				_cachedPrintWindow.Dispose();
			}

			// Printing uses a separate editor with the same options. It is kept in
			// _cachedPrintWindow until the next print or disposal, because loading and printing
			// complete later.
			_cachedPrintWindow = new FirefoxHtmlEditor(m_adaptorOptions);

			_cachedPrintWindow.ReadyStateChanged += delegate(object sender, ReadyStateChangedEventArgs a)
				{
					// The load raises the loading and interactive states before complete, and only
					// complete prints.
					if (a.ReadyState != "complete")
					{
						return;
					}

					nsIWebBrowserPrint print =
						Xpcom.QueryInterface<nsIWebBrowserPrint>(_cachedPrintWindow.Window.DomWindow.GetContentAttribute());
					var printSettingsSvc =
						Xpcom.GetService<nsIPrintSettingsService>("@mozilla.org/gfx/printsettings-service;1");
					nsIPrintSettings printSettings = printSettingsSvc.GetGlobalPrintSettingsAttribute();

					try
					{
						print.Print(printSettings, null);
					}
					catch { } //supress dialog boxes - otherwise, it gets queued for later
					Marshal.ReleaseComObject(printSettingsSvc);
				};
			// The document is stored first. CreateControl then creates the handle, which starts
			// the load in OnHandleCreated.
			_cachedPrintWindow.LoadDocument(htmlDoc);

			_cachedPrintWindow.CreateControl();
		}

		/// <summary>
		/// Get the screen location of the current selection - or an empty point if
		/// there is no selection in the document.
		/// </summary>
		public Point SelectionScreenLocation
		{
			get
			{
				if (Window.Selection.RangeCount == 0)
				{
					return Point.Empty;
				}

				GeckoRange selRange = Window.Selection.GetRangeAt(0);

				// The bounding rectangle is taken as relative to this control's client area. Only
				// the first range counts.
				return PointToScreen(selRange.BoundingClientRect.Location);
			}
		}

		public bool AcceptsTab { get; set; }

		public IDocHTML DocumentHTML
		{
			// This is created on first use and kept for the lifetime of the editor.
			get { return m_docHtml ?? (m_docHtml = new DocHTMLAdaptor(this)); }
		}

		/// <summary>
		/// Find the closest ancestor element of the text range
		/// which has the specified tag name (which is presumed lowercase).
		/// </summary>
		/// <param name="tr">Text range to scan through.</param>
		/// <param name="elementTags">Tags </param>
		/// <returns>Null if not found.</returns>
		protected IHTMLElement GetElementAncestorOfTextRange(IHTMLTxtRange tr, params string[] elementTags)
		{
			// The search starts with the range's own parent element and compares tag names
			// case-insensitively.
			IHTMLElement element = tr.parentElement();
			while (element != null)
			{
				if (elementTags.Any(elementTag =>
					element.tagName.ToLowerInvariant() == elementTag.ToLowerInvariant()))
				{
					return element;
				}

				element = element.parentElement;
			}

			return null;
		}

		/// <summary>
		/// Set the format of the current selection based on a containing tag.
		/// </summary>
		protected bool SetSelectionFormat(string formatTag)
		{
			// Only strong and em are supported. Any other tag throws before the selection is
			// looked at.
			if (formatTag.ToLowerInvariant() != "strong"
				&& formatTag.ToLowerInvariant() != "em")
			{
				throw new NotImplementedException(formatTag);
			}

			if (Window == null)
			{
				return false;
			}

			if (Window.Selection == null)
			{
				return false;
			}
			if (Window.Selection.AnchorNode == null)
			{
				return false;
			}

			IHTMLSelectionObject selection = HtmlDocument2.GetSelection();
			if (selection == null)
			{
				return false;
			}

			IHTMLTxtRange range = (IHTMLTxtRange)selection.createRange();
			// An empty selection leaves the document unchanged and returns false.
			if (string.IsNullOrEmpty(range.text))
			{
				return false;
			}

			IHTMLElement element = GetElementAncestorOfTextRange(range, formatTag);
			if (element == null)
			{
				// The new implementation takes OLE ranges and breaks them up into sibling
				// text nodes so we have a very simple behaviour. If element is null then
				// we find the range, check the formatting is editable and if it is we
				// just add the formatting.

				int startOffset = -range.moveStart("character", int.MinValue);
				// Moving the end by int.MinValue collapses it to the document start and returns a
				// negative count. Negating that count gives the end's character offset, as
				// startOffset does for the start. A selection over characters 12 to 17 gives
				// startOffset 12 and endOffset 17.
				int endOffset = -range.moveEnd("character", int.MinValue);
				// The range is now collapsed at the document start. Moving it by startOffset and
				// then extending the end by endOffset - startOffset rebuilds the same selection,
				// here 12 to 17.
				range.move("character", startOffset);
				range.moveEnd("character", endOffset - startOffset);
				// Formatting is added only when the nodes on both sides of the range are editable.
				if (!IsNodeEditable(((HtmlRangeObjectAdaptor)range).GetStartPointer().LeftNode))
				{
					return false;
				}
				if (!IsNodeEditable(((HtmlRangeObjectAdaptor)range).GetEndPointer().RightNode))
				{
					return false;
				}
				// The selected text is replaced by the same text wrapped in the tag. The tags add
				// elements but no characters, so the offsets saved above still cover the same text
				// afterwards.
				range.pasteHTML(string.Format("<{1}>{0}</{1}>", System.Net.WebUtility.HtmlEncode(range.text), formatTag));
				// Need to restore highlighting
				range.moveStart("character", int.MinValue);
				range.move("character", startOffset);
				range.moveEnd("character", endOffset - startOffset);
				range.select();
				return true;
			}

			// Here the selection is already inside a formatTag element, so the format is removed
			// from the selected part. The element is replaced by its text split into before,
			// highlight and after, and only before and after are wrapped again. For
			// <strong>abcdef</strong> starting at offset 10 with a selection from 12 to 14,
			// relStart is 2 and relEnd is 4, and the replacement is
			// <strong>ab</strong>cd<strong>ef</strong>.
			GeckoHtmlElement htmlElement = ((HTMLElementAdaptor)element).m_wrappedElement;
			int h1Offset = htmlElement.GetStartOffset();
			int rangeStart = ((HtmlRangeObjectAdaptor)range).Offset;
			int rangeEnd = rangeStart + ((HtmlRangeObjectAdaptor)range).Length;
			int relStart = rangeStart - h1Offset;
			int relEnd = rangeEnd - h1Offset;
			// TextContent holds no child elements, so the replacement is built from the element's
			// text only.
			string text = htmlElement.TextContent;
			string before = text.Substring(0, relStart);
			string highlight = text.Substring(relStart, relEnd - relStart);
			string after = text.Substring(relEnd);

			string replacementText = $"{WrapWithFormatTag(formatTag, before)}{System.Net.WebUtility.HtmlEncode(highlight)}{WrapWithFormatTag(formatTag, after)}";

			// The replacement is inserted before the element is removed, because afterend needs
			// the element to still be in the tree.
			htmlElement.InsertAdjacentHTML("afterend", replacementText);
			htmlElement.ParentElement.RemoveChild(htmlElement);

			// Need to restore highlighting
			var gRange = this.CreateRange(rangeStart, rangeEnd - rangeStart);
			var selection1 = Window.Selection;
			selection1.RemoveAllRanges();
			selection1.AddRange(gRange);
			return true;
		}

		private string WrapWithFormatTag(string formatTag, string text)
		{
			// This is easier than checking in callers.
			if (string.IsNullOrEmpty(text))
			{
				return string.Empty;
			}

			return $"<{formatTag}>{System.Net.WebUtility.HtmlEncode(text)}</{formatTag}>";
		}

		/// <summary>
		/// Handle the case where we have an AnchorNode but have to work with
		/// ContentEditable inheritance e.g. we use ContantEditable = false
		/// to prevent editing attribute names inside the editor etc.
		/// </summary>
		protected internal bool IsNodeEditable(GeckoNode startNode)
		{
			if (startNode == null)
			{
				return false;
			}

			GeckoHtmlElement element;
			// Text and other non-element nodes are judged by their parent element.
			if (startNode is GeckoHtmlElement)
			{
				element = (GeckoHtmlElement)startNode;
			}
			else
			{
				element = startNode.ParentElement;
			}

			GeckoHtmlElement parent = element.GetFirstContentEditableElement();

			// Without such an element, the node is treated as not editable.
			if (parent == null)
			{
				return false;
			}

			return parent.ContentEditable != "false";
		}

		/// <summary>
		/// Set the style for the current selection to bold
		/// </summary>
		public bool SetSelectionBold()
		{
			return SetSelectionFormat("strong");
		}

		/// <summary>
		/// Set the style for the current selection to italic
		/// </summary>
		public bool SetSelectionItalic()
		{
			return SetSelectionFormat("em");
		}

		/// <summary>
		/// Should set to default font
		/// </summary>
		public bool SetDefaultFont()
		{
			// This is not the way it seems to be used. This is a Webkit function that
			// we aren't even using internally apparently. For Firefox we need something quite different, so there is
			// some question if we can even implement this.
			return false;
		}

		/// <summary>Called when an object is dragged in</summary>
		public DragDropEffects OnDragEntered(DataObject dataObject, Point screenPoint)
		{
			if (DragEntered == null)
			{
				return DragDropEffects.None;
			}

			return DragEntered(dataObject, screenPoint);
		}

		/// <summary>Called to get Drop Type Handler</summary>
		public DragDropEffects OnGetDropType(DataObject dataObject, Point screenPoint)
		{
			if (GetDropType == null)
			{
				return DragDropEffects.None;
			}

			return GetDropType(dataObject, screenPoint);
		}

		/// <summary>Called when a drag is started</summary>
		public bool OnDragStarted()
		{
			// Without a subscriber, no drag is started.
			return DragDropStarted != null && DragDropStarted();
		}

		/// <summary>Called when an object is dragged out</summary>
		public void OnDragLeave()
		{
			if (DragLeaved != null)
			{
				DragLeaved();
			}
		}

		/// <summary>Sets up WndProc Hook to intercept focus events and the like - which we don't seem to need</summary>
		public void SetupWndProc()
		{
		}

		/// <summary>Reverses whatever SetupWndProc does</summary>
		public void ReleaseWndProc()
		{
		}

		/// <summary>Clean up Browser like crazy - not quite sure why we need this (called form the HTML Editor Hab and by HTML editor - whether we call Dispose makes no difference apparently</summary>
		public void Uninitialize()
		{
			Dispose(true);
		}

		public void InvokeUpdateUI(IHTMLElement eventElement)
		{
			throw new NotImplementedException();
		}

		public virtual void OnBeforePaste(BeforePasteArgs e)
		{
			throw new NotImplementedException();
		}

		public virtual void OnBeforeNavigate(BeforeNavigateEventArgs e)
		{
			throw new NotImplementedException();
		}

		public void ReadyStateChangeActions(IHTMLEventObj o)
		{
			throw new NotImplementedException();
		}

		public void InvokeHtmlKeyPress(ref IHTMLEventObj eobj)
		{
			throw new NotImplementedException();
		}

		/// <summary>Called when the document Has changed - called by main HTML editor code when the Doc Notify events are fired</summary>
		public void InvokeContentChanged()
		{
			if (ContentChanged != null)
			{
				ContentChanged(this, new EventArgs());
			}
		}

		/// <summary>Loads the specified URL.</summary>
		public void LoadUrl(string url)
		{
			base.Navigate(url);
		}

		public bool IsScrollBarShown { get; set; }

		public string ReadyState
		{
			get
			{
				return m_readyState;
			}
		}

		public bool IsAutoCompleteEnabled { get; set; }

		public bool IsActiveContentEnabled { get; set; }

		/// <summary>
		/// This is false while disposed or when called off the UI thread, because HtmlDocument2
		/// returns null then.
		/// </summary>
		public bool IsDocumentLoaded { get { return HtmlDocument2 != null; } }

		public Control Control { get { return this; } }

		public void Perform(Action action)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Disable TableResize when we are showing the normal user interface.
		/// </summary>
		public void DisableTableResize()
		{
			GeckoDocument geckoDoc;
			try
			{
				geckoDoc = base.Document;
			}
			catch (COMException)
			{
				return;
			}

			if (geckoDoc == null || geckoDoc.Body == null)
			{
				return;
			}
			DisableInlineEditing_ErrorMasked(geckoDoc);
		}

		/// <summary>
		/// DebuggerNonUserCode keeps the debugger from stopping on the expected exception. Only
		/// that one error code is swallowed, and any other COMException is rethrown.
		/// </summary>
		[DebuggerNonUserCode]
		private static void DisableInlineEditing_ErrorMasked(GeckoDocument geckoDoc)
		{
			try
			{
				var htmlDoc = ((nsIDOMHTMLDocument)geckoDoc.DomObject);
				htmlDoc.ExecCommand(new nsAString("enableInLineTableEditing"), false, new nsAString("false"));
				htmlDoc.ExecCommand(new nsAString("enableObjectResizing"), false, new nsAString("false"));
			}
			catch (COMException e)
			{
				// We get a COMException on aboutblank after ChangeReadyStateToRealState is called.
				// Errorcode = -2147467259 document.execCommand" threw an exception
				if (e.ErrorCode != -2147467259)
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Invoke an HTMLEvent where you only need to specify the type of event e.g. drag
		/// </summary>
		/// <param name="type"></param>
		internal void InvokeHtmlEvent(string type)
		{
			m_eventMapper.InvokeHtmlEvent(new AdaptorHTMLEventObj() {EventType = type});
		}

		private static Form _lastActiveMdiWindow;
		private bool _inEnsureFormIsActive;

		/// <summary>
		/// When the WinFormsHost changes tabs on Linux, that new tab page can have focus, and
		/// yet, the control won't know it has focus.  On Windows, it WndProc gets called to
		/// tell it whether the form is deactivated or activated.
		///
		/// On Linux, none of these Winform/Gtk interactions occur when the Gtk widget gains
		/// or loses focus, so we need to manually intervene to handle the case that the form had
		/// deactivated yet does not reactive when the control gets focus later.  Enforcing that
		/// activation won't hurt anything because we only explicitly setup focus if there's an
		/// active parent form already.
		///
		/// This has to be done later because if you try to set focus within the nested Idle loops
		/// during SetControl, that work can end up being lost and whatever focus we set will be
		/// clobbered when it all unwinds.
		///
		/// Have to be careful about attempting to call this though because each call still has a
		/// side effect of setting X11 input focus which can lead to window manager burps.
		/// </summary>
		internal void Linux_EnsureFormIsActive()
		{
			if (!Xpcom.IsLinux)
			{
				return;
			}
			if (!IsActivationEnabled)
			{
				// literally don't try to activate if we're not supposed to ... otherwise, there are code paths that
				// will activate you against your will
				return;
			}
			Form parentForm = this.FindForm();
			if (parentForm == null)
			{
				if (Parent == null || !Parent.IsHandleCreated)
				{
					// May be in the context of destroying the control when changing tabs, but before
					// that completes, the WinformsHost can attempt to set focus to the browser control.
					// If this happens, we need to avoid activating parent forms and other widenings
					// of focus, but setting focus can still be useful at least during loading.
					return;
				}

				// With no form, focus is set but no form is activated.
				SetWinformFocus();

				// Only want to request this initially as requesting X11 input focus can cause the parent
				// forms to reactivate themselves even though they've been deactivated by winforms.
				SetX11InputFocus();
				return;
			}
			if (!parentForm.IsHandleCreated)
			{
				// May be destroying the control, and Linux tries to reactivate any deactivated forms.
				// Ignore that so that we don't needlessly reactivate parents.
				return;
			}
			// Activate and Focus below can raise focus messages that call back into this method,
			// and this flag stops that nesting.
			if (_inEnsureFormIsActive)
			{
				// A check to prevent static variable madness
				return;
			}
			_inEnsureFormIsActive = true;

			// Check whether forms need reactivation.
			bool activeFormActivated = Application.OpenForms[0].ActiveMdiChild == parentForm;
			bool isLastActiveForm = _lastActiveMdiWindow == parentForm;

			// Activation happens only for an MDI child, and only when it is not both the WinForms
			// active child and the last one activated here.
			if (!activeFormActivated || !isLastActiveForm)
			{
				// Only clobber the _lastActiveMdiWindow if we aren't attempting to activate a new one
				// besides the one that winforms thinks is active.  This mostly avoids the strange situation
				// where once we activate our last MdiChild, we'll never activate any other MdiChild again.
				if (parentForm.IsMdiChild)
				{
					_lastActiveMdiWindow = parentForm;
					parentForm.Activate();
				}
			}

			// However, if the form is not activated, even the requested one, there may be issues with focusing the browser.
			SetWinformFocus();

			// Only want to request this initially as requesting X11 input focus can cause the parent
			// forms to reactivate themselves even though they've been deactivated by winforms.
			SetX11InputFocus();
			_inEnsureFormIsActive = false;
		}

		private void SetX11InputFocus()
		{
			if (!Xpcom.IsLinux)
			{
				return;
			}

			// With CacheX11InputFocus true, the request is skipped when this control already holds
			// the recorded input focus. A null option never skips.
			if (m_adaptorOptions.CacheX11InputFocus == true
				&& GtkFocusFixerSingleton.Get().CurrentInputFocus == this)
			{
				return;
			}

			GtkFocusFixerSingleton.Get().RecordInputFocus(this);
		}

		private void SetWinformFocus()
		{
			if (!Xpcom.IsLinux)
			{
				return;
			}
			// Focused includes ContainsFocus, so focus held inside the control is not taken back.
			if (!Focused)
			{
				Focus();
			}
		}

		/// <summary>
		/// Intercept and handle mouse down events.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnDomMouseDown(GeckoDomMouseEventArgs e)
		{
			// A click on an image collapses the selection just after the node before the image and
			// cancels the default handling, so the image itself is not selected or dragged.
			if (e.Target is GeckoImageElement)
			{
				GeckoNode node = e.Target.GetDocumentOrderPreviousNode();
				GeckoDocument doc = base.Document;
				GeckoRange range = doc.CreateRange();
				range.SetStartAfter(node);
				range.SetEndAfter(node);
				GeckoSelection select = Window.Selection;
				select.RemoveAllRanges();
				select.AddRange(range);

				// Cancelling the default also cancels navigation for an image link, so
				// BeforeNavigate is raised here instead when simulation is enabled.
				if (e.Target.Parent is GeckoAnchorElement
					&& SimulateBeforeNaviage)
				{
					GeckoAnchorElement anchorElement = (GeckoAnchorElement)e.Target.Parent;
					m_eventMapper.InvokeBeforeNavigate(anchorElement.Href);
				}
				e.PreventDefault();
				e.StopPropagation();
			}

			if (Xpcom.IsLinux)
			{
				Linux_CheckForOpenMenus(e);
				Linux_EnsureFormIsActive();
			}

			// The base handler still runs for every click, image or not.
			base.OnDomMouseDown(e);
		}

		/// <summary>
		/// Notifies the current open menu when a new child control of the html display has
		/// received a mouse event.  This is necessary to detect clicking on a new control with
		/// an open menu because that child control gets the mouse event rather than us
		/// </summary>
		protected void Linux_CheckForOpenMenus(GeckoDomMouseEventArgs e)
		{
			if (!Xpcom.IsLinux)
			{
				return;
			}
			if (FindForm() != null)
			{
				// AdaptorBackReference must be a Control here.
				ContextMenuStrip contextMenuStrip = ((Control)AdaptorBackReference).ContextMenuStrip;
				if (contextMenuStrip != null)
				{
					var rectangle = new Rectangle(contextMenuStrip.Location, contextMenuStrip.Size);
					if (!rectangle.Contains(new Point(e.ClientX, e.ClientY)))
					{
						CloseOpenMenus();
					}
				}

				// If we're hosted by another form, we need to check windows that contain our form as well ...
				Form tForm = FindForm().ParentForm;
				if (tForm != null && tForm.MainMenuStrip != null)
				{
					MenuStrip mainMenu = FindForm().ParentForm.MainMenuStrip;
					// menu_selected is a non-public field read by reflection, which ties this to
					// the WinForms implementation in use. It only counts when no context menu is
					// set.
					FieldInfo fieldInfo =
						mainMenu.GetType().GetField("menu_selected", BindingFlags.Instance | BindingFlags.NonPublic);
					if (contextMenuStrip == null && (bool)fieldInfo.GetValue(mainMenu))
					{
						CloseOpenMenus();
					}
				}
			}
		}

		/// <summary>
		/// There doesn't appear to be an obvious API to tell the ToolStrip/Contextmenustrip to close if it has focus.
		/// We must therefore use reflection to do just that.  Other forms with an open menu will also be notified.
		/// </summary>
		public void CloseOpenMenus()
		{
			if (Xpcom.IsDotNet)
			{
				return;
			}
			// FireAppClicked is a non-public static ToolStripManager method, invoked as if the
			// application had been clicked so that open menus close.
			MethodInfo mi = typeof(ToolStripManager).GetMethod("FireAppClicked", BindingFlags.Static | BindingFlags.NonPublic);
			mi.Invoke(null, null);
		}

		/// <summary>
		/// This ends up being critical.  The calling application, if it's modal, will
		/// intercept keypresses as part of its modal handling.  We can post the keypress message here
		/// and allow it to percolate up the window handling chain until it gets processed.
		///
		/// Also intercept some Gecko key events
		/// </summary>
		/// <param name="args">Arguments from Gecko DomKeyPress</param>
		/// <param name="mode">Mode to control whether we grab the Windows key</param>
		public bool DoProcessCmdKey(GeckoDomKeyEventArgs args, GeckoKeyConverterMode mode)
		{
			var converter = new GeckoKeyConverter(Handle, mode, args);
			var m = converter.Message;
			var keyData = converter.Keys;

			// Find is checked first, so Ctrl+F opens the find dialog before any shortcut sees it.
			if (HandleFind(args))
			{
				return true;
			}

			if (Utilities.Platform.IsWindows)
			{
				// On Windows, shortcuts are processed at once and then the copy, paste and cut
				// keys. Nothing below runs on Windows.
				if (ProcessCmdKey(ref m, keyData))
				{
					return true;
				}

				if (HandleCopyPasteShortCutKeys(args))
				{
					return true;
				}

				return false;
			}

			// The return value is ignored, so Escape still goes on to the shortcut check.
			HandleEscape(args);

			// If we have some context menus and the user requests this one, process it some other time.
			// Exception to the rule is when WouldProcessCmdKey is false - validate that our parent process
			// would actually use this command first
			//
			// Note that we check IsValidShortcut because ToolStripMenuItem.SetShortcut() uses IsDefinedShortcut()
			// to determine if the shortcut is defined.  Simply checking IsDefinedShortcut() would always be true
			// if we passed Keys.None as the ShortcutKeys.
			if (ToolStripManager.IsValidShortcut(keyData) && ToolStripManager.IsShortcutDefined(keyData)
				&& WouldProcessCmdKey(m, keyData))
			{
				// The shortcut runs later on the UI thread while the key is reported as handled
				// now. The closure carries the captured message and keys.
				ProgressUtils.InvokeLaterOnUIThread(() =>
				{
					ProcessCmdKey(ref m, keyData);
				});
				return true;
			}

			return false;
		}

		public bool DoProcessKeyPreview(GeckoDomKeyEventArgs args, GeckoKeyConverterMode mode)
		{
			var converter = new GeckoKeyConverter(Handle, mode, args);
			var m = converter.Message;

			if (ProcessDialogChar((char)args.KeyChar))
			{
				return true;
			}

			if (ProcessKeyPreview(ref m))
			{
				return true;
			}

			return false;
		}

		protected override bool ProcessDialogChar(char charCode)
		{
			// Mnemonic characters are processed only while Alt alone is held.
			return ModifierKeys == Keys.Alt && base.ProcessDialogChar(charCode);
		}

		private bool HandleFind(GeckoDomKeyEventArgs args)
		{
			if (!EnableFindDialog)
			{
				return false;
			}

			if (args.CtrlKey)
			{
				// Both cases are tested because Shift or Caps Lock changes KeyChar.
				if (args.KeyChar == 'f' || args.KeyChar == 'F')
				{
					using (var _ = new nsAString(string.Empty))
					{
						if (Window != null && Window.DomWindow != null)
						{
							// An empty search string with the last argument true opens the find
							// dialog rather than searching.
							Window.DomWindow.Find(_, false, false, true, false, true, true);
						}
					}
					// The key counts as handled even when there is no window.
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Always handle Ctrl+C / Ctrl+V / Ctrl+X ourselves because the user should not be able to
		/// disable copy/paste in the Windows context menu, which means it has to be enabled for
		/// keypresses as well.
		/// </summary>
		/// <param name="args">Arguments from Gecko DomKeyPress</param>
		public bool HandleCopyPasteShortCutKeys(GeckoDomKeyEventArgs args)
		{
			if (args.CtrlKey)
			{
				if (args.KeyChar == 'c' || args.KeyChar == 'C')
				{
					Copy();
					return true;
				}
			}

			if (args.CtrlKey)
			{
				if (args.KeyChar == 'v' || args.KeyChar == 'V')
				{
					// Paste is deferred to a later turn on the UI thread, and ContentChanged
					// follows it. Cut raises ContentChanged at once, and copy never does.
					ProgressUtils.InvokeLaterOnUIThread(() =>
					{
						Paste();
						InvokeContentChanged();
					});
					return true;
				}
			}

			if (args.CtrlKey)
			{
				if (args.KeyChar == 'x' || args.KeyChar == 'X')
				{
					Cut();
					InvokeContentChanged();
					return true;
				}
			}

			return false;
		}

		private bool HandleEscape(GeckoDomKeyEventArgs args)
		{
			// Handle Escape
			if (args.KeyCode != (uint)Keys.Escape || args.KeyChar != 0)
			{
				return false;
			}

			// On Windows, DomKeyDown with Key Esc will bubble to the parent process, so we don't need to
			// notify menus of the escape key anywhere except here on Linux., however, we need to do it
			// before WouldProcessKeyCmd, so as to possibly clear the menu_selected variable.
			CloseOpenMenus();
			return true;
		}

		/// <summary>
		/// We want to test m.Msg to make sure a WM_CHAR event would normally be processed by the control
		/// first, which is also notably what winformshost.cpp does in GeckoPreview().
		/// </summary>
		private bool WouldProcessCmdKey(Message m, Keys keyData)
		{
			if (Xpcom.IsLinux)
			{
				// On Linux, the non-public static menu_items list is scanned for an enabled item
				// whose shortcut matches and whose top-level control is the form owning the
				// message window. Other platforms always pass.
				FieldInfo fieldInfo = typeof(ToolStripManager).GetField("menu_items", BindingFlags.Static | BindingFlags.NonPublic);
				List<ToolStripMenuItem> toolStripMenuItems = (List<ToolStripMenuItem>)fieldInfo.GetValue(null);

				MethodInfo getTopLevelControl = typeof(ToolStripMenuItem).GetMethod("GetTopLevelControl", BindingFlags.Instance | BindingFlags.NonPublic);
				Control control = Control.FromHandle(m.HWnd);
				Form form = control == null ? null : (Form)control.TopLevelControl;

				foreach (ToolStripMenuItem toolStripMenuItem in toolStripMenuItems)
				{
					if (toolStripMenuItem.Enabled)
					{
						if ((keyData == toolStripMenuItem.ShortcutKeys)
							&& (getTopLevelControl.Invoke(toolStripMenuItem, new object[] { }) == form))
						{
							return true;
						}
					}
				}

				return false;
			}
			return true;
		}

		private const int WM_SETFOCUS = 0x0007;

		//GeckoWebBrowser redefines WndProc and uses its returnvalue to set Handled.
		//If we don't call the base here, then clicking on the control gives focus to this
		//and then back again to the container.
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_SETFOCUS)
			{
				// WM_SETFOCUS activates the browser only when activation is enabled. On Linux, the
				// form is reactivated as well.
				if (IsActivationEnabled)
				{
					if (Xpcom.IsLinux)
					{
						// When the WinformsHost changes tabs on Linux, that new tab page can have focus, and
						// yet, the control won't know it has focus.

						// On Linux, none of these Winform/Gtk interactions occur when the Gtk widget gains
						// or loses focus, so we need to manually intervene to handle the case that the form had
						// deactivated yet does not reactive when the control gets focus later.  Enforcing that
						// activation won't hurt anything because we only explicitly setup focus if there's an
						// active parent form already.
						Linux_EnsureFormIsActive();
					}
					else
					{
						var focus = WebBrowserFocus;
						if (focus != null)
						{
							focus.Activate();
						}
					}
				}
			}

			base.WndProc(ref m);
		}
	}
}
