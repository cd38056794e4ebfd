using Gecko;

namespace Adaptor
{
	/// <summary>
	/// Manages updating the selection in batch mode.
	/// Further, temporarily suspends changing the focus if need be.
	/// </summary>
	internal class SelectionUpdaterManager
	{
		/// <summary>
		/// Nesting depth. Only the outermost Begin and End touch the selection. Begin and End calls
		/// must be paired.
		/// </summary>
		private int m_updateCount;
		private GeckoHtmlElement m_needsFocus;
		private readonly FirefoxHtmlEditor m_adaptor;

		public SelectionUpdaterManager(FirefoxHtmlEditor adaptor)
		{
			m_adaptor = adaptor;
		}

		public void BeginUpdateSelection()
		{
			m_updateCount++;
			if (m_updateCount != 1)
				return; // It is a nested call.

			GeckoSelection curSelection = m_adaptor.Window.Selection;
			// Starting a batch discards the current selection, so callers must add their ranges
			// after this call.
			curSelection.RemoveAllRanges();
			curSelection.StartBatchChanges();
		}

		public void EndUpdateSelection()
		{
			m_updateCount--;
			if (m_updateCount != 0)
				return; // It is a nested call.

			GeckoSelection curSelection = m_adaptor.Window.Selection;
			curSelection.EndBatchChanges();
			// Need to do this last, because the call it makes can blow the selection caches.
			if (m_needsFocus != null)
			{
				m_adaptor.WebBrowserFocus.SetFocusedElementAttribute((nsIDOMElement) m_needsFocus.DomObject);
				m_needsFocus = null;
			}
		}

		/// <summary>
		/// Focus is applied immediately outside a batch. Inside a batch it is deferred, and only
		/// the last element requested gets focus.
		/// </summary>
		public void SetFocus(GeckoHtmlElement elementThatNeedsToBeFocused)
		{
			if (m_updateCount == 0)
			{
				m_adaptor.WebBrowserFocus.SetFocusedElementAttribute((nsIDOMElement) elementThatNeedsToBeFocused.DomObject);
				return;
			}
			m_needsFocus = elementThatNeedsToBeFocused;
		}
	}
}
