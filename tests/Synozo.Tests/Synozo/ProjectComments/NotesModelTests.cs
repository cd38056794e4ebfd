using System;
using System.IO;
using System.Linq;
using Synozo.ProjectComments;
using Synozo.ProjectComments.TagIcons;
using Synozo.Tests.Synozo.Projects;
using Utilities;
using Xunit;

namespace Synozo.Tests.Synozo.ProjectComments
{
	/// <summary>
	/// The notes of a project: threads of comments kept in Comments_&lt;user&gt;.xml, their status,
	/// quick search and read marks.
	/// </summary>
	[Collection("Projects")]
	public class NotesModelTests : IDisposable
	{
		private readonly ProjectsFolder folder = new ProjectsFolder();
		/// <summary>
		/// Replies are timed from the thread's creation date plus minutes, so they always come
		/// after this start.
		/// </summary>
		private readonly DateTimeOffset start = new DateTimeOffset(2024, 3, 1, 10, 0, 0, TimeSpan.FromHours(2));

		public void Dispose()
		{
			folder.Dispose();
		}

		private CommentThread NewThread(string user, string text)
		{
			var first = new Comment { User = user, DateTime = start, VerseRefStr = "MAT 1:2", SelectedText = "One",
				StartPosition = 12, ContextBefore = "\\v 2 ", ContextAfter = " b.", Status = NoteStatus.Todo };
			first.AddTextToContent(text, true);
			var thread = new CommentThread { ScrTextName = "ABC" };
			thread.Comments.Add(first);
			return thread;
		}

		private static Comment Reply(CommentThread thread, string user, int minutes)
		{
			// The reply is added to the thread's comments directly and has no content, so it is
			// blank until text or a status is added.
			var reply = new Comment { Thread = thread.Id, User = user, VerseRefStr = thread.Comments[0].VerseRefStr,
				DateTime = thread.CreationDate.AddMinutes(minutes) };
			thread.Comments.Add(reply);
			return reply;
		}

		[Fact]
		public void ReplyAndResolveChangeTheThreadsStatus()
		{
			folder.OpenMatthewProject();
			CommentThread thread = NewThread("Anna", "Is this right?");
			Assert.Equal(NoteStatus.Todo, thread.Status);

			Comment reply = Reply(thread, "Ben", 1);
			Assert.True(reply.IsBlank);
			reply.AddTextToContent("Yes.", true);
			Assert.Equal(NoteStatus.Todo, thread.Status);
			Assert.Equal(TagIconType.Color, thread.IconType);

			Reply(thread, "Ben", 2).Status = NoteStatus.Done;
			Assert.Equal(NoteStatus.Done, thread.Status);
			// A Done reply makes the thread Done and sets its assignee to the CommentThread
			// constant for that state.
			Assert.Equal(CommentThread.reviewedUser, thread.AssignedUser);

			Comment resolve = Reply(thread, "Anna", 3);
			resolve.Status = NoteStatus.Deleted;
			// A reply that only sets status Deleted is not blank, because the status change counts
			// as content. It resolves the thread.
			Assert.False(resolve.IsBlank);
			Assert.Equal(NoteStatus.Deleted, thread.Status);
			Assert.Equal(TagIconType.Resolved, thread.IconType);
		}

