/*
 * A side-by-side comparison view for two versions of scripture text: an old version read through
 * IGetText and a new, possibly editable, version, shown in one or two UsfmSinglePaneControl panes.
 * Setup builds a DiffLoadableUsfmEditor, which renders the panes, and a UsfmEditorTextLoader,
 * which loads the new text for a reference and asks SaveRequested before saving. Differences are
 * marked in the rendered HTML by comment nodes whose text starts with "diffid:" followed by a
 * token id from CurrentDiffTokens, and the navigation, selection and undo code all find
 * differences through those markers. NextDiff and PrevDiff search the loaded passage first, then
 * step book by book or chapter by chapter until the old and new text differ. Most members depend
 * on the state that Setup assigns.
 */
using quavitra;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using Synozo;
using Synozo.ScriptureEditor;
using System.IO;
using Utilities.Progress;
using Synozo.FormattedEditor;
using Utilities;
using System.Diagnostics.CodeAnalysis;
using NetLoc;
using System.Threading;

namespace Synozo.UsfmDiff
{
    #region class ScrDiffControl
    /// <summary>
    /// A control to show passages of text, with old and new versions side by side.
    /// </summary>
    public class ScrDiffControl : UserControl
    {
        #region Member Variables
        /// <summary>
        /// Project text; stays null until Setup, and the Reference setter does nothing while it is
        /// null.
        /// </summary>
        private ScrText scrText;
        
        /// <summary>
        /// After Setup, holds the ScrDiffIGetText wrapper rather than the caller's object;
        /// PassagesSame and UndoAllChanges read the old text through it.
        /// </summary>
        private IGetText oldGetText;
        private IGetText newGetText;
        /// <summary>
        /// Gates the editing items in the context menu: when null, no undo items are added. The
        /// loader only receives it when the view has an XsltReverse.
        /// </summary>
        private IPutText newPutText;

        private ScriptureView view;

        /// <summary>
        /// Chooses the unit of navigation, loading and "undo all": a whole book when false, a
        /// chapter when true.
        /// </summary>
        private bool byChapter;
        /// <summary>
        /// When false, the second pane stays collapsed and is never given the diff selection or a
        /// reformat.
        /// </summary>
        private bool twoPane;
        private bool doubleSpaced = false;
        private bool hideUnchangedPara = false;
        private bool hideRemovedText = false;
        /// <summary>
        /// Toggled by Swap. Setup reads it because swapping moves the first pane into Panel2, which
        /// changes which panel must collapse in single-pane mode.
        /// </summary>
        private bool swapped = false;

        /// <summary>
        /// When true, SaveRequested answers Yes without showing a dialog.
        /// </summary>
        private bool autoSaveChanges = false;

        /// <summary>
        /// Replaced on every Setup. Its CurrentDiffTokens supply the ids found in the diffid
        /// markers and the USFM used by the undo actions.
        /// </summary>
        private DiffLoadableUsfmEditor diffLoadableUsfmEditor = null;
        /// <summary>
        /// Replaced on every Setup and disposed in Dispose; the Reference setter calls it, so it
        /// must exist before a reference is set.
        /// </summary>
        private UsfmEditorTextLoader textLoader = null;

        /// <summary>
        /// True only while SelectDiffNode moves the selection in the second pane; a finally block
        /// sets it back to false.
        /// </summary>
        private bool ignoreReferenceChanges;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ScrDiffControl"/> class.
        /// </summary>
        public ScrDiffControl()
        {
            // The designer code sets KeyboardZoomEnabled to true on both panes, so the two lines
            // after this one must run after it. With keyboard zoom off, zoom changes go through
            // the Zoom property, which sets both panes to the same value.
            InitializeComponent();
            uiUsfmPane1.KeyboardZoomEnabled = false;
            uiUsfmPane2.KeyboardZoomEnabled = false;
            // Both panes share one context-menu handler, and the undo items act on whichever pane
            // raised it.
            uiUsfmPane1.CreateContextMenu += ContextMenuEditHandler_CreateContextMenu;
            uiUsfmPane2.CreateContextMenu += ContextMenuEditHandler_CreateContextMenu;
            // Only the first pane's reference changes are passed on, matching the Reference
            // getter, which also reads the first pane.
            uiUsfmPane1.ReferenceChanged += uiUsfmPane1_ReferenceChanged;
        }
        #endregion

        #region Events
        /// <summary>
        /// Occurs when [create context menu].
        /// </summary>
        public event EventHandler<CreateContextMenuEventArgs> CreateContextMenu = delegate { };

