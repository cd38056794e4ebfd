using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Synozo.ProjectComments;
using Synozo.ScriptureEditor;
using Synozo.SynozoWindows;

namespace Synozo
{
	/// <summary>
	/// The main window: a menu from which each screen and job of the program is opened, and the
	/// Scripture editor showing the open project.
	/// </summary>
	public class MainForm : Form, SynozoMainWindow
	{
		private readonly MenuStrip menu = new MenuStrip { Name = "menuStrip" };
		private readonly ToolStripMenuItem projectMenu = new ToolStripMenuItem("&Project") { Name = "projectMenu" };
		private readonly ScriptureEditorControl editor = new ScriptureEditorControl { Name = "editor", Dock = DockStyle.Fill, Visible = false };
		private readonly ScriptureViewSource viewSource = new ScriptureViewSource(true);
		private readonly ToolStrip toolStrip = new ToolStrip { Name = "toolStrip" };
		private readonly ToolStripVerseControl verseControl = new ToolStripVerseControl { Name = "verseControl" };
		private readonly ToolStripComboBox styleBox = new ToolStripComboBox { Name = "styleBox", Width = 200 };
		private readonly ToolStripMenuItem viewMenu = new ToolStripMenuItem("&View") { Name = "viewMenu" };
		private ScrText project;

