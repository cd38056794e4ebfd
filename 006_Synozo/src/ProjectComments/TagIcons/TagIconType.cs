namespace Synozo.ProjectComments.TagIcons
{
	/// <summary>
	/// Display variants of a tag icon.
	/// </summary>
	public enum TagIconType
	{
		/// <summary>
		/// Color is 0, the default variant.
		/// </summary>
		Color = 0,
		Grayed = 1,
		Resolved = 2,
	}
}
