/*
 * Event arguments that hold one object, fixed at construction in a readonly field.
 */
using System;

namespace Synozo.FormattedEditor
{
    public class SourceChangedEventArgs : EventArgs
    {
        public readonly object Source;

        public SourceChangedEventArgs(object source)
        {
            Source = source;
        }
    }
}
