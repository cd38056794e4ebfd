/*
 * Displays a Scripture passage against a baseline text, in two panes or merged into one, and lets
 * the user move between differences and undo them. Setup loads both ScriptureEditorControlOld
 * panes from newGetText and installs converter factories. When a pane converts its USFM,
 * AddDiffIds or OldUsfmToXml diffs that text against oldGetText through CreateDiffTokens, which
 * caches the token list so both panes can render from one list. Each rendered diff carries an HTML
 * comment made of "diffid:" plus the token id, and navigation, pane syncing and the undo menu find
 * diffs by walking the DOM for those comments. uiScrEditor1 is the pane that is edited, saved and
 * navigated, while uiScrEditor2 follows its reference and reformats after it. Setup must run
 * before the other members, because they read the fields it sets.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NetLoc;
using System.ComponentModel;
using Synozo.ScriptureEditor;
using Synozo.FormattedEditor;
using Utilities.Progress;
using Utilities;
using System.Drawing;
using Adaptor;
using quavitra;
using System.Threading;
using System.Xml;
using System.Text;
using System.IO;

#nullable disable
namespace Synozo.UsfmDiff
{
    /// <summary>
    /// Shows the differences between two versions of a Scripture text.
    /// </summary>
    public class ScrDiffControlOld : UserControl
    {
        /// <summary>
        /// The pane that is edited, saved and navigated; its converter is built by
        /// CreateNewConverter.
        /// </summary>
        private ScriptureEditorControlOld uiScrEditor1;
        private SplitContainer uiSplitContainer;
        /// <summary>
        /// Second pane, visible only in two-pane mode; it is loaded without a put-text target, and
        /// its converter comes from CreateOldConverter.
        /// </summary>
        private ScriptureEditorControlOld uiScrEditor2;
        private ScrText scrText;
        /// <summary>
        /// Baseline text source; Setup wraps the passed getter in ScrDiffIGetText, and all diffing,
        /// passage comparison and undo-all read from it.
        /// </summary>
        private IGetText oldGetText;
        private IGetText newGetText;
        private IPutText newPutText;
        private bool byChapter, twoPane, doubleSpaced;
        private bool hideUnchangedPara;
        private bool hideRemovedText;
        /// <summary>
        /// USFM that currentDiffTokens were last computed from; CreateDiffTokens recomputes only
        /// when it is given a different string.
        /// </summary>
        private string currentUsfm;
        /// <summary>
        /// Diff tokens for the passage on screen, shared by both converters, the context menu and
        /// UndoDiffChange; ids found in rendered diffid comments are matched against Id here.
        /// </summary>
        private List<DiffToken> currentDiffTokens;
        private DiffViewUsfmXhtmlConverter newConverter;
        private DiffViewUsfmXhtmlConverter oldConverter;
        /// <summary>
        /// Guards the one-time event wiring in Setup.
        /// </summary>
        private bool firstSetup = true;
        /// <summary>
        /// Set while one pane's reference is being pushed to the other, so the resulting
        /// ReferenceChanged does not echo back and loop.
        /// </summary>
        private bool ignoreReferenceChanges;

        /// <summary>
        /// Starts with an empty delegate so it can be raised without a null check.
        /// </summary>
        public event EventHandler<CreateContextMenuEventArgs> CreateContextMenu = delegate { };

        public ScrDiffControlOld()
        {
            InitializeComponent();
            Localizer.Ctrl(this);
        }
        
        /// <summary>
        /// Determines whether changes to the scripture content in an editor that 
        /// has been changed should automatically be saved when the editor is closed.
        /// </summary>
        public bool AutoSaveChanges
        {
            // Forwarded to the editable pane only; the second pane keeps the designer value false.
            set { uiScrEditor1.AutoSaveChanges = value; }
        }

        /// <summary>
        /// Setup the view. Can be called more than once; it resets all parameters.
        /// </summary>
        /// <param name="scrText"></param>
        /// <param name="oldGetText"></param>
        /// <param name="newGetText"></param>
        /// <param name="verseRef"></param>
        /// <param name="byChapter"></param>
        /// <param name="twoPane"></param>
        /// <param name="hideRemovedText"></param>
        /// <param name="view"></param>
        public void Setup(ScrText scrText, IGetText oldGetText, IGetText newGetText, IPutText newPutText,
            VerseRef verseRef, bool byChapter, bool twoPane, bool hideRemovedText, ScriptureView view)
        {
            // Setup can be repeated: the fields are reset on every call, but handlers are added
            // only on the first.
            this.scrText = scrText;
            this.oldGetText = new ScrDiffIGetText(oldGetText);
            this.newGetText = newGetText;
            this.newPutText = newPutText;
            this.byChapter = byChapter;
            this.twoPane = twoPane;
            this.hideRemovedText = hideRemovedText;
            // Clearing the cache forces CreateDiffTokens to diff afresh against the new baseline,
            // even when the USFM string is unchanged.
            this.currentUsfm = null;
            this.currentDiffTokens = null;

            if (firstSetup)
            {
                // This must only be done once or the event handler gets
                // added again.
                uiScrEditor1.EditorControl.AfterReformat += FirstEditorControlUpdated;
                // Both a reformat and a fresh load of editor1 make the second pane reformat.
                uiScrEditor1.EditorControl.ContentLoaded += FirstEditorControlUpdated;
                uiScrEditor1.EditorControl.ContextMenuEditHandler.CreateContextMenu +=
                    ContextMenuEditHandler_CreateContextMenu;
                // The second pane's menu gets the same undo items, and those items always act on
                // editor1.
                uiScrEditor2.EditorControl.ContextMenuEditHandler.CreateContextMenu +=
                    ContextMenuEditHandler_CreateContextMenu;
                // A reference change in either pane is mirrored to the other;
                // ignoreReferenceChanges stops the echo.
                uiScrEditor1.ReferenceChanged += uiScrEditor1_ReferenceChanged;
                uiScrEditor2.ReferenceChanged += uiScrEditor2_ReferenceChanged;
                uiScrEditor1.EditorControl.KeyboardZoomEnabled = false;
                uiScrEditor2.EditorControl.KeyboardZoomEnabled = false;
                ((IHtmlEditorAdaptorEvents)uiScrEditor1.EditorControl.HtmlEditor).HtmlKeyPress +=
                    new HtmlKeyPressHandler(HtmlEditor_HtmlKeyPress);
                // This handler is added after the undo handler, so outside subscribers receive the
                // menu with the undo items already inserted.
                uiScrEditor1.EditorControl.ContextMenuEditHandler.CreateContextMenu += ContextMenuEditHandler_CreateContextMenu1;
                firstSetup = false;
            }
            // The factories store each converter they build in newConverter or oldConverter and
            // apply the current XSL parameters to it.
            uiScrEditor1.UseAlternateConverter(CreateNewConverter);
            uiScrEditor2.UseAlternateConverter(CreateOldConverter);
            uiSplitContainer.Panel2Collapsed = !twoPane;
            // Only editor1 gets the removed-text tooltip handler, built from the project's default
            // font, size and text direction.
            List<EditHandler> editHandlers = new List<EditHandler> { new RemovedTextToolTipEditHandler(uiScrEditor1.EditorControl,
                new Font(scrText.DefaultFont, scrText.DefaultFontSize), scrText.RightToLeft) };
            // editor2 is loaded first and with the same newGetText; the baseline side it shows
            // comes from OldUsfmToXml, which uses editor1's USFM when that is non-null and
            // otherwise the USFM it is passed.
            uiScrEditor2.LoadText(scrText, view, verseRef, byChapter, false, this.newGetText, null, null);
            uiScrEditor1.LoadText(scrText, view, verseRef, byChapter, false, this.newGetText, newPutText, editHandlers);
            uiScrEditor2.Reference = uiScrEditor1.Reference; // Sync panes.
        }

        /// <summary>
        /// In single-pane editable mode, any key press other than Ctrl with key code 3 or 1 raises
        /// EditBlocked; the handler does not mark the key as handled, so the response is left to
        /// subscribers.
        /// </summary>
        private void HtmlEditor_HtmlKeyPress(object sender, HtmlKeyPressEventArgs e)
        {
            if (!twoPane && Editable)
            {
                if (e.HtmlEventObject.CtrlKey && e.HtmlEventObject.keyCode == 3) // Ctrl-C
                    return;
                if (e.HtmlEventObject.CtrlKey && e.HtmlEventObject.keyCode == 1) // Ctrl-A
                    return;
                EditBlocked(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Builds editor1's converter, which diffs the incoming USFM through AddDiffIds;
        /// SetupXslParams follows so that the new converter gets the current display options.
        /// </summary>
        private DiffViewUsfmXhtmlConverter CreateNewConverter(ScriptureView view, ScrText scrText,
            int bookNum, IEnumerable<AnnotationSource> annotationSources)
        {
            newConverter = new DiffViewUsfmXhtmlConverter(view, scrText, bookNum, annotationSources,
                AddDiffIds, false);
            SetupXslParams();
            return newConverter;
        }

        /// <summary>
        /// Builds editor2's converter; OldUsfmToXml serialises the same diff tokens, using
        /// DiffToXml with false instead of true.
        /// </summary>
        private DiffViewUsfmXhtmlConverter CreateOldConverter(ScriptureView view, ScrText scrText,
            int bookNum, IEnumerable<AnnotationSource> annotationSources)
        {
            oldConverter = new DiffViewUsfmXhtmlConverter(view, scrText, bookNum, annotationSources,
                OldUsfmToXml, true);
            SetupXslParams();
            return oldConverter;
        }

        /// <summary>
        /// Just to sync both panes when the first view is updated. I.e. if a para is added, the
        /// other view will then have a placeholder inserted also.
        /// </summary>
        private void FirstEditorControlUpdated(object sender, EventArgs e)
        {
            if (twoPane)
                uiScrEditor2.ReformatSoon();
        }

        /// <summary>
        /// Goto the first differece
        /// </summary>
        public void GotoFirstDiff()
        {
            // In two-pane mode the search runs inside both editors' Perform calls, because
            // selecting a diff also selects its match in editor2.
            uiScrEditor1.EditorControl.Perform(() =>
            {
                if (twoPane)
                    uiScrEditor2.EditorControl.Perform(GotoFirstDiffInternal);
                else
                    GotoFirstDiffInternal();
            });
        }

        private void GotoFirstDiffInternal()
        {
            // Puts the caret at the very start of editor1 (move by -Int32.MaxValue characters,
            // then collapse), then NextDiff(true) finds the first diff without leaving the current
            // book.
            IHTMLTxtRange selection = HtmlUtilities.GetSelection(uiScrEditor1.EditorControl.HtmlEditor.HtmlDocument2);
            if (selection == null)
                return;
            selection.move("character", -Int32.MaxValue);
            selection.collapse(true);
            selection.select();
            NextDiff(true);
        }

        private void ContextMenuEditHandler_CreateContextMenu(object sender, CreateContextMenuEventArgs e)
        {
            // The menu items appear only when a put-text target was given and editor1's text lock
            // exists and is writable; otherwise the menu is left untouched.
            if (newPutText == null)
                return;
            var textLock = uiScrEditor1.ObtainTextLock();
            if (textLock == null || !textLock.Writable)
                return;

            // undo
            ToolStripMenuItem item = new ToolStripMenuItem(Localizer.Str("Undo Last Change"));
            item.Enabled = uiScrEditor1.EditorControl.CanUndo;
            item.ShortcutKeys = Keys.Z | Keys.Control;
            item.Click += delegate { uiScrEditor1.EditorControl.Undo(); };
            // The items take fixed positions: Undo at 0, Redo at 1, Undo All at 2. A diff-specific
            // item inserted later at index 2 pushes Undo All down to 3.
            e.ContextMenuStrip.Items.Insert(0, item);

            // redo
            item = new ToolStripMenuItem(Localizer.Str("Redo Previous Undo"));
            item.Enabled = uiScrEditor1.EditorControl.CanRedo;
            item.ShortcutKeys = Keys.Y | Keys.Control;
            item.Click += delegate { uiScrEditor1.EditorControl.Redo(); };
            e.ContextMenuStrip.Items.Insert(1, item);

            // undo all changes in book (chapter)
            item = new ToolStripMenuItem(byChapter ?
                Localizer.Str("Undo All Changes In Chapter") : Localizer.Str("Undo All Changes In Book"));
            item.Click += delegate { UndoAllChanges(); };
            e.ContextMenuStrip.Items.Insert(2, item);

            // A diff is recognised when the clicked element's last child is a comment whose text
            // starts with "diffid:"; Substring(7) strips that seven-character prefix to leave the
            // token id.
            if (e.HtmlEvent.SrcElement == null)
                return;
            // see if the context menu was triggered within a diff
            IHTMLDOMNode diffNode = (e.HtmlEvent.SrcElement as IHTMLDOMNode).lastChild;
            if (diffNode == null || diffNode.nodeValue == null ||
                !diffNode.nodeValue.ToString().StartsWith("diffid:"))
                return;
            string id = diffNode.nodeValue.ToString().Substring(7);

            // See if it was a change
            int indx = currentDiffTokens.FindIndex(t => t.Id == id);
            if (indx == -1)
                return;
            DiffToken[] change = null;
            // A Remove immediately followed by an Add counts as one replacement, whichever half
            // was clicked. For example, with tokens [Remove a, Add b], clicking b gives change =
            // {a, b}, and both are undone together.
            if (currentDiffTokens[indx].Op == DiffTokenOps.Remove && indx < currentDiffTokens.Count - 1 &&
                currentDiffTokens[indx + 1].Op == DiffTokenOps.Add)
            {
                change = new DiffToken[] { currentDiffTokens[indx], currentDiffTokens[indx + 1] };
            }
            else if (currentDiffTokens[indx].Op == DiffTokenOps.Add && indx > 0 &&
                currentDiffTokens[indx - 1].Op == DiffTokenOps.Remove)
            {
                change = new DiffToken[] { currentDiffTokens[indx - 1], currentDiffTokens[indx] };
            }
            if (change != null)
            {
                // undo changed text
                item = new ToolStripMenuItem(Localizer.Str("Undo Changed Text"));
                item.Click += delegate { UndoDiffChange(change[0].Id, change[1].Id); };
                e.ContextMenuStrip.Items.Insert(2, item);
                return;
            }

            // otherwise undo the change (add or remove)
            item = new ToolStripMenuItem(
                currentDiffTokens[indx].Op != DiffTokenOps.Add ?
                Localizer.Str("Undo Removed Text") :
                Localizer.Str("Undo Added Text"));
            item.Click += delegate { UndoDiffChange(id); };
            e.ContextMenuStrip.Items.Insert(2, item);
        }

        /// <summary>
        /// Undo all changes in this chapter or book, whichever direction we are diffing.
        /// </summary>
        private void UndoAllChanges()
        {
            // Replaces editor1's whole passage (chapter or book, as byChapter selects) with the
            // baseline text at its current reference, which drops every edit and diff at once.
            uiScrEditor1.EditorControl.SetUsfm(
                oldGetText.GetText(uiScrEditor1.Reference, byChapter,
                    uiScrEditor1.View.Settings.DoMapping), FormattedEditorControl.SetSourceProperties.None);
            if (twoPane)
                uiScrEditor2.ReformatSoon();
        }

        /// <summary>
        /// Revert the passed in changes.
        /// </summary>
        /// <param name="diffIds"></param>
        private void UndoDiffChange(params string[] diffIds)
        {
            // When editor1 is editable, the undo edits its live DOM directly instead of rebuilding
            // the USFM.
            if (uiScrEditor1.Editable)
            {
                // Undo the change in the modifiable pane.
                if (uiScrEditor1.ObtainTextLock() == null)
                    return;
                // First build a full list of nodes to remove so the enumerator is
                // not disturbed during enumeration.
                List<IHTMLElement> removedTexts = new List<IHTMLElement>();
                Dictionary<string, IHTMLElement> addedTexts = new Dictionary<string, IHTMLElement>();
                foreach (IHTMLDOMNode diffNode in HtmlUtilities.ForwardDOM(
                    uiScrEditor1.EditorControl.HtmlEditor.HtmlDocument2.GetBody() as IHTMLDOMNode, true))
                {
                    // nodeType 8 is a comment node; only comments carrying one of the requested
                    // ids are collected.
                    if (diffNode.nodeType == 8 && diffNode.nodeValue != null &&
                        diffNode.nodeValue.ToString().StartsWith("diffid:") &&
                        Array.IndexOf(diffIds, diffNode.nodeValue.ToString().Substring(7)) != -1)
                    {
                        if (((diffNode.parentNode as IHTMLElement).className == "diffadd"))
                        {
                            removedTexts.Add(diffNode.parentNode as IHTMLElement); // for added nodes, use the span tag
                        }
                        else
                        {
                            // For a diff that is not a diffadd span, the token's own USFM is
                            // looked up by id so that the removed text can be put back.
                            string usfm = null;
                            foreach (DiffToken tok in currentDiffTokens)
                            {
                                if (tok.Id == diffNode.nodeValue.ToString().Substring(7))
                                {
                                    usfm = tok.Token.ToUsfm();
                                    break;
                                }
                            }
                            if (usfm != null)
                                addedTexts.Add(usfm, diffNode as IHTMLElement);
                        }
                    }
                }

                // Clearing the text of a diffadd span removes the added text but leaves the span
                // element itself in place.
                foreach (IHTMLElement diffElem in removedTexts)
                {
                    diffElem.innerText = "";
                }
                // Each restored token's USFM is HTML-escaped and inserted just before its diffid
                // comment.
                foreach (KeyValuePair<string, IHTMLElement> kv in addedTexts)
                {
                    kv.Value.insertAdjacentHTML("beforeBegin", StringUtils.EscapeHtml(kv.Key));
                }
                uiScrEditor1.ReformatSoon();
            }
            else
            {
                // Recreate the text with the removed diffs removed
                StringBuilder newUsfm = new StringBuilder();
                // Rebuilds the USFM from the token list. A selected Remove token is reinstated
                // with a space on each side, a selected Add token is dropped, and every unselected
                // token other than a Remove is kept. For example, [unchanged "a", Remove "b", Add
                // "c"] with b and c selected gives "a b ".
                foreach (DiffToken diffTok in currentDiffTokens)
                {
                    if (Array.IndexOf(diffIds, diffTok.Id) != -1)
                    {
                        if (diffTok.Op == DiffTokenOps.Remove)
                            newUsfm.Append(" " + diffTok.Token.ToUsfm() + " ");
                        // otherwise don't add
                    }
                    else
                    {
                        if (diffTok.Op != DiffTokenOps.Remove)
                            newUsfm.Append(diffTok.Token.ToUsfm());
                    }
                }
                uiScrEditor1.EditorControl.SetUsfm(newUsfm.ToString(), FormattedEditorControl.SetSourceProperties.UserReformat);
                // editor2 reformats afterwards so that it matches editor1's new text.
                if (twoPane)
                    uiScrEditor2.ReformatSoon();
            }
        }

        /// <summary>
        /// Prompt for save if changes have been made.
        /// </summary>
        /// <returns>true if it was okay to save or a save succeeded; returns false if not.
        /// In other words, returns true unless the user says cancel to the save prompt.</returns>
        public bool PromptAndSave()
        {
            // Delegates to editor1, because editor2 has no put-text target.
            return uiScrEditor1.PromptAndSave();
        }

        /// <summary>
        /// Determines whether the text is editable. (Reflects the editable text, which may
        /// be only part of the text in the editor box.)
        /// </summary>
        public bool Editable
        {
            get { return uiScrEditor1.Editable; }
        }

        /// <summary>
        /// Save changes made in the edit window to the scripture text, provided one or both
        /// editors is modified and editable.
        /// Returns true if there are no unsaved changes made after the method completes.
        /// (or at least no editbox left in the EditMode).
        /// </summary>
        /// <returns></returns>
        public bool Save()
        {
            // Only editor1 can hold edits; when it is unmodified, nothing is written and true is
            // returned.
            if (!uiScrEditor1.Modified)
                return true;
            return uiScrEditor1.Save();
        }

        /// <summary>
        /// Write out the current view as html in the specified file. Intended for printing
        /// named diff results, not formatted Scripture.
        /// </summary>
        /// <param name="path"></param>
        public void ExportHtml(string path)
        {
            uiScrEditor1.EditorControl.Perform(() =>
            {
                // Must set, otherwise GetDocumentSource comes out in ASCII
                uiScrEditor1.EditorControl.HtmlEditor.DocumentEncoding = EncodingType.Unicode;
                // Encoding.Unicode writes UTF-16 little-endian with a byte-order mark, which
                // matches the document encoding set above.
                StreamWriter sw = new StreamWriter(path, false, Encoding.Unicode);
                sw.WriteLine(uiScrEditor1.EditorControl.HtmlEditor.GetDocumentSource());
                sw.Close();
            }
            );
        }

        /// <summary>
        /// The default value of this property is <b>false</b>.
        /// </summary>
        [ReadOnly(true), Browsable(false)]
        public bool DoubleSpaced
        {
            get
            {
                return doubleSpaced;
            }
            set
            {
                // Each display-option setter stores its value, pushes it into the existing
                // converters' XSL parameters and reformats the visible panes so that the change
                // shows.
                doubleSpaced = value;
                SetupXslParams();
                uiScrEditor1.ReformatSoon();
                if (twoPane)
                    uiScrEditor2.ReformatSoon();
            }
        }

        /// <summary>
        /// The default value of this property is <b>false</b>.
        /// </summary>
        [Browsable(false), ReadOnly(true)]
        public bool HideUnchangedPara
        {
            get
            {
                return hideUnchangedPara;
            }
            set
            {
                hideUnchangedPara = value;
                SetupXslParams();
                uiScrEditor1.ReformatSoon();
                if (twoPane)
                    uiScrEditor2.ReformatSoon();
            }
        }

        /// <summary>
        /// The default value of this property is <b>false</b>.
        /// </summary>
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
                SetupXslParams();
                uiScrEditor1.ReformatSoon();
                if (twoPane)
                    uiScrEditor2.ReformatSoon();
            }
        }

        /// <summary>
        /// Writes the display options into whichever converters exist; a null converter is skipped
        /// and gets the values later through its factory.
        /// </summary>
        private void SetupXslParams()
        {
            if (newConverter != null)
            {
                newConverter.XslParams["ExtraParaStyle"] = doubleSpaced ? "line-height:2;" : "";
                newConverter.XslParams["HideUnchangedPara"] = hideUnchangedPara;
                // HideDiffOp names the token kind that a pane suppresses. editor1 hides removals
                // when the second pane shows them or when removed text is hidden; in one pane with
                // removed text shown, it hides nothing, so both kinds appear merged.
                newConverter.XslParams["HideDiffOp"] = twoPane || HideRemovedText ? "remove" : "";
            }
            if (oldConverter != null)
            {
                // Spacing and the hiding of unchanged paragraphs reach editor2's converter only in
                // two-pane mode, because its panel is collapsed otherwise.
                if (twoPane)
                {
                    oldConverter.XslParams["ExtraParaStyle"] = doubleSpaced ? "line-height:2;" : "";
                    oldConverter.XslParams["HideUnchangedPara"] = hideUnchangedPara;
                }
                // In two-pane mode editor2 hides added tokens, so it shows the baseline side.
                oldConverter.XslParams["HideDiffOp"] = twoPane ? "add" : "";
            }
        }

        /// <summary>
        /// Reference of <b>Verse</b> currently visible within top of VScrollbar.
        /// </summary>
        [ReadOnly(true), Browsable(false)]
        public VerseRef Reference
        {
            get
            {
                return uiScrEditor1.Reference;
            }
            set
            {
                uiScrEditor1.Reference = value;
            }
        }

        /// <summary>
        /// Both events start with empty delegates so they can be raised unconditionally.
        /// </summary>
        public event EventHandler ReferenceChanged = delegate { };
        public event EventHandler EditBlocked = delegate { };

        /// <summary>
        /// Compares baseline and current text at vref, first with both trimmed (for example, "\v 1
        /// text\n" and "\v 1 text" match here), then through NormalizeUsfm, so that differences it
        /// normalises away do not count.
        /// </summary>
        private bool PassagesSame(VerseRef vref)
        {
            string usfm1 = oldGetText.GetText(vref, byChapter, uiScrEditor1.View.Settings.DoMapping);
            string usfm2 = newGetText.GetText(vref, byChapter, uiScrEditor1.View.Settings.DoMapping);
            if (usfm1.Trim() == usfm2.Trim())
                return true;
            // Fall back to a normalized compare to get around some formatting or whitespace diffs.
            return UsfmToken.NormalizeUsfm(
                scrText, vref.BookNum, usfm1) == UsfmToken.NormalizeUsfm(scrText, vref.BookNum, usfm2);
        }

        /// <summary>
        /// Advances vref in place by one chapter or one book, as byChapter selects, over the books
        /// present in scrText; returns false when no further passage exists in that direction.
        /// </summary>
        private bool MovePassage(VerseRef vref, Direction direction)
        {
            if (direction == Direction.Forward)
                if (byChapter)
                    return vref.NextChapter(scrText.BooksPresentSet);
                else
                    return vref.NextBook(scrText.BooksPresentSet);
            if (byChapter)
                return vref.PreviousChapter(scrText.BooksPresentSet);
            else
                return vref.PreviousBook(scrText.BooksPresentSet);
        }

        /// <summary>
        /// Steps vref passage by passage until one differs (returns true) or the books run out
        /// (returns false), updating the progress text whenever the book changes. Because it moves
        /// before comparing, the passage vref holds on entry is never tested. Cancelling throws
        /// ProgressCancelledException.
        /// </summary>
        private bool SequentialDiffOtherBooks(VerseRef vref, Direction direction)
        {
            int lastBookNum = vref.BookNum;
            Progress.Mgr.Begin(0, 0, "Searching " + vref.LocalizedBook);
            do
            {
                if (Progress.Mgr.Cancelled)
                    throw new ProgressCancelledException();
                Progress.Mgr.Incr(1);
                if (!MovePassage(vref, direction))
                    return false;
                if (lastBookNum != vref.BookNum)
                {
                    lastBookNum = vref.BookNum;
                    Progress.Mgr.Text = "Searching " + vref.LocalizedBook;
                }
                Progress.Mgr.Incr(1);
            }
            while (PassagesSame(vref));
            return true;
        }

        /// <summary>
        /// Runs the search on the current thread under a cancel-only progress display and passes
        /// the result out through a captured local.
        /// </summary>
        private bool SequentialDiffAnotherBookWithProgress(VerseRef vref, Direction direction)
        {
            bool result = false;
            ProgressUtils.ExecuteOnSameThread("", CancelModes.CancelOnly,
                delegate { result = SequentialDiffOtherBooks(vref, direction); });
            return result;
        }

        /// <summary>
        /// Goes to the next different passage; if currentBookOnly, not past the end of the current book.
        /// </summary>
        /// <returns>true if it found another different passage</returns>
        public bool NextDiff(bool currentBookOnly)
        {
            // first see if there is another diff in the current passage
            if (NextDiffElement())
                return true;
            // With no reference there is no passage to step from.
            if (uiScrEditor1.Reference == null)
                return false;

            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // The clone lets the search step without moving editor1 until a differing passage
                // is found.
                VerseRef vref = uiScrEditor1.Reference.Clone();
                do
                {
                    if (!MovePassage(vref, Direction.Forward))
                        return false;
                    // Leaving the current book either ends the search (when currentBookOnly is
                    // set) or hands it over to the progress-reporting search.
                    if (vref.BookNum != uiScrEditor1.Reference.BookNum)
                    {
                        if (currentBookOnly)
                            return false;
                        // Stepping back is needed because SequentialDiffOtherBooks moves before it
                        // compares; without this step, the first passage of the new book would
                        // never be tested.
                        MovePassage(vref, Direction.Backward);  // don't want to double count a change
                        // between books
                        if (SequentialDiffAnotherBookWithProgress(vref, Direction.Forward))
                            break;
                        return false;
                    }
                }
                while (PassagesSame(vref));
                // Shows the found passage, then puts the caret at its start so that
                // NextDiffElement lands on its first diff.
                uiScrEditor1.Reference = vref;
                IHTMLTxtRange range = HtmlUtilities.GetSelection(uiScrEditor1.EditorControl.HtmlEditor.HtmlDocument2);
                if (range == null)
                    return false;
                range.move("character", -Int32.MaxValue);
                range.collapse(true);
                range.select();
                NextDiffElement();
                return true;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Selects the diff in editor1 and, in two-pane mode, the first comment in editor2 whose
        /// text is identical, so both panes show the same diff. The flag keeps editor2's resulting
        /// reference change from moving editor1.
        /// </summary>
        private void SelectDiffNode(IHTMLDOMNode diffNode)
        {
            SelectCommentNode(diffNode, uiScrEditor1.EditorControl.HtmlEditor.HtmlDocument2);
            if (twoPane)
            {
                try
                    {
                    ignoreReferenceChanges = true;
                    string comment = diffNode.nodeValue.ToString();
                    foreach (var node in HtmlUtilities.ForwardDOM(
                        uiScrEditor2.EditorControl.HtmlEditor.HtmlDocument2.GetBody() as IHTMLDOMNode, false))
                    {
                        if (node.nodeType == 8 && node.nodeValue.ToString() == comment)
                        {
                            SelectCommentNode(node, uiScrEditor2.EditorControl.HtmlEditor.HtmlDocument2);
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
        /// Moves the caret to the end of the nearest text node at or before the comment (nodeType 3
        /// is text) and scrolls it into view with context; if no text node precedes the comment,
        /// nothing is selected.
        /// </summary>
        private static void SelectCommentNode(IHTMLDOMNode node, IHTMLDocument2 doc)
        {
            IHTMLTxtRange range = HtmlUtilities.GetSelection(doc);
            if (range == null)
                return;
            foreach (IHTMLDOMNode textNode in HtmlUtilities.ReverseDOM(node, false))
            {
                if (textNode.nodeType == 3)
                {
                    HtmlUtilities.MoveRangeToTextNode(range, textNode);
                    range.collapse(false);
                    range.select();
                    HtmlScrollUtilities.ScrollIntoViewWithContext(range, 1);
                    break;
                }
            }
        }

        /// <summary>
        /// Scans forward from the element after the caret and selects the first diffid comment
        /// reached after at least one text node; any comment met before text is passed over.
        /// Returns false when there is no selection, no next element or no such comment.
        /// </summary>
        private bool NextDiffElement()
        {
            IHTMLTxtRange range =
                HtmlUtilities.GetSelection(uiScrEditor1.EditorControl.HtmlEditor.HtmlDocument2);
            if (range == null)
                return false;
            IHTMLElement elem = HtmlUtilities.GetNextElement(range) as IHTMLElement;
            if (elem == null)
                return false;
            bool foundStart = false;
            foreach (IHTMLDOMNode diffNode in HtmlUtilities.ForwardDOM(elem as IHTMLDOMNode, false))
            {
                if (diffNode.nodeType == 3)
                    foundStart = true;
                if (diffNode.nodeType == 8 && diffNode.nodeValue.ToString().StartsWith("diffid:") && foundStart)
                {
                    SelectDiffNode(diffNode);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Goes to the preceeding different passage. Crosses book boundaries, which may take a few seconds.
        /// </summary>
        /// <returns>true if it found a different passage</returns>
        public bool PrevDiff()
        {
            // first see if there is another diff in the current passage
            if (PrevDiffElement())
                return true;
            // Works like NextDiff in reverse, but it may always cross into earlier books.
            if (uiScrEditor1.Reference == null)
                return false;

            try
            {
                Cursor.Current = Cursors.WaitCursor;
                VerseRef vref = uiScrEditor1.Reference.Clone();
                do
                {
                    if (!MovePassage(vref, Direction.Backward))
                        return false;
                    if (vref.BookNum != uiScrEditor1.Reference.BookNum)
                    {
                        // Stepping forward again lets the backward search test the last passage of
                        // the earlier book, for the same reason as in NextDiff.
                        MovePassage(vref, Direction.Forward);  // don't want to double count a change between books
                        if (SequentialDiffAnotherBookWithProgress(vref, Direction.Backward))
                            break;
                        return false;
                    }
                }
                while (PassagesSame(vref));
                uiScrEditor1.Reference = vref;
                IHTMLTxtRange range = HtmlUtilities.GetSelection(uiScrEditor1.EditorControl.HtmlEditor.HtmlDocument2);
                if (range == null)
                    return false;
                // The caret goes to the end of the passage so that PrevDiffElement finds its last
                // diff.
                range.move("character", Int32.MaxValue);
                range.collapse(true);
                range.select();
                PrevDiffElement();
                return true;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Scans backward from the element before the caret. A diffid comment qualifies once a text
        /// node has been passed, and only if some text node also follows it.
        /// </summary>
        private bool PrevDiffElement()
        {
            IHTMLTxtRange range =
                HtmlUtilities.GetSelection(uiScrEditor1.EditorControl.HtmlEditor.HtmlDocument2);
            if (range == null)
                return false;
            IHTMLElement elem = HtmlUtilities.GetPreviousElement(range) as IHTMLElement;
            if (elem == null)
                return false;
            bool foundStart = false;
            foreach (IHTMLDOMNode diffNode in HtmlUtilities.ReverseDOM(elem as IHTMLDOMNode, false))
            {
                if (diffNode.nodeType == 3)
                    foundStart = true;
                if (diffNode.nodeType == 8 && diffNode.nodeValue.ToString().StartsWith("diffid:") && foundStart)
                {
                    foreach (IHTMLDOMNode txtNode in
                        HtmlUtilities.ForwardDOM(diffNode, false))
                    {
                        if (txtNode.nodeType == 3)
                        {
                            SelectDiffNode(diffNode);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public ScriptureSelection Selection
        {
            get
            {
                return uiScrEditor1.Selection;
            }
        }

        public ScriptureView View
        {
            get
            {
                return uiScrEditor1.View;
            }
        }

        /// <summary>
        /// Mirrors editor1's reference to editor2 in two-pane mode, and raises ReferenceChanged on
        /// every call, including while ignoreReferenceChanges is set.
        /// </summary>
        private void uiScrEditor1_ReferenceChanged(object sender, EventArgs e)
        {
            if (twoPane && !ignoreReferenceChanges)
            {
                try
                {
                    ignoreReferenceChanges = true;
                    uiScrEditor2.Reference = uiScrEditor1.Reference;
                }
                finally
                {
                    ignoreReferenceChanges = false;
                }
            }
            ReferenceChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Pushes reference changes that start in editor2 to editor1; skipped while a sync is
        /// already under way.
        /// </summary>
        private void uiScrEditor2_ReferenceChanged(object sender, EventArgs e)
        {
            if (ignoreReferenceChanges)
                return;
            try
            {
                ignoreReferenceChanges = true;
                uiScrEditor1.Reference = uiScrEditor2.Reference;
            }
            finally
            {
                ignoreReferenceChanges = false;
            }
        }

        /// <summary>
        /// Converter callback for editor1: diffs the given USFM against the baseline and serialises
        /// the tokens.
        /// </summary>
        private XmlDocument AddDiffIds(string usfm)
        {
            CreateDiffTokens(usfm);
            DiffToXml diffToXml = new DiffToXml(true);
            return diffToXml.ConvertToXmlDocument(currentDiffTokens);
        }

        /// <summary>
        /// Converter callback for editor2: when editor1 has USFM, both panes pass the same string,
        /// so the CreateDiffTokens cache hands back one shared token list.
        /// </summary>
        private XmlDocument OldUsfmToXml(string usfm)
        {
            usfm = uiScrEditor1.EditorControl.Usfm ?? usfm; // Use the (possibly modified) usfm in the other editor
            CreateDiffTokens(usfm);
            DiffToXml diffToXml = new DiffToXml(false);
            return diffToXml.ConvertToXmlDocument(currentDiffTokens);
        }

        private void CreateDiffTokens(string usfm)
        {
            // Recomputes only when the USFM differs from the cached string; for example, editor2
            // converting right after editor1 with the same text reuses the list.
            if (usfm != currentUsfm)
            {
                // Uses editor1's reference, or editor2's if editor1 has none; with neither, the
                // existing tokens are kept.
                VerseRef vref = uiScrEditor1.Reference ?? uiScrEditor2.Reference;
                if (vref != null)
                {
                    // The baseline is normalised before diffing, while the current side is passed
                    // as given.
                    string oldUsfm = UsfmToken.NormalizeUsfm(uiScrEditor1.ScrStylesheet,
                        oldGetText.GetText(uiScrEditor1.Reference ?? uiScrEditor2.Reference, byChapter,
                        uiScrEditor1.View.Settings.DoMapping), scrText.RightToLeft);
                    currentDiffTokens = new List<DiffToken>();
                    currentDiffTokens.AddRange(DiffToken.DiffUsfm(scrText.ScrStylesheet(
                        uiScrEditor1.Reference == null ? uiScrEditor2.Reference.BookNum :
                        uiScrEditor1.Reference.BookNum), scrText.CharacterCategorizer,
                        oldUsfm, usfm));
                    currentUsfm = usfm;
                    return;
                }
            }
            // Ensures that callers never see a null list, for example before any reference exists.
            if (currentDiffTokens == null)
                currentDiffTokens = new List<DiffToken>();
        }

        /// <summary>
        /// The default value of this property is <b>1.0</b>.
        /// </summary>
        public double Zoom
        {
            // The getter reads editor1; the setter applies the value to both panes so they stay
            // alike.
            get
            {
                return uiScrEditor1.Zoom;
            }
            set
            {
                uiScrEditor1.Zoom = value;
                uiScrEditor2.Zoom = value;
            }
        }

        /// <summary>
        /// Prints with background colors.
        /// </summary>
        public void Print()
        {
            uiScrEditor1.EditorControl.Perform(() => uiScrEditor1.EditorControl.HtmlEditor.Print(true));
        }

        /// <summary>
        /// Swap the panes
        /// </summary>
        public void Swap()
        {
            // Exchanges the panels the two editors sit in; uiScrEditor1 remains the edited and
            // navigated pane whichever side it appears on.
            if (uiSplitContainer.Panel1.Controls.Contains(uiScrEditor1))
            {
                uiSplitContainer.Panel1.Controls.Clear();
                uiSplitContainer.Panel1.Controls.Add(uiScrEditor2);
                uiSplitContainer.Panel2.Controls.Clear();
                uiSplitContainer.Panel2.Controls.Add(uiScrEditor1);
            }
            else
            {
                uiSplitContainer.Panel1.Controls.Clear();
                uiSplitContainer.Panel1.Controls.Add(uiScrEditor1);
                uiSplitContainer.Panel2.Controls.Clear();
                uiSplitContainer.Panel2.Controls.Add(uiScrEditor2);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private System.Windows.Forms.Timer timer1;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Designer layout: Panel2 starts collapsed, and Setup later sets it from twoPane.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.uiSplitContainer = new System.Windows.Forms.SplitContainer();
            this.uiScrEditor1 = new Synozo.ScriptureEditor.ScriptureEditorControlOld();
            this.uiScrEditor2 = new Synozo.ScriptureEditor.ScriptureEditorControlOld();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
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
            this.uiSplitContainer.Panel1.Controls.Add(this.uiScrEditor1);
            // 
            // uiSplitContainer.Panel2
            // 
            this.uiSplitContainer.Panel2.Controls.Add(this.uiScrEditor2);
            this.uiSplitContainer.Panel2Collapsed = true;
            this.uiSplitContainer.Size = new System.Drawing.Size(354, 246);
            this.uiSplitContainer.SplitterDistance = 176;
            this.uiSplitContainer.SplitterWidth = 3;
            this.uiSplitContainer.TabIndex = 1;
            // 
            // uiScrEditor1
            // 
            this.uiScrEditor1.AutoSaveChanges = false;
            this.uiScrEditor1.DefaultHorizontalSplitterRatio = 0.25D;
            this.uiScrEditor1.DefaultVerticalSplitterRatio = 0.25D;
            this.uiScrEditor1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uiScrEditor1.EnableDragAndDrop = false;
            this.uiScrEditor1.Location = new System.Drawing.Point(0, 0);
            this.uiScrEditor1.Name = "uiScrEditor1";
            this.uiScrEditor1.Size = new System.Drawing.Size(350, 242);
            this.uiScrEditor1.TabIndex = 0;
            this.uiScrEditor1.UseMarkerPopup = true;
            // 
            // uiScrEditor2
            // 
            this.uiScrEditor2.AutoSaveChanges = false;
            this.uiScrEditor2.DefaultHorizontalSplitterRatio = 0.25D;
            this.uiScrEditor2.DefaultVerticalSplitterRatio = 0.25D;
            this.uiScrEditor2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uiScrEditor2.EnableDragAndDrop = false;
            this.uiScrEditor2.Location = new System.Drawing.Point(0, 0);
            this.uiScrEditor2.Name = "uiScrEditor2";
            this.uiScrEditor2.Size = new System.Drawing.Size(92, 96);
            this.uiScrEditor2.TabIndex = 0;
            this.uiScrEditor2.UseMarkerPopup = true;
            // 
            // ScrDiffControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uiSplitContainer);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "ScrDiffControl";
            this.Size = new System.Drawing.Size(354, 246);
            this.uiSplitContainer.Panel1.ResumeLayout(false);
            this.uiSplitContainer.Panel2.ResumeLayout(false);
            this.uiSplitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Forwards editor1's context-menu event to this control's subscribers; editor2's menu is
        /// not forwarded.
        /// </summary>
        private void ContextMenuEditHandler_CreateContextMenu1(object s, CreateContextMenuEventArgs e)
        {
            CreateContextMenu(s, e);
        }
    }
}
