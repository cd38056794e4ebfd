/*
 * Lets the user link the project to a lexical application and, through it, to a project in that
 * application. The constructor greys out FieldWorks when it is not installed and starts on None,
 * or on FieldWorks if the project is already linked to it. On OK, the click handler asks the
 * chosen application for a project and stores the result in ChosenProject. Callers read
 * ChosenProject after the dialog returns OK.
 */
using System;
using System.Windows.Forms;
using NetLoc;

namespace Synozo.LexicalClient
{
	/// <summary>
	/// A simple form containing a few radio buttons. One for each of the lexical programs
	/// </summary>
	public class ChooseLexicalProviderForm : Form
	{
		private readonly ScrText scrText;
		private System.ComponentModel.IContainer components;
		private RadioButton rdoNone;
		private RadioButton rdoFieldWorks;
		private RadioButton rdoWeSay;
		private Button btnOk;
		private Button btnCancel;
		private RadioButton rdoSynozo;

		#region Constructor

		/// <summary>
		/// The public constructor chains to this one, so the radio buttons exist before it sets
		/// their state.
		/// </summary>
		private ChooseLexicalProviderForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Public Constructor
		/// </summary>
		/// <param name="scrText"></param>
		public ChooseLexicalProviderForm(ScrText scrText) : this()
		{
			this.scrText = scrText;
			// If FieldWorks's is installed, let the user use it. If not, tell him it's not.
			using (LexicalApp fwLexicalApp = LexicalApp.MakeApp(LexicalAppType.FieldWorks))
			{
				string strNotInstalled = Localizer.Str(" (Not installed)");
				if (!fwLexicalApp.IsInstalled)
				{
					rdoFieldWorks.Enabled = false;
					rdoFieldWorks.Text += strNotInstalled;
				}
				// None is checked first so one option is always selected. FieldWorks replaces it
				// only if the existing link is valid, FieldWorks is installed and the link names
				// FieldWorks.
				rdoNone.Checked = true; // Always available
				AssociatedLexicalProject assoc = scrText.AssociatedLexicalProject;
				if (assoc.IsValid && fwLexicalApp.IsInstalled &&
					assoc.ApplicationType == LexicalAppType.FieldWorks)
				{
					rdoFieldWorks.Checked = true;
				}
			}
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Stays null when None is chosen, so a null result with an OK dialog means no link.
		/// </summary>
		public AssociatedLexicalProject ChosenProject { get; private set; }

		#endregion

		#region Private Dialog functionality

		/// <summary>
		/// btnOk has DialogResult.OK, so the form closes after this handler unless the handler sets
		/// DialogResult back to None.
		/// </summary>
		private void btnOk_Click(object sender, EventArgs e)
		{
			if (rdoNone.Checked)
			{
				ChosenProject = null;
				return;
			}
			LexicalAppType chosenApp = LexicalAppType.Invalid;
			if (rdoSynozo.Checked)
				chosenApp = LexicalAppType.Synozo;
			else if (rdoFieldWorks.Checked)
				chosenApp = LexicalAppType.FieldWorks;
			else if (rdoWeSay.Checked)
				chosenApp = LexicalAppType.WeSay;

			using (LexicalApp lexicalApp = LexicalApp.MakeApp(chosenApp))
			{
				var proj = lexicalApp.ChooseProjectAssociation(scrText);
				// If no project is chosen in the provider, the dialog stays open so the user can
				// choose again or cancel.
				if (proj != null)
					ChosenProject = proj;
				else
					DialogResult = DialogResult.None;
			}
		}

		/// <summary>
		/// See base class
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.rdoNone = new RadioButton();
			this.rdoFieldWorks = new RadioButton();
			this.rdoWeSay = new RadioButton();
			this.btnOk = new Button();
			this.btnCancel = new Button();
			this.rdoSynozo = new RadioButton();
			this.SuspendLayout();
			//
			// rdoNone
			//
			this.rdoNone.AutoSize = true;
			this.rdoNone.Location = new System.Drawing.Point(13, 12);
			this.rdoNone.Name = "rdoNone";
			this.rdoNone.Size = new System.Drawing.Size(51, 17);
			this.rdoNone.TabIndex = 0;
			this.rdoNone.TabStop = true;
			this.rdoNone.Text = "&None";
			this.rdoNone.UseVisualStyleBackColor = true;
			//
			// rdoFieldWorks
			//
			this.rdoFieldWorks.AutoSize = true;
			this.rdoFieldWorks.Location = new System.Drawing.Point(13, 35);
			this.rdoFieldWorks.Name = "rdoFieldWorks";
			this.rdoFieldWorks.Size = new System.Drawing.Size(170, 17);
			this.rdoFieldWorks.TabIndex = 1;
			this.rdoFieldWorks.TabStop = true;
			this.rdoFieldWorks.Text = "&FieldWorks Language Explorer";
			this.rdoFieldWorks.UseVisualStyleBackColor = true;
			//
			// rdoWeSay
			//
			this.rdoWeSay.AutoSize = true;
			this.rdoWeSay.Location = new System.Drawing.Point(153, 12);
			this.rdoWeSay.Name = "rdoWeSay";
			this.rdoWeSay.Size = new System.Drawing.Size(101, 17);
			this.rdoWeSay.TabIndex = 2;
			this.rdoWeSay.TabStop = true;
			this.rdoWeSay.Text = "&WeSay (hidden)";
			this.rdoWeSay.UseVisualStyleBackColor = true;
			this.rdoWeSay.Visible = false;
			//
			// btnOk
			//
			this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(55, 85);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(75, 23);
			this.btnOk.TabIndex = 3;
			this.btnOk.Text = "OK";
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += btnOk_Click;
			//
			// btnCancel
			//
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(136, 85);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			//
			// rdoSynozo
			//
			this.rdoSynozo.AutoSize = true;
			this.rdoSynozo.Location = new System.Drawing.Point(13, 58);
			this.rdoSynozo.Name = "rdoSynozo";
			this.rdoSynozo.Size = new System.Drawing.Size(149, 17);
			this.rdoSynozo.TabIndex = 5;
			this.rdoSynozo.TabStop = true;
			this.rdoSynozo.Text = "Synozo LIFT File (hidden)";
			this.rdoSynozo.UseVisualStyleBackColor = true;
			this.rdoSynozo.Visible = false;
			//
			// ChooseLexicalProviderForm
			//
			this.AcceptButton = this.btnOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(266, 120);
			this.Controls.Add(this.rdoSynozo);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.rdoWeSay);
			this.Controls.Add(this.rdoFieldWorks);
			this.Controls.Add(this.rdoNone);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ChooseLexicalProviderForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Choose Associated Lexical Project";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
		#endregion
	}
}
