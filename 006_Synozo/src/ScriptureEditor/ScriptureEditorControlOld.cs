#define TRACE

using NetLoc;
using Synozo;
using Synozo.ScriptureEditor;
using Synozo.ScriptureEditor.CallerHighlighting;
using Synozo.ScriptureEditor.EditHandlers;
using Synozo.FormattedEditor;
using Synozo.SafeMode;
using Synozo.Properties;
using Adaptor;
using quavitra;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Utilities;
using Utilities.Progress;
using Trace = System.Diagnostics.Trace;
using SetSourceProperties = Synozo.FormattedEditor.FormattedEditorControl.SetSourceProperties;

namespace Synozo.ScriptureEditor
{
	public class ScriptureEditorControlOld : UserControl, UsfmPane, EditHandlerContext, UsfmSelectable, RightClickMenuItemContext, CallerHighlightSynchronizable, EditOps
	{
		public delegate ViewUsfmXhtmlConverter ViewUsfmXhtmlConverterFactory(ScriptureView view, ScrText scrText, int bookNum, IEnumerable<AnnotationSource> annotationSources);

		private ScrText scrText;
        private IGetText iGetText;
		private IPutText iPutText;
		private ScriptureView view;
		private VerseRef loadedRef;
		private VerseRef currentRef;
		private int styleSheetBookNum;
		private bool byChapter;
		private string loadedUsfm;
		private ViewUsfmXhtmlConverter usfmXhtmlConverter;
		private ITextLock textLock;
		private bool obtainingTextLock;
		private bool useMarkerPopup = true;
        private bool autoSaveChanges;
		private List<IScriptureEditorRightClickMenuItem> rightClickMenuItems = new List<IScriptureEditorRightClickMenuItem>();
		private List<ScriptureEditorControlOld> secondaryViewControls = new List<ScriptureEditorControlOld>();
		private List<SplitContainer> splitContainers = new List<SplitContainer>();
		private int internalReferenceChanging;
		private int internalSourceChanging;
        private bool isSecondaryControl;
        private DragDropEnabler dragDropEnabler;

		private List<AnnotationSource> annotationSources = new List<AnnotationSource>();
		private AnnotationClickEditHandler annotationClickEditHandler;
		private AnnotationToolTipEditHandler annotationToolTipEditHandler;
		private MarkerDropdownEditHandler markerDropdownEditHandler;
		private List<EditHandler> extraEditHandlers;
        private ScriptureEditorControlOld focusedScriptureEditorControl;
		private double defaultVerticalRatio = .25;
		private double defaultHorizontalRatio = .25;
        private ViewUsfmXhtmlConverterFactory viewUsfmXhtmlConverterFactory = DefaultViewUsfmXhtmlConverterFactory;
        private CallerHighlighter callerHighlighter;
        private CallerHighlightSynchronizer callerHighlightSynchronizer;
		private string copySourceText;
		private int copySourceCount;
		private System.Windows.Forms.Timer copySourceTimer;
		private bool inPromptAndSave;

		// Occurs when the Ctrl key is down and an item in one of the editors is clicked on
		public event EventHandler<LinkClickedEventArgs> LinkClicked;
		public event EventHandler TextPresentChanged;
		public event EventHandler EditableChanged;
		public event EventHandler ReferenceChanged;
		public event EventHandler SelectionChanged;
        public event EventHandler<FocusNotifyEventArgs> FocusNotify = delegate { };
        public event EventHandler UsfmChanged;

		public ScriptureEditorControlOld()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			Localizer.Ctrl(this);

			uiUsfmEditorControl.ContextMenuEditHandler.CreateContextMenu += ContextMenuEditHandler_CreateContextMenu;

			copySourceTimer = new Timer();


            HtmlUtilities.PreventControlSelection(uiUsfmEditorControl.HtmlEditor);

			uiUsfmEditorControl.HtmlEditor.HtmlEvent += HtmlEditor_HtmlEvent;

			ReferenceChanged += ScriptureEditorControl_ReferenceChanged;
            uiUsfmEditorControl.SourceChanged += uiUsfmEditorControl_SourceChanged;
            uiUsfmEditorControl.BeforeReadOnlyEnforced += uiUsfmEditorControl_BeforeReadOnlyEnforced;

			uiUsfmEditorControl.ContextMenuEditHandler.CreateContextMenu += (a, b) => CreateContextMenu(this, b);

            focusedScriptureEditorControl = this;

            callerHighlighter = new CallerHighlighter(EditorControl.HtmlEditor);
            EditorControl.AfterReformat += (s,e) => callerHighlighter.ReapplyHighlight();

            dragDropEnabler = new DragDropEnabler(uiUsfmEditorControl.HtmlEditor);
		}

		/// <summary>
		/// As the user drags the splitter between the control and an editor,
		/// the control saves the relative heights to be applied when creating the next editor.
		/// </summary>
		public double DefaultVerticalSplitterRatio
		{
			get
			{
				foreach (SplitContainer splitContainer in splitContainers)
				{
					if (splitContainer.Orientation == Orientation.Vertical)
						return (double)splitContainer.Panel2.Width / splitContainer.Width;
				}
				return defaultVerticalRatio;
			}
			set
			{
				defaultVerticalRatio = value;
			}
		}

		/// <summary>
		/// As the user drags the splitter between the control and an editor,
		/// the control saves the relative heights to be applied when creating the next editor.
		/// </summary>
		public double DefaultHorizontalSplitterRatio
		{
			get
			{
				foreach (SplitContainer splitContainer in splitContainers)
				{
					if (splitContainer.Orientation == Orientation.Horizontal)
						return (double)splitContainer.Panel2.Height / splitContainer.Height;
				}
				return defaultHorizontalRatio;
			}
			set
			{
				defaultHorizontalRatio = value;
			}
		}

		// Occurs when creating the context menu that is displayed on right-click.
		public event EventHandler<CreateContextMenuEventArgs> CreateContextMenu = delegate { };

		public int GetSecondaryViewIndex(string viewName)
		{
			if (SecondaryViewControls == null || SecondaryViewControls.Count == 0)
				return -1;
			var ix = 0;
			foreach (ScriptureEditorControlOld sec in SecondaryViewControls)
			{
				if (sec.View.Name.Equals(viewName))
					return ix;
				ix++;
			}
			return -1;
		}

	    public void UseAlternateConverter(ViewUsfmXhtmlConverterFactory alternateViewUsfmXhtmlConverterFactory)
	    {
	        viewUsfmXhtmlConverterFactory = alternateViewUsfmXhtmlConverterFactory;
	    }
        
		private static ViewUsfmXhtmlConverter DefaultViewUsfmXhtmlConverterFactory(ScriptureView view, ScrText scrText, int bookNum, IEnumerable<AnnotationSource> annotationSources)
		{
			return new ViewUsfmXhtmlConverter(view, scrText, bookNum, annotationSources);
		}

		public void AddRightClickMenuItem(IScriptureEditorRightClickMenuItem rightClickMenuItem)
		{
			rightClickMenuItems.Add(rightClickMenuItem);
			foreach (var scriptureEditorControl in SecondaryViewControls)
			{
				scriptureEditorControl.AddRightClickMenuItem(rightClickMenuItem);
			}
		}

		public void RemoveRightClickMenuItem(Type t)
		{
			rightClickMenuItems.RemoveAll((m) => m.GetType() == t);
			foreach (var scriptureEditorControl in SecondaryViewControls)
			{
				scriptureEditorControl.RemoveRightClickMenuItem(t);
			}
		}

		public void AddAnnotationSource(AnnotationSource annotationSource)
		{
			InsertAnnotationSource(annotationSource, annotationSources.Count);
		}

		public void InsertAnnotationSource(AnnotationSource annotationSource, int index)
		{
			// Duplicate sources are ignored. The same index is used in every secondary pane, so
			// the order stays the same in each.
			if (annotationSources.Contains(annotationSource))
				return;
			annotationSources.Insert(index, annotationSource);
			annotationSource.AnnotationsChanged += annotationSource_AnnotationsChanged;
			foreach (var scriptureEditorControl in SecondaryViewControls)
			{
				scriptureEditorControl.InsertAnnotationSource(annotationSource, index);
			}
		}

		public void RemoveAnnotationSource(AnnotationSource annotationSource)
		{
			annotationSources.Remove(annotationSource);
			foreach (var scriptureEditorControl in SecondaryViewControls)
			{
				scriptureEditorControl.RemoveAnnotationSource(annotationSource);
			}
		}

		public void ReformatSoon()
		{
			uiUsfmEditorControl.ReformatLater(100);
		}

		public void ReformatNow()
		{
			uiUsfmEditorControl.Reformat();
		}

		public EditableState EditableStatus
		{
			get
			{
				// The checks run in this order, so the most basic reason is the one reported. A
				// project that is not editable wins over a view without a reverse transform, which
				// wins over a missing lock.
				if (scrText != null && !scrText.Editable)
					return EditableState.ProjectNotEditable;
				if (iPutText == null || view.XsltReverse == null || string.IsNullOrEmpty(loadedUsfm))
					return EditableState.ViewNotEditable;
				if (textLock == null || !textLock.Writable)
					return EditableState.UserCantEdit;
			    return EditableState.Editable;
			}
		}

		[DefaultValue(true)]
		public bool KeyboardZoomEnabled
		{
			get
			{
				return uiUsfmEditorControl.KeyboardZoomEnabled;
			}
			set
			{
				uiUsfmEditorControl.KeyboardZoomEnabled = value;
				foreach (ScriptureEditorControlOld sec in secondaryViewControls)
					sec.EditorControl.KeyboardZoomEnabled = value;
			}
		}

