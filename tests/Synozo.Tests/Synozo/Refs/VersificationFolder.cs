using System;
using System.IO;

namespace Synozo.Tests.Synozo.Refs
{
	/// <summary>
	/// A fresh temporary projects folder made the settings directory, with the shipped eng.vrs
	/// copied in by the program's start and more .vrs files written by the tests.
	/// </summary>
	public sealed class VersificationFolder : IDisposable
	{
		public readonly string Path;

		public VersificationFolder()
		{
			Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "synozo-vrs-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path);
			Program.CopyMissingDataFiles(Path);
			ScrTextCollection.Initialize(Path);
			Versification.Table.ForceReload(ScrVers.English);
		}

		/// <summary>Writes a .vrs file and (re)reads the versification it belongs to.</summary>
		public void Write(string fileName, ScrVers versification, params string[] lines)
		{
			File.WriteAllLines(System.IO.Path.Combine(Path, fileName), lines);
			Versification.Table.ForceReload(versification);
		}

		public void Dispose()
		{
			ScrTextCollection.Initialize(null);
			try
			{
				Directory.Delete(Path, true);
			}
			catch (IOException)
			{
				// a file still open; the temporary folder is left behind
			}
		}
	}
}
