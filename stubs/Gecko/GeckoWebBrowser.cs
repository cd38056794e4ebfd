// Stands in for the Gecko browser engine (Geckofx): the browser control. It keeps its page in an AngleSharp
// DOM, lays nothing out (sizes and positions are plain constants) and paints the page's text in its client
// area. The DOM events the code subscribes to are raised by the actions below (a key typed, a click at a
// node, ...), which a person at the window or a test calls; their default actions edit the DOM.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using AngleSharp.Dom;
using AngleSharp.Html.Parser;

namespace Gecko
{
	/// <summary>The browser control.</summary>
	public class GeckoWebBrowser : Control
	{
		readonly GeckoWindow m_window;
		readonly BrowserFocus m_focus;
		readonly EditorObject m_editor;
		// Named as the code's reflection expects (it clears this field to get a fresh viewer).
		nsIMarkupDocumentViewer _MarkupDocumentViewer;
		GeckoDocument m_document;
		GeckoHtmlElement m_focusedElement;
		readonly Stack<UndoStep> m_undo = new Stack<UndoStep>();
		readonly Stack<UndoStep> m_redo = new Stack<UndoStep>();
		Timer m_repaintTimer;
		string m_paintedText;

		public GeckoWebBrowser()
		{
			Xpcom.Initialize();
			m_window = new GeckoWindow(this);
			m_focus = new BrowserFocus(this);
			m_editor = new EditorObject();
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			BackColor = SystemColors.Window;
			ForeColor = SystemColors.WindowText;
			SetDocument(string.Empty);
		}

		#region Page, window and engine objects

		/// <summary>The page shown (about:blank until something is loaded).</summary>
		public GeckoDocument Document
		{
			get { return m_document; }
		}

		public GeckoWindow Window
		{
			get { return m_window; }
		}

		public nsIWebBrowserFocus WebBrowserFocus
		{
			get { return m_focus; }
		}

		/// <summary>The editor of the page: its observers hear of every edit the browser makes.</summary>
		public nsIEditor Editor
		{
			get { return m_editor; }
		}

		/// <summary>The address of the page shown.</summary>
		public Uri Url { get; private set; }

		/// <summary>When true the browser shows no context menu of its own (it never shows one here).</summary>
		public bool NoDefaultContextMenu { get; set; }

		/// <summary>True between SetInputFocus and RemoveInputFocus.</summary>
		public bool HasInputFocus { get; private set; }

		/// <summary>The element that has the focus in the page, or null.</summary>
		public GeckoHtmlElement FocusedElement
		{
			get { return m_focusedElement; }
		}

		public nsIMarkupDocumentViewer GetMarkupDocumentViewer()
		{
			if (_MarkupDocumentViewer == null)
				_MarkupDocumentViewer = new MarkupDocumentViewer(this);
			return _MarkupDocumentViewer;
		}

		/// <summary>Gives the page the keyboard input (on X11 the engine takes the input focus).</summary>
		public void SetInputFocus()
		{
			HasInputFocus = true;
		}

		public void RemoveInputFocus()
		{
			HasInputFocus = false;
		}

		#endregion

		#region Loading

		public event EventHandler<GeckoNavigatingEventArgs> Navigating;
		public event EventHandler<GeckoNavigatedEventArgs> Navigated;
		public event EventHandler<GeckoDomEventArgs> Load;
		public event EventHandler DocumentCompleted;

		/// <summary>
		/// Loads the page at url: a file (path or file: address) is read and parsed; any other address
		/// gives an empty page, as nothing is fetched from a network. Raises Navigating (which may cancel),
		/// then Navigated, Load and DocumentCompleted.
		/// </summary>
		public void Navigate(string url)
		{
			Uri uri = ToUri(url);
			var navigating = new GeckoNavigatingEventArgs(uri);
			OnNavigating(navigating);
			if (navigating.Cancel)
				return;
			string html = uri.IsFile && File.Exists(uri.LocalPath) ? File.ReadAllText(uri.LocalPath) : string.Empty;
			Show(html, uri);
		}

		/// <summary>Shows html as the page (address about:blank), with the same events as Navigate.</summary>
		public void LoadHtml(string html)
		{
			Uri uri = new Uri("about:blank");
			var navigating = new GeckoNavigatingEventArgs(uri);
			OnNavigating(navigating);
			if (navigating.Cancel)
				return;
			Show(html ?? string.Empty, uri);
		}

		/// <summary>Nothing to stop: pages load at once.</summary>
		public void Stop()
		{
		}

		static Uri ToUri(string url)
		{
			if (string.IsNullOrEmpty(url))
				return new Uri("about:blank");
			Uri uri;
			if (Path.IsPathRooted(url) && File.Exists(url))
				return new Uri(Path.GetFullPath(url));
			if (Uri.TryCreate(url, UriKind.Absolute, out uri))
				return uri;
			return new Uri(Path.GetFullPath(url));
		}

