using System;
using System.Windows.Forms;

namespace Utilities.Winforms
{
	public class FormAcceleratorFixer
	{
		static void form_KeyDown(object sender, KeyEventArgs e)
		{
			// Requires Alt without Ctrl. Only letter and digit keys are handled; space, control,
			// function and numpad keys are ignored.
			if (e.Alt && !e.Control && ((e.KeyCode >= Keys.A && e.KeyCode <= Keys.Z) || (e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9)))
			{
				Form form = sender as Form;
				if (form != null && ControlKeyDown(form, ("&" + (char)e.KeyValue).ToLowerInvariant()))
				{
					e.Handled = true;
				}
			}
		}

		static bool ControlKeyDown(Control control, string code)
		{
			var button = control as Button;
			if (button != null)
			{
				// Removing "&&" first stops a literal ampersand from matching as a mnemonic. The
				// first match in depth-first control order wins.
				if (button.Text.ToLowerInvariant().Replace("&&", "").Contains(code))
				{
					button.PerformClick();
					return true;
				}
				return false;
			}
			var menu = control as MenuStrip;
			if (menu != null)
			{
				// Only top-level menu items are searched.
				foreach (ToolStripItem item in menu.Items)
				{
					if (item.Text.ToLowerInvariant().Replace("&&", "").Contains(code))
					{
						menu.Focus();
						item.PerformClick();
						return true;
					}
				}
				return false;
			}
			foreach (Control childControl in control.Controls)
			{
				if (ControlKeyDown(childControl, code))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Adds hotkey support to forms
		/// </summary>
		/// <param name="form">Form to which to add support</param>
		public static void Register(Form form)
		{
			// Forms that are already visible are left unchanged.
			if (!form.Visible)
			{
				form.KeyPreview = true;
				form.KeyDown += form_KeyDown;
			}
		}
	}
}
