/*
 * Builds a base project whose settings name its notes, sidebars and merged study projects, opens
 * it in the main window, and runs Study Bible > Merge Book. MainWindowSteps runs the steps in
 * order; a step that returns false is tried again. The first step waits until the editor shows
 * book 40, checks the menu states, and queues the merge. The second step waits for the problem
 * list window, reads its text and closes it. The test then checks where the note and the sidebar
 * landed in STUDY's book and what the list reported.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Synozo.Tests.Synozo.Projects;
using Xunit;

namespace Synozo.Tests.Synozo.StudyBible
{
	/// <summary>
	/// Study Bible > Merge Book on a project whose settings name its notes, sidebars and merged
	/// projects.
	/// </summary>
	[Collection("UI")]
	public class MergeBookTests : IDisposable
	{
		private readonly ProjectsFolder folder = new ProjectsFolder();

		public void Dispose()
		{
			folder.Dispose();
		}

		[Fact]
		public void NotesGoAfterTheirQuotedTextSidebarsBeforeTheNextParagraphAndAnUnmatchedNoteIsListed()
		{
			folder.WriteProject("BASE", "<SBNotesTextName>NOTES</SBNotesTextName><SBSideBarsTextName>SIDEBARS</SBSideBarsTextName>" +
				"<SBMergedTextName>STUDY</SBMergedTextName>", "MAT",
				"\\id MAT Base\r\n\\c 1\r\n\\p\r\n\\v 1 This is the genealogy of Jesus.\r\n\\v 2 Abraham was the father of Isaac.\r\n" +
				"\\p\r\n\\v 3 Judah was the father of Perez.\r\n");
			// The first note's quoted text holds a marker (\+w ...\+w*), which is not part of the text it quotes.
			folder.WriteProject("NOTES", "", "MAT", "\\id MAT Notes\r\n\\c 1\r\n\\v 1\r\n" +
				"\\ef - \\fr 1:1 \\fk \\+w genealogy\\+w* \\ft A list of ancestors.\r\n\\v 3\r\n\\ef - \\fr 1:3 \\fk Rahab \\ft Not in the verse.\r\n");
			folder.WriteProject("SIDEBARS", "", "MAT", "\\id MAT Sidebars\r\n\\c 1\r\n\\v 2\r\n\\esb \\cat People\\cat*\r\n\\p The patriarchs.\r\n\\esbe\r\n");
			// STUDY starts with no book, so everything in its MAT file comes from the merge.
			folder.WriteProject("STUDY", "");
			Program.CopyMissingDataFiles(folder.Path);
			folder.Initialize();
			string listed = null;
			using (MainForm form = new MainForm())
			{
				form.OpenProject(ScrTextCollection.Get("BASE"));
				MainWindowSteps.Run(form, () =>
				{
					if (!MainWindowSteps.EditorShows(form, 40))
						return false;
					ToolStripMenuItem studyBibleMenu = (ToolStripMenuItem)form.MainMenuStrip.Items["studyBibleMenu"];
					studyBibleMenu.ShowDropDown();
					Assert.True(studyBibleMenu.DropDownItems["mergeBookMenuItem"].Enabled);
					Assert.False(studyBibleMenu.DropDownItems["markVerseFinishedMenuItem"].Enabled);
					studyBibleMenu.HideDropDown();
					// BeginInvoke queues the click, so this step returns before the merge runs and
					// opens its list window.
					form.BeginInvoke((Action)(() => studyBibleMenu.DropDownItems["mergeBookMenuItem"].PerformClick()));
					return true;
				}, () =>
				{
					Form list = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == "listForm");
					if (list == null)
						return false;
					listed = list.Controls["listText"].Text;
					list.Close();
					return true;
				});
			}

			string merged = File.ReadAllText(folder.BookFile("STUDY", "MAT"));
			// The note is placed right after the word "genealogy" quoted in its \fk; the \+w
			// marker around the quote is ignored in the match, and the note is closed with \ef*.
			Assert.Contains("\\v 1 This is the genealogy\\ef - \\fr 1:1 \\fk \\+w genealogy\\+w* \\ft A list of ancestors.\\ef* of Jesus.", merged);
			// The verse 2 sidebar is placed after verse 2's text and before the \p that opens
			// verse 3.
			Assert.Contains("\\v 2 Abraham was the father of Isaac.\r\n\\esb \\cat People\\cat*\r\n\\p The patriarchs.\\esbe\r\n\\p\r\n\\v 3 ", merged);
			// Two problems are listed: the note quoting "Rahab", which is not in verse 3, and
			// verse 3 ending up with no note.
			string[] problems = listed.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
			Assert.Equal(2, problems.Length);
			Assert.EndsWith(": Rahab", problems[0]);
			Assert.StartsWith("MAT 1:3: Original project has 1 note(s) in verse but merged project has 0 note(s)", problems[1]);
		}
	}
}
