/*
 * Presents several UsfmPane views of one text as a single UsfmPane, reading from whichever pane is
 * active. Pane 0 always counts as shown; pane i counts as shown only when the PaneExpander reports
 * index i-1 expanded. An edit in the active pane marks every other pane stale, and the active text
 * is copied to stale panes only later: on expansion, on SynchronizePanes, before SetSelection, or
 * when a stale pane gains focus. Focusing another pane makes it active, and reference changes in
 * the active pane are copied to the shown panes.
 */
using System;
using System.Linq;

namespace Synozo.ScriptureEditor
{
	// Supporting switching between multiple USFM panes, keeping the
	// references and contents in sync.
	// Using panes 1 .. n-1 only for visible/expanded panes
	internal class UsfmPaneSynchronizer : UsfmPane, IDisposable
	{
		private readonly UsfmPane[] panes;
		private readonly PaneExpander paneExpander;
		private int activePane;
		/// <summary>
		/// One flag per pane, true while that pane lags behind edits made in the active pane.
		/// </summary>
		private bool[] usfmChanged;

		public UsfmPaneSynchronizer(UsfmPane[] panes, PaneExpander paneExpander, int activePane)
		{
			this.panes = panes;
			this.paneExpander = paneExpander;
			this.activePane = activePane;

			usfmChanged = new bool[panes.Length];

			for (int i = 0; i < panes.Length; i++)
			{
				panes[i].ReferenceChanged += pane_ReferenceChanged;
				panes[i].FocusNotify += pane_FocusNotify;
				panes[i].UsfmChanged += pane_UsfmChanged;
				panes[i].SelectionChanged += pane_SelectionChanged;
			}
			paneExpander.PaneExpanded += paneExpander_PaneExpanded;
		}

		public void SynchronizePanes()
		{
			SynchronizePaneContents(true);
		}

		private void SynchronizePaneContents(bool onlyExpanded)
		{
			// Returns early when no pane is stale.
			if (!usfmChanged.Any(status => status))
				return;

			var panePane = panes[activePane];
			var usfm = panePane.Usfm;

			for (int i = 0; i < panes.Length; i++)
			{
				// With three panes and pane 0 active, pane 2 is updated only if expander index 1
				// is expanded; passing onlyExpanded false also updates hidden panes.
				if (i != activePane && usfmChanged[i] && (!onlyExpanded || (i == 0 || paneExpander.IsPaneExpanded(i - 1))))
				{
					panes[i].Usfm = usfm;
					usfmChanged[i] = false;
				}
			}
		}

		private void SynchronizePaneReferences(bool onlyExpanded)
		{
			var verseRef = panes[activePane].Reference;
			for (int i = 0; i < panes.Length; i++)
			{
				if (i != activePane && (!onlyExpanded || (i == 0 || paneExpander.IsPaneExpanded(i - 1))))
					panes[i].Reference = verseRef;
			}
		}

		public int ActivePane { get { return activePane; } }

		public VerseRef BaseReference { get { return panes[activePane].BaseReference; } }
		public VerseRef Reference
		{
			get
			{
				return panes[activePane].Reference;
			}
			set
			{
				for (int i = 0; i < panes.Length; i++)
				{
					// Sets the active pane and every shown pane; hidden panes get the reference
					// when they are expanded.
					if (i == 0 || paneExpander.IsPaneExpanded(i - 1))
						panes[i].Reference = value;
				}
			}
		}
		public event EventHandler ReferenceChanged = delegate { };

		public string Usfm
		{
			get
			{
				return panes[activePane].Usfm;
			}
			set
			{
				foreach (var pane in panes)
					pane.Usfm = value;
				// Every pane now holds the same text, so no pane is stale.
				for (int i = 0; i < panes.Length; i++)
					usfmChanged[i] = false;
			}
		}

		public ScriptureSelection Selection
		{
			get
			{
				return panes[activePane].Selection;
			}
		}

