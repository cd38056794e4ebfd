namespace Synozo.ScriptureEditor
{
	partial class NoteCallerForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NoteCallerForm));
			this.rdoAutomatic = new System.Windows.Forms.RadioButton();
			this.rdoHidden = new System.Windows.Forms.RadioButton();
			this.rdoCustom = new System.Windows.Forms.RadioButton();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOk = new System.Windows.Forms.Button();
			this.txtBoxCustomCaller = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// rdoAutomatic
			// 
			this.rdoAutomatic.AutoSize = true;
			this.rdoAutomatic.Location = new System.Drawing.Point(13, 13);
			this.rdoAutomatic.Name = "rdoAutomatic";
			this.rdoAutomatic.Size = new System.Drawing.Size(166, 17);
			this.rdoAutomatic.TabIndex = 0;
			this.rdoAutomatic.TabStop = true;
			this.rdoAutomatic.Text = "&Automatically-generated caller";
			this.rdoAutomatic.UseVisualStyleBackColor = true;
			this.rdoAutomatic.CheckedChanged += new System.EventHandler(this.rdoAutomatic_CheckedChanged);
			// 
			// rdoHidden
			// 
			this.rdoHidden.AutoSize = true;
			this.rdoHidden.Location = new System.Drawing.Point(13, 37);
			this.rdoHidden.Name = "rdoHidden";
			this.rdoHidden.Size = new System.Drawing.Size(87, 17);
			this.rdoHidden.TabIndex = 1;
			this.rdoHidden.TabStop = true;
			this.rdoHidden.Text = "&Hidden caller";
			this.rdoHidden.UseVisualStyleBackColor = true;
			this.rdoHidden.CheckedChanged += new System.EventHandler(this.rdoHidden_CheckedChanged);
			// 
			// rdoCustom
			// 
			this.rdoCustom.AutoSize = true;
			this.rdoCustom.Location = new System.Drawing.Point(13, 61);
			this.rdoCustom.Name = "rdoCustom";
			this.rdoCustom.Size = new System.Drawing.Size(88, 17);
			this.rdoCustom.TabIndex = 2;
			this.rdoCustom.TabStop = true;
			this.rdoCustom.Text = "&Custom caller";
			this.rdoCustom.UseVisualStyleBackColor = true;
			this.rdoCustom.CheckedChanged += new System.EventHandler(this.rdoCustom_CheckedChanged);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(227, 84);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// btnOk
			// 
			this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOk.Location = new System.Drawing.Point(146, 84);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(75, 23);
			this.btnOk.TabIndex = 4;
			this.btnOk.Text = "OK";
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// txtBoxCustomCaller
			// 
			this.txtBoxCustomCaller.Location = new System.Drawing.Point(121, 58);
			this.txtBoxCustomCaller.Name = "txtBoxCustomCaller";
			this.txtBoxCustomCaller.Size = new System.Drawing.Size(40, 20);
			this.txtBoxCustomCaller.TabIndex = 5;
			this.txtBoxCustomCaller.Validated += new System.EventHandler(this.txtBoxCustomCaller_Validated);
			// 
			// NoteCallerForm
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(314, 119);
			this.Controls.Add(this.txtBoxCustomCaller);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.rdoCustom);
			this.Controls.Add(this.rdoHidden);
			this.Controls.Add(this.rdoAutomatic);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "NoteCallerForm";
			this.Text = "Footnote Caller";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.RadioButton rdoAutomatic;
		private System.Windows.Forms.RadioButton rdoHidden;
		private System.Windows.Forms.RadioButton rdoCustom;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.TextBox txtBoxCustomCaller;
	}
}
