using System;
using System.Windows.Forms;
using Utilities;

namespace Synozo.ScriptureEditor
{
	/// <summary>
	/// Prompts the user to enter a character or indicate they want an automatical generated or hidden caller
	/// </summary>
	[WMClass("synozo", "Synozo")]
	public partial class NoteCallerForm : Form
	{
		/// <summary>
		/// "+" asks for an automatic caller and "-" for a hidden one. Any other text is a custom
		/// caller.
		/// </summary>
		private const string automaticCaller = "+";
		private const string hiddenCaller = "-";

		/// <summary>
		/// Setting Checked raises the CheckedChanged handlers, and these overwrite CallerText.
		/// </summary>
		public NoteCallerForm(string txtCaller)
		{
			InitializeComponent();
			NetLoc.Localizer.Ctrl(this);
			CallerText = txtCaller;
			rdoAutomatic.Checked = (CallerText.Equals(automaticCaller));
			rdoHidden.Checked = (CallerText.Equals(hiddenCaller));
			rdoCustom.Checked = !rdoAutomatic.Checked && !rdoHidden.Checked;
			// Uses the txtCaller parameter because CallerText may already have been replaced by
			// the handlers above.
			txtBoxCustomCaller.Text = (!rdoCustom.Checked) ? string.Empty : txtCaller;
		}

		/// <summary>
		/// Leaves CallerText null and no option selected.
		/// </summary>
		private NoteCallerForm()
		{
			InitializeComponent();
			NetLoc.Localizer.Ctrl(this);
		}

		public string CallerText { get; private set; }

		/// <summary>
		/// Sets the footnote caller to the automatically generated caller
		/// </summary>
		private void rdoAutomatic_CheckedChanged(object sender, EventArgs e)
		{
			CallerText = automaticCaller;
			UpdateCustomCaller();
		}

		/// <summary>
		/// Sets the footnote caller to a hidden caller
		/// </summary>
		private void rdoHidden_CheckedChanged(object sender, EventArgs e)
		{
			CallerText = hiddenCaller;
			UpdateCustomCaller();
		}

		/// <summary>
		/// Sets the footnote caller to a custom character
		/// </summary>
		private void rdoCustom_CheckedChanged(object sender, EventArgs e)
		{
			CallerText = txtBoxCustomCaller.Text;
			UpdateCustomCaller();
		}

		/// <summary>
		/// Checks to make sure they provide a character if they select the custom caller then sets the dialog result to OK
		/// </summary>
		private void btnOk_Click(object sender, EventArgs e)
		{
			// The custom text is re-read because Validated may not have run when OK is triggered
			// with Enter as the AcceptButton.
			if (rdoCustom.Checked)
				CallerText = txtBoxCustomCaller.Text;
			// An empty custom caller keeps the dialog open, since DialogResult is not set.
			if (rdoCustom.Checked && String.IsNullOrEmpty(CallerText))
			{
				MessageBox.Show(NetLoc.Localizer.Str("When Custom Marker is selected, a character must be specified."),
					NetLoc.Localizer.Str("Synozo"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}
			// Setting DialogResult closes the modal dialog.
			DialogResult = DialogResult.OK;
		}

		private void txtBoxCustomCaller_Validated(object sender, EventArgs e)
		{
			CallerText = txtBoxCustomCaller.Text;
			UpdateCustomCaller();
		}

		/// <summary>
		/// Only allow custom formatting if we are using the Custom Caller
		/// </summary>
		private void UpdateCustomCaller()
		{
			txtBoxCustomCaller.Enabled = rdoCustom.Checked;
		}
	}
}
