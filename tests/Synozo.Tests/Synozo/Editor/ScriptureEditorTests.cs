/*
 * Drives the Scripture editor in the main window as a user would, mostly through EditorWindow.
 * Each such test builds project ABC from a Matthew text, opens it and runs its steps in the
 * window's loop once the panes are loaded. The steps click, type, pick menu items, the style box
 * or the verse box, and then check the editor's reference, a pane's reformatted USFM or the saved
 * book file. Two tests call StyleApplicator directly on a USFM selection. One loads a bare
 * HtmlEditorAdaptor to check how USFM positions map onto padded note text, and the last runs the
 * program's own loop so that closing the window really ends it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using quavitra;
using Synozo.FormattedEditor;
using Synozo.ScriptureEditor;
using Synozo.Tests.Adaptor;
using Synozo.Tests.FormattedEditor;
using Synozo.Tests.Synozo.Projects;
using Synozo.Tests.Synozo.Usfm;
using Xunit;

namespace Synozo.Tests.Synozo.Editor
{
	/// <summary>
	/// The Scripture editor in the main window, on a project opened from the Project menu and used
	/// through the window's menus and boxes, as a person would.
	/// </summary>
	[Collection("UI")]
	public class ScriptureEditorTests
	{
		/// <summary>
		/// Looks up a menu item by menu name and item name for a test to click.
		/// </summary>
		private static ToolStripMenuItem MenuItem(EditorWindow w, string menu, string item)
		{
			// Reads the item while its menu's drop-down is open, then closes the drop-down again.
			ToolStripMenuItem top = (ToolStripMenuItem)w.Form.MainMenuStrip.Items[menu];
			top.ShowDropDown();
			ToolStripMenuItem found = (ToolStripMenuItem)top.DropDownItems[item];
			top.HideDropDown();
			return found;
		}

		[Fact]
		public void WordTypedInTheChapterIsSavedToTheBookFile()
		{
			using (var w = new EditorWindow(UsfmFolder.Matthew))
			{
				w.Run(() =>
				{
					// The click puts the caret at the start of verse 2's text, so the typed "Old "
					// lands right after "\v 2 ".
					w.ClickBefore(0, "Abraham was");
					w.Browser(0).TypeText("Old ");
					Assert.True(w.Editor.Modified);
					// Saving writes the book file and clears Modified.
					MenuItem(w, "fileMenu", "saveMenuItem").PerformClick();

					Assert.False(w.Editor.Modified);
					string book = File.ReadAllText(w.Folder.BookFile("ABC", "MAT"));
					Assert.Contains("\r\n\\v 2 Old Abraham was the father.", book);
					// the chapter saved ends its line, so chapter 2 starts one
					Assert.Contains("Text after.\r\n\\c 2\r\n", book);
				});
			}
		}

		[Fact]
		public void ReferenceBoxFollowsTheEditorAndMovesIt()
		{
			using (var w = new EditorWindow(UsfmFolder.Matthew))
			{
				w.Run(() =>
				{
					// The verse box sits in the toolstrip inside a ToolStripVerseControl.
					VerseControl box = ((ToolStripVerseControl)((ToolStrip)w.Form.Controls["toolStrip"]).Items["verseControl"]).VerseControl;
					w.ClickBefore(0, "Abraham was");
					// Placing the caret in verse 2 updates the box without any input to it.
					Assert.Equal("MAT 1:2", box.VerseRef.ToString());

					TextBox chapterVerse = (TextBox)box.Controls["uiChapterVerse"];
					// Setting the text alone applies nothing; the box is focused and then left for
					// the browser, and the test relies on that change of focus to move the editor.
					chapterVerse.Text = "2:1";
					chapterVerse.Focus();
					w.Browser(0).Focus();
					EditorHost.Pump();
					Assert.Equal("MAT 2:1", w.Editor.Reference.ToString());
					// The pane now holds chapter 2, so its USFM starts at that chapter's marker.
					Assert.StartsWith("\\c 2", w.Editor.UsfmPane.Usfm);
				});
			}
		}

		[Fact]
		public void ReferenceTypedInTheBoxPutsTheCaretAtTheVerseText()
		{
			using (var w = new EditorWindow(UsfmFolder.Matthew))
			{
				w.Run(() =>
				{
					// as a person does it: the project opened from the menu while the box has the
					// keyboard focus, a verse typed there with Enter, then typing in the text
					VerseControl box = ((ToolStripVerseControl)((ToolStrip)w.Form.Controls["toolStrip"]).Items["verseControl"]).VerseControl;
					TextBox chapterVerse = (TextBox)box.Controls["uiChapterVerse"];
					// The box has the focus before the project is opened, so the load happens with
					// the keyboard in the box.
					chapterVerse.Focus();
					((ToolStripMenuItem)w.Form.MainMenuStrip.Items["projectMenu"]).DropDownItems["project_ABC"].PerformClick();
					EditorWindow.WaitFor(() => w.Editor.IsFullyLoaded && w.Pane(0).SetupComplete);
					chapterVerse.Text = "1:3";
					// OnKeyDown is protected, so reflection calls it with an Enter key to act as a
					// keystroke in the box.
					typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
						.Invoke(chapterVerse, new object[] { new KeyEventArgs(Keys.Enter) });
					EditorHost.Pump();
					Assert.Equal("MAT 1:3", w.Editor.Reference.ToString());

					w.Browser(0).Focus();
					w.Browser(0).TypeText("New ");
					// The typed "New " lands right after "\v 3 ", before the verse text.
					Assert.Equal("\\v 3 New Poetry line \\add added\\add* here.", w.Line("\\v 3"));
				});
			}
		}

		[Fact]
		public void ReferenceTypedInTheBoxAfterTypingInANoteIsTheEditorsReference()
		{
			using (var w = new EditorWindow(UsfmFolder.Matthew))
			{
				w.Run(() =>
				{
					// the notes pane is the active pane; chapter 2 has no note for its caret to go to
					w.ClickBefore(1, "A note.");
					VerseControl box = ((ToolStripVerseControl)((ToolStrip)w.Form.Controls["toolStrip"]).Items["verseControl"]).VerseControl;
					TextBox chapterVerse = (TextBox)box.Controls["uiChapterVerse"];
					// "2:0" is checked after "2:1", so both a verse and the chapter's start must
					// come out as the editor's reference exactly as typed.
					foreach (string reference in new[] { "2:1", "2:0" })
					{
						chapterVerse.Focus();
						chapterVerse.Text = reference;
						typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
							.Invoke(chapterVerse, new object[] { new KeyEventArgs(Keys.Enter) });
						EditorHost.Pump();
						Assert.Equal("MAT " + reference, w.Editor.Reference.ToString());
					}
				});
			}
		}

		[Fact]
		public void FootnoteInsertedAtTheSelectionQuotesIt()
		{
			using (var w = new EditorWindow(UsfmFolder.Matthew))
			{
				w.Run(() =>
				{
					w.Browser(0).Focus();
					EditorHost.Pump();
					// The range of "Poetry line" in the main pane, selected before the menu item
					// acts on it.
					EditorTestUtil.RangeOf(w.Pane(0).HtmlEditor, "Poetry line").select();
					MenuItem(w, "insertMenu", "insertFootnoteMenuItem").PerformClick();
					// The footnote goes in just after the selection, with its reference 1.3 and
					// the selected words quoted in \fq.
					Assert.Equal("\\v 3 Poetry line\\f + \\fr 1.3 \\fq Poetry line \\ft \\f* \\add added\\add* here.", w.Line("\\v 3"));
				});
			}
		}

		[Fact]
		public void TableFromTheInsertMenuGoesInAtTheSelection()
		{
			using (var w = new EditorWindow(UsfmFolder.Matthew))
			{
				w.Run(() =>
				{
					w.ClickBefore(0, "Text after");
					// The timer clicks OK once the table dialog is open; it is disposed as soon as
					// the menu click returns.
					using (Timer ok = new Timer { Interval = 50 })
					{
						// the table dialog, answered with its two columns and two rows as they start
						ok.Tick += (s, e) =>
						{
							Form table = Application.OpenForms.OfType<ScriptureEditor.InsertTableForm>().FirstOrDefault();
							if (table != null)
								((Button)table.Controls.Find("uiOK", true)[0]).PerformClick();
						};
						ok.Start();
						MenuItem(w, "insertMenu", "insertTableMenuItem").PerformClick();
					}
					EditorHost.Pump();
					// A row of the default two columns.
					Assert.Contains("\\tr \\tc1 \\tc2", w.Pane(0).Usfm);
				});
			}
		}

		[Fact]
		public void StudyBibleSidebarFromTheInsertMenuIsSavedToTheBookFile()
		{
			// The extra settings make ABC a study-bible project that uses the usfm_sb.sty
			// stylesheet.
			using (var w = new EditorWindow(UsfmFolder.Matthew, "<TranslationInfo>StudyBible:BASE:base-guid</TranslationInfo><StyleSheet>usfm_sb.sty</StyleSheet>"))
			{
				w.Run(() =>
				{
					w.ClickBefore(0, "Text after");
					MenuItem(w, "insertMenu", "insertStudyBibleSidebarMenuItem").PerformClick();
					MenuItem(w, "fileMenu", "saveMenuItem").PerformClick();

					// the sidebar opens before the caret's paragraph
					Assert.Contains("\r\n\\esb\r\n\\ms\r\n\\esbe\r\n\\p\r\n\\v 4", File.ReadAllText(w.Folder.BookFile("ABC", "MAT")));
				});
			}
		}

		[Fact]
		public void PrintFromTheFileMenuRunsToItsEnd()
		{
			using (var w = new EditorWindow(UsfmFolder.Matthew))
			{
				w.Run(() =>
				{
					// There is no assertion: the test fails only if printing throws within the
					// steps, which EditorHost rethrows after the loop.
					MenuItem(w, "fileMenu", "printMenuItem").PerformClick();
					// the print window loads the page, and prints it, on idle
					for (int i = 0; i < 10; i++)
					{
						Application.RaiseIdle(EventArgs.Empty);
						EditorHost.Pump();
					}
				});
			}
		}

		[Fact]
		public void StyleBoxGivesTheParagraphAStyle()
		{
			using (var w = new EditorWindow(UsfmFolder.Matthew))
			{
				w.Run(() =>
				{
					w.ClickBefore(0, "Text after");
					// The caret is in the paragraph of "Text after", whose style the box shows as
					// p.
					ToolStripComboBox styleBox = (ToolStripComboBox)((ToolStrip)w.Form.Controls["toolStrip"]).Items["styleBox"];
					Assert.Equal("p", ((ScrTag)styleBox.SelectedItem).Marker);

					// the list the box drops down, as it does when opened
					typeof(ToolStripComboBox).GetMethod("OnDropDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
						.Invoke(styleBox, new object[] { EventArgs.Empty });
					// Choosing q2 in the box restyles the caret's paragraph.
					styleBox.SelectedItem = styleBox.Items.Cast<ScrTag>().First(t => t.Marker == "q2");
					EditorHost.Pump();
					// Takes the two lines after the \v 3 line, each cut to at most 19 characters;
					// "\v 4 \fig A picture" is exactly 19 long, and "\q2" stays whole, being
					// shorter.
					Assert.Equal(new[] { "\\q2", "\\v 4 \\fig A picture" }, w.Editor.UsfmPane.Usfm.Split(new[] { "\r\n" }, StringSplitOptions.None)
						.SkipWhile(l => !l.StartsWith("\\v 3")).Skip(1).Take(2).Select(l => l.Substring(0, Math.Min(l.Length, 19))));
				});
			}
		}

		[Fact]
		public void StyleBoxGivesTheSelectedWordACharacterStyle()
		{
			// Adds the word "epsilon" to the chapter, giving a word to select.
			using (var w = new EditorWindow(UsfmFolder.Matthew.Replace("Text after.", "Text epsilon after.")))
			{
				w.Run(() =>
				{
					w.Browser(0).Focus();
					EditorHost.Pump();
					// Selects "epsilon" so that a character style applies to just that word.
					EditorTestUtil.RangeOf(w.Pane(0).HtmlEditor, "epsilon").select();
					EditorHost.Pump();
					ToolStripComboBox styleBox = (ToolStripComboBox)((ToolStrip)w.Form.Controls["toolStrip"]).Items["styleBox"];
					typeof(ToolStripComboBox).GetMethod("OnDropDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
						.Invoke(styleBox, new object[] { EventArgs.Empty });
					// nd is a character style, so it wraps the selection rather than restyling the
					// paragraph.
					styleBox.SelectedItem = styleBox.Items.Cast<ScrTag>().First(t => t.Marker == "nd");
					EditorHost.Pump();
					MenuItem(w, "fileMenu", "saveMenuItem").PerformClick();

					Assert.Contains("Text \\nd epsilon\\nd* after.", File.ReadAllText(w.Folder.BookFile("ABC", "MAT")));
				});
			}
		}

		/// <summary>
		/// The stylesheet next to the test assembly, shared by the tests that call StyleApplicator
		/// without a window.
		/// </summary>
		private static readonly ScrStylesheet Stylesheet = new ScrStylesheet(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "usfm.sty"));

		[Fact]
		public void StyleThatDoesNotNestIsClosedAfterTheSelection()
		{
			// The selection "Matthew 1" in an \io1 paragraph gets \ior and its closing marker
			// right after it; Before, Selection and After joined give the whole result.
			var applied = new StyleApplicator(Stylesheet).ApplyStyle(new UsfmSelection("\\io1 See ", "Matthew 1", " and more."), Stylesheet.GetTag("ior"));
			Assert.Equal("\\io1 See \\ior Matthew 1\\ior* and more.", applied.Before + applied.Selection + applied.After);
		}

		[Fact]
		public void DeletingANoteOutsideAnyNoteKeepsTheTextBetweenTwoNotes()
		{
			// "text" lies between a footnote and a cross reference, in neither of them.
			var selection = new UsfmSelection("\\p \\v 1 A\\f + \\ft note\\f* plain ", "text", " here\\x - \\xt Gen 1:1\\x* end.");
			var deleted = new StyleApplicator(Stylesheet).DeleteNote(selection);
			// The joined result equals the input, so deleting with no note selected changes
			// nothing.
			Assert.Equal("\\p \\v 1 A\\f + \\ft note\\f* plain text here\\x - \\xt Gen 1:1\\x* end.", deleted.Before + deleted.Selection + deleted.After);
		}

		[Fact]
		public void UsfmBeforeACaretInATypedEmptyNoteEndsAtTheCaret()
		{
			// an empty note's editable text is padded with one no-break space before and five after
			var editor = new HtmlEditorAdaptor { IsDesignMode = true };
			// The page is "x" plus a padded note; only "x" and "abcd" count as USFM.
			editor.LoadDocument("<html><body>x<span class=\"editabletext\">\u00A0abcd\u00A0\u00A0\u00A0\u00A0\u00A0</span></body></html>");
			EditorHost.Run(editor, () => editor.ReadyState == "complete", () =>
			{
				IHTMLElement body = editor.HtmlDocument2.GetBody();
				IHTMLTxtRange caret = ((IHTMLBodyElement)body).createTextRange();
				// 4 characters are "x", the padding space, "a" and "b", so the caret sits after
				// "b".
				caret.move("character", 4);
				var services = (IMarkupServices2)body.document;
				IMarkupPointer stop, end;
				services.CreateMarkupPointer(out stop);
				services.CreateMarkupPointer(out end);
				// Sets stop and end to the caret's collapsed range.
				services.MovePointersToRange(caret, stop, end);

				// From the body's start to the caret, the USFM is "xab": the padding adds no
				// character.
				Assert.Equal("xab", UsfmHtmlUtilities.GetUsfmAfter(HtmlUtilities.GetStartPointer(body), stop));
				// a USFM position sought inside that text lands between its characters
				IMarkupPointer seek = HtmlUtilities.GetStartPointer(body);
				// Position 3 is after "xab", the same point as the caret, so the text after it
				// starts with "cd".
				Assert.True(UsfmHtmlUtilities.SeekUsfmPosition(seek, 3, HtmlUtilities.GetEndPointer(body)));
				Assert.StartsWith("cd", UsfmHtmlUtilities.GetUsfmAfter(seek, null));
			});
		}

		[Fact]
		public void PreviewViewRefusesTyping()
		{
			using (var w = new EditorWindow(UsfmFolder.Matthew))
			{
				w.Run(() =>
				{
					// Switches the editor to its Preview view, which then loads its pages again.
					MenuItem(w, "viewMenu", "view_Preview").PerformClick();
					EditorWindow.WaitFor(() => w.Editor.IsFullyLoaded);
					Assert.Equal("Preview", w.Editor.View.Name);

					var captions = w.CloseMessageBoxesWhile(() =>
					{
						w.ClickBefore(0, "Text after");
						w.Browser(0).TypeText("x");
					});
					// Typing in Preview raises one message box, captioned "Synozo", and leaves the
					// text and Modified as they were.
					Assert.Equal(new[] { "Synozo" }, captions);
					Assert.DoesNotContain("xText", w.Editor.UsfmPane.Usfm);
					Assert.False(w.Editor.Modified);
				});
			}
		}

		[Fact]
		public void CallerClickedGoesToTheEndOfItsNoteInTheNotesPane()
		{
			using (var w = new EditorWindow(UsfmFolder.Matthew))
			{
				w.Run(() =>
				{
					w.Browser(0).Focus();
					EditorHost.Pump();
					// caller_1 is the id of the first note caller in the main pane's page.
					var caller = w.Browser(0).Document.GetHtmlElementById("caller_1");
					w.Browser(0).ClickNode(caller.FirstChild, 0);
					EditorHost.Pump();

					ScriptureSelection inNotes = w.Pane(1).Selection;
					Assert.Equal("MAT 1:1", inNotes.VerseRef.ToString());
					// "\v 1 The book of the \nd Lord\nd* begins." and the note "\f + \fr 1.1 \ft A note."
					Assert.Equal(41 + 24, inNotes.StartPosition);
				});
			}
		}

		[Fact]
		public void NoteEditedInTheNotesPaneReachesTheText()
		{
			using (var w = new EditorWindow(UsfmFolder.Matthew))
			{
				w.Run(() =>
				{
					// The caret goes into the note in the notes pane, before its text.
					w.ClickBefore(1, "A note.");
					w.Browser(1).TypeText("Edited ");
					// Clicking back in the main pane carries the notes pane's change into the main
					// pane's page.
					w.ClickBefore(0, "Text after");
					Assert.Equal("\\v 1 The book of the \\nd Lord\\nd* begins.\\f + \\fr 1.1 \\ft Edited A note.\\f*", w.Line("\\v 1"));
					Assert.Contains("\\ft Edited A note.", w.Pane(0).Usfm);
				});
			}
		}

		[Fact]
		public void ClosingWithChangesAsksToSaveThem()
		{
			using (var w = new EditorWindow(UsfmFolder.Matthew))
			{
				w.Run(() =>
				{
					w.ClickBefore(0, "Abraham was");
					w.Browser(0).TypeText("Old ");
					// the question is closed unanswered (Cancel): the window stays, the change too
					var captions = w.CloseMessageBoxesWhile(() => w.Form.Close());
					Assert.Equal(new[] { "Save Edits" }, captions);
					Assert.True(w.Form.Visible);
					Assert.True(w.Editor.Modified);
				});
			}
		}

		[Fact]
		public void NoLeavesTheFileUnchangedAndTheWindowsLoopEnds()
		{
			using (var w = new EditorWindow(UsfmFolder.Matthew))
			{
				// The book as written before any edit, for comparison once the window has gone.
				string book = File.ReadAllText(w.Folder.BookFile("ABC", "MAT"));
				// The form is made here, not in EditorWindow.Run, so that it runs in
				// MainWindowSteps.Run.
				w.Form = new MainForm();
				((ToolStripMenuItem)w.Form.MainMenuStrip.Items["projectMenu"]).DropDownItems["project_ABC"].PerformClick();
				// the program's own loop (Application.Run), which ends with its window
				MainWindowSteps.Run(w.Form, () =>
				{
					// Returns false until the editor and the main pane have loaded.
					if (!w.Editor.IsFullyLoaded || !w.Pane(0).SetupComplete)
						return false;
					w.ClickBefore(0, "Abraham was");
					w.Browser(0).TypeText("Old ");
					// The close is posted, so it and its question come after this step has
					// returned.
					w.Form.BeginInvoke((Action)w.Form.Close);
					return true;
				}, () =>
				{
					// The second step waits for the Save Edits question and answers No.
					Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Save Edits");
					if (box == null)
						return false;
					box.Controls.OfType<Button>().Single(b => b.Text == "No").PerformClick();
					return true;
				});
				// A disposed form shows that the loop ended with the window.
				Assert.True(w.Form.IsDisposed);
				// Answering No leaves the book file byte for byte as it was.
				Assert.Equal(book, File.ReadAllText(w.Folder.BookFile("ABC", "MAT")));
			}
		}
	}
}
