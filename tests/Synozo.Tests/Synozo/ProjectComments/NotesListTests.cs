/*
 * Tests the project notes list against threads built in memory. Note and Reply build comments,
 * Save writes them into the authors' comment files and reloads the shared "ABC" manager, and then
 * the test opens the list from the Project menu. Shown reads which threads the list displays by
 * scanning its HTML for thread ids in page order. Filters are changed by index on the tool strip
 * combo boxes, and each change is followed by a WaitFor on the shown ids.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Gecko;
using Synozo.ProjectComments;
using Synozo.Tests.Synozo.Editor;
using Synozo.Tests.Synozo.Projects;
using Xunit;

namespace Synozo.Tests.Synozo.ProjectComments
{
	/// <summary>
	/// Project > Project Notes: the project's notes list, its filters, quick search and order, and its
	/// links to the text and to the note editor.
	/// </summary>
	[Collection("Projects")]
	public class NotesListTests : IDisposable
	{
		private readonly EditorWindow window = new EditorWindow(ProjectsFolder.Matthew);
		/// <summary>
		/// Each note is placed a whole number of hours after this fixed start, so the date order of
		/// the notes is known: 0, 1, 2 and 3 hours.
		/// </summary>
		private readonly DateTimeOffset start = new DateTimeOffset(2024, 3, 1, 10, 0, 0, TimeSpan.Zero);

		public NotesListTests()
		{
			NotesWindow.Reset();
		}

		public void Dispose()
		{
			NotesWindow.CloseOthers();
			window.Dispose();
		}

		/// <summary>A thread of the user's note on the words at the verse, some hours after the start.</summary>
		private Comment Note(string user, string verse, string words, int hours, string text)
		{
			var note = new Comment { User = user, VerseRefStr = verse, SelectedText = words, StartPosition = 5,
				DateTime = start.AddHours(hours), Status = NoteStatus.Todo };
			note.AddTextToContent(text, true);
			return note;
		}

		private static Comment Reply(Comment note, string user, int minutes)
		{
			// The reply copies the note's Thread, so it joins that thread, and it is timed some
			// minutes after the note. It has no text or status of its own.
			return new Comment { Thread = note.Thread, User = user, VerseRefStr = note.VerseRefStr, DateTime = note.DateTime.AddMinutes(minutes) };
		}

		/// <summary>Saves the comments to their authors' files (Anna's and Ben's), as the note editor does.</summary>
		private static void Save(params Comment[] comments)
		{
			CommentManager manager = CommentManager.GetCommentManager("ABC");
			foreach (Comment comment in comments)
				manager.AddComment(comment);
			// Both authors' files are saved, because the comments passed in may belong to either
			// author.
			manager.SaveUser("Anna");
			manager.SaveUser("Ben");
			manager.Load();
		}

		private static ToolStripComboBox Box(Form form, string name)
		{
			// Single throws unless exactly one combo box across all tool strips has the name.
			return NotesWindow.Descendants(form).OfType<ToolStrip>().SelectMany(s => s.Items.OfType<ToolStripComboBox>()).Single(b => b.Name == name);
		}

		/// <summary>The threads the list shows, in its order.</summary>
		private static string[] Shown(GeckoWebBrowser list)
		{
			// The regex takes the id attribute of each element with class "thread", in document
			// order, and these ids are compared with Comment.Thread values.
			return Regex.Matches(list.Document.Body.InnerHtml, "class=\"thread\" id=\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
		}

		private static void ClickLink(GeckoWebBrowser page, string href)
		{
			// The href is a prefix such as "goto:" or "open:" followed by a thread id, and First
			// throws if no link has it.
			GeckoNode link = page.Document.GetElementsByTagName("a").Cast<GeckoHtmlElement>().First(a => a.GetAttribute("href") == href);
			page.ClickNode(link, 0);
		}

		[Fact]
		public void ListShowsTheProjectsNotesFilteredSearchedAndInOrder()
		{
			Comment assigned = Note("Anna", "MAT 1:2", "One b", 0, "Spelling?");
			Comment reply = Reply(assigned, "Ben", 5);
			// The reply changes the assignee through a field, so the list must take the assignee
			// from the latest comment.
			reply.SetField("assigned", "Carl");
			Comment first = Note("Ben", "MAT 1:1", "One a", 1, "Add a footnote.");
			Comment resolved = Note("Anna", "MAT 1:2", "b", 2, "Done already.");
			Comment resolve = Reply(resolved, "Anna", 5);
			// A reply with status Deleted resolves its thread, so this thread drops out of the
			// unresolved views.
			resolve.Status = NoteStatus.Deleted;
			Comment later = Note("Ben", "MAT 2:1", "Two a", 3, "Check the name.");
			Save(assigned, reply, first, resolved, resolve, later);
			window.Run(() =>
			{
				NotesWindow.ClickMenu(window.Form, "projectMenu", "projectNotesMenuItem");
				CommentListForm form = null;
				GeckoWebBrowser list = null;
				EditorWindow.WaitFor(() => (form = Application.OpenForms.OfType<CommentListForm>().FirstOrDefault()) != null &&
					(list = NotesWindow.EditorBrowser(form, "Spelling?")) != null);
				Assert.Equal("Notes - ABC", form.Text);
				// the unresolved notes of the editor's chapter, in verse order
				Assert.Equal(new[] { first.Thread, assigned.Thread }, Shown(list));
				Assert.Contains("Assigned to Carl", list.PageText());

				// After switching to Resolved, only the resolved thread is listed.
				Box(form, "uiStatuses").SelectedIndex = 2; // Resolved
				EditorWindow.WaitFor(() => Shown(list).Length == 1);
				Assert.Equal(resolved.Thread, Shown(list).Single());

				Box(form, "uiScope").SelectedIndex = 0; // All books
				Box(form, "uiStatuses").SelectedIndex = 0; // Unresolved
				// All books, unresolved: the three unresolved threads are listed, chapter 2
				// included.
				EditorWindow.WaitFor(() => Shown(list).Length == 3);
				Assert.Equal(new[] { first.Thread, assigned.Thread, later.Thread }, Shown(list));

				Box(form, "uiOrder").SelectedIndex = 1; // by date, the newest first
				EditorWindow.WaitFor(() => Shown(list).FirstOrDefault() == later.Thread);
				// Newest first gives hours 3, 1, 0, and the reply five minutes after hour 0 does
				// not move its thread ahead.
				Assert.Equal(new[] { later.Thread, first.Thread, assigned.Thread }, Shown(list));

				// The ">" prefix searches by assignee, so only the thread reassigned by the reply
				// matches.
				Box(form, "uiQuickSearch").Text = ">Carl";
				EditorWindow.WaitFor(() => Shown(list).Length == 1);
				Assert.Equal(assigned.Thread, Shown(list).Single());

				Box(form, "uiQuickSearch").Text = "nowhere";
				// When nothing matches, the page shows a message in place of threads.
				EditorWindow.WaitFor(() => list.PageText().Contains("No notes match your filter settings"));
				Assert.Empty(Shown(list));

				// the verse link shows the note's verse in the editor; the menu item brings back this list
				Box(form, "uiQuickSearch").Text = "";
				EditorWindow.WaitFor(() => Shown(list).Length == 3);
				// The goto link moves the editor to the note's verse, MAT 2:1.
				ClickLink(list, "goto:" + later.Thread);
				EditorWindow.WaitFor(() => window.Form.Editor.Reference.Text == "MAT 2:1");
				NotesWindow.ClickMenu(window.Form, "projectMenu", "projectNotesMenuItem");
				// Choosing the menu item again brings back the existing list instead of opening a
				// second one.
				Assert.Single(Application.OpenForms.OfType<CommentListForm>());

				// Reply opens the note in the note editor
				ClickLink(list, "open:" + first.Thread);
				EditorWindow.WaitFor(() => NotesWindow.OpenForm<CommentEditorForm>("editregion") != null);
				Assert.Contains("Add a footnote.", NotesWindow.PageWith(NotesWindow.OpenForm<CommentEditorForm>("editregion"), "editregion").PageText());
			});
		}

		[Fact]
		public void PrintShowsTheUnresolvedNotesOfTheChosenBooksAsAReport()
		{
			Comment first = Note("Ben", "MAT 1:1", "One a", 1, "Add a footnote.");
			Comment resolved = Note("Anna", "MAT 1:2", "b", 2, "Done already.");
			Comment resolve = Reply(resolved, "Anna", 5);
			resolve.Status = NoteStatus.Deleted;
			Save(first, resolved, resolve);
			window.Run(() =>
			{
				// the dialog asks for the projects and books (the editor's book checked)
				CheckedListBox books = null;
				// The timer starts before the menu click, so its ticks can find the report dialog
				// once it appears, record its book list and press OK.
				var dialogTimer = new Timer { Interval = 50 };
				dialogTimer.Tick += (s, e) =>
				{
					Form dialog = Application.OpenForms.OfType<CreateCommentReportForm>().FirstOrDefault();
					if (dialog == null)
						return;
					// Stopping the timer before clicking means a later tick cannot click OK a
					// second time.
					dialogTimer.Stop();
					books = NotesWindow.Descendants(dialog).OfType<CheckedListBox>().Single(b => b.Name == "uiBooks");
					NotesWindow.Descendants(dialog).OfType<Button>().Single(b => b.Name == "uiOK").PerformClick();
				};
				dialogTimer.Start();
				NotesWindow.ClickMenu(window.Form, "projectMenu", "printProjectNotesMenuItem");
				GeckoWebBrowser report = null;
				EditorWindow.WaitFor(() => (report = Application.OpenForms.OfType<global::Synozo.FormattedEditor.XmlReportForm>()
					.Select(f => NotesWindow.EditorBrowser(f, "footnote")).FirstOrDefault(b => b != null)) != null);
				// The timer is disposed only after the report is found, since it is not needed
				// after OK.
				dialogTimer.Dispose();

				// Only the editor's book is checked by default.
				Assert.Equal(new[] { "MAT - Matthew" }, books.CheckedItems.Cast<object>().Select(b => b.ToString()));
				Assert.Contains("ABC - MAT", report.PageText());
				Assert.Contains("MAT 1:1", report.PageText());
				// The resolved note is left out of the report.
				Assert.DoesNotContain("Done already.", report.PageText());
				// The tag's classes carry the project name, and the unread mark as well.
				Assert.Contains("class=\"tag Color_ABC_1 unread\"", report.Document.Body.InnerHtml);
			});
		}
	}
}
