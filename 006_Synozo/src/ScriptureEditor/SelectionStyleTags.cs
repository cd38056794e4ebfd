using System.Collections.Generic;

namespace Synozo.ScriptureEditor
{

    /// <summary>
    /// Interface for selection style tags.
    /// </summary>
    public interface SelectionStyleTags {

        /// <summary>
        /// Gets the note style tag.
        /// </summary>
        ScrTag NoteStyle { get; }

        /// <summary>
        /// Gets an enumeration of the character style tags.
        /// </summary>
        IEnumerable<ScrTag> CharacterStyles { get; }

        /// <summary>
        /// Gets the paragraph style tag.
        /// </summary>
        ScrTag ParagraphStyle { get; }

        /// <summary>
        /// Gets an enumeration of the previous tags.
        /// </summary>
        IEnumerable<ScrTag> PreviousTags { get; }
    }
}
