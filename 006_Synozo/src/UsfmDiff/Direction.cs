namespace Synozo.UsfmDiff
{
    /// <summary>
    /// Indicates a direction of search.
    /// </summary>
    internal enum Direction
    {
        /// <summary>
        /// Forward is 0, the default direction.
        /// </summary>
        Forward,
        Backward
    }

}
