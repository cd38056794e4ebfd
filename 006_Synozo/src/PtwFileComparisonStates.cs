namespace Synozo
{
	/// <summary>
	/// Results of comparing a source file with a destination file.
	/// </summary>
	public enum PtwFileComparisonStates
	{
		/// <summary>
		/// Values are explicit, so reordering members does not change them.
		/// </summary>
		FilesAreSame = 0,
		SourceIsNewer = 1,
		SourceIsOlder = 2,
		DestDoesNotExist = 3,
		FilesAreSameVersion = 4,
		SourceIsHigherVersion = 5,
		DestIsHigherVersion = 6,
		Undetermined = 7,
	}
}