		public MainForm()
		{
			Name = "MainForm";
			Text = "Synozo";
			Width = 800;
			Height = 600;
			ToolStripMenuItem fileMenu = new ToolStripMenuItem("&File") { Name = "fileMenu" };
			ToolStripMenuItem importBooksItem = new ToolStripMenuItem("&Import Books...", null, (s, e) => { BookJobs.ChooseAndImportBooks(this, project); if (project != null) OpenProject(project); }) { Name = "importBooksMenuItem" };
			ToolStripMenuItem backUpItem = new ToolStripMenuItem("&Back Up Project...", null, (s, e) => BookJobs.ChooseAndBackUp(this, project)) { Name = "backUpProjectMenuItem" };
			fileMenu.DropDownItems.AddRange(new ToolStripItem[] { importBooksItem, backUpItem });
			fileMenu.DropDownOpening += (s, e) => importBooksItem.Enabled = backUpItem.Enabled = project != null;
			ToolStripMenuItem saveItem = new ToolStripMenuItem("&Save", null, (s, e) => editor.Save(), Keys.Control | Keys.S) { Name = "saveMenuItem" };
			ToolStripMenuItem revertItem = new ToolStripMenuItem("&Revert", null, (s, e) => editor.Revert()) { Name = "revertMenuItem" };
			fileMenu.DropDownItems.AddRange(new ToolStripItem[] { saveItem, revertItem });
			fileMenu.DropDownOpening += (s, e) => saveItem.Enabled = revertItem.Enabled = editor.Modified;
			ToolStripMenuItem printItem = new ToolStripMenuItem("&Print...", null, (s, e) => { if (project != null) editor.DoPrint(false); }, Keys.Control | Keys.P) { Name = "printMenuItem" };
			fileMenu.DropDownItems.Add(printItem);
			fileMenu.DropDownOpening += (s, e) => printItem.Enabled = project != null;
			fileMenu.DropDownItems.Add(new ToolStripMenuItem("E&xit", null, (s, e) => Close()) { Name = "exitMenuItem" });
			menu.Items.Add(fileMenu);
			projectMenu.DropDownOpening += (s, e) => ListProjects();
			ListProjects();
			menu.Items.Add(projectMenu);
			viewMenu.DropDownOpening += (s, e) => ListViews();
			menu.Items.Add(viewMenu);
			ToolStripMenuItem insertMenu = new ToolStripMenuItem("&Insert") { Name = "insertMenu" };
			insertMenu.DropDownItems.Add(new ToolStripMenuItem("&Footnote", null, (s, e) => editor.InsertNote("f")) { Name = "insertFootnoteMenuItem" });
			insertMenu.DropDownItems.Add(new ToolStripMenuItem("&Cross Reference", null, (s, e) => editor.InsertNote("x")) { Name = "insertCrossReferenceMenuItem" });
			insertMenu.DropDownItems.Add(new ToolStripMenuItem("&Verse Number", null, (s, e) => editor.InsertVerseNumber()) { Name = "insertVerseNumberMenuItem" });
			insertMenu.DropDownItems.Add(new ToolStripMenuItem("F&igure...", null, (s, e) => editor.InsertFigure()) { Name = "insertFigureMenuItem" });
			insertMenu.DropDownItems.Add(new ToolStripMenuItem("&Table...", null, (s, e) => InsertTable()) { Name = "insertTableMenuItem" });
			insertMenu.DropDownItems.Add(new ToolStripMenuItem("Study Bible &Sidebar", null, (s, e) => editor.InsertStudyBibleSidebar()) { Name = "insertStudyBibleSidebarMenuItem" });
			insertMenu.DropDownItems.Add(new ToolStripMenuItem("&Note...", null, (s, e) => { if (project != null) CommentUtils.InsertComment(project, editor.Selection, NoteStatus.Todo); }) { Name = "insertNoteMenuItem" });
			menu.Items.Add(insertMenu);
			ToolStripMenuItem toolsMenu = new ToolStripMenuItem("&Tools") { Name = "toolsMenu" };
			toolsMenu.DropDownItems.Add(new ToolStripMenuItem("&Debug Console", null, (s, e) => new Utilities.DebugConsole().Show(this)) { Name = "debugConsoleMenuItem" });
			toolsMenu.DropDownItems.Add(new ToolStripMenuItem("&HTML Test Tool", null, (s, e) => new quavitra.Tools.HtmlTestTool().Show(this)) { Name = "htmlTestToolMenuItem" });
			toolsMenu.DropDownItems.Add(new ToolStripMenuItem("Disable &Internet Access", null, (s, e) => ServiceJobs.ToggleInternetAccess((ToolStripMenuItem)s)) { Name = "disableInternetMenuItem", Checked = InternetDisabler.Active });
			toolsMenu.DropDownItems.Add(new ToolStripMenuItem("&Simplified Menus", null, (s, e) => ServiceJobs.ToggleSimplifiedMenus((ToolStripMenuItem)s)) { Name = "simplifiedMenusMenuItem", Checked = SafeMode.SafeModeManager.Default.SafeMode });
			toolsMenu.DropDownItems.Add(new ToolStripMenuItem("&Edit Simplified Menus", null, (s, e) => ServiceJobs.ToggleEditSimplifiedMenus((ToolStripMenuItem)s, menu)) { Name = "editSimplifiedMenusMenuItem" });
			toolsMenu.DropDownItems.Add(new ToolStripMenuItem("&Compare Texts...", null, (s, e) => CompareTextsForm.Open(this, project, editor)) { Name = "compareTextsMenuItem" });
			toolsMenu.DropDownItems.Add(new ToolStripMenuItem("&Bible Library Resources...", null, (s, e) => LogosResources.LogosAccess.SingleInstance.SelectResources()) { Name = "bibleLibraryResourcesMenuItem" });
			menu.Items.Add(toolsMenu);
			menu.Items.Add(StudyBibleJobs.Menu(this, editor));
			ToolStripMenuItem windowMenu = new ToolStripMenuItem("&Window") { Name = "windowMenu" };
			windowMenu.DropDownItems.Add(new ToolStripMenuItem("&Text Collection", null, (s, e) => new TextCollectionWindow(editor, viewSource).Show(this)) { Name = "textCollectionMenuItem" });
			menu.Items.Add(windowMenu);
			ToolStripMenuItem helpMenu = new ToolStripMenuItem("&Help") { Name = "helpMenu" };
			helpMenu.DropDownItems.Add(new ToolStripMenuItem("Help &Topics", null, (s, e) => HelpSystem.HelpBrowserForm.ShowHelp(this, "", "")) { Name = "helpTopicsMenuItem" });
			helpMenu.DropDownItems.Add(new ToolStripMenuItem("Check for &Updates...", null, (s, e) => ServiceJobs.CheckForUpdates(this)) { Name = "checkForUpdatesMenuItem" });
			menu.Items.Add(helpMenu);
			HelpSystem.HelpLauncherControl helpLauncher = new HelpSystem.HelpLauncherControl { Name = "helpLauncher" };
			menu.Items.Add(new ToolStripControlHost(helpLauncher) { Name = "helpLauncherHost", Alignment = ToolStripItemAlignment.Right });
			MainMenuStrip = menu;
			toolStrip.Items.AddRange(new ToolStripItem[] { verseControl, styleBox });
			StyleComboBoxController.Setup(styleBox, editor);
			editor.AddAnnotationSource(CommentAnnotationSource.Instance);
			verseControl.VerseControl.VerseRefChanged += (s, e) => editor.Reference = verseControl.VerseControl.VerseRef;
			editor.ReferenceChanged += (s, e) => verseControl.VerseControl.VerseRef = editor.Reference;
			editor.LinkClicked += (s, e) => FollowLink(e.ScrText, e.VerseRef);
			FormClosing += (s, e) => e.Cancel = !editor.PromptAndSave(true);
			// Mono disposes neither the windows this one owns nor the control its menu hosts; their
			// menus and drop-downs are not left to the finalizer, which runs after the display closed.
			FormClosed += (s, e) => { foreach (Form owned in OwnedForms) owned.Dispose(); helpLauncher.Dispose(); };
			editor.ReferenceChanged += (s, e) => { if (editor.Reference != null) FocusSharer.Instance.Reference = editor.Reference; };
			FocusSharer.Instance.ReferenceReceived += MoveToSharedReference;
			Disposed += (s, e) => FocusSharer.Instance.ReferenceReceived -= MoveToSharedReference;
			Controls.Add(editor);
			Controls.Add(toolStrip);
			Controls.Add(menu);
			Localizer.Ctrl(this);
		}

