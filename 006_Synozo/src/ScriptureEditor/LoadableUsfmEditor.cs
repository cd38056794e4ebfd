using System;

namespace Synozo.ScriptureEditor
{
    /// <summary>
    /// A UsfmEditor whose usfm may be loaded.
    /// </summary>
    /// <seealso cref="UsfmPane"/>
    internal interface LoadableUsfmEditor
    {
        /// <summary>
        /// Sets whether this editor is editable.
        /// </summary>
        bool Editable { set; }

        /// <summary>
        /// Gets the current USFM.
        /// </summary>
        string Usfm { get; }

        /// <summary>
        /// Loads USFM into this editor.
        /// </summary>
        /// <param name="baseVerseRef">The base chapter of the usfm.</param>
        /// <param name="usfm">The usfm to load.</param>
        void LoadUsfm(VerseRef baseVerseRef, string usfm);

        /// <summary>
        /// Gives the editor a chance to notify its client about state changes.
        ///<para>
        /// This exists to let the editor give the client a chance to learn things like whether the
        /// box is scrolled to the top or bottom.
        /// </para>
        /// </summary>
        event EventHandler<FocusNotifyEventArgs> FocusNotify;
    }
}
