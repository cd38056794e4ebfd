/*
 * Runs Program.Start against an empty projects folder and checks which interface language it
 * chooses from the thread's UI culture. The culture, the translation file and Localizer.Default
 * are shared by the whole process, so each test saves the culture and restores it in finally. The
 * French test also deletes its file and sets the localizer back to English, so later tests start
 * in English.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using NetLoc;
using Xunit;

namespace Synozo.Tests.Synozo.Projects
{
	/// <summary>
	/// What the program's start sets up before the main window opens.
	/// </summary>
	[Collection("Projects")]
	public class StartTests
	{
		[Fact]
		public void StartWithAFrenchInterfaceShowsTheTranslatedMenus()
		{
			string translations = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Localization.fr.txt");
			CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
			using (ProjectsFolder folder = new ProjectsFolder())
			{
				try
				{
					// One translation line, key and text separated by a tab, written beside the
					// test binaries.
					File.WriteAllLines(translations, new[] { "MainForm.fileMenu.Text\t&Fichier" });
					Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR");

					Program.Start(new[] { folder.Path });

					// The form is built after Start, so its File menu already shows the French
					// text.
					using (MainForm main = new MainForm())
						Assert.Equal("&Fichier", main.MainMenuStrip.Items["fileMenu"].Text);
				}
				finally
				{
					Thread.CurrentThread.CurrentUICulture = culture;
					File.Delete(translations);
					Localizer.Default.LanguageId = Localizer.EnglishId;
				}
			}
		}

		[Fact]
		public void StartWithNoLocaleTakesEnglish()
		{
			CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
			using (ProjectsFolder folder = new ProjectsFolder())
			{
				try
				{
					// The invariant culture names no language, so Start falls back to English for
					// both the localizer and the help.
					Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;

					Program.Start(new[] { folder.Path });

					Assert.Equal("en", Localizer.Default.LanguageId);
					Assert.Equal("en", global::HelpSystem.HelpManager.Default.Language);
				}
				finally
				{
					Thread.CurrentThread.CurrentUICulture = culture;
				}
			}
		}
	}
}
