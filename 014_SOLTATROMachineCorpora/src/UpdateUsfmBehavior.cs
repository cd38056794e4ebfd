/*
 * Declares a three-value enumeration that is visible only inside its own assembly.
 */
namespace SOLTATRO.Machine.Corpora
{
	internal enum UpdateUsfmBehavior
	{
		PreferExisting,
		PreferNew,
		StripExisting
	}
}
