/*
 * Tests FormattedEditorControl through TextEditorControl, whose source is a plain string shown as
 * one paragraph. Source goes to the page through ConvertSourceToXhtml, and edits come back through
 * Reformat and ConvertXhtmlToSource, which is also the path that feeds undo and redo. WithEditor
 * sets the starting source before the host runs, waits for SetupComplete, and can add an
 * UndoEditHandler so that key presses undo. EditorTestUtil.RangeOf picks words out of the page by
 * their offsets, as a user's selection would.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Windows.Forms;
using System.Xml;
using quavitra;
using Synozo.FormattedEditor;
using Synozo.Tests.Adaptor;
using Xunit;

namespace Synozo.Tests.FormattedEditor
{
	/// <summary>
	/// An editor whose source is plain text, shown as one paragraph.
	/// </summary>
	class TextEditorControl : FormattedEditorControl
	{
		public void Start(List<EditHandler> editHandlers = null)
		{
			// Fills the "{$CSS}" placeholder of EditorBaseHtml with a rule that removes paragraph
			// margins.
			Setup(editHandlers, EditorBaseHtml.Replace("{$CSS}", "p { margin: 0; }"), true);
		}

		public object CurrentSource
		{
			get { return Source; }
		}

		protected override string ConvertSourceToXhtml(object source)
		{
			// SecurityElement.Escape turns '<', '>', '&', '"' and '\'' into entities, so the
			// source text can never become markup.
			return "<p>" + SecurityElement.Escape((string)source) + "</p>";
		}

		protected override object ConvertXhtmlToSource(string xhtml)
		{
			var doc = new XmlDocument();
			// The XHTML must be well-formed or LoadXml throws. InnerText joins all its text nodes,
			// so any inline tags are dropped from the source.
			doc.LoadXml(xhtml);
			return doc.DocumentElement.InnerText;
		}
	}

	static class EditorTestUtil
	{
		/// <summary>A text range over the words of the body, as a user's selection would be.</summary>
		public static IHTMLTxtRange RangeOf(global::Adaptor.IHtmlEditorAdaptor editor, string words)
		{
			var range = ((IHTMLBodyElement)editor.HtmlDocument2.GetBody()).createTextRange();
			string all = range.text;
			// Uses the first ordinal match only, so a repeated word always selects its first
			// occurrence.
			int start = all.IndexOf(words, StringComparison.Ordinal);
			Assert.True(start >= 0, "'" + words + "' not in '" + all + "'");
			// Collapses to the start of the body and moves the end before the start, so the start
			// never passes the end. For "beginning" in "In the beginning", the end goes to 16 and
			// the start to 7.
			range.collapse(true);
			range.moveEnd("character", start + words.Length);
			range.moveStart("character", start);
			return range;
		}
	}

	[Collection("UI")]
	public class FormattedEditorControlTests
	{
		static void WithEditor(Action<TextEditorControl> steps, bool undoKeys = false)
		{
			var editor = new TextEditorControl();
			// Without the handler, Ctrl+Z in the page is not turned into the control's Undo.
			editor.Start(undoKeys ? new List<EditHandler> { new UndoEditHandler(editor) } : null);
			editor.SetSource("In the beginning", FormattedEditorControl.SetSourceProperties.KeepNeither);
			// Pumped after the steps so the scroll restores they queued run before the form closes.
			EditorHost.Run(editor, () => editor.SetupComplete, () =>
			{
				try { steps(editor); }
				finally { EditorHost.Pump(); }
			});
		}

		[Fact]
		public void LoadedSourceIsShownAsXhtml()
		{
			WithEditor(editor =>
			{
				Assert.Contains("<p>In the beginning</p>", editor.HtmlEditor.HtmlDocument2.GetBody().innerHTML);
				Assert.Equal("In the beginning", editor.CurrentSource);
				Assert.False(editor.CanUndo);
			});
		}

		[Fact]
		public void EditChangesSourceAndUndoRedoStepThroughIt()
		{
			WithEditor(editor =>
			{
				EditorTestUtil.RangeOf(editor.HtmlEditor, "beginning").text = "end";
				// Reformat reads the edited page back into the source. CurrentSource shows no
				// change until it runs.
				editor.Reformat();
				Assert.Equal("In the end", editor.CurrentSource);

				Assert.True(editor.CanUndo);
				editor.Undo();
				Assert.Equal("In the beginning", editor.CurrentSource);
				Assert.Contains("In the beginning", editor.HtmlEditor.HtmlDocument2.GetBody().innerHTML);
				Assert.False(editor.CanUndo);

				Assert.True(editor.CanRedo);
				editor.Redo();
				Assert.Equal("In the end", editor.CurrentSource);
				Assert.False(editor.CanRedo);
			});
		}

		[Fact]
		public void CtrlZUndoesOneEdit()
		{
			WithEditor(editor =>
			{
				var browser = (Gecko.GeckoWebBrowser)editor.HtmlEditor.Control;
				IHTMLTxtRange end = EditorTestUtil.RangeOf(editor.HtmlEditor, "beginning");
				end.collapse(false);
				end.select();
				// Each typed part is followed by Reformat so that it becomes its own undo step.
				// Ctrl+Z therefore removes only " the Word".
				browser.TypeText(" was");
				editor.Reformat();
				browser.TypeText(" the Word");
				editor.Reformat();

				browser.PressKey(Keys.Control | Keys.Z);
				editor.Reformat();

				Assert.Equal("In the beginning was", editor.CurrentSource);
			}, true);
		}

		[Fact]
		public void ZoomSetsTheBodysCssZoom()
		{
			WithEditor(editor =>
			{
				editor.Zoom = 1.5;
				Assert.Contains("zoom:1.5", editor.HtmlEditor.HtmlDocument2.GetBody().outerHTML);
			});
		}

		[Fact]
		public void SelectionIsKeptWhenTextBeforeItChanges()
		{
			WithEditor(editor =>
			{
				editor.SetSource("alpha beta gamma delta epsilon zeta", FormattedEditorControl.SetSourceProperties.KeepNeither);
				EditorTestUtil.RangeOf(editor.HtmlEditor, "delta").select();

				// Inserting "NEW " before "delta" moves it 4 characters to the right, and
				// KeepSelection must still select "delta".
				editor.SetSource("alpha beta NEW gamma delta epsilon zeta", FormattedEditorControl.SetSourceProperties.KeepSelection);

				Assert.Equal("delta", HtmlUtilities.GetSelection(editor.HtmlEditor.HtmlDocument2).text);
			});
		}

		[Fact]
		public void SelectionRestorerTakesItsAfterContextFromTheSelectionsEnd()
		{
			WithEditor(editor =>
			{
				editor.SetSource("one two one three one four", FormattedEditorControl.SetSourceProperties.KeepNeither);
				EditorTestUtil.RangeOf(editor.HtmlEditor, "two").select();

				// The restorer type is internal, so it is built through reflection from the
				// current selection, and its private field is read the same way.
				Type type = typeof(FormattedEditorControl).Assembly.GetType("Synozo.FormattedEditor.TextSelectionRestorer");
				object restorer = Activator.CreateInstance(type, editor.HtmlEditor);

				var field = type.GetField("contextAfter", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
				// The text after "two" begins " one three one ". Because "one" also comes before
				// "two", taking the context from the selection's start would give a different
				// string.
				Assert.Equal(" one three one ", field.GetValue(restorer));
			});
		}
	}
}
