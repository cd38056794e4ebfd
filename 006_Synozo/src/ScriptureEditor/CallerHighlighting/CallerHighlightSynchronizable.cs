using System;

namespace Synozo.ScriptureEditor.CallerHighlighting
{
    /// <summary>
    /// Implemented by CallerHighlightSynchronizers to look like Windows text editors.
    /// </summary>
    internal interface CallerHighlightSynchronizable
    {
        /// <summary>
        /// Highlights the specified caller, a series of note markers from interleaved text.
        /// </summary>
        void HighlightCaller(string callerId);

        /// <summary>
        /// The Caller Id associated with the editor's current selection range.
        /// </summary>
        /// <returns>
        /// The caller id corresponding to the current selection or null
        /// if there is no current selection or caller corresponding
        /// to this.</returns>
        string SelectionCallerId { get; }

        /// <summary>
        /// Event raised for each change in the current selection within the text
        /// or any other time that the selection is modified.
        /// </summary>
        event EventHandler SelectionChanged;

        /// <summary>
        /// Occurs when a focus event fires in the contained control.
        /// </summary>
        event EventHandler<FocusNotifyEventArgs> FocusNotify;
    }
}
