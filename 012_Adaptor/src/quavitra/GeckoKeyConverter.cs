using System;
using System.Windows.Forms;

using Gecko;

namespace quavitra
{
	/// <summary>
	/// <para>
	/// Redefines Windows constants for key up and key down events.
	/// Please take in mind that the original values are based upon the <a href="http://msdn.microsoft.com/en-us/library/ms646267.aspx">Microsoft Virtual-Key Codes</a>.
	/// </para>
	/// <para>
	/// Example: These definitions will be used in
	/// <see cref="GeckoKeyConverter.InitMessage()">InitMessage()</see> method to construct an
	/// appropriate message for <see cref="Accelerator">accelerator objects</see>.
	/// </para>
	/// </summary>
	/// <seealso cref="Accelerator">Accelerator class</seealso>
	/// <seealso cref="GeckoKeyConverter.InitMessage()">InitMessage() method</seealso>
	internal class GeckoKeyConverter
	{
		// see msdn for MS virtual key codes

		private const int WM_KEYDOWN			= 0x0100;
		private const int WM_KEYUP				= 0x0101;
		private const int WM_SYSKEYDOWN			= 0x0104;
		private const int WM_SYSKEYUP			= 0x0105;
		
		// ReSharper disable InconsistentNaming
		private const Int32 VK_MENU				= 0x12;
		private const Int32 VK_CONTROL			= 0x11;
		private const Int32 VK_SHIFT			= 0x10;
		// ReSharper restore InconsistentNaming

		
		// Target window handle
		private readonly IntPtr _hWnd;
		
		// An instance of a DOM Event that will be converted to Accelerator Message
		private readonly GeckoDomKeyEventArgs _keyEvent;
		/// <summary>
		/// Filled in lazily by InitMessage and then cached for the lifetime of the converter.
		/// </summary>
		private Message? _message;
		private Keys? _keys;
		private GeckoKeyConverterMode _mode;
		


		/// <summary>
		/// Initializes a new instance of the <see cref="GeckoKeyConverter"/> class.
		/// </summary>
		/// <param name="hWnd">A handle to window that should be target for generated events.</param>
		/// <param name="keyEvent">Firefox key event that will be converted to accelerator message.</param>
		public GeckoKeyConverter(IntPtr hWnd, GeckoKeyConverterMode mode, GeckoDomKeyEventArgs keyEvent)
		{
			_hWnd = hWnd;
			_keyEvent = keyEvent;
			_message = null;
			_keys = null;
			_mode = mode;
		}

		/// <summary>
		/// Gets the message for generating an <see cref="Accelerator"/>.
		/// </summary>
		public Message Message
		{ get { if(!_message.HasValue) InitMessage(); return _message.Value; } }

		/// <summary>
		/// <para>
		/// Gets a value from <see cref="System.Windows.Forms.Keys">Keys enumeration</see> corresponding to Firefox key event.
		/// </para>
		/// <para>
		/// Example: First parameter for <see cref="Accelerator"/> object constructor.
		/// </para>
		/// </summary>
		public Keys Keys
		{ get { if (!_keys.HasValue) InitKeys(); return _keys.Value; } }
		
		/// <summary>
		/// Generate and returns <see cref="System.Windows.Forms.Message"/> object 
		/// for accelerators meanings. 
		/// The message built is set to <see cref="_message"/> property of the object.
		/// </summary>
		protected void InitMessage()
		{
			if (_message.HasValue)
				return;

			// Create an empty message
			int lParam = 0;		// We don't really need this
			
			// Get the corresponding windows key code
			int wParam;
			// A KeyChar of 0 means a non-character key, so KeyCode is used instead.
			if (_keyEvent.KeyChar == 0)
			{
				// We have a key code for the event
				wParam = (int) ConvertKeyCodeToKeys(_keyEvent.KeyCode);
			}
			else
			{
				// We have a Unicode key char defined
				wParam = (int) ConvertKeyCharCodeToKeys(_keyEvent.KeyChar);
			}
						// Get the appropriate message for key up or down state
			int msg;
			switch (_mode)
			{
				case GeckoKeyConverterMode.KeyUp:
					// With Alt held, Windows reports keys as system key messages. This mode maps
					// to WM_SYSKEYUP, and every non-KeyUp mode yields a key-down message.
					msg = _keyEvent.AltKey ? WM_SYSKEYUP : WM_KEYUP;
					break;
				default:
					msg = _keyEvent.AltKey ? WM_SYSKEYDOWN : WM_KEYDOWN;
					break;
			}

			// Construct the message
			var m = new Message { HWnd = _hWnd, LParam = new IntPtr(lParam), Msg = msg, WParam = new IntPtr(wParam) };
			
			_message = m;
		}

