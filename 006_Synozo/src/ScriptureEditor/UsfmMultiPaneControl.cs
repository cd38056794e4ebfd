using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Synozo.FormattedEditor;
using Synozo.ProjectComments;
using Synozo.ScriptureEditor.CallerHighlighting;
using Synozo.ScriptureEditor.EditHandlers;
using LinkClickedEventArgs = Synozo.ScriptureEditor.EditHandlers.LinkClickedEventArgs;

namespace Synozo.ScriptureEditor
{
    /// <summary>
    /// Hosts one main pane (index 0 in panes and paneViews) plus one pane per secondary view.
    /// Secondary pane i in uiMultipaneControl is panes[i + 1], so collapsed-state and size indexes
    /// are always one less than the pane index.
    /// </summary>
    public class UsfmMultiPaneControl : UserControl, UsfmPane, LoadableUsfmEditor, PaneExpander
    {
        private ScrText scrText;
        private ScriptureView mainView;
        private readonly List<ScriptureView> paneViews = new List<ScriptureView>();
        private VerseRef baseVerseRef;
        private UsfmPaneSynchronizer paneSynchronizer;
        private CallerHighlightSynchronizer callerHighlightSynchronizer;
        private readonly List<UsfmSinglePaneControl> panes = new List<UsfmSinglePaneControl>();
        private readonly List<AnnotationSource> annotationSources = new List<AnnotationSource>();
        private bool editable;
        private bool useMarkerPopup = true;
        private bool keyboardZoomEnabled = true;
        private bool enableDragAndDrop = true;

        private System.ComponentModel.IContainer components;
        private CollapsibleMultipaneControl uiMultipaneControl;
        private System.Windows.Forms.Timer uiSynchronizeTimer;

        public UsfmMultiPaneControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setup may be called again. Each call tears down the previous panes and synchronizers
        /// first and then builds new ones for the given view.
        /// </summary>
        public void Setup(ScrText scrText, ScriptureView view)
        {
            // Get our last user view collapsed status to speed up subsequent logic
            bool[] lastUserViewCollapsedStatus = SecondaryViewCollapsed;
            // Saves the collapsed states before DisposePanes clears them. They are dropped when
            // the secondary view count changed, so old states are never mapped onto a different
            // set of views.
            if (view.Settings.SecondaryViews == null ||
                   lastUserViewCollapsedStatus.Length != view.Settings.SecondaryViews.Length)
                lastUserViewCollapsedStatus = null;

            // Terminate and properly dispose of any existing height measurements
            DisposePanes();

            this.scrText = scrText;
            this.mainView = view;

            // Create the panes in the UsfmMultiPaneControl. Use our last user view
            // collapsed status so as to not affect the settings.
            CreatePanes(lastUserViewCollapsedStatus);

            // Built only after CreatePanes, so the synchronizer receives the full pane array.
            paneSynchronizer = new UsfmPaneSynchronizer(panes.ToArray(), this, 0);
            paneSynchronizer.FocusNotify += (s, e) => FocusNotify(s, e);
            paneSynchronizer.ReferenceChanged += (s, e) => ReferenceChanged(s, e);
            paneSynchronizer.SelectionChanged += (s, e) => SelectionChanged(s, e);
            paneSynchronizer.UsfmChanged += (s, e) => UsfmChanged(s, e);
            // Every 4000 ms the timer calls SynchronizePanes. It is turned on only once
            // paneSynchronizer exists.
            uiSynchronizeTimer.Enabled = true;

            callerHighlightSynchronizer =
                new CallerHighlightSynchronizer(panes.Cast<CallerHighlightSynchronizable>());

        }

        #region Event Handling

        /// <summary>
        /// Raised when the user, via the GUI, changes the selection within the edit control,
        /// and the UI needs to be updated. Note that this event is not raised when the selection
        /// is changed through programmatic means. This event can be used by consumers that need
        /// to keep track of what chapter/verse the user has selected/scrolled to within the editor.
        /// </summary>
        public event EventHandler<ScriptureSelectionGotoEventArgs> ScriptureSelectionGoto = delegate { };

