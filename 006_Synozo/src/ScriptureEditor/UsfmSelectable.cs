namespace Synozo.ScriptureEditor
{
    /// <summary>
    /// Something that supports getting and setting UsfmSelection.
    /// </summary>
    public interface UsfmSelectable
    {
        /// <summary>
        /// Gets or sets the UsfmSelection.
        /// </summary>
        UsfmSelection UsfmSelection { get; set; }
    }
}
