namespace Synozo
{
	/// <summary>
	/// Types of USFM tokens.
	/// </summary>
	public enum UsfmTokenType
	{
		Book = 0,
		Chapter = 1,
		Verse = 2,
		Text = 3,
		Paragraph = 4,
		Character = 5,
		Note = 6,
		End = 7,
		/// <summary>
		/// Unknown is 8, not 0; a default value reads as Book.
		/// </summary>
		Unknown = 8,
	}
}
