using System;
using System.Linq;
using System.Windows.Forms;
using Synozo.FormattedEditor;
using Synozo.Tests.Synozo.Projects;
using Xunit;

namespace Synozo.Tests.Synozo.TextCollection
{
	/// <summary>
	/// Window > Text Collection of the main window, on a shown main window (its editor loads its page
	/// in the message loop).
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
			folder.WriteProject("XYZ", "", "MAT", "\\id MAT\r\n\\c 1\r\n\\p\r\n\\v 1 Uno.\r\n\\v 2 Dos.\r\n\\c 2\r\n\\p\r\n\\v 1 Tres.\r\n");
			Program.CopyMissingDataFiles(folder.Path);
			folder.Initialize();
			string html = null, reference = null;
			using (MainForm form = new MainForm())
			{
				((ToolStripMenuItem)form.MainMenuStrip.Items["projectMenu"]).DropDownItems[0].PerformClick();
				int step = 0;
				DateTime end = DateTime.Now.AddSeconds(20);
				using (Timer timer = new Timer { Interval = 30 })
				{
					timer.Tick += (s, e) =>
					{
						ScrTextListSelectionForm dialog = Application.OpenForms.OfType<ScrTextListSelectionForm>().FirstOrDefault();
						TextCollectionWindow window = Application.OpenForms.OfType<TextCollectionWindow>().FirstOrDefault();
						if (step < 3 && DateTime.Now > end)
						{
							step = 3;
							form.BeginInvoke((Action)form.Close);
						}
						else if (step == 0 && form.Editor.Reference != null && form.Editor.Reference.BookNum == 40)
						{
							step = 1;
							// Clicked outside this tick: the projects are chosen in a dialog whose loop this timer must tick in.
							form.BeginInvoke((Action)(() => ((ToolStripMenuItem)form.MainMenuStrip.Items["windowMenu"]).DropDownItems["textCollectionMenuItem"].PerformClick()));
						}
						else if (step == 1 && dialog != null)
						{
							step = 2;
							ListBox available = (ListBox)dialog.Controls["uiAvailable"];
							available.SelectedItem = "XYZ";
							((Button)dialog.Controls["uiAdd"]).PerformClick();
							available.SelectedItem = "ABC";
							((Button)dialog.Controls["uiAdd"]).PerformClick();
							((Button)dialog.Controls["uiOk"]).PerformClick();
						}
						else if (step == 2 && window != null && window.Collection.SetupComplete)
						{
							step = 3;
							html = window.Collection.Controls.Find("uiMultiResource", true).OfType<XmlEditorControl>().Single()
								.HtmlEditor.HtmlDocument2.GetBody().innerHTML;
							reference = form.Editor.Reference.ToString();
							form.BeginInvoke((Action)form.Close);
						}
					};
					form.Shown += (s, e) => timer.Start();
					Application.Run(form);
				}
			}
			// The editor opens the book at its first verse (or the next); each text shows that verse.
			string[] verses = reference == "MAT 1:1" ? new[] { "Uno.", "One a." } : new[] { "Dos.", "One b." };
			Assert.Contains("XYZ</a> <span class=\"verseref\">" + reference + "</span>", html);
			Assert.Contains("<!--XYZ-->" + verses[0], html);
			Assert.Contains("<!--ABC-->" + verses[1], html);
			Assert.True(html.IndexOf(verses[0]) < html.IndexOf(verses[1]), "in the order chosen");
		}
	}
}
