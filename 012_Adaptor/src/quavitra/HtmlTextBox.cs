using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Adaptor;
using NetLoc;

namespace quavitra
{
	/// <summary>
	/// A text box drawn by the HTML editor: a page holding one textarea. The engine's editor is
	/// made by the derived class (Gecko or IE). Text, selection and font set before the page is
	/// ready are kept and applied when it is. Keys the designer sees are passed on to the usual
	/// WinForms events (Enter and Escape as KeyDown, Tab as a focus move).
	/// </summary>
	public abstract class HtmlTextBox : ContainerControl
	{
		private const string _htmlPage = @"<html>
				<head>
				<style>
					body.fillpage
					{
						width: 100%;
						height: 100%;
						padding: 0 0 0 0;
						margin: 0 0 0 0;
						overflow: hidden;
					}
					textarea.fillpage
					{
						position: absolute;
						top: 0px;
						left: 0px;
						width: 100%;
						height: 100%;
						border: none;
						resize: none;
					}
				</style>
				</head>
				<body class=""fillpage""><textarea id=""textbox"" class=""fillpage""></textarea></body></html>";

		protected HtmlEditorAdaptor _htmlEditor;
		protected string _cachedText;
		private int? _cachedSelectionStart;
		private int _cachedSelectionLength;
		private Font _unzoomedFont;

		/// <summary>Raised when Alt+X is pressed in the box.</summary>
		public event EventHandler AltXDown;

		protected HtmlTextBox()
		{
			MaxLength = 32767;
			CreateHtmlEditorAdaptor();
			_htmlEditor.LoadDocument(_htmlPage);
			_htmlEditor.ReadyStateChanged += HtmlTextBox_ReadyStateChanged;
			if (HtmlEditorFactory.IsIE())
				HtmlEditorFocusFixer.Fix(_htmlEditor, this);
			Controls.Add(_htmlEditor);
		}

		/// <summary>Sets _htmlEditor to the editor of the engine this box uses.</summary>
		protected abstract void CreateHtmlEditorAdaptor();

		private void HtmlTextBox_ReadyStateChanged(object sender, ReadyStateChangedEventArgs e)
		{
			if (e.ReadyState != "complete" || GetTextAreaElement() == null)
				return;

			_htmlEditor.ReadyStateChanged -= HtmlTextBox_ReadyStateChanged;
			_htmlEditor.SetEditDesigner(new HtmlTextBoxEditDesigner(this));
			ApplyFont(Font);
			if (_cachedText != null)
				Text = _cachedText;
			if (_cachedSelectionStart.HasValue)
				Select(_cachedSelectionStart.Value, _cachedSelectionLength);
			_cachedText = null;
			_cachedSelectionStart = null;
		}

		protected bool IsTextBoxReady
		{
			get { return _htmlEditor != null && _htmlEditor.ReadyState == "complete" && GetTextAreaElement() != null; }
		}

		private IHTMLElement GetTextAreaElement()
		{
			if (_htmlEditor == null || _htmlEditor.DocumentHTML == null)
				return null;
			return _htmlEditor.DocumentHTML.GetElementByID("textbox");
		}

		/// <summary>A range over the textarea's current selection, in characters of Text.</summary>
		private IHTMLTxtRange GetSelectedRange()
		{
			return ((IHTMLTextAreaElement)GetTextAreaElement()).GetTextAreaSelectedTextRange(_htmlEditor.HtmlDocument2);
		}

		public bool IsFirefox
		{
			get { return utils.IsFirefox(_htmlEditor); }
		}

		/// <summary>The most characters a paste may bring the text to.</summary>
		public int MaxLength { get; set; }

		public override string Text
		{
			get
			{
				if (!IsTextBoxReady)
					return _cachedText ?? string.Empty;
				return GetTextAreaElement().innerText ?? string.Empty;
			}
			set
			{
				if (!IsTextBoxReady)
				{
					_cachedText = value;
					return;
				}
				GetTextAreaElement().innerText = value ?? string.Empty;
				OnTextChanged(EventArgs.Empty);
			}
		}

