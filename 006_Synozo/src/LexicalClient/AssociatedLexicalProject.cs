using System;
using Utilities;

namespace Synozo.LexicalClient
{
	/// <summary>
	/// This is a value class that identify a lexical application and then identifies
	/// a linked project in that application. This class does no validation of the
	/// application Id or the Project Id. It's used only to value pass from
	/// SynozoText to ScrText as a single string or back.
	/// </summary>
	public sealed class AssociatedLexicalProject
	{
		public readonly LexicalAppType ApplicationType;
		public readonly string ProjectId;

		#region Constructors

		public AssociatedLexicalProject(string associatedProjectString)
		{
			// Splits at the first colon only, so "FieldWorks:a:b" gives ProjectId "a:b". Null or a
			// string with no colon gives Invalid and an empty id.
			string[] parts = associatedProjectString == null ? new string[0] :
				associatedProjectString.Split(new[] { ':' }, 2);
			if (parts.Length == 2)
			{
				ApplicationType = EnumUtils.ParseString<LexicalAppType>(parts[0]);
				ProjectId = parts[1];
			}
			else
			{
				ApplicationType = LexicalAppType.Invalid;
				ProjectId = string.Empty;
			}
		}

		public AssociatedLexicalProject(LexicalAppType applicationType, string projectId)
		{
			ApplicationType = applicationType;
			ProjectId = projectId;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Both a real application type and a non-empty id are required.
		/// </summary>
		public bool IsValid { get { return ApplicationType != LexicalAppType.Invalid && !string.IsNullOrEmpty(ProjectId); } }

		#endregion

		#region ToString()

		public override string ToString()
		{
			if (!IsValid)
				return string.Empty;
			// A valid value round-trips through the string constructor; an invalid one becomes an
			// empty string, which parses back as Invalid.
			return ApplicationType + ":" + ProjectId;
		}

		#endregion
	}
}