        /// <summary>
        /// Raised when the editor needs to create the context menu for the editor control. By
        /// default, this control will currently create a context menu that contains cut, copy, and
        /// paste options. Event handlers for this event can provide additional context menu
        /// items and/or replace the built-in context menu entirely.
        /// </summary>
        public event EventHandler<CreateContextMenuEventArgs> CreateContextMenu = delegate { };

        /// <summary>
        /// Raised when an edit is started/completed to indicate that the editable status of the control
        /// has changed. Implementing subscribers can test the <see cref="Editable"/> property
        /// for the current state.
        /// </summary>
        public event EventHandler EditableChanged = delegate { };

        /// <summary>
        /// Raised whenever the selection has been changed. This can occur in various circumstances.
        /// For example, after an <see cref="LoadUsfm"/> operation, or due to programmatic changes
        /// to the selection. The selection can also be changed by the user.
        /// </summary>
        public event EventHandler SelectionChanged = delegate { };

        /// <summary>
        /// Raised whenever the content of the control changes.
        /// </summary>
        public event EventHandler UsfmChanged = delegate { };

        /// <summary>
        /// This event is raised whenever a link has been 'clicked' within the currently active control.
        /// </summary>
        public event EventHandler<LinkClickedEventArgs> LinkClicked = delegate { };
        #endregion

        #region UsfmPane/scHTMLEditor facade methods and fields

        public UsfmSinglePaneControl ActivePaneControl
        {
            // ActivePane is an index into panes, so this needs Setup to have run.
            get { return panes[paneSynchronizer.ActivePane]; }
        }

        public void AddAnnotationSource(AnnotationSource annotationSource)
        {
            annotationSources.Add(annotationSource);
            // Each add subscribes again. Adding the same source twice gives two refreshes per
            // change until it is removed twice.
            annotationSource.AnnotationsChanged += annotationSource_AnnotationsChanged;
        }

        public void InsertAnnotationSource(AnnotationSource annotationSource, int index)
        {
            annotationSources.Insert(index, annotationSource);
            annotationSource.AnnotationsChanged += annotationSource_AnnotationsChanged;
        }

        public void RemoveAnnotationSource(AnnotationSource annotationSource)
        {
            annotationSources.Remove(annotationSource);
            annotationSource.AnnotationsChanged -= annotationSource_AnnotationsChanged;
        }

        void annotationSource_AnnotationsChanged(object sender, AnnotationsChangedEventArgs e)
        {
            if (scrText == null)
                return;
            // Ignores changes that belong to another project unless that project's annotations are
            // shown for this one. A null ScrTextName always refreshes.
            if (e.ScrTextName != null && e.ScrTextName != scrText.Name
                && !ConsultantNotesAnnotationSource.AreAnnotationsDisplayedFor(scrText.Name, e.ScrTextName))
                return;

            RefreshAnnotations();
        }

        public void RefreshAnnotations()
        {
            // Iterates over a copy, so the loop is not invalidated if panes changes during a
            // reformat.
            foreach (UsfmSinglePaneControl uspc in panes.ToList())
            {
                uspc.ReformatNow();
            }
        }

        private void DisposePanes()
        {
            // Stops the timer before the synchronizers are disposed and nulled. The tick handler
            // also checks paneSynchronizer for null.
            uiSynchronizeTimer.Enabled = false;
            if (callerHighlightSynchronizer != null)
                callerHighlightSynchronizer.Dispose();
            callerHighlightSynchronizer = null;
            if (paneSynchronizer != null)
                paneSynchronizer.Dispose();
            paneSynchronizer = null;

            paneViews.Clear();
            panes.Clear();

            uiMultipaneControl.DisposePanes();
        }

