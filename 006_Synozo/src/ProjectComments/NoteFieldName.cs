namespace Synozo.ProjectComments
{
	/// <summary>
	/// Names of note fields.
	/// </summary>
	public static class NoteFieldName
	{
		/// <summary>
		/// Field names are lowercase strings; compare them exactly as written.
		/// </summary>
		public const string Shared = "shared";
		public const string AssignedUser = "assigned";
		public const string ReplyToUser = "replyto";
	}
}