		/// <summary>The project last opened from the Project menu, or null.</summary>
		public ScrText Project { get { return project; } }

		/// <summary>The editor of the open project.</summary>
		public ScriptureEditorControl Editor { get { return editor; } }

		/// <summary>
		/// Insert > Table: the table InsertTableForm builds goes in at the editor's selection.
		/// </summary>
		private void InsertTable()
		{
			using (InsertTableForm form = new InsertTableForm())
			{
				if (form.ShowDialog(this) == DialogResult.OK)
					UsfmSnippetInserter.InsertUsfm(editor, form.Usfm);
			}
		}

		/// <summary>
		/// One item per project of the projects folder (ScrTextCollection), in name order.
		/// </summary>
		private void ListProjects()
		{
			projectMenu.DropDownItems.Clear();
			if (project != null)
				projectMenu.DropDownItems.AddRange(new ToolStripItem[] { new ToolStripMenuItem(Localizer.Str("Project &Notes"), null,
					(s, e) => GetOrOpenNotesWindowFor(project.Name, editor.Reference)) { Name = "projectNotesMenuItem" },
					new ToolStripMenuItem(Localizer.Str("&Print Project Notes..."), null,
					(s, e) => GetOrOpenNotesWindowFor(project.Name, editor.Reference).Print()) { Name = "printProjectNotesMenuItem" }, new ToolStripSeparator() });
			foreach (ScrText scrText in ScrTextCollection.ScrTexts(true, true))
			{
				ScrText item = scrText;
				projectMenu.DropDownItems.Add(new ToolStripMenuItem(item.Name + " - " + item.FullName, null,
					(s, e) => OpenProject(item)) { Name = "project_" + item.Name });
			}
			if (projectMenu.DropDownItems.Count == 0)
				projectMenu.DropDownItems.Add(new ToolStripMenuItem(Localizer.Str("(no projects)")) { Enabled = false });
			if (project != null)
				projectMenu.DropDownItems.AddRange(new ToolStripItem[] { new ToolStripSeparator(),
					new ToolStripMenuItem(Localizer.Str("&Lexicon Project..."), null, (s, e) => project.GetLexicalApplication()) { Name = "lexiconProjectMenuItem" } });
		}

