namespace Synozo.DerivedTranslation
{
	/// <summary>
	/// Status of a derived translation.
	/// </summary>
	public enum TranslationStatus
	{
		/// <summary>
		/// Unfinished is 0, so a default status reads as Unfinished.
		/// </summary>
		Unfinished = 0,
		Outdated = 1,
		Finished = 2,
		MissingBaseVerse = 3,
		MissingBaseText = 4,
		MismatchedVerses = 5,
		NotPresent = 6,
	}
}
