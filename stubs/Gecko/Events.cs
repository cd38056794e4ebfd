// Stands in for the Gecko browser engine (Geckofx): the arguments of the DOM and navigation events that
// the stand-in browser raises.
using System;
using System.ComponentModel;

namespace Gecko
{
	/// <summary>The mouse buttons as DOM mouse events number them (None when no button is involved).</summary>
	public enum GeckoMouseButton
	{
		None = -1,
		Left = 0,
		Middle = 1,
		Right = 2
	}

	/// <summary>A DOM event: its type, its target element, and whether its default action is still to run.</summary>
	public class GeckoDomEventArgs : EventArgs
	{
		public GeckoDomEventArgs(string type, GeckoHtmlElement target)
		{
			Type = type;
			Target = target;
		}

		/// <summary>The DOM event type ("keydown", "click", ...).</summary>
		public string Type { get; private set; }

		/// <summary>The element the event is aimed at.</summary>
		public GeckoHtmlElement Target { get; private set; }

		/// <summary>Set by handlers that dealt with the event.</summary>
		public bool Handled { get; set; }

		public bool DefaultPrevented { get; private set; }

		public bool PropagationStopped { get; private set; }

		/// <summary>Keeps the browser from running the event's default action (typing, moving the caret, ...).</summary>
		public void PreventDefault()
		{
			DefaultPrevented = true;
		}

		public void StopPropagation()
		{
			PropagationStopped = true;
		}
	}

	/// <summary>A key event. KeyCode is the DOM virtual key code (0 for a typed character); KeyChar the character typed (0 for other keys).</summary>
	public class GeckoDomKeyEventArgs : GeckoDomEventArgs
	{
		public GeckoDomKeyEventArgs(string type, GeckoHtmlElement target, uint keyCode, uint keyChar, bool ctrlKey, bool altKey, bool shiftKey)
			: base(type, target)
		{
			KeyCode = keyCode;
			KeyChar = keyChar;
			CtrlKey = ctrlKey;
			AltKey = altKey;
			ShiftKey = shiftKey;
		}

		public uint KeyCode { get; private set; }
		public uint KeyChar { get; private set; }
		public bool CtrlKey { get; private set; }
		public bool AltKey { get; private set; }
		public bool ShiftKey { get; private set; }
	}

	/// <summary>A mouse event, with positions relative to the browser (client) and to the screen.</summary>
	public class GeckoDomMouseEventArgs : GeckoDomEventArgs
	{
		public GeckoDomMouseEventArgs(string type, GeckoHtmlElement target, GeckoMouseButton button, int clientX, int clientY,
			int screenX, int screenY, int detail, bool ctrlKey, bool altKey, bool shiftKey)
			: base(type, target)
		{
			Button = button;
			ClientX = clientX;
			ClientY = clientY;
			ScreenX = screenX;
			ScreenY = screenY;
			Detail = detail;
			CtrlKey = ctrlKey;
			AltKey = altKey;
			ShiftKey = shiftKey;
		}

		public GeckoMouseButton Button { get; private set; }
		public int ClientX { get; private set; }
		public int ClientY { get; private set; }
		public int ScreenX { get; private set; }
		public int ScreenY { get; private set; }

		/// <summary>The click count, or for a wheel event the number of lines scrolled.</summary>
		public int Detail { get; private set; }

		public bool CtrlKey { get; private set; }
		public bool AltKey { get; private set; }
		public bool ShiftKey { get; private set; }
	}

	/// <summary>Raised before a page is loaded; setting Cancel stops the load.</summary>
	public class GeckoNavigatingEventArgs : CancelEventArgs
	{
		public GeckoNavigatingEventArgs(Uri uri)
		{
			Uri = uri;
		}

		public Uri Uri { get; private set; }
	}

	/// <summary>Raised once a page is loaded.</summary>
	public class GeckoNavigatedEventArgs : EventArgs
	{
		public GeckoNavigatedEventArgs(Uri uri)
		{
			Uri = uri;
		}

		public Uri Uri { get; private set; }
	}
}
