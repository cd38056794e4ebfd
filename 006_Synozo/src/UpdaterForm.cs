/*
 * Shows a dialog with the descriptions of available software updates and opens their download
 * pages when the link is clicked. CheckForUpdateAsync queries on a new thread, ignores every
 * exception, and shows the dialog on the UI thread only when the query returns at least one
 * update. CheckForUpdateSync queries on the calling thread. It tells the user in a message box
 * when there is nothing new, and returns false when the query failed or threw. The constructor
 * joins the description of each update, preferring the current localizer language and falling back
 * to English.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NetLoc;
using Utilities;
using Utilities.Progress;

namespace Synozo
{
	[WMClass("synozo", "Synozo")]
	public class UpdaterForm : Form
	{
		List<UpdateInfo.Update> updates;
		private IContainer components;
		private TableLayoutPanel tableLayoutPanel1;
		private Button uiClose;
		private TextBox uiDesc;
		private LinkLabel uiLink;
		private Label label1;

		public UpdaterForm(List<UpdateInfo.Update> updates)
		{
			InitializeComponent();
			Localizer.Ctrl(this);
			this.updates = updates;
			foreach (UpdateInfo.Update u in updates)
			{
				// Each update needs a description in the current language or in English; if it has
				// neither, First throws and the form is not built.
				if (u.Descriptions.Exists(t => t.LangId == Localizer.Default.LanguageId))
					uiDesc.Text += u.Descriptions.First(t => t.LangId == Localizer.Default.LanguageId).Text;
				else
					uiDesc.Text += u.Descriptions.First(t => t.LangId == "en").Text;

				// A blank line separates the descriptions of consecutive updates.
				uiDesc.Text += "\r\n\r\n";
			}
		}

		public static void CheckForUpdateAsync(UpdateInfo.Priorities minPriority)
		{
			var thread = new Thread(() =>
			{
				try
				{
					var updates = UpdateInfo.GetUpdates(minPriority);
					if (updates.Count != 0)
						ProgressUtils.InvokeOnUIThread(() =>
						{
							using (var f = new UpdaterForm(updates))
								f.ShowDialog();
						});
				}
				catch (Exception)
				{
				}
			});
			thread.Start();
		}

		public static bool CheckForUpdateSync(UpdateInfo.Priorities minPriority)
		{
			try
			{
				var updates = UpdateInfo.GetUpdates(minPriority);
				// This is checked before Count, so a failed query is reported as false and never
				// as "up-to-date".
				if (!UpdateInfo.LastQuerySuccessful)
					return false;

				if (updates.Count == 0)
				{
					MessageBox.Show(Localizer.Str("Application is up-to-date."), Localizer.Str("Software Updates"),
						MessageBoxButtons.OK, MessageBoxIcon.Information);
					Trace.TraceInformation("~~~ {0}", "Application is up-to-date.");
					return true;
				}

				using (var f = new UpdaterForm(updates))
					f.ShowDialog();

				return true;
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e.Message);
				return false;
			}
		}

		/// <summary>
		/// Opens every website of every update, one after another. When a launch fails, the failure
		/// is traced and asserted, the URL is put on the clipboard and the user is told to paste
		/// it, and the loop goes on with the next URL.
		/// </summary>
		private void uiLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			foreach (var update in updates)
			{
				foreach (var url in update.Website)
				{
					try
					{
						Process.Start("explorer.exe", url);
					}
					catch (Win32Exception x)
					{
						Trace.TraceError("Failed to launch {0}", url);
						Trace.TraceError("NativeErrorCode:{0}", x.NativeErrorCode);
						Trace.Fail("Failed to launch update");
						if (SynozoUtils.CopyToClipboard(url))
							MessageBox.Show(
								Localizer.Str(
									"The URL of the update has been copied to your clipboard. Please open a browser window " +
									"and paste it in the address bar."), Localizer.Str("Synozo"));
					}
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(UpdaterForm));
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.uiClose = new Button();
			this.uiDesc = new TextBox();
			this.label1 = new Label();
			this.uiLink = new LinkLabel();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tableLayoutPanel1.ColumnCount = 2;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.uiClose, 1, 3);
			this.tableLayoutPanel1.Controls.Add(this.uiDesc, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.uiLink, 0, 1);
			this.tableLayoutPanel1.Location = new System.Drawing.Point(12, 12);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 4;
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(387, 220);
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// uiClose
			// 
			this.uiClose.DialogResult = DialogResult.Cancel;
			this.uiClose.Location = new System.Drawing.Point(294, 194);
			this.uiClose.Name = "uiClose";
			this.uiClose.Size = new System.Drawing.Size(90, 23);
			this.uiClose.TabIndex = 0;
			this.uiClose.Text = "Close";
			this.uiClose.UseVisualStyleBackColor = true;
			// 
			// uiDesc
			// 
			this.uiDesc.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tableLayoutPanel1.SetColumnSpan(this.uiDesc, 2);
			this.uiDesc.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.uiDesc.Location = new System.Drawing.Point(3, 29);
			this.uiDesc.Multiline = true;
			this.uiDesc.Name = "uiDesc";
			this.uiDesc.ReadOnly = true;
			this.uiDesc.ScrollBars = ScrollBars.Vertical;
			this.uiDesc.Size = new System.Drawing.Size(381, 159);
			this.uiDesc.TabIndex = 1;
			// 
			// label1
			// 
			this.label1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.label1.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.label1, 2);
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(3, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(381, 13);
			this.label1.TabIndex = 3;
			this.label1.Text = "A software update is available. Click on the link below to download it.";
			// 
			// uiLink
			// 
			this.uiLink.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.uiLink, 2);
			this.uiLink.Location = new System.Drawing.Point(3, 13);
			this.uiLink.Name = "uiLink";
			this.uiLink.Size = new System.Drawing.Size(104, 13);
			this.uiLink.TabIndex = 2;
			this.uiLink.TabStop = true;
			this.uiLink.Text = "Download Update(s)";
			this.uiLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.uiLink_LinkClicked);
			// 
			// UpdaterForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.uiClose;
			this.ClientSize = new System.Drawing.Size(411, 244);
			this.Controls.Add(this.tableLayoutPanel1);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "UpdaterForm";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Update Available";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
