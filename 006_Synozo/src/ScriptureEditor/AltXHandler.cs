using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using quavitra;
using Synozo.FormattedEditor;
using Adaptor;
using Utilities.Progress;

namespace Synozo.ScriptureEditor
{
	/// <summary>
	/// An AltXHandler will toggle in and out of hex (of Unicode) codepoint entry.
	/// You enter the codepoint by typing first 4 characters, then hit Alt-X to convert them to the unicode char.
	/// Or type the character and then hit Alt-X to convert to hex digits.
	/// </summary>
	public abstract class AltXHandler
	{
		private sealed class TextBoxAltXHandler : AltXHandler
		{
			readonly TextBox textBox;
			public TextBoxAltXHandler(TextBox textBox)
			{
				this.textBox = textBox;
				textBox.KeyDown += delegate(object s, KeyEventArgs e) { HandleKeyDown(e); };
			}

			protected override int SelectionStart
			{
				get
				{
					return textBox.SelectionStart;
				}
			}

			protected override string Text
			{
				get
				{
					return textBox.Text;
				}
				set
				{
					textBox.Text = value;
				}
			}

			protected override void SetIpLocation(int newPos)
			{
				textBox.Select(newPos, 0);
				textBox.ScrollToCaret();
			}
		}

		private sealed class ComboBoxAltXHandler : AltXHandler
		{
			readonly ComboBox comboBox;
			public ComboBoxAltXHandler(ComboBox comboBox)
			{
				this.comboBox = comboBox;
				comboBox.KeyDown += delegate(object s, KeyEventArgs e) { HandleKeyDown(e); };
			}

			protected override int SelectionStart
			{
				get
				{
					return comboBox.SelectionStart;
				}
			}

			protected override string Text
			{
				get
				{
					return comboBox.Text;
				}
				set
				{
					comboBox.Text = value;
				}
			}

			protected override void SetIpLocation(int newPos)
			{
				comboBox.Select(newPos, 0);
			}
		}

		private sealed class HtmlTextBoxAltXHandler : AltXHandler
		{
			readonly HtmlTextBox textBox;
			public HtmlTextBoxAltXHandler(HtmlTextBox textBox)
			{
				this.textBox = textBox;
				textBox.AltXDown += delegate { ToggleHexValue(); };
			}

			protected override int SelectionStart
			{
				get
				{
					return textBox.SelectionStart;
				}
			}

			protected override string Text
			{
				get
				{
					return textBox.Text;
				}
				set
				{
					textBox.Text = value;
				}
			}

			protected override void SetIpLocation(int newPos)
			{
				textBox.Select(newPos, 0);
				textBox.ScrollToCaret();
			}
		}

		private sealed class HtmlEditableComboBoxAltXHandler : AltXHandler
		{
			readonly HtmlEditableComboBox comboBox;
			public HtmlEditableComboBoxAltXHandler(HtmlEditableComboBox comboBox)
			{
				this.comboBox = comboBox;
				comboBox.AltXDown += delegate { ToggleHexValue(); };
			}

			protected override int SelectionStart
			{
				get
				{
					return comboBox.SelectionStart;
				}
			}

			protected override string Text
			{
				get
				{
					return comboBox.Text;
				}
				set
				{
					comboBox.SetTextWithOutChangingComboOptions(value);
				}
			}

			protected override void SetIpLocation(int newPos)
			{
				comboBox.Select(newPos, 0);
			}
		}

		/// <summary>
		/// Hooks Alt-X into the HTML editor as an edit designer. It works on the text just before
		/// the caret, inside one element.
		/// </summary>
		private sealed class HtmlEditorAdaptorAltXHandler : AltXHandler, IHTMLEditDesigner
		{
			private const int S_OK = 0;
			private const int S_FALSE = 1;

			readonly IHtmlEditorAdaptor editorControl;
			readonly FormattedEditorControl editableCtrl;

			public HtmlEditorAdaptorAltXHandler(IHtmlEditorAdaptor editorControl, Control ctrl)
			{
				this.editorControl = editorControl;
				// The designer can be set only once the document is complete. It unsubscribes
				// after that, so it is attached a single time.
				editorControl.ReadyStateChanged += editorControl_ReadyStateChanged;
				editableCtrl = ctrl as FormattedEditorControl;
			}

			private void editorControl_ReadyStateChanged(object sender, ReadyStateChangedEventArgs e)
			{
				if (e.ReadyState == "complete")
				{
					editorControl.ReadyStateChanged -= editorControl_ReadyStateChanged;
					editorControl.SetEditDesigner(this);
				}
			}

			protected override int SelectionStart
			{
				get
				{
					IHTMLTxtRange selection = GetRangeSelection();
					if (selection == null)
						return 0;
					return selection.text == null ? 0 : selection.text.Length;
				}
			}

			protected override string Text
			{
				get
				{
					IHTMLTxtRange selection = GetRangeSelection();
					if (selection == null)
						return "";
					string text = selection.text;
					return text ?? "";
				}
				set
				{
					IHTMLTxtRange selection = GetRangeSelection();
					if (selection == null)
						return;
					selection.text = value;
					selection.select(); // This seems to be all that it takes to update stuff
				}
			}

			protected override void SetIpLocation(int newPos)
			{
				// There is nothing you can or should do for this.
			}