        /// <summary>
        /// Gets the secondary view control that currently has focus or the main view control if there is
        /// no secondary view control or none of the secondary view controls has focus
        /// </summary>
	    public ScriptureEditorControlOld FocusedScriptureEditorControl
	    {
	        // The focus field may still name a pane that has been removed by a rebuild. In that
	        // case the main control is returned.
	        get { return secondaryViewControls.Contains(focusedScriptureEditorControl) ? focusedScriptureEditorControl : this; }
	    }

		public UsfmEditorControl EditorControl
		{
			get
			{
				return uiUsfmEditorControl;
			}
		}

		public bool ByChapter
		{
			get
			{
				return byChapter;
			}
		}

		public bool AutoSaveChanges
		{
			get { return autoSaveChanges; }
			set { autoSaveChanges = value; }
		}

		public bool UseMarkerPopup
		{
			get { return useMarkerPopup; }
			set
			{
				useMarkerPopup = value;
				if (markerDropdownEditHandler != null)
					markerDropdownEditHandler.Enabled = view.Settings.UseMarkerPopup ? useMarkerPopup : false;

				foreach (ScriptureEditorControlOld sec in SecondaryViewControls)
					sec.UseMarkerPopup = value;
			}
		}

		public IGetText CurrentGetText
		{
			get
			{
				return iGetText;
			}
		}

		public ScrText ScriptureText
		{
			get
			{
				return scrText;
			}
		}

        public bool TextPresent
        {
            get
            {
                return loadedUsfm != "";
            }
        }

		[Browsable(false)]
		[ReadOnly(true)]
		public ScriptureView View
		{
			get
			{
				return view;
			}
			set
			{
				// The view is swapped without prompting only when mapping stays the same or the
				// project has no mapping, and both views can write back and neither has secondary
				// views.
				if (view.Settings.DoMapping == value.Settings.DoMapping
					|| (!scrText.HasMapIn && !scrText.HasMapOut)) // Allow fast switching if no mapping involved
				{
					if (view.Settings.PreserveWhitespace == value.Settings.PreserveWhitespace &&
						view.XsltReverse != null && value.XsltReverse != null // Allow fast switching for views w/o reverse transform
						&& value.Settings.SecondaryViews == null && view.Settings.SecondaryViews == null) // Allow fast switching for two-way views and only affects main pane
					{
						var prevUsfm = uiUsfmEditorControl.Usfm;
						// The new view is set up, the loaded baseline is restored silently, and
						// then the unsaved editor text is put back. In this way edits survive the
						// switch and still count as modified.
						SetupText(scrText, styleSheetBookNum, value, byChapter, false, iGetText, iPutText, extraEditHandlers);
						LoadUsfm(loadedUsfm, SetSourceProperties.Silent);
						uiUsfmEditorControl.SetUsfm(prevUsfm, SetSourceProperties.Normal);
						Reference = currentRef;
						return;
					}
				}
				// A full reload may discard edits, so saving is offered first. Declining cancels
				// the switch.
				if (!PromptAndSave())
					return;
				var verseRef = Reference;
				if (verseRef == null)
					verseRef = new VerseRef(styleSheetBookNum, 1, 1,scrText.Versification);
				LoadText(scrText, value, verseRef, byChapter, false, iGetText, iPutText, extraEditHandlers);
			}
		}

		[Browsable(false)]
		[ReadOnly(true)]
		public double Zoom
		{
			get
			{
                return uiUsfmEditorControl.Zoom;
			}
			set
			{
                uiUsfmEditorControl.Zoom = value;
			}
		}

		[Browsable(false)]
		[ReadOnly(true)]
		public double FocusedPaneZoom
		{
			get
			{
                return FocusedScriptureEditorControl.Zoom;
			}
			set
			{
                FocusedScriptureEditorControl.Zoom = value;
			}
		}

		[Browsable(false)]
		[ReadOnly(true)]
		public ScriptureView FocusedPaneView
		{
			get
			{
				return FocusedScriptureEditorControl.View;
			}
		}

		[Browsable(false)]
		public bool Editable
		{
			get
			{
				return uiUsfmEditorControl.Editable;
			}
		}

		[Browsable(false)]
		public bool Modified
		{
			get
			{
				// Nothing has been loaded yet, so there is nothing to save.
				if (loadedUsfm == null)
					return false;
				if (!uiUsfmEditorControl.Editable)
					return false; // If you cannot edit, no call to Save() will be made because that would be
								  // intrusive if your view is not editable anyway.
				if (scrText != null && loadedRef != null && !scrText.BooksPresentSet.IsSelected(loadedRef.BookNum))
					return false; // Here in ScriptureView it is possible, but the NewSynozoPanel will always create old (nonexistent) book files, leading to crashes
				string now = null;
				// The editor text is read on the UI thread, because Modified can be queried from
				// elsewhere.
				ProgressUtils.InvokeOnUIThread(new System.Threading.ThreadStart(() => now = uiUsfmEditorControl.Usfm));
				string usfm = loadedUsfm;
				// Text with markers missing a space counts as modified even when unchanged, so
				// saving reloads it reformatted.
				return !(now == usfm) || ScrText.HasMarkersMissingSpace(now);
			}
		}

		public bool CanUndo
		{
			get
			{
				ObtainTextLock();
				return uiUsfmEditorControl.CanUndo;
			}
		}

		public bool CanRedo
		{
			get
			{
				ObtainTextLock();
				return uiUsfmEditorControl.CanRedo;
			}
		}

		public bool CanCut
		{
			get
			{
				if (!Editable)
					return false;
				return !string.IsNullOrEmpty(SelectedText);
			}
		}

		public bool CanCopy
		{
			get
			{
				return !string.IsNullOrEmpty(SelectedText);
			}
		}

		public bool CanPaste
		{
			get
			{
				try
				{
					// Heavy cut & paste action or bad timing led to an exception.
					return (Editable && Clipboard.ContainsText());
				}
				catch (Exception)
				{
					return false;
				}
			}
		}

		[Browsable(false)]
		[ReadOnly(true)]
		public string SelectedText
		{
			get
			{
				IHTMLTxtRange txtRange = HtmlUtilities.GetSelection(uiUsfmEditorControl.HtmlEditor.HtmlDocument2);
				return txtRange == null ? "" : txtRange.text;
			}
			set
			{
				IHTMLTxtRange txtRange = HtmlUtilities.GetSelection(uiUsfmEditorControl.HtmlEditor.HtmlDocument2);
				if (txtRange == null)
					return;
				txtRange.text = value;
				ReformatSoon();
			}
		}

		public ScrStylesheet ScrStylesheet
		{
			get { return scrText.ScrStylesheet(styleSheetBookNum); }
		}

		public bool EnableDragAndDrop
		{
			get
			{
				return dragDropEnabler.EnableDragAndDrop;
			}
			set
			{
				dragDropEnabler.EnableDragAndDrop = value;
			}
		}

		[ReadOnly(true)]
		[Browsable(false)]
		public int[] SecondaryViewSizes
		{
			get
			{
				return splitContainers.Select(cnt => cnt.Orientation == Orientation.Vertical ?
					cnt.Width - cnt.SplitterDistance : cnt.Height - cnt.SplitterDistance).ToArray();
			}
			set
			{
				// A saved array whose length does not match the current pane layout is ignored.
				if (value == null || value.Length != splitContainers.Count)
					return;
				for (int i = 0; i < value.Length; i++)
				{
					SafeSetSplitterDistance(splitContainers[i], value[i]);
				}
			}
		}

		private void SafeSetSplitterDistance(SplitContainer splitter, int newSplit)
		{
			// SplitterDistance measures from the top or left edge. Callers pass the size of Panel2
			// instead, so it is converted here.
			int height = splitter.Orientation == Orientation.Vertical ? splitter.ClientSize.Width : splitter.ClientSize.Height;

			// splitter distance is distance between fence and top (or left) - not size of bottom (or right)
			int distance = height - newSplit;
			// Ensure that most of the upper pane (that we can't successfully set the splitter distance for)
			// is actually visible.  On the other hand, we don't want the lower pane to completely hide the upper pane.
			if (distance > (height - splitter.Panel2MinSize))
				distance = height - splitter.Panel2MinSize;
			if (distance < splitter.Panel1MinSize)
				distance = splitter.Panel1MinSize;
			// If the distance still violates the panel geometry, just skip it instead of setting it.
			if (distance > height - splitter.Panel2MinSize)
				return;
			try
			{
				splitter.SplitterDistance = distance;
			}
			catch
			{
				Trace.WriteLine(String.Format("Set SecondaryViewHeight:  value: {0}; Height: {1}; ClientSize.Height: {2}; Panel1MinSize: {3}; Panel2MinSize: {4}",
				                              newSplit, splitter.Height, splitter.ClientSize.Height, splitter.Panel1MinSize, splitter.Panel2MinSize));
			}
		}

		[Browsable(false)]
		[ReadOnly(true)]
		public double[] SecondaryViewZooms
		{
			get
			{
				return secondaryViewControls.Select(cnt => cnt.Zoom).ToArray();
			}
			set
			{
				// A saved array whose length does not match the current pane layout is ignored.
				if (value == null || value.Length != secondaryViewControls.Count)
					return;
				for (int i = 0; i < value.Length; i++)
				{
					secondaryViewControls[i].Zoom = value[i];
				}
			}
		}

		[Browsable(false)]
		[ReadOnly(true)]
		public bool[] SecondaryViewCollapsed
		{
			get
			{
				return splitContainers.Select(cnt => cnt.Panel2Collapsed).ToArray();
			}
			set
			{
				// A saved array whose length does not match the current pane layout is ignored.
				if (value == null || value.Length != splitContainers.Count)
					return;
				for (int i = 0; i < value.Length; i++)
				{
					SplitContainer container = splitContainers[i];
					bool collapsed = value[i];
					SecondaryViewControls[i].Perform(() =>
					{
						container.Panel2Collapsed = collapsed;
					});
					// Something like this is needed to get back to the default zoomed view
					if (i < view.Settings.SecondaryViews.Length)
						view.Settings.SecondaryViews[i].Collapsed = collapsed;
				}
				string usfm = EditorControl.Usfm;
				// Text is pushed to the secondary panes again, because an expanded pane may have
				// stale content.
				if (usfm != null)
					SetSecondaryControlSources(EditorControl.Usfm, null, false);
				// Without this, the outer splitter borders appear different colors when the Panel2 is collapsed or expanded.
				EditorControl.HtmlEditor.Control.Focus();
			}
		}

