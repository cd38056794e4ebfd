/*
 * Opens the debug console through the main form's Tools menu, finds it among the open forms and
 * runs a typed C# snippet in it. The snippet sums 1 to 4 and prints twice. The results show both
 * prints joined with one trailing line break.
 */
using System.Windows.Forms;
using Utilities;
using Xunit;

namespace Synozo.Tests.Utilities
{
	[Collection("UI")]
	public class DebugConsoleTests
	{
		[Fact]
		public void ConsoleOpenedFromTheMainMenuRunsATypedSnippet()
		{
			using (MainForm main = new MainForm())
			{
				main.Show();
				ToolStripMenuItem item = (ToolStripMenuItem)((ToolStripMenuItem)main.MainMenuStrip.Items["toolsMenu"]).DropDownItems["debugConsoleMenuItem"];
				item.PerformClick();
				DebugConsole console = null;
				foreach (Form form in Application.OpenForms)
					if (form is DebugConsole)
						console = (DebugConsole)form;
				Assert.NotNull(console);

				Button exec = (Button)console.Controls.Find("uiExec", true)[0];
				((TabControl)console.Controls.Find("uiTabControl", true)[0]).SelectedTab = (TabPage)exec.Parent;
				console.Controls.Find("uiCode", true)[0].Text = "int sum = 0; for (int i = 1; i <= 4; i++) sum += i; Print(\"sum {0}\", sum); Print(typeof(MainForm).Name);";
				exec.PerformClick();
				string results = console.Controls.Find("uiResults", true)[0].Text;
				console.Close();
				Assert.Equal("sum 10MainForm\n", results.Replace("\r\n", "\n"));
			}
		}
	}
}
