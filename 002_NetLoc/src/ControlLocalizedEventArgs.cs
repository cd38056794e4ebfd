/*
 * Event arguments that carry a single Windows Forms control in a public, settable field.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace NetLoc
{
	public class ControlLocalizedEventArgs : EventArgs
	{
		public Control Control;
	}
}
