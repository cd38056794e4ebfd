namespace Synozo
{
	/// <summary>
	/// Type of a text token.
	/// </summary>
	public enum TextType
	{
		/// <summary>
		/// Verse is 0, so a default TextType value reads as Verse.
		/// </summary>
		Verse = 0,
		Note = 1,
		PictureCaption = 2,
		ChapterNumber = 3,
		VerseNumber = 4,
		Other = 5,
	}
}
