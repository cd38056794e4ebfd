/*
 * Opens a project in the main window and drives Project > Lexicon Project on a machine with no
 * lexicon program installed. The test checks that the menu item appears only once a project is
 * open. It also checks that clicking the item shows exactly one message box and leaves the project
 * without a valid associated lexical project.
 */
using System;
using System.Windows.Forms;
using Synozo.Tests.Synozo.Import;
using Synozo.Tests.Synozo.Projects;
using Xunit;

namespace Synozo.Tests.Synozo.Lexicon
{
	/// <summary>
	/// Project > Lexicon Project... on the open project, with no lexicon program installed here.
	/// </summary>
	[Collection("UI")]
	public class LexiconProjectTests : IDisposable
	{
		private readonly ProjectsFolder folder = new ProjectsFolder();

		public void Dispose()
		{
			folder.Dispose();
		}

		[Fact]
		public void WithNoLexiconProgramInstalledTheUserIsToldAndNothingIsAssociated()
		{
			Program.CopyMissingDataFiles(folder.Path);
			ScrText project = folder.OpenMatthewProject();
			using (MainForm form = new MainForm())
			{
				ToolStripMenuItem projectMenu = (ToolStripMenuItem)form.MainMenuStrip.Items["projectMenu"];
				// The lexicon item is not in the Project menu before a project is opened.
				Assert.Null(projectMenu.DropDownItems["lexiconProjectMenuItem"]);
				form.OpenProject(project);
				// The item is looked up while the drop-down is shown.
				projectMenu.ShowDropDown();
				ToolStripItem lexicon = projectMenu.DropDownItems["lexiconProjectMenuItem"];
				projectMenu.HideDropDown();

				// CloseWhile runs the click, closes the message boxes it raises, and returns one
				// entry per box, so exactly one box is expected.
				Assert.Equal(new[] { "Synozo" }, MessageBoxes.CloseWhile(lexicon.PerformClick));
				Assert.False(project.AssociatedLexicalProject.IsValid);
			}
		}
	}
}