		/// <summary>
		/// Computes a bitwise <see cref="System.Windows.Forms.Keys"/> value
		/// for an accelerator corresponding to a key event.
		/// </summary>
		protected void InitKeys()
		{
			if (_keys.HasValue)
				return;

			Keys key;
			if(_keyEvent.KeyChar == 0)
			{	// We have a key code for the event
				key = ConvertKeyCodeToKeys(_keyEvent.KeyCode);
			}
			else
			{	// We have a Unicode key char defined
				key = ConvertKeyCharCodeToKeys(_keyEvent.KeyChar);
			}

			// Example: Ctrl+S with KeyChar 's' (115) gives Keys.Control | Keys.S.
			_keys = GetModifierKeys() | key;
		}

		/// <summary>
		/// Converts the modifier keys Alt, Shift, Control
		/// to <see cref="Keys"/> values.
		/// </summary>
		protected Keys GetModifierKeys()
		{
            return (Keys)((_keyEvent.AltKey ? (int)Keys.Alt : 0) | (_keyEvent.CtrlKey ? (int)Keys.Control: 0) | (_keyEvent.ShiftKey ? (int)Keys.Shift : 0));
		}

		/// <summary>
		/// Converts the modifier keys Alt, Shift, Control
		/// to Windows style virtual key codes.
		/// </summary>
		protected int GetModifierVirtualKeys()
		{
			// The virtual key codes are ORed together, so a combination of modifiers does not
			// produce a distinct key code.
			return (_keyEvent.AltKey ? VK_MENU : 0) | (_keyEvent.CtrlKey ? VK_CONTROL : 0) | (_keyEvent.ShiftKey ? VK_SHIFT : 0);
		}

		// Lookup for from Firefox key event key-code to Windows virtual key code.
		// The keys which is supported by gecko have the same virtual code as windows,
		// so it is quite easy to make up the indentity mapping.
		protected Keys ConvertKeyCodeToKeys(uint keyCode)
		{
			// This is an identity cast; the value passes through unchanged.
			return (Keys) keyCode;
		}

		// Lookup method from unicode key char to <see cref="System.Windows.Forms.Keys"/> value.
		// Does not support the entire unicode set, only for the ASCII chars.
		public static Keys ConvertKeyCharCodeToKeys(uint keyCharCode)
		{
			// Lowercase and uppercase letters both map to the letter key, 65..90. For example, 'c'
			// (99) gives 67, which is Keys.C. Digits map to 48..57.
			if(keyCharCode >= 97 && keyCharCode <= 122 )
				return (Keys) (65 + (keyCharCode - 97));
			
			if(keyCharCode >= 65 && keyCharCode <= 90 )
				return (Keys) (65 + (keyCharCode - 65));
			
			if(keyCharCode >= 48 && keyCharCode <= 57 )
				return (Keys) (48 + (keyCharCode - 48));

			// Only the listed punctuation is mapped. Every other character yields Keys.None.
			switch (keyCharCode)
			{
				case 32:
					return Keys.Space;
				case 43:
					return Keys.Add;
				case 45:
					return Keys.Subtract;
				case 61:
					return Keys.Oemplus;
				case 92:
					return Keys.RWin;
				default:
					return Keys.None;
			}
		}

		// Lookup table from Firefox virtual keycodes to ordinary Windows  virtual keycodes
		public static int FirefoxVKtoWinVK(uint keycode)
		{
			// Maps the listed codes to other Windows key codes. Any code not listed is returned
			// unchanged.
			switch (keycode)
			{
				case 58:
				case 59:
					return 186;
				case 60:
					return 188;
				case 61:
					return 187;
				case 62:
					return 190;
				case 63:
					return 191;
				case 64:
					return 50;
				default:
					return (int) keycode;
			}
		}
	}
}
