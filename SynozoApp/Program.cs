using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using HelpSystem;
using NetLoc;

namespace Synozo
{
	/// <summary>
	/// The program's start: sets up the UI thread and opens the main window on the projects
	/// folder given as the first argument (default: "SynozoProjects" in the user's home folder).
	/// </summary>
	public static class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			Start(args);
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new MainForm());
		}

		/// <summary>
		/// What the start does before the main window opens: the projects folder (made when missing,
		/// with the shipped data files copied in) becomes the settings directory, and the interface
		/// takes the language of the user's interface culture.
		/// </summary>
		public static void Start(string[] args)
		{
			string projectsFolder = args.Length > 0 ? args[0] :
				Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "SynozoProjects");
			Directory.CreateDirectory(projectsFolder);
			CopyMissingDataFiles(projectsFolder);
			ScrTextCollection.Initialize(projectsFolder);
			Localizer.Default.LanguageId = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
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
