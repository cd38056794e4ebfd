namespace Synozo.ProjectComments
{
	/// <summary>
	/// Scope of the comments shown in a list.
	/// </summary>
	public enum CommentListScope
	{
		/// <summary>
		/// All is 0; later values narrow from book to chapter to verse.
		/// </summary>
		All = 0,
		Book = 1,
		Chapter = 2,
		Verse = 3,
	}
}
