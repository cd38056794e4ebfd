/*
 * Clicks Tools > Disable Internet Access on a MainForm. The switch is kept as a marker file, and
 * RESTClient enforces it when a client is made. A LoopbackWebServer started on port 0 serves the
 * folder's "served" directory to show that this machine's addresses still work while the switch is
 * on. Dispose passes null to InternetDisabler.Setup before stopping the server and the folder, so
 * the marker path set here does not stay set for later tests.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Synozo.Tests.Synozo.Projects;
using WebServer;
using Xunit;

namespace Synozo.Tests.Synozo.Services
{
	/// <summary>
	/// Tools > Disable Internet Access: outside addresses are refused, this machine's are not.
	/// </summary>
	[Collection("Projects")]
	public class InternetSwitchTests : IDisposable
	{
		private readonly ProjectsFolder folder = new ProjectsFolder();
		private readonly LoopbackWebServer server;

		public InternetSwitchTests()
		{
			server = new LoopbackWebServer(Path.Combine(folder.Path, "served"), 0);
		}

		public void Dispose()
		{
			InternetDisabler.Setup(null);
			server.Dispose();
			folder.Dispose();
		}

		[Fact]
		public void InternetSwitchBlocksOutsideAddressesAndLetsThisMachinesThrough()
		{
			File.WriteAllText(Path.Combine(folder.Path, "served", "list.xml"), "<list/>");
			string marker = Path.Combine(folder.Path, "DisableInternet.txt");
			// The marker path is set before the form is built and the folder is initialized.
			InternetDisabler.Setup(marker);
			folder.Initialize();
			using (MainForm form = new MainForm())
			{
				ToolStripMenuItem item = (ToolStripMenuItem)((ToolStripMenuItem)form.MainMenuStrip.Items["toolsMenu"]).DropDownItems["disableInternetMenuItem"];

				item.PerformClick();

				Assert.True(item.Checked);
				// Turning the switch on creates the marker file.
				Assert.True(File.Exists(marker));
				// The client checks the address when it is made, before anything is sent.
				Assert.Throws<InvalidOperationException>(() => new RESTClient("https://registration.example/users/"));
				// The local server still answers, returning the file written above.
				Assert.Equal("<list/>", new RESTClient(server.Address).Get("list.xml"));
				// A loopback host name and a private-range address are also accepted while the
				// switch is on.
				new RESTClient("http://localhost:8765/");
				new RESTClient("http://192.168.1.20/");

				item.PerformClick();

				Assert.False(item.Checked);
				// Turning it off deletes the marker, and outside addresses are accepted again.
				Assert.False(File.Exists(marker));
				new RESTClient("https://registration.example/users/");
			}
		}
	}
}
