using System;
using System.IO;
using System.Windows.Forms;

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
			string projectsFolder = args.Length > 0 ? args[0] :
				Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "SynozoProjects");
			Directory.CreateDirectory(projectsFolder);
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new MainForm(projectsFolder));
		}
	}
}
