/*
 * Shows a borderless splash form, centered on screen, that displays its own copy of a given image.
 * It also offers static helpers that draw text onto bitmaps at positions measured from the bitmap
 * edges. The static splashscreen field tracks one instance at a time: ShowSplashScreen sets it,
 * and CloseSplashScreen or the FormClosed handler clear it. In modal mode the call blocks until
 * the user clicks the form, and Load first draws a click-to-close hint onto the image. Otherwise
 * the call returns once the form is visible, and the caller closes it later with
 * CloseSplashScreen.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NetLoc;

namespace Synozo
{
    /// ---------------------------------------------------------------------------------------
	/// <summary>
	/// Displays information on an already loaded application and relies on CloseSplashScreen() to close
	/// </summary>
	/// ---------------------------------------------------------------------------------------
	[Utilities.WMClass("synozo", "Synozo")]
	public class SplashScreen : Form
	{
		/// <summary>
		/// Copy of the caller's image made in the constructor; Load draws the close hint onto this
		/// copy, so the caller's image is left unchanged.
		/// </summary>
		private readonly Bitmap image;
		private readonly bool modal;
        private readonly bool highContrast;
		private System.ComponentModel.IContainer components;
		private PictureBox foregroundImage;

		#region Constructor and dispose method
		private SplashScreen(Image image, bool modal, bool highContrast)
		{
			InitializeComponent();

			this.image = new Bitmap(image);
			this.modal = modal;
            this.highContrast = highContrast;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		#endregion

		#region Splash text methods
		/// <summary>
		/// Turns a bitmap dimension and the measured text size in the same direction into a drawing
		/// coordinate; each Add*Text helper supplies one lambda for x and one for y.
		/// </summary>
		private delegate float CalculatePosition(float bitmapSize, float messageSize);

		/// <summary>
		/// The splash currently shown, or null; ShowSplashScreen, CloseSplashScreen and the
		/// FormClosed handler all read or reset it.
		/// </summary>
		private static SplashScreen splashscreen;

		public static void ShowSplashScreen(Image image, bool modal, bool highContrast)
		{
			// A second call while a splash is visible does nothing, so only one splash is on
			// screen.
			if (splashscreen != null && splashscreen.Visible)
				return;

			if (modal)
			{
				// ShowDialog blocks until the form closes, and the using block then disposes that
				// form; by then FormClosed has already reset the field to null.
				using (splashscreen = new SplashScreen(image, modal, highContrast))
					splashscreen.ShowDialog();
			}
			else
			{
				splashscreen = new SplashScreen(image, modal, highContrast);
				splashscreen.Show();

				// Pumps messages until the form has become visible, so the splash is painted
				// before this method returns; the null check ends the loop if the form is closed
				// in the meantime.
				do
				{
					Application.DoEvents();
				} while (splashscreen != null && splashscreen.Visible == false);
			}
		}

		/// <summary>
		/// Draws the version and user name right-aligned near the top, and a red warning near the
		/// top, 75 pixels right of center.
		/// </summary>
		public static void AddVersionUsernameAndWarning(Bitmap bitmap, string version, string username, string warning)
		{
			using (Font font = new Font(FontFamily.GenericSerif, 11.5f, FontStyle.Italic))
				AddRightTopText(bitmap, version, font, Brushes.Azure, 21, 220);
			using (Font font = new Font(FontFamily.GenericSerif, 10.0f, FontStyle.Italic))
				AddRightTopText(bitmap, username, font, Brushes.Azure, 17, 242);
			using (Font font = new Font(FontFamily.GenericSerif, 14.0f, FontStyle.Bold))
				AddCenteredTopText(bitmap, warning, font, Brushes.Red, 75, 150);
		}

		public static void AddVersionAndUsername(Bitmap bitmap, string version, string username, bool highContrast)
		{
			using (SolidBrush brush = new SolidBrush(Color.FromArgb(224, 224, 224)))
			{
				using (Font font = new Font(FontFamily.GenericSerif, highContrast ? 23.0f : 11.5f, FontStyle.Italic))
					AddRightBottomText(bitmap, version, font, brush, 17, highContrast ? 71 : 54);
				using (Font font = new Font(FontFamily.GenericSerif, highContrast ? 20.0f : 10.0f, FontStyle.Italic))
					AddRightBottomText(bitmap, username, font, brush, 17, highContrast ? 39 : 34);
			}
		}

		private static void AddHowToCloseMessage(Bitmap splash, bool highContrast)
		{
			// Write appropriate click-on-splash-to-close message
			using (Font font = new Font(FontFamily.GenericSansSerif, highContrast ? 13.5f : 9.0f, FontStyle.Regular))
			{
				string msg = Localizer.Str("(Click to Close)");
				// The hint is centered at the very top, and a small "[x]" is drawn 5 pixels in
				// from the top and right edges.
				AddCenteredTopText(splash, msg, font, Brushes.White, 0, 0);
			}
			using (Font font = new Font(FontFamily.GenericSansSerif, highContrast ? 10.0f : 5f, FontStyle.Regular))
				AddRightTopText(splash, "[x]", font, Brushes.White, 5, 5);
		}

		public static void AddRightBottomText(Bitmap bitmap, string message, Font font, Brush brush, int rightOffset, int bottomOffset)
		{
			// x puts the text's right edge rightOffset pixels in from the bitmap's right edge, and
			// y puts its top edge bottomOffset pixels above the bottom, so bottomOffset must
			// exceed the text height for the text to fit. Example: a 630-pixel width, 100-pixel
			// text and rightOffset 17 give x = 513.
			AddText(bitmap, message, font, brush,
				(bitmapWidth, messageWidth) => bitmapWidth - messageWidth - rightOffset,
				(bitmapHeight, messageHeight) => bitmapHeight - bottomOffset);
		}

		public static void AddRightTopText(Bitmap bitmap, string message, Font font, Brush brush, int rightOffset, int topOffset)
		{
			AddText(bitmap, message, font, brush,
				(bitmapWidth, messageWidth) => bitmapWidth - messageWidth - rightOffset,
				(bitmapHeight, messageHeight) => topOffset);
		}

		public static void AddCenteredBottomText(Bitmap bitmap, string message, Font font, Brush brush, int bottomOffset)
		{
			AddText(bitmap, message, font, brush,
				(bitmapWidth, messageWidth) => (bitmapWidth - messageWidth) / 2,
				(bitmapHeight, messageHeight) => bitmapHeight - bottomOffset);
		}

		public static void AddCenteredTopText(Bitmap bitmap, string message, Font font, Brush brush, int xOffset, int topOffset)
		{
			AddText(bitmap, message, font, brush,
				(bitmapWidth, messageWidth) => (bitmapWidth - messageWidth) / 2 + xOffset,
				(bitmapHeight, messageHeight) => topOffset);
		}

		private static void AddText(Bitmap bitmap, string message, Font font, Brush brush, CalculatePosition calcX, CalculatePosition calcY)
		{
			using (Graphics gfx = Graphics.FromImage(bitmap))
			{
				// Measuring with the same Graphics and font used for drawing makes the computed
				// position match the drawn size; the measured height is passed to calcY, though no
				// helper here uses it.
				float width = gfx.MeasureString(message, font).Width;
				float height = gfx.MeasureString(message, font).Height;
				PointF pt = new PointF(calcX(bitmap.Width, width), calcY(bitmap.Height, height));
				gfx.DrawString(message, font, brush, pt);
			}
		}
		#endregion

		/// <summary>
		/// When no splash exists this only resets the field.
		/// </summary>
		public static void CloseSplashScreen()
		{
			if (splashscreen != null)
				splashscreen.Close();
			splashscreen = null;
		}

		private void Splash_Load(object sender, EventArgs e)
		{
			// The form takes the image's size, replacing the designer's 630 by 361.
			Height = image.Height;
			Width = image.Width;
			if (modal)
			{
				// Only the modal splash gets the hint and the hand cursor; in either mode a click
				// closes the form through Splash_Click.
				AddHowToCloseMessage(image, highContrast);
				Cursor = Cursors.Hand;
			}
			foregroundImage.Image = image;
		}

		private void Splash_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void SplashScreen_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Clearing the field here covers closing by click as well as by CloseSplashScreen, so
			// the next ShowSplashScreen creates a new form.
			splashscreen = null;
		}

		#region Designer layout
		/// <summary>
		/// Both the form and the docked picture box forward Click to Splash_Click, because the
		/// picture box fills the form and receives the clicks.
		/// </summary>
		private void InitializeComponent()
		{
			foregroundImage = new PictureBox();
			((System.ComponentModel.ISupportInitialize)foregroundImage).BeginInit();
			SuspendLayout();
			// 
			// foregroundImage
			// 
			foregroundImage.Dock = DockStyle.Fill;
			foregroundImage.Location = new Point(0, 0);
			foregroundImage.Margin = new Padding(0);
			foregroundImage.Name = "foregroundImage";
			foregroundImage.Size = new Size(630, 361);
			foregroundImage.SizeMode = PictureBoxSizeMode.CenterImage;
			foregroundImage.TabIndex = 0;
			foregroundImage.TabStop = false;
			foregroundImage.Click += new EventHandler(Splash_Click);
			// 
			// SplashScreen
			// 
			AutoScaleMode = AutoScaleMode.None;
			BackColor = SystemColors.Control;
			ClientSize = new Size(630, 361);
			ControlBox = false;
			Controls.Add(foregroundImage);
			FormBorderStyle = FormBorderStyle.None;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "SplashScreen";
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			Text = "uiSplash";
			Load += new EventHandler(Splash_Load);
			FormClosed += new FormClosedEventHandler(SplashScreen_FormClosed);
			Click += new EventHandler(Splash_Click);
			((System.ComponentModel.ISupportInitialize)foregroundImage).EndInit();
			ResumeLayout(false);
		}
		#endregion
	} // End of class SplashScreen

	public class InvalidVersificationLineException : Exception
	{
		public InvalidVersificationLineException(string message) : base(message)
		{
		}
	}
}
