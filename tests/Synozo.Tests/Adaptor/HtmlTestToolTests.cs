/*
 * Checks that the main form's Tools menu opens HtmlTestTool and that HTML typed into the tool's
 * text box shows up in its editor. The EditorHost.Run predicate also does the setup, on its first
 * call only: it clicks the menu item, finds the tool among the open forms, and writes the HTML.
 * After that it just polls until the editor is loaded and shows the typed text.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using quavitra;
using quavitra.Tools;
using Xunit;

namespace Synozo.Tests.Adaptor
{
	[Collection("UI")]
	public class HtmlTestToolTests
	{
		/// <summary>
		/// Depth-first search through all nested children that returns the first control of type T,
		/// or null when there is none.
		/// </summary>
		static T Find<T>(Control parent) where T : Control
		{
			foreach (Control child in parent.Controls)
			{
				var found = child as T ?? Find<T>(child);
				if (found != null)
					return found;
			}
			return null;
		}

		[Fact]
		public void MainFormMenuOpensTheToolWhichShowsTypedHtml()
		{
			var main = new MainForm();
			var tools = (ToolStripMenuItem)main.MainMenuStrip.Items["toolsMenu"];
			ToolStripItem item = tools.DropDownItems["htmlTestToolMenuItem"];
			HtmlTestTool tool = null;
			HtmlEditorAdaptor editor = null;
			EditorHost.Run(main, () =>
			{
				// The click must happen while the main form is running, so it is done inside the
				// first poll and skipped on every later one.
				if (tool == null)
				{
					item.PerformClick();
					tool = Application.OpenForms.OfType<HtmlTestTool>().Single();
					editor = Find<HtmlEditorAdaptor>(tool);
					Find<TextBox>(tool).Text = "<html><body><p>typed <b>here</b></p></body></html>";
				}
				return editor.ReadyState == "complete" && editor.HtmlDocument2.GetBody().innerText == "typed here";
			}, () =>
			{
				Assert.Contains("<b>here</b>", editor.HtmlDocument2.GetBody().innerHTML);
				// Closes the tool so that Application.OpenForms holds no HtmlTestTool for later
				// tests.
				tool.Close();
			});
		}
	}
}