        /// <summary>
        /// Raises the public event first, so outside handlers add their items, and then puts the
        /// edit items at the top. The resulting order is Undo, Redo, the per-difference undo if
        /// any, Undo All, and then the items that were already there.
        /// </summary>
        private void ContextMenuEditHandler_CreateContextMenu(object sender, CreateContextMenuEventArgs e)
        {
            if (CreateContextMenu != null)
                CreateContextMenu(sender, e);

            // Edit items are offered only when a put-text target was given and the menu came from
            // one of the panes.
            if (newPutText == null || !(sender is UsfmSinglePaneControl))
                return;

            UsfmSinglePaneControl curPane = (UsfmSinglePaneControl)sender;

            // Asks the loader for the current editable state; unless it is Editable, the menu
            // keeps only the outside items.
            if (textLoader.UpdateEditableState() != UsfmEditorTextLoader.EditableStates.Editable)
                return;

            ToolStripMenuItem miUndo = new ToolStripMenuItem(Localizer.Str("Undo Last Change"));
            miUndo.Enabled = curPane.CanUndo;
            miUndo.ShortcutKeys = Keys.Z | Keys.Control;
            miUndo.Click += delegate { curPane.Undo(); };
            e.ContextMenuStrip.Items.Insert(0, miUndo);

            ToolStripMenuItem miRedo = new ToolStripMenuItem(Localizer.Str("Redo Previous Undo"));
            miRedo.Enabled = curPane.CanRedo;
            miRedo.ShortcutKeys = Keys.Y | Keys.Control;
            miRedo.Click += delegate { curPane.Redo(); };
            e.ContextMenuStrip.Items.Insert(1, miRedo);

            // The label matches the scope of UndoAllChanges, which reloads the old text for the
            // whole current book or chapter depending on byChapter.
            ToolStripMenuItem miAllUndo = new ToolStripMenuItem(!byChapter ? Localizer.Str("Undo All Changes In Book") 
                : Localizer.Str("Undo All Changes In Chapter"));
            string curId = null;
            miAllUndo.Click += miAllUndo_Click;
            e.ContextMenuStrip.Items.Insert(2, miAllUndo);

            // The marker is looked for as the last child of the clicked element. Substring(7)
            // strips the seven-character "diffid:" prefix, so "diffid:12" gives the id "12".
            if (e.HtmlEvent.SrcElement is IHTMLDOMNode)
            {
                IHTMLDOMNode comment = (e.HtmlEvent.SrcElement as IHTMLDOMNode).lastChild;
                if (comment != null && comment.nodeValue != null
                && comment.nodeValue.ToString().StartsWith("diffid:"))
                {
                    curId = comment.nodeValue.ToString().Substring(7);
                    // An id not found among the current tokens leaves the menu with only the Undo,
                    // Redo and Undo All items.
                    int curIndex = diffLoadableUsfmEditor.CurrentDiffTokens.FindIndex(t => t.Id == curId);
                    if (curIndex == -1)
                        return;
 
                    // A Remove directly followed by an Add is one replacement, and both ids are
                    // undone together. For example, with tokens [Remove a, Add b], clicking either
                    // marker gives change = [a, b]. A lone Add or Remove is undone by itself.
                    DiffToken[] change = null;
                    if (diffLoadableUsfmEditor.CurrentDiffTokens[curIndex].Op == DiffTokenOps.Remove
                        && curIndex < diffLoadableUsfmEditor.CurrentDiffTokens.Count - 1
                        && diffLoadableUsfmEditor.CurrentDiffTokens[curIndex + 1].Op == DiffTokenOps.Add)
                        change = new DiffToken[2] { diffLoadableUsfmEditor.CurrentDiffTokens[curIndex],
                            diffLoadableUsfmEditor.CurrentDiffTokens[curIndex + 1] };
                    else if (diffLoadableUsfmEditor.CurrentDiffTokens[curIndex].Op == DiffTokenOps.Add
                        && curIndex > 0 &&
                            diffLoadableUsfmEditor.CurrentDiffTokens[curIndex - 1].Op == DiffTokenOps.Remove)
                            change = new DiffToken[2] { diffLoadableUsfmEditor.CurrentDiffTokens[curIndex - 1],
                            diffLoadableUsfmEditor.CurrentDiffTokens[curIndex] };
                            
                    ToolStripMenuItem miUndoDiff;

                    if (change != null)
                    {
                        miUndoDiff = new ToolStripMenuItem(Localizer.Str("Undo Changed Text"));
                        miUndoDiff.Click += delegate { UndoDiffChange(change[0].Id, change[1].Id); };
                    }
                    else
                    {
                        // In the single-token case, any op other than Add is labelled as removed
                        // text.
                        miUndoDiff = new ToolStripMenuItem(diffLoadableUsfmEditor.CurrentDiffTokens[curIndex].Op != DiffTokenOps.Add 
                            ? Localizer.Str("Undo Removed Text") : Localizer.Str("Undo Added Text"));
                        miUndoDiff.Click += delegate { UndoDiffChange(curId); };
                    }

                    // Inserted at index 2, which pushes Undo All down to index 3.
                    e.ContextMenuStrip.Items.Insert(2, miUndoDiff);
                }

            }

        }

       
        #endregion

        #region Public Methods


