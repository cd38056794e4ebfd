namespace Synozo.UsfmDiff
{
    /// <summary>
    /// Tri-state for diff operations.
    /// </summary>
    internal enum DiffStatus
    {
        /// <summary>
        /// Matched is positive and the other states negative, so a default of 0 matches no member.
        /// </summary>
        Matched = 1,
        NoMatch = -1,
        Unknown = -2
    }
}
