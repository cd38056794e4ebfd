using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Gecko;
using Synozo.ScriptureEditor;
using Synozo.Tests.Adaptor;
using Synozo.Tests.Synozo.Import;
using Synozo.Tests.Synozo.Projects;
using Synozo.UsfmDiff;
using Xunit;

namespace Synozo.Tests.Synozo.UsfmDiff
{
	/// <summary>
	/// Tools > Compare Texts... on two projects of Matthew: in the open one (NEW) verse 1:2 is changed,
	/// verse 1:3 removed and verse 2:3 added, against the other (OLD).
	/// </summary>
	[Collection("UI")]
	public class CompareTextsTests : IDisposable
	{
		const string Old = "\\id MAT Test\r\n\\c 1\r\n\\p\r\n\\v 1 In the beginning was the word.\r\n\\v 2 The word was with God.\r\n" +
			"\\v 3 This verse is taken out.\r\n\\c 2\r\n\\p\r\n\\v 1 Second chapter first verse.\r\n\\v 2 Second chapter second verse.\r\n";
		const string New = "\\id MAT Test\r\n\\c 1\r\n\\p\r\n\\v 1 In the beginning was the word.\r\n\\v 2 The word was near God.\r\n" +
			"\\c 2\r\n\\p\r\n\\v 1 Second chapter first verse.\r\n\\v 2 Second chapter second verse.\r\n\\v 3 A verse put in.\r\n";

		private readonly ProjectsFolder folder = new ProjectsFolder();

		public void Dispose()
		{
			folder.Dispose();
		}

		/// <summary>
		/// Opens NEW in the main window, then the compare window from the Tools menu with OLD chosen,
		/// and runs the steps once its panes are drawn. No message box may appear.
		/// </summary>
		private void WithCompareWindow(Action<MainForm, CompareTextsForm, ScrDiffControl> steps)
		{
			folder.WriteProject("NEW", "", "MAT", New);
			folder.WriteProject("OLD", "", "MAT", Old);
			Program.CopyMissingDataFiles(folder.Path);
			folder.Initialize();
			MainForm form = new MainForm();
			List<string> boxes = MessageBoxes.CloseWhile(() => EditorHost.Run(form, () => true, () =>
			{
				((ToolStripMenuItem)form.MainMenuStrip.Items["projectMenu"]).DropDownItems["project_NEW"].PerformClick();
				((ToolStripMenuItem)form.MainMenuStrip.Items["toolsMenu"]).DropDownItems["compareTextsMenuItem"].PerformClick();
				CompareTextsForm compare = form.OwnedForms.OfType<CompareTextsForm>().Single();
				ScrDiffControl diff = (ScrDiffControl)compare.Controls["diff"];
				try
				{
					Item(compare, "otherBox", item => ((ToolStripComboBox)item).SelectedItem = ScrTextCollection.Get("OLD"));
					WaitUntilDrawn(diff);
					steps(form, compare, diff);
				}
				finally
				{
					compare.Close();
				}
			}), box => box != form);
			Assert.Empty(boxes);
		}

		private static void Item(CompareTextsForm compare, string name, Action<ToolStripItem> act)
		{
			act(((ToolStrip)compare.Controls["toolStrip"]).Items[name]);
		}

		private static void WaitUntilDrawn(ScrDiffControl diff)
		{
			DateTime end = DateTime.Now.AddSeconds(20);
			Func<bool> drawn = () => Panes(diff).All(p => p.SetupComplete) && Panes(diff).All(p => p.HtmlEditor.HtmlDocument2.GetBody().innerHTML.Contains("diffid:"));
			while (!drawn() && DateTime.Now < end)
			{
				Application.DoEvents();
				// the editor loads its page when the program is idle
				Application.RaiseIdle(EventArgs.Empty);
			}
			Assert.True(drawn());
			EditorHost.Pump();
		}

		/// <summary>The shown panes: the new text's, and the old text's when there are two.</summary>
		private static List<UsfmSinglePaneControl> Panes(ScrDiffControl diff)
		{
			SplitContainer split = (SplitContainer)diff.Controls[0];
			List<UsfmSinglePaneControl> panes = new List<UsfmSinglePaneControl> { (UsfmSinglePaneControl)split.Panel1.Controls[0] };
			if (!split.Panel2Collapsed)
				panes.Add((UsfmSinglePaneControl)split.Panel2.Controls[0]);
			return panes;
		}

