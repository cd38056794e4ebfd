using System.Drawing;
using System.Windows.Forms;
using Synozo.ProjectComments;
using Synozo.ProjectComments.TagIcons;

namespace Synozo.ScriptureEditor
{
    /// <summary>
    /// Interface for an annotation.
    /// </summary>
    public interface Annotation {

        /// <summary>
        /// Gets this annotation's scripture selection, the section of scripture that it is anchored to.
        /// </summary>
        ScriptureSelection ScriptureSelection { get; }

        /// <summary>
        /// Gets or sets this annotation's recalculated scripture selection, the section of scripture that 
        /// it is to be anchored to after scripture selections are recalculated, or null if it should not 
        /// be displayed after recalculation.
        /// </summary>
        ScriptureSelection RecalculatedScriptureSelection { get; set; }

        /// <summary>
        /// Gets the style that is visible around this annotation's scripture selection.
        /// </summary>
        string Style { get; }

        /// <summary>
        /// Gets the type of this annotation.
        /// </summary>
        Utilities.Enum<NoteType> Type { get; }

        /// <summary>
        /// Gets the icon identifying this annotation.
        /// </summary>
        string Icon { get; }

        /// <summary>
        /// Gets this annotation's read status.
        /// </summary>
        TagReadStatus ReadStatus { get; }

        /// <summary>
        /// Gets the text that is displayed when the mouse hovers over this annotation.
        /// </summary>
        string HoverText { get; }

        /// <summary>
        /// Handles a click on this annotation.
        /// </summary>
        /// <param name="button">The mouse button that was clicked.</param>
        /// <param name="onIcon">Whether the click was on the icon instead of the text.</param>
        /// <param name="control">The <see cref="Control"/> where the click happened.</param>
        /// <param name="point">The <see cref="Point"/> where the click happened.</param>
        /// <returns>Whether the click should be considered to be handled (and thus not passed 
        /// down to the control).</returns>
        bool Click(int button, bool onIcon, Control control, Point point);
    }
}
