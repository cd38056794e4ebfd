using System;
using System.Windows.Forms;
using NetLoc;

namespace Synozo
{
	/// <summary>
	/// The main window: a menu from which each screen and job of the program is opened.
	/// </summary>
	public class MainForm : Form
	{
		private readonly MenuStrip menu = new MenuStrip();
		private readonly string projectsFolder;

		public MainForm(string projectsFolder)
		{
			this.projectsFolder = projectsFolder;
			Name = "MainForm";
			Text = "Synozo";
			Width = 800;
			Height = 600;
			ToolStripMenuItem fileMenu = new ToolStripMenuItem("&File") { Name = "fileMenu" };
			fileMenu.DropDownItems.Add(new ToolStripMenuItem("E&xit", null, (s, e) => Close()) { Name = "exitMenuItem" });
			menu.Items.Add(fileMenu);
			ToolStripMenuItem toolsMenu = new ToolStripMenuItem("&Tools") { Name = "toolsMenu" };
			toolsMenu.DropDownItems.Add(new ToolStripMenuItem("&Debug Console", null, (s, e) => new Utilities.DebugConsole().Show(this)) { Name = "debugConsoleMenuItem" });
			toolsMenu.DropDownItems.Add(new ToolStripMenuItem("&HTML Test Tool", null, (s, e) => new quavitra.Tools.HtmlTestTool().Show(this)) { Name = "htmlTestToolMenuItem" });
			menu.Items.Add(toolsMenu);
			MainMenuStrip = menu;
			Controls.Add(menu);
			Localizer.Ctrl(this);
		}

		public string ProjectsFolder { get { return projectsFolder; } }
	}
}
