using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Utilities
{
	/// <summary>
	/// Window calls that work on both platforms: on Windows they are the user32 functions; under
	/// Mono they go to Mono's own Windows Forms driver (XplatUI), which keeps the window handles.
	/// </summary>
	public static class NativeReplacements
	{
		private const BindingFlags allStatic = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
		private const BindingFlags allInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		[DllImport("user32.dll", EntryPoint = "SendMessage")]
		private static extern IntPtr WinSendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll", EntryPoint = "GetFocus")]
		private static extern IntPtr WinGetFocus();

		private static Type WinFormsType(string name)
		{
			return typeof(Control).Assembly.GetType("System.Windows.Forms." + name);
		}

		/// <summary>Sends a window message to a window and returns its result.</summary>
		public static IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam)
		{
			if (Platform.IsDotNet)
				return WinSendMessage(hWnd, msg, new IntPtr(wParam), new IntPtr(lParam));
			Type xplatUI = WinFormsType("XplatUI");
			Type msgType = WinFormsType("Msg");
			MethodInfo send = xplatUI.GetMethod("SendMessage", allStatic, null,
				new Type[] { typeof(IntPtr), msgType, typeof(IntPtr), typeof(IntPtr) }, null);
			return (IntPtr)send.Invoke(null, new object[] { hWnd, Enum.ToObject(msgType, msg), new IntPtr(wParam), new IntPtr(lParam) });
		}

		/// <summary>The handle of the window that has the keyboard focus.</summary>
		public static IntPtr GetFocus()
		{
			if (Platform.IsDotNet)
				return WinGetFocus();
			return (IntPtr)WinFormsType("XplatUI").GetMethod("GetFocus", allStatic, null, Type.EmptyTypes, null).Invoke(null, null);
		}

		/// <summary>The X11 display connection Mono's Windows Forms uses (IntPtr.Zero on Windows).</summary>
		public static IntPtr MonoGetDisplayHandle()
		{
			FieldInfo field = WinFormsType("XplatUIX11") == null ? null : WinFormsType("XplatUIX11").GetField("DisplayHandle", allStatic);
			return field == null ? IntPtr.Zero : (IntPtr)field.GetValue(null);
		}

		/// <summary>The X11 window of a Windows Forms handle under Mono (IntPtr.Zero if it has none).</summary>
		public static IntPtr MonoGetX11Window(IntPtr hWnd)
		{
			Type hwndType = WinFormsType("Hwnd");
			if (hwndType == null)
				return IntPtr.Zero;
			object hwnd = hwndType.GetMethod("ObjectFromHandle", allStatic).Invoke(null, new object[] { hWnd });
			if (hwnd == null)
				return IntPtr.Zero;
			return (IntPtr)hwndType.GetProperty("WholeWindow", allInstance).GetValue(hwnd, null);
		}
	}
}