			/// <summary>
			/// In a read-only editor the text is never changed; the char's hex value is shown in a
			/// popup beside the selection instead.
			/// </summary>
			public override void ToggleHexValue()
			{
				if (editableCtrl == null || editableCtrl.Editable)
					// Do the default version.
					base.ToggleHexValue();
				else
				{
					// We want to give them the chance to see the hex value
					Point popupLocation = editableCtrl.HtmlEditor.SelectionScreenLocation;
					// Point.Empty means no selection location is known, so no popup is shown.
					if (popupLocation == Point.Empty)
						return;

					ToolStripDropDown popup = new ToolStripDropDown();
					popup.Items.Add(new ToolStripLabel(HexValueAtSelection));
					// The popup is shown later so the key event that started it finishes first.
					ProgressUtils.InvokeLaterOnUIThread(delegate
					{
						popup.Show(popupLocation.X + 5, popupLocation.Y);
					});
				}
			}

			private IHTMLTxtRange GetRangeSelection()
			{
				IHTMLTxtRange ret = HtmlUtilities.GetSelection(editorControl.HtmlDocument2);
				if (ret == null)
					return null;
				// Collapses to the caret and then stretches back up to 4 chars. SelectionStart is
				// then the length of that range, not a document offset.
				ret.collapse(false);
				HtmlUtilities.MakeRangeInsideSameParentElement(ret, -4, false);
				return ret;
			}

			public int PreHandleEvent(int inEvtDispId, IHTMLEventObj pIEventObj)
			{
				return S_FALSE;
			}

			public int PostHandleEvent(int inEvtDispId, IHTMLEventObj pIEventObj)
			{
				return S_FALSE;
			}

			public int TranslateAccelerator(int inEvtDispId, IHTMLEventObj pIEventObj)
			{
				// Returning S_OK stops the browser handling Alt-X itself.
				if (pIEventObj.EventType == "keydown" && pIEventObj.AltKey && pIEventObj.keyCode == (int)Keys.X)
				{
					ToggleHexValue();
					return S_OK;
				}
				return S_FALSE; // Leave all other translates alone.
			}

			public int PostEditorEventNotify(int inEvtDispId, IHTMLEventObj pIEventObj)
			{
				return S_FALSE;
			}
		}

		/// <summary>
		/// Sets up a handler so that Alt-X will toggle the current char in and out of Unicode hex code point.
		/// </summary>
		/// <param name="controls">The controls to handle</param>
		public static void Handle(params Control[] controls)
		{
			// The params form needs at least one control. Each one goes to the single-control
			// overload, which throws on an unsupported type.
			if (controls.Length == 0)
				throw new ArgumentException("You must specify at least one control to handle");

			foreach (Control ctrl in controls)
				Handle(ctrl);
		}

		public static AltXHandler Handle(Control ctrl)
		{
			// HtmlTextBox is tested before TextBox, so the HTML handler wins for it; this would
			// matter if it derives from TextBox.
			if (ctrl is HtmlTextBox)
				return new HtmlTextBoxAltXHandler((HtmlTextBox)ctrl);
			if (ctrl is TextBox)
				return new TextBoxAltXHandler((TextBox)ctrl);
			if (ctrl is ComboBox)
				return new ComboBoxAltXHandler((ComboBox)ctrl);
			if (ctrl is HtmlEditableComboBox)
				return new HtmlEditableComboBoxAltXHandler((HtmlEditableComboBox)ctrl);
			if (ctrl is FormattedEditorControl)
				return new HtmlEditorAdaptorAltXHandler(((FormattedEditorControl)ctrl).HtmlEditor, ctrl);
			if (ctrl is XmlDisplayControl)
				return new HtmlEditorAdaptorAltXHandler(((XmlDisplayControl)ctrl).HtmlEditor, ctrl);
			throw new ArgumentException("ctrl is not a type that the AltXHandler is able to handle");
		}

		/// <summary>
		/// Tries hex to char first, e.g. "00e9" before the caret becomes "é". If those 4 chars are
		/// not hex, the char before the caret becomes hex instead, e.g. "é" becomes "00E9".
		/// </summary>
		public virtual void ToggleHexValue()
		{
			int selStart = SelectionStart;
			string origText = Text;
			if (selStart >= 4)
			{
				// Take the previous 4 chars and convert them to unicode
				try
				{
					// Convert 4 hex bytes to a char
					int charVal = int.Parse(origText.Substring(selStart - 4, 4), NumberStyles.AllowHexSpecifier);
					// Values above FFFF lose their high bits here, because only 4 digits are ever
					// read.
					char newChar = (char)charVal;
					Text = origText.Substring(0, selStart - 4) + newChar + origText.Substring(selStart);
					// Four chars are replaced by one, so the caret moves back 3.
					SetIpLocation(selStart - 3);
					return;
				}
				catch (ArgumentException)
				{ }
				catch (FormatException)
				{ }
			}
			// Take the previous char and convert it to hex
			// Insert it into the Text (ahead of the cursor)
			string hexChars = HexValueAtSelection;
			if (string.IsNullOrEmpty(hexChars))
				return;
			// One char is replaced by four, so the caret moves forward 3.
			Text = origText.Substring(0, selStart - 1) + hexChars + origText.Substring(selStart);
			SetIpLocation(selStart + 3);
		}

		private void HandleKeyDown(KeyEventArgs e)
		{
			// Search for the Alt-X
			if (e.KeyCode == Keys.X && e.Modifiers == Keys.Alt)
			{
				// Stops the 'x' from also being typed.
				e.SuppressKeyPress = true;
				ToggleHexValue();
			}
		}

		protected string HexValueAtSelection
		{
			get
			{
				int selStart = SelectionStart;
				string origText = Text;
				if (selStart < 1)
					return "";
				// X4 pads to at least 4 upper-case digits, e.g. 'A' gives "0041".
				return string.Format("{0:X4}", (int)origText[selStart - 1]);
			}
		}

		protected abstract int SelectionStart { get; }		// Get length of current selection
		protected abstract string Text { get; set; }		// Set/get the current text
		protected abstract void SetIpLocation(int newPos);	// Set the insertion point location
	}
}
