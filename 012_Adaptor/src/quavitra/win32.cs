using System;
using Utilities;

namespace quavitra
{
	/// <summary>
	/// The window calls the editor makes, through Utilities.NativeReplacements (user32 on Windows,
	/// Mono's own Windows Forms driver elsewhere).
	/// </summary>
	public static class win32
	{
		public const int WM_SETFOCUS = 0x0007;

		/// <summary>The handle of the window that has the keyboard focus, or zero.</summary>
		public static IntPtr GetFocus()
		{
			return NativeReplacements.GetFocus();
		}

		/// <summary>Hands the message to the window's procedure and returns its result.</summary>
		public static int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam)
		{
			return NativeReplacements.SendMessage(hWnd, msg, wParam, lParam).ToInt32();
		}
	}
}