		void Show(string html, Uri uri)
		{
			SetDocument(html);
			Url = uri;
			OnNavigated(new GeckoNavigatedEventArgs(uri));
			OnLoad(new GeckoDomEventArgs("load", m_document.DocumentElement));
			OnDocumentCompleted(EventArgs.Empty);
			Invalidate();
		}

		void SetDocument(string html)
		{
			IDocument parsed = new HtmlParser().ParseDocument(html);
			if (m_document != null)
				m_document.Browser = null;
			m_document = (GeckoDocument)GeckoNode.Create(parsed);
			m_document.Browser = this;
			m_focusedElement = null;
			m_undo.Clear();
			m_redo.Clear();
			m_window.Selection.RemoveAllRanges();
		}

		protected virtual void OnNavigating(GeckoNavigatingEventArgs e)
		{
			if (Navigating != null)
				Navigating(this, e);
		}

		protected virtual void OnNavigated(GeckoNavigatedEventArgs e)
		{
			if (Navigated != null)
				Navigated(this, e);
		}

		protected virtual void OnLoad(GeckoDomEventArgs e)
		{
			if (Load != null)
				Load(this, e);
		}

		protected virtual void OnDocumentCompleted(EventArgs e)
		{
			if (DocumentCompleted != null)
				DocumentCompleted(this, e);
		}

		#endregion

		#region DOM events

		public event EventHandler<GeckoDomKeyEventArgs> DomKeyDown;
		public event EventHandler<GeckoDomKeyEventArgs> DomKeyPress;
		public event EventHandler<GeckoDomKeyEventArgs> DomKeyUp;
		public event EventHandler<GeckoDomMouseEventArgs> DomMouseDown;
		public event EventHandler<GeckoDomMouseEventArgs> DomMouseUp;
		public event EventHandler<GeckoDomMouseEventArgs> DomMouseMove;
		public event EventHandler<GeckoDomMouseEventArgs> DomMouseScroll;
		public event EventHandler<GeckoDomMouseEventArgs> DomClick;
		public event EventHandler<GeckoDomMouseEventArgs> DomDoubleClick;
		public event EventHandler<GeckoDomMouseEventArgs> DomContextMenu;
		public event EventHandler<GeckoDomEventArgs> DomFocus;
		public event EventHandler<GeckoDomEventArgs> DomBlur;
		public event EventHandler<GeckoDomEventArgs> DomCompositionStart;
		public event EventHandler<GeckoDomEventArgs> DomCompositionEnd;

		static void Raise<T>(EventHandler<T> handler, object sender, T e) where T : EventArgs
		{
			if (handler != null)
				handler(sender, e);
		}

		protected virtual void OnDomKeyDown(GeckoDomKeyEventArgs e) { Raise(DomKeyDown, this, e); }
		protected virtual void OnDomKeyPress(GeckoDomKeyEventArgs e) { Raise(DomKeyPress, this, e); }
		protected virtual void OnDomKeyUp(GeckoDomKeyEventArgs e) { Raise(DomKeyUp, this, e); }
		protected virtual void OnDomMouseDown(GeckoDomMouseEventArgs e) { Raise(DomMouseDown, this, e); }
		protected virtual void OnDomMouseUp(GeckoDomMouseEventArgs e) { Raise(DomMouseUp, this, e); }
		protected virtual void OnDomMouseMove(GeckoDomMouseEventArgs e) { Raise(DomMouseMove, this, e); }
		protected virtual void OnDomMouseScroll(GeckoDomMouseEventArgs e) { Raise(DomMouseScroll, this, e); }
		protected virtual void OnDomClick(GeckoDomMouseEventArgs e) { Raise(DomClick, this, e); }
		protected virtual void OnDomDoubleClick(GeckoDomMouseEventArgs e) { Raise(DomDoubleClick, this, e); }
		protected virtual void OnDomContextMenu(GeckoDomMouseEventArgs e) { Raise(DomContextMenu, this, e); }
		protected virtual void OnDomFocus(GeckoDomEventArgs e) { Raise(DomFocus, this, e); }
		protected virtual void OnDomBlur(GeckoDomEventArgs e) { Raise(DomBlur, this, e); }
		protected virtual void OnDomCompositionStart(GeckoDomEventArgs e) { Raise(DomCompositionStart, this, e); }
		protected virtual void OnDomCompositionEnd(GeckoDomEventArgs e) { Raise(DomCompositionEnd, this, e); }

		#endregion

		#region Actions (a person at the window or a test): they raise the DOM events and run the default actions

		/// <summary>
		/// Types text, one key at a time: for each character keydown, keypress and keyup are raised, and
		/// unless a handler prevents the default the character goes in at the selection (where the page is
		/// editable). '\n' is typed as Enter.
		/// </summary>
		public void TypeText(string text)
		{
			foreach (char c in text)
			{
				if (c == '\n')
					PressKey(Keys.Enter);
				else if (c != '\r')
					RaiseKey(CharKeyCode(c), c, false, false, char.IsUpper(c));
			}
		}

