namespace Synozo
{
	/// <summary>
	/// Kind of a style.
	/// </summary>
	public enum ScrStyleType
	{
		/// <summary>
		/// scUnknownStyle is 0, so an uninitialized value reads as unknown.
		/// </summary>
		scUnknownStyle = 0,
		scCharacterStyle = 1,
		scNoteStyle = 2,
		scParagraphStyle = 3,
		scEndStyle = 4,
	}
}
