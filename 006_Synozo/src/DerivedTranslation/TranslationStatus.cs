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

namespace Synozo.DerivedTranslation
{
	public static class TranslationStatusExtensions
	{
		/// <summary>
		/// Whether a verse with this status still needs its translation checked: never marked
		/// finished (Unfinished, or MismatchedVerses, which can be marked against an inexact base
		/// reference) or marked before its base text changed (Outdated). Finished verses and those
		/// that can't be marked (no base verse or base text, nothing present) don't.
		/// </summary>
		public static bool IsUnfinished(this TranslationStatus status)
		{
			return status == TranslationStatus.Unfinished || status == TranslationStatus.Outdated ||
				status == TranslationStatus.MismatchedVerses;
		}
	}
}