		public bool SetSelection(VerseRef verseRef, int offset, int length)
		{
			// Hidden panes are brought up to date first, so whichever pane accepts the selection
			// shows current text.
			SynchronizePaneContents(false);

			var forcedActivePane = activePane;
			// Each pane is made active before it is asked. The first pane that accepts is expanded
			// if hidden (pane 2 calls ExpandPane(1)) and then focused.
			for (int i = 0; i < panes.Length; i++)
			{
				activePane = i;
				var pane = panes[activePane];
				if (pane.SetSelection(verseRef, offset, length))
				{
					if (activePane > 0 && !paneExpander.IsPaneExpanded(activePane - 1))
						paneExpander.ExpandPane(activePane - 1);
					pane.SetFocus();
					return true;
				}
			}
			// If no pane accepts, the previous active pane is restored and focus moves to pane 0
			// when that pane is not pane 0.
			activePane = forcedActivePane;
			if (activePane != 0)
				panes[0].SetFocus();
			return false;
		}

		public void SetFocus()
		{
			panes[activePane].SetFocus();
		}
		public event EventHandler SelectionChanged = delegate { };

		public event EventHandler<FocusNotifyEventArgs> FocusNotify = delegate { };

		public event EventHandler UsfmChanged = delegate { };

		public void Dispose()
		{
			for (int i = 0; i < panes.Length; i++)
			{
				panes[i].ReferenceChanged -= pane_ReferenceChanged;
				panes[i].FocusNotify -= pane_FocusNotify;
				panes[i].UsfmChanged -= pane_UsfmChanged;
				panes[i].SelectionChanged -= pane_SelectionChanged;
			}
			paneExpander.PaneExpanded -= paneExpander_PaneExpanded;
		}

		private int GetPaneIndexFromSender(object sender)
		{
			for (int i = 0; i < panes.Length; i++)
			{
				if (panes[i] == sender)
					return i;
			}
			// Every sender must be one of the panes.
			throw new ArgumentException("sender of message unknown pane");
		}

		private void paneExpander_PaneExpanded(object sender, EventArgs e)
		{
			// Contents are copied before references, so the references are applied to current
			// text.
			SynchronizePaneContents(true);
			SynchronizePaneReferences(true);
		}

		private void pane_SelectionChanged(object sender, EventArgs eventArgs)
		{
			var senderIndex = GetPaneIndexFromSender(sender);

			if (senderIndex == activePane)
				SelectionChanged(this, EventArgs.Empty);
		}

		private void pane_ReferenceChanged(object sender, EventArgs eventArgs)
		{
			var senderIndex = GetPaneIndexFromSender(sender);

			// determine if notification was sent from selected pane
			// then update all other panes and notify listeners
			if (senderIndex == activePane)
			{
				for (int i = 0; i < panes.Length; i++)
				{
					if (i != activePane && (i == 0 || paneExpander.IsPaneExpanded(i - 1)))
						panes[i].Reference = panes[activePane].Reference;
				}
				ReferenceChanged(this, EventArgs.Empty);
			}
		}

		private void pane_FocusNotify(object sender, FocusNotifyEventArgs eventArgs)
		{
			var senderIndex = GetPaneIndexFromSender(sender);
			if (senderIndex != activePane)
			{
				if (usfmChanged[senderIndex])
				{
					// A stale pane is refreshed from the old active pane before it becomes active.
					panes[senderIndex].Usfm = panes[activePane].Usfm;
					usfmChanged[senderIndex] = false;
				}
				activePane = senderIndex;
				// The selection is now read from a different pane, so listeners are told;
				// FocusNotify is forwarded in every case.
				SelectionChanged(this, EventArgs.Empty);
			}
			FocusNotify(this, eventArgs);
		}

		private void pane_UsfmChanged(object sender, EventArgs eventArgs)
		{
			var senderIndex = GetPaneIndexFromSender(sender);

			// Only edits in the active pane mark the others stale and are forwarded; changes
			// reported by any other pane are ignored.
			if (senderIndex == activePane)
			{
				for (int i = 0; i < panes.Length; i++)
				{
					if (i != activePane)
						usfmChanged[i] = true;
				}
				UsfmChanged(this, EventArgs.Empty);
			}
		}
	}
}
