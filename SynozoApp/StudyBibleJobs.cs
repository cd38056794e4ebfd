using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Synozo.DerivedTranslation;
using Synozo.SBMerger;
using Synozo.ScriptureEditor;

namespace Synozo
{
	/// <summary>
	/// The main window's study Bible jobs on the project open in the editor. A project whose
	/// settings name a merged project (SBParameters: SBMergedTextName, with SBNotesTextName and
	/// SBSideBarsTextName) has a book merged with its notes and sidebars projects into that project,
	/// which is then finalized as a study Bible derived from it. A derived project (its
	/// TranslationInfo names its base project) has its verses marked finished against the base
	/// text, so that a verse whose base text changed since shows as outdated.
	/// </summary>
	public static class StudyBibleJobs
	{
		/// <summary>
		/// The Study Bible menu: merging and finalizing for a project that names a merged project,
		/// the verse status jobs for a derived project (the first item shows the verse's status).
		/// </summary>
		public static ToolStripMenuItem Menu(IWin32Window owner, ScriptureEditorControl editor)
		{
			ToolStripMenuItem menu = new ToolStripMenuItem("Stud&y Bible") { Name = "studyBibleMenu" };
			ToolStripItem[] mergeItems =
			{
				new ToolStripMenuItem("&Merge Book", null, (s, e) => MergeBook(owner, editor)) { Name = "mergeBookMenuItem" },
				new ToolStripMenuItem("&Finalize Study Bible", null, (s, e) => FinalizeStudyBible(owner, editor.ScriptureText)) { Name = "finalizeStudyBibleMenuItem" }
			};
			ToolStripMenuItem statusItem = new ToolStripMenuItem { Name = "verseStatusMenuItem", Enabled = false };
			ToolStripItem[] derivedItems =
			{
				new ToolStripMenuItem("Mark &Verse Finished", null, (s, e) => Manager(editor).MarkAsFinished(editor.Reference)) { Name = "markVerseFinishedMenuItem" },
				new ToolStripMenuItem("Mark &Chapter Finished", null, (s, e) => Manager(editor).MarkChapterAsFinished(editor.Reference)) { Name = "markChapterFinishedMenuItem" },
				new ToolStripMenuItem("Mark &Book Finished", null, (s, e) => Manager(editor).MarkBookAsFinished(editor.Reference)) { Name = "markBookFinishedMenuItem" },
				new ToolStripMenuItem("&Next Unfinished Verse", null, (s, e) => GoToUnfinishedVerse(owner, editor, true)) { Name = "nextUnfinishedVerseMenuItem" },
				new ToolStripMenuItem("&Previous Unfinished Verse", null, (s, e) => GoToUnfinishedVerse(owner, editor, false)) { Name = "previousUnfinishedVerseMenuItem" },
				new ToolStripMenuItem("C&lear Status", null, (s, e) => Manager(editor).ClearStatus(editor.Reference)) { Name = "clearStatusMenuItem" },
				new ToolStripMenuItem("C&hanged Verses...", null, (s, e) => ListChangedVerses(owner, editor.ScriptureText)) { Name = "changedVersesMenuItem" }
			};
			menu.DropDownItems.AddRange(mergeItems);
			menu.DropDownItems.Add(new ToolStripSeparator());
			menu.DropDownItems.Add(statusItem);
			menu.DropDownItems.AddRange(derivedItems);
			menu.DropDownOpening += (s, e) =>
			{
				bool merging = NamesMergedProject(editor.ScriptureText), derived = IsDerived(editor.ScriptureText);
				foreach (ToolStripItem item in mergeItems)
					item.Enabled = merging;
				foreach (ToolStripItem item in derivedItems)
					item.Enabled = derived;
				statusItem.Text = derived ? VerseStatus(editor) : Localizer.Str("(not a derived project)");
			};
			return menu;
		}

		public static bool NamesMergedProject(ScrText scrText)
		{
			return scrText != null && new SBParameters(scrText).MergedTextName != "";
		}

		public static bool IsDerived(ScrText scrText)
		{
			return scrText != null && scrText.TranslationInfo.BaseScrText != null;
		}

		/// <summary>
		/// Merges the book shown with the notes and sidebars, then lists the notes and sidebars
		/// that found no place and those the merged book lacks (SBValidator).
		/// </summary>
		public static void MergeBook(IWin32Window owner, ScriptureEditorControl editor)
		{
			ScrText scrText = editor.ScriptureText;
			VerseRef book = editor.Reference;
			SBConverter converter = new SBConverter(scrText);
			converter.ConvertBookByMergingProjects(book);
			List<string> problems = converter.Errors.Select(f => f.Error).ToList();
			SBParameters parameters = new SBParameters(scrText);
			new SBValidator().Compare(parameters.MergedTextName, parameters.NotesTextName, parameters.SidebarsTextName,
				(vref, message) => { if (vref.BookNum == book.BookNum) problems.Add(vref + ": " + message); });
			ShowList(owner, string.Format(Localizer.Str("{0} merged into {1}"), book.Book, parameters.MergedTextName), problems,
				Localizer.Str("Every note and sidebar found its place."));
		}

		public static void FinalizeStudyBible(IWin32Window owner, ScrText scrText)
		{
			new SBConverter(scrText).FinalizeStudyBible();
			MessageBox.Show(owner, string.Format(Localizer.Str("{0} is now a study Bible based on {1}."),
				new SBParameters(scrText).MergedTextName, scrText.Name), Localizer.Str("Finalize Study Bible"));
		}

		public static DerivedTranslationManager Manager(ScriptureEditorControl editor)
		{
			return new DerivedTranslationManager(editor.ScriptureText, editor.UsfmPane);
		}

		/// <summary>The status of the verse shown, against the base project's text.</summary>
		public static string VerseStatus(ScriptureEditorControl editor)
		{
			return editor.Reference + ": " + Manager(editor).GetStatus(editor.Reference, null);
		}

		/// <summary>Moves the editor to the next (or previous) verse not finished, if there is one.</summary>
		public static void GoToUnfinishedVerse(IWin32Window owner, ScriptureEditorControl editor, bool next)
		{
			DerivedTranslationManager manager = Manager(editor);
			VerseRef found = next ? manager.GetNextUnfinishedVerse(editor.Reference) : manager.GetPrevUnfinishedVerse(editor.Reference);
			if (found == null)
				MessageBox.Show(owner, Localizer.Str("Every verse is finished."), Localizer.Str("Synozo"));
			else
				editor.Reference = found;
		}

		/// <summary>Lists the verses whose text differs from the base text they were marked finished with.</summary>
		public static void ListChangedVerses(IWin32Window owner, ScrText scrText)
		{
			ShowList(owner, Localizer.Str("Changed Verses"),
				new ChangedVerseTextCheck().FindChangedVerses(scrText).Select(pair => pair.Key + "  " + pair.Value).ToList(),
				Localizer.Str("No verse has changed."));
		}

		/// <summary>A window listing the lines (or saying there are none).</summary>
		public static void ShowList(IWin32Window owner, string title, List<string> lines, string whenEmpty)
		{
			using (Form form = new Form { Name = "listForm", Text = title, Width = 600, Height = 350, StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false })
			{
				Button close = new Button { Name = "closeButton", Text = Localizer.Str("Close"), DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
				form.CancelButton = close;
				form.Controls.Add(new TextBox
				{
					Name = "listText", Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill,
					Text = lines.Count == 0 ? whenEmpty : string.Join(Environment.NewLine, lines.ToArray())
				});
				form.Controls.Add(close);
				form.ShowDialog(owner);
			}
		}
	}
}
