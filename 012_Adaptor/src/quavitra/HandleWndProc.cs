/*
 * Filters the native messages of an HtmlEditor's window. Keyboard messages and the listed mouse
 * messages are forwarded into the control's own WndProc, while left and right button presses,
 * releases and double-clicks are raised as control events. Any message whose Result is still zero
 * then gets default processing. thecontrol must be set before messages arrive.
 */
using System;
using System.Windows.Forms;

namespace quavitra
{
	class HandleWndProc : NativeWindow
	{
		internal HtmlEditor thecontrol;

		/// <summary>
		/// this determines what control gets the edit events
		/// </summary>
		/// <param name="message"></param>
		protected override void WndProc(ref Message message)
		{
			bool processed = false;
			// Since && binds tighter than ||, the test reads as: a keyboard range, or a mouse
			// range minus the seven click messages handled in the else branch.
			if (message.Msg >= 0x100 // KeyboardEvents
			 && message.Msg <= 0x108
			 || message.Msg >= 0x200 // Mouse events not forwarded below
			 && message.Msg <= 0x20A
			 && message.Msg != 0x201 && message.Msg != 0x204 && message.Msg != 0x203
			 && message.Msg != 0x209 && message.Msg != 0x206 && message.Msg != 0x202
			 && message.Msg != 0x205)
			{
				processed = true;
			}
			else
			{
				switch (message.Msg)
				{
					case 0x201:
						// The pointer position comes from LParam, with the low 16 bits giving x
						// and the high 16 bits giving y. For example, 0x00320064 gives x 100 and y
						// 50.
						thecontrol.InvokeOnMouseDown(new MouseEventArgs(
							MouseButtons.Left,
							1,
							(message.LParam.ToInt32() & 0xffff),
							Convert.ToInt32((message.LParam.ToInt32() & 0xffff0000) >> 16),
							0));
						break;
					case 0x204:
						thecontrol.InvokeOnMouseDown(new MouseEventArgs(
							MouseButtons.Right,
							1,
							(message.LParam.ToInt32() & 0xffff),
							Convert.ToInt32((message.LParam.ToInt32() & 0xffff0000) >> 16),
							0));
						break;
					case 0x202:
						thecontrol.InvokeOnMouseUp(new MouseEventArgs(
							MouseButtons.Left,
							1,
							(message.LParam.ToInt32() & 0xffff),
							Convert.ToInt32((message.LParam.ToInt32() & 0xffff0000) >> 16),
							0));
						break;
					case 0x205:
						thecontrol.InvokeOnMouseUp(new MouseEventArgs(
							MouseButtons.Right,
							1,
							(message.LParam.ToInt32() & 0xffff),
							Convert.ToInt32((message.LParam.ToInt32() & 0xffff0000) >> 16),
							0));
						break;
					case 0x203: // forward to doubleclick
					case 0x206: // forward to doubleclick
					case 0x209: // forward to doubleclick
						thecontrol.InvokeOnDoubleClick();
						break;
				}

			}
			// Backspace, F5, the arrow keys and page keys go to default processing instead of the
			// control.
			if (message.Msg == 0x0100)
			{
				Keys keydown = (Keys)message.WParam.ToInt32();
				if (keydown == Keys.Back || keydown == Keys.F5) processed = false;
				if (keydown == Keys.Right || keydown == Keys.Left || keydown == Keys.Up || keydown == Keys.Down || keydown == Keys.Next || keydown == Keys.Prior) processed = false;
			}
			// Result is cleared first, so a nonzero value afterwards can only come from the
			// control's handler, which then suppresses default processing.
			message.Result = IntPtr.Zero;
			if (processed) // message valid and not handled below
			{
				thecontrol.InvokeWndProc(ref message);
			}
			if (message.Result == IntPtr.Zero)
			{

				base.WndProc(ref message);
			}
		}

	}
}