        void CreatePanes(bool[] lastUserViewCollapsedStatus)
        {
            UsfmSinglePaneControl uspc = new UsfmSinglePaneControl();
            uiMultipaneControl.SetMainPane(uspc);
            panes.Add(uspc);
            paneViews.Add(mainView);

            if (mainView.Settings.SecondaryViews != null)
            {
                foreach (var view in mainView.Settings.SecondaryViews)
                {
                    ScriptureView sView = mainView.ViewSource.GetViewByName(view.Name);

                    UsfmSinglePaneControl suspc = new UsfmSinglePaneControl();
                    uiMultipaneControl.AddSecondaryPane(suspc, view.Orientation == SecondaryViewSetting.Orientations.Vertical);
                    panes.Add(suspc);
                    paneViews.Add(sView);
                }

                for (int i = 0; i < mainView.Settings.SecondaryViews.Length; ++i)
                {
                    // The user's last collapsed state wins over the saved view setting whenever
                    // one exists for that index.
                    if (lastUserViewCollapsedStatus != null && i < lastUserViewCollapsedStatus.Length)
                        uiMultipaneControl.SetCollapsedState(i, lastUserViewCollapsedStatus[i]);
                    else
                        uiMultipaneControl.SetCollapsedState(i, mainView.Settings.SecondaryViews[i].Collapsed);
                }
            }

            foreach (var paneControl in panes)
            {
                // These forward each pane's events to the host with the pane as sender. Any pane
                // can raise them, not just the active one.
                paneControl.ScriptureSelectionGoto += (s, e) => ScriptureSelectionGoto(s, e);
                paneControl.CreateContextMenu += (o, args) => CreateContextMenu(o, args);
                paneControl.SetupStarted += paneControl_SetupStarted;
                paneControl.LinkClicked += (s, e) => LinkClicked(s, e);
                paneControl.KeyboardZoomEnabled = keyboardZoomEnabled;
                paneControl.EnableDragAndDrop = enableDragAndDrop;
            }
        }

        private void paneControl_SetupStarted(object sender, EventArgs e)
        {
            int index = panes.IndexOf(sender as UsfmSinglePaneControl);
            // Pane index 0 is the main pane and has no collapsed state. A collapsed secondary pane
            // is expanded while it sets up, then collapsed again once its own Perform runs the
            // queued action.
            if (index > 0 && uiMultipaneControl.GetCollapsedState(index - 1))
            {
                uiMultipaneControl.SetCollapsedState(index - 1, false);
                panes[index].Perform(() => uiMultipaneControl.SetCollapsedState(index - 1, true));
            }
            // Reapplies the current editable flag to a pane whose setup has just started.
            panes[index].Editable = editable;
        }

        /// <summary>
        /// Repeats the provided function until all the panes have registered
        /// as having a valid HTML DOM document.
        /// </summary>
        public void Perform(ThreadStart func)
        {
            // add 'retry' action that will test if our underlying HTML controls have been fully initialized and then call func()
            ThreadStart action = () =>
                                     {
                                         // Skips func rather than running it against a pane whose
                                         // HTML document is not there yet.
                                         if (panes.Any(paneControl => paneControl.HtmlEditor.HtmlDocument2 == null))
                                             return;

                                         func();
                                     };

            // lace actions into one another, each of which queues up a 'retry' if pane not initialized yet
            foreach (var paneControl in panes)
            {
                // actionCopy is required because action is reassigned below. A lambda that
                // captured action itself would call the final chain and recurse forever.
                var paneControlCopy = paneControl;
                var actionCopy = action;
                // Nests one pane Perform per pane, so func is reached only after every pane's
                // Perform has let its inner action through. The innermost check still skips func
                // if any pane has no HtmlDocument2. With no panes, action runs at once and func is
                // called directly.
                action = () => paneControlCopy.Perform(actionCopy);
            }

            // start
            action();
        }

        [System.ComponentModel.Browsable(false)]
        public VerseRef Reference
        {
            // Null before Setup has created paneSynchronizer.
            get { return paneSynchronizer == null ? null : paneSynchronizer.Reference; }
            set { paneSynchronizer.Reference = value; }
        }

        public event EventHandler ReferenceChanged = delegate { };

