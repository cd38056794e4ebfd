using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Utilities.Progress
{
	/// <summary>
	/// The bar ProgressControl draws: a filled part from StartColor to EndColor for Value out of
	/// MaxValue on BackgroundColor, a light glow that sweeps across it, and BarText on top.
	/// </summary>
	public class ProgressBar : Control
	{
		private const int glowWidth = 100;
		private readonly Timer glowTimer = new Timer();
		private int value;
		private int maxValue = 100;
		private int glowPosition = -glowWidth;
		private Color startColor = Color.FromArgb(0, 211, 40);
		private Color endColor = Color.FromArgb(0, 211, 40);
		private Color glowColor = Color.FromArgb(150, 255, 255, 255);
		private Color backgroundColor = Color.Silver;
		private string barText = "";

		public ProgressBar()
		{
			SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer |
				ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
			glowTimer.Interval = 30;
			glowTimer.Tick += delegate
			{
				// The glow runs from left of the bar to past its right end, then starts again.
				glowPosition += 6;
				if (glowPosition > Width)
					glowPosition = -glowWidth;
				Invalidate();
			};
			glowTimer.Enabled = true;
		}

		/// <summary>Left edge of the glow, in pixels from the bar's left edge.</summary>
		public int GlowPosition
		{
			get { return glowPosition; }
			set { glowPosition = value; Invalidate(); }
		}

		/// <summary>The filled amount, 0 to MaxValue (values outside are kept inside).</summary>
		public int Value
		{
			get { return value; }
			set { this.value = Math.Max(0, Math.Min(maxValue, value)); Invalidate(); }
		}

		public int MaxValue
		{
			get { return maxValue; }
			set { maxValue = Math.Max(1, value); Invalidate(); }
		}

		public Color StartColor
		{
			get { return startColor; }
			set { startColor = value; Invalidate(); }
		}

		public Color EndColor
		{
			get { return endColor; }
			set { endColor = value; Invalidate(); }
		}

		public Color GlowColor
		{
			get { return glowColor; }
			set { glowColor = value; Invalidate(); }
		}

		public Color BackgroundColor
		{
			get { return backgroundColor; }
			set { backgroundColor = value; Invalidate(); }
		}

		public string BarText
		{
			get { return barText; }
			set { barText = value ?? ""; Invalidate(); }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			Rectangle all = new Rectangle(0, 0, Math.Max(1, Width - 1), Math.Max(1, Height - 1));
			using (Brush back = new SolidBrush(backgroundColor))
				g.FillRectangle(back, all);

			int filled = (int)((long)all.Width * value / maxValue);
			if (filled > 0)
			{
				Rectangle bar = new Rectangle(0, 0, filled, all.Height);
				using (Brush fill = new LinearGradientBrush(new Rectangle(0, 0, filled + 1, all.Height + 1), startColor, endColor, LinearGradientMode.Horizontal))
					g.FillRectangle(fill, bar);
				Rectangle glow = Rectangle.Intersect(bar, new Rectangle(glowPosition, 0, glowWidth, all.Height));
				if (glow.Width > 0)
				{
					using (Brush shine = new LinearGradientBrush(new Rectangle(glowPosition, 0, glowWidth + 1, all.Height + 1),
						Color.FromArgb(0, glowColor), glowColor, LinearGradientMode.Horizontal))
						g.FillRectangle(shine, glow);
				}
			}
			using (Pen border = new Pen(Color.DimGray))
				g.DrawRectangle(border, all);
			TextRenderer.DrawText(g, barText, Font, all, ForeColor,
				TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				glowTimer.Dispose();
			base.Dispose(disposing);
		}
	}
}
