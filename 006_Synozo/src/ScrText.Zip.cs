using System;
using System.IO;
using System.Linq;
using Ionic.Zip;

namespace Synozo
{
	/// <summary>
	/// Reading the books of a zipped text (its "&lt;Name&gt;.zip" archive in the project folder).
	/// </summary>
	public partial class ScrText
	{
		/// <summary>
		/// The bytes of the archive entry at that path (any case, "\" or "/" between folders), or
		/// no bytes when the archive has no such entry. The archive must be open
		/// (EnsureZipFileLoaded).
		/// </summary>
		private byte[] ExtractFileFromZip(string path)
		{
			string wanted = path.Replace('\\', '/');
			ZipEntry entry = zipFile.Entries.FirstOrDefault(
				e => string.Equals(e.FileName.Replace('\\', '/'), wanted, StringComparison.OrdinalIgnoreCase));
			if (entry == null)
				return new byte[0];

			using (MemoryStream stream = new MemoryStream())
			{
				entry.Extract(stream);
				return stream.ToArray();
			}
		}
	}
}
