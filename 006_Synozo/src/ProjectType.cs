using Utilities;

namespace Synozo
{
	/// <summary>
	/// The kinds of project, as values of Enum&lt;ProjectType&gt; (stored by name in the
	/// TranslationInfo setting).
	/// </summary>
	public sealed class ProjectType : EnumType
	{
		private ProjectType()
		{
		}

		/// <summary>An ordinary translation.</summary>
		public static readonly Enum<ProjectType> Standard = new Enum<ProjectType>("Standard");

		/// <summary>A read-only text supplied as a resource.</summary>
		public static readonly Enum<ProjectType> Resource = new Enum<ProjectType>("Resource");

		/// <summary>Notes of a consultant on one base project.</summary>
		public static readonly Enum<ProjectType> ConsultantNotes = new Enum<ProjectType>("ConsultantNotes");

		/// <summary>Notes of a consultant shared across projects.</summary>
		public static readonly Enum<ProjectType> GlobalConsultantNotes = new Enum<ProjectType>("GlobalConsultantNotes");

		/// <summary>A study Bible built on a base project.</summary>
		public static readonly Enum<ProjectType> StudyBible = new Enum<ProjectType>("StudyBible");
	}
}
