using Utilities;

namespace Synozo.ProjectComments
{
	/// <summary>
	/// The status a note gives its thread, as values of Enum&lt;NoteStatus&gt;; the strings are the
	/// ones the notes list filters on.
	/// </summary>
	public sealed class NoteStatus : EnumType
	{
		private NoteStatus()
		{
		}

		/// <summary>A note that leaves the thread's status as it was.</summary>
		public static readonly Enum<NoteStatus> Unspecified = new Enum<NoteStatus>("");

		/// <summary>Still to be dealt with.</summary>
		public static readonly Enum<NoteStatus> Todo = new Enum<NoteStatus>("todo");

		/// <summary>Dealt with, waiting for review.</summary>
		public static readonly Enum<NoteStatus> Done = new Enum<NoteStatus>("done");

		/// <summary>Resolved.</summary>
		public static readonly Enum<NoteStatus> Deleted = new Enum<NoteStatus>("deleted");
	}
}
