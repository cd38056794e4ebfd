using System;
using System.Collections.Generic;

namespace Synozo.ScriptureEditor.CallerHighlighting
{
    /// <summary>
    /// A utility for synchronization caller highlighting.  It links the caller highlighting
    /// of highlighters where more than one may have a particular selection as part of its
    /// own, e.g., a footnote editor and the reference notes pane in a scripture editing
    /// control.
    ///
    /// The reason this is needed is that selecting text in one viewer does
    /// not cause loss of the selection in the other viewers, so simply monitoring
    /// the selection fails to do what we need.
    /// </summary>
    internal class CallerHighlightSynchronizer : IDisposable
    {
        private readonly List<CallerHighlightSynchronizable> synchronizables;
        private CallerHighlightSynchronizable focused;
        private string callerId;

        /// <summary>
        /// At least one synchronizable is required. The first counts as focused until a focus
        /// notification arrives, and an empty list throws at index 0.
        /// </summary>
        public CallerHighlightSynchronizer(IEnumerable<CallerHighlightSynchronizable> synchronizables)
        {
            callerId = "";
            this.synchronizables = new List<CallerHighlightSynchronizable>(synchronizables);
            foreach (var synchronizable in this.synchronizables)
            {
                synchronizable.FocusNotify += synchronizable_FocusNotify;
                synchronizable.SelectionChanged += synchronizable_SelectionChanged;
            }
            focused = this.synchronizables[0];
        }

        void synchronizable_SelectionChanged(object sender, EventArgs e)
        {
            UpdateHighlight();
        }

        void synchronizable_FocusNotify(object sender, FocusNotifyEventArgs e)
        {
            focused = (CallerHighlightSynchronizable) sender;
            UpdateHighlight();
        }

        private void UpdateHighlight()
        {
            // Only the focused viewer's selection decides the id. A selection change in any other
            // viewer just re-reads the focused one.
            string focusCallerId = focused.SelectionCallerId;
            if (callerId == focusCallerId)
                return;
            callerId = focusCallerId;
            // Every viewer, the focused one included, gets the same id, and an empty id clears the
            // highlight.
            foreach (var synchronizable in synchronizables)
                synchronizable.HighlightCaller(callerId);
        }

        /// <summary>
        /// Unsubscribing stops the viewers' events from reaching this synchronizer.
        /// </summary>
        public void Dispose()
        {
            foreach (var synchronizable in synchronizables)
            {
                synchronizable.FocusNotify -= synchronizable_FocusNotify;
                synchronizable.SelectionChanged -= synchronizable_SelectionChanged;
            }
        }
    }
}
