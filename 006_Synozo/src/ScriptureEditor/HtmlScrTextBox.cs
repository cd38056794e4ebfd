using System;
using System.ComponentModel;
using System.Windows.Forms;
using quavitra;

namespace Synozo.ScriptureEditor
{
	/// <summary>
	/// This is a box for editing Scripture.  It is backed by a ScrText object.  Setting ScrText will cause the box to initialize styles and accept new text.  When the text in the box changes, the new text is saved to the ScrText object.
	/// </summary>
	public class HtmlScrTextBox : HtmlTextBoxFirefox
	{
		/// <summary>
		/// A structure to tie together some of the core items in the control to simplify broadcasting messages
		/// </summary>
		private readonly ScrControlHandler controlHandler;

		/// <summary>
		/// Add / remove a custom event when the enter key is pressed.
		/// </summary>
		public event EventHandler EnterPressed;

		/// <summary>
		/// Constructor.
		/// </summary>
		public HtmlScrTextBox()
		{
			InitializeComponent();
			controlHandler = new ScrControlHandler(this);
		}

		/// <summary>
		/// Get/Set ScrText object. Setting initializes style sheet and other outside objects.
		/// </summary>
		[Browsable(false), ReadOnly(true)]
		public ScrText ScrText
		{
			get { return controlHandler.ScrText; }
			set { controlHandler.ScrText = value; }
		}

		/// <summary>
		/// Overrides the internal OnKeyDown event that is fired when the Key has been pressed.
		/// Triggers the EnterPressed event when necessary.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Return is swallowed and raised as EnterPressed only when someone subscribes;
			// otherwise the key is handled normally.
			if (e.KeyCode == Keys.Return && EnterPressed != null)
			{
				e.SuppressKeyPress = true;
				EnterPressed(this, System.EventArgs.Empty);
			}
			// The base handler still runs, with SuppressKeyPress already set when EnterPressed was
			// raised.
			base.OnKeyDown(e);
		}

		/// <summary>
		/// Initializes the the HtmlScrTextBox component.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			//
			// HtmlScrTextBox
			//
			ResumeLayout(false);
		}
	}
}
