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
				global::Utilities.Properties.Settings.Default.Reload();
				WindowState read = Memento.Get<WindowState>(typeof(MementoTests), "grid");
				Assert.Equal(640, read.Width);
				Assert.Equal(@"C:\Projects", read.Folder);
				Assert.Null(Memento.Get<WindowState>(typeof(MementoTests), "other").Folder);
			}
			finally
			{
				Memento.Set<WindowState>(typeof(MementoTests), "grid", null);
			}
		}
	}
}
