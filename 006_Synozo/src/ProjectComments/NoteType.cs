using Utilities;

namespace Synozo.ProjectComments
{
	/// <summary>
	/// The kinds of note, as values of Enum&lt;NoteType&gt; (stored as the note's type attribute).
	/// </summary>
	public sealed class NoteType : EnumType
	{
		private NoteType()
		{
		}

		/// <summary>An ordinary note.</summary>
		public static readonly Enum<NoteType> Unspecified = new Enum<NoteType>("");

		/// <summary>A note recording a conflict found when merging changes.</summary>
		public static readonly Enum<NoteType> Conflict = new Enum<NoteType>("conflict");
	}
}
