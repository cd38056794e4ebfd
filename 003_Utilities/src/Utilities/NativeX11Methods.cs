using System;
using System.Runtime.InteropServices;

namespace Utilities
{
	/// <summary>
	/// The Xlib calls the program makes where it runs under X11 (Mono on Linux).
	/// </summary>
	public static class NativeX11Methods
	{
		private const string libX11 = "libX11.so.6";

		/// <summary>The revert_to argument of XSetInputFocus.</summary>
		public enum RevertTo
		{
			None = 0,
			Root = 1, // RevertToPointerRoot
			Parent = 2
		}

		[DllImport(libX11)]
		public static extern IntPtr XOpenDisplay(IntPtr displayName);

		[DllImport(libX11)]
		public static extern int XCloseDisplay(IntPtr display);

		[DllImport(libX11, EntryPoint = "XKeysymToKeycode")]
		private static extern byte XKeysymToKeycodeNative(IntPtr display, IntPtr keysym);

		/// <summary>The keycode of a keysym (XK_...), 0 where the keysym has none.</summary>
		public static uint XKeysymToKeycode(IntPtr display, int keysym)
		{
			return XKeysymToKeycodeNative(display, new IntPtr(keysym));
		}

		/// <summary>Fills 32 bytes with one bit per keycode, set while that key is down.</summary>
		[DllImport(libX11, EntryPoint = "XQueryKeymap")]
		public static extern int XQueryKeyMap(IntPtr display, byte[] keys_return);

		[DllImport(libX11)]
		public static extern int XSetInputFocus(IntPtr display, IntPtr window, RevertTo revertTo, IntPtr time);
	}
}
