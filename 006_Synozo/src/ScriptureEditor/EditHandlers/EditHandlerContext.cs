using System.Linq;

namespace Synozo.ScriptureEditor.EditHandlers
{
    /// <summary>
    /// This interface provides passthrough to a few methods to work with data in the edit class;
    /// it allows us to avoid excessive passing of lots of parameters.
    /// </summary>
    public interface EditHandlerContext
    {
        /// <summary>
        /// Gets the stylesheet.
        /// </summary>
        ScrStylesheet ScrStylesheet { get; }

        /// <summary>
        /// Gets the scr text.
        /// </summary>
        ScrText ScriptureText { get; }

        /// <summary>
        /// Gets or sets the usfm.
        /// </summary>
        string Usfm { get; set; }

        /// <summary>
        /// Gets the base ref.
        /// </summary>
        VerseRef BaseReference { get; }

        /// <summary>
        /// Gets the ref.
        /// </summary>
        VerseRef Reference { get; }

        /// <summary>
        /// Asks the editor to scroll to the specified scriptureSelection. Does not function
        /// reliably unless called from a non read only edit handler.
        /// </summary>
        /// <param name="scriptureSelection"></param>
        void GotoScriptureSelection(ScriptureSelection scriptureSelection);

        /// <summary>
        /// Requests to reformat the Scripture Editor immediately.
        /// </summary>
        void ReformatNow();

        /// <summary>
        /// Style tags in effect at the current selection: its note style, its paragraph style, the
        /// character styles and the tags before it. The selection itself is reached through
        /// UsfmSelectable.
        /// </summary>
        SelectionStyleTags SelectionStyleTags { get; }

        /// <summary>
        /// Gets a reference to the usfmSelectable editor.
        /// </summary>
        UsfmSelectable UsfmSelectable { get; }
    }
}
