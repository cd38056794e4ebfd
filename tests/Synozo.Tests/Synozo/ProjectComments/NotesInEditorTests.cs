/*
 * Tests notes in the Scripture editor from two directions. Some tests create a note through the
 * editor's menus and then check what CommentManager has stored. Others seed a thread through
 * CommentManager and then work with it through the icons and the note editor. All UI work runs
 * inside window.Run, and every action is followed by EditorWindow.WaitFor on a visible result
 * instead of being taken as done. The constructor resets NotesWindow, and Dispose closes other
 * note windows before disposing the editor window. All tests use project "ABC".
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Gecko;
using Synozo.ProjectComments;
using Synozo.Tests.Adaptor;
using Synozo.Tests.Synozo.Editor;
using Xunit;

namespace Synozo.Tests.Synozo.ProjectComments
{
	/// <summary>
	/// Notes in the Scripture editor: Insert > Note on a selection, the note editor (write, reply,
	/// assign, resolve) and the notes' icons in the text.
	/// </summary>
	[Collection("Projects")]
	public class NotesInEditorTests : IDisposable
	{
		/// <summary>
		/// Verse 2 is long enough to give a full five words of context on each side of "Messiah".
		/// </summary>
		private const string Matthew = "\\id MAT Test\r\n\\c 1\r\n\\p\r\n\\v 1 One a.\r\n" +
			"\\v 2 The book of the genealogy of Jesus the Messiah, the son of David, the son of Abraham.\r\n";

		private readonly EditorWindow window = new EditorWindow(Matthew);

		public NotesInEditorTests()
		{
			NotesWindow.Reset();
		}

		public void Dispose()
		{
			NotesWindow.CloseOthers();
			window.Dispose();
		}

		/// <summary>
		/// Single throws when no descendant, or more than one, has the name, so a renamed or
		/// duplicated control fails the test here.
		/// </summary>
		private static T Control<T>(Control parent, string name) where T : Control
		{
			return NotesWindow.Descendants(parent).OfType<T>().Single(c => c.Name == name);
		}

		[Fact]
		public void NoteAddedOnASelectionIsSavedAndShownAtItsText()
		{
			window.Run(() =>
			{
				// Selecting the word in the editor browser is what Insert > Note anchors the new
				// note to.
				GeckoWebBrowser text = NotesWindow.Select(window.Form.Editor, "Messiah");
				NotesWindow.ClickMenu(window.Form, "insertMenu", "insertNoteMenuItem");
				// The note editor is recognised by its "editregion" page and can appear only after
				// the menu click has returned.
				EditorWindow.WaitFor(() => NotesWindow.OpenForm<CommentEditorForm>("editregion") != null);

				CommentEditorForm editor = NotesWindow.OpenForm<CommentEditorForm>("editregion");
				GeckoWebBrowser page = NotesWindow.PageWith(editor, "editregion");
				Assert.Contains("MAT 1:2", page.PageText());
				Assert.Contains("Messiah", page.PageText());
				page.TypeText("Check this word.");
				Control<Button>(editor, "uiOK").PerformClick();
				EditorWindow.WaitFor(() => text.Document.Body.InnerHtml.Contains("annot_comment_todo"));

				// the note's icon and its text in the editor
				Assert.Matches("<span class=\"annot_comment_todo[^>]*><img src=\"file:[^\"]*/ProjectComments/TagIcons/01flag1.png\">Messiah<!--",
					text.Document.Body.InnerHtml);
			});

			// The stored note is read back through a reloaded manager after Run returns, not from
			// the closed form.
			CommentManager manager = CommentManager.GetCommentManager("ABC");
			manager.Load();
			CommentThread thread = manager.FindThreads().Single();
			Comment note = thread.Comments.Single();
			Assert.Equal("MAT 1:2", note.VerseRefStr);
			Assert.Equal("Messiah", note.SelectedText);
			// five words of context on each side
			Assert.Equal(" the genealogy of Jesus the ", note.ContextBefore);
			Assert.Equal(", the son of David, the", note.ContextAfter);
			Assert.Equal("Check this word.", note.Contents.InnerText);
			Assert.Equal(NoteStatus.Todo, thread.Status);
			// A note written in the editor has an empty author, so its file name is Comments_ with
			// nothing after the underscore.
			Assert.True(File.Exists(Path.Combine(ScrTextCollection.Get("ABC").Directory, "Comments_.xml")));
		}

		[Fact]
		public void ClickOnTheIconOpensTheNoteToReplyAssignAndResolve()
		{
			// The thread is built directly, with the selection at position 42 and its surrounding
			// context, instead of through the editor.
			CommentThread thread = CommentManager.CreateThread(ScrTextCollection.Get("ABC"), ScrTextCollection.Get("ABC"),
				new ScriptureSelection(new VerseRef("MAT 1:2"), "Messiah", 42, "of Jesus the ", ", the son"), NoteStatus.Todo, "of Jesus the ", ", the son");
			thread.Comments[0].User = "Anna";
			thread.Comments[0].AddTextToContent("Spelled right?", true);
			CommentManager manager = CommentManager.GetCommentManager("ABC");
			manager.AddComment(thread.Comments[0]);
			// The seeded comment is saved to its author's file and reloaded, so the editor draws
			// it as an existing note; the next assert shows it is unread.
			manager.SaveUser("Anna");
			manager.Load();
			window.Run(() =>
			{
				GeckoWebBrowser text = NotesWindow.EditorBrowser(window.Form.Editor, "Messiah");
				Assert.Contains("annot_comment_todo unread", text.Document.Body.InnerHtml);

				// a reply, with an assignment
				text.ClickNode(text.Document.GetElementsByTagName("img")[0], 0);
				EditorWindow.WaitFor(() => NotesWindow.OpenForm<CommentEditorForm>("editregion") != null);
				CommentEditorForm editor = NotesWindow.OpenForm<CommentEditorForm>("editregion");
				Assert.Contains("Spelled right?", NotesWindow.PageWith(editor, "editregion").PageText());
				NotesWindow.PageWith(editor, "editregion").TypeText("Yes.");
				ComboBox assign = Control<ComboBox>(editor, "uiAssignToCbx");
				assign.SelectedIndex = 1; // (Team)
				// shown again with the assignment, and read back from the page
				var page = NotesWindow.Descendants(editor).OfType<global::Synozo.FormattedEditor.XmlEditorControl>().Single();
				// The OK click waits for SetupComplete on the page.
				EditorWindow.WaitFor(() => page.SetupComplete);
				Control<Button>(editor, "uiOK").PerformClick();
				// Closing the form and clearing the unread mark both follow the save of the reply.
				EditorWindow.WaitFor(() => !editor.Visible && !text.Document.Body.InnerHtml.Contains("unread"));

				CommentThread replied = manager.FindThread(thread.Id);
				// The reply is stored under the empty author used for notes written in the editor.
				Assert.Equal(new[] { "Anna", "" }, replied.Comments.Select(c => c.User));
				Assert.Equal("<p>Yes.</p>", replied.LastComment.Contents.InnerXml);
				Assert.Equal("Team", replied.AssignedUser);
				Assert.Equal(NoteStatus.Todo, replied.Status);

				// resolved
				text.ClickNode(text.Document.GetElementsByTagName("img")[0], 0);
				EditorWindow.WaitFor(() => NotesWindow.OpenForm<CommentEditorForm>("editregion") != null);
				editor = NotesWindow.OpenForm<CommentEditorForm>("editregion");
				// The button named uiHide is the one labelled Resolve Note.
				Button resolve = Control<Button>(editor, "uiHide");
				Assert.Equal("&Resolve Note", resolve.Text);
				resolve.PerformClick();
				// A resolved thread is no longer drawn in the text, so every annot_ class
				// disappears.
				EditorWindow.WaitFor(() => !text.Document.Body.InnerHtml.Contains("annot_"));

				Assert.Equal(NoteStatus.Deleted, manager.FindThread(thread.Id).Status);
				// The three comments are the seeded note, the reply and the resolving comment.
				Assert.Equal(3, manager.FindThread(thread.Id).Comments.Count);
			});
		}
		[Fact]
		public void DifferencesShowTheVerseAsItWasWhenTheNoteWasWritten()
		{
			CommentThread thread = CommentManager.CreateThread(ScrTextCollection.Get("ABC"), ScrTextCollection.Get("ABC"),
				new ScriptureSelection(new VerseRef("MAT 1:2"), "Messiah", 42, "of Jesus the ", ", the son"), NoteStatus.Todo, "of Jesus the ", ", the son");
			// written when the verse named the Christ
			thread.Comments[0].Verse = thread.Comments[0].Verse.Replace("Messiah", "Christ");
			thread.Comments[0].AddTextToContent("Messiah or Christ?", true);
			CommentManager manager = CommentManager.GetCommentManager("ABC");
			manager.AddComment(thread.Comments[0]);
			manager.Save();
			window.Run(() =>
			{
				GeckoWebBrowser text = NotesWindow.EditorBrowser(window.Form.Editor, "Messiah");
				text.ClickNode(text.Document.GetElementsByTagName("img")[0], 0);
				EditorWindow.WaitFor(() => NotesWindow.OpenForm<CommentEditorForm>("editregion") != null);
				CommentEditorForm editor = NotesWindow.OpenForm<CommentEditorForm>("editregion");
				ToolStripButton differences = NotesWindow.Descendants(editor).OfType<ToolStrip>().SelectMany(s => s.Items.OfType<ToolStripButton>())
					.Single(b => b.Name == "uiDifferences");
				differences.PerformClick();
				GeckoWebBrowser diff = null;
				// The lambda assigns diff as it polls, and it checks Document and Body for null
				// because a browser may not have loaded a page yet.
				EditorWindow.WaitFor(() => (diff = NotesWindow.Descendants(editor).OfType<GeckoWebBrowser>()
					.FirstOrDefault(b => b.Document != null && b.Document.Body != null && b.Document.Body.InnerHtml.Contains("diffremove"))) != null);
				Assert.True(differences.Checked);
				// The text from when the note was written shows as removed, and the current text
				// shows as added.
				Assert.Matches("class=\"diffremove[^\"]*\">Christ", diff.Document.Body.InnerHtml);
				Assert.Matches("class=\"diffadd[^\"]*\">Messiah", diff.Document.Body.InnerHtml);
			});
		}
	}
}