		/// <summary>
		/// Opens a project in the editor (the Standard view) at its first book, a chapter at a
		/// time, after the changes to the text shown before are saved (or dropped) as the user
		/// chooses.
		/// </summary>
		public void OpenProject(ScrText scrText)
		{
			if (!editor.PromptAndSave())
				return;
			project = scrText;
			Text = "Synozo - " + scrText.Name;
			int firstBook = scrText.BooksPresentSet.SelectedBookNumbers.FirstOrDefault();
			VerseRef start = new VerseRef(firstBook == 0 ? 1 : firstBook, 1, 1, scrText.Versification);
			verseControl.VerseControl.BooksPresentSet = scrText.BooksPresentForVerseControl;
			verseControl.VerseControl.VerseRef = start;
			editor.LoadText(scrText, scrText, scrText, viewSource.GetViewByName("Standard"), start, true);
			editor.Visible = true;
		}

		/// <summary>The editor moves to the reference another window or program shared.</summary>
		private void MoveToSharedReference(object sender, EventArgs e)
		{
			editor.Reference = FocusSharer.Instance.Reference;
		}

		/// <summary>
		/// A "link:prj:" link clicked in the editor: opens the project it names (if another) and
		/// goes to its reference (if any).
		/// </summary>
		private void FollowLink(ScrText scrText, VerseRef verseRef)
		{
			if (scrText != null && scrText != project)
				OpenProject(scrText);
			if (verseRef != null && project != null && (scrText == null || scrText == project))
				editor.Reference = verseRef;
		}

		/// <summary>
		/// One item per view of the view source; the one shown is checked, and choosing another
		/// shows the text in it.
		/// </summary>
		private void ListViews()
		{
			viewMenu.DropDownItems.Clear();
			foreach (ScriptureView view in viewSource.GetAllViews())
			{
				ScriptureView item = view;
				viewMenu.DropDownItems.Add(new ToolStripMenuItem(Localizer.Default[item.NameLocKey], null, (s, e) => editor.View = item)
				{
					Name = "view_" + item.Name, Enabled = project != null, Checked = editor.View != null && editor.View.Name == item.Name
				});
			}
		}

		#region SynozoMainWindow

		/// <summary>The editor's reference (null with no project open).</summary>
		public VerseRef Reference { get { return editor.Reference; } }

		/// <summary>The project open in the editor, when it can be edited.</summary>
		public IEnumerable<ScrText> OpenEditableProjects
		{
			get { return project != null && project.Editable ? new[] { project } : new ScrText[0]; }
		}

		/// <summary>Shows the reference in the editor, opening its project first when another is open.</summary>
		public void DisplayReference(ScrText scrText, VerseRef verseRef)
		{
			FollowLink(scrText, verseRef);
		}

		/// <summary>
		/// The open notes list of the project (brought to the front), or a new one at the reference.
		/// </summary>
		public CommentListForm GetOrOpenNotesWindowFor(string projectName, VerseRef desiredStartingRef)
		{
			CommentListForm form = OwnedForms.OfType<CommentListForm>().FirstOrDefault(f => !f.IsDisposed &&
				f.CommentManagers.Select(m => m.ScrText.Name).SequenceEqual(new[] { projectName }));
			if (form == null)
			{
				form = new CommentListForm();
				form.Setup(new List<CommentManager> { CommentManager.GetCommentManager(projectName) }, NoteType.Unspecified);
				form.SetupWindow(this);
				if (desiredStartingRef != null)
					form.Reference = desiredStartingRef;
				form.Show(this);
			}
			form.Activate();
			return form;
		}

		// The tree holds no verse list and no Biblical terms windows: a list sent here shows its first
		// verse in the editor, the verse list is always empty, the terms of a verse range show its first
		// verse, and adding to the project's terms is refused.
		public void SendVerseList(string header, ListWindowLoadType loadType, List<ScriptureSelection> selections, SynozoWindow textForm)
		{
			if (selections.Count > 0 && project != null)
				editor.Selection = selections[0];
		}

		public bool IsVerseListEmpty()
		{
			return true;
		}

		public void LoadBiblicalTermsForm(string lemma, VerseRef firstVerseRef, VerseRef lastVerseRef)
		{
			if (project != null)
				editor.Reference = firstVerseRef;
		}

		public void AddToProjectBiblicalTerms(string scrTextName, string lemma, string transliteration, string gloss, List<string> categoryIds, List<VerseRef> references)
		{
			throw new NotSupportedException("This program has no Biblical terms lists.");
		}

		#endregion
	}
}
