using System;
using System.Collections.ObjectModel;
using System.Web;
using System.Windows.Forms;
using Adaptor;

namespace quavitra
{
	/// <summary>
	/// A combo box drawn by the HTML editor whose text can be typed: a page holding a text input
	/// with the items as its suggestion list. Picking an item makes the page navigate to a URL
	/// holding "combochanged.php"; BeforeNavigate recognises it, cancels the navigation and takes
	/// the item as the text. Text, selection and items set before the page is ready are applied
	/// when it is.
	/// </summary>
	public class HtmlEditableComboBox : HtmlInputBox
	{
		private const string _htmlPage = @"<html>
				<head>
				<script type='text/javascript'>
				function OnChange(event)
				{
					location.href='http://somehost/combochanged.php?'+ encodeURIComponent(event.target.value);
				}
				function OnInput(event)
				{
					location.href='http://somehost/textchanged.php?'+ encodeURIComponent(event.target.value);
				}
				</script>
				<style>
					body.fillpage
					{
						width: 100%;
						height: 100%;
						padding: 0 0 0 0;
						margin: 0 0 0 0;
						overflow: hidden;
					}
					input.fillpage
					{
						position: absolute;
						top: 0px;
						left: 0px;
						width: 100%;
						height: 100%;
					}
				</style>
				</head>
				<body class=""fillpage""><input type=""text"" id=""combotext"" class=""fillpage"" list=""comboitems"" onchange=""OnChange(event)"" oninput=""OnInput(event)""/><datalist id=""comboitems""></datalist></body></html>";

		protected string _cachedText;
		private int? _cachedSelectionStart;
		private int _cachedSelectionLength;

		/// <summary>Raised when an item is picked from the list.</summary>
		public event EventHandler SelectedIndexChanged;

		public HtmlEditableComboBox()
		{
			Items = new HtmlEditableComboBoxItems(this);
			var options = new HtmlEditorAdaptorOptions
			{
				FirefoxOptions = new FirefoxHtmlEditorOptions { CopyPasteImplementation = new HtmlEditableComboBoxCopyPasteImplementation(this) }
			};
			_htmlEditor = new HtmlEditorAdaptor(options)
			{
				IsDesignMode = false,
				Dock = DockStyle.Fill,
				IsContextMenuEnabled = false
			};
			_htmlEditor.LoadDocument(_htmlPage);
			_htmlEditor.ReadyStateChanged += HtmlEditableComboBox_ReadyStateChanged;
			if (HtmlEditorFactory.IsIE())
				HtmlEditorFocusFixer.Fix(_htmlEditor, this);
			Controls.Add(_htmlEditor);
		}

		private void HtmlEditableComboBox_ReadyStateChanged(object sender, ReadyStateChangedEventArgs e)
		{
			if (e.ReadyState != "complete" || GetInputElement() == null)
				return;

			_htmlEditor.ReadyStateChanged -= HtmlEditableComboBox_ReadyStateChanged;
			_htmlEditor.SetEditDesigner(new HtmlEditableComboBoxEditDesigner(this));
			foreach (string item in Items)
				AddItemToPage(item);
			ApplyFont(Font);
			if (_cachedText != null)
				SetTextWithOutChangingComboOptions(_cachedText);
			if (_cachedSelectionStart.HasValue)
				Select(_cachedSelectionStart.Value, _cachedSelectionLength);
			_cachedText = null;
			_cachedSelectionStart = null;
			// Attached only now, so the loading of the page itself is never taken for a change.
			_htmlEditor.BeforeNavigate += HtmlComboBox_BeforeNavigate;
		}

		/// <summary>
		/// A pick from the list arrives as a navigation to "combochanged.php?item": it is
		/// cancelled and the item becomes the text. Other navigations are left to the caller.
		/// </summary>
		protected virtual void HtmlComboBox_BeforeNavigate(object s, BeforeNavigateEventArgs e)
		{
			const string marker = "combochanged.php";
			int index = e.Target.IndexOf(marker, StringComparison.Ordinal);
			if (index < 0)
				return;

			e.Cancel = true;
			int start = Math.Min(index + marker.Length + 1, e.Target.Length);
			SetTextWithOutChangingComboOptions(HttpUtility.UrlDecode(e.Target.Substring(start)));
			if (SelectedIndexChanged != null)
				SelectedIndexChanged(this, EventArgs.Empty);
		}

		private HTMLInputTextAdaptor GetInputElement()
		{
			if (_htmlEditor == null || _htmlEditor.DocumentHTML == null)
				return null;
			return _htmlEditor.DocumentHTML.GetElementByID("combotext") as HTMLInputTextAdaptor;
		}

		protected override IHTMLElement InputElement
		{
			get { return GetInputElement(); }
		}

		private void AddItemToPage(string item)
		{
			IHTMLElement list = _htmlEditor.DocumentHTML.GetElementByID("comboitems");
			list.innerHTML = list.innerHTML + "<option value=\"" + HttpUtility.HtmlAttributeEncode(item) + "\"></option>";
		}

		/// <summary>The items offered in the box's list.</summary>
		public HtmlEditableComboBoxItems Items { get; private set; }

		public override string Text
		{
			get
			{
				if (!IsInputReady)
					return _cachedText ?? string.Empty;
				return GetInputElement().value ?? string.Empty;
			}
			set { SetTextWithOutChangingComboOptions(value); }
		}

		/// <summary>Sets the text without touching the items of the list.</summary>
		public void SetTextWithOutChangingComboOptions(string text)
		{
			if (!IsInputReady)
			{
				_cachedText = text;
				return;
			}
			GetInputElement().value = text ?? string.Empty;
			OnTextChanged(EventArgs.Empty);
		}

		public int SelectionStart
		{
			get { return IsInputReady ? GetInputElement().selectionStart : _cachedSelectionStart ?? 0; }
			set { Select(value, 0); }
		}

		public int SelectionLength
		{
			get
			{
				if (!IsInputReady)
					return _cachedSelectionLength;
				HTMLInputTextAdaptor input = GetInputElement();
				return input.selectionEnd - input.selectionStart;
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
			HTMLInputTextAdaptor input = GetInputElement();
			int textLength = Text.Length;
			start = Math.Max(0, Math.Min(start, textLength));
			input.selectionStart = start;
			input.selectionEnd = Math.Max(start, Math.Min(start + length, textLength));
		}

		/// <summary>The items of the list; once the page is ready, each added item is shown in it.</summary>
		public class HtmlEditableComboBoxItems : Collection<string>
		{
			private readonly HtmlEditableComboBox _parent;

			internal HtmlEditableComboBoxItems(HtmlEditableComboBox parent)
			{
				_parent = parent;
			}

			protected override void InsertItem(int index, string item)
			{
				base.InsertItem(index, item);
				if (_parent.IsInputReady)
					_parent.AddItemToPage(item);
			}
		}
	}
}
