/*
 * Drives the editor's main pane with simulated clicks, keys and typing, then checks the USFM the
 * pane ends up holding, so each test covers one edit handler from input to text. Every test opens
 * an EditorWindow on the Matthew sample, runs its body inside w.Run and disposes the window
 * afterwards. Steps that leave events queued are followed by EditorHost.Pump, so the handlers have
 * run before anything is asserted. The UI collection keeps these tests from running in parallel
 * with each other.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Synozo.ScriptureEditor;
using Synozo.Tests.Adaptor;
using Synozo.Tests.Synozo.Usfm;
using Xunit;

namespace Synozo.Tests.Synozo.Editor
{
	/// <summary>
	/// The edit handlers the editor's main pane (Standard view) wires, as keys and clicks reach them.
	/// </summary>
	[Collection("UI")]
	public class TypingHelperTests
	{
		[Fact]
		public void EnterStartsANewParagraphWhereTypingGoesOn()
		{
			using (var w = new EditorWindow(UsfmFolder.Matthew))
			{
				w.Run(() =>
				{
					// The caret goes right before "was the father", so Enter splits verse 2 there:
					// "Abraham" stays behind without its trailing space, and the typed word starts
					// the new \p line.
					w.ClickBefore(0, "was the father");
					w.Browser(0).PressKey(Keys.Enter);
					w.Browser(0).TypeText("then ");
					Assert.Equal("\\v 2 Abraham", w.Line("\\v 2"));
					Assert.Equal("\\p then was the father.\\x - \\xo 1:2 \\xt Gen 21:3\\x*", w.Line("\\p then"));

					// at the end of the text, into the empty paragraph Enter makes
					w.ClickBefore(0, "Text after.");
					// ClickBefore only puts the caret at the start of "Text after."; this click at
					// offset + 11 (the length of "Text after.") moves it past the period, to the
					// very end of the text.
					int offset;
					w.Browser(0).ClickNode(w.TextNode(0, "Text after.", out offset), offset + 11);
					w.Browser(0).PressKey(Keys.Enter);
					w.Browser(0).TypeText("Last.");
					// The typed text lands on a new \p line after the old text, so Enter at the
					// end added an empty paragraph rather than splitting anything.
					Assert.EndsWith("\\fig*Text after.\r\n\\p Last.", w.Pane(0).Usfm);
				});
			}
		}

		[Fact]
		public void BackslashListsTheMarkersAndPutsInTheOneChosen()
		{
			using (var w = new EditorWindow(UsfmFolder.Matthew))
			{
				w.Run(() =>
				{
					w.ClickBefore(0, "Text after");
					w.Browser(0).TypeText("\\");
					// Typing a backslash must open exactly one PopupForm; Single fails if there
					// are none or several.
					Form popup = Application.OpenForms.OfType<PopupForm>().Single();
					DataGridView list = popup.Controls.Find("uiMarkerGrid", true).OfType<DataGridView>().Single();
					// "nd" typed into the list, then a space
					MethodInfo keyDown = typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic);
					MethodInfo keyPress = typeof(Control).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic);
					foreach (char c in "nd")
					{
						// Keys.A + (c - 'a') turns a lowercase letter into its key code; for 'n'
						// that is Keys.A + 13, which is Keys.N.
						keyDown.Invoke(list, new object[] { new KeyEventArgs(Keys.A + (c - 'a')) });
						keyPress.Invoke(list, new object[] { new KeyPressEventArgs(c) });
					}
					// The space picks the marker the typed letters filtered to; Pump lets the
					// popup close and the insertion finish.
					keyPress.Invoke(list, new object[] { new KeyPressEventArgs(' ') });
					EditorHost.Pump();

					Assert.Empty(Application.OpenForms.OfType<PopupForm>());
					Assert.EndsWith("\\fig*\\nd Text after.", w.Line("\\v 4"));
				});
			}
		}

		[Fact]
		public void BackslashInAParagraphListsItsCharacterStyles()
		{
			using (var w = new EditorWindow(UsfmFolder.Matthew))
			{
				w.Run(() =>
				{
					w.ClickBefore(0, "Text after");
					w.Browser(0).TypeText("\\");
					DataGridView list = Application.OpenForms.OfType<PopupForm>().Single().Controls.Find("uiMarkerGrid", true).OfType<DataGridView>().Single();
					// The first cell of each row holds a marker name without its backslash; the
					// names are copied out before Escape is sent to the grid.
					var markers = list.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value).ToList();
					typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[] { new KeyEventArgs(Keys.Escape) });

					foreach (string marker in new[] { "add", "bk", "nd", "w", "v", "f", "x" })
						Assert.Contains(marker, markers);
					// a footnote's, a table cell's and an introduction's styles do not fit there
					Assert.DoesNotContain("fr", markers);
					Assert.DoesNotContain("tc1", markers);
					Assert.DoesNotContain("ior", markers);
				});
			}
		}

		[Fact]
		public void NumberTypedBeforeASpaceBecomesAVerse()
		{
			using (var w = new EditorWindow(UsfmFolder.Matthew))
			{
				w.Run(() =>
				{
					w.ClickBefore(0, "Text after");
					// The "5" followed by a space becomes \v 5: "Two." stays at the end of verse 4
					// and the text after the caret moves into the new verse.
					w.Browser(0).TypeText("Two. 5 ");
					Assert.Equal("\\v 5 Text after.", w.Line("\\v 5"));
					Assert.EndsWith("\\fig*Two.", w.Line("\\v 4"));
				});
			}
		}

		[Fact]
		public void ProjectsAutoCorrectionsApplyWhileTyping()
		{
			using (var w = new EditorWindow(UsfmFolder.Matthew))
			{
				// AutoCorrect.txt in the project's folder holds one wrong-->right rule per line;
				// it is written before w.Run, so it is in place before any typing.
				File.WriteAllText(Path.Combine(w.Folder.Path, "ABC", "AutoCorrect.txt"), "teh-->the\r\n");
				w.Run(() =>
				{
					w.ClickBefore(0, "Text after");
					// The space that ends the word is what triggers the correction.
					w.Browser(0).TypeText("teh ");
					Assert.EndsWith("\\fig*the Text after.", w.Line("\\v 4"));
				});
			}
		}

		[Fact]
		public void AltXTurnsTheHexBeforeTheCaretIntoItsCharacter()
		{
			using (var w = new EditorWindow(UsfmFolder.Matthew))
			{
				w.Run(() =>
				{
					w.ClickBefore(0, "Poetry line");
					// The four hex digits typed before the caret are what Alt+X replaces with the
					// single character they name.
					w.Browser(0).TypeText("00e9");
					w.Browser(0).PressKey(Keys.Alt | Keys.X);
					Assert.Equal("\\v 3 \u00e9Poetry line \\add added\\add* here.", w.Line("\\v 3"));
				});
			}
		}

		[Fact]
		public void DoubleClickedWordIsSelectedWithoutItsSpace()
		{
			using (var w = new EditorWindow(UsfmFolder.Matthew))
			{
				w.Run(() =>
				{
					// Focus and Pump first, so the browser has focus before the double-click
					// reaches it.
					w.Browser(0).Focus();
					EditorHost.Pump();
					int offset;
					Gecko.GeckoNode text = w.TextNode(0, "Poetry line", out offset);
					// offset + 2 falls inside "Poetry", so the double-click picks that word; the
					// assertion shows the space after it is not selected.
					w.Browser(0).DoubleClickNode(text, offset + 2);
					EditorHost.Pump();
					Assert.Equal("Poetry", w.Editor.Selection.SelectedText);
				});
			}
		}

		[Fact]
		public void ProjectLinkClickedMovesTheEditor()
		{
			// "Text after." is replaced with a \link whose prj: target names Matthew 2:1.
			string matthew = UsfmFolder.Matthew.Replace("Text after.", "See \\link chapter two|prj:MAT.2.1\\link* now.");
			using (var w = new EditorWindow(matthew))
			{
				w.Run(() =>
				{
					// Clicking inside the link text is enough to follow it: the reference changes
					// and the pane reloads starting at chapter 2.
					w.ClickBefore(0, "chapter two");
					Assert.Equal("MAT 2:1", w.Editor.Reference.ToString());
					Assert.StartsWith("\\c 2", w.Editor.UsfmPane.Usfm);
				});
			}
		}

		[Fact]
		public void FigureLinkClickedShowsTheFigure()
		{
			using (var w = new EditorWindow(UsfmFolder.Matthew))
			{
				string figures = Path.Combine(w.Folder.Path, "ABC", "figures");
				Directory.CreateDirectory(figures);
				// An 8×8 picture is saved under the name the pane shows as "[pic.jpg]", so the
				// figure file can be found.
				using (var picture = new System.Drawing.Bitmap(8, 8))
					picture.Save(Path.Combine(figures, "pic.jpg"), System.Drawing.Imaging.ImageFormat.Jpeg);
				w.Run(() =>
				{
					w.Browser(0).Focus();
					EditorHost.Pump();
					int offset;
					w.Browser(0).ClickNode(w.TextNode(0, "[pic.jpg]", out offset), offset + 1);
					EditorHost.Pump();
					// Exactly one FigureDisplayForm must open, titled with the file name; it is
					// closed so it does not outlive the test.
					Form shown = Application.OpenForms.OfType<FigureDisplayForm>().Single();
					Assert.Equal("pic.jpg", shown.Text);
					shown.Close();
				});
			}
		}
	}
}