		[Fact]
		public void QuickSearchFindsTagsAssigneesAndText()
		{
			ScrText scrText = folder.OpenMatthewProject();
			// The tag file defines tag 2, Orthography, which the reply adds to the thread below.
			File.WriteAllText(Path.Combine(scrText.Directory, CommentTags.FileName),
				"<CommentTags><Tag Id=\"1\" Name=\"To do\" /><Tag Id=\"2\" Name=\"Orthography\" Icon=\"01flag1\" /></CommentTags>");
			CommentThread thread = NewThread("Anna", "Word split wrongly =spelling");
			CommentThread other = NewThread("Anna", "Another thought.");
			Reply(thread, "Ben", 1).TagsAdded = new[] { "2" };
			thread.AssignedUser = "Carl";

			Assert.True(thread.MeetsSearchCriteria("=spelling", "(Unassigned)", "(Team)"));
			// A query that differs from the note text only in case still matches.
			Assert.True(thread.MeetsSearchCriteria("=Spelling", "(Unassigned)", "(Team)"));
			Assert.False(thread.MeetsSearchCriteria("=grammar", "(Unassigned)", "(Team)"));
			// A partial tag name such as "orthog" finds the thread that carries the Orthography
			// tag, and the other thread has no tags.
			Assert.True(thread.MeetsSearchCriteria("orthog", "(Unassigned)", "(Team)"));
			Assert.False(other.MeetsSearchCriteria("orthog", "(Unassigned)", "(Team)"));
			Assert.True(thread.MeetsSearchCriteria(">carl", "(Unassigned)", "(Team)"));
			Assert.False(other.MeetsSearchCriteria(">carl", "(Unassigned)", "(Team)"));
			// A thread with no assignee matches ">" followed by the unassigned label the caller
			// passes in.
			Assert.True(other.MeetsSearchCriteria(">(Unassigned)", "(Unassigned)", "(Team)"));
			// A doubled space in the query still matches the single-spaced note text.
			Assert.True(other.MeetsSearchCriteria("another  thought", "(Unassigned)", "(Team)"));
		}

		[Fact]
		public void CopiesOfCommentFilesAreSkippedButAFolderNamedCopyIsNot()
		{
			string dir = folder.WriteProject("COPY", "");
			// Initialize is called after the project is written, so the collection can find COPY.
			folder.Initialize();
			File.WriteAllText(Path.Combine(dir, "Comments_Anna.xml"), "<CommentList />");
			File.WriteAllText(Path.Combine(dir, "Comments_Anna - Copy.xml"), "<CommentList />");

			// The file with " - Copy" in its name is left out, while the project's own folder
			// named COPY does not stop its files from being listed.
			Assert.Equal(new[] { "Comments_Anna.xml" },
				CommentManager.CommentFiles(ScrTextCollection.Get("COPY")).Select(Path.GetFileName));
		}

		[Fact]
		public void ReadMarkIsKeptAcrossAReloadUntilAReplyComes()
		{
			folder.OpenMatthewProject();
			// The read marks are loaded again after marking, so the next check reads the stored
			// mark and not state kept from before.
			ThreadStatus.RereadThreadStatus();
			CommentThread thread = NewThread("Anna", "Please read.");
			Assert.Equal(TagReadStatus.Unread, thread.ReadStatus);

			// Marking an unread thread returns true.
			Assert.True(ThreadStatus.MarkThreadRead(thread));
			ThreadStatus.RereadThreadStatus();
			Assert.Equal(TagReadStatus.Read, thread.ReadStatus);

			// Even a blank reply makes the thread unread again.
			Reply(thread, "Ben", 1);
			Assert.Equal(TagReadStatus.Unread, thread.ReadStatus);
		}
		[Fact]
		public void ChangesInBothKindsOfNotesProjectAreAnnouncedToTheirAnnotationSource()
		{
			// The TranslationInfo values make CN a consultant notes project and GCN a global
			// consultant notes project.
			folder.WriteProject("CN", "<TranslationInfo>ConsultantNotes::</TranslationInfo>");
			folder.WriteProject("GCN", "<TranslationInfo>GlobalConsultantNotes::</TranslationInfo>");
			folder.OpenMatthewProject();
			var announced = new System.Collections.Generic.List<string>();
			EventHandler<global::Synozo.ScriptureEditor.AnnotationsChangedEventArgs> listener = (s, e) => announced.Add(e.ScrTextName);
			ConsultantNotesAnnotationSource.Instance.AnnotationsChanged += listener;
			try
			{
				foreach (string name in new[] { "ABC", "CN", "GCN" })
				{
					CommentManager.RemoveCommentManager(name);
					// Each manager is removed and fetched again before saving; ABC is an ordinary
					// project and must not be announced.
					CommentManager.GetCommentManager(name).Save();
				}
			}
			finally
			{
				// The listener is removed in finally because Instance is shared and would
				// otherwise keep the handler after the test.
				ConsultantNotesAnnotationSource.Instance.AnnotationsChanged -= listener;
			}
			// Distinct lets one save be announced more than once, so the test checks only which
			// projects were announced.
			Assert.Equal(new[] { "CN", "GCN" }, announced.Distinct());
		}
	}
}
