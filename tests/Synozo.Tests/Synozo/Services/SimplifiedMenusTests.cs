/*
 * Exercises the main window's simplified menus. Turning them on hides every item on the current
 * user's unsafe list and keeps those items hidden. In edit mode, right-clicking an item marks it,
 * and the marks are saved as a per-user XML file under SimplifiedMenus in the projects folder.
 * Each test first initializes the projects folder, then sets SafeModeManager.Default for a user
 * name, and only then builds the MainForm. Dispose disposes the test's manager, restores the
 * default saved when the class was constructed so that later tests in the collection see it, and
 * then removes the folder.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Synozo.SafeMode;
using Synozo.Tests.Synozo.Projects;
using Utilities;
using Xunit;

namespace Synozo.Tests.Synozo.Services
{
	/// <summary>
	/// Tools > Simplified Menus and Edit Simplified Menus on the main window, and the user's list.
	/// </summary>
	[Collection("Projects")]
	public class SimplifiedMenusTests : IDisposable
	{
		private readonly ProjectsFolder folder = new ProjectsFolder();
		/// <summary>
		/// Captured when the instance is constructed, before any test replaces the default.
		/// </summary>
		private readonly SafeModeManager previous = SafeModeManager.Default;

		public void Dispose()
		{
			SafeModeManager.Default.Dispose();
			SafeModeManager.Default = previous;
			folder.Dispose();
		}

		private static ToolStripMenuItem Item(MainForm form, string menu, string item)
		{
			// Looks the menu up by name and then the item inside it; a name that is not found
			// leaves a null menu, and reading DropDownItems on it throws.
			return (ToolStripMenuItem)((ToolStripMenuItem)form.MainMenuStrip.Items[menu]).DropDownItems[item];
		}

		[Fact]
		public void SimplifiedMenusHideTheUnsafeItemsAndKeepThemHiddenUntilTurnedOff()
		{
			folder.Initialize();
			// As the start does for a user with no registered name.
			SafeModeManager.Default = SafeModeManager.Get("");
			using (MainForm form = new MainForm())
			{
				form.Show();
				ToolStripMenuItem simplified = Item(form, "toolsMenu", "simplifiedMenusMenuItem");
				ToolStripMenuItem debugConsole = Item(form, "toolsMenu", "debugConsoleMenuItem");
				ToolStripMenuItem importBooks = Item(form, "fileMenu", "importBooksMenuItem");

				simplified.PerformClick();

				Assert.True(simplified.Checked);
				Assert.False(debugConsole.Available);
				Assert.False(Item(form, "toolsMenu", "htmlTestToolMenuItem").Available);
				Assert.False(importBooks.Available);
				Assert.True(Item(form, "fileMenu", "exitMenuItem").Available);
				Assert.True(simplified.Available);
				// Setting Visible and Enabled again after hiding does not bring the items back, so
				// code elsewhere cannot undo simplified menus by accident.
				debugConsole.Visible = true;
				importBooks.Enabled = true;
				Assert.False(debugConsole.Available);
				Assert.False(importBooks.Enabled);

				// A second click turns simplified menus off and brings back every item hidden by
				// the first click.
				simplified.PerformClick();

				Assert.False(simplified.Checked);
				Assert.True(debugConsole.Available);
				Assert.True(importBooks.Available);
			}
		}

		[Fact]
		public void ItemsMarkedWhileEditingAreSavedInTheUsersFileAndReadBack()
		{
			folder.Initialize();
			SafeModeManager.Default = SafeModeManager.Get("Anna");
			using (MainForm form = new MainForm())
			{
				form.Show();
				ToolStripMenuItem edit = Item(form, "toolsMenu", "editSimplifiedMenusMenuItem");
				edit.PerformClick();
				Assert.True(edit.Checked);
				Rectangle help = form.MainMenuStrip.Items["helpMenu"].Bounds;
				// The point lies two pixels inside the Help menu's bounds, so the whole Help menu
				// is marked rather than an item inside it.
				SafeModeEditAdapter.ControlRightClicked(form.MainMenuStrip, new Point(help.X + 2, help.Y + 2));
				edit.PerformClick();
				Assert.False(SafeModeEditAdapter.InEditMode);
			}

			string dir = Path.Combine(folder.Path, "SimplifiedMenus");
			string[] expected =
			{
				"MainForm/menuStrip/fileMenu/importBooksMenuItem", "MainForm/menuStrip/helpMenu",
				"MainForm/menuStrip/toolsMenu/debugConsoleMenuItem", "MainForm/menuStrip/toolsMenu/htmlTestToolMenuItem"
			};
			// Ordinal sorting fixes the expected order; the four entries are the three built-in
			// items plus the Help menu marked above.
			Assert.Equal(expected, Memento.GetXml<SafeModeManager.UnsafeItems>(Path.Combine(dir, "SimplifiedMenus_Anna.xml")).Items.OrderBy(i => i, StringComparer.Ordinal));
			// A copy saved under another user's name is read as that user's list, which shows that
			// the file is found by the user name in its file name.
			File.Copy(Path.Combine(dir, "SimplifiedMenus_Anna.xml"), Path.Combine(dir, "SimplifiedMenus_Ben.xml"));
			Assert.Equal(4, SafeModeManager.Get("Ben").UnsafeItemCount);
			// A list the same as the built-in one is kept as the marker "Default".
			File.WriteAllText(Path.Combine(dir, "SimplifiedMenus_Cleo.xml"), "<UnsafeItems><Item>Default</Item></UnsafeItems>");
			Assert.True(SafeModeManager.Get("Cleo").IsSameAsDefault);
			// The marker expands to the built-in list, and that list has three items, the same
			// three that the first test sees hidden.
			Assert.Equal(3, SafeModeManager.Get("Cleo").UnsafeItemCount);
		}
	}
}
