using System;
using System.Linq;
using System.Windows.Forms;
using NetLoc;

namespace Synozo
{
	/// <summary>
	/// The main window: a menu from which each screen and job of the program is opened.
	/// </summary>
	public class MainForm : Form
	{
		private readonly MenuStrip menu = new MenuStrip { Name = "menuStrip" };
		private readonly ToolStripMenuItem projectMenu = new ToolStripMenuItem("&Project") { Name = "projectMenu" };
		private readonly TextBox projectView = new TextBox
		{
			Name = "projectView", Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both,
			WordWrap = false, Dock = DockStyle.Fill, Visible = false
		};
		private ScrText project;

		public MainForm()
		{
			Name = "MainForm";
			Text = "Synozo";
			Width = 800;
			Height = 600;
			ToolStripMenuItem fileMenu = new ToolStripMenuItem("&File") { Name = "fileMenu" };
			ToolStripMenuItem importBooksItem = new ToolStripMenuItem("&Import Books...", null, (s, e) => { BookJobs.ChooseAndImportBooks(this, project); if (project != null) OpenProject(project); }) { Name = "importBooksMenuItem" };
			ToolStripMenuItem backUpItem = new ToolStripMenuItem("&Back Up Project...", null, (s, e) => BookJobs.ChooseAndBackUp(this, project)) { Name = "backUpProjectMenuItem" };
			fileMenu.DropDownItems.AddRange(new ToolStripItem[] { importBooksItem, backUpItem });
			fileMenu.DropDownOpening += (s, e) => importBooksItem.Enabled = backUpItem.Enabled = project != null;
			fileMenu.DropDownItems.Add(new ToolStripMenuItem("E&xit", null, (s, e) => Close()) { Name = "exitMenuItem" });
			menu.Items.Add(fileMenu);
			projectMenu.DropDownOpening += (s, e) => ListProjects();
			ListProjects();
			menu.Items.Add(projectMenu);
			ToolStripMenuItem toolsMenu = new ToolStripMenuItem("&Tools") { Name = "toolsMenu" };
			toolsMenu.DropDownItems.Add(new ToolStripMenuItem("&Debug Console", null, (s, e) => new Utilities.DebugConsole().Show(this)) { Name = "debugConsoleMenuItem" });
			toolsMenu.DropDownItems.Add(new ToolStripMenuItem("&HTML Test Tool", null, (s, e) => new quavitra.Tools.HtmlTestTool().Show(this)) { Name = "htmlTestToolMenuItem" });
			toolsMenu.DropDownItems.Add(new ToolStripMenuItem("Disable &Internet Access", null, (s, e) => ServiceJobs.ToggleInternetAccess((ToolStripMenuItem)s)) { Name = "disableInternetMenuItem", Checked = InternetDisabler.Active });
			toolsMenu.DropDownItems.Add(new ToolStripMenuItem("&Simplified Menus", null, (s, e) => ServiceJobs.ToggleSimplifiedMenus((ToolStripMenuItem)s)) { Name = "simplifiedMenusMenuItem", Checked = SafeMode.SafeModeManager.Default.SafeMode });
			toolsMenu.DropDownItems.Add(new ToolStripMenuItem("&Edit Simplified Menus", null, (s, e) => ServiceJobs.ToggleEditSimplifiedMenus((ToolStripMenuItem)s, menu)) { Name = "editSimplifiedMenusMenuItem" });
			menu.Items.Add(toolsMenu);
			ToolStripMenuItem helpMenu = new ToolStripMenuItem("&Help") { Name = "helpMenu" };
			helpMenu.DropDownItems.Add(new ToolStripMenuItem("Check for &Updates...", null, (s, e) => ServiceJobs.CheckForUpdates(this)) { Name = "checkForUpdatesMenuItem" });
			menu.Items.Add(helpMenu);
			MainMenuStrip = menu;
			Controls.Add(projectView);
			Controls.Add(menu);
			Localizer.Ctrl(this);
		}

		/// <summary>The project last opened from the Project menu, or null.</summary>
		public ScrText Project { get { return project; } }

		/// <summary>
		/// One item per project of the projects folder (ScrTextCollection), in name order.
		/// </summary>
		private void ListProjects()
		{
			projectMenu.DropDownItems.Clear();
			foreach (ScrText scrText in ScrTextCollection.ScrTexts(true, true))
			{
				ScrText item = scrText;
				projectMenu.DropDownItems.Add(new ToolStripMenuItem(item.Name + " - " + item.FullName, null,
					(s, e) => OpenProject(item)) { Name = "project_" + item.Name });
			}
			if (projectMenu.DropDownItems.Count == 0)
				projectMenu.DropDownItems.Add(new ToolStripMenuItem(Localizer.Str("(no projects)")) { Enabled = false });
		}

		/// <summary>
		/// Opens a project: for now a read-only view of its settings, its books and the first
		/// chapter of its first book.
		/// </summary>
		public void OpenProject(ScrText scrText)
		{
			project = scrText;
			Text = "Synozo - " + scrText.Name;
			string[] books = scrText.BooksPresentSet.SelectedBookNumbers.Select(n => Canon.BookNumberToId(n)).ToArray();
			string firstChapter = books.Length == 0 ? "" :
				scrText.GetText(new VerseRef(books[0], "1", "0", scrText.Versification), true, true);
			projectView.Text = string.Join("\r\n", new[]
			{
				scrText.Name + " - " + scrText.FullName,
				Localizer.Str("Language") + ": " + scrText.Language,
				Localizer.Str("Folder") + ": " + scrText.Directory,
				Localizer.Str("Editable") + ": " + (scrText.Editable ? Localizer.Str("yes") : Localizer.Str("no")),
				Localizer.Str("Books") + ": " + string.Join(" ", books),
				"",
				firstChapter.Replace("\r\n", "\n").Replace("\n", "\r\n")
			});
			projectView.Visible = true;
		}
	}
}
