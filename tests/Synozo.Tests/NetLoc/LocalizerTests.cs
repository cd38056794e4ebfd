/*
 * Checks the shared default localizer against a French file. The file is written beside the test
 * binaries before each test, with a key and its text on each line split by a tab. Afterwards it is
 * deleted and the language is set back to English for the tests that follow.
 */
using System;
using System.IO;
using System.Windows.Forms;
using NetLoc;
using Xunit;

namespace Synozo.Tests.NetLoc
{
	[Collection("UI")]
	public class LocalizerTests : IDisposable
	{
		private readonly string frenchFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Localization.fr.txt");

		public LocalizerTests()
		{
			File.WriteAllLines(frenchFile, new[] { "MainForm.Text\tSynozo (fr)", "MainForm.fileMenu.Text\t&Fichier", "Hello\tBonjour" });
		}

		public void Dispose()
		{
			Localizer.Default.LanguageId = "en";
			File.Delete(frenchFile);
		}

		[Fact]
		public void TextWithoutTranslationIsItsEnglishText()
		{
			Localizer.Default.LanguageId = "fr";
			Assert.Equal("Bonjour", Localizer.Str("Hello"));
			// A key the file lacks returns the key itself.
			Assert.Equal("Goodbye", Localizer.Str("Goodbye"));
		}

		[Fact]
		public void LanguageChangeReappliesTheMainWindowsTexts()
		{
			using (MainForm form = new MainForm())
			{
				Localizer.Default.LanguageId = "fr";
				Assert.Equal("Synozo (fr)", form.Text);
				Assert.Equal("&Fichier", form.MainMenuStrip.Items[0].Text);
				Localizer.Default.LanguageId = "en";
				Assert.Equal("Synozo", form.Text);
				Assert.Equal("&File", form.MainMenuStrip.Items[0].Text);
			}
		}

		[Fact]
		public void DisposedControlsUpdaterIsDropped()
		{
			Label label = new Label { Name = "label", Text = "Hello" };
			int calls = 0;
			Localizer.Default.RegisterLocUpdater(new ActionLocUpdater(label, (obj, loc) => calls++));
			// Registering calls nothing; only a language change does, and none comes after the
			// label is disposed.
			Assert.Equal(0, calls);
			Localizer.Default.LanguageId = "fr";
			Assert.Equal(1, calls);
			label.Dispose();
			Localizer.Default.LanguageId = "en";
			Assert.Equal(1, calls);
			// An updater on a disposed control reports false.
			Assert.False(new PropertyLocUpdater("label.Text", label, Localizer.ControlTextProp).Update(Localizer.Default));
		}
	}
}