		/// <summary>
		/// Presses a key with its modifiers (e.g. Keys.Back, Keys.Delete, Keys.Enter, Keys.Left,
		/// Keys.Control | Keys.Z): raises keydown, keypress and keyup. Default actions: Back and Delete
		/// delete, Enter puts in a line break, Left/Right/Home/End move the caret, Ctrl+A selects all,
		/// Ctrl+Z undoes and Ctrl+Y redoes. Returns false when a handler prevented the default action.
		/// </summary>
		public bool PressKey(Keys keyData)
		{
			Keys key = keyData & Keys.KeyCode;
			bool ctrl = (keyData & Keys.Control) != 0;
			bool shift = (keyData & Keys.Shift) != 0;
			// With Ctrl a letter key still gives its character in keypress (as Ctrl+C gives 'c').
			char keyChar = ctrl && key >= Keys.A && key <= Keys.Z ? (char)((shift ? 'A' : 'a') + (key - Keys.A)) : '\0';
			return RaiseKey((uint)key, keyChar, ctrl, (keyData & Keys.Alt) != 0, shift);
		}

		/// <summary>
		/// Left-clicks node at offset: mousedown (whose default puts the caret there and focuses the page),
		/// mouseup, click (whose default follows a link outside editable content).
		/// </summary>
		public void ClickNode(GeckoNode node, int offset)
		{
			ClickNode(node, offset, GeckoMouseButton.Left);
		}

		/// <summary>
		/// Clicks node at offset with a button. A right click raises contextmenu instead of click: on Linux
		/// between mousedown and mouseup (as GTK does), elsewhere after mouseup.
		/// </summary>
		public void ClickNode(GeckoNode node, int offset, GeckoMouseButton button)
		{
			RaiseClick(node, offset, button, 0, 0, 1);
		}

		/// <summary>Two left clicks at node and offset (the second selects the word there), then dblclick.</summary>
		public void DoubleClickNode(GeckoNode node, int offset)
		{
			RaiseClick(node, offset, GeckoMouseButton.Left, 0, 0, 1);
			RaiseClick(node, offset, GeckoMouseButton.Left, 0, 0, 2);
			OnDomDoubleClick(MouseArgs("dblclick", node, GeckoMouseButton.Left, 0, 0, 2));
		}

		/// <summary>Moves the mouse over node (mousemove).</summary>
		public void MoveMouseOver(GeckoNode node)
		{
			OnDomMouseMove(MouseArgs("mousemove", node, GeckoMouseButton.None, 0, 0, 0));
		}

		/// <summary>Turns the mouse wheel by lines (positive: down) over the focused element (DOMMouseScroll).</summary>
		public void ScrollWheel(int lines)
		{
			GeckoHtmlElement target = KeyTarget();
			var e = MouseArgs("DOMMouseScroll", target, GeckoMouseButton.None, 0, 0, lines);
			OnDomMouseScroll(e);
			if (!e.DefaultPrevented)
				m_window.ScrollBy(0, lines * GeckoHtmlElement.LineHeight);
		}

		/// <summary>Types text through an input method: compositionstart, the text at the selection, compositionend.</summary>
		public void Compose(string text)
		{
			var start = new GeckoDomEventArgs("compositionstart", KeyTarget());
			OnDomCompositionStart(start);
			if (!start.DefaultPrevented && IsSelectionEditable())
				InsertTextAtSelection(text, GeckoSelection.KeyPressReason);
			OnDomCompositionEnd(new GeckoDomEventArgs("compositionend", KeyTarget()));
		}

		/// <summary>Moves the page's focus to element: blur on the element that had it, then focus.</summary>
		public void FocusElement(GeckoHtmlElement element)
		{
			if (Equals(element, m_focusedElement))
				return;
			GeckoHtmlElement old = m_focusedElement;
			m_focusedElement = element;
			if (old != null)
				OnDomBlur(new GeckoDomEventArgs("blur", old));
			if (element != null)
				OnDomFocus(new GeckoDomEventArgs("focus", element));
		}

		/// <summary>
		/// Runs an editing command: insertText and insertHTML (value: the text or html) put it in at the
		/// selection, delete and forwardDelete delete the selection or the character before/after the
		/// caret, selectAll, undo, redo. Editor settings (enableObjectResizing, enableInLineTableEditing,
		/// styleWithCSS) are accepted and change nothing. Returns false for a command it does not know.
		/// </summary>
		public bool ExecCommand(string command, string value)
		{
			switch ((command ?? string.Empty).ToLowerInvariant())
			{
				case "inserttext":
					InsertTextAtSelection(value ?? string.Empty, GeckoSelection.NoReason);
					return true;
				case "inserthtml":
					InsertHtmlAtSelection(value ?? string.Empty, GeckoSelection.NoReason);
					return true;
				case "delete":
					DeleteAtSelection(false, GeckoSelection.NoReason);
					return true;
				case "forwarddelete":
					DeleteAtSelection(true, GeckoSelection.NoReason);
					return true;
				case "selectall":
					SelectAll(GeckoSelection.NoReason);
					return true;
				case "undo":
					return Undo();
				case "redo":
					return Redo();
				case "enableobjectresizing":
				case "enableinlinetableediting":
				case "stylewithcss":
					return true;
				default:
					return false;
			}
		}

