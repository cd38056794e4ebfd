using System;

namespace Synozo.ScriptureEditor
{
    /// <summary>
    /// Event args representing a change in the available annotations
    /// </summary>
    public class AnnotationsChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Name of the text with which the annotations are associated
        /// </summary>
        public readonly string ScrTextName;

        /// <summary>
        /// Construct the event args
        /// </summary>
        /// <param name="scrTextName">Name of the text with which the annotations are associated</param>
        public AnnotationsChangedEventArgs(string scrTextName)
        {
            ScrTextName = scrTextName;
        }
    }
}
