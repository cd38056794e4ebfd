using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Utilities;
using NetLoc;
using System.Drawing;
using System.Diagnostics;
using Synozo;
using Synozo.SafeMode;
using Synozo.FormattedEditor;
using Synozo.ScriptureEditor.EditHandlers;

namespace Synozo.ScriptureEditor
{
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly")]
	public class ScriptureEditorControl : UserControl, RightClickMenuItemContext, UsfmSelectable
	{
		ScrText scrText;
		IGetText getText;
		IPutText putText;
		bool byChapter;
		UsfmEditorTextLoader textLoader;
        readonly List<IScriptureEditorRightClickMenuItem> rightClickMenuItems = new List<IScriptureEditorRightClickMenuItem>();
        VerseRef previousRef;

		public ScriptureEditorControl()
		{
			InitializeComponent();

			// Pane events are re-raised with this control as sender. The events start with empty
			// delegates, so invoking them here needs no null check.
			uiMultiPaneControl.ReferenceChanged += delegate { ReferenceChanged(this, EventArgs.Empty); };
			uiMultiPaneControl.SelectionChanged += delegate { SelectionChanged(this, EventArgs.Empty); };
			uiMultiPaneControl.EditableChanged += delegate { EditableChanged(this, EventArgs.Empty); };
			uiMultiPaneControl.CreateContextMenu += delegate(object s, CreateContextMenuEventArgs e) { CreateContextMenu(this, e); };
			uiMultiPaneControl.LinkClicked += delegate(object s, EditHandlers.LinkClickedEventArgs e) { LinkClicked(this, e); };
		}

		public bool AutoSaveChanges { get; set; }

		/// <summary> 
		/// Retrieve text from a data source and load it into the UI.
		/// </summary>
		/// <param name="scrText">The project text.</param>
		/// <param name="getText">Source of the text to display.</param>
		/// <param name="putText">Destination for edits; only used when the view can be edited.</param>
		/// <param name="view">The view to display the text in.</param>
		/// <param name="initialVerseRef">The reference to show first.</param>
		/// <param name="byChapter">True to load a chapter at a time.</param>
		public void LoadText(ScrText scrText, IGetText getText, IPutText putText,
			ScriptureView view, VerseRef initialVerseRef, bool byChapter)
		{
			this.scrText = scrText;
			this.getText = getText;
			this.putText = putText;
			// A project that requires editing by chapter overrides the caller's byChapter, but
			// only for a view with XsltReverse. A view without XsltReverse cannot save, so it may
			// still load a whole book.
			if (ProjectUser.MustEditByChapter(scrText, initialVerseRef.Book) && view.XsltReverse != null)
				byChapter = true;
			this.byChapter = byChapter;

			// Each load builds a new loader. The previous one is disposed and cleared first,
			// because the View setter calls LoadText again on a live control.
			if (textLoader != null)
			{
				textLoader.Dispose();
				textLoader = null;
			}

			uiMultiPaneControl.Setup(scrText, view);

			// Wrap getText with a normalizing IGetText.
			NormalizingGetText normalizingGetText = new NormalizingGetText(getText, scrText, view.Settings.PreserveWhitespace);
			// putText is passed only when the view has XsltReverse. Without XsltReverse the loader
			// gets null and has no destination for edits.
			this.textLoader = new UsfmEditorTextLoader(
				this.uiMultiPaneControl,
				normalizingGetText,
				view.XsltReverse == null ? null : putText,
				scrText.Versification,
				view.Settings.DoMapping,
				this.SaveRequested);
			
			this.textLoader.EditBlocked += new EventHandler<EditBlockedEventArgs>(textLoader_EditBlocked);
			this.textLoader.SaveError += new EventHandler<SaveErrorEventArgs>(textLoader_SaveError);
			this.textLoader.BeforeSave += new EventHandler<BeforeSaveEventArgs>(textLoader_BeforeSave);
			this.textLoader.TextPresentChanged += new EventHandler(textLoader_TextPresentChanged);
				
			// This goes through the Reference setter, which returns early while textLoader is
			// null. It must therefore stay after the loader is created.
			this.Reference = initialVerseRef;
		}

		/// <summary>
		/// Attached to editBlocked event of UsfmEditorTextLoader
		/// </summary>
		private void textLoader_EditBlocked(object sender, EditBlockedEventArgs e)
		{
			DisplayReadonlyMessage(e.EditableState);
		}

		private void textLoader_SaveError(object sender, SaveErrorEventArgs e)
		{
			MessageBox.Show(e.Message, Localizer.Str("Synozo"));
		}

