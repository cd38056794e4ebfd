/*
 * On Ctrl+Alt+C in a study Bible project, shows a menu at the caret. The menu lists the project's
 * categories, then a separator, then an "Edit categories..." entry. Picking a category inserts it
 * through UsfmSnippetInserter; the last entry opens the category editor and saves the result to
 * the project.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using NetLoc;
using quavitra;
using Synozo.DerivedTranslation;
using Synozo.FormattedEditor;
using Synozo.SBMerger;
using Synozo.ScriptureEditor;

namespace Synozo.ScriptureEditor.EditHandlers
{
	class InsertStudyBibleCategoryEditHandler : BasicEditHandler
	{
		private const int S_OK = 0;
		private const int S_FALSE = 1;

		private readonly EditHandlerContext context;

		public InsertStudyBibleCategoryEditHandler(FormattedEditorControl editorControl, EditHandlerContext context)
			: base(editorControl)
		{
			this.context = context;
		}

		/// <summary>
		/// Under the MSHTML edit-designer contract, returning S_OK marks the keystroke as handled
		/// so the editor does not process it; S_FALSE lets every other key through.
		/// </summary>
		public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			if (e.EventType == "keydown" && e.CtrlKey && e.AltKey && e.keyCode == (int)Keys.C)
			{
				PerformInsert();
				return S_OK;
			}
			return S_FALSE;
		}

		private void PerformInsert()
		{
			SBParameters parameters;
			// Other projects get a message and no menu.
			if (context.ScriptureText.IsStudyBible)
			{
				parameters = new SBParameters(context.ScriptureText);
			}
			else
			{
				MessageBox.Show(Localizer.Str("The current Scripture project is not a study Bible."), Localizer.Str("Synozo"));
				return;
			}
			IHTMLTextRangeMetrics selection = HtmlUtilities.GetSelection(editorControl.HtmlEditor.HtmlDocument2) as IHTMLTextRangeMetrics;
			if (selection == null)
				return;
			var categoryMenu = new ContextMenuStrip();
			categoryMenu.Items.Clear();
			List<string> categoriesList = parameters.CategoriesList;
			foreach (string category in categoriesList)
			{
				categoryMenu.Items.Add(category);
			}
			categoryMenu.Items.Add(new ToolStripSeparator());
			categoryMenu.Items.Add(Localizer.Str("Edit categories..."));
			// The menu opens at the selection's offsetLeft and offsetTop, relative to the editor
			// control.
			categoryMenu.Show(editorControl, new System.Drawing.Point(selection.offsetLeft, selection.offsetTop));
			categoryMenu.ItemClicked += delegate(object s, ToolStripItemClickedEventArgs clickEvent)
			{
				// Categories fill the first slots in list order, so an item's menu index is also
				// its index into categoriesList.
				int iClicked = categoryMenu.Items.IndexOf(clickEvent.ClickedItem);
				HandleCategoryClick(categoryMenu, categoriesList, iClicked);
			};
		}

		private void HandleCategoryClick(ToolStripDropDown categoryMenu, List<string> categoriesList, int iClicked)
		{
			// Index Count-2 is the separator, which does nothing.
			if (iClicked == categoryMenu.Items.Count - 2)
				return;
			if (iClicked == categoryMenu.Items.Count - 1)
			{
				// The dialog gets a fresh copy of the categories read from the project, not the
				// list captured for this menu.
				using (var dlg = new EditStudyBibleCategoriesForm(new SBParameters(context.ScriptureText).CategoriesList, context.ScriptureText.LanguageEngine.FontSize))
				{
					dlg.ShowDialog();
					if (dlg.DialogResult == DialogResult.OK)
					{
						SBParameters parameters = new SBParameters(context.ScriptureText);
						// New categories are stored through a new SBParameters and then saved;
						// this open menu is not rebuilt, but the next Ctrl+Alt+C builds its menu
						// from the saved list.
						parameters.Categories = dlg.Categories;
						context.ScriptureText.Save();
					}
				}
				return;
			}
			UsfmSnippetInserter.InsertCategory(context.ScrStylesheet, context.BaseReference, context.UsfmSelectable, categoriesList[iClicked]);
		}
	}
}
