/*
 * Writes two projects into a projects folder, copies the program's data files into it and
 * initializes it before building the main window. The test checks that the Project menu lists each
 * project as "name - full name" in order, and that clicking the first entry opens that project in
 * the editor, showing only its first chapter.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Synozo.Tests.Synozo.Projects
{
	/// <summary>
	/// The main window's Project menu on the projects folder the start initialized.
	/// </summary>
	[Collection("UI")]
	public class MainFormProjectsTests : IDisposable
	{
		private readonly ProjectsFolder folder = new ProjectsFolder();

		public void Dispose()
		{
			folder.Dispose();
		}

		[Fact]
		public void ProjectMenuListsTheFoldersProjectsAndOpensOne()
		{
			folder.WriteProject("ABC", "", "MAT", ProjectsFolder.Matthew);
			folder.WriteProject("XYZ", "");
			Program.CopyMissingDataFiles(folder.Path);
			// Initialize runs after the projects and data files are in place.
			folder.Initialize();
			using (MainForm form = new MainForm())
			{
				ToolStripMenuItem projectMenu = (ToolStripMenuItem)form.MainMenuStrip.Items["projectMenu"];
				Assert.Equal(new[] { "ABC - ABC test", "XYZ - XYZ test" },
					projectMenu.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));

				projectMenu.DropDownItems[0].PerformClick();

				Assert.Equal("ABC", form.Project.Name);
				Assert.Same(form.Project, form.Editor.ScriptureText);
				string shown = form.Editor.UsfmPane.Usfm;
				Assert.Contains("\\v 2 One b.", shown);
				// The later verse text "Two a." is not shown, so only the first chapter is open.
				Assert.DoesNotContain("Two a.", shown);
			}
		}
	}
}
