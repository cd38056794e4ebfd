namespace Synozo.ProjectComments.TagIcons
{
	/// <summary>
	/// Types of icon sets.
	/// </summary>
	public enum IconSetType
	{
		/// <summary>
		/// Project is 0, the default set type.
		/// </summary>
		Project = 0,
		Consultant = 1,
		Global = 2,
	}
}
