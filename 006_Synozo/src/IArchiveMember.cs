using System;

namespace Synozo
{
	/// <summary>
	/// A member of an archive.
	/// </summary>
	public interface IArchiveMember
	{
		string FileName { get; }

		DateTime ModificationDateTime { get; }

		uint CRC { get; }

		/// <summary>
		/// Null whenever IsDataPresent is false.
		/// </summary>
		byte[] Data { get; }

		bool IsDataPresent { get; }

		string ToString();
	}
}
