using System;

namespace Synozo.ScriptureEditor
{

    /// <summary>
    /// Interface for a control that displays the results of applying a usfm stylesheet to usfm.
    /// </summary>
    public interface UsfmPane
    {

        /// <summary>
        /// The Scripture passage represented by the loaded USFM when no
        /// verse markers have been typed.
        /// </summary>
        VerseRef BaseReference { get; }

        /// <summary>
        /// Gets/sets the current verse of scripture. Setting this to a chapter
        /// ref will cause the first verse of that chapter to be displayed;
        /// setting it to a verse ref will cause a scroll to that verse if possible..
        /// <para>
        /// Used as a convenience to scroll to a location.
        /// </para>
        /// </summary>
        VerseRef Reference { get; set; }

        /// <summary>
        /// Notifies whenever the current verse of scripture changes.
        /// <para>
        /// This notification can occur when the reference is scrolled or
        /// when it is set programmatically.
        /// </para>
        /// </summary>
        event EventHandler ReferenceChanged;

        /// <summary>
        /// Gets/sets the USFM for this control.
        /// </summary>
        string Usfm { get; set; }

        /// <summary>
        /// Occurs when the usfm changes.
        /// </summary>
        event EventHandler UsfmChanged;

        /// <summary>
        /// Gets the selection.
        /// </summary>
        ScriptureSelection Selection { get; }

        /// <summary>
        /// Optionally scolls to a verse and selects certain text within that verse.
        /// </summary>
        /// <param name="verseRef">The verse reference.</param>
        /// <param name="offset">The offset of the selection within verse.</param>
        /// <param name="length">The length of the selection within the verse.</param>
        /// <returns></returns>
        bool SetSelection(VerseRef verseRef, int offset, int length);

        /// <summary>
        /// Occurs when the selection changes.
        /// </summary>
        event EventHandler SelectionChanged;

        /// <summary>
        /// Sets the focus to this control or appropriate child of this control.
        /// </summary>
        void SetFocus();

        /// <summary>
        /// Occurs when a focus event fires in the contained control.
        /// </summary>
        event EventHandler<FocusNotifyEventArgs> FocusNotify;
    }

}