		public int SelectionStart
		{
			get
			{
				if (!IsTextBoxReady)
					return _cachedSelectionStart ?? 0;
				// Moving the start back to the beginning tells how far it was from it.
				return -GetSelectedRange().moveStart("character", -Text.Length);
			}
			set { Select(value, 0); }
		}

		public int SelectionLength
		{
			get
			{
				if (!IsTextBoxReady)
					return _cachedSelectionLength;
				return GetSelectedRange().text.Length;
			}
			set { Select(SelectionStart, value); }
		}

		/// <summary>Selects length characters from start (both clipped to the text).</summary>
		public void Select(int start, int length)
		{
			if (!IsTextBoxReady)
			{
				_cachedSelectionStart = start;
				_cachedSelectionLength = length;
				return;
			}
			IHTMLTxtRange range = GetSelectedRange();
			range.move("character", -Text.Length);
			range.move("character", start);
			range.moveEnd("character", length);
			range.select();
		}

		/// <summary>The engine keeps the caret of its textarea in view when the selection is set.</summary>
		public void ScrollToCaret()
		{
		}

		public override Font Font
		{
			get { return base.Font; }
			set
			{
				base.Font = value;
				_unzoomedFont = null;
				if (IsTextBoxReady)
					ApplyFont(Font);
			}
		}

		private void ApplyFont(Font font)
		{
			IHTMLStyle style = GetTextAreaElement().style;
			style.SetFontSize(font.SizeInPoints.ToString(CultureInfo.InvariantCulture) + "pt");
			style.SetFontFamily(font.FontFamily.Name);
		}

		public void ZoomLarger()
		{
			Zoom(Font.SizeInPoints + 1);
		}

		public void ZoomSmaller()
		{
			if (Font.SizeInPoints > 6)
				Zoom(Font.SizeInPoints - 1);
		}

		/// <summary>Back to the font last set from outside.</summary>
		public void ZoomActual()
		{
			if (_unzoomedFont != null)
				Font = _unzoomedFont;
		}

		private void Zoom(float size)
		{
			Font unzoomed = _unzoomedFont ?? Font;
			Font = new Font(Font.FontFamily, size, Font.Style);
			_unzoomedFont = unzoomed;
		}

		/// <summary>Raises KeyDown for Enter; true when a handler took the key.</summary>
		public bool EnterPressed()
		{
			var args = new KeyEventArgs(Keys.Return);
			OnKeyDown(args);
			return args.Handled || args.SuppressKeyPress;
		}

		public void EscapePressed()
		{
			OnKeyDown(new KeyEventArgs(Keys.Escape));
		}

		/// <summary>Moves the focus to the next (or previous) control, as Tab does.</summary>
		public void Tab(bool forward)
		{
			Control container = (Control)FindForm() ?? Parent;
			if (container != null)
				container.SelectNextControl(this, forward, true, true, true);
		}

		public void AltX()
		{
			if (AltXDown != null)
				AltXDown(this, EventArgs.Empty);
		}

		/// <summary>Shows the box's context menu (Cut, Copy, Paste) at the mouse.</summary>
		public void ShowContextMenu()
		{
			ContextMenuStrip menu = ContextMenuStrip;
			if (menu == null)
			{
				menu = new ContextMenuStrip();
				menu.Items.Add(Localizer.Str("Cut"), null, (s, e) => _htmlEditor.Cut());
				menu.Items.Add(Localizer.Str("Copy"), null, (s, e) => _htmlEditor.Copy());
				menu.Items.Add(Localizer.Str("Paste"), null, (s, e) => _htmlEditor.Paste());
				ContextMenuStrip = menu;
			}
			menu.Show(this, PointToClient(Cursor.Position));
		}
	}
}
