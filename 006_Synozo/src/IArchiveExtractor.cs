using System.Collections.Generic;

namespace Synozo
{
	/// <summary>
	/// Lists and extracts the members of an archive.
	/// </summary>
	public interface IArchiveExtractor
	{
		List<IArchiveMember> ListAll(Tick1 tick);

		List<IArchiveMember> Extract(List<IArchiveMember> members, Tick1 tick);

		void Extract(IArchiveMember archiveMember);

		string Comment { get; }

		string Name { get; }

		/// <summary>
		/// The interface does not extend IDisposable, so a using block will not call this.
		/// </summary>
		void MyDispose();
	}
}
