using System;
using System.Windows.Forms;
using Adaptor;

namespace quavitra
{
	/// <summary>
	/// A text box drawn by the HTML editor: a page holding one textarea. The engine's editor is
	/// made by the derived class (Gecko or IE). Text, selection and font set before the page is
	/// ready are kept and applied when it is. Keys the designer sees are passed on to the usual
	/// WinForms events (Enter and Escape as KeyDown, Tab as a focus move).
	/// </summary>
	public abstract class HtmlTextBox : HtmlInputBox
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

		protected string _cachedText;
		private int? _cachedSelectionStart;
		private int _cachedSelectionLength;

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
			if (e.ReadyState != "complete" || InputElement == null)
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

		protected override IHTMLElement InputElement
		{
			get
			{
				if (_htmlEditor == null || _htmlEditor.DocumentHTML == null)
					return null;
				return _htmlEditor.DocumentHTML.GetElementByID("textbox");
			}
		}

		/// <summary>A range over the textarea's current selection, in characters of Text.</summary>
		private IHTMLTxtRange GetSelectedRange()
		{
			return ((IHTMLTextAreaElement)InputElement).GetTextAreaSelectedTextRange(_htmlEditor.HtmlDocument2);
		}

		/// <summary>The most characters a paste may bring the text to.</summary>
		public int MaxLength { get; set; }

		public override string Text
		{
			get
			{
				if (!IsInputReady)
					return _cachedText ?? string.Empty;
				return InputElement.innerText ?? string.Empty;
			}
			set
			{
				if (!IsInputReady)
				{
					_cachedText = value;
					return;
				}
				InputElement.innerText = value ?? string.Empty;
				OnTextChanged(EventArgs.Empty);
			}
		}

		public int SelectionStart
		{
			get
			{
				if (!IsInputReady)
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
				if (!IsInputReady)
					return _cachedSelectionLength;
				return GetSelectedRange().text.Length;
			}
			set { Select(SelectionStart, value); }
		}

		/// <summary>Selects length characters from start (both clipped to the text).</summary>
		public void Select(int start, int length)
		{
			if (!IsInputReady)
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

		public void EscapePressed()
		{
			OnKeyDown(new KeyEventArgs(Keys.Escape));
		}
	}
}
