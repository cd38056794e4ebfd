/*
 * Keeps an HTML editing surface in sync with a source object that subclasses convert to and from
 * XHTML. Setup loads base HTML and rebuilds the edit handlers. Readiness is reached only when the
 * editor reports "complete" after "loading"; then handlers are bound and actions queued through
 * Perform run in order. Edits raise ContentEdited and restart a one-shot timer. Reformat
 * serializes the body with SaveToSource, reloads it with LoadFromSource and records the result on
 * an undo stack of source snapshots with selection restorers. SaveToSource runs two serializers
 * and chooses between their results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using quavitra;
using System.Diagnostics;
using System.IO;
using System.ComponentModel;
using System.Xml;
using System.Threading;
using System.Reflection;
using System.Globalization;
using Adaptor;
using System.Drawing;
using HtmlEditorFocusFixer = quavitra.HtmlEditorFocusFixer;
using System.Runtime.CompilerServices;
using NetLoc;
using Utilities;
using System.Timers;
using Timer = System.Timers.Timer;
namespace Synozo.FormattedEditor
{
   /// <summary>
   /// Subclasses supply the source format by overriding ConvertXhtmlToSource and
   /// ConvertSourceToXhtml, which throw NotSupportedException here, and start each document by
   /// calling Setup.
   /// </summary>
   public class FormattedEditorControl : UserControl
   {
      /// <summary>
      /// Rebuilt on every Setup in this order: a new composition handler, zoom, read-only, any
      /// additional handlers, then context menu. They are bound and registered in list order once
      /// loading completes.
      /// </summary>
      readonly List<EditHandler> editHandlers = new List<EditHandler>();
      /// <summary>
      /// Actions that wait for setup to complete. The string key lets the uniqueId overload of
      /// Perform replace an earlier pending action with the same id.
      /// </summary>
      readonly List<KeyValuePair<string, ThreadStart>> postSetupActions = new List<KeyValuePair<string, ThreadStart>>();
      readonly ReadOnlyEditHandler readOnlyEditHandler;
      readonly ContextMenuEditHandler contextMenuEditHandler;
      /// <summary>
      /// The bottom entry is a baseline that Undo never pops, so undoing needs at least two
      /// entries. Both stacks are null until Setup runs.
      /// </summary>
      List<UndoState> undoStack;
      List<UndoState> redoStack;
      /// <summary>
      /// RecordUndoState drops the oldest entries once the stack grows past this count.
      /// </summary>
      const int maxUndoStackSize = 100;
      /// <summary>
      /// When false, SaveToSource returns loadedSource without reading the document, and Editable
      /// cannot be set to true.
      /// </summary>
      bool reversible;
      bool editable;
      /// <summary>
      /// The last source passed to LoadFromSource. It is returned whenever the document cannot be
      /// read back.
      /// </summary>
      object loadedSource;
      /// <summary>
      /// One-shot timer whose Enabled flag also marks an edit that has not yet been reformatted;
      /// Undo and Redo check that flag.
      /// </summary>
      private readonly Timer uiReformatTimer;
      bool automaticReformating = true;
      /// <summary>
      /// Static, so at most three difference failures are raised through Trace.Fail per process,
      /// shared by all instances.
      /// </summary>
      private static int differenceFailuresReported = 0;
      /// <summary>
      /// When true and the CleanHtml path succeeds, SaveToSource returns its result without running
      /// the generator path.
      /// </summary>
      public bool UseNewXhtmlMethod = false;
      private static readonly BooleanSwitch traceSwitch = new BooleanSwitch("TraceFormattedEditorSwitch", "Detailed tracing");
      private bool setupComplete = false;
      private bool loadingStarted = false;
      private double zoom = 1;
      /// <summary>
      /// Body innerHTML as read back after the last load. ContentChanged compares against it to
      /// tell real edits from no-op notifications.
      /// </summary>
      private string unchangedHtml;
      /// <summary>
      /// Nesting counter for DisableReformat and EnableReformat; Reformat does nothing while it is
      /// above zero.
      /// </summary>
      private int reformatDisabled;
      /// <summary>
      /// Drives the clipboard retries started by CopySourceToClipboard.
      /// </summary>
      private System.Windows.Forms.Timer copySourceTimer = new System.Windows.Forms.Timer();

      #region Events
      /// <summary>
      /// Each event uses explicit accessors marked Synchronized, so subscribing and unsubscribing
      /// lock the instance. Events are raised by null-checking the backing delegate.
      /// </summary>
      public event EventHandler BeforeSaveToSource
      {
         [MethodImpl(MethodImplOptions.Synchronized)]
         add { beforeSaveToSource += value; } [MethodImpl(MethodImplOptions.Synchronized)]
         remove { beforeSaveToSource -= value; } }
      EventHandler beforeSaveToSource;

      public event EventHandler BeforeReformat
      {
         [MethodImpl(MethodImplOptions.Synchronized)]
         add { beforeReformat += value; }[MethodImpl(MethodImplOptions.Synchronized)]
         remove { beforeReformat -= value; }
    }
      EventHandler beforeReformat;

      public event EventHandler AfterReformat
      {
         [MethodImpl(MethodImplOptions.Synchronized)]
         add { afterReformat += value; }[MethodImpl(MethodImplOptions.Synchronized)]
         remove { afterReformat -= value; }
    }
      EventHandler afterReformat;

      public event EventHandler ContentEdited
      {
         [MethodImpl(MethodImplOptions.Synchronized)]
         add { contentEdited += value; }[MethodImpl(MethodImplOptions.Synchronized)]
         remove { contentEdited -= value; }
    }
      EventHandler contentEdited;

      public event EventHandler ContentLoaded
      {
         [MethodImpl(MethodImplOptions.Synchronized)]
         add { contentLoaded += value; }[MethodImpl(MethodImplOptions.Synchronized)]
         remove { contentLoaded -= value; }
    }
      EventHandler contentLoaded;

      public event EventHandler SetupStarted
      {
         [MethodImpl(MethodImplOptions.Synchronized)]
         add { setupStarted += value; }[MethodImpl(MethodImplOptions.Synchronized)]
         remove { setupStarted -= value; }
    }
      EventHandler setupStarted;

      public event EventHandler HtmlLoaded
      {
         [MethodImpl(MethodImplOptions.Synchronized)]
         add { htmlLoaded += value; }[MethodImpl(MethodImplOptions.Synchronized)]
         remove { htmlLoaded -= value; }
    }
      EventHandler htmlLoaded;

      public event EventHandler<SourceChangedEventArgs> SourceChanged
      {
         [MethodImpl(MethodImplOptions.Synchronized)]
         add { sourceChanged += value; }[MethodImpl(MethodImplOptions.Synchronized)]
         remove { sourceChanged -= value; }
    }
      EventHandler<SourceChangedEventArgs> sourceChanged;

      /// <summary>
      /// Forwarded straight to the read-only handler, so this event has no backing field here.
      /// </summary>
      public event ReadOnlyEditHandler.ReadonlyEnforcedDelegate BeforeReadOnlyEnforced
      {
         add { readOnlyEditHandler.BeforeReadOnlyEnforced += value; }
         remove { readOnlyEditHandler.BeforeReadOnlyEnforced -= value; }
      }
      #endregion

      public FormattedEditorControl()
      {
         InitializeComponent();

         NetLoc.Localizer.Ctrl(this);

         if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
         {
            // HtmlEditor does not like being displayed in windows forms designer, and it's hard to code around
            // otherwise
            uiHtmlEditor.Visible = false;
            BackColor = Color.White;
         }

         // These three handlers are created once and reused by every Setup, while the composition
         // handler is replaced each time.
         readOnlyEditHandler = new ReadOnlyEditHandler(this, false);
         contextMenuEditHandler = new ContextMenuEditHandler(this, true);
         contextMenuEditHandler.CreateContextMenu += contextMenuEditHandler_CreateContextMenu;
         zoomEditHandler = new ZoomEditHandler(this);
         uiHtmlEditor.ContentChanged += uiHtmlEditor_ContentChanged;
         uiHtmlEditor.HtmlEvent += HtmlEditor_HtmlEvent;

         // If a Keypress happens, wait this long before attempting a reformat
         uiReformatTimer = new Timer();
         uiReformatTimer.Stop();
         // With AutoReset off, each Start produces a single Elapsed callback.
         uiReformatTimer.AutoReset = false;
         uiReformatTimer.Elapsed += uiReformatTimer_Tick;
         // Elapsed is marshalled onto this control's UI thread, which the tick handler needs
         // because it touches the DOM.
         uiReformatTimer.SynchronizingObject = this;

         HtmlEditorFocusFixer.Fix(uiHtmlEditor, this);
      }

      [Browsable(false)]
      public bool AutomaticReformating
      {
         get { return automaticReformating; }
         set { automaticReformating = value; }
      }

      /// <summary>
      /// Resets state and reloads base HTML. Completion arrives later in
      /// uiHtmlEditor_ReadyStateChanged, so any Perform call made before then is queued. The undo
      /// stacks start empty and get their baseline from the first SetSource.
      /// </summary>
      protected void Setup(List<EditHandler> additionalEditHandlers, string baseHtml, bool reversible)
      {
         // Unbind current edit handlers
         foreach (var editHandler in editHandlers)
            editHandler.Unbind();

         this.reversible = reversible;
         // A document starts editable exactly when it is reversible.
         editable = reversible;
         setupComplete = false;
         loadingStarted = false;
         editHandlers.Clear();
         // Actions still queued for the previous document are discarded.
         postSetupActions.Clear();

         editHandlers.Add(new CompositionEditHandler(this));
         editHandlers.Add(zoomEditHandler);
         
         readOnlyEditHandler.ReadOnly = !editable;

         editHandlers.Add(readOnlyEditHandler);

         if (additionalEditHandlers != null)
         {
            editHandlers.AddRange(additionalEditHandlers);
         }
         editHandlers.Add(contextMenuEditHandler);
         undoStack = new List<UndoState>();
         redoStack = new List<UndoState>();

         uiHtmlEditor.IsDesignMode = true;
         // Removing before adding keeps a single subscription across repeated Setup calls; the
         // handler removes itself after completion.
         uiHtmlEditor.ReadyStateChanged -= uiHtmlEditor_ReadyStateChanged;
         uiHtmlEditor.ReadyStateChanged += uiHtmlEditor_ReadyStateChanged;
         loadedSource = null;
         uiHtmlEditor.LoadDocument(baseHtml);
         // setupComplete is false at this point, so the zoom is queued and applied after load.
         ApplyZoom();

         if (setupStarted != null)
         {
            setupStarted(this, EventArgs.Empty);
         }
      }

      /// <summary>
      /// Forwards to the zoom handler, which keeps its setting across Setup calls.
      /// </summary>
      [Browsable(false)]
      public bool KeyboardZoomEnabled
      {
         get
         {
            return zoomEditHandler.Enabled;
         }
         set
         {
            zoomEditHandler.Enabled = value;
         }
      }

      /// <summary>
      /// While the editor has focus and the newest undo entry is unlocked, a click that leaves an
      /// empty selection updates that entry's caret. Undoing back to the entry then places the
      /// caret where the user last clicked before typing.
      /// </summary>
      void HtmlEditor_HtmlEvent(object s, quavitra.HtmlEventArgs e)
      {
         if (e.Event.EventType == "selectionchange" && HtmlEditor.Control.Focused)
         {
            if (undoStack.Count > 0 && !undoStack.Last().SelectionLocked)
            {
               var range = uiHtmlEditor.HtmlDocument2.GetSelection().createRange() as IHTMLTxtRange;
               // Clicked inside textbox with nothing selected?
               if (range != null && string.IsNullOrEmpty(range.text))
               {
                  undoStack.Last().Selection = CreateSelectionRestorer();
               }
            }
         }
      }

      /// <summary>
      /// The first change after a load is consumed as load-caused and raises ContentLoaded. Later
      /// changes that leave the body different from unchangedHtml raise ContentEdited and restart
      /// the one-second reformat timer, so a burst of typing reformats one second after the last
      /// change.
      /// </summary>
      void uiHtmlEditor_ContentChanged(object sender, EventArgs e)
      {
         if (loadCausedContentChange)
         {
            loadCausedContentChange = false;
            if (contentLoaded != null)
            {
               contentLoaded(this, EventArgs.Empty);
            }
            return;
         }

         if (setupComplete && uiHtmlEditor.HtmlDocument2.GetBody().innerHTML != unchangedHtml)
         {
            if (contentEdited != null)
            {
              contentEdited(this, EventArgs.Empty);
            }
            ReformatLater(1000);
         }

         // Once content changes, clicks stop moving the caret stored in the newest undo entry.
         if (undoStack.Count > 0 && !undoStack.Last().SelectionLocked) // locked after first content change
            undoStack.Last().SelectionLocked = true;
      }

      /// <summary>
      /// Only a shift-held context menu gets the debugging item.
      /// </summary>
      void contextMenuEditHandler_CreateContextMenu(object sender, CreateContextMenuEventArgs e)
      {
         if (e.HtmlEvent.ShiftKey)
         {
            e.ContextMenuStrip.Items.Add(new ToolStripMenuItem(Localizer.Str("Copy Debugging Info to Clipboard"), null,
                                         (a, b) => CopySourceToClipboard(), Keys.None));
         }
      }

      /// <summary>
      /// Removes its own handler first, so the next CopySourceToClipboard call can add it again
      /// without duplicating it. Each failure decrements copySourceCount; starting from 10 with a
      /// 500 ms interval, it gives up after the tenth failed attempt, about five seconds in.
      /// </summary>
      void copySourceTimer_Tick(object sender, EventArgs e)
      {
         copySourceTimer.Stop();
         copySourceTimer.Tick -= copySourceTimer_Tick;

         try
         {
            Clipboard.SetText(copySourceText);
            MessageBox.Show(Localizer.Str("Source copied to clipboard"), Localizer.Str("Synozo"));
         }
         catch (Exception)
         {
            //There must have been an error putting stuff on the clipboard, or on closing that might be application specific. keep trying...
            Trace.TraceInformation("~~~ Copy to clipboard failed");
            if (--copySourceCount <= 0)
               MessageBox.Show(Localizer.Str("Copy to clipboard failed"), Localizer.Str("Synozo"));
            else
               copySourceTimer.Start();
         }
      }

      /// <summary>
      /// Text used for the debugging copy; subclasses may return something other than the raw
      /// document source.
      /// </summary>
      protected virtual string GetDebuggingSource()
      {
         return HtmlEditor.GetDocumentSource();
      }

      /// <summary>
      /// The text is captured now, and the clipboard write happens on the first timer tick 500 ms
      /// later.
      /// </summary>
      void CopySourceToClipboard()
      {
         copySourceText = GetDebuggingSource();
         copySourceTimer.Interval = 500;
         copySourceTimer.Tick += copySourceTimer_Tick;
         copySourceCount = 10;
         copySourceTimer.Start();
      }

      [Browsable(false)]
      public bool SetupComplete
      {
         get { return setupComplete; }
      }

      /// <summary>
      /// A "complete" state counts only after "loading" has been seen since the last Setup. Then
      /// every handler is bound and registered, setupComplete is set, and queued actions run in the
      /// order they were queued.
      /// </summary>
      void uiHtmlEditor_ReadyStateChanged(object sender, ReadyStateChangedEventArgs e)
      {
         // The trace line uses the parent form's ToString as window info, or "unknown" when the
         // control has no form.
         string useragent = "unknown";
         var form = this.FindForm();
         if (form != null)
         {
            useragent = form.ToString();
         }
         Trace.TraceInformation("uiHtmlEditor_ReadyStateChanged:{0} Window Info = {1}", e.ReadyState, useragent);
         if (uiHtmlEditor.HtmlDocument2 == null)
            return;

         if (e.ReadyState == "loading")
         {
            loadingStarted = true;
         }
         else if (loadingStarted && e.ReadyState == "complete")
         {
            if (editHandlers != null)
            {
               foreach (var editHandler in editHandlers)
               {
                  editHandler.Bind();
                  editHandler.Register();
               }
            }

            setupComplete = true;

            try
            {
               // ToList takes a snapshot, so an action that calls Setup and clears
               // postSetupActions does not break the enumeration.
               foreach (var action in postSetupActions.ToList().Select(x => x.Value))
               {
                  action();
                  // Stop proceeding with other actions if something has caused a further initialization.
                  if (!setupComplete)
                     return;
               }

            }
            catch (Exception ex)
            {
               // An exception from an action skips the remaining actions and is reported through
               // Trace.Fail.
               if (!string.IsNullOrEmpty(ex.Message) && !string.IsNullOrEmpty(ex.Message))
                  Trace.Fail(ex.Message, ex.StackTrace);
               else if (!string.IsNullOrEmpty(ex.Message))
                  Trace.Fail(ex.Message);
            }
            finally
            {
               // If the stop action above didn't hit, clear the stored set.
               if (setupComplete)
                  postSetupActions.Clear();
               // The finally block also runs on the early return above; there it leaves
               // postSetupActions alone, because Setup has already refilled them.
               uiHtmlEditor.ReadyStateChanged -= uiHtmlEditor_ReadyStateChanged;
            }
         }
      }

      [Browsable(false)]
      public ContextMenuEditHandler ContextMenuEditHandler
      {
         get { return contextMenuEditHandler; }
      }

      /// <summary>
      /// Goes through Perform, so calling it before load completes sets the attribute once setup
      /// finishes.
      /// </summary>
      public void MakeReadOnly()
      {
         Perform(delegate
         {
            uiHtmlEditor.HtmlDocument2.GetBody().SetAttribute("contentEditable", "false", 0);
         });
      }

      /// <summary>
      /// Each set before setup queues an ApplyZoom. The queued delegates read the zoom field when
      /// they run, so the last value set wins.
      /// </summary>
      [Browsable(false), ReadOnly(true)]
      public double Zoom
      {
         get { return zoom; }
         set
         {
            zoom = value;
            ApplyZoom();
         }
      }

      /// <summary>
      /// Runs at once only when setup is complete and a document exists; otherwise the action is
      /// appended to the queue. This overload never removes queued entries.
      /// </summary>
      public void Perform(ThreadStart action)
      {
         if (setupComplete && uiHtmlEditor.HtmlDocument2 != null)
         {
            action();
         }
         else
         {
            postSetupActions.Add(new KeyValuePair<string, ThreadStart>(new Guid().ToString(), action));
         }
      }

      /// <summary>
      /// Before setup only the latest action per id is kept, moved to the end of the queue. For
      /// example, Perform(a,"x"), Perform(b,"y"), Perform(c,"x") leaves b then c. Unlike the other
      /// overload, it does not check HtmlDocument2 before running at once.
      /// </summary>
      public void Perform(ThreadStart action, string uniqueId)
      {
         if (setupComplete)
         {
            action();
         }
         else
         {
            // With no match, FirstOrDefault returns a default pair, so the key comparison is what
            // detects a real match.
            var existing = postSetupActions.Where(x => x.Key == uniqueId).FirstOrDefault();
            if (existing.Key == uniqueId)
               postSetupActions.Remove(existing);

            postSetupActions.Add(new KeyValuePair<string, ThreadStart>(uniqueId, action));
         }
      }

      /// <summary>
      /// Replaces the CSS text of the first stylesheet only. It does nothing when no document or no
      /// stylesheet exists, and it is not deferred through Perform.
      /// </summary>
      public void ChangeCss(string newCss)
      {
         // Boxed because Item takes its index by ref object.
         object zero = 0;
         if (uiHtmlEditor.HtmlDocument2 == null)
            return;
         var styleSheets = uiHtmlEditor.HtmlDocument2.GetStyleSheets();
         if (styleSheets == null || styleSheets.length == 0)
            return;

         var style = styleSheets.Item(ref zero) as IHTMLStyleSheet;
         if (style != null)
         {
            style.SetCssText(newCss);
         }
      }

      [Browsable(false), ReadOnly(true)]
      public bool Editable
      {
         get { return editable; }
         set
         {
            // Turning editing on for a non-reversible document throws ArgumentException; turning
            // it off is always accepted.
            if (value && !reversible)
            {
               throw new ArgumentException("Cannot edit if non-reversible");
            }
            editable = value;
            readOnlyEditHandler.ReadOnly = !value;
         }
      }

      /// <summary>
      /// Every read runs the full SaveToSource serialization and raises BeforeSaveToSource.
      /// </summary>
      [Browsable(false), ReadOnly(true)]
      protected object Source
      {
         get { return SaveToSource(); }
      }

      /// <summary>
      /// KeepSelectionAndUndo makes the load an undoable step and raises SourceChanged.
      /// KeepSelection restores the caret but resets history. KeepNeither resets both.
      /// </summary>
      public enum SetSourceProperties
      {
         KeepSelectionAndUndo,
         KeepSelection,
         KeepNeither
      }

      private static bool KeepUndo(SetSourceProperties setProperties)
      {
         return setProperties == SetSourceProperties.KeepSelectionAndUndo;
      }
      private static bool KeepSelection(SetSourceProperties setProperties)
      {
         return setProperties != SetSourceProperties.KeepNeither;
      }

      /// <summary>
      /// In keep-undo mode, the current content is snapshotted before loading and the new content
      /// after, so Undo returns to the prior document. The other modes reset the undo stack to a
      /// single baseline entry with no selection restorer and clear redo.
      /// </summary>
      public void SetSource(object source, SetSourceProperties setProperties)
      {
         if (KeepUndo(setProperties))
            RecordUndoState(SaveToSource());
         LoadFromSource(source, KeepSelection(setProperties), null, KeepUndo(setProperties));

         // Before setup completes, the load is only queued and SaveToSource returns loadedSource,
         // which is the source just passed in.
         var body = SaveToSource();
         if (KeepUndo(setProperties))
            RecordUndoState(body);
         else
         {
            undoStack.Clear();
            undoStack.Add(new UndoState(body, null));
            redoStack.Clear();
         }
      }

      /// <summary>
      /// Because of the Conditional attribute, calls to this method are compiled only when DEBUG is
      /// defined; the base version does nothing.
      /// </summary>
      [Conditional("DEBUG")]
      protected virtual void CheckRoundtripIntegrity(object source, object roundTrippedSource)
      {
      }

      [Browsable(false)]
      public Adaptor.IHtmlEditorAdaptor HtmlEditor
      {
         get { return uiHtmlEditor; }
      }

      /// <summary>
      /// Stops any pending timer, round-trips the body through source and reloads it with the
      /// selection restored, then records an undo entry. A reformat that changes nothing adds no
      /// entry, since IsChangeUndoSignificant returns false.
      /// </summary>
      public void Reformat()
      {
         if (!setupComplete)
            return;

         if (reformatDisabled > 0)
            return;

         uiReformatTimer.Enabled = false;

         Profiling.Mark();
         if (traceSwitch.Enabled)
         {
            Trace.TraceInformation("Reformat()");
         }
         if (beforeReformat != null)
         {
            beforeReformat(this, EventArgs.Empty);
         }
         var xhtml = SaveToSource();
         LoadFromSource(xhtml, true, null);
         RecordUndoState(xhtml);

         if (afterReformat != null)
         {
            afterReformat(this, EventArgs.Empty);
         }
         Profiling.Mark("###Reformat");
      }

      /// <summary>
      /// Pushes only when the stack already has an entry and the source differs from the top; each
      /// push clears redo. On an empty stack nothing is recorded, because SetSource seeds the
      /// baseline. At 101 entries, RemoveRange(0, 1) drops the oldest.
      /// </summary>
      private void RecordUndoState(object source)
      {
         if (traceSwitch.Enabled)
         {
            Trace.TraceInformation("RecordUndoState()");
         }
         if (undoStack.Count > 0 && IsChangeUndoSignificant(undoStack.Last().Source, source))
         {
            redoStack.Clear();
            undoStack.Add(new UndoState(source, CreateSelectionRestorer()));
         }
         if (undoStack.Count > maxUndoStackSize)
         {
            undoStack.RemoveRange(0, undoStack.Count - maxUndoStackSize);
         }
      }

      /// <summary>
      /// Default comparison is Object.Equals, so string sources compare by value and other types by
      /// their own Equals.
      /// </summary>
      protected virtual bool IsChangeUndoSignificant(object before, object after)
      {
         return !Object.Equals(before, after);
      }

      /// <summary>
      /// Snapshot of source plus optional caret. SelectionLocked stops HtmlEvent from updating
      /// Selection once content has changed after this state.
      /// </summary>
      private class UndoState
      {
         public readonly object Source;
         public SelectionRestorer Selection;
         public bool SelectionLocked;
         public UndoState(object source, SelectionRestorer selection)
         {
            Source = source;
            Selection = selection;
         }
      }
      /// <summary>
      /// Restarts the countdown, so each call pushes the reformat back. Calls made before setup are
      /// ignored.
      /// </summary>
      public void ReformatLater(int milliseconds)
      {
         if (!setupComplete)
            return;

         uiReformatTimer.Stop();
         uiReformatTimer.Interval = milliseconds;
         uiReformatTimer.Start();
      }

      /// <summary>
      /// Calls must pair with EnableReformat. Extra Enable calls make the counter negative, which
      /// still allows reformatting because only values above zero block it.
      /// </summary>
      public void DisableReformat()
      {
         ++reformatDisabled;
      }

      public void EnableReformat()
      {
         --reformatDisabled;
      }

      /// <summary>
      /// When the selection's HTML contains a table cell, it copies and then blanks the range text
      /// instead of using the editor's Cut, and no Reformat follows. Other selections are cut and
      /// reformatted at once.
      /// </summary>
      public void Cut()
      {
         if (!uiHtmlEditor.IsDocumentLoaded)
            return;

         var selection = uiHtmlEditor.HtmlDocument2.GetSelection();
         if (selection == null)
            return;
         var htmlTextRange = selection.createRange() as IHTMLTxtRange;
         if (htmlTextRange == null)
            return;
         // Selections relative to data cells throw silent access exceptions, so instead we clear the text of the selection.
         if (htmlTextRange.htmlText != null && htmlTextRange.htmlText.ToLowerInvariant().Contains("<td"))
         {
            Copy();        // Copy and then delete contents of cells are similar to a CUT operation.
            htmlTextRange.text = "";
            // Collapsing to the start leaves the caret where the removed text began.
            htmlTextRange.collapse(true);
            htmlTextRange.select();
         }
         else
         {
            uiHtmlEditor.Cut();
            Reformat();
         }
      }

      public void Copy()
      {
         uiHtmlEditor.Copy();
      }

      /// <summary>
      /// Reformat right after pasting normalizes the pasted markup and records it as an undo step.
      /// </summary>
      public void Paste()
      {
         uiHtmlEditor.Paste();
         Reformat();
      }

      /// <summary>
      /// A pending timer means unsaved typing, so Reformat first records it as the top entry. For
      /// example, with stack [A,B,C] and empty redo, Undo leaves [A,B], redo [C], and shows B with
      /// B's caret. A single-entry stack is never popped.
      /// </summary>
      public void Undo()
      {
         if (traceSwitch.Enabled)
         {
            Trace.TraceInformation("Undo()");
         }

         if (uiReformatTimer.Enabled)
            Reformat();         // Save current state on undo queue

         if (undoStack.Count > 1)
         {
            redoStack.Add(undoStack[undoStack.Count - 1]);
            undoStack.RemoveAt(undoStack.Count - 1);
            LoadFromSource(undoStack[undoStack.Count - 1].Source,
                           undoStack[undoStack.Count - 1].Selection != null,
                           undoStack[undoStack.Count - 1].Selection);
            // Unlocking lets clicks update the restored entry's caret until the next edit.
            undoStack[undoStack.Count - 1].SelectionLocked = false;
         }
      }

      /// <summary>
      /// Moves the top redo entry back onto the undo stack and loads it. If edits were pending, the
      /// Reformat above records them, and a significant change clears the redo stack, so this call
      /// then does nothing.
      /// </summary>
      public void Redo()
      {
         if (traceSwitch.Enabled)
         {
            Trace.TraceInformation("Redo()");
         }
         if (uiReformatTimer.Enabled)
            Reformat();         // Save current state on undo queue

         if (redoStack.Count > 0)
         {
            undoStack.Add(redoStack[redoStack.Count - 1]);
            LoadFromSource(redoStack[redoStack.Count - 1].Source,
                           redoStack[redoStack.Count - 1].Selection != null,
                           redoStack[redoStack.Count - 1].Selection);
            redoStack.RemoveAt(redoStack.Count - 1);
         }
      }

      /// <summary>
      /// Both flags report false when the control is not editable, even if history exists.
      /// </summary>
      [Browsable(false)]
      public bool CanUndo
      {
         get { return editable && undoStack.Count > 1; }
      }

      [Browsable(false)]
      public bool CanRedo
      {
         get { return editable && redoStack.Count > 0; }
      }

      /// <summary>
      /// Rechecks readiness because a Setup or unload may have happened since the timer started.
      /// When reformatting is turned off, the tick only records an undo snapshot and leaves the DOM
      /// untouched.
      /// </summary>
      void uiReformatTimer_Tick(object sender, EventArgs e)
      {
         if (!setupComplete || !uiHtmlEditor.IsDocumentLoaded)
            return;

         if (AutoReformatable && automaticReformating)
            Reformat();
         else
            RecordUndoState(SaveToSource());
      }

      /// <summary>
      /// Subclasses can return false to make timer ticks record undo without reloading.
      /// </summary>
      protected virtual bool AutoReformatable
      {
         get
         {
         return true;
      }
      }

      /// <summary>
      /// BeforeSaveToSource fires even on the early return. Both serializers are run. If one fails,
      /// the other's result is returned; if both fail, ArgumentException is thrown. If both
      /// succeed, the generator result is preferred unless its text differs from the displayed
      /// text, ignoring whitespace.
      /// </summary>
      object SaveToSource()
      {
         if (beforeSaveToSource != null)
         {
            beforeSaveToSource(this, EventArgs.Empty);
         }

         if (!reversible || !setupComplete || !uiHtmlEditor.IsDocumentLoaded)
         {
            return loadedSource;
         }

         string xhtmlNew = null;
         object sourceNew = null;
         string xhtmlOld = null;
         object sourceOld = null;

         string xhtmlCurrent;
         try
         {
         xhtmlCurrent = uiHtmlEditor.HtmlDocument2.GetBody().outerHTML.Trim();
            xhtmlNew = XHtmlGenerator.CleanHtml(xhtmlCurrent);
            sourceNew = ConvertXhtmlToSource(xhtmlNew);
            if (UseNewXhtmlMethod)
            {
               return sourceNew;
            }
         }
         catch (Exception e)
         {
            // A failure here is traced with the body HTML, and xhtmlNew is nulled so the result
            // comes from the generator path.
            System.Diagnostics.Trace.TraceError("SaveToSource (new) failed: {0}\r\n{1}",e.Message, uiHtmlEditor.HtmlDocument2.GetBody().outerHTML);
            System.Diagnostics.Trace.TraceError(e.StackTrace);
            System.Diagnostics.Trace.Fail("SaveToSource (new) failed. See trace log");
            xhtmlNew = null;
         }

         try
         {
            // diffMap is shared by all retries, while idMap is recreated for each attempt.
            var diffMap = new Dictionary<IHTMLDOMNode, IHTMLDOMNode>();

            // An XhtmlChangingException triggers another attempt, up to 50. Other exceptions go to
            // the outer catch. After 50 failed attempts, the exception thrown below marks this
            // path as failed.
            for (var tries = 0; tries < 50; ++tries)
            {
               var xhtmlBuilder = new StringBuilder();
               // No XML declaration and CRLF newlines; LoadFromSource strips the newlines again
               // before inserting markup.
               var xmlWriterSettings = new XmlWriterSettings { OmitXmlDeclaration = true, NewLineChars = "\r\n" };
               var xmlWriter = XmlWriter.Create(xhtmlBuilder, xmlWriterSettings);
               var generator = new XHtmlGenerator();
               var idMap = new Dictionary<IHTMLDOMNode, IHTMLDOMNode>();
               try
               {
                  generator.FromNode(null, uiHtmlEditor.HtmlDocument2.GetBody() as IHTMLDOMNode, xmlWriter, idMap, diffMap );
                  xmlWriter.Flush( );
                  xhtmlOld = xhtmlBuilder.ToString( );
                  sourceOld = ConvertXhtmlToSource(xhtmlBuilder.ToString());
                  if (traceSwitch.Enabled)
                  {
                     Trace.TraceInformation("SaveToSource() - 1)HTML:{0}\r\n2)XHTML:{1}\r\n3)New Source:{2}",
                                            uiHtmlEditor.GetDocumentSource(), xhtmlBuilder.ToString( ), sourceOld);
                  }
                  break;
               }
               catch (XhtmlChangingException)
               {
                  Trace.TraceWarning("XHtml changing. Reattempting #{0}", tries + 1);
                  uiHtmlEditor.GetDocumentSource(); // Necessary if need to get it again.
               }
            }
            if (xhtmlOld == null)
               throw new XhtmlChangingException();
         }
         catch (Exception e)
         {
            System.Diagnostics.Trace.TraceError("SaveToSource (old) failed: {0}\r\n{1}", e.Message, uiHtmlEditor.HtmlDocument2.GetBody().outerHTML);
            System.Diagnostics.Trace.Fail("SaveToSource (old) failed. See trace log");
            xhtmlOld = null;
         }

         if (xhtmlOld == null && xhtmlNew == null)
            throw new ArgumentException("Failed to read XHTML");
         if (xhtmlOld == null)
            return sourceNew;
         if (xhtmlNew == null)
            return sourceOld;

         // The displayed text is compared with the text content of the generator XHTML. LoadXml is
         // outside any try, so malformed output throws out of SaveToSource.
         string uiText = XHtmlGenerator.RemoveInvalidCharacters(uiHtmlEditor.HtmlDocument2.GetBody().outerText ?? string.Empty);
         var doc = new XmlDocument();
         doc.LoadXml(xhtmlOld);

         // If the old output doesn't match the displayed text, use the new source instead
         if (!CompareWithoutWhitespace(uiText, doc.InnerText))
         {
            Trace.TraceWarning("SaveToSource Old corrupt: \r\n{0}\r\n{1}", xhtmlOld, uiHtmlEditor.HtmlDocument2.GetBody().outerHTML);
            Trace.Fail("SaveToSource Old corrupt. See trace log");
            return sourceNew;
         }
         else if (!Object.Equals(sourceNew, sourceOld))
         {
            // A mismatch is only reported; the generator result is still returned.
            Trace.TraceError("SaveToSource difference - Old source:\r\n{0}\r\nNew source:\r\n{1}", sourceOld, sourceNew);
            if (differenceFailuresReported < 3)
            {
               Trace.Fail("SaveToSource difference. See trace log");
               differenceFailuresReported++;
            }
         }
         return sourceOld;
      }

      /// <summary>
      /// Removes every char.IsWhiteSpace character, including non-breaking spaces, before
      /// comparing. For example, "a b\r\nc" and "abc" compare equal.
      /// </summary>
      private static bool CompareWithoutWhitespace(string a, string b)
      {
         var ra = new StringBuilder();
         var rb = new StringBuilder();
         foreach (var c in a)
            if (!char.IsWhiteSpace(c))
               ra.Append(c);
         foreach (var c in b)
            if (!char.IsWhiteSpace(c))
               rb.Append(c);
         return ra.ToString() == rb.ToString();
      }

      /// <summary>
      /// Both conversions must be overridden for a reversible editor; the base versions throw
      /// NotSupportedException.
      /// </summary>
      protected virtual object ConvertXhtmlToSource(string xhtml)
      {
         throw new NotSupportedException();
      }

      protected virtual string ConvertSourceToXhtml(object source)
      {
         throw new NotSupportedException();
      }

      /// <summary>
      /// Skips Select when the editor already has focus.
      /// </summary>
      public void SetFocus()
      {
         if (!uiHtmlEditor.Focused)
            uiHtmlEditor.Select();
      }

      readonly ZoomEditHandler zoomEditHandler;
      /// <summary>
      /// Set after each load (except in Firefox) so the next ContentChanged is treated as
      /// load-caused.
      /// </summary>
      private bool loadCausedContentChange;

      /// <summary>
      /// This overload always raises SourceChanged.
      /// </summary>
      void LoadFromSource(object source, bool restoreSelection, SelectionRestorer selectionRestorer)
      {
         LoadFromSource(source, restoreSelection, selectionRestorer, true);
      }

      /// <summary>
      /// loadedSource is stored at once, but the DOM work goes through Perform and is deferred
      /// until setup. Passing a restorer with restoreSelection false throws before anything
      /// changes.
      /// </summary>
      void LoadFromSource(object source, bool restoreSelection, SelectionRestorer selectionRestorer, bool emitSourceChangedEvent)
      {
         if (!restoreSelection && selectionRestorer != null)
            throw new ArgumentException("inconsistent restoreSelection + selectionRestorer");

         loadedSource = source;
         Perform(delegate
         {
            // Stopping the timer drops any pending reformat, since the loaded content replaces
            // those edits.
            uiReformatTimer.Enabled = false;
            if (uiHtmlEditor.HtmlDocument2 == null || uiHtmlEditor.HtmlDocument2.GetBody() == null) 
               return;

            string xhtml = ConvertSourceToXhtml(source);

            if (traceSwitch.Enabled)
            {
               Trace.TraceInformation("LoadFromSource() - 1)Source:{0}\r\n2)XHTMLBody:{1}", source, xhtml);
            }

            // Following change is necessary since Webkit for Linux does not ignore whitespace.  That means that the line-breaks that are inserted in the middle
            // of the HTML that was generated by XHtmlGenerator must be removed first.  This has no side-effects for Windows.
            xhtml = xhtml.Replace("\r", "").Replace("\n", "");

            // The restorer is created before the body is replaced, so it reflects the selection as
            // it was before loading.
            var sel = selectionRestorer;
            if (restoreSelection && sel == null)
            {
               try
               {
                  sel = CreateSelectionRestorer();
               }
               catch (InvalidCastException)
               {
                  throw;
               }
            }
            // Needed in order to maintain data cell text styling after focus hit.
            if (uiHtmlEditor.HtmlDocument2.GetSelection() != null)
            {
               IHTMLTxtRange txtSel = uiHtmlEditor.HtmlDocument2.GetSelection().createRange() as IHTMLTxtRange;
               // Was not always a valid cast during drag and drop in Gecko v1.8 browsers causing a show-stopping exception
               if (txtSel != null)
               {
                  // Only the nearest enclosing table is used; the selection is moved out to just
                  // before it.
                  for (var elem = txtSel.parentElement(); elem != null; elem = elem.parentElement)
                  {
                     if (elem.tagName.ToLowerInvariant() == "table")
                     {
                        var range = txtSel.duplicate();
                        range.moveToElementText(elem);
                        range.collapse(true);
                        range.move("character", -4); // move by -4 chars to be arranged right before the table
                        range.select();
                        break;
                     }
                  }
               }
            }

            HtmlEditor.BeginUpdateSelection();
            uiHtmlEditor.HtmlDocument2.GetBody().innerHTML = xhtml;
            // Disable table resizing adorners, etc.
            uiHtmlEditor.DisableTableResize();
            if (restoreSelection)
            {
               sel.Restore(uiHtmlEditor);
               if (uiHtmlEditor.HtmlDocument2 == null || uiHtmlEditor.HtmlDocument2.GetBody() == null)
                  return; // no active/selections if document is now gone.
            }

            HtmlEditor.EndUpdateSelection();
            // Read back from the DOM rather than taken from xhtml, so the ContentChanged
            // comparison uses the browser's own serialization.
            unchangedHtml = uiHtmlEditor.HtmlDocument2.GetBody().innerHTML;
            if (emitSourceChangedEvent && sourceChanged != null)
            {
               sourceChanged(this, new SourceChangedEventArgs(source));
            }
            // HtmlLoaded fires on every completed load. Except in Firefox per utils.IsFirefox,
            // loadCausedContentChange is then set, so the next ContentChanged raises ContentLoaded
            // instead of ContentEdited and schedules no reformat.
            if (htmlLoaded != null)
            {
            htmlLoaded(this, EventArgs.Empty);
            }
            // THIS IS NEEDED FOR MONO, PROBABLY DUE TO FOCUS PROBLEM. Content edited events are not raised in mono when exactly compiled.
            if (!utils.IsFirefox(HtmlEditor))
               loadCausedContentChange = true;

         });
      }

      /// <summary>
      /// Deferred through Perform. The invariant culture writes 1.5 as "1.5" rather than "1,5"
      /// under comma-decimal cultures.
      /// </summary>
      protected virtual void ApplyZoom()
      {
         Perform(delegate
         {
            uiHtmlEditor.HtmlDocument2.GetBody().style.SetAttribute("zoom", zoom.ToString(CultureInfo.InvariantCulture), 0);
         });
      }

      /// <summary>
      /// Subclasses may supply a different restorer; Undo, Redo and HtmlEvent all obtain carets
      /// through this method.
      /// </summary>
      protected virtual SelectionRestorer CreateSelectionRestorer()
      {
         return new TextSelectionRestorer(uiHtmlEditor);
      }

      /// <summary>
      /// Reads the embedded resource on every access. The Type overload prefixes the name with
      /// FormattedEditorControl's namespace.
      /// </summary>
      public static string EditorBaseHtml
   {
      get
      {
            return new StreamReader(Assembly.GetExecutingAssembly().
                GetManifestResourceStream(typeof(FormattedEditorControl), "EditorBase.html")).ReadToEnd();
      }
   }

      /// <summary>
      /// Clearing setupComplete makes later timer ticks return early and later Perform calls queue
      /// instead of touching the DOM.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            setupComplete = false;
            contextMenuEditHandler.Dispose();
         }
         if (disposing && (components != null))
         {
            components.Dispose();
      }
         base.Dispose(disposing);
      }

      #region Component Designer generated code

      /// <summary> 
      /// Required designer variable.
      /// </summary>
      private global::System.ComponentModel.IContainer components = null;

      private quavitra.HtmlEditorAdaptor uiHtmlEditor;
      /// <summary>
      /// Text captured at the menu click, kept across retry ticks.
      /// </summary>
      private string copySourceText;
      /// <summary>
      /// Attempts left before the failure message is shown.
      /// </summary>
      private int copySourceCount;

      /// <summary> 
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         this.uiHtmlEditor = new quavitra.HtmlEditorAdaptor();
         this.SuspendLayout();
         // 
         // uiHtmlEditor
         // 
         this.uiHtmlEditor.DefaultComposeSettings.BackColor = System.Drawing.Color.White;
         this.uiHtmlEditor.DefaultComposeSettings.DefaultFont = new System.Drawing.Font("Arial", 10F);
         this.uiHtmlEditor.DefaultComposeSettings.Enabled = false;
         this.uiHtmlEditor.DefaultComposeSettings.ForeColor = System.Drawing.Color.Black;
         this.uiHtmlEditor.DefaultPreamble = quavitra.EncodingType.UTF16;
         this.uiHtmlEditor.Dock = System.Windows.Forms.DockStyle.Fill;
         this.uiHtmlEditor.DocumentEncoding = quavitra.EncodingType.UTF8;
         this.uiHtmlEditor.Location = new System.Drawing.Point(0, 0);
         this.uiHtmlEditor.Margin = new System.Windows.Forms.Padding(2);
         this.uiHtmlEditor.Name = "uiHtmlEditor";
         this.uiHtmlEditor.SelectionAlignment = System.Windows.Forms.HorizontalAlignment.Left;
         this.uiHtmlEditor.SelectionBackColor = System.Drawing.Color.Empty;
         this.uiHtmlEditor.SelectionBullets = false;
         this.uiHtmlEditor.SelectionFont = null;
         this.uiHtmlEditor.SelectionForeColor = System.Drawing.Color.Empty;
         this.uiHtmlEditor.SelectionNumbering = false;
         this.uiHtmlEditor.Size = new System.Drawing.Size(314, 258);
         this.uiHtmlEditor.TabIndex = 1;
         this.uiHtmlEditor.Text = "htmlEditor1";
         // 
         // FormattedEditorControl
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Controls.Add(this.uiHtmlEditor);
         this.Margin = new System.Windows.Forms.Padding(2);
         this.Name = "FormattedEditorControl";
         this.Size = new System.Drawing.Size(314, 258);
         this.ResumeLayout(false);

      }

      #endregion
   }
}
