namespace Synozo.ProjectComments
{
	/// <summary>
	/// Values of the shared status of a note.
	/// </summary>
	public static class NoteSharedStatus
	{
		public const string NotShared = "";
		/// <summary>
		/// Statuses are lowercase strings; compare them exactly as written.
		/// </summary>
		public const string Unreviewed = "unreviewed";
		public const string Accepted = "accepted";
		public const string Declined = "declined";
	}
}
