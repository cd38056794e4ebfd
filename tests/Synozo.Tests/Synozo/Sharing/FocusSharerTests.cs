using Microsoft.Win32;
using Synozo.Tests.Synozo.Refs;
using Xunit;

namespace Synozo.Tests.Synozo.Sharing
{
	/// <summary>
	/// The reference the main window shares with other windows and programs (FocusSharer): under Mono
	/// it is carried by the registry (Mono's file-backed one under ~/.mono/registry).
	/// </summary>
	[Collection("Projects")]
	public class FocusSharerTests : System.IDisposable
	{
		const string Key = @"Software\SantaFe\Focus\ScriptureReference";

		private readonly VersificationFolder folder = new VersificationFolder();

		public void Dispose()
		{
			folder.Dispose();
		}

		private static string Shared()
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Key))
				return key.GetValue("") as string;
		}

		[Fact]
		public void TheReferenceIsWrittenInEnglishVersificationAndReadBack()
		{
			Versification.Table.ForceReload(ScrVers.Original);
			FocusSharer.Instance.Reference = new VerseRef("MAL 3:24", ScrVers.Original);

			Assert.Equal("MAL 4:6", Shared());
			Assert.Equal("MAL 4:6", FocusSharer.Instance.Reference.ToString());
			Assert.Equal(ScrVers.English, FocusSharer.Instance.Reference.Versification);
		}

		[Fact]
		public void AReferenceBeyondTheVersificationIsNotShared()
		{
			FocusSharer.Instance.Reference = new VerseRef("MAT 2:1", ScrVers.English);
			FocusSharer.Instance.Reference = new VerseRef("MAT 29:1", ScrVers.English);

			Assert.Equal("MAT 2:1", Shared());
		}
	}
}
