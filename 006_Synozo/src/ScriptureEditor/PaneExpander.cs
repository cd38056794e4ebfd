using System;

namespace Synozo.ScriptureEditor
{
    /// <summary>
    /// Judges what a editor window needs, and expands its UI accordingly.
    /// <para>
    /// Right now, this is only capable to expanding a particular EditableUsfmPane.
    /// </para>
    /// </summary>
    internal interface PaneExpander
    {
        /// <summary>
        /// Returns whether the pane at the index is expanded.
        /// </summary>
        /// <returns>Whether the pane at the index is expanded; false if the pane is not present.</returns>
        bool IsPaneExpanded(int index);

        /// <summary>
        /// Expands the pane at the index.
        /// </summary>
        /// <param name="index">Index of the pane to expand.</param>
        void ExpandPane(int index);

        /// <summary>
        /// Notifies when notes pane is expanded.
        /// </summary>
        event EventHandler PaneExpanded;
    }
}
