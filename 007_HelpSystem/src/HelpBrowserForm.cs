/*
 * Implements a help window that searches help items through the shared HelpManager and shows the
 * results as generated HTML in an embedded browser control. The static ShowHelp methods keep a
 * single open instance: a repeat call reruns Setup on that instance, and closing the window clears
 * it. The search box restarts a debounce timer on each edit, and the timer's tick runs the search.
 * Link clicks in the page are cancelled and routed by their prefix to navigation, search, edit,
 * delete and translation actions. A stack of BrowserState snapshots drives the Back button, and
 * editor-only menu items export, import and compare help data as XML, text and HTML files.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NetLoc;
using quavitra;
using Utilities;
using System.Drawing;
using System.IO;
using System.Diagnostics;
using System.Text;
using Utilities.Winforms;
using Utilities.Extensions;
using System.Xml;
using System.Data;
using System.Threading;
using System.Xml.XPath;

namespace HelpSystem
{
	/// ----------------------------------------------------------------------------
	[WMClass("synozo", "Synozo")]
	public class HelpBrowserForm : Form
	{
		/// <summary>
		/// Back-navigation history. Setup always pushes one entry, so Peek in SaveState and
		/// uiBack_Click always has something to read. SaveState pushes only when the current state
		/// differs from the top entry.
		/// </summary>
		private readonly Stack<BrowserState> pastStates = new Stack<BrowserState>();
		/// <summary>
		/// Tag filter passed to every search and joined into the Tags of new items. It comes from
		/// the params argument, so it is an empty array rather than null when no tags are given.
		/// </summary>
		private string[] tags;
		/// <summary>
		/// Id of the topic to show on its own. PerformSearch uses it in place of a text search
		/// until a timer tick or a search link clears it to "".
		/// </summary>
		private string initialSelectionHelpId;
		/// <summary>
		/// Set by SetState just before it writes the search box, so the TextChanged event raised by
		/// that write does not start the debounce timer and add another history entry.
		/// </summary>
		private bool ignoreNextTextChange;
		private HelpManager helpManager;
		/// <summary>
		/// Form a guide is attached to. Guide links only appear when this is non-null, and both
		/// ShowHelp paths pass null.
		/// </summary>
		private Form targetForm;
		private string targetFormName;
		/// <summary>
		/// Fixed when the instance is constructed. A window reused by ShowHelp keeps the editing
		/// mode it was created with.
		/// </summary>
		private readonly bool canEditHelp;
		/// <summary>
		/// The single open instance shared by the ShowHelp overloads. It is set when a window is
		/// created and cleared by existingForm_FormClosed.
		/// </summary>
		private static HelpBrowserForm existingForm;

		private System.ComponentModel.IContainer components;
		private TextBox uiSearch;
		private PictureBox pictureBox1;
		private LinkLabel uiCreateNew;
		private TableLayoutPanel tableLayoutPanel1;
		/// <summary>
		/// Displays the generated HTML and raises BeforeNavigate for every link click.
		/// uiBrowser_BeforeNavigate turns those clicks into actions.
		/// </summary>
		private HtmlEditorAdaptorWithoutWsPreWrapAndFindDialogEnabled uiBrowser;
		private FlowLayoutPanel flowLayoutPanel1;
		private LinkLabel uiCreateGuide;
		private LinkLabel uiEditGuide;
		private Button uiBack;
		private LinkLabel uiDeleteGuide;
		private LinkLabel uiOptions;
		private ContextMenuStrip uiOptionsMenu;
		private ToolStripMenuItem uiOptionsSynchronize;
		/// <summary>
		/// Debounce timer (700 ms in InitializeComponent). Each keystroke restarts it, so the
		/// search runs only after typing pauses.
		/// </summary>
		private System.Windows.Forms.Timer uiSearchTimer;
		private ToolStripMenuItem exportAsXmlToolStripMenuItem;
		private SaveFileDialog uiSaveXmlFileDialog;
		private ToolStripMenuItem advancedToolStripMenuItem;
		private ToolStripMenuItem exportVisibleQuestionsListToolStripMenuItem;
		private ToolStripMenuItem printFromQuestionsListToolStripMenuItem;
		private ToolStripMenuItem exportAuthorListToolStripMenuItem;
		private ToolStripMenuItem externalTranslationToolStripMenuItem;
		private ToolStripMenuItem importTranslationXMLToolStripMenuItem;
		private ToolStripMenuItem exportTranslationXMLToolStripMenuItem;
		private OpenFileDialog uiOpenXmlFileDialog;
		private ToolStripMenuItem compareToHelpFileToolStripMenuItem;

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Show the Help Browser form. If it's already displayed, then search
		/// in the existing one.
		/// </summary>
		/// ------------------------------------------------------------------------
		public static void ShowHelp(Form owningForm, string initialSelectionHelpId, string initialSearchString, params string[] tags)
		{
			// Reuse path: Setup replaces the selection, search text and tags on the existing
			// window rather than opening a second one, and a minimized window is restored.
			if(existingForm != null)
			{
				existingForm.Setup(initialSelectionHelpId, initialSearchString, null, null, tags);
				existingForm.Activate();
				if (existingForm.WindowState == FormWindowState.Minimized)
					existingForm.WindowState = FormWindowState.Normal;
			}
			else
			{
				existingForm = new HelpBrowserForm(initialSelectionHelpId, initialSearchString, null, null, tags);
				existingForm.FormClosed += existingForm_FormClosed;
				existingForm.Show();
			}
			// The owner is reassigned on every call, so the window follows whichever form asked
			// for help most recently.
			existingForm.Owner = owningForm;
		}

		/// <summary>
		/// Tag-based entry point. It preselects the first item found for the tag, or passes "" when
		/// none matches, and that tag becomes the only search filter.
		/// </summary>
		public static void ShowHelp(Form owningForm, string tag)
		{
			var item = HelpManager.Default.FindHelpItemByTag(tag);
			var helpId = item != null ? item.Id : "";
			if (existingForm != null)
			{
				existingForm.Setup(helpId, "", null, null, new string[] { tag });
				existingForm.Activate();
				if (existingForm.WindowState == FormWindowState.Minimized)
					existingForm.WindowState = FormWindowState.Normal;
			}
			else
			{
				existingForm = new HelpBrowserForm(helpId, "", null, null, new string[] { tag });
				existingForm.FormClosed += existingForm_FormClosed;
				existingForm.Show();
			}
			existingForm.Owner = owningForm;
		}

		/// ------------------------------------------------------------------------
		static void existingForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Clearing the static reference makes the next ShowHelp call construct a fresh window.
			existingForm = null;
		}

		/// ------------------------------------------------------------------------
		private HelpBrowserForm()
		{
			InitializeComponent();
			Localizer.Ctrl(this);
			// Editing links and menus are enabled only if Shift alone was held when the window was
			// built. Shift combined with Ctrl does not count.
			canEditHelp = (ControlExtensions.PortableModifierKeys == Keys.Shift);
		}

		/// ------------------------------------------------------------------------
		public HelpBrowserForm(string initialSelectionHelpId, string initialSearchString,
			Form targetForm, string targetFormName, params string[] tags) : this()
		{
			DialogRestorer.Register(this);	// Save position/size for this dialog
			// Setup can load a document, so this handler is attached first to catch that
			// document's completion.
			uiBrowser.ReadyStateChanged += uiBrowser_ReadyStateChanged;
			Setup(initialSelectionHelpId, initialSearchString, targetForm, targetFormName, tags);
		}

		/// ------------------------------------------------------------------------
		private void Setup(string initialSelectionHelpId, string initialSearchString,
			Form targetForm, string targetFormName, string[] tags)
		{
			this.initialSelectionHelpId = initialSelectionHelpId;
			this.targetForm = targetForm;
			this.targetFormName = targetFormName;
			this.tags = tags;
			helpManager = HelpManager.Default;
			if (helpManager.FormIcon != null)
				Icon = helpManager.FormIcon;
			// With no selection and no tags, the item tagged "initial" becomes the start page. For
			// example, ShowHelp(form, "", "") shows that item if one exists.
			if (initialSelectionHelpId == "" && tags.Length == 0)
			{
				var helpItemsRow = HelpManager.Default.FindHelpItemByTag("initial");
				if (helpItemsRow != null)
					this.initialSelectionHelpId = helpItemsRow.Id;
			}
			uiSearch.Text = initialSearchString;
			// A non-empty search string raises TextChanged and leaves the search to the debounce
			// timer. That tick clears initialSelectionHelpId, so the text search wins over any
			// requested selection.
			if (uiSearch.Text == "")
				PerformSearch(false);
			// Pushed unconditionally, so a reused window's history also gains this state even when
			// it equals the top entry.
			pastStates.Push(GetState());
		}

		/// ------------------------------------------------------------------------
		void uiBrowser_ReadyStateChanged(object sender, ReadyStateChangedEventArgs e)
		{
			if (e.ReadyState == "complete")
			{
				// Runs after every LoadDocument, so zoom changes take effect on the reload that
				// the zoom methods trigger. For example, a stored 1.1 gives a body zoom of "1.1".
				uiBrowser.HtmlDocument2.GetBody().style.SetAttribute("zoom", Properties.Settings.Default.Zoom.ToString(), 0);
				uiSearch.Focus();
			}
		}

		/// ------------------------------------------------------------------------
		private void PerformSearch(bool isUpdateAfterEdit)
		{
			// Rebuilds the page. A pending selection id is shown alone when it resolves in the
			// current language. If isUpdateAfterEdit is set, or the id no longer resolves (for
			// example after a delete), the search runs on the box text and tags instead.
			var rows = new List<HelpDataSet.HelpItemsRow>();
			if (!isUpdateAfterEdit && !string.IsNullOrEmpty(initialSelectionHelpId))
			{
				var item = helpManager.FindHelpItemById(initialSelectionHelpId, helpManager.Language);
				if (item != null)
					rows.Add(item);
			}
			if (rows.Count == 0)
				rows = helpManager.Search(uiSearch.Text, tags);

			// Highlight search box if no items were found for it
			if (uiSearch.Text.Length > 0)
			{
				// Feedback applies only to typed text. For example, "xyz" with no hits turns
				// Salmon, any hit turns LightBlue, and an empty box stays White.
				uiSearch.BackColor = rows.Count == 0 ?
					System.Drawing.Color.Salmon : System.Drawing.Color.LightBlue;
			}
			else
				uiSearch.BackColor = System.Drawing.Color.White;

			// Setup HTML from search results
			string html = helpManager.HelpXmlToBrowserHtml(helpManager.HelpItemsToXml(rows),
				(uiSearch.Text.Length > 0 ? "" : initialSelectionHelpId), canEditHelp);
			// The selection id is passed to the HTML builder only when the search box is empty.
			// Loading the document raises ReadyStateChanged, which reapplies zoom and focuses the
			// search box.
			uiBrowser.LoadDocument(html);

			// Setup the buttons and links at the bottom of the form. Disable some funcions until
			// we set them up to work with guides.
			var guideExists = (targetForm != null && helpManager.FindGuide(targetFormName) != null);
			uiCreateGuide.Visible = (targetForm != null && !guideExists && canEditHelp);
			uiEditGuide.Visible = (guideExists && canEditHelp);
			uiDeleteGuide.Visible = (guideExists && canEditHelp);
			uiCreateNew.Visible = canEditHelp;
			uiOptions.Visible = canEditHelp;
			// Back is enabled when there is an earlier entry, or when the single entry differs
			// from what is shown. Right after Setup there is one entry equal to the current state,
			// so Back is disabled.
			uiBack.Enabled = (pastStates.Count > 1 || (pastStates.Count > 0 && pastStates.Peek().CompareKey != GetState().CompareKey));
		}

		/// ------------------------------------------------------------------------
		private void uiSearch_TextChanged(object sender, EventArgs e)
		{
			// Consumes exactly one TextChanged after a programmatic write in SetState, then lets
			// later edits through.
			if (ignoreNextTextChange)
			{
				ignoreNextTextChange = false;
				return;
			}
			// Start a timer so that the search won't happen if the user is typing
			uiSearchTimer.Stop();
			// Stopping and then starting resets the interval, so typing "abc" quickly produces one
			// tick rather than three.
			uiSearchTimer.Start();
		}

		/// ------------------------------------------------------------------------
		private void uiCreateNew_LinkClicked(object sender,
			LinkLabelLinkClickedEventArgs e)
		{
			// New items inherit the current tag filter as a space-separated list. For example,
			// tags {"a","b"} give Tags "a b".
			HelpDataSet.HelpItemsRow newItem = helpManager.CreateHelpItem();
			newItem.Tags = "";
			for (int i = 0; i < tags.Length; i++)
				newItem.Tags += (i > 0 ? " " : "") + tags[i];
			using (var dlg = new HelpEditorForm(helpManager, newItem, targetForm, targetFormName))
				dlg.ShowDialog(this);
			// Refreshes the page after the editor closes, whether or not it was confirmed.
			PerformSearch(false);
		}

		// Handle a click on any link.
		/// ------------------------------------------------------------------------
		private void uiBrowser_BeforeNavigate(object s, BeforeNavigateEventArgs e)
		{
			// Cancel all links since we want to intercept them.
			e.Cancel = true;

			// Handle pure link clicks
			if (e.Target.StartsWith("link:"))
			{
				// Link targets are encoded as "link:linkId/parentId". For example, "link:12/7"
				// gives linkId "12" and the containing topic "7", and both are resolved in the
				// current language by FindHelpItemByLink.
				var linkId = e.Target.Substring(5).Split('/')[0];
				var parentId = e.Target.Substring(5).Split('/')[1];
				var parentItem = helpManager.FindHelpItemByLink(parentId, helpManager.Language, true);
				// The topic holding the link is recorded as a history entry, as a search link does.
				initialSelectionHelpId = parentItem.Id;
				// Records the page the link was clicked from. The SaveState after PerformSearch
				// then records the destination, so Back returns to the origin.
				SaveState();
				// Get the help to display by finding it with the linkId passed with the
				// link. The linkId may be a translation so use the FindHelpItemByLink method
				// so that we will find the translation in the current language.
				initialSelectionHelpId = helpManager.FindHelpItemByLink(linkId, helpManager.Language, true).Id;
				// Clearing the box raises TextChanged and starts the timer. Stopping it cancels
				// that tick, which would otherwise clear the new selection and run an empty-text
				// search.
				if (uiSearch.Text != "")
				{
					uiSearch.Text = "";
					uiSearchTimer.Stop();
				}
				PerformSearch(false);
				// take browser history into account
				SaveState();
			}
			// Handle Search Links
			if (e.Target.StartsWith("search:"))
			{
				// Targets look like "search:linkId/escapedText". The text is URL-unescaped, so
				// "search:5/two%20words" searches "two words".
				var linkId = e.Target.Substring(7).Split('/')[0];
				var search = Uri.UnescapeDataString(e.Target.Substring(7).Split('/')[1]);
				initialSelectionHelpId = helpManager.FindHelpItemByLink(linkId, helpManager.Language, true).Id;
				SaveState();
				initialSelectionHelpId = "";
				// Writing the box starts the debounce timer, and the tick runs the search. The
				// SaveState below already records this state, so the tick's own SaveState finds
				// the same key and pushes nothing.
				uiSearch.Text = search;
				// take browser history into account
				SaveState();
			}
			// Handle an edit link (about to be clicked to edit a help item)
			if (e.Target.StartsWith("edit:"))
			{
				// The text after "edit:" (5 characters) is the item's Id in the dataset.
				HelpDataSet.HelpItemsRow helpItem = helpManager.DataSet.HelpItems.FindById(e.Target.Substring(5));
				using (var dlg = new HelpEditorForm(helpManager, helpItem, targetForm, targetFormName))
				{
					// Have the search box update to show the resulting edited item
					if (dlg.ShowDialog(this) == DialogResult.OK)
					{
						// On OK the edited item becomes the selection, but PerformSearch(true)
						// skips the id lookup and refreshes the text search results.
						initialSelectionHelpId = helpItem.Id;
						PerformSearch(/*isUpdateAfterEdit*/ true); // true means don't try searching by ID (intial selection) again, even though we have it currently
						// take browser history into account
						SaveState();
					}
				}
			}
			if (e.Target.StartsWith("delete:"))
			{
				// The text after "delete:" (7 characters) is the item Id. The row is marked
				// deleted, the whole set is saved, and the page is rebuilt.
				HelpDataSet.HelpItemsRow helpItem = helpManager.DataSet.HelpItems.FindById(e.Target.Substring(7));
				if (MessageBox.Show(this, Localizer.Str("Delete help item?"), Localizer.Str("Synozo"),
					MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
				{
					helpItem.Delete();
					helpManager.Save();
					PerformSearch(false);
				}
			}
			if (e.Target.StartsWith("edittrans:"))
			{
				// The text after "edittrans:" (10 characters) is the translation's Id. Its
				// TranslationLink finds the matching item in the fallback language to show
				// alongside it.
				HelpDataSet.HelpItemsRow helpItem = helpManager.DataSet.HelpItems.FindById(e.Target.Substring(10));
				HelpDataSet.HelpItemsRow engHelpItem = helpManager.FindHelpItemByLink(helpItem.TranslationLink, helpManager.FallbackLanguage, false);
				using (var dlg = new HelpTranslationForm(helpManager, engHelpItem, helpItem))
				{
					// Have the search box update to show the resulting edited item
					if (dlg.ShowDialog(this) == DialogResult.OK)
					{
						initialSelectionHelpId = helpItem.Id;
						PerformSearch(/*isUpdateAfterEdit*/ true);
						// take browser history into account
						SaveState();
					}
				}
			}
			if (e.Target.StartsWith("createtrans:"))
			{
				// The text after "createtrans:" (12 characters) is the source item's Id.
				// CreateTranslation builds the new row, optionally attempting an automatic
				// translation.
				HelpDataSet.HelpItemsRow engHelpItem = helpManager.DataSet.HelpItems.FindById(e.Target.Substring(12));
				HelpDataSet.HelpItemsRow transHelpItem;
				bool doAutoTranslation;
				try
				{
					// The wait cursor covers both the prompt and CreateTranslation, and finally
					// restores it even if creation throws.
					Cursor = Cursors.WaitCursor;
					doAutoTranslation = (MessageBox.Show(Localizer.Str("Attempt to automatically translate entry? \r\n Note: May take up to a minute!"), Localizer.Str("Synozo"),
						MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes);
					transHelpItem = helpManager.CreateTranslation(engHelpItem, doAutoTranslation);
				}
				finally
				{
					Cursor = Cursors.Default;
				}
				using (var dlg = new HelpTranslationForm(helpManager, engHelpItem, transHelpItem))
				{
					// Have the search box update to show the resulting edited item
					if (dlg.ShowDialog(this) == DialogResult.OK)
					{
						// The new translation becomes the selection for the refreshed page, then
						// is recorded in history.
						initialSelectionHelpId = transHelpItem.Id;
						PerformSearch(/*isUpdateAfterEdit*/ true);
						// take browser history into account
						SaveState();
					}
				}
			}
			// Give the help manager a chance to handle the click and/or manage anchor removal issues.
			helpManager.HandleBrowserNavigate(uiBrowser, e);
		}


		// Handle the Create Guide Link.
		/// ------------------------------------------------------------------------
		private void uiCreateGuide_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// A guide is an ordinary help item tagged "guide:" plus the target form name.
			// FindGuide looks it up by that name.
			HelpDataSet.HelpItemsRow newItem = this.helpManager.CreateHelpItem();
			newItem.Tags = "guide:" + targetFormName;
			using (var dlg = new HelpEditorForm(helpManager, newItem, targetForm, targetFormName))
			{
				// The browser is hidden while the modal editor is open and shown again when it
				// closes.
				this.Visible = false;
				dlg.ShowDialog(this);
				this.Visible = true;
			}
			PerformSearch(false);
		}

		// Handle the Edit Guide Link.
		/// ------------------------------------------------------------------------
		private void uiEditGuide_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Returns quietly if the guide vanished since the link was shown.
			var helpItems = helpManager.FindGuide(targetFormName);
			if (helpItems == null)
				return;
			using (var dlg = new HelpEditorForm(helpManager, helpItems, targetForm, targetFormName))
			{
				this.Visible = false;
				dlg.ShowDialog(this);
				this.Visible = true;
			}
			// Let PerformSearch() know that we already know the item we want to view after
			// editing, so it doesn't need to search for it again.
			this.initialSelectionHelpId = helpItems.Id;
			// true skips re-resolving the selection by id and reruns the text search.
			PerformSearch(true);
		}

		/// ------------------------------------------------------------------------
		private BrowserState GetState()
		{
			// A snapshot of the two values that define a page, the selected id and the search
			// text.
			return new BrowserState {InitialSelection = initialSelectionHelpId, SearchText = uiSearch.Text};
		}

		/// ------------------------------------------------------------------------
		private void SetState(BrowserState s)
		{
			// Restores both values and rebuilds the page. It does not touch the history stack,
			// which is the caller's job.
			initialSelectionHelpId = s.InitialSelection;
			ignoreNextTextChange = true;
			uiSearch.Text = s.SearchText;
			PerformSearch(false);
		}

		void SaveState()
		{
			// Skips duplicates, so repeated calls with an unchanged page add no entries.
			if (pastStates.Peek().CompareKey != GetState().CompareKey)
				pastStates.Push(GetState());
		}

		/// <summary>
		/// A history entry. CompareKey joins both fields with "/", so selection "42" with empty
		/// text gives "42/", and two entries count as equal when their keys match.
		/// </summary>
		private class BrowserState
		{
			public string InitialSelection;
			public string SearchText;

			public string CompareKey
			{
				get { return InitialSelection + "/" + SearchText; }
			}
		}

		private void uiBack_Click(object sender, EventArgs e)
		{
			// If the top entry is the page being shown, it is dropped and the one beneath is
			// restored. For example, [A, B] showing B pops B and shows A. When only one entry is
			// left it is never popped, so Back reloads it.
			if (pastStates.Count > 1 &&
				pastStates.Peek().CompareKey == GetState().CompareKey)
				pastStates.Pop();
			SetState(pastStates.Peek());
		}

		// Handle the Delete Guide Link.
		/// ------------------------------------------------------------------------
		private void uiDeleteGuide_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			var helpItem = helpManager.FindGuide(targetFormName);
			if (helpItem == null)
				return;
			if (MessageBox.Show(this, Localizer.Str("Delete Guide?"), Localizer.Str("Synozo"),
				MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
			{
				helpItem.Delete();
				helpManager.Save();
				PerformSearch(false);
			}
		}

		/// ------------------------------------------------------------------------
		private void uiOptionsSynchronize_Click(object sender, EventArgs e)
		{
			try
			{
				// false is passed through to SyncHelp. Any exception is reported with its message,
				// and the success message is skipped.
				helpManager.SyncHelp(false);
			}
			catch (Exception ex)
			{
				MessageBox.Show(string.Format(Localizer.Str("Help update failed: {0}"), ex.Message), Localizer.Str("Synozo"));
				return;
			}
			MessageBox.Show(Localizer.Str("Help update succeeded"), Localizer.Str("Synozo"));
		}

		/// ------------------------------------------------------------------------
		private void uiOptions_LinkClicked(object sender,
		    LinkLabelLinkClickedEventArgs e)
		{
			// Handle the synchronize menu option
			uiOptionsSynchronize.Enabled = !helpManager.InternetDisabled;
			// Synchronize is greyed out while internet access is disabled. The menu opens directly
			// below the Options link.
			uiOptionsMenu.Show(uiOptions, 0, uiOptions.Height);
		}

		/// ------------------------------------------------------------------------
		private void uiSearchTimer_Tick(object sender, EventArgs e)
		{
			// One-shot: the timer is stopped so it fires once per pause in typing.
			uiSearchTimer.Stop();
			// A typed search replaces any selected topic. The new text with empty selection is
			// then recorded before the page is rebuilt.
			initialSelectionHelpId = "";
			SaveState();
			PerformSearch(false);
		}

		/// ------------------------------------------------------------------------
		private void exportAsXmlToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Prompt for file name
			if (uiSaveXmlFileDialog.ShowDialog(this) != DialogResult.OK)
				return;
			// Indented UTF-8 output with CRLF line breaks.
			var xws = new XmlWriterSettings{Indent = true, Encoding = Encoding.UTF8, NewLineChars = "\r\n"};
			using (var xw = XmlWriter.Create(uiSaveXmlFileDialog.FileName, xws))
			{
				// Export items in the current search results
				var helpItems = helpManager.Search(uiSearch.Text, tags);
				// Sort by ID so we can track the source via diff the exported XML source
				helpItems.Sort((a,b) => a.Id.CompareTo(b.Id));
				xw.WriteStartDocument();
				xw.WriteStartElement("HelpItems");
				foreach (HelpDataSet.HelpItemsRow hir in helpItems)
				{
					xw.WriteStartElement("HelpItem");
					// Export individual items
					foreach (DataColumn dc in hir.Table.Columns)
					{
						// Each column except Answer becomes an element named after the column.
						// Null and DBNull values are omitted.
						if (hir[dc] != null && hir[dc] != DBNull.Value && dc.ColumnName != "Answer")
							xw.WriteElementString(dc.ColumnName, hir[dc].ToString());
					}

					// Convert wiki markup to XML and write it to the existing XmlWriter
					var answerXPathDoc = new XPathDocument(new StringReader(helpManager.WikiToAnswerXml(hir.Answer)));
					xw.WriteNode(answerXPathDoc.CreateNavigator(), false);
					xw.WriteEndElement();
				}
				xw.WriteEndElement();
				xw.WriteEndDocument();
				xw.Flush();
				xw.Close();
			}
		}

		/// ------------------------------------------------------------------------
		private void HelpBrowserForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Save size and position
			Properties.Settings.Default.HelpBrowserWindowState = WindowState;
			// If we are minimized or maximized restore sizes to "restore down" bounds.
			if (WindowState != FormWindowState.Normal)
				Properties.Settings.Default.HelpBrowserBounds = RestoreBounds;
			else
				Properties.Settings.Default.HelpBrowserBounds = Bounds;

			// Persists the window state and bounds set above.
			Properties.Settings.Default.SafeSave();
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// WRITE A TXT FILE OF VISIBLE QUESTIONS TO YOUR DESKTOP IN CURRENT LANGUAGE
		/// </summary>
		/// ------------------------------------------------------------------------
		private void exportVisibleQuestionsListToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Uses the same search as the visible page, then keeps only rows in the current
			// language, one question per line.
			var helpItems = helpManager.Search(uiSearch.Text, tags);
			// Always Questions.txt on the desktop, overwritten each time. The print menu item
			// reads this same file back.
			var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "Questions.txt");
			using (var stw = new StreamWriter(file, false, Encoding.UTF8))
			{
				foreach (HelpDataSet.HelpItemsRow hir in helpItems)
				{
					if (hir.Language == helpManager.Language)
						stw.WriteLine(hir.Question);
				}
			}
			// Opens the file with its associated program through the shell.
			Process.Start(file);
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// PRINT A FILTER QUESTIONS TO AN HTML
		/// </summary>
		/// ------------------------------------------------------------------------
		private void printFromQuestionsListToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var exportFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "Questions.txt");
			if (!File.Exists(exportFile))
			{
				MessageBox.Show(exportFile + Localizer.Str(" not found"), Localizer.Str("Synozo"));
				return;
			}
			var helpItems = new List<HelpDataSet.HelpItemsRow>();
			// Each line is looked up as an exact question. Lines that match nothing are reported
			// one message at a time and skipped, and the rest are exported in file order.
			foreach (var question in File.ReadAllLines(exportFile, Encoding.UTF8))
			{
				// get the help item for each question in the HelpDataSet
				var helpItem = helpManager.FindHelpItemByQuestion(question);

				if(helpItem == null)
				{
					MessageBox.Show(Localizer.Str("Question not found: ") + question, Localizer.Str("Synozo"));
					continue;
				}
				helpItems.Add(helpItem);
			}
			string xml = helpManager.HelpItemsToXml(helpItems);
			// Items go through the same XML form as the browser but are rendered with the export
			// HTML transform, written to "Exported Help.html" on the desktop.
			string html = helpManager.HelpXmlToExportHtml(xml);
			string filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "Exported Help.html");
			File.WriteAllText(filename, html, Encoding.UTF8);
			// Only the shell open is guarded. A failure is traced and the user is pointed to the
			// file already written.
			try
			{
				Process.Start(filename);
			}
			catch (Exception ex)
			{
				Trace.TraceInformation("Could not open: " + filename + " Error: " + ex.Message);
				MessageBox.Show(Localizer.Str("Could not open exported file. Look for exported file on your desktop."),
					Localizer.Str("Synozo"), MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		/// ------------------------------------------------------------------------
		private void exportAuthorListToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Both the creator and last modifier of every row are collected, so each name can
			// appear many times before de-duplication.
			var subjectList = new List<string>();
			foreach (HelpDataSet.HelpItemsRow row in helpManager.DataSet.HelpItems.Rows)
			{
				subjectList.Add(row.CreatedBy);
				subjectList.Add(row.ModifiedBy);
			}

			subjectList.Sort();
			var helpList = new Dictionary<string, string>();
			// After sorting, the dictionary acts as a seen set, so each name is traced once, in
			// sorted order.
			foreach (string s in subjectList)
			{
				if(!helpList.ContainsKey(s))
				{
					Trace.WriteLine(s);
					helpList[s] = s;
				}
			}
			MessageBox.Show(Localizer.Str("Author list traced. See Trace Log"), Localizer.Str("Synozo"));
		}

		/// ------------------------------------------------------------------------
		private void exportTranslationXMLToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Prompt for file name
			if (uiSaveXmlFileDialog.ShowDialog(this) != DialogResult.OK)
				return;

			// The answer widens the export. For current language "es", Yes writes "es" and "en"
			// rows, and No writes only "es" rows.
			var includeUntranslated = MessageBox.Show(this, Localizer.Str("Include untranslated (English) items?"),
				Localizer.Str("Synozo"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;

			var xws = new XmlWriterSettings { Indent = true, Encoding = Encoding.UTF8, NewLineChars = "\r\n" };
			using (var xw = XmlWriter.Create(uiSaveXmlFileDialog.FileName, xws))
			{
				var helpItems = helpManager.DataSet.HelpItems;
				// Sort by ID so we can track the source via diff the exported XML source
				var sortedItems = new List<HelpDataSet.HelpItemsRow> ();
				foreach (HelpDataSet.HelpItemsRow hir in helpItems)
				{
					// Deleted rows are skipped before sorting.
					if (hir.RowState != DataRowState.Deleted)
						sortedItems.Add(hir);
				}
				sortedItems.Sort((a, b) => a.Id.CompareTo(b.Id));	// Sort by ID
				xw.WriteStartDocument();
				xw.WriteStartElement("ExternalTranslation");
				foreach (HelpDataSet.HelpItemsRow hir in sortedItems)
				{
					if (!includeUntranslated && hir.Language != helpManager.Language)
						continue;

					if (includeUntranslated && hir.Language != @"en" && hir.Language != helpManager.Language)
						continue;

					xw.WriteStartElement("HelpItem");
					// TransLink and Tags are attributes, and the importer reads them back by these
					// names. Question, Answer and Keywords are child elements, with Answer written
					// as raw text, unlike the XML export above.
					xw.WriteAttributeString("TransLink", hir.TranslationLink);
					xw.WriteAttributeString("Tags", hir.Tags);
					xw.WriteElementString("Question", hir.Question);
					xw.WriteElementString("Answer", hir.Answer);
					xw.WriteElementString("Keywords", hir.Keywords);
					xw.WriteEndElement();
				}

				xw.WriteEndElement();
				xw.WriteEndDocument();
				xw.Flush();
				xw.Close();
			}
		}

		/// ------------------------------------------------------------------------
		private void importTranslationXMLToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Prompt for file name
			if (uiOpenXmlFileDialog.ShowDialog(this) != DialogResult.OK)
				return;

			var srcDoc = new XmlDocument();
			// With no resolver, external resources referenced by the file are not fetched while
			// loading.
			srcDoc.XmlResolver = null;
			srcDoc.Load(uiOpenXmlFileDialog.FileName);
			const string kNodeParent = "/ExternalTranslation/HelpItem";
			// Only the root name is checked. Each HelpItem below it must carry the TransLink and
			// Tags attributes and the three child elements read in the loop.
			if (srcDoc.DocumentElement.Name != "ExternalTranslation")
			{
				MessageBox.Show(this, Localizer.Str("Invalid External Translation File"),
					Localizer.Str("Synozo"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			if(MessageBox.Show(this, Localizer.Str("This will overwrite any matching help topics for the current language!! Continue?"),
				Localizer.Str("Synozo"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
				return;

			/* sample source xml structure:
			<ExternalTranslation>
				<HelpItem TransLink="012" Tags="">
					<Question>English question.</Question>
					<Answer>Spanish Answer</Answer>
					<Keywords>pertinent keywords for search in target language</Keywords>
				</HelpItem>
			</ExternalTranslation>
			*/

			foreach (XPathNavigator helpItem in srcDoc.CreateNavigator().Select(kNodeParent))
			{
				var transLink = helpItem.SelectSingleNode("@TransLink").Value;

				// Items are matched by translation link in the current language. A match is
				// overwritten, and otherwise a new row takes the link and tags from the file.
				var hir = helpManager.FindHelpItemByLink(transLink, helpManager.Language, false);
				if (hir == null)
				{
					hir = helpManager.CreateHelpItem();
					hir.TranslationLink = transLink;
					hir.Tags = helpItem.SelectSingleNode("@Tags").Value;
				}
				hir.Question = helpItem.SelectSingleNode("Question").Value;
				hir.Answer = helpItem.SelectSingleNode("Answer").Value;
				hir.Keywords = helpItem.SelectSingleNode("Keywords").Value;
				// Only newly created rows are still detached and need adding to the table. Matched
				// rows are already in it.
				if (hir.RowState == DataRowState.Detached)
					hir.Table.Rows.Add(hir);
			}
			// A single save after all items are applied.
			helpManager.Save();
			MessageBox.Show(this, Localizer.Str("Import successful. "), Localizer.Str("Synozo"),
				MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// This will compare the actual xml to any xml and display the differences. Useful for
		/// helping test when you rebuild your odp file. Utility to make life easier.
		/// </summary>
		/// ------------------------------------------------------------------------
		private void compareToHelpFileToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (uiOpenXmlFileDialog.ShowDialog(this) != DialogResult.OK)
				return;
			var ds = new HelpDataSet();
			// The chosen file is read as a DataSet diffgram into a separate HelpDataSet, leaving
			// the live data untouched.
			ds.ReadXml(uiOpenXmlFileDialog.FileName, XmlReadMode.DiffGram);

			var sb = new StringBuilder();
			// Page header with styles for the diff classes and a two-column table: file rows
			// ("Selected") on the left, live rows ("Current") on the right.
			sb.AppendLine("\r\n<html>\r\n    <head>\r\n\t\t<title></title>\r\n\t\t<style type=\"text/css\">\r\n        <!-- \r\n        .diffadd { background:lightgreen; font-weight: bold; text-decoration: none; color: Black; }\r\n        .diffremove { background:pink; text-decoration: none; color: Black; }\r\n\r\n        table {\r\n\t        border-collapse: collapse; \r\n        }\r\n\r\n        td { \r\n\t        border: 1px solid #000000; \r\n            vertical-align:top;\r\n        }\r\n        -->\r\n        </style>\r\n\t</head>\r\n\t<body>\r\n    <table>\r\n<tr><th>Selected</th><th>Current</th></tr>");
			// Pass one covers live rows in the current language. Each is matched in the file by
			// Id, then by question and language, and is emitted if unmatched or if the question or
			// answer differ.
			foreach (HelpDataSet.HelpItemsRow hir in helpManager.DataSet.HelpItems.Rows)
			{
				if (hir.Language != helpManager.Language)
					continue;
				var tempRow = ds.HelpItems.FindById(hir.Id);
				if (tempRow == null)
				{
					// Single quotes are doubled for the filter expression, so O'Brien becomes
					// O''Brien.
					var row = ds.HelpItems.Select(string.Format("Question='{0}' AND Language='{1}'", hir.Question.Replace("'", "''"), hir.Language), "", DataViewRowState.CurrentRows);
					if (row.Length > 0)
						tempRow = (HelpDataSet.HelpItemsRow)row[0];
				}
				if (tempRow == null || tempRow.Question != hir.Question || tempRow.Answer != hir.Answer)
					EmitRow(sb, hir, tempRow);
			}

			// Pass two emits file rows with no live counterpart by Id or question. The null first
			// argument leaves the Current column empty.
			foreach (HelpDataSet.HelpItemsRow hir in ds.HelpItems.Rows)
			{
				if (hir.Language != helpManager.Language)
					continue;
				var tempRow = helpManager.DataSet.HelpItems.FindById(hir.Id);
				if (tempRow == null)
				{
					var row = helpManager.DataSet.HelpItems.Select(string.Format("Question='{0}' AND Language='{1}'", hir.Question.Replace("'", "''"), hir.Language), "", DataViewRowState.CurrentRows);
					if (row.Length > 0)
						tempRow = (HelpDataSet.HelpItemsRow)row[0];
				}
				if(tempRow == null)
					EmitRow(sb, tempRow, hir);
			}
			sb.AppendLine(@"</table>
    </body>
</html>");
			// A random file name on the desktop, so each comparison keeps its own report.
			var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), Path.GetRandomFileName() + @".html");
			File.WriteAllText(path, sb.ToString());
			Process.Start(path);
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Emits the row.
		/// </summary>
		/// <param name="sb">The sb.</param>
		/// <param name="newRow">The new row.</param>
		/// <param name="oldRow">The old row.</param>
		/// ------------------------------------------------------------------------
		private static void EmitRow(StringBuilder sb,
			HelpDataSet.HelpItemsRow newRow, HelpDataSet.HelpItemsRow oldRow)
		{
			// newRow fills the right column and oldRow the left, and a null row compares as "".
			// Callers pass the live row as newRow and the file row as oldRow.
			var diff = new StringHtmlDiff();
			string oldHTML;
			string newHTML;
			// Diff marks up both strings, producing one header row for the question and one table
			// row for the answer.
			diff.Diff(oldRow != null ? oldRow.Question : "", newRow != null ? newRow.Question : "", out oldHTML, out newHTML);
			sb.AppendFormat("<tr><td><h2>{0}</h2></td><td><h2>{1}</h2></td></tr>", oldHTML, newHTML);

			diff.Diff(oldRow != null ? oldRow.Answer : "", newRow != null ? newRow.Answer : "", out oldHTML, out newHTML);
			sb.AppendFormat("<tr><td>{0}</td><td>{1}</td></tr>", oldHTML, newHTML);
		}

		/// ------------------------------------------------------------------------
		private void ZoomLarger()
		{
			// Each step adds 0.05 and reloads the page, and ReadyStateChanged applies the new
			// zoom.
			Properties.Settings.Default.Zoom += 0.05;
			Properties.Settings.Default.SafeSave();
			PerformSearch(false);
		}

		/// ------------------------------------------------------------------------
		private void ZoomSmaller()
		{
			// A step happens only while the value exceeds 0.30, so it can end just under that. For
			// example, 0.32 becomes 0.27 and then stops.
			if (Properties.Settings.Default.Zoom > 0.30) // stop at 30%, way less looks weird
			{
				Properties.Settings.Default.Zoom -= 0.05;
				Properties.Settings.Default.SafeSave();
				PerformSearch(false);
			}
		}

		/// ------------------------------------------------------------------------
		private void ZoomActual()
		{
			// Resets to 1, meaning 100%.
			Properties.Settings.Default.Zoom = 1;
			Properties.Settings.Default.SafeSave();
			PerformSearch(false);
		}

		/// ------------------------------------------------------------------------
		private void HelpBrowserForm_KeyDown(object sender, KeyEventArgs e)
		{
			// FormZoomer maps key presses to the three zoom callbacks.
			FormZoomer.KeyDown(e, ZoomLarger, ZoomSmaller, ZoomActual);
		}

		/// ------------------------------------------------------------------------
		protected override void Dispose(bool disposing)
		{
			// components owns the context menu and the search timer, so disposing it releases
			// both.
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// ------------------------------------------------------------------------
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(HelpBrowserForm));
			this.uiSearch = new TextBox();
			this.pictureBox1 = new PictureBox();
			this.uiCreateNew = new LinkLabel();
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.flowLayoutPanel1 = new FlowLayoutPanel();
			this.uiCreateGuide = new LinkLabel();
			this.uiEditGuide = new LinkLabel();
			this.uiDeleteGuide = new LinkLabel();
			this.uiOptions = new LinkLabel();
			this.uiBrowser = new HtmlEditorAdaptorWithoutWsPreWrapAndFindDialogEnabled();
			this.uiBack = new Button();
			this.uiOptionsMenu = new ContextMenuStrip(this.components);
			this.uiOptionsSynchronize = new ToolStripMenuItem();
			this.exportAsXmlToolStripMenuItem = new ToolStripMenuItem();
			this.advancedToolStripMenuItem = new ToolStripMenuItem();
			this.exportVisibleQuestionsListToolStripMenuItem = new ToolStripMenuItem();
			this.printFromQuestionsListToolStripMenuItem = new ToolStripMenuItem();
			this.exportAuthorListToolStripMenuItem = new ToolStripMenuItem();
			this.externalTranslationToolStripMenuItem = new ToolStripMenuItem();
			this.importTranslationXMLToolStripMenuItem = new ToolStripMenuItem();
			this.exportTranslationXMLToolStripMenuItem = new ToolStripMenuItem();
			this.compareToHelpFileToolStripMenuItem = new ToolStripMenuItem();
			this.uiSearchTimer = new System.Windows.Forms.Timer(this.components);
			this.uiSaveXmlFileDialog = new SaveFileDialog();
			this.uiOpenXmlFileDialog = new OpenFileDialog();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.tableLayoutPanel1.SuspendLayout();
			this.flowLayoutPanel1.SuspendLayout();
			this.uiOptionsMenu.SuspendLayout();
			this.SuspendLayout();
			//
			// uiSearch
			//
			this.uiSearch.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.uiSearch.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.uiSearch.Location = new Point(27, 2);
			this.uiSearch.Margin = new Padding(2, 2, 0, 2);
			this.uiSearch.Name = "uiSearch";
			this.uiSearch.Size = new Size(513, 21);
			this.uiSearch.TabIndex = 0;
			this.uiSearch.TextChanged += new EventHandler(this.uiSearch_TextChanged);
			//
			// pictureBox1
			//
			this.pictureBox1.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.pictureBox1.Image = ((Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new Point(540, 5);
			this.pictureBox1.Margin = new Padding(0, 2, 2, 2);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new Size(15, 15);
			this.pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 1;
			this.pictureBox1.TabStop = false;
			//
			// uiCreateNew
			//
			this.uiCreateNew.Anchor = AnchorStyles.Left;
			this.uiCreateNew.AutoSize = true;
			this.uiCreateNew.LinkColor = Color.FromArgb(36, 92, 167);
			this.uiCreateNew.Location = new Point(2, 0);
			this.uiCreateNew.Margin = new Padding(2, 0, 2, 0);
			this.uiCreateNew.Name = "uiCreateNew";
			this.uiCreateNew.Size = new Size(155, 13);
			this.uiCreateNew.TabIndex = 2;
			this.uiCreateNew.TabStop = true;
			this.uiCreateNew.Text = "Create new Question/Answer...";
			this.uiCreateNew.LinkClicked += new LinkLabelLinkClickedEventHandler(this.uiCreateNew_LinkClicked);
			//
			// tableLayoutPanel1
			//
			this.tableLayoutPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tableLayoutPanel1.ColumnCount = 3;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.uiSearch, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.uiBrowser, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.pictureBox1, 2, 0);
			this.tableLayoutPanel1.Controls.Add(this.uiBack, 0, 0);
			this.tableLayoutPanel1.Location = new Point(9, 10);
			this.tableLayoutPanel1.Margin = new Padding(2);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 3;
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.Size = new Size(557, 496);
			this.tableLayoutPanel1.TabIndex = 0;
			//
			// flowLayoutPanel1
			//
			this.flowLayoutPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.flowLayoutPanel1.AutoSize = true;
			this.flowLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.SetColumnSpan(this.flowLayoutPanel1, 3);
			this.flowLayoutPanel1.Controls.Add(this.uiCreateNew);
			this.flowLayoutPanel1.Controls.Add(this.uiCreateGuide);
			this.flowLayoutPanel1.Controls.Add(this.uiEditGuide);
			this.flowLayoutPanel1.Controls.Add(this.uiDeleteGuide);
			this.flowLayoutPanel1.Controls.Add(this.uiOptions);
			this.flowLayoutPanel1.Location = new Point(2, 481);
			this.flowLayoutPanel1.Margin = new Padding(2);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			this.flowLayoutPanel1.Size = new Size(553, 13);
			this.flowLayoutPanel1.TabIndex = 3;
			//
			// uiCreateGuide
			//
			this.uiCreateGuide.AutoSize = true;
			this.uiCreateGuide.LinkColor = Color.FromArgb(36, 92, 167);
			this.uiCreateGuide.Location = new Point(161, 0);
			this.uiCreateGuide.Margin = new Padding(2, 0, 2, 0);
			this.uiCreateGuide.Name = "uiCreateGuide";
			this.uiCreateGuide.Size = new Size(78, 13);
			this.uiCreateGuide.TabIndex = 3;
			this.uiCreateGuide.TabStop = true;
			this.uiCreateGuide.Text = "Create Guide...";
			this.uiCreateGuide.LinkClicked += new LinkLabelLinkClickedEventHandler(this.uiCreateGuide_LinkClicked);
			//
			// uiEditGuide
			//
			this.uiEditGuide.AutoSize = true;
			this.uiEditGuide.LinkColor = Color.FromArgb(36, 92, 167);
			this.uiEditGuide.Location = new Point(243, 0);
			this.uiEditGuide.Margin = new Padding(2, 0, 2, 0);
			this.uiEditGuide.Name = "uiEditGuide";
			this.uiEditGuide.Size = new Size(65, 13);
			this.uiEditGuide.TabIndex = 4;
			this.uiEditGuide.TabStop = true;
			this.uiEditGuide.Text = "Edit Guide...";
			this.uiEditGuide.LinkClicked += new LinkLabelLinkClickedEventHandler(this.uiEditGuide_LinkClicked);
			//
			// uiDeleteGuide
			//
			this.uiDeleteGuide.AutoSize = true;
			this.uiDeleteGuide.LinkColor = Color.FromArgb(36, 92, 167);
			this.uiDeleteGuide.Location = new Point(312, 0);
			this.uiDeleteGuide.Margin = new Padding(2, 0, 2, 0);
			this.uiDeleteGuide.Name = "uiDeleteGuide";
			this.uiDeleteGuide.Size = new Size(69, 13);
			this.uiDeleteGuide.TabIndex = 5;
			this.uiDeleteGuide.TabStop = true;
			this.uiDeleteGuide.Text = "Delete Guide";
			this.uiDeleteGuide.LinkClicked += new LinkLabelLinkClickedEventHandler(this.uiDeleteGuide_LinkClicked);
			//
			// uiOptions
			//
			this.uiOptions.AutoSize = true;
			this.uiOptions.LinkColor = Color.FromArgb(36, 92, 167);
			this.uiOptions.Location = new Point(385, 0);
			this.uiOptions.Margin = new Padding(2, 0, 2, 0);
			this.uiOptions.Name = "uiOptions";
			this.uiOptions.Size = new Size(52, 13);
			this.uiOptions.TabIndex = 6;
			this.uiOptions.TabStop = true;
			this.uiOptions.Text = "Options...";
			this.uiOptions.LinkClicked += new LinkLabelLinkClickedEventHandler(this.uiOptions_LinkClicked);
			//
			// uiBrowser
			//
			this.uiBrowser.AcceptsReturn = true;
			this.uiBrowser.AcceptsTab = false;
			this.uiBrowser.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.uiBrowser.BackColor = Color.White;
			this.uiBrowser.ChangeCookie = 0u;
			this.tableLayoutPanel1.SetColumnSpan(this.uiBrowser, 3);
			this.uiBrowser.CurrentElement = null;
			this.uiBrowser.DefaultPreamble = EncodingType.UTF8;
			this.uiBrowser.DocumentEncoding = EncodingType.WindowsCurrent;
			this.uiBrowser.IsActivationEnabled = true;
			this.uiBrowser.IsActiveContentEnabled = true;
			this.uiBrowser.IsAutoCompleteEnabled = false;
			this.uiBrowser.IsContextMenuEnabled = true;
			this.uiBrowser.IsDesignMode = false;
			this.uiBrowser.IsDivOnEnter = false;
			this.uiBrowser.IsScrollBarShown = true;
			this.uiBrowser.Location = new Point(2, 27);
			this.uiBrowser.Margin = new Padding(2);
			this.uiBrowser.Name = "uiBrowser";
			this.uiBrowser.NeedsActivation = false;
			this.uiBrowser.OpenLinksInNewWindow = false;
			this.uiBrowser.OptionKeyPath = null;
			this.uiBrowser.SelectionAlignment = HorizontalAlignment.Left;
			this.uiBrowser.SelectionBackColor = Color.Empty;
			this.uiBrowser.SelectionBullets = false;
			this.uiBrowser.SelectionFont = null;
			this.uiBrowser.SelectionForeColor = Color.Empty;
			this.uiBrowser.SelectionNumbering = false;
			this.uiBrowser.Size = new Size(553, 450);
			this.uiBrowser.TabIndex = 3;
			this.uiBrowser.BeforeNavigate += new BeforeNavigateEventHandler(this.uiBrowser_BeforeNavigate);
			//
			// uiBack
			//
			this.uiBack.AutoSize = true;
			this.uiBack.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.uiBack.Image = ((Image)(resources.GetObject("uiBack.Image")));
			this.uiBack.Location = new Point(2, 2);
			this.uiBack.Margin = new Padding(2);
			this.uiBack.Name = "uiBack";
			this.uiBack.Size = new Size(21, 21);
			this.uiBack.TabIndex = 4;
			this.uiBack.TextImageRelation = TextImageRelation.ImageBeforeText;
			this.uiBack.UseVisualStyleBackColor = true;
			this.uiBack.Click += new EventHandler(this.uiBack_Click);
			//
			// uiOptionsMenu
			//
			this.uiOptionsMenu.Items.AddRange(new ToolStripItem[] {
				this.uiOptionsSynchronize,
				this.exportAsXmlToolStripMenuItem,
				this.advancedToolStripMenuItem});
			this.uiOptionsMenu.Name = "uiOptionsMenu";
			this.uiOptionsMenu.Size = new Size(188, 70);
			//
			// uiOptionsSynchronize
			//
			this.uiOptionsSynchronize.Name = "uiOptionsSynchronize";
			this.uiOptionsSynchronize.Size = new Size(187, 22);
			this.uiOptionsSynchronize.Text = "Update Help";
			this.uiOptionsSynchronize.Click += new EventHandler(this.uiOptionsSynchronize_Click);
			//
			// exportAsXmlToolStripMenuItem
			//
			this.exportAsXmlToolStripMenuItem.Name = "exportAsXmlToolStripMenuItem";
			this.exportAsXmlToolStripMenuItem.Size = new Size(187, 22);
			this.exportAsXmlToolStripMenuItem.Text = "Export Help As XML...";
			this.exportAsXmlToolStripMenuItem.Click += new EventHandler(this.exportAsXmlToolStripMenuItem_Click);
			//
			// advancedToolStripMenuItem
			//
			this.advancedToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
				this.exportVisibleQuestionsListToolStripMenuItem,
				this.printFromQuestionsListToolStripMenuItem,
				this.exportAuthorListToolStripMenuItem,
				this.externalTranslationToolStripMenuItem,
				this.compareToHelpFileToolStripMenuItem});
			this.advancedToolStripMenuItem.Name = "advancedToolStripMenuItem";
			this.advancedToolStripMenuItem.Size = new Size(187, 22);
			this.advancedToolStripMenuItem.Text = "Advanced";
			//
			// exportVisibleQuestionsListToolStripMenuItem
			//
			this.exportVisibleQuestionsListToolStripMenuItem.Name = "exportVisibleQuestionsListToolStripMenuItem";
			this.exportVisibleQuestionsListToolStripMenuItem.Size = new Size(245, 22);
			this.exportVisibleQuestionsListToolStripMenuItem.Text = "Export Visible Questions List";
			this.exportVisibleQuestionsListToolStripMenuItem.Click += new EventHandler(this.exportVisibleQuestionsListToolStripMenuItem_Click);
			//
			// printFromQuestionsListToolStripMenuItem
			//
			this.printFromQuestionsListToolStripMenuItem.Name = "printFromQuestionsListToolStripMenuItem";
			this.printFromQuestionsListToolStripMenuItem.Size = new Size(245, 22);
			this.printFromQuestionsListToolStripMenuItem.Text = "Export Html From Questions List";
			this.printFromQuestionsListToolStripMenuItem.Click += new EventHandler(this.printFromQuestionsListToolStripMenuItem_Click);
			//
			// exportAuthorListToolStripMenuItem
			//
			this.exportAuthorListToolStripMenuItem.Name = "exportAuthorListToolStripMenuItem";
			this.exportAuthorListToolStripMenuItem.Size = new Size(245, 22);
			this.exportAuthorListToolStripMenuItem.Text = "Export Author List";
			this.exportAuthorListToolStripMenuItem.Click += new EventHandler(this.exportAuthorListToolStripMenuItem_Click);
			//
			// externalTranslationToolStripMenuItem
			//
			this.externalTranslationToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
				this.importTranslationXMLToolStripMenuItem,
				this.exportTranslationXMLToolStripMenuItem});
			this.externalTranslationToolStripMenuItem.Name = "externalTranslationToolStripMenuItem";
			this.externalTranslationToolStripMenuItem.Size = new Size(245, 22);
			this.externalTranslationToolStripMenuItem.Text = "External Translation";
			//
			// importTranslationXMLToolStripMenuItem
			//
			this.importTranslationXMLToolStripMenuItem.Name = "importTranslationXMLToolStripMenuItem";
			this.importTranslationXMLToolStripMenuItem.Size = new Size(208, 22);
			this.importTranslationXMLToolStripMenuItem.Text = "Import Translation XML...";
			this.importTranslationXMLToolStripMenuItem.Click += new EventHandler(this.importTranslationXMLToolStripMenuItem_Click);
			//
			// exportTranslationXMLToolStripMenuItem
			//
			this.exportTranslationXMLToolStripMenuItem.Name = "exportTranslationXMLToolStripMenuItem";
			this.exportTranslationXMLToolStripMenuItem.Size = new Size(208, 22);
			this.exportTranslationXMLToolStripMenuItem.Text = "Export Translation XML...";
			this.exportTranslationXMLToolStripMenuItem.Click += new EventHandler(this.exportTranslationXMLToolStripMenuItem_Click);
			//
			// compareToHelpFileToolStripMenuItem
			//
			this.compareToHelpFileToolStripMenuItem.Name = "compareToHelpFileToolStripMenuItem";
			this.compareToHelpFileToolStripMenuItem.Size = new Size(245, 22);
			this.compareToHelpFileToolStripMenuItem.Text = "Compare To Help File...";
			this.compareToHelpFileToolStripMenuItem.Click += new EventHandler(this.compareToHelpFileToolStripMenuItem_Click);
			//
			// uiSearchTimer
			//
			this.uiSearchTimer.Interval = 700;
			this.uiSearchTimer.Tick += new EventHandler(this.uiSearchTimer_Tick);
			//
			// uiSaveXmlFileDialog
			//
			this.uiSaveXmlFileDialog.DefaultExt = "xml";
			this.uiSaveXmlFileDialog.Filter = "XML files|*.xml";
			this.uiSaveXmlFileDialog.Title = "Save Help XML File";
			//
			// uiOpenXmlFileDialog
			//
			this.uiOpenXmlFileDialog.DefaultExt = "xml";
			this.uiOpenXmlFileDialog.Filter = "XML files|*.xml";
			//
			// HelpBrowserForm
			//
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(575, 516);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.Margin = new Padding(2);
			this.Name = "HelpBrowserForm";
			this.Text = "Help";
			this.FormClosing += new FormClosingEventHandler(this.HelpBrowserForm_FormClosing);
			this.KeyDown += new KeyEventHandler(this.HelpBrowserForm_KeyDown);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			this.uiOptionsMenu.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