		private void textLoader_TextPresentChanged(object sender, EventArgs e)
		{
			TextPresentChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// If the USFM we are trying to save looks a lot smaller than whatever the old text was then
		/// we will ask the user if they would like to revert their changes.
		/// </summary>
		private void textLoader_BeforeSave(object sender, BeforeSaveEventArgs e)
		{
			// Only a by-chapter save whose new USFM is at least 50 characters shorter than the old
			// USFM is checked. For example, old 1000 and new 950 is checked because 1000 is not
			// greater than 1000, while new 951 returns here. A book-at-a-time save is never
			// checked.
			if (e.NewUsfm.Length + 50 > e.OldUsfm.Length || !byChapter)
				return;

			VerseRef entryPoint = uiMultiPaneControl.BaseReference;
			List<VerseText> originalVerses = scrText.Parser.VerseText(e.NewUsfm, entryPoint.BookNum).ToList();
			List<VerseText> old = scrText.Parser.VerseText(e.OldUsfm, entryPoint.BookNum).ToList();

			// originalVerses holds the verses parsed from the new USFM. The prompt appears only
			// when the chapter lost four or more verses. For example, 30 old and 26 new prompts
			// because 30 is at most 30, while 27 new does not.
			if (originalVerses.Count + 4 <= old.Count)
			{
				string alertString = Localizer.Str("Recent changes caused {0} {1} in project {2} to go from {3} verses to only {4} verses. Would you like these verses to be restored?");
				string str;
                str = String.Format(alertString, entryPoint.Book, entryPoint.Chapter, ScriptureText.Name, old.Count, originalVerses.Count);

				if (MessageBox.Show(str, Localizer.Str("Synozo"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
					e.Revert = true;
			}
		}

		void DisplayReadonlyMessage(UsfmEditorTextLoader.EditableStates editableState)
		{
			string reason = null;
			switch (editableState)
			{
				case UsfmEditorTextLoader.EditableStates.PermissionRefused:
					// scrText.Editable tells the two cases apart. If the project is editable but
					// the text is read-only, the block comes from the user's permissions.
					if (scrText.Editable)
						reason = Localizer.Str("You do not have permission to edit this chapter or book. " +
							"Ask the project administrator to give you permission or " +
							"use Insert > Note to record the change you would like to make so that it can be made later.");
					else
						reason = Localizer.Str("The project you are viewing is not editable. " + 
                            "It may be a resource text or Project > Project Properties and Settings > Advanced > Editing Enabled may not be ticked.");
					break;
				case UsfmEditorTextLoader.EditableStates.Readonly:
					reason = string.Format(Localizer.Str("The current view ({0}) is not editable."), Localizer.Default[View.NameLocKey]);
					break;
                default:
                    break;
			}
			if (reason != null)
				MessageBox.Show(reason, Localizer.Str("Synozo"), MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		UsfmEditorTextLoader.SaveRequestedResult SaveRequested()
		{
			// AutoSaveChanges answers Yes without showing a dialog.
			if (this.AutoSaveChanges) // Don't prompt
				return UsfmEditorTextLoader.SaveRequestedResult.Yes;

			// Without a reference the user is not asked, and No is returned. The prompt text
			// describes No as undoing all changes.
			if (this.Reference == null)
				return UsfmEditorTextLoader.SaveRequestedResult.No;

			string msg = string.Format(Localizer.Str("{0} has changed, do you wish to save it?\nYes to save, No to undo all changes, Cancel to cancel the operation."), scrText.Name + " " + this.Reference.LocalizedBook);

			DialogResult result = MessageBox.Show(this, msg, Localizer.Str("Save Edits"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);

			switch (result)
			{
				case DialogResult.Yes:
					return UsfmEditorTextLoader.SaveRequestedResult.Yes;
				case DialogResult.No:
					return UsfmEditorTextLoader.SaveRequestedResult.No;
				default:
					// Cancel and closing the box both land here, which cancels the operation that
					// asked to save.
					return UsfmEditorTextLoader.SaveRequestedResult.Cancel;
			}
		}

		public IGetText CurrentGetText {
			get
			{
				return getText;
			}
		}
 
		/// <summary>
		/// Convert the supplied verRef to correspond to the versification of this editor's scrText.
		/// Returns a clone with the correctly versified ref.
		/// </summary>
		VerseRef CorrectVersification (VerseRef verseRef)
		{
			// The versification change mutates the ref, so the clone keeps the caller's ref
			// unchanged.
			verseRef = verseRef.Clone ();
			verseRef.ChangeVersificationWithRanges (scrText.Versification);
			// This is particularly needed when the loaded verse does not exist in our text 
			verseRef.Verse = verseRef.Verse.Split ('-') [0];
			return verseRef;
		}

		/// <summary>
		/// Returns true iff the text (if any) has been loaded.
		/// </summary>
		public bool IsFullyLoaded {
			get
			{
				bool fullyLoaded = false;
				// fullyLoaded becomes true only if Perform runs the delegate before returning.
				uiMultiPaneControl.Perform(delegate
				{
					fullyLoaded = true;
				}
				);
				return fullyLoaded;
			}
		}

		/// <summary>
		/// The ScrText we are currently displaying.
		/// </summary>
		public ScrText ScriptureText {
			get
			{
				return this.scrText;
			}
		}

		/// <summary>
		/// Return the byChapter the ScriptureEditorControl2 is currently using
		/// </summary>
		public bool ByChapter {
			get
			{
				return this.byChapter;
			}
		}

		/// <summary>
		/// The VerseRef of the base pane. The base pane is in the middle if there is
		/// more than 1.
		/// </summary>
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public VerseRef Reference {
			get
			{
				return this.uiMultiPaneControl.Reference;
			}
			set
			{
				if (value == null)
					return;
				if (this.textLoader == null)
					return;

				VerseRef verseRef = CorrectVersification (value);
				// previousRef is recorded even if loading fails below, so the View setter can fall
				// back to it when Reference is null.
				previousRef = verseRef.Clone();

				// When loading fails, listeners are still told the reference changed, and
				// Reference keeps returning the pane's current value.
				if (!this.textLoader.EnsureLoaded(verseRef, this.byChapter))
				{
					if (ReferenceChanged != null)
						ReferenceChanged(this, EventArgs.Empty);
					return;
				}

				uiMultiPaneControl.Perform(delegate
				{
					uiMultiPaneControl.Reference = verseRef;
				}
				);
			}
		}

		/// <summary>
		/// The current selection. If set and nothing is found in <see cref="ScriptureSelection.VerseRef" />, nothing happens.
		/// </summary>
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public ScriptureSelection Selection {
			get
			{
				return this.uiMultiPaneControl.Selection;
			}
			set
			{
				if (value == null)
					return;
				if (this.textLoader == null)
					return;

				// The incoming selection may use another versification. It is converted before
				// loading so the verse and offsets match this text.
				ScriptureSelection scrSel = value.ChangeVersification (scrText.Versification);
				if (!this.textLoader.EnsureLoaded(scrSel.VerseRef, this.byChapter))
				{
					if (this.SelectionChanged != null)
						this.SelectionChanged(this, EventArgs.Empty);
					return;
				}

               uiMultiPaneControl.Perform(delegate
				{
					this.SetLoadedSelection(scrSel);
				}
				);
			}
		}

		void SetLoadedSelection(ScriptureSelection scrSel)
		{
			// Form a picture of the USFM built thus far as built in the
			// UsfmMultiPaneControl.ActivePaneControl.RefreshText (i.e.
			// through ChapterExtractor.Usfm).
			string usfm = this.uiMultiPaneControl.Usfm;
			List<UsfmToken> chapterTokens = UsfmToken.Tokenize(scrText, this.uiMultiPaneControl.BaseReference.BookNum, usfm);
			StringBuilder sb = new StringBuilder();

			// Build a partial USFM string from the selected verse onward.

			ScrParserState parserState = new ScrParserState(scrText, this.uiMultiPaneControl.BaseReference);
			bool appending = false;
			for (int i = 0; i < chapterTokens.Count; i++)
			{
				// The parser state builds up token by token, so UpdateState must see every token
				// in order from the start, including those before the selected verse.
				parserState.UpdateState(chapterTokens, i);

				if (parserState.VerseRef.Equals(scrSel.VerseRef))
					appending = true;

				if (appending)
					sb.Append(chapterTokens[i].ToUsfm());
			}

			// If no token matched the verse, only the reference moves and the selected text is not
			// restored.
			if (!appending)
			{
				// Couldn't find our selection.
				this.uiMultiPaneControl.Reference = scrSel.VerseRef;
			}
			else
			{
				// Match our contexts
				int startPos = scrSel.StartPosition;  // Start where old one was located.
				int endPos = 0;
				// The search runs over the text from the selected verse onward. The resulting
				// startPos and endPos are therefore offsets from that verse, which is how
				// SetSelection receives them.
				StringUtils.MatchContexts(sb.ToString(), scrSel.ContextBefore, scrSel.SelectedText, scrSel.ContextAfter, null, ref startPos, ref endPos);

				// Go to the new location
				this.uiMultiPaneControl.SetSelection(scrSel.VerseRef, startPos, endPos - startPos);
			}
		}

		/// <summary>
		/// Listens for a request to navigate.
		/// </summary>
		/// <param name="sender">Not used.</param>
		/// <param name="e">Contains a new reference.</param>
		void uiMultiPaneControl_ScriptureSelectionGoto(object sender, ScriptureSelectionGotoEventArgs e)
		{
			this.Selection = e.ScriptureSelection;
		}

		/// <summary>
		/// The UsfmPane has all the functionality that is not specific to the view. Does not contain this control's context menu, unlike UsfmMultiPaneControl.
		/// </summary>
		public UsfmPane UsfmPane {
			get
			{
				return this.uiMultiPaneControl;
			}
		}

		/// <summary>
		/// The Cut, Copy and Paste operations for this editor. Note the other ops are also defined here, but will always be false.
		/// </summary>
		public EditOps EditOps {
			get
			{
				// The editable state is refreshed on every read, so CanCut and CanPaste are read
				// after that refresh.
				if (textLoader != null)
					textLoader.UpdateEditableState();
				return this.uiMultiPaneControl.EditOps;
			}
		}

		/// <summary>
		/// Sets focus to this editor.
		/// </summary>
		public void SetFocus()
		{
			this.uiMultiPaneControl.SetFocus();
		}

		/// <summary>
		/// Add an ISegmentAnnotationSource.
		/// </summary>
		public void AddAnnotationSource(AnnotationSource annotationSource)
		{
			this.uiMultiPaneControl.AddAnnotationSource(annotationSource);
		}

		/// <summary>
		/// Insert an ISegmentAnnotationSource at a specific index. This change is not persisted between sessions.
		/// </summary>
		public void InsertAnnotationSource(AnnotationSource annotationSource, int index)
		{
			this.uiMultiPaneControl.InsertAnnotationSource(annotationSource, index);
		}

		/// <summary>
		/// Remove an ISegmentAnnotationSource.
		/// </summary>
		public void RemoveAnnotationSource(AnnotationSource annotationSource)
		{
			this.uiMultiPaneControl.RemoveAnnotationSource(annotationSource);
		}

		/// <summary>
		/// When true, keyboard zooming of text will be enabled.
		/// </summary>
		/// <example>
		/// This sample shows how to Calls methods to enable keyboard zooming.
		/// <code>
		/// scriptureEditorControl2.KeyboardZoomEnabled = true;
		/// </code>
		/// </example>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool KeyboardZoomEnabled {
			get
			{
				return this.uiMultiPaneControl.KeyboardZoomEnabled;
			}
			set
			{
				this.uiMultiPaneControl.KeyboardZoomEnabled = value;
			}
		}

		/// <summary>
		/// After using the CopyFrom method, this gets the Zoom property
		/// of each additional view, in order.
		/// Setting this property will change the additional views of the control,
		/// if the underlying control and the number of Zooms are the same.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public double[] SecondaryViewZooms {
			get
			{
				return this.uiMultiPaneControl.SecondaryViewZooms;
			}
			set
			{
				this.uiMultiPaneControl.SecondaryViewZooms = value;
			}
		}

		/// <summary>
		/// After using the CopyFrom method, this gets the collapsed state of each
		/// additional view, in order. Setting this property will change the
		/// additional views of the control, if the underlying control and the number
		/// of values are the same.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool[] SecondaryViewCollapsed {
			get
			{
				return this.uiMultiPaneControl.SecondaryViewCollapsed;
			}
			set
			{
				this.uiMultiPaneControl.SecondaryViewCollapsed = value;
			}
		}

		/// <summary>
		/// After using the CopyFrom method, this gets the size of each additional
		/// view, in order.  Setting this property will change the additional views
		/// of the control, if the underlying control and the number of sizes are the
		/// same.  Note that when a document is collapsed, it stores the previous
		/// expanded size, not the current collapsed size, so there is no restriction
		/// on setting the size of a collapsed document. When the document is
		/// expanded, the specified size will be used.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public int[] SecondaryViewSizes {
			get
			{
				return this.uiMultiPaneControl.SecondaryViewSizes;
			}
			set
			{
				this.uiMultiPaneControl.SecondaryViewSizes = value;
			}
		}

		/// <summary>
		/// If this property is set to true, the marker dropdown will be used
		/// instead of the context popup.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool UseMarkerPopup {
			get
			{
				return this.uiMultiPaneControl.UseMarkerPopup;
			}
			set
			{
				this.uiMultiPaneControl.UseMarkerPopup = value;
			}
		}

		/// <summary>
		/// The currently focused PaneControl's ScriptureView.
		/// </summary>
		public ScriptureView FocusedPaneView {
			get
			{
				return this.uiMultiPaneControl.FocusedPaneView;
			}
		}

		/// <summary>
		/// Tell each PaneControl to refresh its AnnotationTags.
		/// </summary>
		public void RefreshAnnotations()
		{
			this.uiMultiPaneControl.RefreshAnnotations();
		}

		/// <summary>
		/// Sets the Zoom of all document controls.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public double Zoom {
			get
			{
				return this.uiMultiPaneControl.Zoom;
			}
			set
			{
				this.uiMultiPaneControl.Zoom = value;
			}
		}

		/// <summary>
		/// Get or sets the Zoom of the current document control.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public double FocusedPaneZoom {
			get
			{
				return this.uiMultiPaneControl.FocusedPaneZoom;
			}
			set
			{
				this.uiMultiPaneControl.FocusedPaneZoom = value;
			}
		}

