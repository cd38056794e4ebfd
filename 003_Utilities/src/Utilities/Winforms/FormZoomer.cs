using System.Threading;
using System.Windows.Forms;

namespace Utilities.Winforms
{
	public class FormZoomer
	{
		public enum ZoomAction
		{
			Larger,
			Smaller,
			Actual,
			NoAction,
			// Other names the callers use for the same actions.
			ZoomIn = Larger,
			ZoomOut = Smaller,
			ZoomActual = Actual,
			ZoomReset = Actual,
			ZoomToFit = Actual,
			None = NoAction
		};

		#region Event handlers (and related methods)
		#region Keyboard Event Handlers
		/// <summary>
		/// Interprets the given key and modifier keys as a zoom action.
		/// </summary>
		/// <returns>Zoom action based on key and modifier key that were pressed (suitable for using directly or as a case statement)</returns>
		protected static ZoomAction InterpretKeyCode(Keys keys, Keys modifierKeys)
		{
			// Pressing Ctrl or Shift on its own is not a zoom key.
			if (keys == Keys.ControlKey || keys == Keys.ShiftKey)
				return ZoomAction.NoAction;

			// Zoom In cases
			if (keys == Keys.Oemplus ||
				keys == Keys.Add ||
				(keys == Keys.F3 && (modifierKeys & Keys.Shift) != 0))
			{

				return ZoomAction.Larger;
			}

			// Zoom Out cases
			if (keys == Keys.OemMinus ||
				keys == Keys.Subtract ||
				keys == Keys.D6 ||
				(keys == Keys.F2 && (modifierKeys & Keys.Shift) != 0))
			{
				return ZoomAction.Smaller;
			}

			// Restore default zoom cases
			if (keys == Keys.NumPad0 ||
				keys == Keys.D0)
			{
				return ZoomAction.Actual;
			}
			return ZoomAction.NoAction;
		}

		/// <summary>
		/// Interprets the given key as a zoom action, using the modifier keys that are currently down.
		/// </summary>
		public static ZoomAction InterpretKeyCode(Keys keys)
		{
			// Modifiers come from PortableModifierKeys, which throws under Mono on Windows.
			return InterpretKeyCode(keys, ControlExtensions.PortableModifierKeys);
		}

		/// <summary>
		/// When Ctrl (without Alt) is down, calls the delegate that matches the zoom action
		/// of the pressed key and suppresses the key press.
		/// </summary>
		protected static void KeyDown(KeyEventArgs e, ThreadStart zoomLarger, ThreadStart zoomSmaller, ThreadStart zoomActual,
			Keys modifierKeys)
		{
			// Zoom applies only with Ctrl held and Alt not held.
			if ((modifierKeys & Keys.Control) != 0 && (modifierKeys & Keys.Alt) == 0)
			{
				switch (InterpretKeyCode(e.KeyCode, modifierKeys))
				{
					case ZoomAction.Larger:
						zoomLarger();
						break;
					case ZoomAction.Smaller:
						zoomSmaller();
						break;
					case ZoomAction.Actual:
						zoomActual();
						break;
					default:
						// Keys with no zoom action are not suppressed.
						return;
				}
				// Suppressed so the zoom key does not also reach the control as input.
				e.SuppressKeyPress = true;
			}
		}

		/// <summary>
		/// Same as the overload above, using the modifier keys that are currently down.
		/// </summary>
		public static void KeyDown(KeyEventArgs e, ThreadStart zoomLarger, ThreadStart zoomSmaller, ThreadStart zoomActual)
		{
			KeyDown(e, zoomLarger, zoomSmaller, zoomActual, ControlExtensions.PortableModifierKeys);
		}
		protected static double KeyDown(KeyEventArgs e, double zoomFactor, Keys modifierKeys)
		{
			if ((modifierKeys & Keys.Control) != 0 && (modifierKeys & Keys.Alt) == 0)
			{
				switch (InterpretKeyCode(e.KeyCode, modifierKeys))
				{
					case ZoomAction.Larger:
						e.SuppressKeyPress = true;
						// Each step scales by 1.07, so 1.0 becomes 1.07 and then 1.1449. A step
						// smaller divides by the same factor and returns to the previous value, up
						// to rounding.
						return zoomFactor * 1.07;
					case ZoomAction.Smaller:
						e.SuppressKeyPress = true;
						return zoomFactor / 1.07;
					case ZoomAction.Actual:
						e.SuppressKeyPress = true;
						// Actual resets the factor to 1, whatever its current value.
						return 1;
				}
			}
			// Without Ctrl, with Alt, or for a non-zoom key, the factor is returned unchanged and
			// the key is not suppressed.
			return zoomFactor;
		}

		public static double KeyDown(KeyEventArgs e, double zoomFactor)
		{
			return KeyDown(e, zoomFactor, ControlExtensions.PortableModifierKeys);
		}
		#endregion
		#endregion
	}
}
