/*
 * Checks that Memento stores an object's state under a type and a name in the settings. It also
 * checks that a plain XML file Memento wrote can be read by its GZip reader.
 */
using System.IO;
using Utilities;
using Xunit;

namespace Synozo.Tests.Utilities
{
	public class MementoTests
	{
		public class WindowState
		{
			public int Width;
			public string Folder;
		}

		[Fact]
		public void StateSetIsReadBackAfterTheSettingsAreReloaded()
		{
			Memento.Set(typeof(MementoTests), "grid", new WindowState { Width = 640, Folder = @"C:\Projects" });
			try
			{
				// Reload reads the settings back from storage, so the Get below does not just
				// return what is in memory.
				global::Utilities.Properties.Settings.Default.Reload();
				WindowState read = Memento.Get<WindowState>(typeof(MementoTests), "grid");
				Assert.Equal(640, read.Width);
				Assert.Equal(@"C:\Projects", read.Folder);
				// An unknown name yields a new default object rather than null.
				Assert.Null(Memento.Get<WindowState>(typeof(MementoTests), "other").Folder);
			}
			finally
			{
				// Stores null under the same name afterwards, even when an assertion has failed.
				Memento.Set<WindowState>(typeof(MementoTests), "grid", null);
			}
		}

		[Fact]
		public void PlainXmlFileIsReadByTheGZipReader()
		{
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			try
			{
				string path = Path.Combine(folder, "state.xml");
				Memento.SetXml(new WindowState { Width = 800, Folder = "notes" }, path);

				WindowState read = Memento.GetGZipXml<WindowState>(path);

				Assert.Equal(800, read.Width);
				Assert.Equal("notes", read.Folder);
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}
	}
}
