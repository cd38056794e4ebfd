/*
 * Shows a read-only HTML view of the differences between two USFM texts. Setup builds CSS from the
 * project's default font and text direction. It diffs the two texts and writes an HTML document:
 * unchanged tokens appear as plain text, and the tokens of one change kind, picked by forward, are
 * highlighted. Tokens of the other change kind are left out, so the view shows a single side. The
 * result is loaded into the embedded editor. In the designer the editor is hidden.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using System.Windows.Forms;
using NetLoc;
using System.Text;
using Utilities;
using Utilities.CSS;

namespace Synozo.UsfmDiff
{
	public class UsfmDiffControl : UserControl
	{
		private ScrText scrText;
		private IContainer components;
		private quavitra.HtmlEditorAdaptor uiHtmlEditor;
		
		public UsfmDiffControl()
		{
			InitializeComponent();
			Localizer.Ctrl(this);
			if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
			{
				this.uiHtmlEditor.Visible = false;
				this.BackColor = Color.White;
			}
		}

		public void Setup(ScrText scrText, int bookNum, string usfm1, string usfm2, bool forward)
		{
			this.scrText = scrText;

			StringBuilder sb = new StringBuilder();
			// The font face is declared only on Windows when the editor is Firefox-based.
			if (Platform.IsWindows && quavitra.HtmlEditorFactory.IsFireFox())
			{
				sb.AppendCssFontFace(scrText.DefaultFont);
			}
			sb.AppendLine(".usfm {");
			sb.AppendCssFontDetails(scrText.DefaultFont, scrText.DefaultFontSize, scrText.DefaultFontFeatureSettings, scrText.DefaultHtmlLang);
			if (scrText.RightToLeft)
				sb.AppendLine("direction: rtl;");
			sb.AppendLine("}");
			sb.AppendLine(".highlight { background:yellow; font-weight: bold; }");

			List<DiffToken> diff = DiffToken.DiffUsfm(scrText.ScrStylesheet(bookNum), scrText.CharacterCategorizer, usfm2, usfm1);

			var textWriter = new StringBuilder();
			var xmlWriter = XmlWriter.Create(textWriter);
			xmlWriter.WriteStartElement("html");
			xmlWriter.WriteStartElement("head");

			xmlWriter.WriteStartElement("style");
			xmlWriter.WriteAttributeString("type", "text/css");
			// The CSS is written inside an XML comment in the style element.
			xmlWriter.WriteComment(sb.ToString());
			xmlWriter.WriteEndElement();
			xmlWriter.WriteStartElement("body");
			xmlWriter.WriteAttributeString("contentEditable", "false");
			xmlWriter.WriteStartElement("div");
			xmlWriter.WriteAttributeString("class", "usfm");

			foreach (var d in diff)
			{
				if (d.Op == DiffTokenOps.None)
				{
					xmlWriter.WriteString(d.Token.ToUsfm());
				}
				else if ((d.Op == DiffTokenOps.Add && forward) || (d.Op == DiffTokenOps.Remove && !forward))
				{
					xmlWriter.WriteStartElement("span");
					xmlWriter.WriteAttributeString("class", "highlight");
					xmlWriter.WriteString(d.Token.ToUsfm());
					xmlWriter.WriteEndElement();
				}
			}
			
			// These close the four elements still open, innermost first.
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndElement();
			xmlWriter.Flush();

			uiHtmlEditor.LoadDocument(textWriter.ToString());
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.uiHtmlEditor = new quavitra.HtmlEditorAdaptor();
			this.SuspendLayout();
			// 
			// uiHtmlEditor
			// 
			this.uiHtmlEditor.DefaultComposeSettings.BackColor = Color.White;
			this.uiHtmlEditor.DefaultComposeSettings.DefaultFont = new Font("Arial", 10F);
			this.uiHtmlEditor.DefaultComposeSettings.Enabled = false;
			this.uiHtmlEditor.DefaultComposeSettings.ForeColor = Color.Black;
			this.uiHtmlEditor.DefaultPreamble = quavitra.EncodingType.UTF8;
			this.uiHtmlEditor.Dock = DockStyle.Fill;
			this.uiHtmlEditor.DocumentEncoding = quavitra.EncodingType.WindowsCurrent;
			this.uiHtmlEditor.Location = new Point(0, 0);
			this.uiHtmlEditor.Name = "uiHtmlEditor";
			this.uiHtmlEditor.SelectionAlignment = HorizontalAlignment.Left;
			this.uiHtmlEditor.SelectionBackColor = Color.Empty;
			this.uiHtmlEditor.SelectionBullets = false;
			this.uiHtmlEditor.SelectionFont = null;
			this.uiHtmlEditor.SelectionForeColor = Color.Empty;
			this.uiHtmlEditor.SelectionNumbering = false;
			this.uiHtmlEditor.Size = new Size(340, 238);
			this.uiHtmlEditor.TabIndex = 0;
			// 
			// UsfmDiffControl
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.uiHtmlEditor);
			this.Name = "UsfmDiffControl";
			this.Size = new Size(340, 238);
			this.ResumeLayout(false);
		}
	}
}
