/*
 * Keeps a TableLayoutPanel row sized to its control's preferred height by reapplying an absolute
 * row style on every resize of the control. When no row uses percent sizing, it also resizes the
 * table to the sum of its rows.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace Utilities.Winforms
{
	public class TableRowResizer
	{
		private readonly Control control;
		private readonly TableLayoutPanel table;
		private int rowIndex;
		private bool resizeTableToo;

		private TableRowResizer(Control control)
		{
			this.control = control;
			table = control.Parent as TableLayoutPanel;
		}

		private void Setup()
		{
			control.Resize += control_Resize;
			control.Disposed += control_Disposed;
			rowIndex = table.GetRow(control);
			resizeTableToo = true;
			for (int i = 0; i < table.RowCount; i++)
			{
				if (table.RowStyles[i].SizeType == SizeType.Percent)
				{
					resizeTableToo = false;
					break;
				}
			}
			// Runs once right away so the row fits before the first resize.
			control_Resize(control, new EventArgs());
		}

		public static void Register(Control control)
		{
			var resizer = new TableRowResizer(control);
			// Controls whose parent is not a TableLayoutPanel are left alone.
			if (resizer.table == null)
				return;
			resizer.Setup();
		}

		private void control_Disposed(object sender, EventArgs e)
		{
			control.Resize -= control_Resize;
			control.Disposed -= control_Disposed;
		}

		private void control_Resize(object sender, EventArgs e)
		{
			table.RowStyles[rowIndex] = new RowStyle(SizeType.Absolute, control.GetPreferredSize(new System.Drawing.Size(0, 0)).Height);
			if (resizeTableToo)
			{
				var sum = table.GetRowHeights().Sum();
				// When the sum already equals the height, the height is bumped by one first so the
				// last assignment still changes the size.
				if (sum == table.Height)
					table.Size = new System.Drawing.Size(table.Width, sum + 1);
				table.Size = new System.Drawing.Size(table.Width, sum);
			}
		}
	}
}
