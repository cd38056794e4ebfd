using System;

namespace Synozo
{
	/// <summary>
	/// No project of the given name is in the projects folder.
	/// </summary>
	public class ProjectNotFoundException : Exception
	{
		public ProjectNotFoundException(string projectName)
			: base("Project not found: " + projectName)
		{
			ProjectName = projectName;
		}

		public string ProjectName { get; private set; }
	}
}