		/// <summary>Takes back the last edit the browser made (typing, deleting, inserting); false when there is none.</summary>
		public bool Undo()
		{
			return Restore(m_undo, m_redo);
		}

		/// <summary>Makes again the last edit taken back; false when there is none.</summary>
		public bool Redo()
		{
			return Restore(m_redo, m_undo);
		}

		#endregion

		#region Keyboard and mouse of a person at the window

		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Left:
				case Keys.Right:
				case Keys.Up:
				case Keys.Down:
				case Keys.Home:
				case Keys.End:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			// Characters come through OnKeyPress; here only the keys that type none.
			bool typesCharacter = !e.Control && !e.Alt && (e.KeyCode == Keys.Space || (e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.Z)
				|| (e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.Divide) || (e.KeyCode >= Keys.OemSemicolon && e.KeyCode <= Keys.OemBackslash));
			if (e.Handled || typesCharacter || e.KeyCode == Keys.ShiftKey || e.KeyCode == Keys.ControlKey || e.KeyCode == Keys.Menu)
				return;
			PressKey(e.KeyData);
			e.Handled = true;
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			if (e.Handled || e.KeyChar < ' ' || e.KeyChar == (char)127)
				return;
			RaiseKey(CharKeyCode(e.KeyChar), e.KeyChar, false, false, char.IsUpper(e.KeyChar));
			e.Handled = true;
		}

