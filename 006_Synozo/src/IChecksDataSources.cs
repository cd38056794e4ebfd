using System.Collections.Generic;

namespace Synozo
{
	/// <summary>
	/// Marks a class as checking controlled vocabularies
	/// </summary>
	public interface IChecksDataSources
	{
		/// <summary>
		/// Gets the source files used for checking
		/// </summary>
		List<string> SourceNames { get; }
	}
}
