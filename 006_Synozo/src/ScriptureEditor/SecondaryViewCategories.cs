namespace Synozo.ScriptureEditor
{
    /// <summary>
    /// Categories of the secondary views in the ScriptureEditor.
    /// </summary>
    public enum SecondaryViewCategories
    {
        /// <summary>
        /// The primary Editor window which also displays annotations.
        /// </summary>
        Normal,

        /// <summary>
        /// The secondary view that displays project notes.
        /// </summary>
        Notes,

        /// <summary>
        /// The secondary view that displays sidebars.
        /// </summary>
        Sidebars,
    }
}
