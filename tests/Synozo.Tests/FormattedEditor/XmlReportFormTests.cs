/*
 * Tests XmlReportForm, which shows report XML through an XSLT that may call Localize from
 * "urn:extensions", and which can save the shown page as an HTML file. The test waits until the
 * page holds the last item, then clicks the form's Save as HTML button. The save dialog opened by
 * that click is modal, so a timer presses its Save button from inside the dialog's message loop.
 * After the form closes, the file is read, checked for the CSS and the items, and deleted.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Synozo.FormattedEditor;
using Synozo.Tests.Adaptor;
using Xunit;

namespace Synozo.Tests.FormattedEditor
{
	[Collection("UI")]
	public class XmlReportFormTests
	{
		const string Xslt =
			"<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform' xmlns:extensions='urn:extensions' exclude-result-prefixes='extensions'>" +
			"<xsl:output method='html'/>" +
			"<xsl:template match='/report'><h1><xsl:value-of select=\"extensions:Localize('Checks')\"/></h1>" +
			"<xsl:for-each select='item'><p><xsl:value-of select='.'/></p></xsl:for-each></xsl:template>" +
			"</xsl:stylesheet>";

		[Fact]
		public void DisplaysXmlThroughXsltAndSavesItAsHtml()
		{
			// A GUID in the name keeps runs from writing to the same temporary file.
			string file = Path.Combine(Path.GetTempPath(), "report-" + Guid.NewGuid() + ".html");
			var form = new XmlReportForm();
			form.Setup("h1 { font-size: 12pt; }", Xslt);
			form.Display("<report><item>GEN 1:1 missing</item><item>EXO 2:3 repeated</item></report>");
			var body = new Func<string>(() => form.XmlDisplayControl.HtmlEditor.HtmlDocument2.GetBody().innerHTML);
			EditorHost.Run(form, () => form.XmlDisplayControl.HtmlEditor.IsDocumentLoaded && body().Contains("EXO 2:3"), () =>
			{
				// Line breaks are removed before comparing, because the HTML output may put them
				// between elements.
				Assert.Contains("<h1>Checks</h1><p>GEN 1:1 missing</p><p>EXO 2:3 repeated</p>", body().Replace("\n", ""));

				// Saved through the form's own button; the file dialog is answered by pressing its Save button.
				var dialog = (SaveFileDialog)typeof(XmlReportForm).GetField("uiSaveFileDialog", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
				dialog.FileName = file;
				// The timer fires on the UI thread's message loop, which keeps running while the
				// modal dialog is open, and it tries every 300 ms until it is disposed.
				var answer = new Timer { Interval = 300 };
				answer.Tick += (s, e) => PressSave();
				answer.Start();
				var toolStrip = form.Controls.OfType<ToolStrip>().Single();
				toolStrip.Items.Cast<ToolStripItem>().Single(item => item.Text == "&Save as HTML...").PerformClick();
				// PerformClick returns only after the dialog has closed, so the timer is disposed
				// once the save is done.
				answer.Dispose();
			});

			string saved = File.ReadAllText(file, Encoding.UTF8);
			File.Delete(file);
			Assert.Contains("h1 { font-size: 12pt; }", saved);
			Assert.Contains("<p>GEN 1:1 missing</p>", saved);
			// The saved file must not contain the "<!-- body -->" marker.
			Assert.DoesNotContain("<!-- body -->", saved);
		}

		static void PressSave()
		{
			// Copies the open forms to a list first, because pressing Save can close a form while
			// the loop is still going through them.
			foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
			{
				// Removing '&' lets a mnemonic caption such as "&Save" match "Save".
				var save = Descendants(open).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == "Save");
				if (save != null)
					save.PerformClick();
			}
		}

		/// <summary>
		/// Yields every nested control lazily, each parent before its children.
		/// </summary>
		static System.Collections.Generic.IEnumerable<Control> Descendants(Control parent)
		{
			foreach (Control child in parent.Controls)
			{
				yield return child;
				foreach (Control grandChild in Descendants(child))
					yield return grandChild;
			}
		}
	}
}
