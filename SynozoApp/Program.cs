using System;
using System.Configuration;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using HelpSystem;
using NetLoc;
using Synozo.SafeMode;

namespace Synozo
{
	/// <summary>
	/// The program's start: sets up the UI thread and opens the main window on the projects
	/// folder given as the first argument (default: "SynozoProjects" in the user's home folder),
	/// with the splash screen shown until it opens, errors reported, the Internet switch, updates
	/// (addresses from the settings ProblemReportUrl and UpdateUrl, see README) and the user's
	/// simplified menus.
	/// </summary>
	public static class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			Start(args);
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			ShowSplashScreen();
			ErrorReporter.SetupExceptionHandlers();
			UpdateInfo.Setup(Application.ProductName, ConfigurationManager.AppSettings["UpdateUrl"],
				new UpdateInfo.Product(Application.ProductName, Application.ProductVersion));
			BITSUpdater.Setup(Application.ProductName + " updates", Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Synozo73", "Updates"));
			if (BITSUpdater.HasDownloadedUpdates())
				BITSUpdater.ApplyDownloadedUpdates(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PtwUpdate.exe"));
			SafeModeManager.Default = SafeModeManager.Get(SynozoUser.UserName);
			SafeModeEditAdapter.Initialize(Localizer.Default);
			MainForm mainForm = new MainForm();
			mainForm.Shown += (s, e) => SplashScreen.CloseSplashScreen();
			Application.Run(mainForm);
		}

		/// <summary>
		/// The splash screen (a blank placeholder picture with the version and the registered
		/// user's name painted on it), until the main window shows.
		/// </summary>
		private static void ShowSplashScreen()
		{
			using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Synozo.Splash.png"))
			using (Bitmap image = new Bitmap(stream))
			{
				SplashScreen.AddVersionAndUsername(image, Localizer.Str("Version") + " " + Application.ProductVersion,
					SynozoUser.UserName, SystemInformation.HighContrast);
				SplashScreen.ShowSplashScreen(image, false, SystemInformation.HighContrast);
			}
		}

		/// <summary>
		/// What the start does before the main window opens: the projects folder (made when missing,
		/// with the shipped data files copied in) becomes the settings directory, the interface
		/// takes the language of the user's interface culture, and the Internet switch, the help and
		/// the usage tracking are set up on files of the projects folder.
		/// </summary>
		public static void Start(string[] args)
		{
			string projectsFolder = args.Length > 0 ? args[0] :
				Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "SynozoProjects");
			Directory.CreateDirectory(projectsFolder);
			CopyMissingDataFiles(projectsFolder);
			ScrTextCollection.Initialize(projectsFolder);
			// with no locale the culture is the invariant one, whose texts are English
			CultureInfo culture = CultureInfo.CurrentUICulture;
			Localizer.Default.LanguageId = culture.Equals(CultureInfo.InvariantCulture) ? Localizer.EnglishId : culture.TwoLetterISOLanguageName;
			InternetDisabler.Setup(Path.Combine(projectsFolder, "DisableInternet.txt"));
			HelpManager.Default = new HelpManager("Synozo", Path.Combine(projectsFolder, "SynozoHelp.xml"), InternetDisabler.Active)
			{
				Language = Localizer.Default.LanguageId, User = SynozoUser.UserName
			};
			UsageTracker.Default = new UsageTracker("Synozo", Localizer.Default, HelpManager.Default, Path.Combine(projectsFolder, "UsageData.xml"));
		}

		/// <summary>
		/// The data files the parts ship beside the program and read from the projects folder
		/// (the English and Original versifications, the stylesheet, the English language settings and
		/// the study Bible stylesheet).
		/// </summary>
		private static readonly string[] projectsFolderDataFiles = { "eng.vrs", "org.vrs", "usfm.sty", "English.lds", "usfm_sb.sty" };

		/// <summary>
		/// Copies each shipped data file into the projects folder when it is missing there, as an
		/// installer would; a file already there (maybe changed by the user) is left alone.
		/// </summary>
		public static void CopyMissingDataFiles(string projectsFolder)
		{
			string programFolder = AppDomain.CurrentDomain.BaseDirectory;
			foreach (string name in projectsFolderDataFiles)
			{
				string source = Path.Combine(programFolder, name);
				string target = Path.Combine(projectsFolder, name);
				if (File.Exists(source) && !File.Exists(target))
					File.Copy(source, target);
			}
		}
	}
}