		private static GeckoWebBrowser Browser(UsfmSinglePaneControl pane)
		{
			return (GeckoWebBrowser)((Control)pane.HtmlEditor).Controls[0];
		}

		/// <summary>The text of each span of the class ("diffadd" or "diffremove"), in text order.</summary>
		private static List<string> Marked(UsfmSinglePaneControl pane, string className)
		{
			return Browser(pane).Document.GetElementsByTagName("span").Where(e => e.ClassName.Split(' ').Contains(className))
				.Select(e => e.TextContent).ToList();
		}

		private static string Where(ScrDiffControl diff)
		{
			// the verse and the word just before the caret
			string before = diff.Selection.ContextBefore.TrimEnd();
			return diff.Selection.VerseRef + " " + before.Substring(before.LastIndexOf(' ') + 1) + "|";
		}

		[Fact]
		public void NextAndPreviousStepThroughEachDifferenceAcrossTheChapter()
		{
			WithCompareWindow((main, compare, diff) =>
			{
				// The window opens on the first difference: before the word changed in 1:2.
				List<string> stops = new List<string> { Where(diff) };
				while (diff.NextDiff(false))
					stops.Add(Where(diff));
				Assert.Equal(new[] { "MAT 1:2 was|", "MAT 1:2 near|", "MAT 1:2 God.|", "MAT 2:2 verse.|", "MAT 2:3 3|", "MAT 2:3 in|" }, stops);

				Item(compare, "previousButton", b => b.PerformClick());
				Assert.Equal("MAT 2:2 verse.|", Where(diff));
				Item(compare, "firstButton", b => b.PerformClick());
				Assert.Equal("MAT 1:2 was|", Where(diff));
				Assert.False(diff.PrevDiff());

				// the window follows the main window's editor
				main.Editor.Reference = new VerseRef(40, 2, 2, main.Project.Versification);
				Assert.Equal(2, diff.Reference.ChapterNum);
				Assert.Equal(main.Editor.Reference, diff.Reference);
			});
		}

		[Fact]
		public void UndoingAChangeFromTheContextMenuWritesItIntoTheNewText()
		{
			WithCompareWindow((main, compare, diff) =>
			{
				UsfmSinglePaneControl pane = Panes(diff)[0];
				GeckoHtmlElement near = Browser(pane).Document.GetElementsByTagName("span").First(e => e.ClassName == "diffadd" && e.TextContent == "near");
				ContextMenuStrip menu = null;
				diff.CreateContextMenu += (s, e) => menu = e.ContextMenuStrip;
				Browser(pane).ClickNode(near.FirstChild, 1, GeckoMouseButton.Right);
				EditorHost.Pump();
				menu.Close();

				menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "Undo Changed Text").PerformClick();
				EditorHost.Pump();
				Assert.True(diff.Save());

				string book = File.ReadAllText(folder.BookFile("NEW", "MAT"));
				Assert.Contains("\\v 2 The word was with God.", book);
				// only that change: the verse added in chapter 2 stays
				Assert.Contains("\\v 3 A verse put in.", book);
				Assert.DoesNotContain("taken out", book);
			});
		}

		[Fact]
		public void OneAndTwoPanesMarkTheSameChanges()
		{
			WithCompareWindow((main, compare, diff) =>
			{
				List<UsfmSinglePaneControl> panes = Panes(diff);
				Assert.Equal(2, panes.Count);
				List<string> added = Marked(panes[0], "diffadd");
				List<string> removed = Marked(panes[1], "diffremove");
				Assert.Equal(new[] { "near", ". ", "3", "A verse put in" }, added);
				Assert.Equal(new[] { "with", "3", "This verse is taken out. " }, removed);
				Assert.Empty(Marked(panes[0], "diffremove"));

				Item(compare, "twoPaneButton", b => b.PerformClick());
				WaitUntilDrawn(diff);
				panes = Panes(diff);
				Assert.Single(panes);
				Assert.Equal(added, Marked(panes[0], "diffadd"));
				// one pane shows the removed text as its USFM ("\v 3 " for the verse number)
				List<string> removedInOne = Marked(panes[0], "diffremove");
				Assert.Equal(removed.Count, removedInOne.Count);
				for (int i = 0; i < removed.Count; i++)
					Assert.Contains(removed[i], removedInOne[i]);
			});
		}
	}
}