		/// <summary>
		/// Get or sets whether dragging auto-scrolls or uses native drag images.
		/// 
		/// true: dragging auto-scrolls windows, no drag images
		/// false: dragging uses native windows no auto-scroll
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool EnableDragAndDrop {
			get
			{
				return this.uiMultiPaneControl.EnableDragAndDrop;
			}
			set
			{
				this.uiMultiPaneControl.EnableDragAndDrop = value;
			}
		}

		/// <summary>
		/// The SelectionStyleTags the ScriptureEditorControl2 is currently using.
		/// </summary>
		public SelectionStyleTags SelectionStyleTags {
			get
			{
				return this.uiMultiPaneControl.SelectionStyleTags;
			}
		}

		/// <summary>
		/// Return true iff the editor is editable.
		/// </summary>
		public bool Editable {
			get
			{
				return this.uiMultiPaneControl.Editable;
			}
		}

		/// <summary>
		/// If the ScriptureEditorControl contains multiple panes horizontally, this
        /// specifies the proportional position of the vertical splitter, which
		/// can range from 0 to 1.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public double DefaultVerticalSplitterRatio {
			get
			{
				return this.uiMultiPaneControl.DefaultVerticalSplitterRatio;
			}
			set
			{
				this.uiMultiPaneControl.DefaultVerticalSplitterRatio = value;
			}
		}