		public List<ScriptureEditorControlOld> SecondaryViewControls
		{
			get
			{
				return secondaryViewControls;
			}
		}

		void ScriptureEditorControl_ReferenceChanged(object sender, EventArgs e)
		{
			// Changes set from code are ignored so that panes do not keep updating one another.
			if (internalReferenceChanging > 0)
				return;
			SetSecondaryControlReferences(focusedScriptureEditorControl, false);
		}

		void secondaryViewControl_ReferenceChanged(object sender, EventArgs e)
		{
			if (internalReferenceChanging > 0)
				return;
			ScriptureEditorControlOld secondaryControl = (ScriptureEditorControlOld)sender;
			// Only the focused secondary pane drives the others. Moves from unfocused panes are
			// their own echoes.
			if (secondaryControl != focusedScriptureEditorControl)
                return;
			EditorControl.Perform(() => PerformInternalReferenceChange(() => Reference = secondaryControl.Reference));
			SetSecondaryControlReferences((ScriptureEditorControlOld)sender, false);
		}

		private void SetSecondaryControlReferences(ScriptureEditorControlOld except, bool includingClosed)
		{
			for (int i = 0; i < secondaryViewControls.Count; i++)
			{
				ScriptureEditorControlOld control = secondaryViewControls[i];
				if (control != except)
				{
					control.EditorControl.Perform(() => PerformInternalReferenceChange(() => control.Reference = Reference));
				}
			}
		}

		void uiUsfmEditorControl_SourceChanged(object sender, SourceChangedEventArgs e)
		{
			// The counter marks text pushed in from another pane, so it is not sent on again.
			if (internalSourceChanging > 0)
				return;
			SetSecondaryControlSources(e.Source as string, null, false);
		}

		void SecondaryControl_SourceChanged(object sender, SourceChangedEventArgs e)
		{
			if (internalSourceChanging > 0)
				return;
			var usfm = e.Source as string;
			EditorControl.Perform(() => {
				internalSourceChanging++;
				try
				{
					PerformInternalReferenceChange(() => uiUsfmEditorControl.SetUsfm(usfm, SetSourceProperties.Normal));
				}
				finally
				{
					internalSourceChanging--;
				}
			});
			// reflect these changes in the other views.
			SetSecondaryControlSources(usfm, (UsfmEditorControl)sender, false);
		}

		private void SetSecondaryControlSources(string usfm, UsfmEditorControl except, bool includingClosed)
		{
			{
				int i = 0;
				for (; i < SecondaryViewControls.Count; i++)
				{
					ScriptureEditorControlOld secondaryViewControl = secondaryViewControls[i];
					if (secondaryViewControl.EditorControl != except)
					{
						secondaryViewControl.EditorControl.Perform(() =>
						{
							internalSourceChanging++;
							try
							{
								PerformInternalReferenceChange(() => secondaryViewControl.EditorControl.SetUsfm(usfm, SetSourceProperties.Normal));
							}
							finally
							{
								internalSourceChanging--;
							}
						});
					}
				}
			}
		}

		/// <summary>
		/// Load the specified text from the project.
		/// </summary>
		/// <param name="scr">Project to get scripture from.</param>
		/// <param name="view">Stylesheet to use.</param>
		/// <param name="verseRef">Reference: book and chapter if byChapter is true.</param>
		/// <param name="byChapter">Whether to edit a whole chapter.</param>
		/// <returns>true if editing by chapter.</returns>
		public bool LoadText(ScrText scr, ScriptureView view, VerseRef verseRef, bool byChapter, bool forSmallChange)
		{
			// A project that is not editable gets no writer, which leaves the view not editable.
			return LoadText(scr, view, verseRef, byChapter, forSmallChange, scr, scr.Editable ? scr : null, null);
		}

		public bool LoadText(ScrText scr, ScriptureView view, VerseRef verseRef, bool byChapter, bool forSmallChange,
			IGetText iGetText, IPutText iPutText, List<EditHandler> extraEditHandlers)
		{
			SetupText(scr, verseRef.BookNum, view, byChapter, forSmallChange, iGetText, iPutText, extraEditHandlers);
			// Both references are cleared so that setting Reference below always loads text, even
			// if it is the same location as before.
			loadedRef = null;
			currentRef = null;
			Reference = verseRef;
			return this.byChapter;
		}

		private void SetupText(ScrText scrText, int bookNum, ScriptureView view, bool byChapter, bool forSmallChange,
			IGetText iGetText, IPutText iPutText, List<EditHandler> extraEditHandlers)
		{
			// This unhooks from the previous text source before any early return. Without it,
			// repeated setups would stack handlers.
			if (this.iGetText != null)
				this.iGetText.TextChanged -= iGetText_TextChanged;
			if (iGetText == null)
				return;
			// A book that must be edited by chapter forces chapter mode, but only for views that
			// can write back.
			if (ProjectUser.MustEditByChapter(scrText, Canon.BookNumberToId(bookNum)) && view.XsltReverse != null)
				byChapter = true;
			this.scrText = scrText;
			styleSheetBookNum = bookNum;
			this.view = view;
			this.byChapter = byChapter;
			this.iGetText = iGetText;
			this.iPutText = iPutText;
			this.extraEditHandlers = extraEditHandlers;
			iGetText.TextChanged += iGetText_TextChanged;

			List<EditHandler> editHandlers = new List<EditHandler>();
			if (view.Settings.PartiallyEditableText)
				editHandlers.Add(new PartiallyEditableEditHandler(uiUsfmEditorControl, this));
			editHandlers.Add(new NextPrevVerseEditHandler(EditorControl, this));

			markerDropdownEditHandler = new MarkerDropdownEditHandler(uiUsfmEditorControl, this,
				new MarkerItemSource(ScrStylesheet, MarkerItemSource.Modes.Character),
				new MarkerItemSource(ScrStylesheet, MarkerItemSource.Modes.Paragraph),
				view.Settings.UseMarkerPopup ? useMarkerPopup : false,
				view.Settings.UseMarkerPopup ? useMarkerPopup : false,
				(view.Settings.UseMarkerPopup && useMarkerPopup && !view.Settings.SmartEnter) ? view.Settings.AllowsEnter : false);
			editHandlers.Add(markerDropdownEditHandler);

			var baseFont = new Font(scrText.DefaultFont, scrText.DefaultFontSize);
			annotationToolTipEditHandler = new AnnotationToolTipEditHandler(uiUsfmEditorControl, baseFont, scrText.RightToLeft);
			editHandlers.Add(annotationToolTipEditHandler);
			annotationClickEditHandler = new AnnotationClickEditHandler(uiUsfmEditorControl, this);
			editHandlers.Add(annotationClickEditHandler);

			editHandlers.Add(new CallerToolTipEditHandler(uiUsfmEditorControl, baseFont, scrText.RightToLeft));
			editHandlers.Add(new NoteCalleeToolTipEditHandler(uiUsfmEditorControl, baseFont, scrText.RightToLeft));
			editHandlers.Add(new FigureEditHandler(EditorControl, this));
			editHandlers.Add(new KeyPressEditHandler(uiUsfmEditorControl, this, view.Settings.AllowsEnter,
				view.Settings.AllowsBackslash, view.Settings.PreserveWhitespace, view.Settings.SmartEnter));

			LinkClickedEditHandler linkClickedEditHandler = new LinkClickedEditHandler(EditorControl, this);
			linkClickedEditHandler.LinkClicked += linkClickedEditHandler_LinkClicked;
			editHandlers.Add(linkClickedEditHandler);
			editHandlers.Add(new DoubleClickEditHandler(uiUsfmEditorControl, this));
			editHandlers.Add(new AutoCorrectEditHandler(uiUsfmEditorControl, scrText));
			editHandlers.Add(new CallerClickedEditHandler(uiUsfmEditorControl, this));
			editHandlers.Add(new NoteCalleeClickedEditHandler(EditorControl, this));
			editHandlers.Add(new InsertStudyBibleCategoryEditHandler(EditorControl, this));
			if (view.Settings.AutoVerseNumbers)
				editHandlers.Add(new AutoVerseNumberEditHandler(EditorControl, this));
			if (extraEditHandlers != null)
				editHandlers.AddRange(extraEditHandlers);

			usfmXhtmlConverter = viewUsfmXhtmlConverterFactory(view, scrText, bookNum, annotationSources);
			usfmXhtmlConverter.AnnotationsMapped += usfmXhtmlConverter_AnnotationsMapped;

			uiUsfmEditorControl.Setup(
				scrText, usfmXhtmlConverter, usfmXhtmlConverter.ScrStylesheet, editHandlers);

			uiUsfmEditorControl.Editable = false;
			if (view.Settings.BodyReadonly)
				uiUsfmEditorControl.MakeReadOnly();
			// Rebuilding secondaries detaches the main editor and disposes the outer container,
			// which disposes the nested ones. Without this, handles leak.
			if (SecondaryViewControls.Count > 0 && !forSmallChange)
			{
				// Need to dispose the containers that are no longer used,
				// or else you get a handle leak of half a KB per container or so.
				uiUsfmEditorControl.Parent.Controls.Remove(uiUsfmEditorControl);
				splitContainers[0].Dispose();
				splitContainers.Clear();
				SecondaryViewControls.Clear();
				Controls.Add(uiUsfmEditorControl);
			}
			if (callerHighlightSynchronizer != null && !forSmallChange)
			{
				callerHighlightSynchronizer.Dispose();
				callerHighlightSynchronizer = null;
			}
			// Small changes, such as a book switch, keep the existing secondary panes.
			if (view.Settings.SecondaryViews != null && !forSmallChange)
			{
				Controls.Remove(uiUsfmEditorControl);
				foreach (SecondaryViewSetting secondaryViewSetting in view.Settings.SecondaryViews)
				{
					CreateSecondaryViewControl(secondaryViewSetting);
				}
				// Each container is nested in Panel1 of the one before it. The main editor goes in
				// the innermost container, so every secondary pane sits in a Panel2 at a different
				// depth.
				for (int i = SecondaryViewControls.Count - 2; i >= 0; i--)
				{
					splitContainers[i].Panel1.Controls.Add(splitContainers[i + 1]);
				}
				splitContainers[splitContainers.Count - 1].Panel1.Controls.Add(uiUsfmEditorControl);
				Controls.Add(splitContainers[0]);
				foreach (SplitContainer splitContainer in splitContainers)
				{
					// The saved ratio is turned into a Panel2 size. For example, a height of 400
					// at 0.25 gives 100 pixels for the secondary pane.
					SafeSetSplitterDistance(splitContainer, (int)(splitContainer.Orientation == Orientation.Vertical ?
						splitContainer.Width * defaultVerticalRatio : splitContainer.Height * defaultHorizontalRatio));
				}
                // This links caller highlighting across the main pane and every secondary pane.
                callerHighlightSynchronizer = new CallerHighlightSynchronizer(new List<CallerHighlightSynchronizable> { this }.Concat(secondaryViewControls.Cast<CallerHighlightSynchronizable>()));
			}
			UsageTracker.TrackUsage("ScriptureView", view.Name, "Loaded");
		}

