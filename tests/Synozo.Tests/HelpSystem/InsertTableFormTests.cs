/*
 * Sets the table dialog's controls, clicks OK and checks the USFM the form builds.
 */
using System.Windows.Forms;
using Synozo.ScriptureEditor;
using Xunit;

namespace Synozo.Tests.HelpSystem
{
	[Collection("UI")]
	public class InsertTableFormTests : System.IDisposable
	{
		private readonly HelpFile help = new HelpFile();

		public void Dispose()
		{
			help.Dispose();
		}

		[Fact]
		public void TableFormBuildsTheUsfmOfItsRowsColumnsAndAlignments()
		{
			var form = new InsertTableForm();
			Ui.Run(form, () =>
			{
				Ui.Find<NumericUpDown>(form, "uiColumnCount").Value = 3;
				var grid = Ui.Find<DataGridView>(form, "uiColumnProps");
				Assert.Equal(3, grid.Rows.Count);
				((InsertTableForm.Column)grid.Rows[1].DataBoundItem).Alignment = InsertTableForm.ColumnAlignment.Right;
				// Fewer columns drop the last ones and keep the alignments of the others.
				Ui.Find<NumericUpDown>(form, "uiColumnCount").Value = 2;
				Ui.Find<NumericUpDown>(form, "uiRowCount").Value = 2;
				Ui.Find<CheckBox>(form, "uiHeader").Checked = true;
				Ui.Find<Button>(form, "uiOK").PerformClick();
				return true;
			});

			// Two rows with the header checked: the first row has \th cells and the second \tc.
			// Column 2 was set Right before the count fell from 3 to 2, so it gets r and column 1
			// does not; \p follows. Carriage returns are removed before comparing.
			Assert.Equal("\n\\tr \\th1 \\thr2 \n\n\\tr \\tc1 \\tcr2 \n\\p ", form.Usfm.Replace("\r", ""));
		}
	}
}
