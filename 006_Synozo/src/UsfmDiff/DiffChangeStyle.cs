namespace Synozo.UsfmDiff
{
    /// <summary>
    /// Formatting options for diffs.
    /// <para>
    /// Client classes use these options to decide what modifications to make
    /// to their usfm when using a <see cref="DiffAdjuster"/>.
    /// </para>
    /// </summary>
    public enum DiffChangeStyle
    {
        /// <summary>
        /// Marks changes by color; the other two use underline with strike-through or superscript.
        /// </summary>
        OneColorBackground,
        UnderlineStrikeThrough,
        Underlinesuperscript
    }
}
