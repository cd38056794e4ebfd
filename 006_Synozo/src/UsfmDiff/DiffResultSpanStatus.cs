namespace Synozo.UsfmDiff
{
    /// <summary>
    /// What the diff says to do with a particular chunk of source or destination text.
    /// </summary>
    public enum DiffResultSpanStatus
    {
        /// <summary>
        /// NoChange is 0, the default status.
        /// </summary>
        NoChange,
        Replace,
        DeleteSource,
        AddDestination
    }
}