		/// <summary>
		/// If the ScriptureEditorControl contains multiple panes, this
		/// specifies the proportional position of the horizontal splitter, which
		/// can range from 0 to 1.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public double DefaultHorizontalSplitterRatio {
			get
			{
				return this.uiMultiPaneControl.DefaultHorizontalSplitterRatio;
			}
			set
			{
				this.uiMultiPaneControl.DefaultHorizontalSplitterRatio = value;
			}
		}

        /// <summary>
        /// Fires when the Reference changes.
        /// </summary>
        public event EventHandler ReferenceChanged = delegate
		{
		};

		/// <summary>
		/// Fires when the Selection changes.
		/// </summary>
		public event EventHandler SelectionChanged = delegate
		{
		};

		/// <summary>
		/// Fires when the editable state changes.
		/// </summary>
		public event EventHandler EditableChanged = delegate
		{
		};

		/// <summary>
		/// Fires when a context menu is invoked with the right mouse button.
        /// In order to provide right click menu items in the context menu,
        /// use AddRightClickMenuItem and RemoveRightClickMenuItem instead.
		/// </summary>
		public event EventHandler<CreateContextMenuEventArgs> CreateContextMenu = delegate { };

		/// <summary>
		/// Fires when a link is clicked.
		/// </summary>
		public event EventHandler<EditHandlers.LinkClickedEventArgs> LinkClicked = delegate
		{
		};

		/// <summary>
		/// Returns true iff the current editor has been modified since last save/revert.
		/// </summary>
		public bool Modified {
			get
			{
				if (this.textLoader != null)
					return this.textLoader.Modified;
				else
					return false;
			}
		}

		/// <summary>
		/// Returns true iff the current editor has text in it (i.e., it isn't blank).
		/// </summary>
		public bool TextPresent {
			get
			{
				if (this.textLoader != null)
					return this.textLoader.TextPresent;
				else
					return false;
			}
		}

		/// <summary>
		/// If the control contains unsaved data, prompts the user to save the data.
		/// </summary>
		/// <param name="closing">True when the window is closing: changes not saved are then
		/// not reloaded.</param>
		/// <returns>True if the data is saved successfully or the user did not elect
		/// to save changes, false if the operation was cancelled.</returns>
		public bool PromptAndSave(bool closing = false)
		{
            // With nothing loaded there is nothing to lose, so this counts as success.
            if (this.textLoader != null)
            {
                return this.textLoader.Save(true, closing);
            }
            return true;
		}

		public bool Save()
		{
			if (textLoader != null)
				return textLoader.Save(false);
			return true;
		}

		public void Revert()
		{
			textLoader.Revert();
		}

		/// <summary>
		/// Fires when the TextPresent property's value changes.
		/// </summary>
		public event EventHandler TextPresentChanged = delegate
		{
		};