		/// <summary>When the browser gets the focus, so does the element of its page that had it (as in Gecko).</summary>
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			if (m_focusedElement != null)
				OnDomFocus(new GeckoDomEventArgs("focus", m_focusedElement));
		}

		/// <summary>
		/// With no layout a click can't be placed in the text: it puts the caret at the end of the page's
		/// text (where a click below the text lands), or of the page when it has no text.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (CanFocus)
				Focus();
			GeckoHtmlElement body = m_document.Body;
			if (body == null)
				return;
			GeckoMouseButton button = e.Button == MouseButtons.Right ? GeckoMouseButton.Right
				: e.Button == MouseButtons.Middle ? GeckoMouseButton.Middle : GeckoMouseButton.Left;
			INode lastText = body.AngleSharpNode.GetDescendants().LastOrDefault(n => n is IText);
			if (lastText != null)
				RaiseClick(GeckoNode.Create(lastText), ((IText)lastText).Length, button, e.X, e.Y, e.Clicks);
			else
				RaiseClick(body, body.ChildNodes.Count, button, e.X, e.Y, e.Clicks);
			if (e.Clicks == 2)
				OnDomDoubleClick(MouseArgs("dblclick", body, GeckoMouseButton.Left, e.X, e.Y, 2));
		}

		#endregion

		#region Painting

		/// <summary>Paints the page's text (line breaks at br and block elements) in the client area.</summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			e.Graphics.Clear(BackColor);
			string text = PageText();
			m_paintedText = text;
			float zoom = m_window.TextZoom * (_MarkupDocumentViewer == null ? 1f : _MarkupDocumentViewer.GetFullZoomAttribute());
			using (var font = zoom > 0 && zoom != 1f ? new Font(Font.FontFamily, Font.Size * zoom, Font.Style) : null)
			{
				Rectangle area = ClientRectangle;
				area.Inflate(-4, -4);
				area.Offset(-m_window.ScrollX, -m_window.ScrollY);
				TextRenderer.DrawText(e.Graphics, text, font ?? Font, area, ForeColor,
					TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl);
			}
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// The code changes the DOM directly; a light timer repaints when the page's text changed.
			if (m_repaintTimer == null)
			{
				m_repaintTimer = new Timer { Interval = 500 };
				m_repaintTimer.Tick += (s, a) =>
				{
					if (!IsDisposed && IsHandleCreated && PageText() != m_paintedText)
						Invalidate();
				};
				m_repaintTimer.Start();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && m_repaintTimer != null)
			{
				m_repaintTimer.Dispose();
				m_repaintTimer = null;
			}
			base.Dispose(disposing);
		}

		/// <summary>The text a person would see: text nodes, with a line break for each br and after each block.</summary>
		public string PageText()
		{
			var builder = new StringBuilder();
			if (m_document != null && m_document.Body != null)
				AppendText(m_document.Body.AngleSharpNode, builder);
			return builder.ToString();
		}

		static readonly HashSet<string> s_blocks = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"p", "div", "li", "tr", "h1", "h2", "h3", "h4", "h5", "h6", "table", "ul", "ol", "blockquote", "pre"
		};

		static void AppendText(INode node, StringBuilder builder)
		{
			foreach (INode child in node.ChildNodes)
			{
				if (child.NodeType == AngleSharp.Dom.NodeType.Text)
					builder.Append(child.TextContent);
				else if (child.NodeType == AngleSharp.Dom.NodeType.Element)
				{
					string name = ((IElement)child).LocalName;
					if (name == "br")
						builder.Append('\n');
					else if (name == "script" || name == "style")
						continue;
					else
					{
						AppendText(child, builder);
						if (s_blocks.Contains(name) && builder.Length > 0 && builder[builder.Length - 1] != '\n')
							builder.Append('\n');
					}
				}
			}
		}

		#endregion

		#region Event raising and default actions

		static uint CharKeyCode(char c)
		{
			char upper = char.ToUpperInvariant(c);
			if ((upper >= 'A' && upper <= 'Z') || (upper >= '0' && upper <= '9') || upper == ' ')
				return upper;
			return 0;
		}

		GeckoHtmlElement KeyTarget()
		{
			return m_focusedElement ?? m_document.Body ?? m_document.DocumentElement;
		}

		static GeckoHtmlElement ElementOf(GeckoNode node)
		{
			return node as GeckoHtmlElement ?? (node == null ? null : node.ParentElement);
		}

		GeckoDomMouseEventArgs MouseArgs(string type, GeckoNode node, GeckoMouseButton button, int x, int y, int detail)
		{
			Point screen = IsHandleCreated ? PointToScreen(new Point(x, y)) : new Point(x, y);
			Keys modifiers = ModifierKeys;
			return new GeckoDomMouseEventArgs(type, ElementOf(node) ?? KeyTarget(), button, x, y, screen.X, screen.Y, detail,
				(modifiers & Keys.Control) != 0, (modifiers & Keys.Alt) != 0, (modifiers & Keys.Shift) != 0);
		}

		void RaiseClick(GeckoNode node, int offset, GeckoMouseButton button, int x, int y, int clicks)
		{
			var down = MouseArgs("mousedown", node, button, x, y, clicks);
			OnDomMouseDown(down);
			if (!down.DefaultPrevented && button == GeckoMouseButton.Left)
			{
				// as in Gecko, the browser and the element have the focus before the caret moves
				if (CanFocus && !Focused)
					Focus();
				FocusElement(EditingHost(node) ?? m_document.Body);
				m_window.Selection.Collapse(node, offset, GeckoSelection.MouseDownReason);
				if (clicks == 2)
				{
					// The second press of a double click selects the word there, with the spaces
					// after it (as Gecko does on Windows), and the control reports its double click.
					SelectWord(node, offset);
					OnDoubleClick(EventArgs.Empty);
				}
			}
			// The context menu event comes with the button press on Linux (GTK), after the release elsewhere.
			if (button == GeckoMouseButton.Right && Xpcom.IsLinux)
				OnDomContextMenu(MouseArgs("contextmenu", node, button, x, y, clicks));
			var up = MouseArgs("mouseup", node, button, x, y, clicks);
			OnDomMouseUp(up);
			if (!up.DefaultPrevented && button == GeckoMouseButton.Left)
				m_window.Selection.Notify(GeckoSelection.MouseUpReason);
			if (button == GeckoMouseButton.Right)
			{
				if (!Xpcom.IsLinux)
					OnDomContextMenu(MouseArgs("contextmenu", node, button, x, y, clicks));
				return;
			}
			var click = MouseArgs("click", node, button, x, y, clicks);
			OnDomClick(click);
			// A link outside editable content is followed.
			if (click.DefaultPrevented || button != GeckoMouseButton.Left || EditingHost(node) != null)
				return;
			for (GeckoHtmlElement element = ElementOf(node); element != null; element = element.Parent)
			{
				var link = element as Gecko.DOM.GeckoAnchorElement;
				if (link == null || string.IsNullOrEmpty(link.Href))
					continue;
				Uri target;
				if (Url != null && Url.Scheme != "about" ? Uri.TryCreate(Url, link.Href, out target) : Uri.TryCreate(link.Href, UriKind.Absolute, out target))
				{
					// Only pages are followed (a javascript: or mailto: link opens nothing here).
					if (target.Scheme == Uri.UriSchemeFile || target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps)
						Navigate(target.ToString());
				}
				return;
			}
		}

		void SelectWord(GeckoNode node, int offset)
		{
			var text = node.AngleSharpNode as IText;
			if (text == null)
				return;
			string data = text.Data;
			int start = Math.Min(offset, data.Length);
			int end = start;
			while (start > 0 && char.IsLetterOrDigit(data[start - 1]))
				start--;
			while (end < data.Length && char.IsLetterOrDigit(data[end]))
				end++;
			while (end < data.Length && data[end] == ' ')
				end++;
			GeckoRange word = m_document.CreateRange();
			word.SetStart(node, start);
			word.SetEnd(node, end);
			m_window.Selection.Replace(word, GeckoSelection.MouseDownReason);
		}

		bool RaiseKey(uint keyCode, char keyChar, bool ctrl, bool alt, bool shift)
		{
			GeckoHtmlElement target = KeyTarget();
			var down = new GeckoDomKeyEventArgs("keydown", target, keyCode, 0, ctrl, alt, shift);
			OnDomKeyDown(down);
			// As in the engine, a keydown a handler marked Handled has its default prevented, and the
			// keypress still follows a prevented keydown, with its default already prevented.
			var press = new GeckoDomKeyEventArgs("keypress", target, keyChar != '\0' ? 0 : keyCode, keyChar, ctrl, alt, shift);
			if (down.DefaultPrevented || down.Handled)
				press.PreventDefault();
			OnDomKeyPress(press);
			bool done = !press.DefaultPrevented;
			if (done)
				DefaultKeyAction((Keys)keyCode, keyChar, ctrl, alt);
			OnDomKeyUp(new GeckoDomKeyEventArgs("keyup", target, keyCode, 0, ctrl, alt, shift));
			Invalidate();
			return done;
		}

		void DefaultKeyAction(Keys key, char keyChar, bool ctrl, bool alt)
		{
			if (keyChar != '\0' && !ctrl && !alt)
			{
				if (IsSelectionEditable())
					InsertTextAtSelection(keyChar.ToString(), GeckoSelection.KeyPressReason);
				return;
			}
			if (ctrl)
			{
				switch (key)
				{
					case Keys.A: SelectAll(GeckoSelection.SelectAllReason); break;
					case Keys.Z: if (IsSelectionEditable()) Undo(); break;
					case Keys.Y: if (IsSelectionEditable()) Redo(); break;
				}
				return;
			}
			switch (key)
			{
				case Keys.Back:
					if (IsSelectionEditable())
						DeleteAtSelection(false, GeckoSelection.KeyPressReason);
					break;
				case Keys.Delete:
					if (IsSelectionEditable())
						DeleteAtSelection(true, GeckoSelection.KeyPressReason);
					break;
				case Keys.Enter:
					if (IsSelectionEditable())
						InsertHtmlAtSelection("<br>", GeckoSelection.KeyPressReason);
					break;
				case Keys.Left:
				case Keys.Right:
				case Keys.Home:
				case Keys.End:
					MoveCaret(key);
					break;
			}
		}

		/// <summary>The element whose contenteditable makes node editable, or null.</summary>
		static GeckoHtmlElement EditingHost(GeckoNode node)
		{
			for (GeckoHtmlElement element = ElementOf(node); element != null; element = element.Parent)
			{
				string editable = element.GetAttribute("contenteditable");
				if (editable == null)
					continue;
				editable = editable.ToLowerInvariant();
				return editable == "" || editable == "true" ? element : null;
			}
			return null;
		}

		bool IsSelectionEditable()
		{
			GeckoSelection selection = m_window.Selection;
			return selection.RangeCount > 0 && EditingHost(selection.GetRangeAt(0).StartContainer) != null;
		}

		/// <summary>The selection's first range; with none, a caret at the end of the body is made.</summary>
		GeckoRange SelectionRange()
		{
			GeckoSelection selection = m_window.Selection;
			if (selection.RangeCount == 0)
			{
				GeckoHtmlElement body = m_document.Body;
				selection.Collapse(body, body.ChildNodes.Count);
			}
			return selection.GetRangeAt(0);
		}

		void InsertTextAtSelection(string text, short reason)
		{
			GeckoRange range = SelectionRange();
			RecordUndo();
			if (!range.Collapsed)
				range.DeleteContents();
			INode container = range.StartContainer.AngleSharpNode;
			int offset = range.StartOffset;
			var textNode = container as IText;
			if (textNode != null)
			{
				GeckoRange.InsertText(m_document.Document, textNode, offset, text);
				m_window.Selection.Collapse(GeckoNode.Create(textNode), offset + text.Length, reason);
			}
			else
			{
				IText created = m_document.Document.CreateTextNode(text);
				container.InsertBefore(created, offset < container.ChildNodes.Length ? container.ChildNodes[offset] : null);
				m_window.Selection.Collapse(GeckoNode.Create(created), text.Length, reason);
			}
			EditDone();
		}

		void InsertHtmlAtSelection(string html, short reason)
		{
			GeckoRange range = SelectionRange();
			RecordUndo();
			if (!range.Collapsed)
				range.DeleteContents();
			IElement holder = m_document.Document.CreateElement("div");
			holder.InnerHtml = html;
			IDocumentFragment fragment = m_document.Document.CreateDocumentFragment();
			INode last = holder.LastChild;
			while (holder.FirstChild != null)
				fragment.AppendChild(holder.FirstChild);
			range.AngleSharpRange.Insert(fragment);
			if (last != null && last.Parent != null)
				m_window.Selection.Collapse(GeckoNode.Create(last.Parent), last.Parent.ChildNodes.Index(last) + 1, reason);
			EditDone();
		}

		void DeleteAtSelection(bool forward, short reason)
		{
			GeckoRange range = SelectionRange();
			if (range.Collapsed)
			{
				int caret = TextOffsetOf(range.StartContainer.AngleSharpNode, range.StartOffset);
				int other = forward ? caret + 1 : caret - 1;
				if (other < 0 || other > TextOffsetOf(m_document.Body.AngleSharpNode, m_document.Body.ChildNodes.Count))
					return;
				range = range.CloneRange();
				SetPoint(range, forward ? caret : other, true);
				SetPoint(range, forward ? other : caret, false);
			}
			RecordUndo();
			range.DeleteContents();
			m_window.Selection.Collapse(range.StartContainer, range.StartOffset, reason);
			EditDone();
		}

		void SelectAll(short reason)
		{
			GeckoHtmlElement body = m_document.Body;
			GeckoRange range = m_document.CreateRange();
			range.SelectNodeContents(body);
			m_window.Selection.Replace(range, reason);
		}

		void MoveCaret(Keys key)
		{
			GeckoRange range = SelectionRange();
			GeckoHtmlElement body = m_document.Body;
			int end = TextOffsetOf(body.AngleSharpNode, body.ChildNodes.Count);
			int caret;
			switch (key)
			{
				case Keys.Left: caret = range.Collapsed ? TextOffsetOf(range.StartContainer.AngleSharpNode, range.StartOffset) - 1 : TextOffsetOf(range.StartContainer.AngleSharpNode, range.StartOffset); break;
				case Keys.Right: caret = range.Collapsed ? TextOffsetOf(range.EndContainer.AngleSharpNode, range.EndOffset) + 1 : TextOffsetOf(range.EndContainer.AngleSharpNode, range.EndOffset); break;
				case Keys.Home: caret = 0; break;
				default: caret = end; break;
			}
			caret = Math.Max(0, Math.Min(caret, end));
			GeckoRange moved = m_document.CreateRange();
			SetPoint(moved, caret, true);
			moved.Collapse(true);
			m_window.Selection.Replace(moved, GeckoSelection.KeyPressReason);
		}

		/// <summary>The number of characters (a br counts one) in the body before the point (node, offset).</summary>
		int TextOffsetOf(INode node, int offset)
		{
			IRange range = m_document.Document.CreateRange();
			range.StartWith(m_document.Body.AngleSharpNode, 0);
			range.EndWith(node, offset);
			IDocumentFragment content = range.CopyContent();
			return content.TextContent.Length + content.QuerySelectorAll("br").Length;
		}

		/// <summary>Puts the start (or end) of range at the point that has textOffset characters before it in the body.</summary>
		void SetPoint(GeckoRange range, int textOffset, bool start)
		{
			INode body = m_document.Body.AngleSharpNode;
			INode node = body;
			int offset = body.ChildNodes.Length;
			foreach (INode candidate in body.GetDescendants())
			{
				if (candidate.NodeType == AngleSharp.Dom.NodeType.Text)
				{
					int length = candidate.TextContent.Length;
					if (textOffset <= length)
					{
						node = candidate;
						offset = textOffset;
						break;
					}
					textOffset -= length;
				}
				else if (candidate is IElement && ((IElement)candidate).LocalName == "br")
				{
					if (textOffset == 0)
					{
						node = candidate.Parent;
						offset = candidate.Parent.ChildNodes.Index(candidate);
						break;
					}
					textOffset -= 1;
				}
			}
			if (start)
				range.SetStart(GeckoNode.Create(node), offset);
			else
				range.SetEnd(GeckoNode.Create(node), offset);
		}

		struct UndoStep
		{
			public string Html;
			public int Caret;
		}

		UndoStep Snapshot()
		{
			GeckoSelection selection = m_window.Selection;
			int caret = selection.RangeCount == 0 ? 0
				: TextOffsetOf(selection.GetRangeAt(0).StartContainer.AngleSharpNode, selection.GetRangeAt(0).StartOffset);
			return new UndoStep { Html = m_document.Body.InnerHtml, Caret = caret };
		}

		void RecordUndo()
		{
			m_undo.Push(Snapshot());
			m_redo.Clear();
		}

		bool Restore(Stack<UndoStep> from, Stack<UndoStep> to)
		{
			if (from.Count == 0)
				return false;
			to.Push(Snapshot());
			UndoStep step = from.Pop();
			m_document.Body.InnerHtml = step.Html;
			GeckoRange caret = m_document.CreateRange();
			SetPoint(caret, step.Caret, true);
			caret.Collapse(true);
			m_window.Selection.Replace(caret, GeckoSelection.NoReason);
			EditDone();
			return true;
		}

		void EditDone()
		{
			m_editor.EditAction();
			Invalidate();
		}

		#endregion

		#region Engine objects

		/// <summary>The browser's focus keeper, which is also its docshell (it never is busy: pages load at once).</summary>
		class BrowserFocus : nsIWebBrowserFocus, nsIDocShell
		{
			readonly GeckoWebBrowser m_browser;

			public BrowserFocus(GeckoWebBrowser browser)
			{
				m_browser = browser;
			}

			public bool IsActive { get; private set; }

			public void Activate()
			{
				IsActive = true;
			}

			public void Deactivate()
			{
				IsActive = false;
			}

			public nsIDOMElement GetFocusedElementAttribute()
			{
				return m_browser.m_focusedElement;
			}

			public void SetFocusedElementAttribute(nsIDOMElement element)
			{
				m_browser.FocusElement(element as GeckoHtmlElement);
			}

			public nsIDOMWindow GetFocusedWindowAttribute()
			{
				return m_browser.m_window.DomWindow;
			}

			public uint GetBusyFlagsAttribute()
			{
				return 0;
			}
		}

		/// <summary>The editor: tells its observers of each edit.</summary>
		class EditorObject : nsIEditor
		{
			readonly List<nsIEditorObserver> m_observers = new List<nsIEditorObserver>();

			public void AddEditorObserver(nsIEditorObserver observer)
			{
				if (observer != null && !m_observers.Contains(observer))
					m_observers.Add(observer);
			}

			public void RemoveEditorObserver(nsIEditorObserver observer)
			{
				m_observers.Remove(observer);
			}

			public void EditAction()
			{
				foreach (nsIEditorObserver observer in m_observers.ToArray())
					observer.EditAction();
			}
		}

		/// <summary>The document viewer: holds the zoom of the whole page.</summary>
		class MarkupDocumentViewer : nsIMarkupDocumentViewer
		{
			readonly GeckoWebBrowser m_browser;
			float m_zoom = 1f;

			public MarkupDocumentViewer(GeckoWebBrowser browser)
			{
				m_browser = browser;
			}

			public float GetFullZoomAttribute()
			{
				return m_zoom;
			}

			public void SetFullZoomAttribute(float zoom)
			{
				m_zoom = zoom;
				m_browser.Invalidate();
			}
		}

		#endregion
	}

	/// <summary>The browser's window: its selection, name, scroll position and text zoom.</summary>
	public class GeckoWindow
	{
		readonly GeckoWebBrowser m_browser;
		readonly GeckoSelection m_selection;
		readonly DomWindowObject m_domWindow;
		float m_textZoom = 1f;

		internal GeckoWindow(GeckoWebBrowser browser)
		{
			m_browser = browser;
			m_selection = new GeckoSelection(this);
			m_domWindow = new DomWindowObject(this);
			Name = string.Empty;
		}

		internal GeckoWebBrowser Browser
		{
			get { return m_browser; }
		}

		public GeckoDocument Document
		{
			get { return m_browser.Document; }
		}

		/// <summary>The selection (one object for the life of the browser; a load empties it).</summary>
		public GeckoSelection Selection
		{
			get { return m_selection; }
		}

		public nsIDOMWindow DomWindow
		{
			get { return m_domWindow; }
		}

		public string Name { get; set; }

		public int ScrollX { get; private set; }

		public int ScrollY { get; private set; }

		public void ScrollTo(int x, int y)
		{
			ScrollX = Math.Max(0, x);
			ScrollY = Math.Max(0, y);
			m_browser.Invalidate();
		}

		public void ScrollBy(int x, int y)
		{
			ScrollTo(ScrollX + x, ScrollY + y);
		}

		public float TextZoom
		{
			get { return m_textZoom; }
			set
			{
				m_textZoom = value;
				m_browser.Invalidate();
			}
		}

		/// <summary>The window's XPCOM face, which is also its printer.</summary>
		class DomWindowObject : nsIDOMWindow, nsIWebBrowserPrint
		{
			readonly GeckoWindow m_window;

			public DomWindowObject(GeckoWindow window)
			{
				m_window = window;
			}

			public nsIDOMWindow GetContentAttribute()
			{
				return this;
			}

			public void GetNameAttribute(nsAString name)
			{
				name.SetData(m_window.Name);
			}

			/// <summary>Selects the first match of text in the page; there is no find dialog.</summary>
			public bool Find(nsAString text, bool caseSensitive, bool backwards, bool wrapAround, bool wholeWord, bool searchInFrames, bool showDialog)
			{
				string wanted = text.ToString();
				GeckoDocument document = m_window.Document;
				if (string.IsNullOrEmpty(wanted) || document == null || document.Body == null)
					return false;
				var comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
				foreach (INode node in document.Body.AngleSharpNode.GetDescendants().Where(n => n.NodeType == AngleSharp.Dom.NodeType.Text))
				{
					int index = node.TextContent.IndexOf(wanted, comparison);
					if (index < 0)
						continue;
					GeckoRange range = document.CreateRange();
					range.SetStart(GeckoNode.Create(node), index);
					range.SetEnd(GeckoNode.Create(node), index + wanted.Length);
					m_window.Selection.Replace(range, GeckoSelection.NoReason);
					return true;
				}
				return false;
			}

			/// <summary>There is no printer behind the stand-in: printing does nothing.</summary>
			public void Print(nsIPrintSettings printSettings, nsIWebProgressListener progressListener)
			{
			}
		}
	}
}
