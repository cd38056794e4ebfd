/*
 * A report window that hosts an XmlDisplayControl under a toolbar with Print and Save as HTML
 * buttons. Setup only forwards the CSS and XSLT to the display control, and Display hands it the
 * XML. When auto-print is on, the print request goes through Perform, so it waits until the page
 * has loaded and the XML has been rendered.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using NetLoc;
using Synozo;
using Utilities;

namespace Synozo.FormattedEditor
{
	[WMClass("synozo", "Synozo")]
	public class XmlReportForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Read by Display, so it must be set before Display is called.
		/// </summary>
		public bool PerformAutoPrint = false;

		public XmlReportForm()
		{
			this.InitializeComponent();
			Localizer.Ctrl(this);
		}

		/// <summary>
		/// Setup a form that can be used for generating xml reports.
		/// </summary>
		public void Setup(string css, XslCompiledTransform xsl)
		{
			this.uiXmlDisplayControl.Setup(css, xsl);
		}

		public void Setup(string css, string xslt)
		{
			this.uiXmlDisplayControl.Setup(css, xslt);
		}

		public XmlDisplayControl XmlDisplayControl
		{
			get { return uiXmlDisplayControl; }
		}

		/// <summary>
		/// Display an xml report.
		/// </summary>
		public void Display(string xml)
		{
			// Before setup completes this only stores the XML; the display control renders it once
			// its page has loaded.
			this.uiXmlDisplayControl.Xml = xml;

			if (PerformAutoPrint)
			{
				// Queued until loading completes when called early, so the print runs after the
				// transformed XML is in the page; otherwise it prints at once.
				this.uiXmlDisplayControl.Perform(() => this.uiXmlDisplayControl.HtmlEditor.Print(false));
			}
		}

		#region Innards

		private void printToolStripButton_Click(object sender, EventArgs e)
		{
			uiXmlDisplayControl.HtmlEditor.Print(false);
		}

		private void saveToolStripButton_Click(object sender, EventArgs e)
		{
			// Writes the rebuilt page as UTF-8; if the document has not loaded yet, GetHtmlSource
			// returns an empty string and an empty file is written.
			if (this.uiSaveFileDialog.ShowDialog() == DialogResult.OK)
			{
				File.WriteAllText(this.uiSaveFileDialog.FileName, this.uiXmlDisplayControl.GetHtmlSource(), Encoding.UTF8);
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(
				typeof (XmlReportForm));
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.printToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.saveToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.uiXmlDisplayControl = new Synozo.FormattedEditor.XmlDisplayControl();
			this.uiSaveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStrip1
			// 
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
			                               	{
			                               		this.printToolStripButton,
			                               		this.toolStripSeparator1,
			                               		this.saveToolStripButton
			                               	});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(582, 25);
			this.toolStrip1.TabIndex = 0;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// printToolStripButton
			// 
			this.printToolStripButton.Image = ((System.Drawing.Image) (resources.GetObject("printToolStripButton.Image")));
			this.printToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.printToolStripButton.Name = "printToolStripButton";
			this.printToolStripButton.Size = new System.Drawing.Size(52, 22);
			this.printToolStripButton.Text = "&Print";
			this.printToolStripButton.Click += new System.EventHandler(this.printToolStripButton_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// saveToolStripButton
			// 
			this.saveToolStripButton.Image = ((System.Drawing.Image) (resources.GetObject("saveToolStripButton.Image")));
			this.saveToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.saveToolStripButton.Name = "saveToolStripButton";
			this.saveToolStripButton.Size = new System.Drawing.Size(110, 22);
			this.saveToolStripButton.Text = "&Save as HTML...";
			this.saveToolStripButton.Click += new System.EventHandler(this.saveToolStripButton_Click);
			// 
			// uiXmlDisplayControl
			// 
			this.uiXmlDisplayControl.BackColor = System.Drawing.Color.White;
			this.uiXmlDisplayControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uiXmlDisplayControl.Location = new System.Drawing.Point(0, 25);
			this.uiXmlDisplayControl.Margin = new System.Windows.Forms.Padding(2);
			this.uiXmlDisplayControl.Name = "uiXmlDisplayControl";
			this.uiXmlDisplayControl.Size = new System.Drawing.Size(582, 440);
			this.uiXmlDisplayControl.TabIndex = 1;
			// 
			// uiSaveFileDialog
			// 
			this.uiSaveFileDialog.DefaultExt = "html";
			this.uiSaveFileDialog.Filter = "HTML Files|*.html|All files|*.*";
			// 
			// XmlReportForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(582, 465);
			this.Controls.Add(this.uiXmlDisplayControl);
			this.Controls.Add(this.toolStrip1);
			this.Icon = ((System.Drawing.Icon) (resources.GetObject("$this.Icon")));
			this.Margin = new System.Windows.Forms.Padding(2);
			this.Name = "XmlReportForm";
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton saveToolStripButton;
		private System.Windows.Forms.ToolStripButton printToolStripButton;
		private XmlDisplayControl uiXmlDisplayControl;
		private System.Windows.Forms.SaveFileDialog uiSaveFileDialog;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.ComponentModel.IContainer components;
		#endregion
	}
}
