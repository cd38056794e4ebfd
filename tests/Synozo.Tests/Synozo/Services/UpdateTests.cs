/*
 * Serves an update list and the update files from a local web server, then runs Help > Check for
 * Updates on the main window. The test checks that only updates which apply to the installed
 * products are offered and downloaded. It then turns internet access off in the same run and
 * checks that a second check fails. UpdateInfo, BITSUpdater and InternetDisabler are set up before
 * the MainForm is built. The message pump is kept running until the background download asks for a
 * restart. Dispose clears the internet-disabling path and then removes the server, the temp folder
 * and the projects folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Synozo.Tests.Synozo.Import;
using Synozo.Tests.Synozo.Projects;
using WebServer;
using Xunit;

namespace Synozo.Tests.Synozo.Services
{
	/// <summary>
	/// Help > Check for Updates... against an update list served on this machine.
	/// </summary>
	[Collection("Projects")]
	public class UpdateTests : IDisposable
	{
		private readonly ProjectsFolder projects = new ProjectsFolder();
		private readonly string folder = Path.Combine(Path.GetTempPath(), "synozo-updates-" + Guid.NewGuid().ToString("N"));
		private readonly LoopbackWebServer server;

		public UpdateTests()
		{
			server = new LoopbackWebServer(folder, 0);
		}

		public void Dispose()
		{
			// Passing null undoes the setup this test made, before the server and the folders are
			// removed.
			InternetDisabler.Setup(null);
			server.Dispose();
			Directory.Delete(folder, true);
			projects.Dispose();
		}

		/// <summary>
		/// Writes the update file into the served folder and returns one Update entry whose
		/// UpdateFile URL points at that file on the server.
		/// </summary>
		private string Update(string product, string version, string priority, string limits, string description, string file)
		{
			File.WriteAllText(Path.Combine(folder, file), "content of " + file);
			// Values are inserted into the XML as they are, without escaping, so the test values
			// must not hold quotes or angle brackets.
			return "<Update Product=\"" + product + "\" Version=\"" + version + "\" Priority=\"" + priority + "\">" + limits +
				"<Description>" + description + "</Description><UpdateFile FileName=\"" + file + "\">" + server.Address + file + "</UpdateFile></Update>";
		}

		[Fact]
		public void CheckForUpdatesShowsTheUpdatesThatApplyAndDownloadsThemThenFailsWithInternetAccessOff()
		{
			File.WriteAllText(Path.Combine(folder, "updates.xml"), "<UpdateInfo>" +
				Update("Synozo", "7.1", "Normal", "", "this version", "s71.msp") +
				Update("Synozo", "7.3", "Optional", "", "an optional update", "s73.msp") +
				Update("Synozo", "7.5", "Normal", "<AppliesToMax>7.0</AppliesToMax>", "for 7.0 and older", "s75.msp") +
				Update("Synozo", "7.2", "Normal", "<AppliesToMin>7.0</AppliesToMin>", "Synozo 7.2", "s72.msp") +
				Update("Other", "9", "Critical", "", "Other 9", "o9.msp") +
				"</UpdateInfo>");
			// The installed products are the main one at 7.1 and Other at 8.0. Traced through the
			// list: 7.1 is not newer, 7.3 is optional, 7.5 applies only up to 7.0, 7.2 applies
			// from 7.0, and Other 9 is newer than 8.0. So only s72.msp and o9.msp are offered.
			UpdateInfo.Setup("Synozo", server.Address + "updates.xml", new UpdateInfo.Product("Synozo", "7.1"), new UpdateInfo.Product("Other", "8.0"));
			string downloads = Path.Combine(folder, "downloads");
			BITSUpdater.Setup("test updates", downloads);
			projects.Initialize();
			InternetDisabler.Setup(Path.Combine(projects.Path, "DisableInternet.txt"));
			string shown = null;
			bool restartAsked = false;
			using (MainForm form = new MainForm())
			{
				form.Show();
				ToolStripMenuItem help = (ToolStripMenuItem)form.MainMenuStrip.Items["helpMenu"];
				var captions = MessageBoxes.CloseWhile(() =>
				{
					help.DropDownItems["checkForUpdatesMenuItem"].PerformClick();
					// The download goes on in the background; its end asks for a restart.
					DateTime end = DateTime.Now.AddSeconds(30);
					// Pumps messages for at most 30 seconds, until the restart dialog has been
					// seen or the time runs out.
					while (!restartAsked && DateTime.Now < end)
					{
						Application.DoEvents();
						Thread.Sleep(20);
					}
				}, dialog =>
				{
					if (dialog is UpdaterForm)
						shown = dialog.Controls.Find("uiDesc", true)[0].Text;
					// The or-assignment keeps the flag true once the restart dialog has been seen.
					restartAsked |= dialog.Text == "Software Updates";
					return true;
				});

				// The first dialog offers the updates and the second asks for the restart after
				// the download.
				Assert.Equal(new[] { "Update Available", "Software Updates" }, captions);

				// Turned off in the same run, the check fails rather than answer from the list it holds.
				((ToolStripMenuItem)form.MainMenuStrip.Items["toolsMenu"]).DropDownItems["disableInternetMenuItem"].PerformClick();
				string message = null;
				captions = MessageBoxes.CloseWhile(() => help.DropDownItems["checkForUpdatesMenuItem"].PerformClick(), dialog =>
				{
					message = MessageBoxes.Text(dialog);
					return true;
				});
				Assert.Equal(new[] { "Software Updates" }, captions);
				// The list fetched earlier in the run is not reused, so with internet access off
				// the check reports that the server cannot be reached.
				Assert.Equal("Synozo could not reach the update server.", message);
			}
			Assert.Equal("Synozo 7.2\r\n\r\nOther 9\r\n\r\n", shown);
			Assert.True(BITSUpdater.HasDownloadedUpdates());
			// The downloads folder holds the fetched list and the two offered files; with ordinal
			// sorting, uppercase 'U' comes before lowercase 'o'.
			Assert.Equal(new[] { "UpdateInfo.xml", "o9.msp", "s72.msp" }, Directory.GetFiles(downloads).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
			Assert.Equal("content of s72.msp", File.ReadAllText(Path.Combine(downloads, "s72.msp")));
			Assert.Equal("content of o9.msp", File.ReadAllText(Path.Combine(downloads, "o9.msp")));
		}
	}
}