		private void CreateSecondaryViewControl(SecondaryViewSetting secondaryViewSetting)
		{
			// For two-way editing, create the search view's control.
			SplitContainer splitContainer = new SplitContainer();
			splitContainer.BorderStyle = BorderStyle.Fixed3D;
			splitContainer.Orientation = secondaryViewSetting.Orientation == Orientation.Horizontal ?
				Orientation.Vertical : Orientation.Horizontal; // Reversed sense in SplitContainer vs. this app.
			splitContainer.Dock = DockStyle.Fill;
			ScriptureView secondaryView = view.ViewSource.GetViewByName(secondaryViewSetting.Name);
			var secondaryViewControl = new ScriptureEditorControlOld();
            secondaryViewControl.isSecondaryControl = true;
            secondaryViewControl.AutoSaveChanges = true;
			secondaryViewControl.Dock = DockStyle.Fill;
			secondaryViewControl.KeyboardZoomEnabled = KeyboardZoomEnabled;
			splitContainer.Panel2.Controls.Add(secondaryViewControl);

            var closeButton = new Button
            {
                Anchor = (AnchorStyles.Top | AnchorStyles.Right),
                BackColor = Color.White,
                BackgroundImage = Resources.close_icon,
                BackgroundImageLayout = ImageLayout.Stretch,
                FlatStyle = FlatStyle.Flat,
                Location = new Point(splitContainer.Panel2.ClientSize.Width - 12 - SystemInformation.VerticalScrollBarWidth, 0),
                Name = "closeButton",
                Size = new Size(12, 12),
            };
            closeButton.FlatAppearance.BorderSize = 2;
            closeButton.FlatAppearance.BorderColor = Color.White;
            closeButton.Click += (a, b) =>
                                     {
                                         secondaryViewControl.Perform(() => splitContainer.Panel2Collapsed = true);
                                         EditorControl.HtmlEditor.Control.Focus();
                                     };
            splitContainer.Panel2.Controls.Add(closeButton);
            closeButton.BringToFront();

			secondaryViewControl.ReferenceChanged += secondaryViewControl_ReferenceChanged;
			secondaryViewControl.CreateContextMenu += (a, b) => CreateContextMenu(this, b);
			secondaryViewControl.EditorControl.SourceChanged += SecondaryControl_SourceChanged;
			secondaryViewControl.EditorControl.HtmlEditor.HtmlEvent += (s, e) =>
			{
				if (e.Event.EventType == "focusin")
					focusedScriptureEditorControl = secondaryViewControl;
				if (e.Event.EventType == "selectionchange" && SelectionChanged != null)
					SelectionChanged(this, EventArgs.Empty);
			};
			// This is an ugly hack in order to get a Usfm -> Xhtml conversion based on plain Usfm
			// without mucking up the connection to the real database
			var hack = new SecondaryViewIPutText((book, chapter) => ObtainTextLock());

			foreach (AnnotationSource annotationSource in annotationSources)
				secondaryViewControl.AddAnnotationSource(annotationSource);

			foreach (IScriptureEditorRightClickMenuItem rightClickMenuItem in rightClickMenuItems)
				secondaryViewControl.AddRightClickMenuItem(rightClickMenuItem);

			// The secondary shares the text source but writes through the redirecting writer.
			secondaryViewControl.SetupText(scrText, styleSheetBookNum, secondaryView, byChapter, false, iGetText, hack, extraEditHandlers);
			if (secondaryViewSetting.Collapsed)
				secondaryViewControl.Perform(() => splitContainer.Panel2Collapsed = true);
			secondaryViewControl.LinkClicked += linkClickedEditHandler_LinkClicked;
			splitContainers.Add(splitContainer);
			SecondaryViewControls.Add(secondaryViewControl);
		}

		private void LoadText(SetSourceProperties setProperties)
		{
			string usfm = iGetText.GetText(loadedRef, byChapter, view.Settings.DoMapping);
			// An empty chapter other than chapter 1 in a book that has text gets a bare chapter
			// marker.
			if (usfm == "" && byChapter && loadedRef.ChapterNum != 1 &&
				iGetText.GetText(new VerseRef(loadedRef.Book, "1", "0", loadedRef.Versification), byChapter, view.Settings.DoMapping) != "")
			{
				usfm = "\\c " + loadedRef.Chapter + "\r\n"; // In case user types into it, we don't want to look like no chapter exists.
			}
			LoadUsfm(usfm, setProperties);
		}

		private void LoadUsfm(string usfm, SetSourceProperties setProperties)
		{
			loadedUsfm = UsfmToken.NormalizeUsfm(ScrStylesheet, usfm, view.Settings.PreserveWhitespace,
				scrText.RightToLeft);
			uiUsfmEditorControl.PreserveWhitespace = view.Settings.PreserveWhitespace;

			// Note that it is possible in a null project to get different usfm here, e.g., if the stylesheet is missing the markers.
			uiUsfmEditorControl.SetUsfm(loadedUsfm, setProperties);
			SetEditability();
			if (TextPresentChanged != null)
				TextPresentChanged(this, EventArgs.Empty);
		}

		void HtmlEditor_HtmlEvent(object s, HtmlEventArgs e)
		{
			if (e.Event.EventType == "selectionchange")
			{
				UpdateCurrentSelection();
				if (SelectionChanged != null)
					SelectionChanged(this, EventArgs.Empty);
			}
			if (e.Event.EventType == "focusin" || e.Event.EventType == "keypress" || e.Event.EventType == "click")
			{
                FocusNotify(this, new FocusNotifyEventArgs(e.Event.EventType != "focusin"));
				ObtainTextLock();
			}
			if (e.Event.EventType == "focusin")
				focusedScriptureEditorControl = this;
		}

		void uiUsfmEditorControl_BeforeReadOnlyEnforced(object sender, ReadonlyEnforcedEventArgs e)
		{
			ObtainTextLock();
			if (e.ForKeyPressed)
			{
				ShowNotEditableWarningIfNeeded();
			}
		}

		void textLock_LockRequested(object sender, CancelEventArgs e)
		{
			// With the editor gone or its document not loaded, nothing can be prompted or saved,
			// so the lock is dropped without cancelling.
			if (uiUsfmEditorControl.IsDisposed || !uiUsfmEditorControl.HtmlEditor.IsDocumentLoaded)
			{
				// Sometimes a UI action such as clicking the File menu command will do something that tries to
				// release the text lock even though there is no UI to be updated at all and no way to prompt, etc.
				// In that case it is never appropriate to cancel and always okay to release but we may be unable
				// to update the document; then just don't worry about it
				textLock = null;
				if (!uiUsfmEditorControl.IsDisposed)
					SetEditability();
				return;
			}
			// The release is refused if the user cancels the save prompt.
			if (!PromptAndSave())
				e.Cancel = true;
			else
			{
				textLock = null;
				SetEditability();
			}
		}

		void usfmXhtmlConverter_AnnotationsMapped(object sender, AnnotationsMappedEventArgs e)
		{
			annotationClickEditHandler.AnnotationMap = e.AnnotationMap;
			annotationToolTipEditHandler.AnnotationMap = e.AnnotationMap;
		}