#region UsfmSelectable

		/// <summary>
		/// The UsfmSelection, which is essentially a segment of USFM with a highlighted range.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public UsfmSelection UsfmSelection {
			get
			{
				return Synozo.ScriptureEditor.UsfmSelection.CreateFromUsfmPane(this.UsfmPane, scrText);
			}
			set
			{
				Synozo.ScriptureEditor.UsfmSelection.ApplyToUsfmPane(value, this.UsfmPane, scrText);
			}
		}

		/// <summary>
		/// If the editor is disabled, pops up a message to the user explaining why, otherwise does nothing.
		/// </summary>
		public bool ShowNotEditableWarningIfNeeded()
		{
			// With no loader or no stylesheet this returns true without a message. The Insert
			// methods then silently do nothing.
			if (textLoader == null || ScrStylesheet == null)
				return true;

			UsfmEditorTextLoader.EditableStates editableStates = textLoader.UpdateEditableState();
			if (editableStates == UsfmEditorTextLoader.EditableStates.Editable)
				return false;

			DisplayReadonlyMessage(editableStates);
			return true;
		}

		/// <summary>
		/// Prints the active pane.
		/// </summary>
		/// <param name="selectionOnly">True to print only the selection</param>
		public void DoPrint(bool selectionOnly)
		{
			uiMultiPaneControl.ActivePaneControl.HtmlEditor.Print(false);
		}

		/// <summary>
		/// Performs an insertion of the passed in note USFM marker into the editor.
		/// </summary>
		/// <param name="marker">The USFM marker for the note to be inserted.</param>
		public void InsertNote(string marker)
		{
			if (ShowNotEditableWarningIfNeeded())
				return;

			UsfmSnippetInserter.InsertNote(ScrStylesheet, this.uiMultiPaneControl.BaseReference, this, marker, ScriptureText.ChapterVerseSeparator);
		}

		/// <summary>
		/// Insert a verse number at the current location.
		/// </summary>
		public void InsertVerseNumber()
		{
			if (ShowNotEditableWarningIfNeeded())
				return;

			UsfmSnippetInserter.InsertVerseNumber(ScrStylesheet, uiMultiPaneControl.BaseReference, this);
		}

		/// <summary>
		/// Insert a figure at the current location, prompting for data.
		/// </summary>
		public void InsertFigure()
		{
			if (ShowNotEditableWarningIfNeeded())
				return;

			// Display the figure properties dialog to the user and retrieve matching
			// figure data as a USFM string.
			string sFigureData = FigurePropertiesForm.CreateFigureData(ScriptureText, this.Reference);
			// Null from the dialog means no figure data was returned, and nothing is inserted.
			if (sFigureData != null)
				UsfmSnippetInserter.InsertFigure(ScrStylesheet, this.uiMultiPaneControl.BaseReference, this, sFigureData);
		}

		/// <summary>
		/// Insert a study bible  sidebar at the current location.
		/// </summary>
		public void InsertStudyBibleSidebar()
		{
			if (ShowNotEditableWarningIfNeeded())
				return;

			// Sidebars are inserted only in study bible projects. Otherwise the call does nothing
			// and shows no message.
			if (ScriptureText.IsStudyBible)
				UsfmSnippetInserter.InsertStudyBibleSidebar(ScrStylesheet, this.uiMultiPaneControl.BaseReference, this);
		}

		/// <summary>
		/// Insert a category at the address of the cursor.
		/// </summary>
		public void InsertCategory(string category)
		{
			if (ShowNotEditableWarningIfNeeded())
				return;

			UsfmSnippetInserter.InsertCategory(ScrStylesheet, this.uiMultiPaneControl.BaseReference, this, category);
		}

