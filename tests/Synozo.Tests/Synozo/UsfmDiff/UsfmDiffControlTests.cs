/*
 * Shows two versions of verse 2 in UsfmDiffControl and reads the rendered page to see which words
 * are highlighted. Check waits in EditorHost.Run until the editor reports ready state "complete"
 * before asserting. Forward shows the first text and marks what it adds; backward shows the second
 * text and marks what the first lacks.
 */
using System;
using System.Linq;
using Gecko;
using quavitra;
using Synozo.Tests.Adaptor;
using Synozo.Tests.Synozo.Projects;
using Synozo.UsfmDiff;
using Xunit;

namespace Synozo.Tests.Synozo.UsfmDiff
{
	/// <summary>
	/// UsfmDiffControl (a library control: nothing in the program shows it) on two versions of a verse.
	/// </summary>
	[Collection("UI")]
	public class UsfmDiffControlTests : IDisposable
	{
		private readonly ProjectsFolder folder = new ProjectsFolder();

		public void Dispose()
		{
			folder.Dispose();
		}

		private static void Check(ScrText scrText, bool forward, string[] highlighted, string shown, string notShown)
		{
			UsfmDiffControl control = new UsfmDiffControl();
			control.Setup(scrText, 40, "\\v 2 The word was near God, said he.", "\\v 2 The word was with God.", forward);
			HtmlEditorAdaptor editor = (HtmlEditorAdaptor)control.Controls[0];
			EditorHost.Run(control, () => editor.ReadyState == "complete", () =>
			{
				GeckoDocument document = ((GeckoWebBrowser)editor.Controls[0]).Document;
				Assert.Equal(highlighted, document.GetElementsByTagName("span").Where(e => e.ClassName == "highlight").Select(e => e.TextContent));
				Assert.Contains(shown, document.Body.TextContent);
				Assert.DoesNotContain(notShown, document.Body.TextContent);
			});
		}

		[Fact]
		public void ForwardMarksTheAdditionsOfTheFirstTextAndBackwardItsRemovals()
		{
			// The data files have to be copied before the Matthew project is opened.
			Program.CopyMissingDataFiles(folder.Path);
			ScrText scrText = folder.OpenMatthewProject();
			Check(scrText, true, new[] { "near", ", said he" }, "near God, said he.", "with");
			Check(scrText, false, new[] { "with" }, "with God.", "near");
		}
	}
}