        /// <summary>
        /// Setups the specified scr text.
        /// </summary>
        /// <param name="scrText">The scr text.</param>
        /// <param name="oldGetText">The old get text.</param>
        /// <param name="newGetText">The new get text.</param>
        /// <param name="newPutText">The new put text.</param>
        /// <param name="verseRef">The verse reference.</param>
        /// <param name="byChapter">if set to <c>true</c> [by chapter].</param>
        /// <param name="twoPane">if set to <c>true</c> [two pane].</param>
        /// <param name="hideRemovedText">if set to <c>true</c> [hide removed text].</param>
        /// <param name="view">The view.</param>
        public void Setup(ScrText scrText, IGetText oldGetText, IGetText newGetText, IPutText newPutText, VerseRef verseRef,
            bool byChapter, bool twoPane, bool hideRemovedText, ScriptureView view)
        {
            // Can be called more than once; each call disposes and replaces the editor and the
            // loader, and then loads verseRef.
            this.scrText = scrText;
            // The old text is read through the ScrDiffIGetText wrapper, here and by the editor below.
            this.oldGetText = new ScrDiffIGetText(oldGetText);
            this.newGetText = newGetText;
            this.newPutText = newPutText;
            this.byChapter = byChapter;
            this.twoPane = twoPane;
            this.hideRemovedText = hideRemovedText;
            this.view = view;

            if (diffLoadableUsfmEditor != null)
                diffLoadableUsfmEditor.Dispose();

            // The second pane is handed to the editor only in two-pane mode.
            diffLoadableUsfmEditor = new DiffLoadableUsfmEditor(scrText, view, this.oldGetText, uiUsfmPane1,
                twoPane ? uiUsfmPane2 : null);
            diffLoadableUsfmEditor.ByChapter = byChapter;
            // Copies the current display options into the new editor, so options set before or
            // between Setup calls are kept.
            diffLoadableUsfmEditor.HideUnchangedPara = hideUnchangedPara;
            diffLoadableUsfmEditor.HideRemovedText = hideRemovedText;
            diffLoadableUsfmEditor.DoubleSpaced = doubleSpaced;

            if (textLoader != null)
                textLoader.Dispose();
            // Without an XsltReverse on the view, the loader gets no put target. SaveRequested is
            // passed as the callback the loader uses to decide whether to save.
            textLoader = new UsfmEditorTextLoader(diffLoadableUsfmEditor, newGetText, 
                view.XsltReverse == null ? null : newPutText, 
                scrText.Versification, 
                view.Settings.DoMapping,
                SaveRequested
                );      
          
            // A handler added here stays on the old loader after it is replaced, but that loader
            // has been disposed by then.
            textLoader.EditBlocked += new EventHandler<EditBlockedEventArgs>(textLoader_EditBlocked);

            // Set only after the loader exists, because the Reference setter calls
            // textLoader.EnsureLoaded.
            Reference = verseRef;

            // When swapped, the first pane sits in Panel2, so Panel2 always stays visible and
            // Panel1, which holds the second pane, is shown only in two-pane mode.
            if (swapped)
            {
                uiSplitContainer.Panel2Collapsed = false;
                uiSplitContainer.Panel1Collapsed = !twoPane;
            }
            else
            {
                uiSplitContainer.Panel1Collapsed = false;
                uiSplitContainer.Panel2Collapsed = !twoPane;
            }
        }

        /// <summary>
        /// Occurs when [edit blocked].
        /// </summary>
        public event EventHandler EditBlocked = delegate { };

        /// <summary>
        /// Texts the loader_ edit blocked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Synozo.ScriptureEditor.EditBlockedEventArgs"/> instance containing the event data.</param>
        private void textLoader_EditBlocked(object sender, EditBlockedEventArgs e)
        {
            // Passes the event on to outside listeners with empty arguments; the
            // EditBlockedEventArgs are dropped.
            EditBlocked(this, EventArgs.Empty);
        }

        private void uiUsfmPane1_ReferenceChanged(object sender, EventArgs e)
        {
            // Forwards the first pane's event with the pane's own EventArgs, with this control as
            // the sender.
            ReferenceChanged(this, e);
        }

