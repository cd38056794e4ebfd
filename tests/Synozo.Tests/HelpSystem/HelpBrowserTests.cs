/*
 * UI tests of the help system, run against a HelpFile built in the constructor. It holds three
 * topics: one with the "initial" argument, one about paper, and one whose answer links to the
 * paper topic through its TranslationLink. The first test opens Help Topics from the main menu,
 * searches, follows the link and goes back. The second searches from the main window's launcher
 * box and opens a topic from its drop-down page.
 */
using System.Windows.Forms;
using HelpSystem;
using Xunit;

namespace Synozo.Tests.HelpSystem
{
	[Collection("UI")]
	public class HelpBrowserTests : System.IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test starts with these same three
		/// topics, and Dispose releases them afterwards.
		/// </summary>
		private readonly HelpFile help = new HelpFile();
		private readonly HelpDataSet.HelpItemsRow printing;
		private readonly HelpDataSet.HelpItemsRow paper;

		public HelpBrowserTests()
		{
			help.Add("Welcome", "Start here.", "initial");
			paper = help.Add("Which paper sizes are there?", "A4 and Letter.");
			// The answer embeds "{link:...}" with paper's TranslationLink, and the page must show
			// that link as the paper topic's question.
			printing = help.Add("How do I print?", "Choose Print; see {link:" + paper.TranslationLink + "}.", "", "print");
		}

		public void Dispose()
		{
			help.Dispose();
		}

		[Fact]
		public void HelpTopicsShowsTheTopicsFoundFollowsALinkAndGoesBack()
		{
			var main = new MainForm();
			HelpBrowserForm browser = null;
			// Action lambdas return true straight away. The lambdas between them check the page
			// text for the state that the next action needs.
			Ui.Run(main,
				() =>
				{
					var helpMenu = (ToolStripMenuItem)main.MainMenuStrip.Items["helpMenu"];
					helpMenu.DropDownItems["helpTopicsMenuItem"].PerformClick();
					browser = Ui.Open<HelpBrowserForm>();
					return true;
				},
				() => Ui.PageText(browser, "uiBrowser").Contains("Welcome"),
				() =>
				{
					Ui.Find<TextBox>(browser, "uiSearch").Text = "print";
					return true;
				},
				() => Ui.PageText(browser, "uiBrowser").Contains("How do I print?"),
				() =>
				{
					string page = Ui.PageText(browser, "uiBrowser");
					// Searching "print" must drop the "Welcome" topic from the shown page.
					Assert.DoesNotContain("Welcome", page);
					// The link shows the linked topic's question.
					Assert.Contains("see Which paper sizes are there?.", page);
					Ui.ClickLink(browser, "uiBrowser", "link:");
					return true;
				},
				() => Ui.PageText(browser, "uiBrowser").Contains("A4 and Letter."),
				() =>
				{
					Assert.DoesNotContain("How do I print?", Ui.PageText(browser, "uiBrowser"));
					Ui.Find<Button>(browser, "uiBack").PerformClick();
					return true;
				},
				() => Ui.PageText(browser, "uiBrowser").Contains("How do I print?"));
		}

		[Fact]
		public void MainWindowSearchBoxListsTopicsAndOpensTheOneClicked()
		{
			var main = new MainForm();
			HelpLauncherControl launcher = null;
			Ui.Run(main,
				() =>
				{
					launcher = Ui.Find<HelpLauncherControl>(main, "helpLauncher");
					Ui.Find<TextBox>(launcher, "uiSearch").Text = "paper";
					return true;
				},
				() => PopupText(launcher).Contains("Which paper sizes are there?"),
				() =>
				{
					Assert.DoesNotContain("How do I print?", PopupText(launcher));
					Gecko.GeckoWebBrowser page = Popup(launcher);
					// Clicks the start of the first link's text in the drop-down page, which must
					// open the help browser at the paper topic.
					page.ClickNode(page.Document.GetElementsByTagName("a")[0].FirstChild, 0);
					return true;
				},
				() => Ui.Open<HelpBrowserForm>() != null && Ui.PageText(Ui.Open<HelpBrowserForm>(), "uiBrowser").Contains("A4 and Letter."));
		}

		/// <summary>The page of the search box's drop-down, made on its first search.</summary>
		static Gecko.GeckoWebBrowser Popup(HelpLauncherControl launcher)
		{
			// The drop-down is a private field, read through reflection. Its first item hosts the
			// Gecko browser that shows the results.
			var popup = (ToolStripDropDown)typeof(HelpLauncherControl).GetField("popup",
				System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(launcher);
			return popup == null ? null : (Gecko.GeckoWebBrowser)((ToolStripControlHost)popup.Items[0]).Control;
		}

		static string PopupText(HelpLauncherControl launcher)
		{
			// Returns an empty string until the drop-down exists, so the waiting predicate keeps
			// returning false instead of throwing.
			return Popup(launcher) == null ? "" : Popup(launcher).PageText();
		}
	}
}
