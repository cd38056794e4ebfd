/*
 * Checks that the tracker counts button clicks, form showings and help searches and saves them as
 * XML in the help fixture's folder. It also checks that a later tracker on the same file adds to
 * the saved counts. Count gives 0 for an item that is not stored.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Utilities;
using Xunit;

namespace Synozo.Tests.HelpSystem
{
	[Collection("UI")]
	public class UsageTrackerTests : System.IDisposable
	{
		private readonly HelpFile help = new HelpFile();

		public void Dispose()
		{
			help.Dispose();
		}

		static int Count(UsageData data, string type, string name, string action)
		{
			UsageDataItem item = data.Items.SingleOrDefault(i => i.ItemType == type && i.ItemName == name && i.ItemAction == action);
			return item == null ? 0 : item.Count;
		}

		[Fact]
		public void UsageOfButtonsFormsAndHelpSearchesIsCountedSavedAndReadBack()
		{
			string path = Path.Combine(help.Folder, "UsageData.xml");
			var tracker = new UsageTracker("Synozo", Localizer.Default, help.Manager, path);
			var form = new Form { Name = "UsageDialog" };
			form.Controls.Add(new Button { Name = "uiGo", Text = "Go" });
			Localizer.Ctrl(form);
			Ui.Run(form, () =>
			{
				for (int i = 0; i < 3; i++)
					Ui.Find<Button>(form, "uiGo").PerformClick();
				help.Manager.Search("print");
				return true;
			});
			tracker.SaveData();

			UsageData saved = Memento.GetXml<UsageData>(path);
			// Buttons are counted under the form name, a dot and the control name.
			Assert.Equal(3, Count(saved, "Button", "UsageDialog.uiGo", "Click"));
			Assert.Equal(1, Count(saved, "Form", "UsageDialog", "Shown"));
			Assert.Equal(1, Count(saved, "Help", "print", "Search"));

			// The next start reads the counts and adds to them.
			var next = new UsageTracker("Synozo", null, help.Manager, path);
			help.Manager.Search("print");
			next.SaveData();
			Assert.Equal(2, Count(Memento.GetXml<UsageData>(path), "Help", "print", "Search"));
		}
	}
}
