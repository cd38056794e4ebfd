/*
 * Opens project ABC in the main window, opens Window > Text Collection, and in the selection
 * dialog adds XYZ and then ABC. It waits until the collection window has finished setting up, then
 * reads the HTML of its multi-resource editor and the main editor's reference. MainWindowSteps
 * runs the three steps in order; each one returns false until what it waits for is there. The
 * checks confirm that each project shows its own verse at that reference, in the order chosen.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Synozo.FormattedEditor;
using Synozo.Tests.Synozo.Projects;
using Xunit;

namespace Synozo.Tests.Synozo.TextCollection
{
	/// <summary>
	/// Window > Text Collection of the main window on its open project.
	/// </summary>
	[Collection("UI")]
	public class TextCollectionTests : IDisposable
	{
		private readonly ProjectsFolder folder = new ProjectsFolder();

		public void Dispose()
		{
			folder.Dispose();
		}

		[Fact]
		public void ShowsEachChosenProjectInOrderAtTheEditorsReference()
		{
			folder.WriteProject("ABC", "", "MAT", ProjectsFolder.Matthew);
			// XYZ has two verses in chapter 1, with plain one-word text that is easy to find in
			// the HTML.
			folder.WriteProject("XYZ", "", "MAT", "\\id MAT\r\n\\c 1\r\n\\p\r\n\\v 1 Uno.\r\n\\v 2 Dos.\r\n\\c 2\r\n\\p\r\n\\v 1 Tres.\r\n");
			Program.CopyMissingDataFiles(folder.Path);
			folder.Initialize();
			string html = null, reference = null;
			using (MainForm form = new MainForm())
			{
				form.OpenProject(ScrTextCollection.Get("ABC"));
				MainWindowSteps.Run(form, () =>
				{
					if (!MainWindowSteps.EditorShows(form, 40))
						return false;
					ToolStripMenuItem windowMenu = (ToolStripMenuItem)form.MainMenuStrip.Items["windowMenu"];
					// BeginInvoke queues the click, so this step returns before the selection
					// dialog opens.
					form.BeginInvoke((Action)(() => windowMenu.DropDownItems["textCollectionMenuItem"].PerformClick()));
					return true;
				}, () =>
				{
					// The projects are chosen as the window opens.
					ScrTextListSelectionForm dialog = Application.OpenForms.OfType<ScrTextListSelectionForm>().FirstOrDefault();
					if (dialog == null)
						return false;
					ListBox available = (ListBox)dialog.Controls["uiAvailable"];
					// Items are matched by project name; XYZ is added before ABC, and that order
					// is the one checked below.
					available.SelectedItem = "XYZ";
					((Button)dialog.Controls["uiAdd"]).PerformClick();
					available.SelectedItem = "ABC";
					((Button)dialog.Controls["uiAdd"]).PerformClick();
					((Button)dialog.Controls["uiOk"]).PerformClick();
					return true;
				}, () =>
				{
					TextCollectionWindow window = Application.OpenForms.OfType<TextCollectionWindow>().FirstOrDefault();
					// Waiting for SetupComplete keeps the HTML from being read before every text
					// has been shown.
					if (window == null || !window.Collection.SetupComplete)
						return false;
					html = window.Collection.Controls.Find("uiMultiResource", true).OfType<XmlEditorControl>().Single()
						.HtmlEditor.HtmlDocument2.GetBody().innerHTML;
					reference = form.Editor.Reference.ToString();
					window.Close();
					return true;
				});
			}
			// The editor opens the book at its first verse (or the next); each text shows that verse.
			string[] verses = reference == "MAT 1:1" ? new[] { "Uno.", "One a." } : new[] { "Dos.", "One b." };
			Assert.Contains("XYZ</a> <span class=\"verseref\">" + reference + "</span>", html);
			Assert.Contains("<!--XYZ-->" + verses[0], html);
			Assert.Contains("<!--ABC-->" + verses[1], html);
			// XYZ was added first, so its verse must come earlier in the HTML.
			Assert.True(html.IndexOf(verses[0]) < html.IndexOf(verses[1]), "in the order chosen");
		}
	}
}
