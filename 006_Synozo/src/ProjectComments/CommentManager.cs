/*
 * Keeps an in-memory cache of each project's comments, read from the Comments_*.xml files in the
 * project folder, with one manager per project name held in a static registry. GetCommentManager
 * builds and loads a manager on first use and registers a write listener. That listener reloads
 * the manager when project data is written, or drops it when the project is gone.
 * HasCommentForVerse and GetAnnotations read a verse-to-comments map that only AssignVerses fills,
 * so AssignVerses must run with the displayed verses first; Load and the removal methods empty
 * that map. Threads are built by sorting comments and grouping adjacent ones, and saving writes
 * only one user's comments to that user's own file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Synozo.ScriptureEditor;
using NetLoc;
using Utilities;
using Synozo;

namespace Synozo.ProjectComments
{
    public class CommentManager
    {
        /// <summary>
        /// Attached to each editor form only when that form is created, so handlers added later do
        /// not reach forms that are already open.
        /// </summary>
        public static event Action<VerseRef, string> RequestVerseHistory;

        private readonly ScrText scrText;
        /// <summary>
        /// Holds the comments of every user file together. Load and the removal methods replace
        /// this list with a new one, while AddComment adds to it in place.
        /// </summary>
        private CommentList allComments = new CommentList();
        /// <summary>
        /// Records the verse each comment was last given by AssignVerses. A later call reuses that
        /// verse if it is still in the new list.
        /// </summary>
        private readonly Dictionary<Comment, VerseRef> verseAssignments = new Dictionary<Comment, VerseRef>();
        /// <summary>
        /// Reverse of verseAssignments: each list holds the comments assigned to that verse, with
        /// no duplicates.
        /// </summary>
        private readonly Dictionary<VerseRef, List<Comment>> commentAssignments = new Dictionary<VerseRef, List<Comment>>();
        /// <summary>
        /// One manager per project name; GetCommentManager reads and fills it under a lock.
        /// </summary>
        private static readonly Dictionary<string, CommentManager> commentManagers = new Dictionary<string, CommentManager>();
        public Dictionary<string, ScriptureSelection> RecalculatedScriptureSelections = new Dictionary<string, ScriptureSelection>();
        /// <summary>
        /// Keyed by thread id, so a second edit request for the same thread brings the open form
        /// forward instead of opening another.
        /// </summary>
        private readonly Dictionary<string, CommentEditorForm> openEditorForms = new Dictionary<string, CommentEditorForm>();

        public event EventHandler<AnnotationsChangedEventArgs> AnnotationsChanged;
        /// <summary>
        /// Number given to the next editor form: 0 when no forms are open, otherwise one more than
        /// the last number.
        /// </summary>
        private int editorInstanceNbr;

        protected CommentManager(ScrText scrText)
        {
            this.scrText = scrText;
        }

        /// <summary>
        /// Called on writes after GetCommentManager registers it. If the project no longer exists,
        /// the manager is removed from the registry, so the next GetCommentManager builds a new
        /// one. Otherwise the manager reloads only when the write touched this project's data.
        /// </summary>
        private void ChangeListener(WriteLock writeLock, WriteScope writeScope)
        {
            // check to see if the current ScrText was deleted
            if (!ScrTextCollection.IsPresent(scrText.Name))
            {
                commentManagers.Remove(scrText.Name);
                return;
            }
            // do a refresh only if the project data folder got changed somehow
            if (writeScope.Contains(WriteScope.ProjectData(scrText.Name)))
            {
                Load();
            }
        }

        /// <summary>
        /// Rebuilds the cache from disk. A file whose read returns null is reported in a message
        /// box and skipped, while the other files are merged. Both assignment maps are emptied, so
        /// AssignVerses must run again before verse lookups return anything.
        /// </summary>
        public void Load()
        {
            allComments = new CommentList();

            // reset all assignments
            verseAssignments.Clear();
            commentAssignments.Clear();

            foreach (var path in CommentFiles(scrText))
            {
                var theseComments = Memento.GetXml<CommentList>(path);
                if (theseComments != null)
                {
                    allComments.AddRange(theseComments);
                }
                else
                {
                    MessageBox.Show(string.Format(Localizer.Str("Error reading {0}. File ignored."), path), Localizer.Str("Synozo"));
                }
            }
            // remove all comments that have bad references (XE puts all these in the 
            // same file, so we have to filter.)
            allComments = new CommentList(allComments.Where(c => VerseRef.IsParseable(c.VerseRefStr)));
            // On the first Load inside GetCommentManager, no handlers are attached yet, so this
            // event reaches no one.
            OnAnnotationsChanged();
        }

        public static List<string> CommentFiles(ScrText aScrText)
        {
            var list = new List<string>();
            // A missing project directory yields an empty list, so Load ends with no comments.
            if (Directory.Exists(aScrText.Directory))
            {
                // Get all the Coment-like files
                foreach (var path in Directory.GetFiles(aScrText.Directory, "Comments_*.xml"))
                {
                    // Any file whose name contains "copy" in any case is skipped; folder names
                    // are not checked.
                    if (Path.GetFileName(path).ToLowerInvariant().Contains("copy"))
                        continue;
                    list.Add(path);
                }
            }
            return list;
        }

        public ScrText ScrText { get { return scrText; } }

        /// <summary>
        /// Only adds the comment to the list. Nothing is saved and no verse is assigned; the
        /// comment appears in verse lookups only after Save and a new AssignVerses call.
        /// </summary>
        public void AddComment(Comment comment)
        {
            allComments.Add(comment);
        }

        /// <summary>
        /// Removes every comment with this id and empties both assignment maps, so
        /// HasCommentForVerse is false for every verse until AssignVerses runs again. Nothing is
        /// written to disk.
        /// </summary>
        public void RemoveComment(string commentId)
        {
            allComments = new CommentList(allComments.Where(c => c.Id != commentId));
            verseAssignments.Clear();
            commentAssignments.Clear();
        }

        /// <summary>
        /// Same effect as RemoveComment, but removes each comment the predicate matches.
        /// </summary>
        public void RemoveComments(Func<Comment, bool> filter)
        {
            allComments = new CommentList(allComments.Where(c => !filter(c)));

            verseAssignments.Clear();
            commentAssignments.Clear();
        }

        /// <summary>
        /// Replaces the user's file with every comment whose User matches the name exactly, using
        /// case-sensitive string equality. Comments of other users are not written.
        /// </summary>
        public void SaveUser(string username)
        {
            // For example, the user "Ann" gets Comments_Ann.xml, which Load finds again through
            // the Comments_*.xml pattern.
            var userCommentPath = Path.Combine(scrText.Directory, string.Format("Comments_{0}.xml", username));
            var userComments = new CommentList();
            foreach (var comment in allComments)
            {
                if (comment.User == username)
                    userComments.Add(comment);
            }

            // save this user's comments (even if empty)
            Memento.SetXml(userComments, userCommentPath);
        }

        /// <summary>
        /// Unlike the overload that takes names, this one does not check whether each project is
        /// present before looking up its manager.
        /// </summary>
        public static List<CommentManager> GetCommentManagers(List<ScrText> scrTexts)
        {
            return scrTexts.Select(text => GetCommentManager(text.Name)).ToList();
        }

        /// <summary>
        /// Names of projects that are not present are skipped, so the result can be shorter than
        /// the input.
        /// </summary>
        public static List<CommentManager> GetCommentManagers(List<string> scrTextNames)
        {
            var managers = new List<CommentManager>();
            foreach (var name in scrTextNames)
            {
                if (ScrTextCollection.IsPresent(name))
                    managers.Add(GetCommentManager(name));
            }
            return managers;
        }

        /// <summary>
        /// Creates managers lazily. The new manager is loaded before its event handlers are
        /// attached, and it is stored only after loading and hooking succeed, so if Load throws, no
        /// entry is left behind.
        /// </summary>
        public static CommentManager GetCommentManager(string scrTextName)
        {
            lock (commentManagers)
            {
                CommentManager manager;
                if (!commentManagers.TryGetValue(scrTextName, out manager))
                {
                    var scrText = ScrTextCollection.Get(scrTextName);
                    manager = new CommentManager(scrText);
                    manager.Load();
                    WriteLockManager.Default.AddChangeListener(
                        manager.ChangeListener,
                        true,
                        new WriteScope(),
                        WriteLockManager.ListenerScopeTypes.Overlaps);

                    // Both handlers pass the project name on to the annotation sources, so they
                    // refresh whenever this manager raises AnnotationsChanged.
                    manager.AnnotationsChanged += (sender, e) => CommentAnnotationSource.Instance.OnAnnotationsChanged(e.ScrTextName);
                    manager.AnnotationsChanged += (sender, e) => ConsultantNotesAnnotationSource.Instance.OnAnnotationsChanged(e.ScrTextName);
                    commentManagers.Add(scrTextName, manager);
                }

                return manager;
            }
        }

        /// <summary>
        /// remove the comment manager for the indicated ScrText
        /// </summary>
        public static void RemoveCommentManager(string scrTextName)
        {
            CommentManager manager;
            if (commentManagers.TryGetValue(scrTextName, out manager))
            {
                // After removal, the next GetCommentManager call for this name creates and loads a
                // new manager.
                commentManagers.Remove(scrTextName);
                // Clear the verse assignments and update the annotations to make sure they aren't cached anywhere.
                manager.verseAssignments.Clear();
                manager.OnAnnotationsChanged();
            }
        }

        /// <summary>
        /// saves all comments (including their owners) 
        /// </summary>
        public void Save()
        {
            // Saves only the current user's file. Comments of other users that were changed in
            // memory are not written here.
            SaveUser(SynozoUser.UserName);
            OnAnnotationsChanged();
        }

        /// <summary>
        /// Does nothing when there are no subscribers.
        /// </summary>
        public void OnAnnotationsChanged()
        {
            if (AnnotationsChanged != null)
                AnnotationsChanged(this, new AnnotationsChangedEventArgs(scrText.Name));
        }

        /// <summary>
        /// Returns results only for verses that the last AssignVerses call included. Threads whose
        /// status is Deleted are left out.
        /// </summary>
        public IEnumerable<Annotation> GetAnnotations(string textName, VerseRef verseRef)
        {
            foreach (var thread in FindThreads(verseRef))
                if (thread.Status != NoteStatus.Deleted)
                    yield return new CommentAnnotation(this, thread);
        }

        /// <summary>
        /// Maps each comment in the chapters of the given verses to one of those verses. It tries,
        /// in order: an exact key match, a cached verse still in the list, an overlapping range,
        /// the same start verse, the last verse starting earlier, and finally verses[0]. For
        /// example, with the list 1:2-4 and 1:5, a comment at 1:3 goes to 1:2-4 and a comment at
        /// 1:7 goes to 1:5.
        /// </summary>
        public void AssignVerses(List<VerseRef> verses)
        {
            if (verses == null || verses.Count == 0)
                return;

            // A HashSet doesn't do string comparisons, so use it as an initial 
            // filter before doing fancy verse comparisons with overlapping bridges.
            var potentialVerses = new HashSet<int>(verses.Select(v => v.BBBCCC));

            // Keyed by BBBCCCVVVS for the exact match; if two verses share a key, the later one
            // wins.
            var chapterAndVerses = new Dictionary<string, VerseRef>(verses.Count);
            foreach (var verse in verses)
                chapterAndVerses[verse.BBBCCCVVVS] = verse;

            foreach (var comment in allComments)
            {
                if (!potentialVerses.Contains(comment.VerseRef.BBBCCC))
                    continue;  // Not in a verse that we are interested in.

                try
                {
                    VerseRef commentVerse;
                    chapterAndVerses.TryGetValue(comment.VerseRef.BBBCCCVVVS, out commentVerse);
                    if (commentVerse == null)
                    {
                        // The verse isn't exactly the same, but maybe because it overlaps 
                        // (e.g., it's a bridge like 321002003 vs 321002002-321002004).
                        if (verseAssignments.TryGetValue(comment, out commentVerse) && verses.Contains(commentVerse))
                        {
                            // We just cached an assignment; if our new verses include this 
                            // verse then it doesn't need to be reassigned.
                        }
                        else
                        {
                            commentVerse = null; // We weren't using the cached value.
                        }
                    }
                    if (commentVerse == null)
                    {
                        // Takes the first verse in the same book and chapter whose range overlaps
                        // the comment's; for example, a comment at 1:3 overlaps the bridge 1:2-4.
                        commentVerse = verses.FirstOrDefault(v => v.BBBCCC == comment.VerseRef.BBBCCC && VerseRef.AreOverlappingVersesRanges(v.Verse, comment.VerseRef.Verse));
                    }
                    // This test and the next compare BBBCCCVVV, which is coarser than the
                    // BBBCCCVVVS key used for the exact match.
                    if (commentVerse == null)
                    {
                        // does comment verse start exactly at one of our verses
                        commentVerse = verses.FirstOrDefault(v => v.BBBCCCVVV == comment.VerseRef.BBBCCCVVV);
                    }
                    // Taken in list order, this is the last verse that starts before the comment;
                    // in an ascending list it is the nearest earlier verse.
                    if (commentVerse == null)
                    {
                        // does comment verse start before the first of our verses
                        commentVerse = verses.LastOrDefault(v => v.BBBCCCVVV < comment.VerseRef.BBBCCCVVV);
                    }
                    // This case is reached when no verse in the list starts before the comment.
                    // For example, with the list 1:5 and 1:6, a comment at 1:2 ends up on 1:5.
                    if (commentVerse == null)
                    {
                        // comment verse starts after the last of our verses, so just assign it to first verse
                        commentVerse = verses[0];
                    }
                    // Overwrites any earlier assignment of this comment.
                    verseAssignments[comment] = commentVerse;

                    // also store the reverse lookup
                    List<Comment> comments;
                    if (!commentAssignments.TryGetValue(commentVerse, out comments))
                        commentAssignments[commentVerse] = comments = new List<Comment>();

                    // Keeps a verse's list free of duplicates when AssignVerses runs again with
                    // the same verses.
                    if (!comments.Contains(comment))
                        comments.Add(comment);
                }
                catch (Exception ex)
                {
                    // A comment that fails is logged and skipped, and the loop goes on with the
                    // rest.
                    Trace.TraceError("Error assigning comment: {0}", ex.Message);
                }
            }
        }

        /// <summary>
        /// Searches all comments of the project, not just the assigned ones. It returns null when
        /// no comment has this thread id, and otherwise returns the comments sorted.
        /// </summary>
        public CommentThread FindThread(string threadId)
        {
            var thread = new CommentThread();
            thread.ScrTextName = this.ScrText.Name;
            foreach (var comment in allComments)
                if (comment.Thread == threadId)
                    thread.Comments.Add(comment);
            if (thread.Comments.Count == 0)
                return null;
            thread.Comments.Sort();
            return thread;
        }

        /// <summary>
        /// determines if the specified verse has associated comments
        /// </summary>
        public bool HasCommentForVerse(VerseRef verseRef)
        {
            // Lookup depends on VerseRef key equality and on an earlier AssignVerses call.
            List<Comment> comments;
            commentAssignments.TryGetValue(verseRef, out comments);
            return (comments != null && comments.Count > 0);
        }

        private IEnumerable<CommentThread> FindThreads(VerseRef verseRef)
        {
            List<Comment> comments;
            commentAssignments.TryGetValue(verseRef, out comments);
            // When nothing is assigned to the verse, an empty list is used, which yields no
            // threads.
            var commentList = comments == null ? new CommentList() : new CommentList(comments);
            return SortAndGroupThreads(commentList);
        }

        public IEnumerable<CommentThread> FindThreads(Func<Comment, bool> shouldCommentBeIncluded)
        {
            return SortAndGroupThreads(allComments.Where(shouldCommentBeIncluded));
        }

        public IEnumerable<CommentThread> FindThreads()
        {
            return SortAndGroupThreads(allComments);
        }

        /// <summary>
        /// Grouping merges only adjacent comments with the same Thread, so the sort matters: if a
        /// thread's comments were not adjacent after sorting, the thread would come back as several
        /// pieces. Because of yield, the work runs only when the result is enumerated.
        /// </summary>
        private IEnumerable<CommentThread> SortAndGroupThreads(IEnumerable<Comment> comments)
        {
            var sortedComments = comments.ToList();
            sortedComments.Sort();
            CommentThread earlierThread = null;
            foreach (var comment in sortedComments)
            {
                if (earlierThread == null || comment.Thread != earlierThread.Id)
                {
                    // New thread means previous one is now complete.
                    if (earlierThread != null)
                        yield return earlierThread;

                    earlierThread = new CommentThread();
                    earlierThread.ScrTextName = scrText.Name;
                }
                earlierThread.Comments.Add(comment);
            }
            // If there was a previous thread now it is complete.
            if (earlierThread != null)
                yield return earlierThread;
        }

        /// <summary>
        /// opens a form to edit the comment
        /// </summary>
        public void EditCommentThread(CommentThread thread, bool appendComment)
        {
            // If the project is missing or its pending changes cannot be persisted, no form opens.
            if (scrText == null || !scrText.PersistChanges())
                return;

            // The form edits a clone, so the thread passed in is not changed, including when a
            // reply is appended.
            var commentThread = thread.Clone();

            if (appendComment)
            {
                // The new reply copies the anchor fields of the first comment (selection, context,
                // thread and verse), so it attaches to the same place.
                var comment = new Comment();
                comment.SelectedText = thread.Comments[0].SelectedText;
                comment.StartPosition = thread.Comments[0].StartPosition;
                comment.ContextBefore = thread.Comments[0].ContextBefore;
                comment.ContextAfter = thread.Comments[0].ContextAfter;
                comment.Thread = thread.Comments[0].Thread;
                comment.VerseRefStr = thread.Comments[0].VerseRefStr;
                comment.Type = thread.Comments[0].Type;

                // Only store the verse text again if it differs from the thread's.
                var verseText = GetVerseText(thread.ScrText, thread.VerseRef);
                // Uses an ordinal comparison, so any character difference counts as changed text.
                if (!thread.GetLastSavedVerseText(false).Equals(verseText, StringComparison.Ordinal))
                {
                    comment.Verse = verseText;
                }

                // For example, if the newest existing comment is dated 10:00:05 and the new one is
                // no later, the new one gets 10:00:06, which keeps it last in the sort.
                if (commentThread.Comments.Max(c => c.DateTime) >= comment.DateTime)
                {
                    // The last comment may be from the same second. Ensure new comment is newer.
                    comment.DateTime = commentThread.Comments.Max(c => c.DateTime).AddSeconds(1);
                }
                commentThread.Comments.Add(comment);
            }

            CommentEditorForm commentForm;
            if (openEditorForms.TryGetValue(thread.Id, out commentForm))
            {
                commentForm.Activate();
            }
            else
            {
                // The first form gets 0 and the next 1. Once every form has closed, numbering
                // starts again at 0.
                if (openEditorForms.Count == 0)
                    editorInstanceNbr = 0;
                else
                    editorInstanceNbr++;

                commentForm = new CommentEditorForm(this, commentThread, editorInstanceNbr);
                if (RequestVerseHistory != null)
                    commentForm.RequestVerseHistory += RequestVerseHistory;
                // Removing the entry on close lets a later request for this thread open a new
                // form.
                commentForm.FormClosed += delegate(object sender, FormClosedEventArgs args)
                {
                    openEditorForms.Remove(commentThread.Id);
                };
                openEditorForms[commentThread.Id] = commentForm;
                // The owner is whatever form is active at this moment, which can be null.
                commentForm.Show(Form.ActiveForm);
            }
        }

        /// <summary>
        /// Posts a copy of the comment into each named project as a separate new thread, with the
        /// project list prefixed to its text, and saves each project at once. For example, with
        /// names A and B, current project C, and a non-initial comment, the prefix becomes
        /// "[Projects: C, A, B] ".
        /// </summary>
        public void CreateMultiScrTextComment(Comment comment, List<string> scrTextNames, bool isInitialComment, ScrText scrText)
        {
            var projectInitial = string.Join(", ", scrTextNames.ToArray());
            if (!isInitialComment && !scrTextNames.Contains(scrText.Name))
                projectInitial = scrText.Name + ", " + projectInitial;
            projectInitial = string.Format(Localizer.Str("[Projects: {0}] "), projectInitial);
            // Non-initial copies all share this single timestamp.
            var commentDate = DateTimeOffset.Now;
            foreach (var name in scrTextNames)
            {
                var manager = GetCommentManager(name);
                var multiComment = (Comment)comment.Clone();
                if (!isInitialComment)
                    multiComment.DateTime = commentDate;
                // For other projects, the reference is converted to that project's versification
                // and the verse text is taken from that project.
                if (name != scrText.Name)
                {
                    var otherScrText = ScrTextCollection.Get(name);
                    var verseRef = comment.VerseRef;
                    verseRef.ChangeVersification(otherScrText.Versification);
                    multiComment.VerseRefStr = verseRef.Text;
                    multiComment.Verse = GetVerseText(otherScrText, verseRef);
                }
                var commentText = FindFirstTextNode(multiComment.Contents);
                if (commentText != null)
                    commentText.InnerText = projectInitial + commentText.InnerText;
                // Each copy gets a new thread id, so the threads in different projects stay
                // independent.
                multiComment.Thread = Guid.NewGuid().ToString();
                manager.AddComment(multiComment);
                manager.Save();
            }
        }

        /// <summary>
        /// Builds an unsaved thread with one comment. The thread belongs to noteScrText, while the
        /// verse text and context name come from textScrText.
        /// </summary>
        public static CommentThread CreateThread(ScrText noteScrText, ScrText textScrText,
            ScriptureSelection scriptureSelection, Enum<NoteStatus> status, string contextBefore, string contextAfter)
        {
            var comment = new Comment();
            comment.VerseRefStr = scriptureSelection.VerseRef.Text;
            comment.StartPosition = scriptureSelection.StartPosition;
            comment.SelectedText = scriptureSelection.SelectedText;
            comment.Status = status;
            comment.ContextBefore = contextBefore;
            comment.ContextAfter = contextAfter;
            comment.Verse = GetVerseText(textScrText, scriptureSelection.VerseRef);

            var commentThread = new CommentThread();
            commentThread.ScrTextName = noteScrText.Name;
            commentThread.ContextScrTextName = textScrText.Name;
            commentThread.Comments.Add(comment);
            return commentThread;
        }

        private static string GetVerseText(ScrText scrText, VerseRef vRef)
        {
            // When the parser returns null, the result is an empty string.
            var verseUsfm = scrText.Parser.GetVerseUsfm(vRef, true, true);
            return verseUsfm == null ? "" : verseUsfm.Usfm;
        }

        /// <summary>
        /// Follows only first children, returning the start node itself if it is text. It returns
        /// null at the first non-text node that has no children; for example,
        /// &lt;p&gt;&lt;b/&gt;hi&lt;/p&gt; returns null because &lt;b/&gt; is reached first.
        /// </summary>
        private XmlText FindFirstTextNode(XmlNode start)
        {
            var node = start;
            for (; !(node is XmlText); node = node.ChildNodes[0])
            {
                if (node.ChildNodes.Count == 0)
                    return null;
            }
            return (XmlText)node;
        }
    }
}
