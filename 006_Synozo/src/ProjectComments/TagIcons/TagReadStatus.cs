namespace Synozo.ProjectComments.TagIcons
{
	/// <summary>
	/// Read status of a tag.
	/// </summary>
	public enum TagReadStatus
	{
		/// <summary>
		/// Read is 0, so a default value reads as Read, not Unread.
		/// </summary>
		Read = 0,
		Unread = 1,
	}
}
