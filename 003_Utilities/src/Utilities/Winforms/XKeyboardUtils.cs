using System;
using System.Windows.Forms;

namespace Utilities.Winforms
{
	#region Public methods

	/// <summary>
	/// Provides modifier-key state that also works under Mono on X11, where key state is read from
	/// the X server.
	/// </summary>
	public static class ControlExtensions
	{
		static IntPtr _display;
		static UInt32 _leftShiftKeyCode;
		static UInt32 _rightShiftKeyCode;
		static UInt32 _leftControlKeyCode;
		static UInt32 _rightControlKeyCode;
		static UInt32 _leftAltKeyCode;
		static UInt32 _rightAltKeyCode;

		/// -----------------------------------------------------------------------------------
		static ControlExtensions()
		{
			// Only Mono on a non-Windows system opens an X display. Elsewhere _display and the
			// keycodes stay zero and are never read, because PortableModifierKeys returns or
			// throws first.
			if (Platform.IsDotNet)
				return;
			if (Platform.IsWindows)
				return;

			// Open a connection with the X Server, using the DISPLAY environment variable to figure out which one to use.
			_display =  NativeX11Methods.XOpenDisplay(IntPtr.Zero);

			// We need to close the X server connection we've opened. ApplicationExit comes at the
			// end of every Application.Run, so PortableModifierKeys opens it again when needed.
			Application.ApplicationExit += (sender, e) =>
			{
				if (_display != IntPtr.Zero)
					NativeX11Methods.XCloseDisplay(_display);
				_display = IntPtr.Zero;
			};

			// Get the keycodes for the modifier keys
			_leftShiftKeyCode = NativeX11Methods.XKeysymToKeycode(_display, 0xFFE1); // XK_Shift_L : MetaModifier.Shift
			_rightShiftKeyCode = NativeX11Methods.XKeysymToKeycode(_display, 0xFFE2); // XK_Shift_R : MetaModifier.Shift
			_leftControlKeyCode = NativeX11Methods.XKeysymToKeycode(_display, 0xFFE3); // XK_Control_L : MetaModifier.Control
			_rightControlKeyCode = NativeX11Methods.XKeysymToKeycode(_display, 0xFFE4); // XK_Control_R : MetaModifier.Control
			_leftAltKeyCode = NativeX11Methods.XKeysymToKeycode(_display, 0xFFE9); // XK_Alt_L : MetaModifier.Alt
			_rightAltKeyCode = NativeX11Methods.XKeysymToKeycode(_display, 0xFFEA); // XK_Alt_R : MetaModifier.Alt
		}

		/// -----------------------------------------------------------------------------------
		private static bool IsKeyCodePressed(byte[] keys_return, uint keycode)
		{
			// XQueryKeyMap fills 32 bytes with one bit per keycode 0–255, lowest bit first. For
			// example, keycode 50 is bit 2 of byte 6.
			return ((keys_return[keycode >> 3] & (1 << (int)(keycode & 0x07))) != 0);
		}

		/// -----------------------------------------------------------------------------------
		public static Keys PortableModifierKeys
		{
			get
			{
				#region DOTNET
				// On .NET, Control.ModifierKeys is used directly.
				if (Platform.IsDotNet)
					return Control.ModifierKeys;
				#endregion

				#region WINDOWS
				if (Platform.IsWindows)
					throw new NotSupportedException("This class doesn't support running with mono on Windows");
				#endregion

				Keys portableModifierKeys = Keys.None;

				// The key state is read from the X server at the moment of the call, not taken
				// from the current event.
				byte[] keys_return = new byte[32];
				if (_display == IntPtr.Zero)
					_display = NativeX11Methods.XOpenDisplay(IntPtr.Zero);
				NativeX11Methods.XQueryKeyMap(_display, keys_return);

				// Either the left or the right key sets the flag.
				if (IsKeyCodePressed(keys_return, _leftShiftKeyCode) || IsKeyCodePressed(keys_return, _rightShiftKeyCode))
					portableModifierKeys |= Keys.Shift;

				if (IsKeyCodePressed(keys_return, _leftControlKeyCode) || IsKeyCodePressed(keys_return, _rightControlKeyCode))
					portableModifierKeys |= Keys.Control;

				if (IsKeyCodePressed(keys_return, _leftAltKeyCode) || IsKeyCodePressed(keys_return, _rightAltKeyCode))
					portableModifierKeys |= Keys.Alt;

				return portableModifierKeys;
			}
		}

		/// -----------------------------------------------------------------------------------
		/// <summary>
		/// This method will send a WM_NCPAINT message to its control passed as a parameter.
		/// It will not invalidate the client area of the control itself, so themed "flat" buttons
		/// will not get redrawn to reflect a change in ButtonState that is not accounted for
		/// in the paint code of the button.
		/// </summary>
		/// -----------------------------------------------------------------------------------
		public static void InvalidateNC(this Control control)
		{
			if (control == null)
				return;

			// Reading Handle would create the handle, so controls without one are skipped.
			if (!control.IsHandleCreated)
				return;

			NativeReplacements.SendMessage(control.Handle, 0x85, 0, 0);
		}
	}

	public static class ToolStripMenuItemExtensions
	{
		/// -----------------------------------------------------------------------------------
		/// <summary>
		/// Gets the top-most owner item of the given menu item (or the item itself if it
		/// has no owner item).
		/// </summary>
		/// -----------------------------------------------------------------------------------
		public static ToolStripItem GetTopLevelOwnerItem(this ToolStripMenuItem menuItem)
		{
			ToolStripItem item = menuItem;
			while (item.OwnerItem != null)
				item = item.OwnerItem;
			return item;
		}
	}
	#endregion
}
