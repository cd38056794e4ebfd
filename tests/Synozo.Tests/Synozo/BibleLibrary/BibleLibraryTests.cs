using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LogosResources;
using Synozo.Tests.Synozo.Projects;
using Xunit;

namespace Synozo.Tests.Synozo.BibleLibrary
{
	/// <summary>
	/// Tools > Bible Library Resources...: the outside Bible-library program is not here (its
	/// stand-in is never running), and the form's own lists.
	/// </summary>
	[Collection("UI")]
	public class BibleLibraryTests : IDisposable
	{
		private readonly ProjectsFolder folder = new ProjectsFolder();

		public void Dispose()
		{
			folder.Dispose();
		}

		[Fact]
		public void TheFormOpensOnTheResourceTypesAndSaysTheProgramIsNotRunning()
		{
			folder.Initialize();
			List<string> types = null;
			List<string> captions = new List<string>();
			using (MainForm form = new MainForm())
			{
				ToolStripMenuItem toolsMenu = (ToolStripMenuItem)form.MainMenuStrip.Items["toolsMenu"];
				using (Timer timer = new Timer { Interval = 50 })
				{
					// Choosing a type asks the program for its resources: the program isn't running, which
					// a message box says; then the form is closed.
					timer.Tick += (s, e) =>
					{
						Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
						SelectResources resources = top as SelectResources;
						if (top == null)
							return;
						if (resources != null && types == null)
						{
							ListBox typeList = (ListBox)resources.Controls.Find("lstTypes", true).Single();
							types = typeList.Items.Cast<string>().ToList();
							resources.BeginInvoke((Action)(() => typeList.SelectedItem = "Bible"));
							return;
						}
						captions.Add(top.Text);
						top.Close();
					};
					timer.Start();
					toolsMenu.DropDownItems["bibleLibraryResourcesMenuItem"].PerformClick();
				}
			}
			Assert.Equal(25, types.Count);
			Assert.Contains("Bible Commentary", types);
			Assert.Equal(new[] { "Logos 4 Access", "Access to Logos Resources" }, captions);
		}

		[Fact]
		public void ResourcesOfOtherTextsAreKeptUnderTheKeyTheFormUses()
		{
			folder.Initialize();
			List<string> assigned = new List<string> { "Commentary$Title|res.1" };
			LogosAccess.SingleInstance.SetResourcesSourceTexts("OTH", assigned);
			Assert.Same(assigned, LogosAccess.SingleInstance.GetResourcesSourceTexts("OTH"));
		}
	}
}
