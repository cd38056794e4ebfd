using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Synozo
{
	/// <summary>
	/// Summary description for ColumnHeader.
	/// </summary>
	public class ColumnHeader : Control
	{
		private System.ComponentModel.IContainer components;
		readonly List<string> headerTitles = new List<string>();

		public ColumnHeader()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			Font = new Font(Font.FontFamily, 12, FontStyle.Bold);
		}

		public IEnumerable<string> HeaderTitles
		{
			get
			{
				return headerTitles;
			}
			set
			{
				headerTitles.Clear();
				if (value != null)
					headerTitles.AddRange(value);
				UpdateSize();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Columns share the width left after a scrollbar, equally. With no titles, 10 prevents
			// division by zero. For example, Width 217, scrollbar 17 and 4 titles give w = 50, and
			// a 30-wide title at i = 1 is drawn at x = 60.
			int w = ((Width - SystemInformation.VerticalScrollBarWidth) / (headerTitles.Count > 0 ? headerTitles.Count : 10));
			for (int i = 0; i < headerTitles.Count; i++)
			{
				int width = (int)e.Graphics.MeasureString(headerTitles[i], Font).Width;
				e.Graphics.DrawString(headerTitles[i], Font, new SolidBrush(ForeColor), i * w + (w - width) / 2, 0);
			}
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			// Column width depends on Width, so the whole header is repainted on every resize.
			Invalidate();
		}

		private void UpdateSize()
		{
			Graphics g = CreateGraphics();
			// Height starts at 10 and width at 0. The result is the summed title widths and the
			// tallest title height, but at least 10.
			Size s = new Size(0, 10);
			foreach (string title in headerTitles)
			{
				SizeF size = g.MeasureString(title, Font);
				s.Width += (int)size.Width;
				s.Height = Math.Max((int)size.Height, s.Height);
			}
			Size = s;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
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
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
