using Utilities;

namespace Synozo
{
	public static class ProjectTypeExtensions
	{
		/// <summary>
		/// Whether projects of this type are built on a base project (named in their
		/// TranslationInfo).
		/// </summary>
		public static bool IsDerivedType(this Enum<ProjectType> type)
		{
			return type == ProjectType.StudyBible || type == ProjectType.ConsultantNotes;
		}

		/// <summary>Whether projects of this type hold notes rather than Scripture text.</summary>
		public static bool IsNoteType(this Enum<ProjectType> type)
		{
			return type == ProjectType.ConsultantNotes || type == ProjectType.GlobalConsultantNotes;
		}

		/// <summary>Whether projects of this type hold Scripture text.</summary>
		public static bool IsScripture(this Enum<ProjectType> type)
		{
			return !type.IsNoteType();
		}
	}
}
