/*
 * A TextBox that claims the Return key as input so the box itself receives it.
 */
using System.Windows.Forms;

namespace Utilities
{
	public class EnterTextBox : TextBox
	{
		public EnterTextBox()
		{ }

		protected override bool IsInputKey(Keys key)
		{
			if (key == Keys.Return)
				return true;
			return base.IsInputKey(key);
		}
	}
}