		void iGetText_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Changes made through this pane's own lock are already shown and are not reloaded.
			if (textLock != null && textLock.Equals(e.TextLock))
				return; // we're the one who made the change.
			if (currentRef == null)
				return; // no text has been loaded.
			if (e.Book != currentRef.Book ||
				(byChapter && e.Chapter != currentRef.Chapter && e.Chapter != null))
				return; // different location.
			LoadText(SetSourceProperties.Silent);
		}

		void linkClickedEditHandler_LinkClicked(object sender, LinkClickedEventArgs e)
		{
			if (LinkClicked != null)
				LinkClicked(this, e);
		}

		void annotationSource_AnnotationsChanged(object sender, AnnotationsChangedEventArgs e)
		{
			if (scrText != null &&
				!this.IsDisposed &&
				(e.ScrTextName == null || e.ScrTextName == scrText.Name))
			{
                // Only the main pane reformats on annotation changes.
                if (!isSecondaryControl)
				    ReformatSoon();
			}
		}

		void ContextMenuEditHandler_CreateContextMenu(object sender, CreateContextMenuEventArgs e)
		{
			e.ContextMenuStrip.Name = "ScrEditorContextMenu";
			AddStandardContextMenuItems(e.ContextMenuStrip);
			UpdateCurrentSelection();
			if (rightClickMenuItems.Count > 0)
			{
				foreach (var rightClickMenuItem in rightClickMenuItems)
				{
					rightClickMenuItem.Setup(this);
					ToolStripMenuItem menuItem;

					menuItem = new ToolStripMenuItem(rightClickMenuItem.Text, rightClickMenuItem.Icon);

					var itemWithSubItems = rightClickMenuItem as IScriptureEditorRightClickMenuItemWithSubItems;
					if (itemWithSubItems != null)
					{
						foreach (string subMenuItemName in itemWithSubItems.SubMenuItemNames)
							menuItem.DropDownItems.Add(subMenuItemName, null, new EventHandler(rightClickMenuItem.Execute));
					}
					else
					{
						menuItem.Click += new EventHandler(rightClickMenuItem.Execute);
						menuItem.ShortcutKeys = rightClickMenuItem.Shortcut;
					}
				    menuItem.Enabled = rightClickMenuItem.Enabled;
					menuItem.Name = rightClickMenuItem.Name;

					e.ContextMenuStrip.Items.Add(menuItem);
				}
				e.ContextMenuStrip.Items.Add(new ToolStripSeparator() { Name = "PostCustomSeparator" });
			}
			// The debugging copy item appears only when Shift is held during the right-click.
			if (e.HtmlEvent.ShiftKey)
			{
				e.ContextMenuStrip.Items.Add(
					new ToolStripMenuItem(Localizer.Str("Copy Debugging Info to Clipboard"),
										  null, (s, ev) => CopySourceToClipboard(), Keys.None));
			}
			if (Editable)
			{
				AddScriptureInsertContextMenuItems(e.ContextMenuStrip);
				// Footnote conversion is offered only in the two notes views, which are matched by
				// name.
				if (focusedScriptureEditorControl.View.Name == "StandardNotes" ||
					focusedScriptureEditorControl.View.Name == "FormattedNotes")
				{
					AddFootnoteContextMenuItems(e.ContextMenuStrip);
				}
			}
			// Make sure the menu event works safe mode
			SafeModeEditAdapter.StoreRelevantComponents(e.ContextMenuStrip);
			SafeModeManager.Default.SetupControl(e.ContextMenuStrip);
		}

		private void AddScriptureInsertContextMenuItems(ContextMenuStrip menu)
		{
			if (focusedScriptureEditorControl.View.Settings.AllowsInsertVerseNumbers && focusedScriptureEditorControl.View.Settings.AllowsUsfmInsert)
			{
				menu.Items.Add(new ToolStripSeparator() { Name = "PreInsertVerseSeparator" });
				var menuItem = new ToolStripMenuItem(Localizer.Str("Insert Verse Number"), null,
					(s, ev) => InsertVerseNumber(), Keys.Control | Keys.K);
				menuItem.Name = "ContextMenuInsertVerseNumber";
				menu.Items.Add(menuItem);
			}

			if (focusedScriptureEditorControl.View.Settings.AllowsInsertNotes && focusedScriptureEditorControl.View.Settings.AllowsUsfmInsert)
			{
				menu.Items.Add(new ToolStripSeparator() { Name = "PreInsertNoteSeparator" });

				var menuItem = new ToolStripMenuItem(Localizer.Str("Insert Footnote"), null,
					(s, ev) => InsertNote("f"), Keys.Control | Keys.T);
				menuItem.Name = "ContextMenuInsertFootnote";
				menu.Items.Add(menuItem);

				menuItem = new ToolStripMenuItem(Localizer.Str("Insert Cross Reference"), null,
					(s, ev) => InsertNote("x"), Keys.Control | Keys.Shift | Keys.T);
				menuItem.Name = "ContextMenuInsertCrossRef";
				menu.Items.Add(menuItem);

				menuItem = new ToolStripMenuItem(Localizer.Str("Insert End Note"), null,
					(s, ev) => InsertNote("fe"), Keys.None);
				menuItem.Name = "ContextMenuInsertEndNote";
				menu.Items.Add(menuItem);
			}
		}

		private void AddFootnoteContextMenuItems(ContextMenuStrip menu)
		{
			ToolStripMenuItem menuItem = new ToolStripMenuItem(
				Localizer.Str("Convert Footnote Type"), null, (s, ev) => ConvertFootnoteType());
			menuItem.Name = "ContextMenuConvertFootnoteType";
			menu.Items.Add(menuItem);
		}

		private void AddStandardContextMenuItems(ContextMenuStrip menu)
		{
			menu.Items.Add(new ToolStripSeparator() { Name = "PreStandardSeparator" });
			ToolStripMenuItem cutMenu = new ToolStripMenuItem(Localizer.Str("Cut"), null,
				(a, b) => EditOps.Cut(), Keys.Control | Keys.X);
			// Cut and copy are checked against this pane's own selection, even when the operation
			// runs on the focused pane.
			cutMenu.Enabled = EditOps.CanCut && !string.IsNullOrEmpty(SelectedText);
			cutMenu.Name = "ContextMenuCut";
			menu.Items.Add(cutMenu);

			ToolStripMenuItem copyMenu = new ToolStripMenuItem(Localizer.Str("Copy"), null,
				(a, b) => EditOps.Copy(), Keys.Control | Keys.C);
			copyMenu.Enabled = EditOps.CanCopy && !string.IsNullOrEmpty(SelectedText);
			copyMenu.Name = "ContextMenuCopy";

			menu.Items.Add(copyMenu);

			ToolStripMenuItem pasteMenu = new ToolStripMenuItem(Localizer.Str("Paste"), null,
				(a, b) => EditOps.Paste(), Keys.Control | Keys.V);
			pasteMenu.Enabled = EditOps.CanPaste && Clipboard.ContainsText();
			menu.Items.Add(pasteMenu);
			pasteMenu.Name = "ContextMenuPaste";
			menu.Items.Add(new ToolStripSeparator() { Name = "PostStandardSeparator" });
		}

		private void CopySourceToClipboard()
		{
			StringBuilder sourceText = new StringBuilder();
			string usfm = uiUsfmEditorControl.Usfm;
			string xaml, usfm2;
			uiUsfmEditorControl.RoundtripUsfm(usfm, out xaml, out usfm2);
			sourceText.AppendLine("USFM------------------------------------");
			sourceText.AppendLine(loadedUsfm);
			sourceText.AppendLine("XHTML-----------------------------------");
			sourceText.AppendLine(xaml);
			sourceText.AppendLine("HTML-----------------------------------");
			sourceText.AppendLine(uiUsfmEditorControl.HtmlEditor.GetDocumentSource());
			sourceText.AppendLine("Roundtripped USFM-----------------------");
			sourceText.AppendLine(usfm2);
			copySourceText = sourceText.ToString();

			copySourceTimer.Interval = 500;
			// The tick handler is attached on every call and removed on each tick, so only one
			// stays attached.
			copySourceTimer.Tick += copySourceTimer_Tick;
			// The clipboard copy is tried up to 10 times at 500 ms intervals, about 5 seconds in
			// all.
			copySourceCount = 10;
			copySourceTimer.Start();
		}

		private void copySourceTimer_Tick(object sender, EventArgs e)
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
				// The clipboard may be busy; try again a limited number of times.
				if (--copySourceCount <= 0)
					MessageBox.Show(Localizer.Str("Copy to clipboard failed"), Localizer.Str("Synozo"));
				else
					copySourceTimer.Start();
			}
		}

		private void SetEditability()
		{
			uiUsfmEditorControl.Editable = EditableStatus == EditableState.Editable;
			if (EditableChanged != null)
				EditableChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Prompts the user on closing to save changes.  Returns true if it is ok to close the window.
		/// </summary>
		/// <returns>true if it is ok to continue (nothing to save, saved, or changes undone).</returns>
		public bool PromptAndSave()
		{
			// Re-entering while the save prompt is open must not stack another prompt. The inner
			// call reports that it is fine to continue.
			if (inPromptAndSave)
				return true; // user is typing in the prompt.
			inPromptAndSave = true;
			try
			{
				if (!Modified)
					return true;
				if (Reference == null)
					return true;
				// Secondary panes are created with auto-save, so they save without asking.
				if (autoSaveChanges)
					return Save();
				string prompt = string.Format(Localizer.Str("{0} has changed, do you wish to save it?\nYes to save, No to undo all changes, Cancel to cancel the operation."),
											  ScriptureText.Name + " " + Reference.LocalizedBook);
				DialogResult result = MessageBox.Show(this, prompt, Localizer.Str("Save Edits"),
					MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
				if (result == DialogResult.Yes)
					return Save();
				if (result == DialogResult.No)
				{
					Revert();
					return true;
				}
				// cancel is in the case of Cancel or X - user doesn't wish to act now
				return false;
			}
			finally
			{
				inPromptAndSave = false;
			}
		}

		/// <summary>
		/// Store any edits that have been made to the database.
		/// </summary>
		/// <returns>false if editing without a text lock</returns>
		public bool Save()
		{
			if (!Modified)
				return true;
			if (loadedUsfm == null || iPutText == null)
				return true;

			// I suppose you could have edited without first obtaining a text lock.
			if (ObtainTextLock() == null)
				return false;

			string usfm = uiUsfmEditorControl.Usfm;
			string warningMessage = DeletionWarningMessage(usfm);
			if (warningMessage != null)
			{
				// The question asks whether to restore the verses, so Yes means revert to the
				// loaded text and report the save as not done.
				if (MessageBox.Show(warningMessage, Localizer.Str("Synozo"),
					MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
				{
					Revert();
					return false;
				}
			}
			string encodeMessage;
			// Converting to the project encoding shows which characters cannot be stored. The
			// editor is then refilled with the round-tripped text, so what gets saved matches what
			// the user sees.
			byte[] bytes = scrText.Encoder.Convert(usfm, out encodeMessage);
			if (encodeMessage != null)
			{
				// Bad Characters.  Tell user and change.
				MessageBox.Show(encodeMessage, Localizer.Str("Synozo"));
				string badly_encoded_text = scrText.Encoder.Convert(bytes);
				// Use silent set, since the set source is about to be called anyway below...
				uiUsfmEditorControl.SetSource(badly_encoded_text, SetSourceProperties.Silent);
				usfm = uiUsfmEditorControl.Usfm;
			}

			try
			{
				// A null chapter stores the whole book. This matches the lock scope used in
				// ObtainTextLock.
				iPutText.PutText(loadedRef.Book, byChapter ? loadedRef.Chapter : null, view.Settings.DoMapping, usfm, textLock);
			}
			catch (ChapterizationException ex)
			{
				MessageBox.Show(ex.Message + " - " + Localizer.Str("Please verify chapter numbers."), Localizer.Str("Synozo"));
				return false;
			}

			// Reload the text so that markers that were missing a space are shown re-formatted.
			if (ScrText.HasMarkersMissingSpace(usfm))
				LoadText(SetSourceProperties.Silent);

			// After a successful put, the current editor text becomes the new baseline for
			// Modified and for the deletion check.
			loadedUsfm = uiUsfmEditorControl.Usfm;
			return true;
		}

		private string DeletionWarningMessage(string usfm)
		{
			// Warns only when editing by chapter and the text has shrunk by more than 50
			// characters. For example, with 1000 characters loaded, 960 now gives 1010 > 1000, so
			// there is no warning. At 940 the check goes on to compare verse counts.
			if (usfm.Length + 50 > loadedUsfm.Length || !byChapter)
				return null;
			List<VerseText> verseTextAfter = scrText.Parser.VerseText(usfm, loadedRef.BookNum).ToList<VerseText>();
			List<VerseText> verseTextBefore = scrText.Parser.VerseText(loadedUsfm, loadedRef.BookNum).ToList<VerseText>();
			// Warns only when at least 4 verses were lost. With 30 verses before, 26 after gives
			// 30 > 30, which is false, so it warns. 27 after gives 31 > 30, so there is no
			// warning.
			if (verseTextAfter.Count + 4 > verseTextBefore.Count)
				return null;
			return string.Format(Localizer.Str("Recent changes caused {0} {1} in project {2} to go from {3} verses to only {4} verses. Would you like these verses to be restored?"),
				loadedRef.Book, loadedRef.Chapter, scrText.Name, verseTextBefore.Count, verseTextAfter.Count);
		}

		private void ConvertFootnoteType()
		{
			StyleApplicator initialConversion = new StyleApplicator(ScrStylesheet);
			try
			{
				UsfmSelection = initialConversion.ConvertNote(UsfmSelection);
			}
			catch (UnhandledNoteMarkerException e)
			{
				MessageBox.Show(this, string.Format(Localizer.Str("Unable to convert the following marker because " +
					"it has no corresponding marker in the new type: {0}\nTo convert this note, remove " +
					"this marker and try again."), e.Marker), Localizer.Str("Synozo"),
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Reload the previously-loaded text from the database.
		/// </summary>
		public void Revert()
		{
			// loadedUsfm is used to avoid referring to the database (in ConvertToUsfm(LoadedRef, ...)
			// because if we have loaded a new ScriptSet project, then loadedRef points to a chapter that doesn't
			// exist in the loaded project - so we'd better not save the edited text into that chapter!
			// (StackOverflow exception results from ChapterizationException too)
			if (loadedUsfm == null)
				return;
			LoadUsfm(loadedUsfm, SetSourceProperties.Silent);
		}

		public void Undo()
		{
			if (CanUndo)
				uiUsfmEditorControl.Undo();
		}

		public void Redo()
		{
			if (CanRedo)
				uiUsfmEditorControl.Redo();
		}

		public void Cut()
		{
			ObtainTextLock();
			// The lock is requested first, so that a successful lock can make the pane editable
			// before the check.
			if (CanCut && Editable)
				uiUsfmEditorControl.Cut();
			else
				ShowNotEditableWarningIfNeeded();
		}

		public void Copy()
		{
			if (CanCopy)
				uiUsfmEditorControl.Copy();
		}

		public void Paste()
		{
			ObtainTextLock();
			if (CanPaste && Editable)
				uiUsfmEditorControl.Paste();
			else
				ShowNotEditableWarningIfNeeded();
		}

		#region Insert menu implementations

		public void InsertNote(string marker)
		{
			if (ShowNotEditableWarningIfNeeded()) return;
			UsfmSnippetInserter.InsertNote(ScrStylesheet, BaseReference, this, marker, scrText.ChapterVerseSeparator);
		}

		public void InsertFigure()
		{
			if (ShowNotEditableWarningIfNeeded()) return;

			string figureData = FigurePropertiesForm.CreateFigureData(ScriptureText, Reference);
			if (figureData != null)
				UsfmSnippetInserter.InsertFigure(ScrStylesheet, BaseReference, this, figureData);
		}

		public void InsertStudyBibleSidebar()
		{
			if (ShowNotEditableWarningIfNeeded()) return;
			if (scrText.IsStudyBible)
			{
				UsfmSnippetInserter.InsertStudyBibleSidebar(ScrStylesheet, BaseReference, this);
			}
		}

		/// <summary>
		/// This is sometimes called on the UI thread and sometimes on an unknown thread, but we don't
		/// do multithreaded edits of the same control.
		/// </summary>
		public void InsertVerseNumber()
		{
			if (ShowNotEditableWarningIfNeeded()) return;
			UsfmSnippetInserter.InsertVerseNumber(ScrStylesheet, BaseReference, this);
		}

		#endregion

		#region Print related methods

		public void DoPrint(bool selectionOnly)
		{
			uiUsfmEditorControl.HtmlEditor.Print(false);
		}
		#endregion

		/// <summary>
		/// Get a lock so editing can occur.
		/// </summary>
		/// <returns>null if the text could not be locked</returns>
		public ITextLock ObtainTextLock()
		{
			// A lock is requested only once there is loaded text, no lock, no request already
			// running, and a way to write back. The flag stops nested calls from requesting and
			// reporting failure twice.
			if (loadedRef != null && textLock == null // Have loaded text and not yet got a lock
				&& !obtainingTextLock &&              // Not in the midst of obtaining a lock
				iPutText != null && view.XsltReverse != null)
			{
				// Don't try to get lock and display its failure multiple times.
				try
				{
					obtainingTextLock = true;
					// A null chapter asks for a lock on the whole book.
					textLock = iPutText.ObtainLock(loadedRef.Book, byChapter ? loadedRef.Chapter : null);
					// Listening for LockRequested lets another party ask for the lock.
					// PromptAndSave runs before the lock is given up.
					if (textLock != null)
						textLock.LockRequested += textLock_LockRequested;
					SetEditability();
				}
				finally
				{
					obtainingTextLock = false;
				}
			}
			return textLock;
		}

		#region Implement UsfmPane
		/// <summary>
		/// Gets or sets the reference for the currently loaded text.
		/// </summary>
		[Browsable(false)]
		[ReadOnly(true)]
		public VerseRef Reference
		{
			get
			{
				// The caret's verse is returned when known, and the loaded location is used
				// otherwise.
				return currentRef ?? loadedRef;
			}
			set
			{
				if (value == null || view == null)
					return;
				// This is queued on the editor, because the document may not be ready yet.
				uiUsfmEditorControl.Perform(() => SetSelection(new ScriptureSelection(value)), "SetSelection");
			}
		}

		/// <summary>
		/// Update the current reference and currently selected text according to the html document selection.
		/// </summary>
		private void UpdateCurrentSelection()
		{
			if (loadedRef == null || !uiUsfmEditorControl.SetupComplete)
				return;
			IHTMLTxtRange txtRange = HtmlUtilities.GetSelection(uiUsfmEditorControl.HtmlEditor.HtmlDocument2);
			if (txtRange == null)
				return;
			// Reference events are held back during a drag, so the panes do not jump mid-drag.
			VerseRef newCurrentRef = VerseRefHtmlUtilities.GetVerseRefForPointer(HtmlUtilities.GetStartPointer(txtRange), loadedRef);
			if (newCurrentRef != null)
			{
				if (currentRef == null || !newCurrentRef.Equals(currentRef))
				{
					currentRef = newCurrentRef;
					if (ReferenceChanged != null && !dragDropEnabler.DragInProgress)
						ReferenceChanged(this, EventArgs.Empty);
				}
			}
		}

		public IHTMLElement FindVerseRefElement(IHTMLTxtRange txtRange)
		{
			return VerseRefHtmlUtilities.FindVerseRefElement(HtmlUtilities.GetStartPointer(txtRange));
		}

		private IHTMLElement FindVerseRefElement(VerseRef verseRef, bool exact)
		{
			return VerseRefHtmlUtilities.FindVerseRefElement(uiUsfmEditorControl.HtmlEditor, verseRef, ref exact);
		}

		public VerseRef GetReferenceForElement(IHTMLElement elem)
		{
			return VerseRefHtmlUtilities.GetReferenceForElement(elem, loadedRef.Book, scrText.Versification);
		}

		/// <summary>
		/// Get the selection just for the editorControl, primarily for use within
		/// provided context.
		/// </summary>
		private ScriptureSelection GetSelection()
		{
			IHTMLTxtRange txtRange = HtmlUtilities.GetSelection(uiUsfmEditorControl.HtmlEditor.HtmlDocument2);
			if (txtRange == null)
			{
				if (loadedRef != null)
					return new ScriptureSelection(new VerseRef(loadedRef));
				else
					return null;
			}
			return VerseRefHtmlUtilities.ConvertRangeToScriptureSelection(loadedRef, txtRange);
		}

        /// <summary>
        /// Make the selection match the Scripture reference. Used by cross-file search and replace in Synozo.
        /// </summary>
		private bool SetSelection(ScriptureSelection selection)
		{
			if (selection == null || selection.VerseRef == null || selection.VerseRef.BookNum <= 0
				|| selection.VerseRef.BookNum > Canon.LastBook || selection.VerseRef.ChapterNum <= 0)
				return false;   // Who knows how this happens but we can't handle it.
            var verseRef = new VerseRef(selection.VerseRef);
            verseRef.ChangeVersificationWithRanges(scrText.Versification);
            // Only the first verse of a range is kept for lookup, so "3-5" becomes "3". The same
            // is done for the end reference.
            verseRef.Verse = verseRef.Verse.Split('-')[0];
            var endVerseRef = new VerseRef(selection.EndVerseRef);
            endVerseRef.ChangeVersificationWithRanges(scrText.Versification);
            endVerseRef.Verse = endVerseRef.Verse.Split('-')[0];
			// This may prompt to save and reload another book or chapter. If the user cancels, the
			// selection is abandoned.
			if (!EnsureVerseRefLoaded(verseRef))
				return false;
			if (!uiUsfmEditorControl.SetupComplete)
			{
				// The selection cannot be set until the document is set up, so defer setting it.
				uiUsfmEditorControl.Perform(() => SetSelection(selection.Clone()));
				return false;
			}

			// change the Reference right away to reflect the fact that we're about to move to the appropriate place.
			if (currentRef == null || !verseRef.Equals(currentRef))
				PerformInternalReferenceChange(() => {
					// Need to set this because seeking for the verse elements prompts a reference update which, since
					// it doesn't have a selection, will update to the first verse in the chapter.
					currentRef = verseRef;
					if (ReferenceChanged != null)
						ReferenceChanged(this, EventArgs.Empty);
				});
			else if (selection.StartPosition == 0 && selection.SelectedText == "")
				return false;	// No change has been made.
			bool exact = false;
			IHTMLElement verseRefElementStart = VerseRefHtmlUtilities.FindVerseRefElement(uiUsfmEditorControl.HtmlEditor, verseRef, ref exact);
			if (verseRefElementStart == null)
				return false;

			// now make the selection
			bool endExact = false;
			IHTMLElement verseRefElementEnd = VerseRefHtmlUtilities.FindVerseRefElement(uiUsfmEditorControl.HtmlEditor, endVerseRef, ref endExact);
			if (verseRefElementEnd == null)
			{
				// If the end verse cannot be found, the selection collapses to the start verse and
				// is treated as inexact.
				exact = false;
				verseRefElementEnd = verseRefElementStart;
			}
			VerseRef actualVerseRef = VerseRefHtmlUtilities.GetReferenceForElement(verseRefElementStart, loadedRef.Book, loadedRef.Versification);
			IHTMLElement posEnd = VerseRefHtmlUtilities.FindVerseEndElem(verseRefElementEnd);
			IMarkupPointer posEnd2 = posEnd == null ? null : HtmlUtilities.GetStartPointer(posEnd);
			int startPosition, endPosition = 0;
			bool pointersSet;
			// Context matching is used only when the exact verse element was found and a character
			// position was given. Otherwise the caret goes just past the verse marker.
			if (exact && selection.StartPosition != 0)
			{
				string afterText = UsfmHtmlUtilities.GetUsfmAfter(HtmlUtilities.GetStartPointer(verseRefElementStart), posEnd2);
				startPosition = selection.StartPosition;
				Utilities.StringUtils.MatchContexts(afterText, selection.ContextBefore, selection.SelectedText,
					selection.ContextAfter, null, ref startPosition, ref endPosition);
				pointersSet = true;
			}
			else
			{
				startPosition = CalculateMinumumVerseOffset(actualVerseRef);
				endPosition = startPosition;
				pointersSet = false;
			}
			IMarkupPointer usfmPos = HtmlUtilities.GetStartPointer(verseRefElementStart); // set pointer positions to verseref start
			IMarkupPointer usfmPos2 = HtmlUtilities.GetStartPointer(verseRefElementStart); // set pointer positions to verseref start

			bool ok = UsfmHtmlUtilities.SeekUsfmPosition(usfmPos, startPosition, posEnd2);
			bool ok2 = UsfmHtmlUtilities.SeekUsfmPosition(usfmPos2, endPosition, posEnd2);
			bool foundSpecificSelection = pointersSet && ok && ok2;

			// Also set the secondary view if applicable
			for (int i = 0; i < SecondaryViewControls.Count; i++)
			{
				ScriptureEditorControlOld secondaryControl = SecondaryViewControls[i];
				SplitContainer splitContainer = splitContainers[i];
				secondaryControl.Perform(() =>
					{
						// Raising the counter here stops the secondary's ReferenceChanged from
						// driving the main pane back.
						internalReferenceChanging++;
						try
						{
							PerformInternalReferenceChange(
								() =>
								{
									if (secondaryControl.SetSelection(selection))
									{
										splitContainer.Panel2Collapsed = false;
										if (!foundSpecificSelection)
											secondaryControl.Focus();
									}
								});
						}
						finally
						{
							internalReferenceChanging--;
						}
					});
			}

			bool ok3 = HtmlUtilities.MoveToEditableRegion(usfmPos);
			bool ok4 = ok3 && HtmlUtilities.MoveToEditableRegion(usfmPos2);
			foundSpecificSelection &= ok3 && ok4;
			IHTMLTxtRange range = HtmlUtilities.GetRangeFromPointers(usfmPos, usfmPos2);
			// With zero length ranges, if we call select near the end of the document
			// we get exceptions for HRESULT.E_FAIL
			if (ok3 && ok4)
			{
				if (view.Settings.PartiallyEditableText)
				{
					// In partially editable views, the caret moves forward one character at a time
					// until it is inside an editable element. It stops if it can no longer move.
					while (range.parentElement().className == null || !range.parentElement().className.Contains("editabletext"))
					{
						if (range.move("character", 1) < 1)
							break;
					}
				}
				if (foundSpecificSelection && secondaryViewControls.Count > 0)
					EditorControl.Focus();	// in case we have specified a selection by character position,
				// put focus in the main view window where the selection is
                
                PerformInternalReferenceChange(range.select);
			}

			// Scrolling happens even if the selection could not be made, so the verse is still
			// brought into view.
			HtmlScrollUtilities.ScrollIntoViewWithContext(range, 1);

			return foundSpecificSelection;
		}

        /// <summary>
        /// This function calculates the minimum supplied verse number to use when
        /// looking for any following specified text. E.g. if Gen 1:1 has the specified
        /// search string "This is the beginning", you don't want to locate "This is the
        /// beginning of the end of everlasting days in 1:2. This function calculates that
        /// you need at least 11+4,i.e. "1:1\v This"
        /// </summary>
        /// <param name="verseRef">the verse reference to check from</param>
        /// <returns>the minimum verse number indicator to use.</returns>
		private int CalculateMinumumVerseOffset(VerseRef verseRef)
		{
			if (verseRef == null)
				return 0;
			// This is the length of the marker text before the verse content, so a search cannot
			// match inside the marker. Chapter 1 verse 0 of "GEN" gives 3 + 5 = 8.
			if (verseRef.Verse == "0" && verseRef.Chapter == "1")
				return verseRef.Book.Length + 5;
			// Chapter "12" verse 0 gives 2 + 4 = 6.
			if (verseRef.Verse == "0")
				return verseRef.Chapter.Length + 4;
			// Verse "7" gives 1 + 4 = 5, which covers a prefix like "\v 7 ".
			return verseRef.Verse.Length + 4;
		}

		private void PerformInternalReferenceChange(System.Threading.ThreadStart action)
		{
			internalReferenceChanging++;
			try
			{
				action();
			}
			finally
			{
				internalReferenceChanging--;
			}
		}

		private bool EnsureVerseRefLoaded(VerseRef verseRef)
		{
			// A reload is needed when nothing is loaded, the book differs, or the chapter differs
			// while editing by chapter.
			if (loadedRef == null || loadedRef.Book != verseRef.Book || (byChapter && loadedRef.Chapter != verseRef.Chapter))
			{
				// Need to reload text.
				if (loadedRef != null && !PromptAndSave())
				{
					if (ReferenceChanged != null)
						ReferenceChanged(this, EventArgs.Empty);
					return false;
				}
				// Clearing loadedUsfm first makes Modified report false while the new text is
				// loaded.
				loadedUsfm = null; // Prevents infinite loop in usfm change code.
				currentRef = null;
				loadedRef = verseRef.Clone();
				// The loaded reference always points at verse 0. When editing by book it also
				// points at chapter 1, so it names the whole unit that was loaded.
				loadedRef.VerseNum = 0;
				if (!byChapter)
					loadedRef.ChapterNum = 1;
				// Don't prompt to save--we did that above.
				// If custom getter/putter, don't try to get text lock in new project.
				if (textLock != null)
				{
					textLock.Release();
					textLock = null;
					ObtainTextLock();
				}
				// The stylesheet and edit handlers depend on the book. This rebuild passes
				// forSmallChange true, so secondary panes are kept.
				if (styleSheetBookNum != verseRef.BookNum)
					SetupText(scrText, verseRef.BookNum, view, byChapter, true, iGetText, iPutText, extraEditHandlers);
				LoadText(SetSourceProperties.SelectionChanged);
			}
			return true;
		}

		/// <summary>
		/// Gets or sets the selection in the currently loaded text.
		/// </summary>
		[Browsable(false)]
		[ReadOnly(true)]
		public ScriptureSelection Selection
		{
			get
			{
				return FocusedScriptureEditorControl.GetSelection();
			}
			set
			{
				uiUsfmEditorControl.Perform(() => SetSelection(value));
			}
		}

		/// <summary>
		/// Gets the reference of the set of verses currently loaded.
		/// This does not reflect the chapter number unless ByChapter is set.
		/// </summary>
		[Browsable(false)]
		[ReadOnly(true)]
		public VerseRef LoadedReference
		{ get { return loadedRef; } }

		#endregion


		public void Perform(System.Threading.ThreadStart action)
		{
			uiUsfmEditorControl.Perform(action);
		}

		/// <summary>
		/// Shows the not editable warning if needed.
		/// </summary>
		/// <returns>true if control should not be edited</returns>
		public bool ShowNotEditableWarningIfNeeded()
		{
			ObtainTextLock();
			EditableState editability = EditableStatus;
			if (editability != EditableState.Editable)
			{
				string message;
				switch (editability)
				{
					case EditableState.ProjectNotEditable:
						message = Localizer.Str("The project you are viewing is not editable. " +
												"It may be a resource text or Project > Project Properties and " +
												"Settings > Advanced > Editing Enabled may not be ticked.");
						break;
					case EditableState.UserCantEdit:
						message = Localizer.Str("You do not have permission to edit this chapter or book. Ask the project administrator " +
												"to give you permission or use Insert > Note to record the change you " +
												"would like to make so that it can be made later.");
						Trace.TraceInformation("~~~ {0}", "You do not have permission to edit this chapter or book.");
						break;
					default:
						message = String.Format(Localizer.Str("The current view ({0}) is not editable."), Localizer.Default[View.NameLocKey]);
						break;
				}
				MessageBox.Show(message, Localizer.Str("Synozo"),
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return true;
			}
			return false;
		}

		/// <summary>
		/// We queue asynchronous events for the main and secondary HTML editing controls to scroll to the right verse.
		/// This readonly bool fires true when those asynchronous actions are all complete.
		/// </summary>
		public bool IsFullyLoaded
		{
			get
			{
				// Each editor runs a no-op through Perform. If it does not run at once, that
				// editor still has queued work.
				bool fullyLoaded = false;
				Perform(() => fullyLoaded = true);
				if (!fullyLoaded)
					return false;
				foreach (ScriptureEditorControlOld scriptureEditorControl in SecondaryViewControls)
				{
					fullyLoaded = false;
					scriptureEditorControl.Perform(() => fullyLoaded = true);
					if (!fullyLoaded)
						return false;
				}
				return true;
			}
		}

		[Browsable(false)]
		[ReadOnly(true)]
		public string Usfm
		{
			get { return EditorControl.Usfm; }
			set
			{
				Perform(() => EditorControl.SetUsfm(value, SetSourceProperties.Normal));
			}
		}

		public bool SetSelection(VerseRef verseRef, int offset, int length)
		{
			bool exact = false;
            IHTMLElement verseRefElement = VerseRefHtmlUtilities.FindVerseRefElement(EditorControl.HtmlEditor, verseRef, ref exact);
			if (verseRefElement == null)
			    return false;
            if (!exact)
            {
                SelectUsfm(verseRefElement, 0, 0);
                // If an exact verse match is not found, the caret still goes to the nearest
                // element, but failure is reported.
                return false;   // wanted a verse range, got an editable section or the first verse of a chapter
            }
			return SelectUsfm(verseRefElement, offset, length);
		}

		/// <summary>
		/// Obtain Html pointers and Usfm offsets and call HtmlUtilities.SelectUsfm to set our pane's selection.
		/// </summary>
		private bool SelectUsfm(IHTMLElement verseRefElement, int offset, int length)
		{
			VerseRef actualVerseRef = VerseRefHtmlUtilities.GetReferenceForElement(verseRefElement, loadedRef.Book, loadedRef.Versification);
			IMarkupPointer posStart = HtmlUtilities.GetStartPointer(verseRefElement);
			// The offset is never allowed to fall before the end of the verse marker.
			bool exact = UsfmHtmlUtilities.SeekUsfmPosition(posStart, Math.Max(CalculateMinumumVerseOffset(actualVerseRef), offset), null);
			IMarkupPointer posEnd = HtmlUtilities.DuplicatePointer(posStart);
			if (exact)
				exact = UsfmHtmlUtilities.SeekUsfmPosition(posEnd, length, null);

			// Also set the secondary view if applicable
			for (int i = 0; i < SecondaryViewControls.Count; i++)
			{
				ScriptureEditorControlOld secondaryControl = SecondaryViewControls[i];
				SplitContainer splitContainer = splitContainers[i];
				secondaryControl.Perform(() =>
				{
						// This reference comes from the main pane's element, so secondary panes
						// use the resolved verse and not the requested one.
						if (actualVerseRef != null && secondaryControl.SetSelection(actualVerseRef, offset, length))
						{
							splitContainer.Panel2Collapsed = false;
							if (!exact)
								secondaryControl.Focus();
						}
				});
			}
            bool ok = HtmlUtilities.MoveToEditableRegion(posStart);
            bool ok2 = ok && HtmlUtilities.MoveToEditableRegion(posEnd);
			exact &= ok && ok2;
			IHTMLTxtRange range = HtmlUtilities.GetRangeFromPointers(posStart, posEnd);
			if (ok && ok2)
				range.select();

			return exact;
		}

		public void SetFocus()
		{
            FocusedScriptureEditorControl.EditorControl.HtmlEditor.Control.Focus();
		}

		public VerseRef BaseReference
		{
			get { return loadedRef; }
		}

		public void HighlightCaller(string callerId)
		{
			Perform(() => callerHighlighter.HighlightCaller(callerId));
		}

		public string SelectionCallerId { get { return callerHighlighter.SelectionCallerId; } }

		public EditHandlerContext EditHandlerContext { get { return this; } }

		public UsfmPane UsfmPane { get { return this; } }

		#region EditHandlerContext Members

		ScrStylesheet EditHandlerContext.ScrStylesheet { get { return ScrStylesheet; } }

		ScrText EditHandlerContext.ScriptureText { get { return scrText; } }

		void EditHandlerContext.GotoScriptureSelection(ScriptureSelection scriptureSelection)
		{
			Selection = scriptureSelection;
		}

		UsfmSelectable EditHandlerContext.UsfmSelectable { get { return this; } }

		#endregion

		#region UsfmSelectable Members

		public SelectionStyleTags SelectionStyleTags { get { return FocusedScriptureEditorControl.EditorControl.SelectionStyleTags; } }

		public EditOps EditOps { get { return FocusedScriptureEditorControl; } }

		[Browsable(false)]
		[ReadOnly(true)]
		public UsfmSelection UsfmSelection
		{
			get
			{
				IHtmlEditorAdaptor adaptor = FocusedScriptureEditorControl.EditorControl.HtmlEditor;
				IHTMLTxtRange txtRange = HtmlUtilities.GetSelection(adaptor.HtmlDocument2);
				return txtRange == null ? null : Synozo.ScriptureEditor.UsfmSelection.CreateFromTextRange(txtRange);
			}
			set
			{
				Synozo.ScriptureEditor.UsfmSelection.ApplyToUsfmPane(value, this, scrText);
			}
		}

		#endregion

		#region Implement RightClickMenuItemContext

		public void ToggleHexValue()
		{
			FocusedScriptureEditorControl.EditorControl.ToggleHexValue();
		}

		public void InsertCategory(string category)
		{
			FocusedScriptureEditorControl.SelectedText = "\\cat " + category + "\\cat*";
		}

		public void ShowMarkerDropDown()
		{
			this.markerDropdownEditHandler.HandleBackslash();
		}

		public void RoundtripUsfm(string usfm, out string xhtml, out string roundtrippedUsfm)
		{
			FocusedScriptureEditorControl.EditorControl.RoundtripUsfm(usfm, out xhtml, out roundtrippedUsfm);
		}

		#endregion

		#region For Dispose operation

		protected override void Dispose(bool disposing)
		{
			// This unhooks from sources that outlive the control and releases any held lock before
			// base disposal.
			if (iGetText != null)
				iGetText.TextChanged -= iGetText_TextChanged;

			foreach (AnnotationSource annotationSource in annotationSources)
				annotationSource.AnnotationsChanged -= annotationSource_AnnotationsChanged;

			if (textLock != null)
			{
				textLock.Release();
				textLock = null;
			}
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private UsfmEditorControl uiUsfmEditorControl;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.uiUsfmEditorControl = new Synozo.ScriptureEditor.UsfmEditorControl();
			this.SuspendLayout();
			// 
			// uiUsfmEditorControl
			// 
			this.uiUsfmEditorControl.AutomaticReformating = true;
			this.uiUsfmEditorControl.BackColor = System.Drawing.Color.White;
			this.uiUsfmEditorControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uiUsfmEditorControl.KeyboardZoomEnabled = true;
			this.uiUsfmEditorControl.Location = new System.Drawing.Point(0, 0);
			this.uiUsfmEditorControl.Margin = new System.Windows.Forms.Padding(2);
			this.uiUsfmEditorControl.Name = "uiUsfmEditorControl";
			this.uiUsfmEditorControl.Size = new System.Drawing.Size(296, 253);
			this.uiUsfmEditorControl.TabIndex = 0;
			// 
			// ScriptureEditorControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.uiUsfmEditorControl);
			this.Name = "ScriptureEditorControl";
			this.Size = new System.Drawing.Size(296, 253);
			this.ResumeLayout(false);

		}
		#endregion

	}
}
