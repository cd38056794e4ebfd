namespace Synozo.LexicalClient
{
	/// <summary>
	/// Types of lexemes.
	/// </summary>
	public enum LexemeType
	{
		/// <summary>
		/// Phrase is 0, the default; Word here is 1, unlike EntryType.Word.
		/// </summary>
		Phrase = 0,
		Word = 1,
		Lemma = 2,
		Stem = 3,
		Prefix = 4,
		Suffix = 5,
	}
}
