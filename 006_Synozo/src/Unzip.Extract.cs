using System;
using System.Collections.Generic;
using System.IO;

namespace Synozo
{
	/// <summary>
	/// The extracting half of Unzip (the rest is in Zip.cs).
	/// </summary>
	public partial class Unzip
	{
		/// <summary>
		/// Reads the named members out of the archive into their Data. Members whose name is not
		/// in the archive keep a null Data and are left out of the returned list. The tick gets
		/// the member count first, 0 after each member, and -1 when done.
		/// </summary>
		public List<ZipMember> Extract(List<ZipMember> members, Tick1 tick)
		{
			List<ZipMember> extracted = new List<ZipMember>();
			if (tick != null)
				tick(members.Count);
			try
			{
				foreach (ZipMember member in members)
				{
					Ionic.Zip.ZipEntry entry = zip[member.FileName];
					if (entry != null && !entry.IsDirectory)
					{
						using (MemoryStream stream = new MemoryStream())
						{
							entry.Extract(stream);
							member.Data = stream.ToArray();
						}
						member.ModificationDateTime = entry.LastModified;
						member.CRC = (uint)entry.Crc;
						extracted.Add(member);
					}
					if (tick != null)
						tick(0);
				}
			}
			catch (Exception e)
			{
				throw new Exception(string.Format(problemExtractingMsg + " {0}.\n{1}", zip.Name, e.Message));
			}
			if (tick != null)
				tick(-1);
			return extracted;
		}
	}
}