#endregion

		/// <summary>
		/// The ScriptureView we are currently using.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public ScriptureView View {
			get
			{
				return this.uiMultiPaneControl.View;
			}
			set
			{
				// If the user cancels the save prompt, the view is left unchanged. Otherwise the
				// text is reloaded in the new view.
				if (!this.PromptAndSave())
					return;
				LoadText(this.scrText, this.getText, this.putText, value,
					this.Reference ?? this.previousRef ?? new VerseRef(1, 1, 1, scrText.Versification), this.byChapter);
			}
		}

		/// <summary>
		/// Get the stylesheet for the current text. May be null.
		/// </summary>
		public ScrStylesheet ScrStylesheet {
			// The stylesheet is chosen per book, so it is null until a reference exists. Every
			// insert and footnote action checks for this.
			get { return this.Reference != null ? scrText.ScrStylesheet (this.Reference.BookNum) : null; }
		}

		/// <summary>
		/// Retrieve text from a data source and load it into the UI.
		/// </summary>
		[Obsolete]
		public bool LoadText(ScrText scr, ScriptureView view, VerseRef verseRef,
			bool byChapter, bool forSmallChange)
		{
			// The project serves as both source and destination. This overload always returns
			// true.
			this.LoadText(scr, scr, scr, view, verseRef, byChapter);
			return true;
		}

		/// <summary>
		/// Retrieve text from a data source and load it into the UI.
		/// </summary>
		[Obsolete]
		public bool LoadText(ScrText scr, ScriptureView view, VerseRef verseRef,
			bool byChapter, bool forSmallChange, IGetText iGetText, IPutText iPutText, List<EditHandler> extraEditHandlers)
		{
			// extraEditHandlers and forSmallChange are not passed on. This overload always returns
			// true.
			this.LoadText(scr, iGetText, iPutText, view, verseRef, byChapter);
			return true;
		}

		/// <summary>
		/// The ScriptureEditorControl has a separate loading and filtering mechanism, 
		/// which may not catch everything being passed to it. Because losing content is one of the
		/// most critical things that can go wrong with the editor even a little uneasiness over what
		/// has been passed in is enough to warrant checking.
		/// </summary>
		/// <param name="scrText">The original scrText data source</param>
		/// <param name="chapter">The entry point the editor must match for a valid comparison</param>
		/// <param name="failureCallback">Called when the editor is not valid</param>
		public void VerifyEditorLoadsExpectedDataSource(ScrText scrText, VerseRef chapter, Action failureCallback)
		{
			if (failureCallback == null)
				throw new ArgumentNullException("failureCallback");
			if (scrText == null)
				throw new ArgumentNullException("scrText");
			if (chapter == null)
				throw new ArgumentNullException("chapter");

			// The check compares exact strings inside Perform. Any difference, including
			// whitespace, calls failureCallback after the trace.
			this.uiMultiPaneControl.Perform(delegate
			{
				string original = this.UsfmPane.Usfm;
				string expected = scrText.GetText(chapter, true, true);

				if (original != expected)
				{
					Trace.TraceInformation("##{0}", "# (FB 33002) Unexpected Content Loaded:");
					Trace.TraceInformation("Loaded = {0}", original);
					Trace.TraceInformation("Expected = {0}", expected);
					failureCallback();
				}
			}
			);
		}

        /// <summary>
        /// Add a RightClickMenuItem to the the context menu for the editor.
        /// </summary>
        public void AddRightClickMenuItem(IScriptureEditorRightClickMenuItem contextItem)
        {
            rightClickMenuItems.Add(contextItem);
        }

        /// <summary>
        /// Remove a RightClickMenuItem from the context menu. The type of the class is 
        /// used to determine which RightClickMenuItem to remove. There should be only
        /// at most 1 of each type using this API.
        /// </summary>
        public void RemoveRightClickMenuItem(Type type)
        {
            // Matching is on the exact runtime type, so derived types are kept. Every item of that
            // type is removed.
            rightClickMenuItems.RemoveAll(m => m.GetType() == type);
        }

        ScrText RightClickMenuItemContext.ScriptureText
        {
            get { return scrText; }
        }

        VerseRef RightClickMenuItemContext.Reference
        {
            // Menu items receive the verse of the current selection rather than the base pane's
            // Reference.
            get { return Selection.VerseRef; }
        }

        ScriptureSelection RightClickMenuItemContext.Selection
        {
            get { return Selection; }
        }

        /// <summary>
		/// Handle the uiMultiPaneControl's context menu event. Adds additional items to the menu.
		/// </summary>
		void uiMultiPaneControl_CreateContextMenu(object sender, CreateContextMenuEventArgs e)
		{
			e.ContextMenuStrip.Name = "ScrEditorContextMenu";
			
			AddStandardContextMenuItems(e.ContextMenuStrip);

            // RightClickMenu items can be added to forms from outside
            if (rightClickMenuItems.Count > 0)
            {
                foreach (var contextItem in rightClickMenuItems)
                {
                    // Setup runs each time the menu opens, before Text, Icon and Enabled are read,
                    // so items can reflect the current selection.
                    contextItem.Setup(this);
                    var menuItem = new ToolStripMenuItem(contextItem.Text, contextItem.Icon);
                    var subItemContext = contextItem as IScriptureEditorRightClickMenuItemWithSubItems;
                    // An item with sub-items routes every sub-item click to the same Execute, and
                    // the parent gets no click handler or shortcut.
                    if (subItemContext != null)
                    {
                        foreach (string subText in subItemContext.SubMenuItemNames)
                            menuItem.DropDownItems.Add(subText, null, subItemContext.Execute);
                    }
                    else
                    {
                        menuItem.Click += contextItem.Execute;
                        menuItem.ShortcutKeys = contextItem.Shortcut;
                    }
                    menuItem.Enabled = contextItem.Enabled;
                    menuItem.Name = contextItem.Name;
                    e.ContextMenuStrip.Items.Add(menuItem);
                }

                // The closing separator is added only when at least one custom item exists.
                var separator = new ToolStripSeparator();
                separator.Name = "PostCustomSeparator";
                e.ContextMenuStrip.Items.Add(separator);
            }

			AddScriptureInsertContextMenuItems(e.ContextMenuStrip);

			// Footnote actions appear only in the two note views, which are matched by view name.
			if (FocusedPaneView.Name == "StandardNotes" || FocusedPaneView.Name == "FormattedNotes")
			{
				AddFootnoteContextMenuItems(e.ContextMenuStrip);
			}

			// Pass the context menu through the SafeMode filters
			SafeModeEditAdapter.StoreRelevantComponents(e.ContextMenuStrip);
			SafeModeManager.Default.SetupControl(e.ContextMenuStrip);
		}

		void AddFootnoteContextMenuItems(ContextMenuStrip menu)
		{
			ToolStripMenuItem itemType = new ToolStripMenuItem(
				Localizer.Str("Convert Footnote Type"), null, ConvertFootnoteType_OnClick, Keys.None);
			itemType.Name = "ContextMenuConvertFootnoteType";
			menu.Items.Add(itemType);

			ToolStripMenuItem itemDelete = new ToolStripMenuItem(
				Localizer.Str("Delete Footnote"), null, DeleteFootnote_OnClick, Keys.None);
			itemDelete.Name = "ContextMenuDeleteFootnote";
			menu.Items.Add(itemDelete);
		}

		void ConvertFootnoteType()
		{
			if (ScrStylesheet == null)
				return;
			StyleApplicator styleApplicator = new StyleApplicator(ScrStylesheet);
			try
			{
				// The converted selection is written back to the pane. If conversion throws,
				// nothing is assigned and the text stays as it was.
				UsfmSelection = styleApplicator.ConvertNote(UsfmSelection);
			}
			catch (UnhandledNoteMarkerException e)
			{
				MessageBox.Show(this, string.Format(Localizer.Str("Unable to convert the following marker because it has no corresponding marker in the new type: {0}\nTo convert this note, remove this marker and try again."), e.Marker), Localizer.Str("Synozo"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		void DeleteFootnote()
		{
			if (ScrStylesheet == null)
				return;
			StyleApplicator styleApplicator = new StyleApplicator(ScrStylesheet);
			// The result replaces the current selection in the pane through the UsfmSelection
			// setter.
			UsfmSelection = styleApplicator.DeleteNote(UsfmSelection);
		}

		void AddScriptureInsertContextMenuItems(ContextMenuStrip menu)
		{
			// Both settings must allow it. A view that permits verse numbers but not USFM
			// insertion gets neither the separator nor the item.
			if (this.FocusedPaneView.Settings.AllowsInsertVerseNumbers && this.FocusedPaneView.Settings.AllowsUsfmInsert)
			{
				menu.Items.Add(new ToolStripSeparator() { Name = "PreInsertVerseSeparator" } );
				ToolStripMenuItem itemVerseNumber = new ToolStripMenuItem(Localizer.Str("Insert Verse Number"), null, delegate { InsertVerseNumber(); }, Keys.K | Keys.Control);
				itemVerseNumber.Name = "ContextMenuInsertVerseNumber";
				menu.Items.Add(itemVerseNumber);
			}

			// Footnote, cross reference and end note are shown or hidden together under the same
			// two settings.
			if (this.FocusedPaneView.Settings.AllowsInsertNotes && this.FocusedPaneView.Settings.AllowsUsfmInsert)
			{
				menu.Items.Add(new ToolStripSeparator() { Name = "PreInsertNoteSeparator" } );

				ToolStripMenuItem itemFootnote = new ToolStripMenuItem(Localizer.Str("Insert Footnote"), null, delegate { InsertNote("f"); }, Keys.T | Keys.Control);
				itemFootnote.Name = "ContextMenuInsertFootnote";
				menu.Items.Add(itemFootnote);

				ToolStripMenuItem itemCrossRef = new ToolStripMenuItem(Localizer.Str("Insert Cross Reference"), null, delegate { InsertNote("x"); }, Keys.T | Keys.Shift | Keys.Control);
				itemCrossRef.Name = "ContextMenuInsertCrossRef";
				menu.Items.Add(itemCrossRef);

				ToolStripMenuItem itemEndNote = new ToolStripMenuItem(Localizer.Str("Insert End Note"), null, delegate { InsertNote("fe"); }, Keys.None);
				itemEndNote.Name = "ContextMenuInsertEndNote";
				menu.Items.Add(itemEndNote);
			}
		}

		/// <summary>
		/// Adds the cut/copy/paste menu items as these will not be handled by the context menu/shortcut.
		/// </summary>
		void AddStandardContextMenuItems(ContextMenuStrip menu)
		{
            menu.Items.Add(new ToolStripSeparator() { Name = "PreStandardSeparator" } );

			ToolStripMenuItem itemCut = new ToolStripMenuItem(Localizer.Str("Cut"), null, 
				delegate (object a, EventArgs b) {this.EditOps.Cut();}, Keys.X | Keys.Control);
			// Cut and Copy also need non-empty selected text, not just the edit ops' permission.
			itemCut.Enabled = this.EditOps.CanCut && !String.IsNullOrEmpty(this.Selection.SelectedText);
			itemCut.Name = "ContextMenuCut";
			menu.Items.Add(itemCut);

			ToolStripMenuItem itemCopy = new ToolStripMenuItem(Localizer.Str("Copy"), null, 
				delegate (object a, EventArgs b) {this.EditOps.Copy();}, Keys.C | Keys.Control);
			itemCopy.Enabled = this.EditOps.CanCopy && !String.IsNullOrEmpty(this.Selection.SelectedText);
			itemCopy.Name = "ContextMenuCopy";
			menu.Items.Add(itemCopy);

			ToolStripMenuItem itemPaste = new ToolStripMenuItem(Localizer.Str("Paste"), null, 
				delegate (object a, EventArgs b){ this.EditOps.Paste();}, Keys.V | Keys.Control);
			// Paste needs text on the clipboard, whatever CanPaste says.
			itemPaste.Enabled = this.EditOps.CanPaste && Clipboard.ContainsText();
			menu.Items.Add(itemPaste);
			itemPaste.Name = "ContextMenuPaste";

            menu.Items.Add(new ToolStripSeparator() { Name = "PostStandardSeparator" } );
		}

		/// <summary>
		/// Clean up any resources being used
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();

			// The loader is released on every Dispose call. After it is cleared, Modified and
			// TextPresent read false and Save and PromptAndSave return true.
			if (this.textLoader != null)
			{
				this.textLoader.Dispose();
				this.textLoader = null;
			}
			base.Dispose(disposing);
		}

	#region Component Designer generated code

		System.ComponentModel.IContainer components;
		UsfmMultiPaneControl uiMultiPaneControl;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>

		void InitializeComponent()
		{
			this.uiMultiPaneControl = new UsfmMultiPaneControl();
			this.SuspendLayout();
			// 
			// uiMultiPaneControl
			// 
			this.uiMultiPaneControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uiMultiPaneControl.Location = new System.Drawing.Point(0, 0);
			this.uiMultiPaneControl.Name = "uiMultiPaneControl";
			this.uiMultiPaneControl.Size = new System.Drawing.Size(269, 267);
			this.uiMultiPaneControl.TabIndex = 0;
			this.uiMultiPaneControl.ScriptureSelectionGoto += new EventHandler<ScriptureSelectionGotoEventArgs>(uiMultiPaneControl_ScriptureSelectionGoto);
			this.uiMultiPaneControl.CreateContextMenu += new EventHandler<CreateContextMenuEventArgs>(uiMultiPaneControl_CreateContextMenu);
			// 
			// ScriptureEditorControl2
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.uiMultiPaneControl);
			this.Name = "ScriptureEditorControl2";
			this.Size = new System.Drawing.Size(269, 267);
			this.ResumeLayout(false);
		}

		private void ConvertFootnoteType_OnClick(object sender, EventArgs ev)
		{
			ConvertFootnoteType();
		}

		private void DeleteFootnote_OnClick(object sender, EventArgs ev)
		{
			DeleteFootnote();
		}
	#endregion
	}
}
