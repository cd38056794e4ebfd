using System.Windows.Forms;

namespace HelpSystem
{
	/// <summary>
	/// An extended TextBox that treats the "Enter" key as an input key
	/// </summary>
	public class EnterTextBox : TextBox
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="EnterTextBox"/> class.
		/// </summary>
		public EnterTextBox()
			: base()
		{
		}

		/// <summary>
		/// Catches the Enter key
		/// </summary>
		protected override bool IsInputKey(Keys key)
		{
			// Returning true delivers Enter to the text box instead of letting the form treat it
			// as a dialog key.
			if (key == Keys.Enter)
				return true;
			else
				return base.IsInputKey(key);
		}
	}
}
