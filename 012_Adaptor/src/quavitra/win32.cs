using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace quavitra
{
	/// <summary>
	/// The window calls the editor makes. On Windows they go to user32; under Mono (which has no
	/// user32) they are answered from the WinForms controls themselves.
	/// </summary>
	public static class win32
	{
		public const int WM_SETFOCUS = 0x0007;

		static bool OnMono
		{
			get { return Type.GetType("Mono.Runtime") != null; }
		}

		/// <summary>The handle of the window that has the keyboard focus, or zero.</summary>
		public static IntPtr GetFocus()
		{
			if (!OnMono)
				return NativeGetFocus();

			foreach (Form form in Application.OpenForms)
			{
				if (!form.ContainsFocus)
					continue;
				Control focused = form;
				var container = focused as ContainerControl;
				while (container != null && container.ActiveControl != null)
				{
					focused = container.ActiveControl;
					container = focused as ContainerControl;
				}
				return focused.Handle;
			}
			return IntPtr.Zero;
		}

		/// <summary>Hands the message to the window's procedure and returns its result.</summary>
		public static int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam)
		{
			if (!OnMono)
				return NativeSendMessage(hWnd, msg, wParam, lParam);

			Control control = Control.FromHandle(hWnd);
			if (control == null)
				return 0;
			Message m = Message.Create(hWnd, msg, new IntPtr(wParam), new IntPtr(lParam));
			MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
			object[] args = { m };
			wndProc.Invoke(control, args);
			return ((Message)args[0]).Result.ToInt32();
		}

		[DllImport("user32.dll", EntryPoint = "GetFocus")]
		static extern IntPtr NativeGetFocus();

		[DllImport("user32.dll", EntryPoint = "SendMessage")]
		static extern int NativeSendMessage(IntPtr hWnd, int msg, int wParam, int lParam);
	}
}
