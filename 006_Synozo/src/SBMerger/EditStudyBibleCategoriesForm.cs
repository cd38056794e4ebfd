/*
 * Shows a study Bible's categories one per line in a resizable multiline box. Categories flattens
 * the edited lines back into one comma-separated string.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Utilities;

namespace Synozo.SBMerger
{
	/// <summary>
	/// Edits a study Bible's categories, one a line. Categories gives them back as the
	/// comma-separated list the project keeps (SBParameters.Categories).
	/// </summary>
	[WMClass("synozo", "Synozo")]
	public class EditStudyBibleCategoriesForm : Form
	{
		private readonly TextBox uiCategories;

		public EditStudyBibleCategoriesForm(List<string> categories, int fontSize)
		{
			Name = "EditStudyBibleCategoriesForm";
			Text = "Edit Categories";
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = false;
			ClientSize = new Size(300, 320);
			// The font size comes from the caller when positive, else the form's default size; the
			// lines start as the given categories joined with CRLF.
			uiCategories = new TextBox
			{
				Name = "uiCategories", Multiline = true, ScrollBars = ScrollBars.Vertical, AcceptsReturn = true,
				Location = new Point(10, 10), Size = new Size(280, 260),
				Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
				Font = new Font(Font.FontFamily, fontSize > 0 ? fontSize : Font.Size),
				Text = string.Join("\r\n", categories.ToArray())
			};
			// The buttons' DialogResult closes the form; with no AcceptButton set, Enter stays in
			// the text box as a new line.
			Button uiOk = new Button { Name = "uiOk", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(130, 285), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			Button uiCancel = new Button { Name = "uiCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(215, 285), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			Controls.Add(uiCategories);
			Controls.Add(uiOk);
			Controls.Add(uiCancel);
			CancelButton = uiCancel;
			Localizer.Ctrl(this);
		}

		/// <summary>The categories, one per non-empty line, joined by ", ".</summary>
		public string Categories
		{
			get
			{
				// Commas are removed so one category cannot split into two when the list is read
				// back, and blank lines are dropped: lines " Maps ", "" and "A,B" give "Maps, AB".
				return string.Join(", ", uiCategories.Lines.Select(l => l.Replace(",", "").Trim())
					.Where(l => l != "").ToArray());
			}
		}
	}
}
