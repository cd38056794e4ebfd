/*
 * Checks the search box, which shows a prompt until focused and searches once typing stops. Also
 * checks how a project's keyboard is chosen, on a sample project from the ProjectsFolder fixture.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Synozo.Keyboarding;
using Synozo.ScriptureEditor;
using Synozo.Tests.Adaptor;
using Synozo.Tests.Synozo.Projects;
using Xunit;

namespace Synozo.Tests.Synozo.Editor
{
	/// <summary>
	/// The editor's library controls: a box in a project's font and keyboard, and the search box.
	/// </summary>
	[Collection("UI")]
	public class ScrControlsTests : IDisposable
	{
		private readonly ProjectsFolder folder = new ProjectsFolder();

		public void Dispose()
		{
			folder.Dispose();
		}

		[Fact]
		public void SearchBoxSearchesOnceTypingStops()
		{
			ScrText project = folder.OpenMatthewProject();
			var box = new SearchScrTextBox { ScrText = project, Location = new System.Drawing.Point(0, 30) };
			var other = new Button();
			// Another control holds the focus first, so the box starts out showing its prompt.
			var form = new Form { Controls = { other, box }, ActiveControl = other };
			int searches = 0;
			string searched = null;
			box.SearchPerformed += (s, e) => { searches++; searched = box.SearchText; };
			EditorHost.Run(form, () => box.IsHandleCreated, () =>
			{
				// the prompt shows until the box has the focus
				Assert.Equal("Search", box.Text);
				Assert.Equal("", box.SearchText);
				box.Focus();
				EditorHost.Pump();
				Assert.Equal("", box.Text);
				// Two quick changes start no search at once; only the last text is searched.
				box.Text = "beg";
				box.Text = "begin";
				EditorHost.Pump();
				Assert.Equal(0, searches);
				// a second after the last change, one search
				EditorWindow.WaitFor(() => searches > 0);
				System.Threading.Thread.Sleep(1200);
				EditorHost.Pump();
				Assert.Equal(1, searches);
				Assert.Equal("begin", searched);
				// the project's font
				Assert.Equal(new System.Drawing.Font("Arial", 12).Name, box.Font.Name);
			});
		}

		[Fact]
		public void ProjectsKeyboardIsItsLanguagesOrTheSystemsDefault()
		{
			ScrText project = folder.OpenMatthewProject();
			string installed = InputLanguage.DefaultInputLanguage.LayoutName;
			// With true, the system's default layout is used when the language names none; with
			// false, the result is null.
			Assert.Equal(installed, KeyboardHelper.GetKeyboard("ABC", true));
			Assert.Null(KeyboardHelper.GetKeyboard("ABC", false));

			// The language file gets that layout as its keyboard, and Reload reads it, so false
			// finds it too.
			File.AppendAllText(Path.Combine(folder.Path, "English.lds"), "[General]\r\nkeyboard=" + installed + "\r\n");
			project.LanguageEngine.Reload();
			Assert.Equal(installed, KeyboardHelper.GetKeyboard("ABC", false));
			KeyboardHelper.ActivateDefaultKeyboard("ABC");
			Assert.Equal(installed, KeyboardHelper.LastActiveKeyboard);
		}
	}
}
