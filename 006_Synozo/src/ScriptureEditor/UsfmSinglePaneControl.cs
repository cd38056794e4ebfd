/*
 * Hosts USFM scripture text in a WinForms HTML editor by converting it to XHTML and back through a
 * UsfmXhtmlConverter. LoadUsfm must run before most other members, because it stores the text,
 * view, converter and base reference that selection, stylesheet lookup, the round-trip check and
 * the edit handlers all read. It rebuilds the edit handlers and the base HTML only when the text,
 * view or CSS changes, and then sets the source. Editor HTML events drive UpdateCurrentReference,
 * which tracks the verse at the caret and raises ReferenceChanged. Both edits and source
 * replacement surface as UsfmChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using NetLoc;
using Synozo.FormattedEditor;
using Synozo.Keyboarding;
using Synozo.ScriptureEditor.CallerHighlighting;
using Synozo.ScriptureEditor.EditHandlers;
using Utilities;
using quavitra;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using LinkClickedEventArgs = Synozo.ScriptureEditor.EditHandlers.LinkClickedEventArgs;

namespace Synozo.ScriptureEditor
{
	[WMClass("synozo", "Synozo")]
	public class UsfmSinglePaneControl : FormattedEditorControl, UsfmPane, EditHandlerContext, EditOps, CallerHighlightSynchronizable, UsfmSelectable
	{
		private ScrText scrText;
		private ScriptureView view;
		private string css;
		/// <summary>
		/// Supplies the book and versification used to resolve editor elements into verse
		/// references; it is null until LoadUsfm runs.
		/// </summary>
		private VerseRef baseVerseRef;
		/// <summary>
		/// Kept so the AnnotationsMapped subscription can be removed when a different converter is
		/// loaded.
		/// </summary>
		private UsfmXhtmlConverter usfmXhtmlConverter;
		private List<EditHandler> editHandlers;
		private SelectionStyleTagsImpl selectionStyleTagsImpl;

		/// <summary>
		/// The reference for the user's caret, or the start of their selection if they have one.
		/// </summary>
		private VerseRef currentVerseRef;
		/// <summary>
		/// These handlers are kept in fields because later code reaches them after creation. Each
		/// call to CreateEditHandlers replaces them.
		/// </summary>
		private AnnotationToolTipEditHandler annotationToolTipEditHandler;
		private AnnotationClickEditHandler annotationClickEditHandler;
		private MarkerDropdownEditHandler markerDropdownEditHandler;
		/// <summary>
		/// Per-pane switch for the marker popup; the popup is enabled only when both this flag and
		/// the view setting are true.
		/// </summary>
		private bool useMarkerPopup = true;
		private readonly DragDropEnabler dragDropEnabler;
		private readonly AltXHandler altXHandler;
		private readonly CallerHighlighter callerHighlighter;
		private KeyboardHelper keyboardHelper;
		private IContainer components = null;

		public UsfmSinglePaneControl()
		{
			InitializeComponent();
			Localizer.Ctrl(this);

			HtmlEditor.AcceptsTab = true;
			UseNewXhtmlMethod = true;

			// Handlers are wired here, before any content loads, so the first LoadUsfm already
			// raises SelectionChanged, ReferenceChanged and UsfmChanged.
			HtmlEditor.HtmlEvent += HtmlEditor_HtmlEvent;
			ContentEdited += UsfmSinglePaneControl_ContentEdited;
			SourceChanged += UsfmSinglePaneControl_SourceChanged;
			// The anonymous delegate re-raises the event with this pane as sender; having no name,
			// it cannot be unsubscribed.
			ContextMenuEditHandler.CreateContextMenu += delegate(object s, CreateContextMenuEventArgs e) { CreateContextMenu(this, e); };

			HtmlUtilities.PreventControlSelection(HtmlEditor);

			callerHighlighter = new CallerHighlighter(HtmlEditor);
			dragDropEnabler = new DragDropEnabler(HtmlEditor);
			altXHandler = AltXHandler.Handle(this);
		}

		public void LoadUsfm(ScrText scrText, ScriptureView view, UsfmXhtmlConverter usfmXhtmlConverter, ScrStylesheet scrStylesheet, VerseRef baseVerseRef, string usfm)
		{
			// Unhooking the old converter stops it from pushing annotation maps into handlers that
			// are about to be replaced.
			if (this.usfmXhtmlConverter != null)
			{
				this.usfmXhtmlConverter.AnnotationsMapped -= usfmXhtmlConverter_AnnotationsMapped;
				this.usfmXhtmlConverter = null;
			}

			// On the first call this.scrText is null, so the condition short-circuits and the
			// still-null view field is never dereferenced.
			bool contextChanged = ((this.scrText != scrText) || (!this.view.Equals(view)));

			bool referenceChanged = (!object.Equals(this.baseVerseRef, baseVerseRef));
			// The CSS depends on the new converter and the current Zoom. Comparing the strings
			// means a zoom or stylesheet change alone forces a full rebuild.
			string newCss = usfmXhtmlConverter.GetCss(Zoom);
			bool cssChanged = (newCss != css);

			this.scrText = scrText;
			this.view = view;
			this.usfmXhtmlConverter = usfmXhtmlConverter;
			usfmXhtmlConverter.AnnotationsMapped += usfmXhtmlConverter_AnnotationsMapped;
			this.baseVerseRef = baseVerseRef;
			this.css = newCss;
			// Rebuilt on every load so style tags always reflect the stylesheet passed in, even
			// when the HTML is not rebuilt.
			selectionStyleTagsImpl = new SelectionStyleTagsImpl(HtmlEditor, scrStylesheet);

			if (contextChanged || cssChanged)
			{
				// EditorBaseHtml carries a {$CSS} placeholder that receives the converter's
				// stylesheet.
				string fullHtml = EditorBaseHtml.Replace("{$CSS}", css);
				if (scrText.Vertical)
				{
					// This is the magic sauce to get IE9 to render vertical text nicely
					fullHtml = fullHtml.Replace("<!-- META -->", "<meta http-equiv=\"X-UA-Compatible\" content=\"IE=8\" >");
				}
				// The handler list must exist before Setup, which receives it. Read-only mode is
				// applied after Setup so it acts on the new document.
				CreateEditHandlers();
				Setup(editHandlers, fullHtml, usfmXhtmlConverter.Reversible);
				if (view.Settings.BodyReadonly)
					MakeReadOnly();
			}

			// A new base reference discards both selection and undo, since old positions belong to
			// another passage. Reloading the same passage keeps the selection.
			SetSource(usfm, referenceChanged ? SetSourceProperties.KeepNeither : SetSourceProperties.KeepSelection);

			// Clearing this makes the next selection change raise ReferenceChanged even if the
			// caret lands in the same verse as before.
			currentVerseRef = null;

			if (keyboardHelper != null)
				keyboardHelper.Dispose();

			// A fresh keyboard helper is bound to the loaded text's name; it is activated
			// immediately only if the pane already has focus.
			keyboardHelper = KeyboardHelper.Create(this, scrText.Name);
			if (Focused)
				keyboardHelper.ActivateKeyboard();
		}

		public event EventHandler<ScriptureSelectionGotoEventArgs> ScriptureSelectionGoto = delegate { };
		public event EventHandler<CreateContextMenuEventArgs> CreateContextMenu = delegate { };

		public UsfmXhtmlConverter UsfmXhtmlConverter
		{
			get { return usfmXhtmlConverter; }
		}

		public ScriptureView View
		{
			get { return view; }
		}

		/// <summary>
		/// Handlers are added in a fixed order and passed to Setup in that order. The
		/// partially-editable handler comes first when enabled, and the auto verse number handler
		/// comes last.
		/// </summary>
		private void CreateEditHandlers()
		{
			editHandlers = new List<EditHandler>();

	        if (view.Settings.PartiallyEditableText)
	            editHandlers.Add(new PartiallyEditableEditHandler(this, this));

			editHandlers.Add(new NextPrevVerseEditHandler(this, this));

	        // The popup flag combines the view setting with the pane's own switch. The last
	        // argument is true only when Enter is allowed but smart Enter is off.
	        markerDropdownEditHandler = new MarkerDropdownEditHandler(
	            this,
	            this,
	            new MarkerItemSource(ScrStylesheet, MarkerItemSource.Modes.Character),
	            new MarkerItemSource(ScrStylesheet, MarkerItemSource.Modes.Paragraph),
	            (view.Settings.UseMarkerPopup && useMarkerPopup),
	            true,
	            (!view.Settings.SmartEnter && view.Settings.AllowsEnter)
	            );
			editHandlers.Add(markerDropdownEditHandler);

			// Annotation tooltips use the text's default font and direction, so they render in the
			// script being edited.
			annotationToolTipEditHandler = new AnnotationToolTipEditHandler(this, new Font(scrText.DefaultFont, scrText.DefaultFontSize), scrText.RightToLeft);
			editHandlers.Add(annotationToolTipEditHandler);

			annotationClickEditHandler = new AnnotationClickEditHandler(this, this);
            editHandlers.Add(annotationClickEditHandler);

			// One font instance is shared by the caller and note callee tooltips.
			Font calloutFont = new Font(scrText.DefaultFont, scrText.DefaultFontSize);
			editHandlers.Add(new CallerToolTipEditHandler(this, calloutFont, scrText.RightToLeft));
			editHandlers.Add(new NoteCalleeToolTipEditHandler(this, calloutFont, scrText.RightToLeft));
			editHandlers.Add(new FigureEditHandler(this, this));

			editHandlers.Add(new KeyPressEditHandler(
				this,
				this,
				view.Settings.AllowsEnter,
				view.Settings.AllowsBackslash,
				view.Settings.PreserveWhitespace,
                view.Settings.SmartEnter
				));

			LinkClickedEditHandler linkClickedEditHandler = new LinkClickedEditHandler(this, this);
			// Link clicks are forwarded through this pane's LinkClicked event with this pane as
			// sender.
			linkClickedEditHandler.LinkClicked += linkClickedEditHandler_LinkClicked;
			editHandlers.Add(linkClickedEditHandler);
			editHandlers.Add(new DoubleClickEditHandler(this, this));
			editHandlers.Add(new AutoCorrectEditHandler(this, scrText));
			editHandlers.Add(new CallerClickedEditHandler(this, this));
			editHandlers.Add(new NoteCalleeClickedEditHandler(this, this));
			editHandlers.Add(new InsertStudyBibleCategoryEditHandler(this, this));

			if (view.Settings.AutoVerseNumbers)
				editHandlers.Add(new AutoVerseNumberEditHandler(this, this));
		}

		public event EventHandler<LinkClickedEventArgs> LinkClicked = delegate { };

		private void linkClickedEditHandler_LinkClicked(object sender, LinkClickedEventArgs e)
		{
			LinkClicked(this, e);
		}

		private void usfmXhtmlConverter_AnnotationsMapped(object sender, AnnotationsMappedEventArgs e)
		{
            // Both annotation handlers receive the same map each time the converter remaps
            // annotations.
            annotationClickEditHandler.AnnotationMap = e.AnnotationMap;
			annotationToolTipEditHandler.AnnotationMap = e.AnnotationMap;
		}

		protected override object ConvertXhtmlToSource(string xhtml)
		{
			return usfmXhtmlConverter.XhtmlToUsfm(xhtml);
		}

		protected override string ConvertSourceToXhtml(object source)
		{
			// Source is expected to be a USFM string; a non-string source reaches the converter as
			// null.
			return usfmXhtmlConverter.UsfmToXhtml(source as string);
		}
		protected override void ApplyZoom()
		{
			// Zoom is applied by swapping in CSS regenerated for the new Zoom, not by reloading
			// content.
			Perform(delegate
			            	{
			            		ChangeCss(usfmXhtmlConverter.GetCss(Zoom));
			            	});
		}

		protected override SelectionRestorer CreateSelectionRestorer()
		{
			// Whitespace-preserving views use the base restorer; other views use a USFM-aware
			// restorer, since positions in normalized USFM differ from raw HTML positions.
			if (view.Settings.PreserveWhitespace)
			{
				return base.CreateSelectionRestorer();
			}
			else
			{
				return new UsfmSelectionRestorer(HtmlEditor);
			}
		}

		/// <summary>
		/// Produces a three-part dump of the current USFM, its fresh XHTML conversion and the
		/// editor's HTML, for comparing the conversion stages.
		/// </summary>
		protected override string GetDebuggingSource()
		{
			var result = new StringBuilder();

			string usfm = Usfm;
			result.AppendLine("USFM------------------------------------");
			result.AppendLine(usfm);
			result.AppendLine("XHTML-----------------------------------");
			result.AppendLine(UsfmXhtmlConverter.UsfmToXhtml(usfm));
			result.AppendLine("HTML-----------------------------------");
			result.AppendLine(base.GetDebuggingSource());

			return result.ToString();
		}

		#region UsfmPane Members

		[Browsable(false)]
		public VerseRef Reference
		{
			// Null after each LoadUsfm until a selection change resolves a verse.
			get
			{ return currentVerseRef; }
			set
			{
				Perform(
					delegate
						{
							bool foundReference = false;
							// The found flag is not used here; only whether an element exists
							// matters.
							IHTMLElement verseRefElement = VerseRefHtmlUtilities.FindVerseRefElement(HtmlEditor, value, ref foundReference);
							if (verseRefElement == null)
								return;

							// Places a caret at the verse start. SelectUsfm raises offset 0 to the
							// minimum offset past the verse marker.
							SelectUsfm(verseRefElement, 0, 0);

							// Only on the Firefox path is the reference refreshed directly.
							// Otherwise currentVerseRef changes only through selectionchange
							// handling.
							if (utils.IsFirefox(HtmlEditor))
								UpdateCurrentReference();
						});
			}
		}

		/// <summary>
		/// Seeks the start pointer past the verse marker and offset, then seeks a copy of it by
		/// length. The end seek is skipped if the start seek fails. The range is selected only if
		/// both pointers reach editable text, but it is scrolled into view either way. The return
		/// value reports only whether the seeks succeeded.
		/// </summary>
		private bool SelectUsfm(IHTMLElement verseRefElement, int offset, int length)
		{
			VerseRef verseRef = VerseRefHtmlUtilities.GetReferenceForElement(verseRefElement, baseVerseRef.Book, baseVerseRef.Versification);

			IMarkupPointer startPointer = HtmlUtilities.GetStartPointer(verseRefElement);
			bool pointersAreValid = UsfmHtmlUtilities.SeekUsfmPosition(
				startPointer, Math.Max(CalculateMinumumVerseOffset(verseRef), offset), null);

			IMarkupPointer endPointer = HtmlUtilities.DuplicatePointer(startPointer);
			if (pointersAreValid)
				pointersAreValid = UsfmHtmlUtilities.SeekUsfmPosition(endPointer, length, null);

			bool pointersAreEditable = HtmlUtilities.MoveToEditableRegion(startPointer) && HtmlUtilities.MoveToEditableRegion(endPointer);

			IHTMLTxtRange range = HtmlUtilities.GetRangeFromPointers(startPointer, endPointer);
			if (pointersAreEditable)
				range.select();
			HtmlScrollUtilities.ScrollIntoViewWithContext(range, 1);
			return pointersAreValid;
		}

		/// <summary>
		/// Examples: verse "12" gives 2 + 4 = 6; chapter "10" verse "0" gives 2 + 4 = 6; chapter
		/// "1" verse "0" in book "GEN" gives 3 + 5 = 8.
		/// </summary>
		private int CalculateMinumumVerseOffset(VerseRef verseRef)
		{
			// i'm trying to select the very first verse[0:1], so the structure is:
			// \c 1
			// \v 0 <book>
			const int charachtersBeforeBook = 5;

			// if we're given a number less than this then we just want the verse before this to be selected
			// this is the chapter case, so the structure is:
			// \c <chapter num>
			// \v 0
			const int charachtersBeforeVerse = 4;

			if (verseRef.Verse == "0" && verseRef.Chapter == "1")
				return verseRef.Book.Length + charachtersBeforeBook;

			if (verseRef.Verse == "0")
				return verseRef.Chapter.Length + charachtersBeforeVerse;

			return verseRef.Verse.Length + charachtersBeforeVerse;

		}

		public event EventHandler ReferenceChanged = delegate { };

		[Browsable(false),ReadOnly(true)]
		public string Usfm
		{ 
			// Null whenever Source is not a string.
			get { return Source as string; }
			set
			{
				// Unlike LoadUsfm, this keeps both the selection and the undo history.
				SetSource(value, SetSourceProperties.KeepSelectionAndUndo);
			}
		}

		[Browsable(false)]
		public ScriptureSelection Selection
		{
			get
			{
				IHTMLTxtRange range = HtmlUtilities.GetSelection(HtmlEditor.HtmlDocument2);
				if (range == null)
				{
					// With no editor selection, the whole base reference stands in as the
					// selection; before any load the result is null.
					if (baseVerseRef != null)
						return new ScriptureSelection(new VerseRef(baseVerseRef));
					return null;
				}
				else
				{
					return VerseRefHtmlUtilities.ConvertRangeToScriptureSelection(baseVerseRef, range);
				}
			}
		}

		[Browsable(false)]
		public ScrStylesheet ScrStylesheet
		{
			// Depends on scrText and baseVerseRef, so it can only be read after LoadUsfm.
			get { return scrText.ScrStylesheet(baseVerseRef.BookNum); }
		}

		public bool SetSelection(VerseRef verseRef, int offset, int length)
		{
			bool isSnippet = false;
			IHTMLElement verseRefElement = VerseRefHtmlUtilities.FindVerseRefElement(HtmlEditor, verseRef, ref isSnippet);
			if (verseRefElement == null)
				return false;
			// When the element is not a snippet match, the caret still moves to the verse start,
			// but false is returned and the offset and length are ignored.
			if (!isSnippet)
			{
				SelectUsfm(verseRefElement, 0, 0);
				return false;
			}
			return SelectUsfm(verseRefElement, offset, length);
		}

		public event EventHandler SelectionChanged = delegate { };

		public event EventHandler<FocusNotifyEventArgs> FocusNotify = delegate { };

		public event EventHandler UsfmChanged = delegate { };

		#endregion

		[Browsable(false)]
		public ScrText ScriptureText
		{
			get { return scrText; }
		}

		[Browsable(false)]
		public VerseRef BaseReference
		{
			get { return baseVerseRef; }
		}

		private void HtmlEditor_HtmlEvent(object s, HtmlEventArgs e)
		{
			// The reference is updated before SelectionChanged fires, so subscribers reading
			// Reference see the new verse.
			if (e.Event.EventType == "selectionchange")
			{
				UpdateCurrentReference();
				SelectionChanged(this, EventArgs.Empty);
			}

			// Focus, key presses and clicks report false here; only the read-only enforcement path
			// passes the key-press flag through.
			if (e.Event.EventType == "focusin" || e.Event.EventType == "keypress" || e.Event.EventType == "click")
				FocusNotify(this, new FocusNotifyEventArgs(false));
		}

		private void UsfmSinglePaneControl_ContentEdited(object sender, EventArgs e)
		{
			UsfmChanged(this, EventArgs.Empty);
		}

		private void UsfmSinglePaneControl_SourceChanged(object sender, SourceChangedEventArgs e)
		{
			UsfmChanged(this, EventArgs.Empty);
		}

		private void UpdateCurrentReference()
		{
			IHTMLTxtRange range = HtmlUtilities.GetSelection(HtmlEditor.HtmlDocument2);
			if (range == null)
				return;

			VerseRef verseRef = VerseRefHtmlUtilities.GetVerseRefForPointer(HtmlUtilities.GetStartPointer(range), baseVerseRef);
			// A position that resolves to no verse leaves the previous reference in place.
			if (verseRef != null)
			{
				if (currentVerseRef == null || !verseRef.Equals(currentVerseRef))
				{
					currentVerseRef = verseRef;
					if (ReferenceChanged != null)
						ReferenceChanged(this, EventArgs.Empty);
				}
			}
		}

		protected override void CheckRoundtripIntegrity(object source, object roundTrippedSource)
		{
			// Both sides are normalized with the same stylesheet, whitespace and direction
			// settings, so formatting-only differences are not reported.
			string normalizedSource = UsfmToken.NormalizeUsfm(scrText.ScrStylesheet(baseVerseRef.BookNum), source.ToString(), view.Settings.PreserveWhitespace, scrText.RightToLeft);
			string normalizedThen = UsfmToken.NormalizeUsfm(scrText.ScrStylesheet(baseVerseRef.BookNum), roundTrippedSource.ToString(), view.Settings.PreserveWhitespace, scrText.RightToLeft);

			// A mismatch is only printed as debugging output; nothing is thrown or rolled back.
			if (normalizedSource != normalizedThen)
			{
                UsfmEditorControl.PrintRoundtripDebugInfo(normalizedSource, normalizedThen);
			}
		}

		private void UsfmSinglePaneControl_BeforeReadOnlyEnforced(object sender, ReadonlyEnforcedEventArgs args)
		{
			FocusNotify(this, new FocusNotifyEventArgs(args.ForKeyPressed));
		}

		public void GotoScriptureSelection(ScriptureSelection scriptureSelection)
		{
			// Only raises the event; the subscriber is responsible for moving the selection.
			ScriptureSelectionGoto(this, new ScriptureSelectionGotoEventArgs(scriptureSelection));
		}

		public void ReformatNow()
		{
			Reformat();
		}

		[Browsable(false)]
		public SelectionStyleTags SelectionStyleTags
		{
			get { return selectionStyleTagsImpl; }
		}

		[Browsable(false)]
		public UsfmSelectable UsfmSelectable
		{
			get { return this; }
		}

		[Browsable(false)]
		public bool CanCut
		{
			// Cutting needs an editable pane and a selection whose type is not "None"; copying
			// below does not require Editable.
			get { return Editable && HtmlEditor.HtmlDocument2 != null && HtmlEditor.HtmlDocument2.GetSelection() != null && HtmlEditor.HtmlDocument2.GetSelection().SelectionType != "None"; }
		}

		[Browsable(false)]
		public bool CanCopy
		{
			get { return HtmlEditor.HtmlDocument2 != null && HtmlEditor.HtmlDocument2.GetSelection() != null && HtmlEditor.HtmlDocument2.GetSelection().SelectionType != "None"; }
		}

		[Browsable(false)]
        public bool CanPaste
        {
            get
            {
                bool result;
                // Reading the clipboard can throw when another process holds it, so any failure
                // counts as nothing to paste.
                try
                {
                    result = (Editable) && Clipboard.ContainsText();
                }
                catch (Exception)
                {
                    result = false;
                }
                return result;
            }
        }

		public void ToggleHexValue()
		{
			altXHandler.ToggleHexValue();
		}

		public void HighlightCaller(string callerId)
		{
			// Runs inside Perform, like the other operations on the editor document.
			Perform(delegate { callerHighlighter.HighlightCaller(callerId); });
		}

		[Browsable(false)]
		public string SelectionCallerId
		{
			get { return callerHighlighter.SelectionCallerId; }
		}

		private void UsfmSinglePaneControl_HtmlLoaded(object sender, EventArgs e)
		{
			// A reloaded document loses its highlight markup, so the current caller highlight is
			// applied again.
			callerHighlighter.ReapplyHighlight();
		}

		#region #UsfmSelection Members

		[Browsable(false),ReadOnly(true)]
		public UsfmSelection UsfmSelection
		{
			get { return UsfmSelection.CreateFromHtmlEditor(HtmlEditor); }
			set {
				ScriptureSelection newSelection;
				string newUsfm;
				// The selection is converted into replacement USFM and a target selection. The
				// USFM is set first so the target exists when the goto event fires.
				value.ConvertToScriptureSelection(scrText, baseVerseRef, out newUsfm, out newSelection);
				Usfm = newUsfm;
				GotoScriptureSelection(newSelection);
			}
		}

		#endregion

		#region UsfmSelectable Members

		[ReadOnly(true), Browsable(false)]
		public bool UseMarkerPopup
		{
			get { return useMarkerPopup; }
			set
			{
				useMarkerPopup = value;
				// The handler exists only after LoadUsfm has built the edit handlers. The stored
				// flag is also read whenever the handlers are rebuilt.
				markerDropdownEditHandler.Enabled = view.Settings.UseMarkerPopup && useMarkerPopup;
			}
		}

		[Browsable(false)]
		public bool EnableDragAndDrop
		{
			get { return dragDropEnabler.EnableDragAndDrop; }
			set { dragDropEnabler.EnableDragAndDrop = value; }
		}

		#endregion

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only the designer's component container is disposed here before the base class
			// cleans up.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// UsfmSinglePaneControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Name = "UsfmSinglePaneControl";
			BeforeReadOnlyEnforced += new ReadOnlyEditHandler.ReadonlyEnforcedDelegate(UsfmSinglePaneControl_BeforeReadOnlyEnforced);
			HtmlLoaded += UsfmSinglePaneControl_HtmlLoaded;
			this.ResumeLayout(false);

		}
		#endregion

		#region UsfmPane Members


		void UsfmPane.SetFocus()
		{
			// Explicit interface member forwarding to the base class focus logic.
			base.SetFocus();
		}


		#endregion

		#region EditOps Members

		/// <summary>
		/// These explicit EditOps members forward to the base editor's undo, redo and clipboard
		/// operations without changing their behavior.
		/// </summary>
		bool EditOps.CanUndo
		{
			get { return CanUndo; }
		}

		bool EditOps.CanRedo
		{
			get { return CanRedo; }
		}

		void EditOps.Undo()
		{
			base.Undo();
		}

		void EditOps.Redo()
		{
			base.Redo();
		}

		void EditOps.Cut()
		{
			Cut();
		}

		void EditOps.Copy()
		{
			Copy();
		}

		void EditOps.Paste()
		{
			Paste();
		}


		#endregion
	}
}
