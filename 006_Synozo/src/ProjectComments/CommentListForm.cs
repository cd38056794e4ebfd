/*
 * Shows the comment threads of one or more comment managers as an HTML list. LoadComments collects
 * threads that pass the scope filter, the status and type filter and the quick-search text, sorts
 * them, serializes them to XML and hands that XML, with CSS and an XSLT stylesheet, to the display
 * control. Toolbar changes, a debounce timer on the search box, annotation-change events,
 * write-lock notifications and reference moves that leave the current scope all start a reload.
 * Setup has to run before most members, because commentMgrs stays null until then, and the
 * initializing flag stops the combo handlers from reloading while selections are being set. Clicks
 * on goto: and open: links in the HTML are intercepted to move the main window or open a thread,
 * and window state is saved to and restored from a memento.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Xsl;
using NetLoc;
using quavitra;
using Synozo.FormattedEditor;
using Synozo.Keyboarding;
using Synozo.SynozoWindows;
using Synozo.ScriptureEditor;
using System.Drawing;
using Utilities;
using Utilities.Winforms;

#nullable enable
namespace Synozo.ProjectComments
{
    public class CommentListForm : Form, SynozoWindow, SynozoPrintableWindow
    {
        /// <summary>
        /// Display values for the pseudo-users: passed to MeetsSearchCriteria and also listed in
        /// the quick-search drop-down.
        /// </summary>
        static public readonly string unassignedUserValue = Localizer.Str("(Unassigned)");
        static public readonly string teamUserValue = Localizer.Str("(Team)");

        /// <summary>
        /// Created once and shared by every instance; it writes the ThreadList wrapper that the
        /// XSLT stylesheet consumes.
        /// </summary>
        static readonly XmlSerializer threadListSer = Memento.CreateXmlSerializer(typeof(ThreadList));

        /// <summary>
        /// Positions in uiStatuses, matching the order of the statusItems.Add calls in Setup;
        /// positions 4 to 6 exist only when consultant-note statuses were added.
        /// </summary>
        const int statusUnresolvedIndex = 0;
        const int statusUnreadIndex = 1;
        const int statusResolvedIndex = 2;
        const int statusAllIndex = 3;
        const int statusUnreviewedIndex = 4;
        const int statusAcceptedIndex = 5;
        const int statusDeclinedIndex = 6;

        List<string> typesToShow = new List<string>();
        /// <summary>
        /// Null until Setup and again after Dispose; LoadComments and ChangeListener return early
        /// while it is null.
        /// </summary>
        List<CommentManager> commentMgrs;
        VerseRef verseRef;
        string scrollingGroup = "A";
        XslCompiledTransform xslForward;
        /// <summary>
        /// While true, the scope and order handlers and the status handler skip LoadComments, so a
        /// batch of selection changes ends in one explicit load.
        /// </summary>
        bool initializing;
        /// <summary>
        /// Set while the quick-search list is open, so text changes from browsing the list do not
        /// start the debounce timer.
        /// </summary>
        bool dropDownOpen;

        readonly DisplayValueList scopeItems;
        readonly DisplayValueList statusItems;
        readonly DisplayValueList orderItems;

        /// <summary>
        /// Unspecified lets every type through; any other value must equal the type of a thread's
        /// first comment.
        /// </summary>
        Enum<NoteType> typeFilter = NoteType.Unspecified;

        // Cached threads that are currently shown in window
        ThreadList threads = new ThreadList();

        /// <summary>
        /// Assigned only in SetupWindow; GotoReference uses it, so link navigation depends on
        /// SetupWindow having run.
        /// </summary>
        SynozoMainWindow mainWindow;

        // Called when verseRef changes.
        public event EventHandler? ReferenceChanged;

        /// <summary>
        /// Wrapper that makes the serializer emit a ThreadList root element with one CommentThread
        /// element per thread.
        /// </summary>
        [XmlRoot("ThreadList")]
        public class ThreadList
        {
            [XmlElement("CommentThread", typeof(CommentThread))]
            public List<CommentThread> Threads = new List<CommentThread>();
        }

        public CommentListForm()
        {
            InitializeComponent();
            Localizer.Ctrl(this);
            // Setting SelectedIndex below raises SelectedIndexChanged; the flag stops those
            // handlers from trying to load before Setup.
            initializing = true;

            scopeItems = new DisplayValueList();
            scopeItems.Add(Localizer.Str("All books"), CommentListScope.All);
            scopeItems.Add(Localizer.Str("Current Book"), CommentListScope.Book);
            scopeItems.Add(Localizer.Str("Current Chapter"), CommentListScope.Chapter);
            scopeItems.Add(Localizer.Str("Current Verse"), CommentListScope.Verse);
            scopeItems.AddToComboBox(uiScope);
            // Index 2 is the Chapter entry, given the order of the Add calls above.
            uiScope.SelectedIndex = 2; // Current chapter

            // Left empty here; Setup fills it, because the extra consultant statuses depend on
            // which projects are shown.
            statusItems = new DisplayValueList();

            orderItems = new DisplayValueList();
            orderItems.Add(Localizer.Str("Sort By Verse"), "verse");
            orderItems.Add(Localizer.Str("Sort By Date"), "date");
            orderItems.Add(Localizer.Str("Assigned To"), "assigned");
            orderItems.AddToComboBox(uiOrder);
            uiOrder.SelectedIndex = 0; // Order by Verse

            initializing = false;

            // Edits reported through the write-lock manager reach ChangeListener, which prunes
            // deleted projects and reloads.
            WriteLockManager.Default.AddFormChangeListener(this, ChangeListener);

           // Rebuilds the title when the UI language changes, so the Notes or Conflicts prefix is
           // re-localized.
           Localizer.Default.RegisterLocUpdater(new ActionLocUpdater(this, (obj, loc) =>
           {
               SetWindowTitle();
           }));
        }

        public void Setup(List<CommentManager> managers, Enum<NoteType> typeFilter)
        {
            // With no managers the form closes itself and throws RestoreMementoException, so a
            // caller restoring a memento stops there.
            if (managers.Count == 0)
            {
                Close();
                throw new RestoreMementoException();
            }
            commentMgrs = managers;
            this.typeFilter = typeFilter;

            // Load XSL Stylesheet
            if (xslForward == null)
            {
                // The stylesheet is compiled only on the first Setup call; later calls reuse it.
                xslForward = new XslCompiledTransform();
                Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream(this.GetType(), "CommentListForward.xslt");
                xslForward.Load(XmlReader.Create(s));
            }

            SetWindowTitle();

            // Cleared first so a repeated Setup call does not append duplicate entries.
            statusItems.Clear();
            statusItems.Add(Localizer.Str("Unresolved"), "todo done");
            statusItems.Add(Localizer.Str("Unread"), "unread");
            statusItems.Add(Localizer.Str("Resolved"), "deleted");
            // The All entry joins the three basic status tokens, so threads with any of those
            // statuses pass.
            statusItems.Add(Localizer.Str("All"), "todo done deleted");

            // The consultant statuses are offered only when some non-resource project is a global
            // consultant-notes project; only then are indices 4 to 6 valid.
            var areConsultantNotesVisible = managers.Any(mgr => !mgr.ScrText.IsResourceText && mgr.ScrText.TranslationInfo.Type == ProjectType.GlobalConsultantNotes);
            if (areConsultantNotesVisible)
            {
                statusItems.Add(Localizer.Str("Unreviewed"), "unreviewed");
                statusItems.Add(Localizer.Str("Accepted"), "accepted");
                statusItems.Add(Localizer.Str("Declined"), "declined");
            }

            statusItems.AddToComboBox(uiStatuses);
            // The default can be overridden below, and the last matching rule wins: a conflict
            // filter picks Unresolved, then a notes-type first project picks All. Outside
            // RestoreMemento each assignment can also reload through the status handler.
            uiStatuses.SelectedIndex = areConsultantNotesVisible ? statusUnreviewedIndex : 0; // show unreviewed, or unresolved.

            uiXmlEditorControl.HtmlEditor.BeforeNavigate += HtmlEditor_BeforeNavigate;

            //handle KeyDown in form instead of in uiCommentList since it is the control that has focus 99% of the time.
            KeyDown += new KeyEventHandler(KeyDownHandler);

            if (typeFilter == NoteType.Conflict)
                uiStatuses.SelectedIndex = statusUnresolvedIndex;

            // When viewing a Notes Project: Initially select All status (just added comments will appear when created, rather than being already selected)
            if (commentMgrs.First().ScrText.TranslationInfo.Type.IsNoteType())
                uiStatuses.SelectedIndex = statusAllIndex;

            // Unsubscribed in FormClosed, or by the handler itself if an event arrives after
            // disposal.
            foreach (var commentMgr in commentMgrs)
                commentMgr.AnnotationsChanged += commentMgr_AnnotationsChanged;
            // Fills the search list before the first load.
            AddProjectUsersForSearching();

            LoadComments();
        }

        /// <summary>
        ///     Adds project users for searching in the quick search box
        /// </summary>
        private void AddProjectUsersForSearching()
        {
            // A sorted dictionary keeps names unique and in alphabetical order across all
            // projects.
            var userNames = new SortedDictionary<string, string>();
            var hasReviewedComments = false;
            uiQuickSearch.Items.Clear();
            foreach (var mgr in commentMgrs)
            {
                var projectUsers = ProjectUsers.Get(mgr.ScrText.Name).Data;
                if (projectUsers != null)
                {
                    foreach (var userName in projectUsers.Users.Select(ud => ud.UserName).Where(userName => !userNames.ContainsKey(userName)))
                        userNames[userName] = userName;
                    // Only projects with user data are checked; one thread with Done status in any
                    // of them adds the Reviewed entry.
                    hasReviewedComments |= mgr.FindThreads(c => c.Status == NoteStatus.Done).Any();
                }
            }
            foreach (string userName in userNames.Keys)
                uiQuickSearch.Items.Add(">" + userName);
            // Real user names come first, then Team and Unassigned, then Reviewed if it applies.
            uiQuickSearch.Items.Add(">" + teamUserValue);
            uiQuickSearch.Items.Add(">" + unassignedUserValue);
            if (hasReviewedComments)
                uiQuickSearch.Items.Add(">" + Localizer.Str("(Reviewed)"));
        }

        /// <summary>
        /// Returns the comment managers currently being observed.
        /// </summary>
        public IEnumerable<CommentManager> CommentManagers
        {
            get => commentMgrs;
        }

        /// <summary>
        /// Sets the list of comments to show
        /// </summary>
        public CommentListScope ViewScope
        {
            set
            {
                // A scope not found in scopeItems (-1) leaves the current selection unchanged.
                int index = scopeItems.LookupValueIndex(value);
                if (index > -1)
                    uiScope.SelectedIndex = index;
            }
        }

        public string Css
        {
            // Rebuilt on every read, and LoadComments reads it on each reload: placeholders in the
            // embedded stylesheet are replaced with the fonts folder URI and the first project's
            // font, then tag CSS for every shown project is appended.
            get
            {
                Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(GetType(), "CommentListCss.css");
                string css = new StreamReader(stream).ReadToEnd();

                // Set the correct base path for fonts
                css = css.Replace("BASEPATH", UriHelper.CreateUri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ProjectComments")).ToString());

                // Set project specific fonts
                css = css.Replace("PROJECT_FONT", commentMgrs[0].ScrText.DefaultFont);
                css += CommentTags.CreateCss(commentMgrs.Select(m => m.ScrText.Name));
                return css;
            }
        }

        #region SynozoWindow Implementation

        public bool IsQuickMode => false;

        public ScrText ScriptureText
        {
            // Always the first manager's text; reading it before Setup fails because commentMgrs
            // is null.
            get { return commentMgrs[0].ScrText; }
        }

        public VerseRef? Reference
        {
            get { return verseRef; }
            set
            {
                // An equal reference returns at once, with no reload and no scroll.
                if (verseRef != null && value!.CompareTo(verseRef) == 0)
                    return;

                // Compared with the old reference before it is replaced. In Chapter scope, moving
                // from 3:5 to 3:9 of the same book keeps the list and only scrolls.
                bool reload = DoWeHaveToReload(value!, verseRef);
                verseRef = value!.Clone();
                if (reload)
                    LoadComments();
                // Scrolling is deferred through Perform and runs whether or not the list was
                // reloaded.
                this.uiXmlEditorControl.Perform(ScrollToVerse);  // description might contain the verse.
            }
        }

        [Browsable(false)]
        [ReadOnly(true)]
        public ScriptureSelection? Selection
        {
            get
            {
                return new ScriptureSelection(Reference);
            }
            set
            {
                // Goes through Reference, so the same reload and scroll rules apply.
                Reference = value!.VerseRef;
            }
        }

        public void SetupWindow(SynozoMainWindow mainWindow)
        {
            this.mainWindow = mainWindow;
            // Assigning Reference here loads the list if the new reference calls for it.
            Reference = mainWindow.Reference;
        }

        public string? ScrollingGroup
        {
            get { return scrollingGroup; }
            set { scrollingGroup = value!; }
        }

        /// <summary>
        /// Nothing to persist; notes are stored by their comment managers.
        /// </summary>
        public void Save()
        {
        }

        public void Print()
        {
            // The report dialog starts limited to the book of the current reference, so verseRef
            // must be set.
            BookSet singleBook = new BookSet(false);
            singleBook.Add(verseRef.Book);
            using (var dlg = new CreateCommentReportForm(commentMgrs.Select(cm => cm.ScrText).ToList(), singleBook))
                dlg.ShowDialog();
        }

        public WindowMemento CreateMemento()
        {
            CommentListFormMemento memento = new CommentListFormMemento();
            memento.SaveLocation(this);
            memento.ScrollingGroup = scrollingGroup;
            memento.VerseRef = verseRef;
            memento.ScrTextNames = new List<string>();
            foreach (CommentManager commentMgr in commentMgrs)
                memento.ScrTextNames.Add(commentMgr.ScrText.Name);
            memento.TypeFilter = typeFilter;
            // Math.Max turns a -1 (no selection) into the first entry. Each value is stored as
            // text; the scope enum is parsed back in RestoreMemento.
            memento.Scope = scopeItems[Math.Max(uiScope.SelectedIndex, 0)].Value.ToString();
            memento.Types = statusItems[Math.Max(uiStatuses.SelectedIndex, 0)].Value.ToString();
            memento.Order = orderItems[Math.Max(uiOrder.SelectedIndex, 0)].Value.ToString();
            memento.Zoom = uiXmlEditorControl.Zoom;

            return memento;
        }

        public void RestoreMemento(WindowMemento memento)
        {
            // Order matters: initializing is set before Setup, so neither Setup's selections nor
            // the restored ones reload, and the single LoadComments at the end uses the final
            // settings.
            CommentListFormMemento commentListMemento = (CommentListFormMemento)memento;
            memento.RestoreLocation(this);

            // Initialize to prevent extra load
            initializing = true;
            scrollingGroup = commentListMemento.ScrollingGroup!;
            // Set before Setup, so the scope filter has a reference when the list first loads.
            verseRef = commentListMemento.VerseRef!;
            typeFilter = commentListMemento.TypeFilter;

            Setup(CommentManager.GetCommentManagers(commentListMemento.ScrTextNames), commentListMemento.TypeFilter);

            uiScope.SelectedIndex = scopeItems.LookupValueIndex(EnumUtils.ParseString<CommentListScope>(commentListMemento.Scope), 0);
            // A saved status missing from the current list falls back to index 0. For example, a
            // saved unreviewed status with no consultant projects now becomes Unresolved.
            uiStatuses.SelectedIndex = statusItems.LookupValueIndex(commentListMemento.Types, 0);
            uiOrder.SelectedIndex = orderItems.LookupValueIndex(commentListMemento.Order, 0);

            initializing = false;

            uiXmlEditorControl.Zoom = commentListMemento.Zoom;

            LoadComments();
        }

        #endregion


        void ChangeListener(WriteLock writeLock, WriteScope writeScope)
        {
            if (commentMgrs == null) // We haven't been setup yet, and don't know who we represent
                return;

            // A whole-project write may mean a project was deleted, so managers whose project is
            // gone are dropped; if none remain, the form closes.
            if (writeScope.ContainsEntireProject())
            {
                // If the user deleted one or all the underlying projects, make sure 
                // we are no longer watching it.
                commentMgrs = commentMgrs.Where(manager => ScrTextCollection.IsPresent(manager.ScrText.Name)).ToList();
                if (commentMgrs.Count == 0)
                {
                    Close();
                    return;
                }
            }

            // If this the edit affected our project, update ourselves.
            if (commentMgrs.Any(cm => writeScope.Contains(WriteScope.ProjectData(cm.ScrText.Name))))
                LoadComments();
        }

        private void CommentListForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Detaches from every manager and saves the window state so it can be restored later.
            foreach (var commentMgr in commentMgrs)
                commentMgr.AnnotationsChanged -= commentMgr_AnnotationsChanged;
            Memento.Set(this, (CommentListFormMemento)CreateMemento());
        }

        private void commentMgr_AnnotationsChanged(object? sender, AnnotationsChangedEventArgs e)
        {
            // After disposal the controls are gone, so the handler only detaches itself from the
            // sending manager and skips the reload.
            if (IsDisposed)
            {
                if (sender is CommentManager)
                    ((CommentManager)sender).AnnotationsChanged -= commentMgr_AnnotationsChanged;
                return;
            }
            // This will cause us to reload the entire comment list and replace the existing HTML
            LoadComments();
        }

        private void uiScope_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!initializing)
                LoadComments();
        }

        private void uiOrder_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!initializing)
                LoadComments();
        }

        void uiStatuses_SelectedIndexChanged(object? sender, EventArgs e)
        {
            // Unlike the other handlers, this updates typesToShow even while initializing, so the
            // filter tokens always match the selected entry.
            string types = (string)statusItems[uiStatuses.SelectedIndex].Value;
            typesToShow = types.Split(' ').ToList();
            //the situation might have changed from ticked to unticked, so update the cached comments now
            if (!initializing)
                LoadComments();
        }

        private void uiQuickSearch_TextChanged(object? sender, EventArgs e)
        {
            if (!initializing && !dropDownOpen)
            {
                // Debounce: each keystroke restarts the 700 ms timer, so typing quickly leads to
                // one reload 700 ms after the last key.
                uiTextTimer.Stop();
                uiTextTimer.Start();
            }
        }

        private void uiQuickSearch_DropDown(object? sender, EventArgs e)
        {
            // Cancels any pending search and shows a neutral colour while the user browses the
            // list.
            uiTextTimer.Stop();
            uiQuickSearch.BackColor = Color.White;
            dropDownOpen = true;
        }

        private void uiQuickSearch_DropDownClosed(object? sender, EventArgs e)
        {
            // The chosen item is applied at once instead of waiting for the timer.
            dropDownOpen = false;
            LoadComments();
            UpdateSearchBackColor();
        }

        private void CommentListForm_SizeChanged(object? sender, EventArgs e)
        {
            // Keeps the three combo widths in proportion to the form width.
            ModifyDropDownSizes();
        }

        // We need to modify the dropdown size here, as setting it when initializing doesn't
        // have the correct values for display and crashes
        private void CommentListForm_Shown(object? sender, EventArgs e)
        {
            ModifyDropDownSizes();
        }

        void HtmlEditor_BeforeNavigate(object? s, BeforeNavigateEventArgs e)
        {
            // Targets containing "#" pass through; any other target is cancelled, and only the
            // goto: and open: prefixes lead to further action.
            Trace.WriteLine(e.Target);
            if (e.Target.Contains("#"))
                return; // Allow JavaScript rollover events through

            try
            {
                e.Cancel = true;
                if (e.Target.StartsWith("goto:"))
                {
                    // Both prefixes are five characters long, so Substring(5) leaves the thread
                    // id.
                    CommentThread? thread = FindThread(e.Target.Substring(5), out CommentManager? manager);
                    if (thread != null)
                        GotoReference(thread, manager!);
                }
                if (e.Target.StartsWith("open:"))
                {
                    CommentThread? thread = FindThread(e.Target.Substring(5), out CommentManager? manager);
                    if (thread != null)
                    {
                        GotoReference(thread, manager!);
                        // Open first navigates like goto, then opens the thread in the editor.
                        manager?.EditCommentThread(thread, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is reported and then rethrown, so it still reaches the caller.
                ErrorReporter.Default.ReportException(ex);
                throw;
            }
        }

        void KeyDownHandler(object? s, KeyEventArgs e)
        {
            // Only Ctrl combinations without Alt are treated as zoom keys.
            if (!e.Control || e.Alt)
                return;

            FormZoomer.ZoomAction action = FormZoomer.InterpretKeyCode(e.KeyCode);
            switch (action)
            {
                case FormZoomer.ZoomAction.ZoomIn:
                    // Steps are 10%: 1.0 becomes 1.1, then 1.21; zooming out divides by the same
                    // factor, and ZoomToFit resets to 1.0.
                    uiXmlEditorControl.Zoom *= 1.1;
                    e.Handled = true;
                    break;

                case FormZoomer.ZoomAction.ZoomOut:
                    uiXmlEditorControl.Zoom /= 1.1;
                    e.Handled = true;
                    break;

                case FormZoomer.ZoomAction.ZoomToFit:
                    uiXmlEditorControl.Zoom = 1.0;
                    e.Handled = true;
                    break;
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            // Switches to the default keyboard of the first shown project whenever the form is
            // activated.
            KeyboardHelper.ActivateDefaultKeyboard(commentMgrs.Select(cm => cm.ScrText.Name).First());
        }

        [LocalizeAttribute]
        static List<LocKey> FindXsltLocKeys()
        {
            // Scans the embedded XSLT text for localizable strings, so text produced by the
            // stylesheet can be localized too.
            string xslt = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(CommentListForm), "CommentListForward.xslt")).ReadToEnd();
            string[] xsltContents = new string[] { xslt };
            return xsltContents.FindXsltLocKeys();
        }

        void SetWindowTitle()
        {
            string scrTextsText = commentMgrs[0].ScrText.Name;
            // With three or more projects only the first and last are named, e.g. "A, ..., C"; two
            // give "A, B" and one gives "A".
            if (commentMgrs.Count > 2)
                scrTextsText = commentMgrs[0].ScrText.Name + ", ..., " + commentMgrs[commentMgrs.Count - 1].ScrText.Name;
            else if (commentMgrs.Count == 2)
                scrTextsText = commentMgrs[0].ScrText.Name + ", " + commentMgrs[1].ScrText.Name;

            if (typeFilter == NoteType.Conflict)
                Text = Localizer.Str("Conflicts") + " - " + scrTextsText;
            else
                Text = Localizer.Str("Notes") + " - " + scrTextsText;
        }

        void GotoReference(CommentThread thread, CommentManager manager)
        {
            var selection = thread.ScriptureSelection;
            // Sets the field directly, bypassing the Reference setter, so the list neither reloads
            // nor scrolls. Listeners and the main window are told afterwards.
            verseRef = selection.VerseRef;
            ReferenceChanged?.Invoke(this, EventArgs.Empty);
            mainWindow.DisplayReference(manager.ScrText, verseRef);
        }

        CommentThread FindThread(string guid, out CommentManager managerOut)
        {
            // Managers are searched in order and the first one holding the id wins; when none
            // does, both the result and the out value are null.
            foreach (CommentManager manager in commentMgrs)
            {
                CommentThread thread = manager.FindThread(guid);
                if (thread != null)
                {
                    managerOut = manager;
                    return thread;
                }
            }
            managerOut = null!;
            return null!;
        }

        void ScrollToVerse()
        {
            // Not valid if not sorted by verse
            if (((string)orderItems[uiOrder.SelectedIndex].Value).Equals("verse") == false)
                return;

            // Verse Reference may have become invalid due to moving between views (and resetting the Comments list)
            if (verseRef == null)
                return;

            // Take note first thread, so that if we pass verse, but there is no thread, we use the previous one.
            CommentThread candidateThread = threads.Threads.FirstOrDefault();

            // Keep looking for first thread that is greater than or equal to current verse ref.
            foreach (CommentThread t in threads.Threads)
            {
                if (t.VerseRef.CompareTo(verseRef) > 0)
                    break;
                candidateThread = t;
                if (t.VerseRef.CompareTo(verseRef) == 0)
                    break;
            }

            if (candidateThread != null && uiXmlEditorControl.HtmlEditor.DocumentHTML != null)
            {
                // Elements are found by thread id; if none matches, nothing scrolls.
                var element = uiXmlEditorControl.HtmlEditor.DocumentHTML.GetElementByID(candidateThread.Id);
                if (element != null)
                    element.scrollIntoView(true);
            }
        }

        private void LoadComments()
        {
            if (commentMgrs == null) // we haven't been setup yet, and don't know who we represent
                return;

            // Save state of scroll postition since refreshing destroys the state info.
            ScrollPositionRestorer scrollPositionRestorer = new ScrollPositionRestorer(uiXmlEditorControl.HtmlEditor);
            threads.Threads.Clear();
            foreach (CommentManager manager in commentMgrs)
            {
                // Scope filtering happens per comment inside FindThreads; status, type and search
                // filters then run on each returned thread.
                foreach (CommentThread thread in manager.FindThreads(CommentInReferenceFilter))
                {
                    if (IsSelectedThread(thread) &&
                        thread.MeetsSearchCriteria(uiQuickSearch.Text, unassignedUserValue, teamUserValue))
                        threads.Threads.Add(thread);
                }
            }

            // Sort appropriately using alternative comparer in case verse refs are invalid.
            if (((string)orderItems[uiOrder.SelectedIndex].Value).Equals("verse"))
                threads.Threads.Sort(CommentComparer.VerseComparer);
            else if (((string)orderItems[uiOrder.SelectedIndex].Value).Equals("date"))
                threads.Threads.Sort(CommentComparer.DateComparer);
            else if (((string)orderItems[uiOrder.SelectedIndex].Value).Equals("assigned"))
                threads.Threads.Sort(CommentComparer.AssignedToComparer);

            var sw = new StringWriter();
            if (threads.Threads.Count == 0)
            {
                sw.Write(@"<?xml version=""1.0"" encoding=""utf-16""?><ThreadList class='emptyText' " +
                    @"xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" " +
                    @"xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">");

                // Give information as to why there are no comments.
                if (commentMgrs.All(cm => !cm.FindThreads().Any()) && commentMgrs.All(cm => cm.ScrText.TranslationInfo.Type == ProjectType.ConsultantNotes))
                {
                    sw.Write(Localizer.Str("No notes exist in this Consultant Notes Project. To insert a note, click in a verse, and then from the Insert menu, select Consultant Note."));
                }
                else if (commentMgrs.All(cm => cm.FindThreads().Any()))
                {
                    sw.Write(Localizer.Str("No notes match your filter settings (in the toolbar of this window)."));
                }

                sw.Write(@"</ThreadList>");
            }
            else
            {
                threadListSer.Serialize(sw, threads);
                // SortOrder is passed to the stylesheet only when there are threads to show.
                uiXmlEditorControl.XslParams["SortOrder"] = orderItems[uiOrder.SelectedIndex].Value;
            }
            uiXmlEditorControl.Setup(Css, xslForward);
            uiXmlEditorControl.Xml = sw.ToString();
            uiXmlEditorControl.Perform(() =>
            {
                scrollPositionRestorer.Restore();
                // Scrolling to the verse runs after the old position is restored, so the verse
                // position wins.
                ScrollToVerse(); // must be after restore!
            });
        }

        private void UpdateSearchBackColor()
        {
            // A non-empty search is tinted light blue when it matches threads and salmon when
            // nothing matches; otherwise the box is white.
            if (uiQuickSearch.Text.Length > 0 && !dropDownOpen)
                uiQuickSearch.BackColor = threads.Threads.Count > 0 ? Color.FromArgb(230, 230, 255) : Color.LightSalmon;
            else
                uiQuickSearch.BackColor = Color.White;
        }

        private bool IsSelectedThread(CommentThread thread)
        {
            // Only the thread's first comment decides its type, so each thread needs at least one
            // comment here.
            if (typeFilter != NoteType.Unspecified && thread.Comments[0].Type != typeFilter)
                return false;

            if (typesToShow != null && typesToShow.Count > 0)
            {
                switch (uiStatuses.SelectedIndex)
                {
                    case statusUnreviewedIndex: return thread.SharedStatus == "unreviewed";
                    case statusAcceptedIndex: return thread.SharedStatus == "accepted";
                    case statusDeclinedIndex: return thread.SharedStatus == "declined";

                    default:
                        {
                            // Unread alone (one token) keeps unread threads regardless of status.
                            // With more tokens, a thread must also have a listed status. For All,
                            // a thread with status deleted passes because "deleted" is among the
                            // tokens.
                            bool showUnread = typesToShow.Contains("unread");
                            if (showUnread && ThreadStatus.IsThreadRead(thread))
                                return false;

                            if (!showUnread || typesToShow.Count > 1)
                            {
                                if (!typesToShow.Contains(thread.Status.ToString()))
                                    return false;
                            }

                            break;
                        }
                }
            }

            return true;
        }

        private bool CommentInReferenceFilter(Comment comment)
        {
            // All scope accepts every comment. The other scopes reject everything while verseRef
            // is null and match progressively finer parts of the reference.
            var scope = (CommentListScope)scopeItems[uiScope.SelectedIndex].Value;
            switch (scope)
            {
                case CommentListScope.Book:
                    return (verseRef != null && comment.VerseRef.BookNum == verseRef.BookNum);

                case CommentListScope.Chapter:
                    return (verseRef != null &&
                            comment.VerseRef.BookNum == verseRef.BookNum &&
                            comment.VerseRef.ChapterNum == verseRef.ChapterNum);

                case CommentListScope.Verse:
                    return (verseRef != null && comment.VerseRef.BookNum == verseRef.BookNum &&
                        comment.VerseRef.ChapterNum == verseRef.ChapterNum &&
                        comment.VerseRef.VerseNum == verseRef.VerseNum);

                default:
                    break;
            }

            return true;
        }

        private bool DoWeHaveToReload(VerseRef newReference, VerseRef? oldReference)
        {
            // Null reference means project has no text, which means comments filter would always return empty.
            if (oldReference == null)
                return true;

            var scope = (CommentListScope)scopeItems[uiScope.SelectedIndex].Value;
            switch (scope)
            {
                case CommentListScope.All:
                    return false;

                case CommentListScope.Book:
                    return newReference.BookNum != oldReference.BookNum;

                case CommentListScope.Chapter:
                    return (newReference.BookNum != oldReference.BookNum || newReference.ChapterNum != oldReference.ChapterNum);
            }
            // Reached only in Verse scope, where any change of reference needs a new list.
            return true; //(in .Verse scope)
        }

        private void ModifyDropDownSizes()
        {
            // Set Width based on percentages of current width
            // Maintains minimum width
            var windowRemaining = (ClientSize.Width - uiScope.Bounds.Left - 13 /*padding to window edge*/ - 69 /*left labels*/);
            uiScope.Width = 23 /*min*/ + 23 * windowRemaining / 100 /*percentage*/;
            windowRemaining -= uiScope.Width - 23 /*min*/ /* Remove allocated size from windowRemaining */;
            uiStatuses.Width = 23 /*min*/ + 41 * windowRemaining / 77 /*percentage*/;
            windowRemaining -= uiStatuses.Width - 23 /*min*/;
            uiOrder.Width = 23 /*min*/ + windowRemaining;
            toolStrip1.PerformLayout();
        }

        private void uiTextTimer_Tick(object? sender, EventArgs e)
        {
            // The timer fires once per burst of typing: it is stopped before reloading and
            // recolouring.
            uiTextTimer.Stop();
            LoadComments();
            UpdateSearchBackColor();
        }

        protected override void OnMove(EventArgs e)
        {
            // FireFox (v34) causes window resizing issues
            if (Platform.IsWindows && HtmlEditorFactory.IsFireFox())
            {
                Invalidate(true);
                this.InvalidateNC();
            }
            base.OnMove(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                    components = null!;
                }
                if (uiXmlEditorControl != null)
                {
                    uiXmlEditorControl.Dispose();
                    uiXmlEditorControl = null!;
                }
            }
            // Nulling the managers makes any later LoadComments or ChangeListener call return
            // early.
            commentMgrs = null!;
            threads = null!;
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private IContainer components;
        private XmlDisplayControl uiXmlEditorControl;
        private ToolStrip toolStrip1;
        private ToolStripComboBox uiScope;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripComboBox uiOrder;
        private ToolStripContainer toolStripContainer2;
        private ToolStripComboBox uiStatuses;
        private ToolStripLabel toolStripLabel1;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripComboBox uiQuickSearch;
        /// <summary>
        /// Debounce timer for quick search; its 700 ms interval is set below.
        /// </summary>
        private System.Windows.Forms.Timer uiTextTimer;

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CommentListForm));
            this.toolStrip1 = new ToolStrip();
            this.toolStripLabel1 = new ToolStripLabel();
            this.uiQuickSearch = new ToolStripComboBox();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.uiScope = new ToolStripComboBox();
            this.uiStatuses = new ToolStripComboBox();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.uiOrder = new ToolStripComboBox();
            this.toolStripContainer2 = new ToolStripContainer();
            this.uiXmlEditorControl = new XmlDisplayControl();
            this.uiTextTimer = new System.Windows.Forms.Timer(this.components);
            this.toolStrip1.SuspendLayout();
            this.toolStripContainer2.ContentPanel.SuspendLayout();
            this.toolStripContainer2.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer2.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = DockStyle.None;
            this.toolStrip1.Items.AddRange(new ToolStripItem[] {
                this.toolStripLabel1,
                this.uiQuickSearch,
                this.toolStripSeparator2,
                this.uiScope,
                this.uiStatuses,
                this.toolStripSeparator1,
                this.uiOrder});
            this.toolStrip1.Location = new Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new Size(599, 25);
            this.toolStrip1.Stretch = true;
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripLabel1.Image = (Image)resources.GetObject("toolStripLabel1.Image");
            this.toolStripLabel1.ImageScaling = ToolStripItemImageScaling.None;
            this.toolStripLabel1.ImageTransparentColor = Color.Black;
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new Size(16, 22);
            this.toolStripLabel1.Text = "toolStripLabel1";
            // 
            // uiQuickSearch
            // 
            this.uiQuickSearch.AutoCompleteMode = AutoCompleteMode.Suggest;
            this.uiQuickSearch.AutoCompleteSource = AutoCompleteSource.ListItems;
            this.uiQuickSearch.DropDownWidth = 150;
            this.uiQuickSearch.Name = "uiQuickSearch";
            this.uiQuickSearch.Size = new Size(100, 25);
            this.uiQuickSearch.DropDown += new EventHandler(this.uiQuickSearch_DropDown);
            this.uiQuickSearch.DropDownClosed += new EventHandler(this.uiQuickSearch_DropDownClosed);
            this.uiQuickSearch.TextChanged += new EventHandler(this.uiQuickSearch_TextChanged);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new Size(6, 25);
            // 
            // uiScope
            // 
            this.uiScope.AutoSize = false;
            this.uiScope.DropDownStyle = ComboBoxStyle.DropDownList;
            this.uiScope.DropDownWidth = 220;
            this.uiScope.Name = "uiScope";
            this.uiScope.Size = new Size(121, 23);
            this.uiScope.SelectedIndexChanged += new EventHandler(this.uiScope_SelectedIndexChanged);
            // 
            // uiStatuses
            // 
            this.uiStatuses.AutoSize = false;
            this.uiStatuses.DropDownStyle = ComboBoxStyle.DropDownList;
            this.uiStatuses.DropDownWidth = 250;
            this.uiStatuses.Name = "uiStatuses";
            this.uiStatuses.Size = new Size(151, 23);
            this.uiStatuses.SelectedIndexChanged += new EventHandler(this.uiStatuses_SelectedIndexChanged);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(6, 25);
            // 
            // uiOrder
            // 
            this.uiOrder.AutoSize = false;
            this.uiOrder.DropDownStyle = ComboBoxStyle.DropDownList;
            this.uiOrder.DropDownWidth = 220;
            this.uiOrder.Name = "uiOrder";
            this.uiOrder.Size = new Size(161, 23);
            this.uiOrder.SelectedIndexChanged += new EventHandler(this.uiOrder_SelectedIndexChanged);
            // 
            // toolStripContainer2
            // 
            this.toolStripContainer2.ContentPanel.Controls.Add(this.uiXmlEditorControl);
            this.toolStripContainer2.ContentPanel.Margin = new Padding(2);
            this.toolStripContainer2.ContentPanel.Size = new Size(599, 282);
            this.toolStripContainer2.Dock = DockStyle.Fill;
            this.toolStripContainer2.Location = new Point(0, 0);
            this.toolStripContainer2.Margin = new Padding(2);
            this.toolStripContainer2.Name = "toolStripContainer2";
            this.toolStripContainer2.Size = new Size(599, 307);
            this.toolStripContainer2.TabIndex = 3;
            this.toolStripContainer2.Text = "toolStripContainer2";
            this.toolStripContainer2.TopToolStripPanel.Controls.Add(this.toolStrip1);
            // 
            // uiXmlEditorControl
            // 
            this.uiXmlEditorControl.BackColor = Color.White;
            this.uiXmlEditorControl.Dock = DockStyle.Fill;
            this.uiXmlEditorControl.IsContextMenuEnabled = true;
            this.uiXmlEditorControl.Location = new Point(0, 0);
            this.uiXmlEditorControl.Margin = new Padding(2);
            this.uiXmlEditorControl.Name = "uiXmlEditorControl";
            this.uiXmlEditorControl.Size = new Size(599, 282);
            this.uiXmlEditorControl.TabIndex = 0;
            // 
            // uiTextTimer
            // 
            this.uiTextTimer.Interval = 700;
            this.uiTextTimer.Tick += new EventHandler(this.uiTextTimer_Tick);
            // 
            // CommentListForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(599, 307);
            this.Controls.Add(this.toolStripContainer2);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Margin = new Padding(2);
            this.Name = "CommentListForm";
            this.Text = "Notes";
            this.SizeChanged += new EventHandler(this.CommentListForm_SizeChanged);
            this.Shown += new EventHandler(this.CommentListForm_Shown);
            this.FormClosed += new FormClosedEventHandler(this.CommentListForm_FormClosed);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.toolStripContainer2.ContentPanel.ResumeLayout(false);
            this.toolStripContainer2.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer2.TopToolStripPanel.PerformLayout();
            this.toolStripContainer2.ResumeLayout(false);
            this.toolStripContainer2.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
