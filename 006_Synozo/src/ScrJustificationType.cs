namespace Synozo
{
	/// <summary>
	/// Justification of a style.
	/// </summary>
	public enum ScrJustificationType
	{
		/// <summary>
		/// Starts at 1, so a default value of 0 matches no member.
		/// </summary>
		scLeft = 1,
		scCenter = 2,
		scRight = 3,
		scBoth = 4,
	}
}
