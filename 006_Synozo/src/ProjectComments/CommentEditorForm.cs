/*
 * A modal note editor that renders one comment thread as HTML, through embedded XSLT, inside
 * uiXmlEditorControl, lets the user write or edit the last comment, and saves the result through a
 * CommentManager. The editor's XML is the only live copy of the thread: the Thread property parses
 * it on each read. Each handler reads Thread, changes it, then calls DisplayThread, which writes
 * it back into the editor, re-renders it and ends with UpdateState to bring the toolbar and combo
 * boxes in line. Layout, language and assignment choices come from a settings memento in LoadState
 * and are written back by SetState when OK is clicked. Flags such as inDisplayThread and
 * ignoreLanguageChange stop control events fired by this code from running their handlers again.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using Synozo.FormattedEditor;
using Synozo.Keyboarding;
using Synozo.Properties;
using Synozo.ProjectComments.TagIcons;
using Synozo.ScriptureEditor;
using Synozo.BiblicalTerms;
using Synozo.ScriptureEditor.EditHandlers;
using Synozo.SharedSettings;
using Synozo.UsfmDiff;
using Utilities;
using Utilities.Extensions;
using Utilities.Winforms;
using NetLoc;
using quavitra;


namespace Synozo.ProjectComments
{
	[WMClass("synozo", "Synozo")]
	public partial class CommentEditorForm : Form, DialogRestorerInstance
	{
		/// <summary>
		/// Labels for the two placeholder entries that LoadAssignToCombo always puts at indices 0
		/// and 1 of uiAssignToCbx.
		/// </summary>
		private static readonly string unassignedStr = Localizer.Str("(Unassigned)");
		private static readonly string teamStr = Localizer.Str("(Team)");

		/// <summary>
		/// Raised by the "showhistory" link in the rendered thread, with the thread's verse and the
		/// current project name.
		/// </summary>
		public event Action<VerseRef, string> RequestVerseHistory;

		#region member variables

		/// <summary>
		/// Fixed positions in uiAssignToCbx. AssignToUser maps index 0 to "" and index 1 to "Team",
		/// and setAssignToStatus maps them back.
		/// </summary>
		private const int unassignedUserIndex = 0, wholeTeamUserIndex = 1, reviewedUserIndex = 2;

		/// <summary>
		/// Names of the projects the note is applied to through the Multi button. An empty list
		/// means only the current project, and uiMulti_Click clears the list when the current
		/// project is the only one chosen.
		/// </summary>
		private List<string> multiTextNames = new List<string>();
		/// <summary>
		/// Previous assignee per project name, loaded from the memento and read by
		/// uiRepeatAssignment_Click.
		/// </summary>
		private SerializableDictionary<string, string> projectAssignments = new SerializableDictionary<string, string>();
		/// <summary>
		/// Language name last chosen per project name. DisplayThread applies it to a new last
		/// comment, and an empty-block language choice updates it.
		/// </summary>
		private SerializableDictionary<string, string> projectLangs = new SerializableDictionary<string, string>();

		/// <summary>
		/// Project that supplies the CONTEXT font, size and direction placeholders in GetCss. It
		/// stays fixed even when scrText changes.
		/// </summary>
		private readonly ScrText contextScrText;
		/// <summary>
		/// Project that holds the note. ChangeScrTextTo can replace it together with
		/// commentManager.
		/// </summary>
		private ScrText scrText;
		private CommentManager commentManager;

		/// <summary>
		/// True when opening the form changed the thread's read status. OK and Cancel then raise
		/// OnAnnotationsChanged even if nothing else is saved.
		/// </summary>
		private readonly bool threadHasChangedToRead;

		/// <summary>
		/// Diff options loaded from the memento and used by RefreshDiffView to pick the view and
		/// pane layout.
		/// </summary>
		private DiffChangeStyle diffChangeStyle;
		private bool isTwoPane;

		/// <summary>
		/// Consultant-notes project used last. OnLoad moves a new consultant note there.
		/// </summary>
		private string lastConsultantNoteProject;

		/// <summary>
		/// Memento values kept so that SetState can write them back unchanged for note-type
		/// projects, where the diff pane is hidden.
		/// </summary>
		private bool showDifferences;
		private int splitterDistance;

		/// <summary>
		/// Cached shared setting, refreshed by Default_PropertyChanged. It decides whether the
		/// assign-to combo follows ReplyToUser or AssignedUser.
		/// </summary>
		private bool replyToEnabled = SynozoSharedSettingsAccessor.ReplyToEnabled;
		/// <summary>
		/// True when the thread had exactly one comment at open, that is, a note being created.
		/// </summary>
		private readonly bool threadIsNew;

		/// <summary>
		/// True between BeforeReformat and AfterReformat, so a focusin during reformatting does not
		/// switch keyboards.
		/// </summary>
		private bool inReformat;

		/// <summary>
		/// Suppresses uiLanguage_SelectedIndexChanged while code sets uiLanguage from the current
		/// selection.
		/// </summary>
		private bool ignoreLanguageChange;
		/// <summary>
		/// True while the last comment is a fresh reply. The "edit:" link sets it to false after
		/// dropping the blank reply, and SaveEdits then replaces the previous comment instead of
		/// adding one.
		/// </summary>
		private bool lastCommentNew;

		/// <summary>
		/// Delays scrolling so it runs after the editor has rendered the new XML.
		/// </summary>
		private readonly Timer timerForScrolling = new Timer();
		/// <summary>
		/// Set for the whole of DisplayThread so that combo changes made by setAssignToStatus do
		/// not re-enter uiAssignedTo_SelectedIndexChanged.
		/// </summary>
		private bool inDisplayThread;
		/// <summary>
		/// Guards uiGlobalRepositoryStatus_SelectedIndexChanged against index changes made by
		/// SetGlobalRepositoryStatusIndex.
		/// </summary>
		private bool settingGlobalRepositoryStatusIndex;
		/// <summary>
		/// Becomes true once the user picks an assignee. SetAssignedToTooltip uses it to choose its
		/// message.
		/// </summary>
		private bool selectionOccured;
		/// <summary>
		/// Keyboard this form activated last. Together with the helper's global value, it avoids
		/// reactivating the same keyboard on every focusin.
		/// </summary>
		private string lastActiveKeyboard;

		#endregion

		/// <summary>
		/// Builds the designer controls and localizes them. The public constructor chains to it.
		/// </summary>
		private CommentEditorForm()
		{
			InitializeComponent();
			Localizer.Ctrl(this);
		}

		/// <summary>
		/// The order of steps matters here. The assign-to combo is filled and LoadState runs before
		/// the first DisplayThread, so that selections by name and the saved languages apply. The
		/// thread is marked read only after it is displayed.
		/// </summary>
		public CommentEditorForm(CommentManager commentManager, CommentThread thread, int instanceNbr) :
			this()
		{
			uiOK.Enabled = true;
			uiCancel.Enabled = true;

			InstanceNbr = instanceNbr;
			DialogRestorer.Register(this);
			FormAcceleratorFixer.Register(this);

			// The diff pane starts collapsed. LoadState may reopen it, and conflict notes always
			// open it further down.
			splitContainer.Panel2Collapsed = true;

			this.commentManager = commentManager;

			threadIsNew = thread.Comments.Count == 1;

			contextScrText = thread.ContextScrText;
			scrText = commentManager.ScrText;

			// Set form title
			bool isGlobalConsultantNoteThread = scrText.TranslationInfo.Type == ProjectType.ConsultantNotes;
			Text = string.Format(isGlobalConsultantNoteThread ? Localizer.Str("Consultant Note ({0})") : Localizer.Str("Note ({0})"), thread.ScrTextName);
			UpdateCaption();

			diffChangeStyle = DiffChangeStyle.UnderlineStrikeThrough;
			lastCommentNew = true;

			// Must run before DisplayThread, because setAssignToStatus selects entries with
			// FindStringExact and gets -1 for names not yet in the list.
			LoadAssignToCombo();
			selectionOccured = false;

			// Index 0 is the designer's "(none)" entry and index 1 is the project's own language,
			// followed by every known language name. The language handler treats an index below 1
			// as removing the language.
			uiLanguage.Items.Add(scrText.Language);
			foreach (string str in ScrLanguage.GetLanguageNames())
				uiLanguage.Items.Add(str);
			// For a consultant-notes project, the selector lists every consultant-notes project in
			// which the user has a role other than observer, with the current project preselected.
			if (isGlobalConsultantNoteThread)
			{
				// Add comment accepter
				foreach (ScrText o in from s in ScrTextCollection.ScrTexts(false, true)
									  where s.TranslationInfo.Type == ProjectType.ConsultantNotes
									  && ProjectUser.HaveRoleNotObserver(s)
									  select s)
				{
					uiNoteScrTextSelector.Items.Add(o);
				}

				uiNoteScrTextSelector.SelectedItem = scrText;
			}
			
			// If the project's tag with id 1 has template text, it is added to the last comment
			// before the first display.
			CommentTag resolvedTag = CommentTags.Get(scrText.Name).Get(1);
			if (!string.IsNullOrEmpty(resolvedTag.Template))
				thread.LastComment.AddTextToContent(resolvedTag.Template, false);

			uiXmlEditorControl.UseNewXhtmlMethod = true;
			uiXmlEditorControl.MakeReadOnly();
			// Links in the rendered thread navigate to command targets, which
			// HtmlEditor_BeforeNavigate handles instead of navigating.
			uiXmlEditorControl.HtmlEditor.BeforeNavigate += HtmlEditor_BeforeNavigate;
			// Keeps toolbar state in step each time the editor finishes loading HTML.
			uiXmlEditorControl.HtmlLoaded += (s, e) => UpdateState();
			
			LoadState();
			
			// Outside note-type projects, the reply target is chosen here. With reply-to on and
			// the note assigned to the last comment's author, the reply goes back to whoever made
			// the last assignment. Otherwise it goes to the current assignee, unless the note is
			// marked reviewed.
			if (!scrText.TranslationInfo.Type.IsNoteType())
			{
				if (replyToEnabled && thread.AssignedUser == thread.LastComment.User)
				{
					var assignmentComment = thread.GetLastAssignmentComment();
					if (assignmentComment != null)
						thread.ReplyToUser = assignmentComment.User;
				}
				else if (thread.AssignedUser != CommentThread.reviewedUser)
				{
					thread.ReplyToUser = thread.AssignedUser;
				}
			}

			DisplayThread(thread);

			// Marking the thread read comes after the first display, and its result decides later
			// notifications.
			threadHasChangedToRead = ThreadStatus.MarkThreadRead(thread);
			
			uiXmlEditorControl.HtmlEditor.HtmlEvent += HtmlEditor_HtmlEvent;
			
			// Make it snappy
			new FormSnapper(this);

			// Mimic USX behaviour for Alt X support
			AltXHandler.Handle(uiXmlEditorControl);
			
			// Conflict notes show their two versions in the diff pane at once, through
			// ConflictGetText.
			if (thread.Comments[0].Type == NoteType.Conflict)
			{
				splitContainer.Panel2Collapsed = false;
			}
			uiXmlEditorControl.ContextMenuEditHandler.CreateContextMenu += AddStandardContextMenuItems;

			// Unsubscribed in OnClosing.
			Settings.Default.PropertyChanged += Default_PropertyChanged;
			
			uiXmlEditorControl.BeforeReformat += uiXmlEditorControl_BeforeReformat;
			uiXmlEditorControl.AfterReformat += uiXmlEditorControl_AfterReformat;
		}

		/// <summary>
		/// Rebuilds the title from the current project plus the other multi-text projects. For
		/// example, scrText "ABC" with multiTextNames {"ABC", "DEF"} gives "Note (ABC, DEF)".
		/// </summary>
		private void UpdateCaption()
		{
			string projectNames = scrText.Name;
			if (multiTextNames.Count > 0)
				projectNames += ", " + string.Join(", ", multiTextNames.Where(s => s != scrText.Name).ToArray());
			bool isGlobalConsultantNoteThread = scrText.TranslationInfo.Type == ProjectType.ConsultantNotes;
			Text = string.Format(isGlobalConsultantNoteThread ? Localizer.Str("Consultant Note ({0})") : Localizer.Str("Note ({0})"), projectNames);
		}

		/// <summary>
		/// Parses a new thread object from the editor XML on every access. Changes to that object
		/// reach the editor only through DisplayThread.
		/// </summary>
		private CommentThread Thread => CommentThread.FromXml(uiXmlEditorControl.Xml);

		/// <summary>
		/// Maps the combo selection to the stored assignee value: index 0 gives "", index 1 gives
		/// "Team", and any other index gives the user name shown.
		/// </summary>
		private string AssignToUser
		{
			get
			{
				switch (uiAssignToCbx.SelectedIndex)
				{
				case unassignedUserIndex:
					return "";
				case wholeTeamUserIndex:
					return "Team";
				default:
					return uiAssignToCbx.SelectedItem.ToString();
				}
			}
		}

		#region Public properties

		public int InstanceNbr { get; private set; }

		#endregion

		#region Methods

		/// <summary>
		/// Static, so diff options can be stored without an open form. LoadState reads them the
		/// next time a form opens.
		/// </summary>
		public static void SaveDiffSettings(DiffChangeStyle changeStyle, bool isTwoPane)
		{
			// Reuses the stored memento so its other fields survive; only the change style and
			// pane choice are updated.
			var data = Settings.Default.CommentEditorFormMemento ?? new CommentEditorFormMemento();
			data.DiffChangeStyle = changeStyle;
			data.IsTwoPane = isTwoPane;

			Settings.Default.CommentEditorFormMemento = data;
			Settings.Default.SafeSave();
		}

		#endregion

		/// <summary>
		/// A new note in a consultant-notes project moves to the consultant project used last, if
		/// the user has a non-observer role there. Setting the selector afterwards fires
		/// ChangeScrTextTo again, which does nothing because the project already matches.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (threadIsNew && !string.IsNullOrEmpty(lastConsultantNoteProject)
				&& scrText.TranslationInfo.Type == ProjectType.ConsultantNotes)
			{
				var noteScrText = ScrTextCollection.Get(lastConsultantNoteProject);
				if (ProjectUser.HaveRoleNotObserver(noteScrText))
				{
					ChangeScrTextTo(noteScrText);
					uiNoteScrTextSelector.SelectedItem = noteScrText;
				}
			}
		}

		/// <summary>
		/// Alt+Enter goes through the OK button, so it saves and closes exactly as a click would.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (keyData == (Keys.Alt | Keys.Enter)) // save and close
			{
				uiOK.PerformClick();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		/// <summary>
		/// Removes the handler added in the constructor.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			Settings.Default.PropertyChanged -= Default_PropertyChanged;
			base.OnClosing(e);
		}

		#region Private functions

		/// <summary>
		/// Appends Cut, Copy and Paste to the editor's context menu. Their enabled state is
		/// computed once, when the menu is built. Cut and Paste also require the selection to lie
		/// inside a comment_editable element.
		/// </summary>
		private void AddStandardContextMenuItems(object sender, CreateContextMenuEventArgs e)
		{
			ContextMenuStrip contextMenu = e.ContextMenuStrip;
			contextMenu.Items.Add(new ToolStripSeparator { Name = "PreStandardSeparator" });
			var menuItemCut = new ToolStripMenuItem(Localizer.Str("Cut"), null, (o, ea) => Cut(),
				Keys.Control | Keys.X);
			menuItemCut.Enabled = IsTextSelected() && InEditableComment();
			menuItemCut.Name = "ContextMenuCut";
			contextMenu.Items.Add(menuItemCut);
			var menuItemCopy = new ToolStripMenuItem(Localizer.Str("Copy"), null, (o, ea) => uiXmlEditorControl.Copy(),
				Keys.Control | Keys.C);
			menuItemCopy.Enabled = IsTextSelected();
			menuItemCopy.Name = "ContextMenuCopy";
			contextMenu.Items.Add(menuItemCopy);
			var menuItemPaste = new ToolStripMenuItem(Localizer.Str("Paste"), null, (o, ea) => Paste(),
				Keys.Control | Keys.V);
			menuItemPaste.Enabled = Clipboard.ContainsText() && InEditableComment();
			contextMenu.Items.Add(menuItemPaste);
			menuItemPaste.Name = "ContextMenuPaste";
			contextMenu.Items.Add(new ToolStripSeparator { Name = "PostStandardSeparator" });
		}

		#region UI events

		/// <summary>
		/// Tags cannot be changed on conflict notes or by users who cannot resolve the thread. The
		/// drop-down opens with the thread's first tag selected.
		/// </summary>
		private void uiTodo_Click(object sender, EventArgs e)
		{
			CommentThread thread = Thread;
			if (thread.Comments[0].Type == NoteType.Conflict)
				return;
			if (!thread.CanCurrentUserResolve)
				return;
			CommentTagDropDown dropDown = new CommentTagDropDown(CommentTags.Get(scrText.Name),
				thread.TagIds.First());
			dropDown.TagChosen += (CommentTag chosenTag) =>
			{
				// The editor may have changed while the drop-down was open, so the thread is
				// parsed again here.
				thread = Thread; // We need fresh data
				Comment lastComment = thread.LastComment;
				// Since this drop-down will only ever be used to pick one tag, ignore any thoughts of removing tags.
				lastComment.TagsRemoved = null;
				lastComment.TagsAdded = null;
				if (chosenTag != null && !thread.TagIds.Contains(chosenTag.Id))
				{
					// Each of the two confirmations covers a user other than the creator: one for
					// a note whose tag already needs its creator to resolve it, and one for a
					// chosen tag that would need that.
					if (thread.ThreadNeedsCreatorResolve && SynozoUser.UserName != thread.Comments[0].User)
					{
						CommentTags wsCommentTags = CommentTags.Get(thread.ScrTextName);
						CommentTag workingTag = wsCommentTags.Get(thread.TagIds.First());
						if (MessageBox.Show(this,
								string.Format(Localizer.Str("Normally, only the person who created this note can change its tag because this note is tagged as '{0}'. As administrator of this project you have the ability to override this behavior.\nDo you want to do so?"), workingTag.Name),
								Localizer.Str("Synozo"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
							return;
					}
					else if (chosenTag.CreatorResolve && SynozoUser.UserName != thread.Comments[0].User)
					{
						if (MessageBox.Show(this,
							string.Format(Localizer.Str("If you change the tag for this note to '{0}', you will not be able to resolve the note since you did not create it.\nDo you want to continue?"),
								chosenTag.Name),
							Localizer.Str("Synozo"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
							return;
					}
					// Replace the old tag with the new one
					lastComment.TagsRemoved = thread.TagIds.Select(id => id.ToString()).ToArray();
					lastComment.TagsAdded = new []{chosenTag.Id.ToString()};
					// Add template text
					if (!string.IsNullOrEmpty(chosenTag.Template))
						lastComment.AddTextToContent(chosenTag.Template, false);
				}
				DisplayThread(thread);
			};
			// Places the drop-down just under the Tag button, in screen coordinates.
			dropDown.Show(toolStrip1.PointToScreen(new Point(uiTodo.Bounds.Left, uiTodo.Bounds.Bottom)));
		}

		private void uiBold_Click(object sender, EventArgs e)
		{
			uiXmlEditorControl.HtmlEditor.SetSelectionBold();
			// A null SelectionFont leaves the button unchecked.
			uiBold.Checked = uiXmlEditorControl.HtmlEditor.SelectionFont?.Bold ?? false;
		}

		private void uiItalic_Click(object sender, EventArgs e)
		{
			uiXmlEditorControl.HtmlEditor.SetSelectionItalic();
			uiItalic.Checked = uiXmlEditorControl.HtmlEditor.SelectionFont?.Italic ?? false;
		}

		/// <summary>
		/// Opens a project picker. If the note already has multi-text names, those are preselected.
		/// For a root comment, the last saved selection is preselected along with the current
		/// project. For a reply with no names, nothing is preselected.
		/// </summary>
		private void uiMulti_Click(object sender, EventArgs e)
		{
			if (Thread.Comments.Count > 1)
			{
				if (MessageBox.Show(Localizer.Str("Only first comment in note will be added to the selected projects.\nProceed?"), Localizer.Str("Warning"),
						MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
					return;
			}
			if (Settings.Default.CommentEditorForm_MultiTexts == null)
				Settings.Default.CommentEditorForm_MultiTexts = new StringCollection();
			List<ScrText> selectedScrtexts = new List<ScrText>();
			// Load up the multiText setting if not yet set
			if (multiTextNames.Count > 0)
			{ // In an existing note - just add stuff in this note
				selectedScrtexts.AddRange(multiTextNames.Select(name => ScrTextCollection.Get(name)));
			}
			else if (Thread.Comments.Count <= 1)
			{
				// Only do this if the note is the first or 'root' comment of the thread
				foreach (string name in Settings.Default.CommentEditorForm_MultiTexts)
				{
					// Inside this loop, the local scrText hides the field. The Contains check
					// after the loop uses the field, that is, the current project.
					var scrText = ScrTextCollection.Find(name);
					if (scrText != null)
						selectedScrtexts.Add(scrText);
				}
				// Make sure current text is selected
				if (!selectedScrtexts.Contains(scrText))
					selectedScrtexts.Add(scrText);
			}

			using (var scrTextListSelectionForm = new ScrTextListSelectionForm(ScrTextCollection.ScrTexts(false, true), selectedScrtexts))
			{
				if (scrTextListSelectionForm.ShowDialog() == DialogResult.OK)
				{
					// An OK from the picker also replaces the saved selection used to prefill
					// later notes.
					multiTextNames = scrTextListSelectionForm.SelectionNames;
					Settings.Default.CommentEditorForm_MultiTexts.Clear();
					foreach (string scrName in multiTextNames)
						Settings.Default.CommentEditorForm_MultiTexts.Add(scrName);
					Settings.Default.SafeSave();
				}
			}
			// Choosing only the current project counts as no multi-text, so the button ends
			// unchecked.
			if (multiTextNames.Count == 1 && multiTextNames[0] == scrText.Name)
				multiTextNames.Clear();
			uiMulti.Checked = multiTextNames.Count > 0;
			UpdateCaption();
		}

		private void uiHide_Click(object sender, EventArgs e)
		{
			CommentThread thread = Thread;
			if (thread.Status != NoteStatus.Deleted)
			{
				if (thread.ThreadNeedsCreatorResolve && SynozoUser.UserName != thread.Comments[0].User)
				{
					if (MessageBox.Show(this, Localizer.Str("Normally this type of note can only be resolved by the person that created the note.\nDo you wish to override this behavior and resolve the note anyway?"),
						Localizer.Str("Synozo"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
						return;
					thread.LastComment.AddTextToContent(Localizer.Str("Resolved by project administrator"), true);
				}
				SetStatus(NoteStatus.Deleted, thread);
				SaveEdits(thread, false);
				DialogResult = DialogResult.OK;
				Close();
			}
			else
			{
				// Undelete
				SetStatus(NoteStatus.Todo, thread);
			}
		}

		/// <summary>
		/// Saves the thread, then stores the layout and choices in the memento. DialogResult OK
		/// comes from the designer.
		/// </summary>
		private void uiOK_Click(object sender, EventArgs e)
		{
			SaveEdits(Thread, threadHasChangedToRead);
			SetState();
			Close();
		}

		/// <summary>
		/// Edits are dropped, but listeners still hear about a read-status change made when the
		/// form opened.
		/// </summary>
		private void uiCancel_Click(object sender, EventArgs e)
		{
			if (threadHasChangedToRead)
				commentManager.OnAnnotationsChanged();
			Close();
		}

		private void uiUndo_Click(object sender, EventArgs e)
		{
			uiXmlEditorControl.Undo();
			UpdateState();
		}

		private void uiRedo_Click(object sender, EventArgs e)
		{
			uiXmlEditorControl.Redo();
			UpdateState();
		}

		/// <summary>
		/// Opening the pane rebuilds the diff and scrolls the edit region back into view.
		/// </summary>
		private void uiDifferences_Click(object sender, EventArgs e)
		{
			splitContainer.Panel2Collapsed = !splitContainer.Panel2Collapsed;
			uiDifferences.Checked = !splitContainer.Panel2Collapsed;
			if (!splitContainer.Panel2Collapsed)
			{
				RefreshDiffView();
				ScrollEditedCommentIntoView();
			}
		}

		private void uiShareNote_Click(object sender, EventArgs e)
		{
			CommentThread thread = Thread;
			var status = thread.SharedStatus;
			// Toggles between no shared status ("") and "unreviewed".
			thread.SharedStatus = string.IsNullOrEmpty(status) ? "unreviewed" : "";
			DisplayThread(thread);
		}

		/// <summary>
		/// Applies the chosen language to the selection. With no content block, or with "(none)" or
		/// no entry chosen, the enclosing language class is cleared. An empty block gets a
		/// language_ class, replacing any existing one, and the choice is kept for the project. An
		/// existing language span has its class replaced. Selected text is wrapped in a span.
		/// Otherwise a span holding a pair of quotes is inserted.
		/// </summary>
		private void uiLanguage_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (ignoreLanguageChange)
				return;
			try
			{
				ignoreLanguageChange = true;
				IHTMLTxtRange selection = HtmlUtilities.GetSelection(uiXmlEditorControl.HtmlEditor.HtmlDocument2);
				if (selection == null)
					return;
				IHTMLElement languageElement = GetLanguageElement(selection);
				IHTMLElement selectedBlock = GetContentsElement(selection);
				if (selectedBlock == null || uiLanguage.SelectedIndex < 1)
				{
					if (languageElement != null)
						languageElement.className = "";
					uiLanguage.SelectedIndex = -1;
				}
				else
				{
					string languageName = uiLanguage.SelectedItem.ToString();
					string languageAttribute = "language_" + SynozoUser.SafeNameFromName(languageName);
					// When IsFireFox() is true, the U+FEFF that DisplayThread puts into an empty
					// edit region is stripped, so the block still counts as empty.
					string comment = HtmlEditorFactory.IsFireFox() ? selectedBlock.innerText.Trim('\uFEFF') : selectedBlock.innerText;
					if (string.IsNullOrEmpty(comment))
					{
						projectLangs[scrText.Name] = languageName;
						// Enter language specification as a class for the contents
						List<string> classList = selectedBlock.className.Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries).ToList();
						bool languageFound = false;
						for (int i = 0; i < classList.Count; i++)
						{
							string item = classList[i];
							if (item.StartsWith("language_"))
							{
								classList[i] = languageAttribute;
								languageFound = true;
								break;
							}
						}
						if (!languageFound)
							classList.Add(languageAttribute);
						selectedBlock.className = string.Join(" ", classList.ToArray());
					}
					else if (languageElement != null)
						languageElement.className = languageAttribute;
					else if (!string.IsNullOrEmpty(selection.text))
						AddLanguageSpan(selection.htmlText, languageAttribute, false);
					else
						AddLanguageSpan("&quot;&quot;", languageAttribute, true);
				}
				uiXmlEditorControl.Focus();
			}
			finally
			{
				ignoreLanguageChange = false;
			}
		}

		private void uiXmlEditorControl_AfterReformat(object sender, EventArgs e)
		{
			inReformat = false;
			UpdateState();
		}

		private void uiXmlEditorControl_BeforeReformat(object sender, EventArgs e)
		{
			inReformat = true;
		}

		/// <summary>
		/// Keeps the toolbar in step with the editor. On a selection change, Bold, Italic and the
		/// language combo follow the caret. A keypress refreshes undo and redo. On focusin, the
		/// project's keyboard is activated.
		/// </summary>
		private void HtmlEditor_HtmlEvent(object s, HtmlEventArgs e)
		{
			switch (e.Event.EventType)
			{
				case "selectionchange":
					Font selectionFont = uiXmlEditorControl.HtmlEditor.SelectionFont;
					uiBold.Checked = selectionFont?.Bold ?? false;
					uiItalic.Checked = selectionFont?.Italic ?? false;

					ignoreLanguageChange = true;
					IHTMLTxtRange selection = HtmlUtilities.GetSelection(uiXmlEditorControl.HtmlEditor.HtmlDocument2);
					IHTMLElement elementInSelection = GetLanguageElement(selection);
					if (elementInSelection != null)
						uiLanguage.SelectedItem = SynozoUser.NameFromSafeName(elementInSelection.className.Substring(9));
					else
					{
						IHTMLElement parentElement = GetContentsElement(selection);
						if ((parentElement != null) && (parentElement.className != null) && parentElement.className.Contains("language_"))
						{
							string languageClass = parentElement.className.Split(' ').First(at => at.StartsWith("language_"));
							uiLanguage.SelectedItem = SynozoUser.NameFromSafeName(languageClass.Substring(9));
						}
						else
							uiLanguage.SelectedIndex = -1;
					}
					ignoreLanguageChange = false;
					break;
				case "keypress":
					UpdateState();
					break;
				case "focusin":
					if (!inReformat)
					{
						var keyboard = KeyboardHelper.GetKeyboard(scrText.Name, true);
						if (!string.IsNullOrEmpty(keyboard))
						{
							// Reactivates the keyboard when it differs from either the helper's
							// global last keyboard or this form's own last keyboard.
							if ((keyboard != KeyboardHelper.LastActiveKeyboard) || (keyboard != lastActiveKeyboard))
								KeyboardHelper.ActivateKeyboard(keyboard);
						}
						lastActiveKeyboard = keyboard;
					}
					break;
			}
		}

		/// <summary>
		/// Navigation is always cancelled. The link targets "delete:N", "edit:" and "showhistory"
		/// act as commands instead. Exceptions are reported and then rethrown.
		/// </summary>
		private void HtmlEditor_BeforeNavigate(object s, BeforeNavigateEventArgs e)
		{
			System.Diagnostics.Trace.WriteLine(e.Target);
			try
			{
				e.Cancel = true;
				if (e.Target.StartsWith("delete:"))
				{
					if (MessageBox.Show(Localizer.Str("Permanently delete selected comment?"), Localizer.Str("Synozo"),
							MessageBoxButtons.YesNo, MessageBoxIcon.Question)==DialogResult.No)
						return;
					
					CommentThread thread = Thread;
					// Substring(7) skips the 7-character "delete:" prefix, so "delete:2" removes
					// comment index 2. The deletion is saved immediately, and the form closes when
					// only one comment is left.
					Comment commentToDelete = thread.Comments[int.Parse(e.Target.Substring(7))];
					thread.Comments.Remove(commentToDelete);
					commentManager.RemoveComment(commentToDelete.Id);

					commentManager.Save();
					if (thread.Comments.Count == 1)
					{
						Close();
					}
					else
					{
						DisplayThread(thread);
					}
				}
				else if (e.Target.StartsWith("edit:"))
				{
					CommentThread thread = Thread;
					string replyToUser = thread.ReplyToUser;
					// The replyto field is removed so that IsBlank checks only what the user
					// typed, and then it is put back.
					thread.LastComment.RemoveField("replyto");
					bool lastCommentIsBlank = thread.LastComment.IsBlank;
					thread.LastComment.SetField("replyto", replyToUser);
					if (!lastCommentIsBlank)
					{
						MessageBox.Show(Localizer.Str("To edit previous comment, new comment must be blank."), Localizer.Str("Synozo"));
						return;
					}
					// Drops the blank new reply so that the previous comment becomes the editable
					// last one. SaveEdits later replaces it by id.
					thread.Comments.RemoveAt(thread.Comments.Count - 1);
					lastCommentNew = false;
					thread.LastComment.SetField("replyto", replyToUser);
					DisplayThread(thread);
				}
				else if (e.Target.StartsWith("showhistory"))
				{
					MessageBox.Show(Localizer.Str("Sadly Synozo is not currently able to figure this out exactly. Synozo will show you a list of all the people that made changes to this verse and hopefully you can figure it out."), Localizer.Str("Synozo"));
					RequestVerseHistory(Thread.VerseRef, scrText.Name);
				}
			}
			catch (Exception ex)
			{
				ErrorReporter.Default.ReportException(ex);
				throw;
			}
		}

		private void uiNoteScrTextSelector_SelectedIndexChanged(object sender, EventArgs e)
		{
			ScrText scrText = (ScrText)uiNoteScrTextSelector.SelectedItem;
			ChangeScrTextTo(scrText);
		}

		/// <summary>
		/// Maps the combo index to the stored status string, in the same order as the designer's
		/// items: 0 is unreviewed, 1 accepted and 2 declined.
		/// </summary>
		private void uiGlobalRepositoryStatus_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (settingGlobalRepositoryStatusIndex)
				return;
			CommentThread thread = Thread;
			switch (uiGlobalRepositoryStatus.SelectedIndex)
			{
				case 0:
					thread.SharedStatus = "unreviewed";
					break;
				case 1:
					thread.SharedStatus = "accepted";
					break;
				case 2:
					thread.SharedStatus = "declined";
					break;
			}
			DisplayThread(thread);
		}

		/// <summary>
		/// A user pick sets both the assignee and the reply target, and marks selectionOccured for
		/// the tooltip.
		/// </summary>
		private void uiAssignedTo_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (inDisplayThread)	// Don't trigger this code when updating during the display process
				return;
			selectionOccured = true;
			CommentThread thread = Thread;
			if (thread == null)
				return;
			var selected = AssignToUser;
			thread.AssignedUser = selected;
			thread.ReplyToUser = selected;
			DisplayThread(thread);
		}
		private void uiRepeatAssignment_Click(object sender, EventArgs e)
		{
			CommentThread thread = Thread;
			// Uses the assignee remembered for this project, and does nothing if there is none.
			projectAssignments.TryGetValue(scrText.Name, out var prevUser);
			if (!string.IsNullOrEmpty(prevUser))
			{
				thread.AssignedUser = prevUser;
				DisplayThread(thread);
			}
		}

		/// <summary>
		/// Reacts only when the reply-to setting itself has changed, then refreshes the assign-to
		/// combo and tooltip.
		/// </summary>
		private void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// If the option for replyTo changed, update CommentEditorForm
			if (replyToEnabled != SynozoSharedSettingsAccessor.ReplyToEnabled)
			{
				replyToEnabled = SynozoSharedSettingsAccessor.ReplyToEnabled;
				UpdateState();
			}
		}

		#endregion

		#region State handling
		/// <summary>
		/// For note-type projects, the memento's diff visibility and splitter position are kept as
		/// loaded, because the pane is not used there. The last consultant-notes project is updated
		/// only when the current project is one.
		/// </summary>
		private void SetState()
		{
			// Save the state when dialog closes
			bool isGlobalConsultantNoteThread = scrText.TranslationInfo.Type == ProjectType.ConsultantNotes;
			bool isNoteTypeRepository = scrText.TranslationInfo.Type.IsNoteType();

			var state = new CommentEditorFormMemento
			{
				ProjectLanguageChoices = projectLangs,
				ProjectAssignments = projectAssignments,
				LastConsultantNoteProject = isGlobalConsultantNoteThread ? scrText.Name : lastConsultantNoteProject,
				ShowVerseDifferences = isNoteTypeRepository ? showDifferences : uiDifferences.Checked,
				SplitterPosition = isNoteTypeRepository ? splitterDistance : splitContainer.SplitterDistance,
				DiffChangeStyle = diffChangeStyle,
				IsTwoPane = isTwoPane,
				Zoom = uiXmlEditorControl.Zoom
			};
			
			Settings.Default.CommentEditorFormMemento = state;
			Settings.Default.SafeSave();
		}
		
		/// <summary>
		/// Returns early when no memento exists, so the field defaults stay in force. A stored
		/// splitter position of 0 becomes two thirds of the split height; for example, a height of
		/// 306 gives 204.
		/// </summary>
		private void LoadState()
		{
			CommentEditorFormMemento state = Settings.Default.CommentEditorFormMemento;
			if (state == null)
				return;

			projectLangs = state.ProjectLanguageChoices ?? new SerializableDictionary<string, string>();
			projectAssignments = state.ProjectAssignments ?? new SerializableDictionary<string, string>();
			showDifferences = state.ShowVerseDifferences;
			splitterDistance = state.SplitterPosition == 0 ? splitContainer.Height*2/3 : state.SplitterPosition;
			// Only non-note projects apply the stored diff pane state to the controls.
			if (!scrText.TranslationInfo.Type.IsNoteType())
			{
				splitContainer.Panel2Collapsed = !showDifferences;
				uiDifferences.Checked = showDifferences;
				splitContainer.SplitterDistance = splitterDistance;
			}
			diffChangeStyle = state.DiffChangeStyle;
			isTwoPane = state.IsTwoPane;
			lastConsultantNoteProject = state.LastConsultantNoteProject;
			uiXmlEditorControl.Zoom = state.Zoom;
		}
		
		#endregion

		/// <summary>
		/// Re-renders the thread. It applies the saved language to a new last comment, loads both
		/// transforms and the edit handlers, sets the tag icon and CSS, writes the thread XML into
		/// the editor, and places the caret in the edit region. It ends with UpdateState.
		/// </summary>
		private void DisplayThread(CommentThread thread)
		{
			inDisplayThread = true;
			// Set language to that chosen latest.
			if (lastCommentNew && thread.Comments.Count > 0
				&& projectLangs.TryGetValue(scrText.Name, out var languageName)
				&& ScrLanguage.GetLanguageNames().Contains(languageName))
			{
				thread.Comments.Last().Language = languageName;
			}
			XslCompiledTransform transform = new XslCompiledTransform();
			transform.Load(XmlReader.Create(Assembly.GetExecutingAssembly().GetManifestResourceStream(GetType(), "CommentEditorForward.xslt")));
			XslCompiledTransform reverseTransform = new XslCompiledTransform();
			reverseTransform.Load(XmlReader.Create(Assembly.GetExecutingAssembly().GetManifestResourceStream(GetType(), "CommentEditorReverse.xslt")));
			
			var editHandlers = new List<EditHandler>
			{
				new AutoCorrectEditHandler(uiXmlEditorControl, scrText),
				new UndoEditHandler(uiXmlEditorControl),
				new CopyPasteEditHandler(uiXmlEditorControl, uiXmlEditorControl.Copy, Cut, Paste)
			};
			if (utils.IsFirefox(uiXmlEditorControl.HtmlEditor))
				editHandlers.Add(new MakeLastSpaceANonBreakingSpaceHandler(uiXmlEditorControl));
			
			CommentTag tag = CommentTags.Get(scrText.Name).Get(thread.TagIds.First());
			// Conflict notes always use the "conflict1" icon instead of their tag's icon.
			TagIcon icon = TagIconManager.GetIcon(thread.Comments[0].Type == NoteType.Conflict ?
				"conflict1" : tag.Icon, scrText.TranslationInfo.Type);
			uiTodo.Image = icon.GetIcon(thread.IconType);

			uiXmlEditorControl.Setup(GetCss(icon), transform, reverseTransform, null, editHandlers, true);
			uiXmlEditorControl.UseNewXhtmlMethod = true;
			uiXmlEditorControl.MakeReadOnly();
			uiXmlEditorControl.XslParams["imagePath"] = UriHelper.CreateUri(
				Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ProjectComments")).ToString();
			uiXmlEditorControl.XslParams["allowEditLast"] = true;
			// The second-last comment gets edit and delete links only while the last comment is a
			// new reply and the second-last was written by the current user. For example, comments
			// [other user, current user, new blank] give true.
			bool enableEditLast = thread.Comments.Count > 1 && lastCommentNew &&
				thread.Comments[thread.Comments.Count - 2].User == SynozoUser.UserName;
			uiXmlEditorControl.XslParams["editLinkSecondLast"] = enableEditLast;
			uiXmlEditorControl.XslParams["deleteLinkSecondLast"] = enableEditLast;
			uiXmlEditorControl.Xml = thread.ToXml();

			uiMulti.Enabled = lastCommentNew;

			uiXmlEditorControl.Perform(delegate
			{
				RefreshDiffView();
				ScrollEditedCommentIntoView();
				if (HtmlEditorFactory.IsFireFox())
				{
					var editRegionElement = uiXmlEditorControl.HtmlEditor.DocumentHTML.GetElementByID("editregion");
					// FireFox needs text in the edit region
					if (string.IsNullOrEmpty(editRegionElement.innerText))
						editRegionElement.innerHTML = "&#65279;";
				}
				IHTMLBodyElement body = (IHTMLBodyElement)uiXmlEditorControl.HtmlEditor.HtmlDocument2.GetBody();
				IHTMLTxtRange range = body.createTextRange();
				range.moveToElementText(uiXmlEditorControl.HtmlEditor.DocumentHTML.GetElementByID("editregion"));
				if (HtmlEditorFactory.IsFireFox())
					range.collapse(false);
				range.select();
				uiXmlEditorControl.Focus();
			});
			UpdateState();
			inDisplayThread = false;
		}

		/// <summary>
		/// Scrolls after a 200 ms delay.
		/// </summary>
		private void ScrollEditedCommentIntoView()
		{
			timerForScrolling.Tick += timerForScrolling_Tick;
			timerForScrolling.Interval = 200;
			timerForScrolling.Start();
		}

		/// <summary>
		/// Stops first, so each Start scrolls once. It returns quietly if the editor or its
		/// document is gone by then.
		/// </summary>
		void timerForScrolling_Tick(object sender, EventArgs e)
		{
			timerForScrolling.Stop();

			if ((uiXmlEditorControl.IsDisposed) || (uiXmlEditorControl.HtmlEditor == null) || (uiXmlEditorControl.HtmlEditor.DocumentHTML == null))
				return;

			var editRegionElement = uiXmlEditorControl.HtmlEditor.DocumentHTML.GetElementByID("editregion");
			if (editRegionElement != null)
				editRegionElement.scrollIntoView(true);
		}


		/// <summary>
		/// Sets up the diff pane. A conflict note compares the two versions stored in its first
		/// comment. Other notes compare the verse text saved with the note against the verse's
		/// current USFM. A note without saved text shows the same placeholder on both sides.
		/// Two-pane layout is never used for conflicts.
		/// </summary>
		private void RefreshDiffView()
		{
			CommentThread thread = Thread;
			string originalText = thread.OriginalVerseText;

			IGetText getTextOriginal, getTextCurrent;
			bool special = thread.Comments[0].Type == NoteType.Conflict;
			if (special)
			{
				getTextOriginal = new ConflictGetText(thread.Comments[0].Contents, false);
				getTextCurrent = new ConflictGetText(thread.Comments[0].Contents, true);
			}
			else
			{
				string current;
				if (string.IsNullOrEmpty(originalText))
				{
					// Legacy comments, which were created before we started saving the verse text.
					current = originalText = Localizer.Str("Original verse text not available");
				}
				else
				{
					var verseUsfm = scrText.Parser.GetVerseUsfm(thread.VerseRef, true, true);
					current = verseUsfm == null ? "" : verseUsfm.Usfm;
				}
				getTextOriginal = new MimicGetText(originalText);
				getTextCurrent = new MimicGetText(current);
			}

			bool twoPane = isTwoPane && !special;
			ScriptureView viewBase = new DiffViewSource().GetViewByName(twoPane ? "Standard" : "Preview", diffChangeStyle);
			uiVerseDifferences.Setup(scrText, getTextOriginal, getTextCurrent, null,
				thread.VerseRef, false, twoPane, false, viewBase);
			uiVerseDifferences.GotoFirstDiff();
		}

		/// <summary>
		/// Returns the same fixed text whatever verse is asked for.
		/// </summary>
		private class MimicGetText : IGetText
		{
			private readonly string text;

			public MimicGetText(string text)
			{
				this.text = text;
			}

			public string GetText(VerseRef vref, bool singleChapter, bool doMapIn)
			{
				return text;
			}

			public event EventHandler<TextChangedEventArgs> TextChanged;
		}

		/// <summary>
		/// Takes one side of a conflict from the note contents. The first of the listed paths that
		/// matches is used, in order, and only its direct children are read. Plain text goes to
		/// both sides, bold only to the changed side and strikethrough only to the original side.
		/// </summary>
		private class ConflictGetText : IGetText
		{
			private static readonly string[] xpathsToSearch = {
				"p/language/p", "p/language", "language/p", "language"
			};

			readonly XmlNode conflictNoteContents;
			readonly bool getChangedVersion;

			public ConflictGetText(XmlNode conflictNoteContents, bool getChangedVersion)
			{
				this.conflictNoteContents = conflictNoteContents;
				this.getChangedVersion = getChangedVersion;
			}

			public string GetText(VerseRef vref, bool singleChapter, bool doMapIn)
			{
				// For example, children "a ", <strikethrough>b</strikethrough> and <bold>c</bold>
				// give "a b" for the original and "a c" for the changed version.
				XmlNode subXmlRoot = xpathsToSearch.Select(GetNode).FirstOrDefault(node => node != null);
				if (subXmlRoot == null)
					return "";
				StringBuilder sb = new StringBuilder();
				foreach (XmlNode node in subXmlRoot.ChildNodes)
				{
					if (node is XmlText)
					{
						sb.Append(node.InnerText);
					}
					else if (node is XmlElement)
					{
						string name = node.Name.ToLowerInvariant();
						var useNode = (getChangedVersion && name == "bold") || (!getChangedVersion && name == "strikethrough");
						if (useNode)
							sb.Append(node.InnerText);
					}
				}
				return sb.ToString();
			}

			private XmlNode GetNode(string xpath)
			{
				return conflictNoteContents.SelectSingleNode(xpath);
			}

			public event EventHandler<TextChangedEventArgs> TextChanged;
		}


		/// <summary>
		/// Pastes a span with the language class over the selection. A copy of the selection,
		/// collapsed to its start, is taken before pasting, so the caret can be placed again
		/// afterwards.
		/// </summary>
		private void AddLanguageSpan(string additionalText, string languageAttribute, bool collapseSelection)
		{
			IHTMLTxtRange selection = HtmlUtilities.GetSelection(uiXmlEditorControl.HtmlEditor.HtmlDocument2);
			if (selection == null)
				return;
			IHTMLTxtRange range = selection.duplicate();
			range.collapse(true);
			string html = "<span class=\"" + languageAttribute + "\">" + additionalText + "</span>";
			try
			{
				selection.pasteHTML(html);
			}
			catch
			{
				// Bizarrely we once got Invalid target element
			}
			// With a placeholder pair of quotes, moving one character from the start leaves the
			// caret between the quotes.
			if (collapseSelection)
			{
				range.collapse(true);
				if (!string.IsNullOrEmpty(additionalText))
					range.move("character", 1);
			}
			range.select();
		}

		/// <summary>
		/// Saves in a fixed order. First, for a reply, the root comment is copied to the multi-text
		/// projects. Then the replyto field is stripped and the assignee updated. Then the last
		/// comment is replaced, added or skipped. Finally, the global notes user is added if
		/// needed.
		/// </summary>
		private void SaveEdits(CommentThread commentThread, bool threadChangedToRead)
		{
			bool isOriginalComment = commentThread.Comments.Count == 1;
			if (multiTextNames.Count > 0 && !isOriginalComment)
			{
				// Save root comment of thread to other selected sources - NOTE: replies are not currently saved externally
				var rootComment = commentThread.Comments[0];
				commentManager.CreateMultiScrTextComment(rootComment, multiTextNames, false, scrText);
			}

			Comment commentToSave = commentThread.LastComment;
			string savedReplyToUser = commentThread.ReplyToUser;
			commentToSave.RemoveField("replyto");

			// Set assigned user to saved value in case we don't set it below (or to won't change when replyTo option is disabled)
			if (!commentToSave.IsBlank)
			{
				// A non-blank comment hands the note to the reply target when reply-to notes are
				// on, or when the note is unassigned or marked reviewed.
				if (Settings.Default.ReplyToNotesEnabled ||
					commentThread.AssignedUser == "" || commentThread.AssignedUser == CommentThread.reviewedUser)
				{
					commentThread.AssignedUser = savedReplyToUser;
				}

			}

			// An edited previous comment is removed by id and re-added unless it is now blank, so
			// blanking it deletes it.
			if (!lastCommentNew)
			{ // Just change the last comment of an existing thread
				commentManager.RemoveComment(commentToSave.Id);
				// If comment is blank, don't re-add
				if (!commentToSave.IsBlank)
					commentManager.AddComment(commentToSave);
				commentManager.Save();
			}
			else if (!commentToSave.IsBlank)
			{ // A lastcomment that is not blank
				// A root comment with multi-text names is created in all those projects instead of
				// being added only here.
				if (multiTextNames.Count > 0 && isOriginalComment)
					commentManager.CreateMultiScrTextComment(commentToSave, multiTextNames, true, scrText);
				else
				{
					commentManager.AddComment(commentToSave);
					commentManager.Save();
				}
			}
			else if (threadChangedToRead)
				commentManager.OnAnnotationsChanged();

			if (Thread.SharedStatus != "" && Thread.ScrText.TranslationInfo.Type == ProjectType.ConsultantNotes)
				EnsureGCNUserAdded();
		}

		/// <summary>
		/// Adds a "Global Notes Editor" consultant to the project once. When the project has no
		/// user data yet, the current user is first made its administrator.
		/// </summary>
		private void EnsureGCNUserAdded()
		{
			ProjectUsers users = ProjectUsers.Get(scrText.Name);
			var globalNotesEditor = users.GetUser("Global Notes Editor");
			if (globalNotesEditor != null)
				return;
			var data = users.Data;
			if (data == null)
			{
				data = new ProjectUserData();
				data.Users.Add(new ProjectUser { UserName = SynozoUser.UserName,
					Role = ProjectUser.Roles.Administrator, FirstUser = true, AllBooks = true });
			}
            data.Users.Add(new ProjectUser { Role = ProjectUser.Roles.Consultant, UserName = "Global Notes Editor" });
            users.Data = data;
            users.Save();
			var message = Localizer.Str("Because you selected this note to be considered for the Global Consultant Notes, the Global Notes Editor has been added as a user to {0}.") + "\n\n" +
				Localizer.Str("Send/Receive {0} to send the selected notes to the Global Notes Editor.") + " ";
            MessageBox.Show(this, string.Format(message, scrText.Name),
                Localizer.Str("Synozo"));
		}

		/// <summary>
		/// Fills the embedded stylesheet's placeholders with fonts, sizes and directions from the
		/// context project and the note's project, and with the tag icon files. The generated
		/// language CSS is appended after them.
		/// </summary>
		private string GetCss(TagIcon icon)
		{
			var css = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(GetType(), "CommentEditorCss.css")).ReadToEnd()
				.Replace("$CONTEXTFONTNAME", contextScrText.DefaultFont)
				.Replace("$CONTEXTFONTSIZE", contextScrText.DefaultFontSize + "pt")
				.Replace("$FONTNAME", scrText.DefaultFont)
				.Replace("$FONTSIZE", scrText.DefaultFontSize + "pt")
				.Replace("$COLORICON", UriHelper.CreateUri(icon.IconFile(TagIconType.Color)).ToString())
				.Replace("$GRAYICON", UriHelper.CreateUri(icon.IconFile(TagIconType.Grayed)).ToString())
				.Replace("$RESOLVEDICON", UriHelper.CreateUri(icon.IconFile(TagIconType.Resolved)).ToString())
				.Replace("$CONTEXTDIRECTION", contextScrText.RightToLeft ? "rtl" : "ltr")
				.Replace("$DIRECTION", scrText.RightToLeft ? "rtl" : "ltr");
			// Add language based CSS elements
			css += CSSCreator.CreateLanguagesCss();
			return css;
		}

		/// <summary>
		/// Refreshes every control from the current thread. The assign-to, Resolve and Differences
		/// controls are hidden for note-type projects. The Resolve button's label follows the
		/// note's status. The repository status combo appears only for a global consultant notes
		/// project that is not a resource.
		/// </summary>
		private void UpdateState()
		{
			CommentThread thread = Thread;
			Enum<NoteStatus> status = thread.Status;
			Enum<ProjectType> projectType = scrText.TranslationInfo.Type;
			bool isUserViewingGlobalConsultantNoteThread = (projectType == ProjectType.GlobalConsultantNotes)
				&& !scrText.IsResourceText;
			uiAssignToCbx.Visible = !(projectType.IsNoteType());
			uiAssignToLabel.Visible = !(projectType.IsNoteType());

			uiDifferences.Visible = !(projectType.IsNoteType()) && thread.Comments[0].Type != NoteType.Conflict;
			
			uiHide.Text = status == NoteStatus.Deleted ? Localizer.Str("Un&resolve Note") : Localizer.Str("&Resolve Note");
			uiHide.Enabled = status == NoteStatus.Deleted || thread.CanCurrentUserResolve;
			uiHide.Visible = !(projectType.IsNoteType());
			
			uiNoteScrTextSelector.Visible = threadIsNew && (projectType == ProjectType.ConsultantNotes);
			uiShareNote.Visible = ((projectType == ProjectType.ConsultantNotes) && ProjectUser.AmAdministratorOrTeamMember(scrText, false));
			bool staged = !string.IsNullOrEmpty(thread.SharedStatus);
			uiShareNote.Image = staged ? Resources.SubmittedAsGlobalNote : Resources.GlobalNote;
			uiShareNote.Checked = staged;
			
			bool showGlobalRepositoryStatus =  isUserViewingGlobalConsultantNoteThread;
			lblStatus.Visible = showGlobalRepositoryStatus;
			uiGlobalRepositoryStatus.Visible = showGlobalRepositoryStatus;

			if (!showGlobalRepositoryStatus)
				tableLayoutPanel1.SetColumnSpan(uiHide, 3);

			// Shared status values other than these three leave the combo's selection as it is.
			switch (thread.SharedStatus)
			{
				case "unreviewed":
					SetGlobalRepositoryStatusIndex(0);
					break;
				case "accepted":
					SetGlobalRepositoryStatusIndex(1);
					break;
				case "declined":
					SetGlobalRepositoryStatusIndex(2);
					break;
			}

			setAssignToStatus();
			
			uiUndo.Enabled = uiXmlEditorControl.CanUndo;
			uiRedo.Enabled = uiXmlEditorControl.CanRedo;

			UpdateCaption();
		}
		
		/// <summary>
		/// Changes the index with the guard set, so the change is not written back to the thread.
		/// </summary>
		private void SetGlobalRepositoryStatusIndex(int newIndex)
		{
			settingGlobalRepositoryStatusIndex = true;
			uiGlobalRepositoryStatus.SelectedIndex = newIndex;
			settingGlobalRepositoryStatusIndex = false;
		}

		private void SetStatus(Enum<NoteStatus> status, CommentThread thread)
		{
			Comment lastComment = thread.LastComment;
			lastComment.Status = NoteStatus.Unspecified;
			if (thread.Status != status)
				lastComment.Status = status;
			DisplayThread(thread); // Update contents too !!!
		}

		/// <summary>
		/// Selects the combo entry from ReplyToUser, or from AssignedUser when reply-to is off. A
		/// name not in the list gives index -1, which clears the selection.
		/// </summary>
		private void setAssignToStatus()
		{
			CommentThread thread = Thread;
			assignToToolTip.AutoPopDelay = 15000;
			assignToToolTip.RemoveAll();
			if (thread.ReplyToUser == "")
			{
				uiAssignToCbx.SelectedIndex = unassignedUserIndex;
			}
			else if (thread.ReplyToUser == "Team")
			{
				uiAssignToCbx.SelectedIndex = wholeTeamUserIndex;
			}
			else if (replyToEnabled)
			{
				uiAssignToCbx.SelectedIndex = uiAssignToCbx.FindStringExact(thread.ReplyToUser);
			}
			else
			{
				uiAssignToCbx.SelectedIndex = uiAssignToCbx.FindStringExact(thread.AssignedUser);
			}
			SetAssignedToTooltip(thread, thread.AssignedUser == SynozoUser.UserName, thread.ReplyToUser == SynozoUser.UserName);
		}

		/// <summary>
		/// Four messages, checked in order. An automatic reply applies when reply-to is on, the
		/// note is yours, no pick has been made and the reply target is someone else. Next comes a
		/// note of yours that stays with you, then an explicit pick, then the current assignee
		/// staying.
		/// </summary>
		private void SetAssignedToTooltip(CommentThread thread, bool assignedToYou, bool replyToIsYou)
		{
			string text;
			if (replyToEnabled && assignedToYou && !selectionOccured && !replyToIsYou)
			{
				text = string.Format(Localizer.Str("When you click OK, this note will be automatically assigned to {0} who originally assigned it to you. \r\nIf you do not want notes to be automatically assigned, untick Tools > Options > Reply to Project Notes."), thread.ReplyToUser);
				assignToToolTip.SetToolTip(uiAssignToLabel, text);
			}
			else if (assignedToYou && !selectionOccured)
			{
				text = string.Format(Localizer.Str("When you click OK, the note will remain assigned to you. \r\nIf you want notes to be automatically assigned to the person that assigned them to to you, \r\ntick Tools > Options > Reply to Project Notes."), scrText.Name);
				assignToToolTip.SetToolTip(uiAssignToLabel, text);
			}
			else if (selectionOccured)
			{
				text = string.Format(Localizer.Str("When you click OK, this note will be assigned to {0}. \r\nYou can change this by selecting a different person from the drop-down list to the right."), thread.AssignedUser);
				assignToToolTip.SetToolTip(uiAssignToLabel, text);
			}
			else
			{
				text = string.Format(Localizer.Str("When you click OK, this note will remain assigned to {0}. \r\nYou can change this by selecting a different person from the drop-down list to the right."), thread.AssignedUser);
				assignToToolTip.SetToolTip(uiAssignToLabel, text);
			}
		}

		/// <summary>
		/// Moves the note to another project with that project's comment manager. Choosing the
		/// project already in use does nothing.
		/// </summary>
		private void ChangeScrTextTo(ScrText newScrText)
		{
			if (scrText != newScrText)
			{
				scrText = newScrText;
				commentManager = CommentManager.GetCommentManager(newScrText.Name);
				CommentThread thread = Thread;
				thread.ScrTextName = newScrText.Name;
				DisplayThread(thread);
				UpdateCaption();
			}
		}

		/// <summary>
		/// Returns the nearest element, the start element included, whose class begins with
		/// "language_", or null for a null range.
		/// </summary>
		private IHTMLElement GetLanguageElement(IHTMLTxtRange range)
		{
			return range?.parentElement().Ancestors(true).FirstOrDefault(elem => 
				(elem.className != null) && elem.className.StartsWith("language_"));
		}

		/// <summary>
		/// Returns the nearest element, the start element included, whose class contains
		/// "contents".
		/// </summary>
		private IHTMLElement GetContentsElement(IHTMLTxtRange range)
		{
			return range?.parentElement().Ancestors(true).FirstOrDefault(elem =>
				(elem.className != null) && elem.className.Contains("contents"));
		}

		/// <summary>
		/// Only users whose role is neither None nor Observer can be assigned, listed after the two
		/// placeholders.
		/// </summary>
		private void LoadAssignToCombo()
		{
			uiAssignToCbx.Items.Clear();
			uiAssignToCbx.Items.Add(unassignedStr);
			uiAssignToCbx.Items.Add(teamStr);
			var users = ProjectUsers.Get(scrText.Name);
			if (users.Data != null)
			{
				foreach (ProjectUser user in users.Data.Users.Where(u => u.Role != ProjectUser.Roles.None
					&& u.Role != ProjectUser.Roles.Observer))
				{
					uiAssignToCbx.Items.Add(user.UserName);
				}
			}
		}

		bool IsTextSelected()
		{
			IHTMLTxtRange selection = HtmlUtilities.GetSelection(uiXmlEditorControl.HtmlEditor.HtmlDocument2);
			return selection != null && !string.IsNullOrEmpty(selection.text);
		}

		/// <summary>
		/// Walks up from the selection's parent element and returns true at the first element whose
		/// class contains "comment_editable".
		/// </summary>
		bool InEditableComment()
		{
			IHTMLTxtRange selection = HtmlUtilities.GetSelection(uiXmlEditorControl.HtmlEditor.HtmlDocument2);
			IHTMLElement element = selection?.parentElement();
			while (element != null)
			{
				if (element.className != null && element.className.Contains("comment_editable"))
					return true;
				element = element.parentElement;
			}
			return false;
		}

		private void Paste()
		{
			if (InEditableComment())
				uiXmlEditorControl.Paste();
		}

		private void Cut()
		{
			if (InEditableComment())
				uiXmlEditorControl.Cut();
		}

		#endregion
	}
}
