/*
 * A modal prompt with one field, whose OK button carries no DialogResult. Its handler sets
 * DialogResult.OK only after checking the text, so an invalid entry leaves the form open behind a
 * warning. Subclasses pass their own control to the protected constructor, and must override
 * FieldMaxLength when that control is not a TextBox.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using HelpSystem;
using NetLoc;
using Utilities;

namespace Synozo
{
	/// <summary>
	/// The input box (InputBoxForm.Show) with a plain text field: a prompt, the field, a help box
	/// and OK/Cancel. OK is refused, with a message, while the text is longer than FieldMaxLength
	/// or the Validator returns an error message for it.
	/// </summary>
	[WMClass("synozo", "Synozo")]
	public class TextInputBoxForm : Form, IInputBoxForm
	{
		private readonly Label uiPrompt = new Label { Name = "uiPrompt", AutoSize = true };
		private readonly TableLayoutPanel layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1 };
		/// <summary>
		/// Any Control; only FieldMaxLength assumes a TextBox.
		/// </summary>
		private readonly Control uiField;
		private HelpBoxControl helpBoxControl = new HelpBoxControl { Name = "helpBoxControl", Dock = DockStyle.Fill };
		private ScrText scrText;

		public TextInputBoxForm()
			: this(new TextBox())
		{
		}

		protected TextInputBoxForm(Control field)
		{
			uiField = field;
			uiField.Name = "uiField";
			uiField.Dock = DockStyle.Fill;
			// The Name follows the runtime type, so each subclass is named after itself.
			Name = GetType().Name;
			Width = 420;
			Height = 260;
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			StartPosition = FormStartPosition.CenterParent;
			var ok = new Button { Name = "uiOK", Text = "OK" };
			var cancel = new Button { Name = "uiCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
			ok.Click += uiOK_Click;
			var buttons = new FlowLayoutPanel { AutoSize = true, Anchor = AnchorStyles.Right, FlowDirection = FlowDirection.RightToLeft };
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(ok);
			// Rows: the prompt sized to content, the field fixed at 26 pixels, the help box taking
			// the rest, and the buttons sized to content.
			layout.RowStyles.Add(new RowStyle());
			layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 26F));
			layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			layout.RowStyles.Add(new RowStyle());
			layout.Controls.Add(uiPrompt, 0, 0);
			layout.Controls.Add(uiField, 0, 1);
			layout.Controls.Add(helpBoxControl, 0, 2);
			layout.Controls.Add(buttons, 0, 3);
			Controls.Add(layout);
			AcceptButton = ok;
			CancelButton = cancel;
			Localizer.Ctrl(this);
		}

		/// <summary>
		/// Returns an error message for the text, or null or empty to accept it; left null, only
		/// the length is checked.
		/// </summary>
		public Func<string, string> Validator { get; set; }

		public string PromptText
		{
			get { return uiPrompt.Text; }
			set { uiPrompt.Text = value; }
		}

		public string FieldText
		{
			get { return uiField.Text; }
			set { uiField.Text = value; }
		}

		public virtual int FieldMaxLength
		{
			// The cast throws InvalidCastException when the field is not a TextBox and a subclass
			// has not overridden this property.
			get { return ((TextBox)uiField).MaxLength; }
			set { ((TextBox)uiField).MaxLength = value; }
		}

		/// <summary>The project the text is for: the field shows the project's font.</summary>
		public ScrText ScrText
		{
			get { return scrText; }
			set
			{
				// value must not be null, since its font is read at once.
				scrText = value;
				uiField.Font = new Font(scrText.DefaultFont, scrText.DefaultFontSize);
			}
		}

		public HelpBoxControl HelpBoxControl
		{
			get { return helpBoxControl; }
			set
			{
				// The new help box takes the old one's cell in row 2.
				layout.Controls.Remove(helpBoxControl);
				helpBoxControl = value;
				layout.Controls.Add(helpBoxControl, 0, 2);
			}
		}

		private void uiOK_Click(object sender, EventArgs e)
		{
			// Text set through FieldText is not held to MaxLength, which only limits typing, so
			// the length is checked first. With a limit of 10 and 12 characters, the length
			// message shows and Validator is not called.
			string error = FieldText.Length > FieldMaxLength
				? string.Format(Localizer.Str("The text may have at most {0} characters."), FieldMaxLength)
				: Validator != null ? Validator(FieldText) : null;
			if (string.IsNullOrEmpty(error))
				DialogResult = DialogResult.OK;
			else
				MessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}
	}
}