        [System.ComponentModel.Browsable(false)]
        public string Usfm
        {
            get { return paneSynchronizer.Usfm; }
            set
            {
                paneSynchronizer.Usfm = value;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public ScriptureSelection Selection
        {
            get { return paneSynchronizer == null ? null : paneSynchronizer.Selection; }
        }

        /// <summary>
        /// Sets the selection to the provided verseRef, offset and length.
        /// </summary>
        /// <param name="verseRef">The verseRef to select.</param>
        /// <param name="offset">The offset within the content of the selected verseRef to begin the selection.</param>
        /// <param name="length">The number of characters to select.</param>
        /// <returns><c>true</c> if the selection was changed.</returns>
        public bool SetSelection(VerseRef verseRef, int offset, int length)
        {
            return paneSynchronizer.SetSelection(verseRef, offset, length);
        }

        public void SetFocus()
        {
            panes[paneSynchronizer.ActivePane].SetFocus();
        }

        public ScrText ScriptureText
        {
            get { return scrText; }
        }

        public VerseRef BaseReference
        {
            get { return baseVerseRef; }
        }

        public EditOps EditOps
        {
            get { return ActivePaneControl; }
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.ReadOnly(true)]
        public bool[] SecondaryViewCollapsed
        {
            get
            {
                // One entry per secondary pane, in pane order. With two secondary panes, [true,
                // false] means the first is collapsed.
                return Enumerable.Range(0, (uiMultipaneControl.SecondaryPaneCount)).Select(i => uiMultipaneControl.GetCollapsedState(i)).ToArray();
            }
            set
            {
                // Null or short arrays are ignored, and extra entries are unused. The states are
                // applied only once all panes have documents. Reference is then reassigned so the
                // panes re-sync after the layout change.
                if (value == null || value.Length < uiMultipaneControl.SecondaryPaneCount)
                    return;

                Perform(() =>
                            { for (int i = 0; i < uiMultipaneControl.SecondaryPaneCount; ++i) uiMultipaneControl.SetCollapsedState(i, value[i]); if (Reference != null) paneSynchronizer.Reference = Reference; });
            }
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.ReadOnly(true)]
        public int[] SecondaryViewSizes
        {
            get
            {
                return Enumerable.Range(0, (uiMultipaneControl.SecondaryPaneCount)).Select(i => uiMultipaneControl.GetSecondaryPaneSize(i)).ToArray();
            }
            set
            {
                // Null or short arrays are ignored, and extra entries are unused.
                if (value == null || value.Length < uiMultipaneControl.SecondaryPaneCount)
                    return;

                for (int i = 0; i < uiMultipaneControl.SecondaryPaneCount; ++i)
                    uiMultipaneControl.SetSecondaryPaneSize(i, value[i]);
            }
        }

        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Browsable(false)]
        public double[] SecondaryViewZooms
        {
            get
            {
                // Zooms of secondary panes only. With three panes this returns panes[1].Zoom and
                // panes[2].Zoom. value[i - 1] in the setter maps back the same way.
                return Enumerable.Range(1, panes.Count - 1).Select(i => panes[i].Zoom).ToArray();
            }
            set
            {
                if (value == null || value.Length < panes.Count - 1)
                    return;

                for (int i = 1; i < panes.Count; ++i)
                    panes[i].Zoom = value[i - 1];
            }
        }

        public double DefaultHorizontalSplitterRatio
        {
            get { return uiMultipaneControl.DefaultHorizontalSplitterRatio; }
            set { uiMultipaneControl.DefaultHorizontalSplitterRatio = value; }
        }

        public double DefaultVerticalSplitterRatio
        {
            get { return uiMultipaneControl.DefaultVerticalSplitterRatio; }
            set { uiMultipaneControl.DefaultVerticalSplitterRatio = value; }
        }

        /// <summary>
        /// Reports 1.0 when there are no panes. Otherwise this is the main pane's zoom, not the
        /// focused pane's.
        /// </summary>
        public double Zoom { get { return panes == null ? 1.0 : panes.Count > 0 ? panes[0].Zoom : 1.0; } set { panes[0].Zoom = value; } }

        public ScriptureView View { get { return paneViews.Count > 0 ? paneViews[0] : null; } }

        public ScriptureView FocusedPaneView { get { return paneViews[paneSynchronizer.ActivePane]; } }

        public double FocusedPaneZoom { get { return panes[paneSynchronizer.ActivePane].Zoom; } set { panes[paneSynchronizer.ActivePane].Zoom = value; } }

        public SelectionStyleTags SelectionStyleTags { get { return ActivePaneControl.SelectionStyleTags; } }

        public bool UseMarkerPopup
        {
            get { return useMarkerPopup; }
            set { useMarkerPopup = value; foreach (var paneControl in panes) paneControl.UseMarkerPopup = value; }
        }

        public bool KeyboardZoomEnabled
        {
            get { return keyboardZoomEnabled; }
            set { keyboardZoomEnabled = value; foreach (var paneControl in panes) paneControl.KeyboardZoomEnabled = value; }
        }

        public bool EnableDragAndDrop
        {
            get { return enableDragAndDrop; }
            set { enableDragAndDrop = value; foreach (var paneControl in panes) paneControl.EnableDragAndDrop = value; }
        }

        /// <summary>
        /// Gets or sets whether this control should allow editing to occur.
        /// </summary>
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Browsable(false)]
        public bool Editable
        {
            get { return editable; }
            set
            {
                // The flag is stored first so panes that start setup later pick up the same value.
                editable = value;
                foreach (var paneControl in panes)
                    paneControl.Editable = editable;
                EditableChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler<FocusNotifyEventArgs> FocusNotify = delegate { };

        public void LoadUsfm(VerseRef baseVerseRef, string usfm)
        {
            this.baseVerseRef = baseVerseRef;
            // can't edit after load since the load is asynchronous
            Editable = false;

            for(int paneIndex = 0; paneIndex < panes.Count; paneIndex++)
            {
                // Each pane gets its own converter, because each pane renders through its own
                // view. All converters share the same annotationSources list.
                var paneViewConverter = new ViewUsfmXhtmlConverter(paneViews[paneIndex], scrText, baseVerseRef.BookNum, annotationSources);
                panes[paneIndex].LoadUsfm(scrText, paneViews[paneIndex], paneViewConverter, paneViewConverter.ScrStylesheet, baseVerseRef, usfm);
                // a pane's marker list handler exists once it has loaded
                panes[paneIndex].UseMarkerPopup = useMarkerPopup;
            }
            // Editable is still false here. Panes become editable only through a later Editable
            // assignment or when a pane's setup reapplies the flag.
            EditableChanged(this, EventArgs.Empty);
        }
        #endregion

        #region PaneExpander Members

        public bool IsPaneExpanded(int index)
        {
            return (!uiMultipaneControl.GetCollapsedState(index));
        }

        public void ExpandPane(int index)
        {
            uiMultipaneControl.SetCollapsedState(index, false);
            // Raised on every call, even when the pane was already expanded.
            PaneExpanded(this, EventArgs.Empty);
        }

        public event EventHandler PaneExpanded = delegate { };

        #endregion

        #region Event handlers

        private void uiSynchronizeTimer_Tick(object sender, EventArgs e)
        {
            if (paneSynchronizer != null)
                paneSynchronizer.SynchronizePanes();
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            // components owns uiSynchronizeTimer, so disposing it also stops the timer.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.uiMultipaneControl = new CollapsibleMultipaneControl();
            this.uiSynchronizeTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // uiMultipaneControl
            // 
            this.uiMultipaneControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uiMultipaneControl.Location = new System.Drawing.Point(0, 0);
            this.uiMultipaneControl.Name = "uiMultipaneControl";
            this.uiMultipaneControl.Size = new System.Drawing.Size(269, 267);
            this.uiMultipaneControl.TabIndex = 0;
            // 
            // uiSynchronizeTimer
            // 
            this.uiSynchronizeTimer.Interval = 4000;
            this.uiSynchronizeTimer.Tick += new System.EventHandler(this.uiSynchronizeTimer_Tick);
            // 
            // UsfmMultiPaneControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uiMultipaneControl);
            this.Name = "UsfmMultiPaneControl";
            this.Size = new System.Drawing.Size(269, 267);
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// Event data for (UI) focus notification events which
    /// communicate a request for the underlying scHTMLEditor.Document.designMode
    /// to be set to "on"
    /// </summary>
    public class FocusNotifyEventArgs : EventArgs
    {
        /// <summary>
        /// True when focus comes from editing activity.
        /// </summary>
        public readonly bool IsEditActivity;

        public FocusNotifyEventArgs(bool isEditActivity)
        {
            IsEditActivity = isEditActivity;
        }
    }
}
