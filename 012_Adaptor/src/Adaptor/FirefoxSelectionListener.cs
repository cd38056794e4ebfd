using System;
using Gecko;

namespace Adaptor
{
	/// <summary>
	/// Forwards Gecko selection changes as "selectionchange" editor events. Dispose must be called
	/// to unregister the listener.
	/// </summary>
	public class FirefoxSelectionListener : nsISelectionListener, IDisposable
	{
		private readonly FirefoxHtmlEditor m_adaptor;
		private readonly GeckoSelection m_selection;

		public FirefoxSelectionListener(FirefoxHtmlEditor adaptor, GeckoSelection selection)
		{
			m_adaptor = adaptor;
			m_selection = selection;
			// Setup a listener to listen for changes to the selection within the GeckoFx Window:
			((nsISelectionPrivate) m_selection.DomSelection).AddSelectionListener(this);
		}

		/// <summary>
		/// Raises the "selectionchange" event on the editor whenever the selection
		/// changes for a reason that Firefox reports.
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="sel"></param>
		/// <param name="reason"></param>
		public void NotifySelectionChanged(nsIDOMDocument doc, nsISelection sel, short reason)
		{
			// Changes without a reason are ignored.
			if (reason == (short) SelectionChangedReason.None)
				return;

			m_adaptor.InvokeHtmlEvent("selectionchange");
		}

		/// <summary>
		/// Removal can fail with COMException once the browser side is already gone. That failure
		/// is swallowed so disposal still completes.
		/// </summary>
		public void Dispose()
		{
			try
			{
				if (m_selection != null)
					((nsISelectionPrivate) m_selection.DomSelection).RemoveSelectionListener(this);
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				// Something is disposed, so ignore. Clean up whatever we can.
			}
		}

		/// <summary>
		/// Mirrors the reason bits Gecko passes to NotifySelectionChanged. Only None is compared
		/// against.
		/// </summary>
		[Flags]
		// ReSharper disable UnusedMember.Local
		private enum SelectionChangedReason
		{
			None = 0,
			Drag = 1,
			MouseDown = 2,
			MouseUp = 4,
			KeyPress = 8,
			SelectAll = 16
		}
// ReSharper restore UnusedMember.Local
	}
}
