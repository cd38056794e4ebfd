namespace Adaptor
{
	/// <summary>
	/// Class for FireFox workarounds. 
	/// </summary>
	public class NextEventDropper
	{
		/// <summary>
		/// Each flag drops exactly one following event of its kind, then resets.
		/// </summary>
		private bool m_ignoreNextContentMenuEvent;
		private bool m_ignoreNextKeyPressEvent;

		/// <summary>
		/// Call this after an event has been dispatched. A right-button mouseup that was handled
		/// arms the drop of the next contextmenu event; an unhandled one disarms it.
		/// </summary>
		public void AfterEvent(AdaptorHTMLEventObj htmlEventObj, Gecko.GeckoDomEventArgs geckoEvent)
		{
			if (htmlEventObj.EventType == "mouseup" &&
				((Gecko.GeckoDomMouseEventArgs) geckoEvent).Button == Gecko.GeckoMouseButton.Right)
			{
				m_ignoreNextContentMenuEvent = geckoEvent.Handled;
			}
		}

		/// <summary>
		/// Returns true when the caller should discard this event.
		/// </summary>
		public bool BeforeEvent(AdaptorHTMLEventObj htmlEventObj, Gecko.GeckoDomEventArgs geckoEvent)
		{
			// Workaround: Xulrunner fires a contextmenu event after our own handler for the mouseup event has already fired.
			// We must explicitly suppress that event, otherwise we get 2 context menu events when the user right-clicks on the editable area.
			if (m_ignoreNextContentMenuEvent && htmlEventObj.EventType == "contextmenu")
			{
				m_ignoreNextContentMenuEvent = false;
				return true;
			}

			// Workaround: Xulrunner fires a keypress event after our own handler for the keydown event has already fired.
			// We must explicitly suppress that event, otherwise we get the key press twice when the user presses a key
			// on the editable area that we have mapped in an Accelerator handler.
			if (m_ignoreNextKeyPressEvent && htmlEventObj.EventType == "keypress")
			{
				m_ignoreNextKeyPressEvent = false;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Call this when an accelerator consumed a keydown, so the keypress that follows is
		/// dropped.
		/// </summary>
		public void KeyDownWasHandledByAccelerator()
		{
			m_ignoreNextKeyPressEvent = true;
		}
	}
}
