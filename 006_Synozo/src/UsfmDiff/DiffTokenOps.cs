namespace Synozo.UsfmDiff
{
    /// <summary>
    /// Describes what a diff result wants to do with the source and destination token streams.
    /// </summary>
    public enum DiffTokenOps
    {
        /// <summary>
        /// None is 0, the default operation.
        /// </summary>
        None,
        Add,
        Remove
    }
}
