using Xunit;

namespace Synozo.Tests.Synozo.Projects
{
	/// <summary>
	/// Tests that set up ScrTextCollection (static: one projects folder at a time) run one after
	/// the other, and not beside tests of other collections.
	/// </summary>
	[CollectionDefinition("Projects", DisableParallelization = true)]
	public class ProjectsCollection
	{
	}
}
