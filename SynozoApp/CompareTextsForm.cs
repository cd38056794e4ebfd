/*
 * Shows the differences between the project passed in and another project picked from the toolbar
 * list, in a ScrDiffControl. Picking a project or toggling Two Panes calls Compare, which lets the
 * diff control save pending changes first and then rebuilds the comparison at the editor's
 * reference. The field other holds the project last compared with and gates reference following
 * and export. The editor's ReferenceChanged handler is attached in the constructor and removed
 * when the form closes.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Synozo.ScriptureEditor;
using Synozo.UsfmDiff;

namespace Synozo
{
	/// <summary>
	/// Tools > Compare Texts...: the open project's book (the new text: undoing a change writes into
	/// it) compared in ScrDiffControl with the same book of another project chosen here (the old
	/// text). It follows the main window's editor to other verses and books.
	/// </summary>
	public class CompareTextsForm : Form
	{
		private readonly ScrText scrText;
		private readonly ScriptureEditorControl editor;
		private readonly ScrDiffControl diff = new ScrDiffControl { Name = "diff", Dock = DockStyle.Fill };
		private readonly ToolStripComboBox otherBox = new ToolStripComboBox { Name = "otherBox", DropDownStyle = ComboBoxStyle.DropDownList };
		private readonly ToolStripButton twoPaneButton = new ToolStripButton(Localizer.Str("Two Panes")) { Name = "twoPaneButton", CheckOnClick = true, Checked = true };
		/// <summary>
		/// Null until the first successful Compare.
		/// </summary>
		private ScrText other;

		/// <summary>Opens the window on the project open in the main window's editor.</summary>
		public static void Open(IWin32Window owner, ScrText scrText, ScriptureEditorControl editor)
		{
			if (scrText != null)
				new CompareTextsForm(scrText, editor).Show(owner);
		}

		public CompareTextsForm(ScrText scrText, ScriptureEditorControl editor)
		{
			this.scrText = scrText;
			this.editor = editor;
			Name = "CompareTextsForm";
			Text = Localizer.Str("Compare Texts") + " - " + scrText.Name;
			Width = 900;
			Height = 500;
			// The open project is left out, so it is never compared with itself.
			otherBox.Items.AddRange(ScrTextCollection.ScrTexts(true, true).Where(t => t != scrText).ToArray());
			otherBox.SelectedIndexChanged += (s, e) => Compare(otherBox.SelectedItem as ScrText);
			// Rebuilds with the current other project; before any pick other is null and Compare
			// returns at once.
			twoPaneButton.CheckedChanged += (s, e) => Compare(other);
			ToolStripButton hideButton = new ToolStripButton(Localizer.Str("Hide Unchanged")) { Name = "hideUnchangedButton", CheckOnClick = true };
			hideButton.CheckedChanged += (s, e) => diff.HideUnchangedPara = hideButton.Checked;
			ToolStrip toolStrip = new ToolStrip { Name = "toolStrip" };
			toolStrip.Items.AddRange(new ToolStripItem[] {
				new ToolStripLabel(Localizer.Str("Compare with:")), otherBox,
				new ToolStripButton(Localizer.Str("First"), null, (s, e) => diff.GotoFirstDiff()) { Name = "firstButton" },
				new ToolStripButton(Localizer.Str("Previous"), null, (s, e) => diff.PrevDiff()) { Name = "previousButton" },
				new ToolStripButton(Localizer.Str("Next"), null, (s, e) => diff.NextDiff(false)) { Name = "nextButton" },
				twoPaneButton, hideButton,
				new ToolStripButton(Localizer.Str("Export HTML..."), null, (s, e) => ExportHtml()) { Name = "exportButton" } });
			editor.ReferenceChanged += editor_ReferenceChanged;
			// Closing is cancelled whenever PromptAndSave returns false.
			FormClosing += (s, e) => e.Cancel = !diff.PromptAndSave();
			// Without this, the main window's editor would keep calling into the closed form.
			FormClosed += (s, e) => editor.ReferenceChanged -= editor_ReferenceChanged;
			Controls.Add(diff);
			Controls.Add(toolStrip);
			Localizer.Ctrl(this);
		}

		/// <summary>Compares with the given project from the editor's verse, in one or two panes.</summary>
		private void Compare(ScrText oldText)
		{
			// When PromptAndSave returns false the current comparison stays and other keeps its
			// value.
			if (oldText == null || !diff.PromptAndSave())
				return;
			other = oldText;
			bool twoPane = twoPaneButton.Checked;
			// Two panes use the Standard view, one pane the Preview view.
			ScriptureView view = new DiffViewSource().GetViewByName(twoPane ? "Standard" : "Preview", DiffChangeStyle.OneColorBackground);
			// Starts at the editor's reference, or at the USFM pane's base reference when the
			// editor has none.
			diff.Setup(scrText, oldText, scrText, scrText, editor.Reference ?? editor.UsfmPane.BaseReference, false, twoPane, false, view);
			diff.GotoFirstDiff();
		}

		private void editor_ReferenceChanged(object sender, EventArgs e)
		{
			if (other != null && editor.Reference != null)
				diff.Reference = editor.Reference;
		}

		private void ExportHtml()
		{
			using (SaveFileDialog dialog = new SaveFileDialog { Filter = Localizer.Str("HTML files") + "|*.html", FileName = scrText.Name + ".html" })
			{
				// Before any comparison no dialog is shown and nothing is exported.
				if (other != null && dialog.ShowDialog(this) == DialogResult.OK)
					diff.ExportHtml(dialog.FileName);
			}
		}
	}
}
