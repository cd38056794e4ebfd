/*
 * Tests the main window's File menu and BookJobs, which import USX and SFM files as books of the
 * open project. Each test writes a project, copies the program's missing data files into the
 * projects folder and initializes it before getting the project, so that the import code has the
 * data it needs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Synozo.Tests.Synozo.Projects;
using Xunit;

namespace Synozo.Tests.Synozo.Import
{
	/// <summary>
	/// The main window's File menu jobs on the open project: importing books and backing up.
	/// </summary>
	[Collection("Projects")]
	public class BookJobsTests : IDisposable
	{
		private readonly ProjectsFolder folder = new ProjectsFolder();

		public void Dispose()
		{
			folder.Dispose();
		}

		[Fact]
		public void MenuOffersTheJobsOnceAProjectIsOpen()
		{
			folder.WriteProject("ABC", "", "MAT", ProjectsFolder.Matthew);
			Program.CopyMissingDataFiles(folder.Path);
			folder.Initialize();
			using (MainForm main = new MainForm())
			{
				// The menu is opened and closed around each check, so every Enabled value is read
				// with the drop-down open: first with no project, then after OpenProject.
				ToolStripMenuItem fileMenu = (ToolStripMenuItem)main.MainMenuStrip.Items["fileMenu"];
				fileMenu.ShowDropDown();
				Assert.False(fileMenu.DropDownItems["importBooksMenuItem"].Enabled);
				fileMenu.HideDropDown();

				main.OpenProject(ScrTextCollection.Get("ABC"));
				fileMenu.ShowDropDown();
				Assert.True(fileMenu.DropDownItems["importBooksMenuItem"].Enabled);
				Assert.True(fileMenu.DropDownItems["backUpProjectMenuItem"].Enabled);
				fileMenu.HideDropDown();
			}
		}

		[Fact]
		public void UsxAndSfmFilesAreImportedIntoTheProject()
		{
			folder.WriteProject("ABC", "", "MAT", ProjectsFolder.Matthew);
			Program.CopyMissingDataFiles(folder.Path);
			folder.Initialize();
			string usx = Path.Combine(folder.Path, "jhn.usx");
			File.WriteAllText(usx, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<usx version=\"2.0\"><book code=\"JHN\" style=\"id\">John</book>" +
				"<chapter number=\"1\" style=\"c\" /><para style=\"p\"><verse number=\"1\" style=\"v\" />In the beginning.</para></usx>");
			string sfm = Path.Combine(folder.Path, "mrk.sfm");
			File.WriteAllText(sfm, "\\id MRK\r\n\\c 1\r\n\\p\r\n\\v 1 Mark.\r\n");
			ScrText scrText = ScrTextCollection.Get("ABC");

			// The returned book numbers follow the order of the files: John (43) from the USX,
			// then Mark (41) from the SFM.
			List<int> imported = BookJobs.ImportBooks(scrText, new[] { usx, sfm }, true);

			Assert.Equal(new[] { 43, 41 }, imported.ToArray());
			Assert.Contains("In the beginning.", scrText.GetText(43));
			Assert.Contains("\\v 1 Mark.", scrText.GetText(41));
		}

		[Fact]
		public void UsxFilesChosenInTheMainWindowReplaceWholeBooksWithoutAsking()
		{
			folder.WriteProject("ABC", "", "GEN", "\\id GEN\r\n\\c 1\r\n\\p\r\n\\v 1 Chapter one.\r\n\\c 2\r\n\\p\r\n\\v 1 Old two.\r\n");
			Program.CopyMissingDataFiles(folder.Path);
			folder.Initialize();
			string usx = Path.Combine(folder.Path, "gen.usx");
			File.WriteAllText(usx, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<usx version=\"2.0\"><book code=\"GEN\" style=\"id\">Genesis</book>" +
				"<chapter number=\"2\" style=\"c\" /><para style=\"p\"><verse number=\"1\" style=\"v\" />New two.</para></usx>");
			ScrText scrText = ScrTextCollection.Get("ABC");

			// With no owner window, the import runs while CloseWhile closes and records every
			// message box it shows.
			List<string> boxes = MessageBoxes.CloseWhile(() => BookJobs.ImportChosenBooks(null, scrText, new[] { usx }));

			// only the box saying what was imported: no whole-book/chapters question for USX
			Assert.Equal(new[] { "Import books" }, boxes.ToArray());
			string genesis = scrText.GetText(1);
			Assert.Contains("New two.", genesis);
			// The USX holds only chapter 2, yet chapter 1 is gone too, so the whole book was
			// replaced.
			Assert.DoesNotContain("Chapter one.", genesis);
		}
	}
}