        /// <summary>
        /// Next difference
        /// </summary>
        /// <param name="currentBookOnly">if set to <c>true</c> [current book only].</param>
        /// <returns>true if another different has been located, false otherwise.</returns>
        public bool NextDiff(bool currentBookOnly)
        {
            // Looks first for a later marker in the passage already shown; the passage-by-passage
            // search runs only when none is left.
            if (NextDiffElement())
                return true;

            if (uiUsfmPane1.Reference == null)
                return false;

            try
            {
                Cursor.Current = Cursors.WaitCursor;

                // Cloned so the search can advance vref without moving the pane's own reference.
                VerseRef vref = uiUsfmPane1.Reference.Clone();
                // Steps one book or chapter at a time and stops at the first passage where the old
                // and new text differ, as judged by PassagesSame.
                do
                {
                    if (!MovePassage(vref, Direction.Forward))
                    {
                        Cursor.Current = Cursors.Default;
                        return false;
                    }

                    // Leaving the current book either ends the search, when currentBookOnly is
                    // set, or hands it to the progress-reporting search. Stepping back first is
                    // needed because SequentialDiffOtherBooks advances before it compares, so the
                    // first passage of the new book is still checked.
                    if (vref.BookNum != uiUsfmPane1.Reference.BookNum)
                    {
                        if (currentBookOnly)
                        {
                            Cursor.Current = Cursors.Default;
                            return false;
                        }

                        MovePassage(vref, Direction.Backward);					
                        if (SequentialDiffAnotherBookWithProgress(vref, Direction.Forward))
                            break;
                        Cursor.Current = Cursors.Default;
                        return false;
                    }
                } while (PassagesSame(vref));

                // Loads the differing passage into the panes through the Reference setter.
                Reference = vref;

                IHTMLTxtRange selection = HtmlUtilities.GetSelection(uiUsfmPane1.HtmlEditor.HtmlDocument2);
                if (selection == null)
                {
                    Cursor.Current = Cursors.Default;
                    return false;
                }

                // Moving by -Int32.MaxValue characters puts the caret at the very start of the
                // document, so the marker search that follows starts from the top of the new
                // passage.
                selection.move("character", -Int32.MaxValue);
                selection.collapse(true);
                selection.select();

                // Its return value is not checked; NextDiff returns true once a differing passage
                // has been loaded.
                NextDiffElement(); 
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            return true;
        }

        /// <summary>
        /// Walks the DOM forward from the element after the caret. A marker only counts once a text
        /// node has been passed, so a marker met before any text is skipped, including the one just
        /// after where SelectCommentNode left the caret.
        /// </summary>
        private bool NextDiffElement()
        {
            IHTMLTxtRange selection = HtmlUtilities.GetSelection(this.uiUsfmPane1.HtmlEditor.HtmlDocument2);
            if (selection == null)
                return false;

            IHTMLElement loc = HtmlUtilities.GetNextElement(selection, false);
            if (loc == null)
                return false;

            bool seenText = false;


            foreach (IHTMLDOMNode node in HtmlUtilities.ForwardDOM(loc as IHTMLDOMNode, false))
            {
                if (node.nodeType == 3 /*textnode*/)
                {
                    seenText = true;

                }
                if (node.nodeType == 8 /* comment*/
                    && node.nodeValue != null && node.nodeValue.ToString().StartsWith("diffid:") && seenText)
                {
                    SelectDiffNode(node);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Previouses the diff.
        /// </summary>
        /// <returns></returns>
        public bool PrevDiff()
        {
            // Mirrors NextDiff, but it has no current-book option: reaching another book always
            // starts the progress-reporting search backward.
            if (PrevDiffElement())
                return true;

            if (uiUsfmPane1.Reference == null)
                return false;

            try
            {
                Cursor.Current = Cursors.WaitCursor;
                VerseRef vref = uiUsfmPane1.Reference.Clone();
                do
                {
                    if (!MovePassage(vref, Direction.Backward))
                    {
                        Cursor.Current = Cursors.Default;
                        return false;
                    }

                    if (vref.BookNum != uiUsfmPane1.Reference.BookNum)
                    {
                        // Steps back into the current book so that SequentialDiffOtherBooks, which
                        // moves before comparing, still checks the last passage of the previous
                        // book.
                        MovePassage(vref, Direction.Forward);
                        if (SequentialDiffAnotherBookWithProgress(vref, Direction.Backward))
                            break;
                        Cursor.Current = Cursors.Default;
                        return false;
                    }
                } while (PassagesSame(vref));


                Reference = vref;

                IHTMLTxtRange selection = HtmlUtilities.GetSelection(uiUsfmPane1.HtmlEditor.HtmlDocument2);
                if (selection == null)
                {
                    Cursor.Current = Cursors.Default;
                    return false;
                }

                // Moving by Int32.MaxValue characters puts the caret at the end of the document,
                // so the backward marker search starts from the bottom.
                selection.move("character", Int32.MaxValue);
                selection.collapse(true);
                selection.select();

                PrevDiffElement();
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            return true;
        }

        /// <summary>
        /// Walks the DOM backward from the element before the caret. A marker is accepted only
        /// after text has been passed and only if some text node follows it, since
        /// SelectCommentNode needs text near the marker to place the caret.
        /// </summary>
        private bool PrevDiffElement()
        {
            IHTMLTxtRange selection = HtmlUtilities.GetSelection(uiUsfmPane1.HtmlEditor.HtmlDocument2);
            if (selection == null)
                return false;

            IHTMLElement loc = HtmlUtilities.GetPreviousElement(selection, false);

            if (loc == null)
                return false;

            bool seenText = false;


            foreach (IHTMLDOMNode node in HtmlUtilities.ReverseDOM(loc as IHTMLDOMNode, false))
            {
                if (node.nodeType == 3 /*textnode*/)
                {
                    seenText = true;

                }

                if (node.nodeType == 8 /* comment*/ && node.nodeValue != null && node.nodeValue.ToString().StartsWith("diffid:") && seenText)
                {
                    // Selects at the first text node found after the marker. A marker with no text
                    // after it is skipped, and the outer walk goes on.
                    foreach (IHTMLDOMNode n2 in HtmlUtilities.ForwardDOM(node, false))
                    {
                        if (n2.nodeType == 3)
                        {
                            SelectDiffNode(node);

                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Gotoes the first diff.
        /// </summary>
        public void GotoFirstDiff()
        {
            // GotoFirstDiffInternal runs inside the first pane's Perform, nested inside the second
            // pane's Perform when two panes are shown.
            uiUsfmPane1.Perform(delegate()
            {
                if (twoPane)
                    uiUsfmPane2.Perform(GotoFirstDiffInternal);
                else
                    GotoFirstDiffInternal();
            });
        }

        /// <summary>
        /// Gotoes the first diff internal.
        /// </summary>
        private void GotoFirstDiffInternal()
        {
            IHTMLTxtRange selection = HtmlUtilities.GetSelection(uiUsfmPane1.HtmlEditor.HtmlDocument2);
            if (selection == null)
                return;

            // Puts the caret at the document start and searches only the current book, so a
            // passage without differences does not jump to another book.
            selection.move("character", -Int32.MaxValue);
            selection.collapse(true);
            selection.select();

            NextDiff(true);
        }

        /// <summary>
        /// Selects the diff node.
        /// </summary>
        /// <param name="diffNode">The node.</param>
        private void SelectDiffNode(IHTMLDOMNode diffNode)
        {
            // The same diffid text appears in both panes. After selecting the marker in the first
            // pane, the second pane's body is searched for a comment with the identical value, and
            // that one is selected so both panes show the same difference.
            SelectCommentNode(diffNode, uiUsfmPane1.HtmlEditor.HtmlDocument2);

            if (diffNode == null || diffNode.nodeValue == null)
                return;

            if (twoPane)
            {
                try
                {
                    ignoreReferenceChanges = true;

                    string commentVal = diffNode.nodeValue.ToString();

                    foreach (IHTMLDOMNode node in HtmlUtilities.ForwardDOM(uiUsfmPane2.HtmlEditor.HtmlDocument2.GetBody() as IHTMLDOMNode, false))
                    {
                        if (node.nodeType == 8 && node.nodeValue != null && node.nodeValue.ToString() == commentVal)
                        {
                            SelectCommentNode(node, uiUsfmPane2.HtmlEditor.HtmlDocument2);
                            break;
                        }
                    }
                }
                finally
                {
                    ignoreReferenceChanges = false;
                }
            }
        }

        /// <summary>
        /// Selects the comment node.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="doc2">The doc2.</param>
        private static void SelectCommentNode(IHTMLDOMNode node, IHTMLDocument2 doc2)
        {
            IHTMLTxtRange selection = HtmlUtilities.GetSelection(doc2);
            if (selection == null)
                return;

            // Walks backward from the comment to the nearest text node and collapses the range to
            // that node's end, which puts the caret just after the text before the marker. If no
            // text node is found, the selection is left as it was.
            foreach (IHTMLDOMNode n in HtmlUtilities.ReverseDOM(node, false))
            {
                if (n.nodeType == 3 /*textnode*/)
                {
                    HtmlUtilities.MoveRangeToTextNode(selection, n);
                    selection.collapse(false);
                    selection.select();
                    // Scrolls the caret into view with one unit of surrounding context.
                    HtmlScrollUtilities.ScrollIntoViewWithContext(selection, 1);
                    break;
                }
            }
        }

        /// <summary>
        /// Determines whether [is passages same] [the specified verse reference].
        /// </summary>
        /// <param name="vref">The verse ref.</param>
        /// <returns>
        /// 	<c>true</c> if [is passages same] [the specified verse reference]; otherwise, <c>false</c>.
        /// </returns>
        private bool PassagesSame(VerseRef vref)
        {
            // Both texts are fetched for the same reference and unit, using the view's mapping
            // setting.
            string oldText = oldGetText.GetText(vref, byChapter, view.Settings.DoMapping);
            string newText = newGetText.GetText(vref, byChapter, view.Settings.DoMapping);

            // A cheap check first: texts that differ only in leading or trailing whitespace count
            // as the same. Otherwise both texts are compared after NormalizeUsfm, so differences
            // that normalisation removes are not treated as changes.
            if (oldText.Trim() == newText.Trim())
                return true;

            return UsfmToken.NormalizeUsfm(scrText, vref.BookNum, oldText)
                == UsfmToken.NormalizeUsfm(scrText, vref.BookNum, newText);
        }

        /// <summary>
        /// Moves the passage.
        /// </summary>
        /// <param name="vref">The verse reference.</param>
        /// <param name="direction">The direction.</param>
        /// <returns></returns>
        private bool MovePassage(VerseRef vref, Direction direction)
        {
            // Moves vref in place to the next or previous book or chapter among the books present
            // in the project, and returns false when there is none. Any direction other than
            // Forward moves backward.
            switch (direction)
            {
                case Direction.Forward:
                    if (!byChapter)
                        return vref.NextBook(scrText.BooksPresentSet);
                    else
                        return vref.NextChapter(scrText.BooksPresentSet);
                default:
                    if (!byChapter)
                        return vref.PreviousBook(scrText.BooksPresentSet);
                    else
                        return vref.PreviousChapter(scrText.BooksPresentSet);
            }
        }

        /// <summary>
        /// Sequentials the diff other books.
        /// </summary>
        /// <param name="vref">The verse reference.</param>
        /// <param name="direction">The direction.</param>
        /// <returns></returns>
        private bool SequentialDiffOtherBooks(VerseRef vref, Direction direction)
        {
            // Runs the same loop as NextDiff and PrevDiff but without the book-boundary check, so
            // it can cross every remaining book. The progress text shows the book being searched.
            int watchBook = vref.BookNum;

            Progress.Mgr.Begin(0, 0, "Searching " + vref.LocalizedBook);

            do
            {
                // Cancelling the progress dialog ends the search by throwing
                // ProgressCancelledException.
                if (Progress.Mgr.Cancelled)
                    throw new ProgressCancelledException();
                Progress.Mgr.Incr(1);

                // Returns false when the project runs out of books or chapters before a difference
                // is found.
                if (!MovePassage(vref, direction))
                    return false;

                if (watchBook != vref.BookNum)
                {
                    watchBook = vref.BookNum;
                    Progress.Mgr.Text = "Searching " + vref.LocalizedBook;
                }

                Progress.Mgr.Incr(1);
            }
            while (PassagesSame(vref));

            return true;
        }

        /// <summary>
        /// Sequentials the diff another book with progress.
        /// </summary>
        /// <param name="vref">The verse reference.</param>
        /// <param name="direction">The direction.</param>
        /// <returns></returns>
        private bool SequentialDiffAnotherBookWithProgress(VerseRef vref, Direction direction)
        {
            bool result = false;
            // Runs the search on the calling thread under a cancellable progress display; the
            // closure copies the search result out into result.
            ProgressUtils.ExecuteOnSameThread("", CancelModes.CanCancel,
                delegate
                {
                    result = SequentialDiffOtherBooks(vref, direction);
                });

            return result;
        }

        /// <summary>
        /// Comes from the first pane only.
        /// </summary>
        public ScriptureSelection Selection { get { return uiUsfmPane1.Selection; } }

        /// <summary>
        /// Views this instance.
        /// </summary>
        /// <returns></returns>
        public ScriptureView View { get { return view; } }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ScrDiffControl"/> is editable.
        /// </summary>
        /// <value><c>true</c> if editable; otherwise, <c>false</c>.</value>
        public bool Editable { get { return uiUsfmPane1.Editable; } }

        /// <summary>
        /// Prints this instance.
        /// </summary>
        public void Print()
        {
            // Prints the first pane's HTML, with the print call made inside that pane's Perform.
            uiUsfmPane1.Perform(delegate() { uiUsfmPane1.HtmlEditor.Print(true); });
        }

        /// <summary>
        /// Saves the requested.
        /// </summary>
        /// <returns></returns>
        private UsfmEditorTextLoader.SaveRequestedResult SaveRequested()
        {
            // Callback given to the loader. With autosave on it always answers Yes. Otherwise a
            // dialog maps Yes and No directly, and every other result, such as closing the box,
            // becomes Cancel.
            if (autoSaveChanges)
                return UsfmEditorTextLoader.SaveRequestedResult.Yes;

            // The message names the project and, when a reference is loaded, its book; with no
            // reference the book part is empty.
            VerseRef vref = Reference;
            string msg = string.Format(Localizer.Str("{0} has changed, do you wish to save it?\nYes to save, " +
                "No to undo all changes, Cancel to cancel the operation."), scrText.Name + " " + (vref == null ? "" :
                vref.LocalizedBook));

            DialogResult saveResult = MessageBox.Show(this, msg, Localizer.Str("Save Edits"),
                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);

            switch (saveResult)
            {
                case DialogResult.Yes:
                    return UsfmEditorTextLoader.SaveRequestedResult.Yes;

                case DialogResult.No:
                    return UsfmEditorTextLoader.SaveRequestedResult.No;

                default:
                    return UsfmEditorTextLoader.SaveRequestedResult.Cancel;
            }
        }

        /// <summary>
        /// Swaps this instance.
        /// </summary>
        public void Swap()
        {
            // Only moves the panes between the two panels and flips the flag; which panel is
            // collapsed is not changed here, and the next Setup sets it from swapped.
            if (!swapped)
            {
                uiSplitContainer.Panel1.Controls.Clear();
                uiSplitContainer.Panel1.Controls.Add(uiUsfmPane2);
                uiSplitContainer.Panel2.Controls.Clear();
                uiSplitContainer.Panel2.Controls.Add(uiUsfmPane1);
            }
            else
            {
                uiSplitContainer.Panel1.Controls.Clear();
                uiSplitContainer.Panel1.Controls.Add(uiUsfmPane1);
                uiSplitContainer.Panel2.Controls.Clear();
                uiSplitContainer.Panel2.Controls.Add(uiUsfmPane2);
            }

            swapped = !swapped;
        }

        /// <summary>
        /// Prompts the and save.
        /// </summary>
        /// <returns></returns>
        public bool PromptAndSave()
        {
            // Returns true before Setup, when there is no loader; otherwise the loader's save
            // result is returned. This method passes true to Save and Save passes false.
            if (textLoader == null)
                return true;
            return textLoader.Save(true);
        }

        /// <summary>
        /// Saves this instance.
        /// </summary>
        /// <returns></returns>
        public bool Save()
        {
            if (textLoader == null)
                return true;
            return textLoader.Save(false);
        }

        /// <summary>
        /// Sets the zoom.
        /// </summary>
        /// <value>The zoom.</value>
        public double Zoom
        {
            get
            {
                // Reports the first pane's zoom; the setter gives both panes the same value.
                return uiUsfmPane1.Zoom;
            }

            set
            {
                uiUsfmPane1.Zoom = value;
                uiUsfmPane2.Zoom = value;
            }
        }

        /// <summary>
        /// Exports the HTML.
        /// </summary>
        /// <param name="path">The path.</param>
        public void ExportHtml(string path)
        {
            uiUsfmPane1.Perform(delegate()
            {
                // Switches the first pane's document encoding to Unicode, which stays set after
                // the export. The source is then written as UTF-16 (Encoding.Unicode), overwriting
                // any existing file at path.
                uiUsfmPane1.HtmlEditor.DocumentEncoding = EncodingType.Unicode;
                StreamWriter writer = new StreamWriter(path, false, Encoding.Unicode);
                writer.WriteLine(uiUsfmPane1.HtmlEditor.GetDocumentSource());
                writer.Close();
            });
            return;
        }

        /// <summary>
        /// Corrects the versification.
        /// </summary>
        /// <param name="verseRef">The verse ref.</param>
        /// <returns></returns>
        private VerseRef CorrectVersification(VerseRef verseRef)
        {
            // Cloned so the caller's reference is not changed.
            verseRef = verseRef.Clone();

            // Converts the reference to the project's versification.
            verseRef.ChangeVersificationWithRanges(scrText.Versification);

            // Keeps only the first verse of a range, so a verse of "3-5" becomes "3"; a single
            // verse is unchanged.
            verseRef.Verse = verseRef.Verse.Split(new char[] { '-' })[0];

            return verseRef;
        }

        /// <summary>
        /// Gets or sets the reference.
        /// </summary>
        /// <value>The reference.</value>
        [ReadOnly(true), Browsable(false)]
        public VerseRef Reference
        {
            set
            {
                // Does nothing before Setup, because scrText is still null.
                if (scrText == null)
                    return;

                VerseRef verseRef = CorrectVersification(value);

                // When loading fails, the pane keeps its old reference, and ReferenceChanged is
                // still raised so listeners can read the reference that actually stays.
                if (!textLoader.EnsureLoaded(verseRef, byChapter))
                {
                    if (ReferenceChanged != null)
                        ReferenceChanged(this, EventArgs.Empty);
                    return;
                }

                uiUsfmPane1.Reference = verseRef;
            }

            get
            {
                // Read from the first pane; null until a passage has been loaded.
                return uiUsfmPane1.Reference;
            }
        }

        /// <summary>
        /// Occurs when [reference changed].
        /// </summary>
        public event EventHandler ReferenceChanged = delegate { };

        /// <summary>
        /// Sets a value indicating whether [automatic save changes].
        /// </summary>
        /// <value><c>true</c> if [automatic save changes]; otherwise, <c>false</c>.</value>
        public bool AutoSaveChanges
        {
            set
            {
                // Write-only; SaveRequested reads the field.
                autoSaveChanges = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [double spaced].
        /// </summary>
        /// <value><c>true</c> if [double spaced]; otherwise, <c>false</c>.</value>
        [ReadOnly(true), Browsable(false)]
        public bool DoubleSpaced
        {
            get
            {
                return doubleSpaced;
            }
            set
            {
                // Kept in the field so the next Setup can apply it to the new editor, and passed
                // to the current editor at once if there is one. The next two properties work the
                // same way.
                doubleSpaced = value;
                if (diffLoadableUsfmEditor != null)
                    diffLoadableUsfmEditor.DoubleSpaced = doubleSpaced;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [hide unchanged para].
        /// </summary>
        /// <value><c>true</c> if [hide unchanged para]; otherwise, <c>false</c>.</value>
        [ReadOnly(true), Browsable(false)]
        public bool HideUnchangedPara
        {
            get
            {
                return hideUnchangedPara;
            }
            set
            {
                hideUnchangedPara = value;
                if (diffLoadableUsfmEditor != null)
                    diffLoadableUsfmEditor.HideUnchangedPara = hideUnchangedPara;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [hide removed text].
        /// </summary>
        /// <value><c>true</c> if [hide removed text]; otherwise, <c>false</c>.</value>
        [ReadOnly(true), Browsable(false)]
        public bool HideRemovedText
        {
            get
            {
                return hideRemovedText;
            }
            set
            {
                hideRemovedText = value;
                if (diffLoadableUsfmEditor != null)
                    diffLoadableUsfmEditor.HideRemovedText = hideRemovedText;
            }
        }
        #endregion

        #region Private Methods

        #region Undo Methods

        private void UndoAllChanges()
        {
            // Replaces the first pane's USFM with the old text for the whole current book or
            // chapter, using the mapping setting of the first pane's own view.
            uiUsfmPane1.Usfm = oldGetText.GetText(Reference, byChapter, uiUsfmPane1.View.Settings.DoMapping);

            if (twoPane)
                uiUsfmPane2.ReformatLater(100);
        }

        /// <summary>
        /// Uses one of two strategies. When the first pane is editable, the HTML is edited in place
        /// and then reformatted. Otherwise the USFM is rebuilt from CurrentDiffTokens. Nothing is
        /// changed unless the loader reports the text as editable.
        /// </summary>
        private void UndoDiffChange(params string[] diffIds)
        {

            if (textLoader.UpdateEditableState() != UsfmEditorTextLoader.EditableStates.Editable)
                return;

            if (uiUsfmPane1.Editable)
            {
                // Matches are collected during the DOM walk and changed only after it, so the DOM
                // is not modified while it is being walked.
                List<IHTMLElement> insertWithNewline = new List<IHTMLElement>();

                Dictionary<string, IHTMLElement> insertWithInnerHtmlOnly = new Dictionary<string, IHTMLElement>();

                foreach (IHTMLDOMNode node in HtmlUtilities.ForwardDOM(uiUsfmPane1.HtmlEditor.HtmlDocument2.GetBody() as IHTMLDOMNode, true))
                {
                    if (node.nodeType == 8 /* comment*/
                        && node.nodeValue != null && node.nodeValue.ToString().StartsWith("diffid:")
                        && Array.IndexOf(diffIds, node.nodeValue.ToString().Substring(7)) != -1)
                    {
                        // A marker inside an element of class "diffadd" is added text, and its
                        // parent's text is cleared. Any other marker is removed text, and its
                        // token's USFM, escaped, is inserted just before the marker.
                        if ((node.parentNode as IHTMLElement).className == "diffadd")
                        {
                            insertWithNewline.Add(node.parentNode as IHTMLElement);
                        }
                        else
                        {
                            string usfmUn = null;

                            foreach (DiffToken token in diffLoadableUsfmEditor.CurrentDiffTokens)
                            {
                                if (token.Id == node.nodeValue.ToString().Substring(7))
                                {
                                    usfmUn = token.Token.ToUsfm();
                                    break;
                                }
                            }

                            if (usfmUn != null)
                                insertWithInnerHtmlOnly.Add(usfmUn, node as IHTMLElement);

                        }

                    }
                }

                foreach (var v in insertWithNewline)
                {
                    v.innerText = "";
                }

                foreach (var v in insertWithInnerHtmlOnly)
                {
                    v.Value.insertAdjacentHTML("beforeBegin", StringUtils.EscapeHtml(v.Key));
                }

                // The first pane takes focus for the reformat; if it did not have focus before,
                // focus then moves to the second pane.
                bool hasFocus = uiUsfmPane1.Focused;

                if (!hasFocus)
                    uiUsfmPane1.Focus();
                uiUsfmPane1.Reformat();
                if (!hasFocus)
                    uiUsfmPane2.Focus();
            }
            else
            {
                // Tokens among diffIds keep only their Remove side, padded with spaces, which
                // drops their added text. All other tokens keep everything except Removes, as in
                // the new text. For example, [unchanged "a", Remove "b" (id1), Add "c" (id2)]
                // undone with id1 and id2 gives "a b ".
                StringBuilder sb = new StringBuilder();

                foreach (DiffToken token in diffLoadableUsfmEditor.CurrentDiffTokens)
                {
                    if (Array.IndexOf(diffIds, token.Id) != -1)
                    {
                        if (token.Op == DiffTokenOps.Remove)
                            sb.Append(" " + token.Token.ToUsfm() + " ");
                    }
                    else if (token.Op != DiffTokenOps.Remove)
                        sb.Append(token.Token.ToUsfm());
                }

                uiUsfmPane1.Usfm = sb.ToString();

                if (twoPane)
                    uiUsfmPane2.ReformatLater(100);
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.Windows.Forms.UserControl"></see> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The components container owns the sync timer, so disposing it stops the ticks. The
            // loader is disposed and cleared separately because it is not part of that container.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (textLoader != null)
            {
                textLoader.Dispose();
                textLoader = null;
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Designer code: the second panel starts collapsed, and the sync timer is enabled with a
        /// 2000 ms interval as soon as the control is built.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.uiSplitContainer = new System.Windows.Forms.SplitContainer();
            this.uiUsfmPane1 = new UsfmSinglePaneControl();
            this.uiUsfmPane2 = new UsfmSinglePaneControl();
            this.uiSyncTimer = new System.Windows.Forms.Timer(this.components);
            this.uiSplitContainer.Panel1.SuspendLayout();
            this.uiSplitContainer.Panel2.SuspendLayout();
            this.uiSplitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // uiSplitContainer
            // 
            this.uiSplitContainer.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.uiSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uiSplitContainer.Location = new System.Drawing.Point(0, 0);
            this.uiSplitContainer.Margin = new System.Windows.Forms.Padding(2);
            this.uiSplitContainer.Name = "uiSplitContainer";
            // 
            // uiSplitContainer.Panel1
            // 
            this.uiSplitContainer.Panel1.Controls.Add(this.uiUsfmPane1);
            // 
            // uiSplitContainer.Panel2
            // 
            this.uiSplitContainer.Panel2.Controls.Add(this.uiUsfmPane2);
            this.uiSplitContainer.Panel2Collapsed = true;
            this.uiSplitContainer.Size = new System.Drawing.Size(457, 353);
            this.uiSplitContainer.SplitterDistance = 227;
            this.uiSplitContainer.SplitterWidth = 3;
            this.uiSplitContainer.TabIndex = 2;
            // 
            // uiUsfmPane1
            // 
            this.uiUsfmPane1.AutomaticReformating = true;
            this.uiUsfmPane1.BackColor = System.Drawing.Color.White;
            this.uiUsfmPane1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uiUsfmPane1.EnableDragAndDrop = false;
            this.uiUsfmPane1.KeyboardZoomEnabled = true;
            this.uiUsfmPane1.Location = new System.Drawing.Point(0, 0);
            this.uiUsfmPane1.Margin = new System.Windows.Forms.Padding(2);
            this.uiUsfmPane1.Name = "uiUsfmPane1";
            this.uiUsfmPane1.Reference = null;
            this.uiUsfmPane1.Size = new System.Drawing.Size(453, 349);
            this.uiUsfmPane1.TabIndex = 0;
            // 
            // uiUsfmPane2
            // 
            this.uiUsfmPane2.AutomaticReformating = true;
            this.uiUsfmPane2.BackColor = System.Drawing.Color.White;
            this.uiUsfmPane2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uiUsfmPane2.EnableDragAndDrop = false;
            this.uiUsfmPane2.KeyboardZoomEnabled = true;
            this.uiUsfmPane2.Location = new System.Drawing.Point(0, 0);
            this.uiUsfmPane2.Margin = new System.Windows.Forms.Padding(2);
            this.uiUsfmPane2.Name = "uiUsfmPane2";
            this.uiUsfmPane2.Reference = null;
            this.uiUsfmPane2.Size = new System.Drawing.Size(92, 96);
            this.uiUsfmPane2.TabIndex = 0;
            // 
            // uiSyncTimer
            // 
            this.uiSyncTimer.Enabled = true;
            this.uiSyncTimer.Interval = 2000;
            this.uiSyncTimer.Tick += new System.EventHandler(this.uiSyncTimer_Tick);
            // 
            // ScrDiffControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uiSplitContainer);
            this.Name = "ScrDiffControl2";
            this.Size = new System.Drawing.Size(457, 353);
            this.uiSplitContainer.Panel1.ResumeLayout(false);
            this.uiSplitContainer.Panel2.ResumeLayout(false);
            this.uiSplitContainer.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region Member Variables
        private System.ComponentModel.IContainer components;
        private SplitContainer uiSplitContainer;
        private UsfmSinglePaneControl uiUsfmPane1;
        private UsfmSinglePaneControl uiUsfmPane2;
        /// <summary>
        /// Every 2000 ms, once Setup has created an editor, asks it to synchronise the panes;
        /// before Setup each tick does nothing.
        /// </summary>
        private void uiSyncTimer_Tick(object sender, EventArgs e)
        {
            if (diffLoadableUsfmEditor != null)
                diffLoadableUsfmEditor.SynchronizePanes();
        }
        private System.Windows.Forms.Timer uiSyncTimer; 
        #endregion

        /// <summary>
        /// Handler for the Undo All menu item, added each time the context menu is built.
        /// </summary>
        private void miAllUndo_Click(object s, EventArgs ev) { this.UndoAllChanges(); }
    }
    #endregion
}
