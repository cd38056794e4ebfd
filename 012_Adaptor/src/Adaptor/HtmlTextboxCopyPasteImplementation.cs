/*
 * Implements copy, cut, paste and delete-selection for an HtmlTextBox and an HtmlEditableComboBox,
 * working on plain text through the Windows Forms clipboard. Both classes follow one pattern. Copy
 * writes the selected substring to the clipboard. Cut deletes the selection only after Copy
 * succeeds. Paste replaces the selection with the clipboard text and puts the caret right after
 * the inserted part. The text box trims pasted text to fit MaxLength, while the combo box writes
 * its text without changing its options.
 */
using System.Windows.Forms;
using quavitra;
using System.Runtime.InteropServices;
using System;

namespace Adaptor
{
	/// <summary>
	/// implementation for use with html text boxes and html dropdown boxes
	/// </summary>
	public class HtmlTextBoxCopyPasteImplementation : IHtmlEditorCopyPaste
	{
		private HtmlTextBox _textBox;
		public HtmlTextBoxCopyPasteImplementation(HtmlTextBox textBox)
		{
			_textBox = textBox;
		}

		public bool Copy()
		{
			// An empty selection counts as a failed copy, so Cut also returns false and deletes
			// nothing.
			if (_textBox.SelectionLength == 0)
				return false;

			try
			{
				System.Windows.Forms.Clipboard.Clear();
				System.Windows.Forms.Clipboard.SetText(_textBox.Text.Substring(_textBox.SelectionStart, _textBox.SelectionLength));
				return true;
			}
			catch (ExternalException)
			{
				// The clipboard is locked by some external program.  Just fail quietly.
				return false;
			}
		}

		public bool Paste()
		{
			string text = Clipboard.GetText();
			if (text.Length > 0)
			{
				int selectionStart = _textBox.SelectionStart;
				string newText = _textBox.Text.Remove(selectionStart, _textBox.SelectionLength);
				// Room left once the selection is removed. For example, with MaxLength 10 and text
				// "abcdef" with "cd" selected, newText is "abef", so 6 characters fit and a longer
				// clipboard string is cut to its first 6.
				int availableLength = _textBox.MaxLength - newText.Length;
				// ReSharper disable PossibleLossOfFraction
				var allowedPasteLength = Math.Min(availableLength, text.Length);
				// ReSharper restore PossibleLossOfFraction
				if (allowedPasteLength > 0)
				{
					_textBox.Text = newText.Insert(selectionStart, text.Substring(0, allowedPasteLength));
					_textBox.SelectionStart = selectionStart + allowedPasteLength;
					_textBox.SelectionLength = 0;
					return true;
				}
			}
			return false;
		}

		public bool Cut()
		{
			if (Copy())
			{
				DeleteSelection();
				return true;
			}
			return false;
		}

		public void DeleteSelection()
		{
			// The start is saved before Text is replaced and restored afterward, so the caret ends
			// up where the deleted text began.
			int selectionStart = _textBox.SelectionStart;
			_textBox.Text = _textBox.Text.Remove(_textBox.SelectionStart, _textBox.SelectionLength);
			_textBox.SelectionStart = selectionStart;
			_textBox.SelectionLength = 0;
		}
	}

    // ReSharper disable InconsistentNaming
    /// <summary>
    /// implementation for use with html editable combo boxes
    /// </summary>
    public class HtmlEditableComboBoxCopyPasteImplementation : IHtmlEditorCopyPaste
    {
        private HtmlEditableComboBox _comboBox;

        public HtmlEditableComboBoxCopyPasteImplementation(HtmlEditableComboBox comboBox)
        {
            _comboBox = comboBox;
        }

        public bool Copy()
        {
            if (_comboBox.SelectionLength == 0)
                return false;

            try
            {
                System.Windows.Forms.Clipboard.Clear();
                System.Windows.Forms.Clipboard.SetText(_comboBox.Text.Substring(_comboBox.SelectionStart, _comboBox.SelectionLength));
                return true;
            }
            catch (ExternalException)
            {
                // The clipboard is locked by some external program.  Just fail quietly.
                return false;
            }
        }

        public bool Paste()
        {
            string text = Clipboard.GetText();
            if (text.Length == 0)
                return false;

            int selectionStart = _comboBox.SelectionStart;
            string newText = _comboBox.Text.Remove(selectionStart, _comboBox.SelectionLength);
            // No MaxLength limit is applied here, so the whole clipboard text is inserted.
            _comboBox.SetTextWithOutChangingComboOptions(newText.Insert(selectionStart, text));
            _comboBox.SelectionStart = selectionStart + text.Length;
            _comboBox.SelectionLength = 0;
            return true;
        }

        public bool Cut()
        {
            if (Copy())
            {
                DeleteSelection();
                return true;
            }
            return false;
        }

        public void DeleteSelection()
        {
            int selectionStart = _comboBox.SelectionStart;
            _comboBox.SetTextWithOutChangingComboOptions(_comboBox.Text.Remove(_comboBox.SelectionStart, _comboBox.SelectionLength));
            _comboBox.SelectionStart = selectionStart;
            _comboBox.SelectionLength = 0;
        }
    }
}
