namespace Synozo.Checking
{
	/// <summary>
	/// Kinds of checks that can be run on a text.
	/// </summary>
	public enum CheckType
	{
		/// <summary>
		/// Values run consecutively from 0; add new kinds at the end.
		/// </summary>
		Character = 0,
		ChapterVerse = 1,
		Marker = 2,
		RepeatedWord = 3,
		MatchedPairs = 4,
		Quotation = 5,
		Punctuation = 6,
		Capitalization = 7,
		Spelling = 8,
		Reference = 9,
		Schema = 10,
	}
}
