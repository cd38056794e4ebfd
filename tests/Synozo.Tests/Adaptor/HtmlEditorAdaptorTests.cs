/*
 * Drives the Gecko-backed HtmlEditorAdaptor through its IE-style interfaces (text ranges, markup
 * pointers, styles, an edit designer and the clipboard) on one fixed two-paragraph page. Each test
 * loads the page in design mode through WithLoadedEditor, which runs the message loop until the
 * document is complete and then runs the steps inside that loop. The steps get both the adaptor
 * and its inner FirefoxHtmlEditor, so a test can act through Gecko and check through the adaptor,
 * or the reverse. Character offsets count the body's innerText, "Hello big worldabcdef", to which
 * the comment adds nothing.
 */
using System.Windows.Forms;
using Adaptor;
using Gecko;
using quavitra;
using Xunit;

namespace Synozo.Tests.Adaptor
{
	/// <summary>
	/// xUnit runs the classes of one collection one after another, so these tests never show forms
	/// at the same time as the other UI test classes.
	/// </summary>
	[Collection("UI")]
	public class HtmlEditorAdaptorTests
	{
		/// <summary>
		/// In the body text, "Hello " ends at 6, "Hello big world" at 15, "ab" and then "cd"
		/// (inside the i) at 17 and 19, and the whole text at 21.
		/// </summary>
		const string Page = "<html><body><p id=\"first\">Hello <b>big</b> world</p><p id=\"second\">ab<!--note--><i>cd</i>ef</p></body></html>";

		/// <summary>
		/// The adaptor's first child control is taken as the Gecko editor; the cast throws if it is
		/// anything else.
		/// </summary>
		static void WithLoadedEditor(System.Action<HtmlEditorAdaptor, FirefoxHtmlEditor> steps)
		{
			var editor = new HtmlEditorAdaptor { IsDesignMode = true };
			editor.LoadDocument(Page);
			EditorHost.Run(editor, () => editor.ReadyState == "complete",
				() => steps(editor, (FirefoxHtmlEditor)editor.Controls[0]));
		}

		static IHTMLTxtRange BodyRange(HtmlEditorAdaptor editor)
		{
			// Each call gives a new range over the whole body, so a test starts every selection
			// from offset 0 with nothing left over from earlier ranges.
			return ((IHTMLBodyElement)editor.HtmlDocument2.GetBody()).createTextRange();
		}

		[Fact]
		public void LoadedPageGivesItsBodyTextAndHtml()
		{
			WithLoadedEditor((editor, gecko) =>
			{
				IHTMLElement body = editor.HtmlDocument2.GetBody();
				Assert.Equal("Hello big worldabcdef", body.innerText);
				Assert.Contains("<b>big</b>", body.innerHTML);
				Assert.Equal("second", editor.DocumentHTML.GetElementByID("second").id);
			});
		}

		[Fact]
		public void SelectedCharacterRangeIsReplacedAndHtmlPasted()
		{
			WithLoadedEditor((editor, gecko) =>
			{
				IHTMLTxtRange range = BodyRange(editor);
				// move collapses the range and shifts it to 6, just after "Hello "; moveEnd then
				// widens it by 3 to "big".
				range.move("character", 6);
				range.moveEnd("character", 3);
				range.select();
				// The text is read back through the document's selection, not the range, so this
				// shows that select() reached the selection.
				var selected = (IHTMLTxtRange)editor.HtmlDocument2.GetSelection().createRange();
				Assert.Equal("big", selected.text);

				selected.text = "small";
				Assert.Equal("Hello small worldabcdef", editor.HtmlDocument2.GetBody().innerText);

				IHTMLTxtRange end = BodyRange(editor);
				// 17 is the end of "Hello small world", the first paragraph now two characters
				// longer, so "new" lands between "world" and "ab".
				end.move("character", 17);
				end.pasteHTML("<u>new</u>");
				Assert.Equal("Hello small worldnewabcdef", editor.HtmlDocument2.GetBody().innerText);
				Assert.Contains("<u>new</u>", editor.HtmlDocument2.GetBody().innerHTML);
			});
		}

		[Fact]
		public void RangesMovedByCharactersGiveTheirTextAndParent()
		{
			WithLoadedEditor((editor, gecko) =>
			{
				IHTMLTxtRange range = BodyRange(editor);
				// 15 is past "Hello big world", so the 4 characters are "ab" and "cd", read across
				// the comment and into the i element.
				range.move("character", 15);
				range.moveEnd("character", 4);
				Assert.Equal("abcd", range.text);
				// The duplicate is moved on its own, so range keeps "abcd"; moving the start by 3
				// leaves only "d", whose parent is the i.
				IHTMLTxtRange inner = range.duplicate();
				inner.moveStart("character", 3);
				Assert.Equal("d", inner.text);
				Assert.Equal("I", inner.parentElement().tagName.ToUpperInvariant());
				// Moving past the end stops at the end of the text.
				Assert.Equal(21, BodyRange(editor).move("character", 100));
			});
		}

		[Fact]
		public void MarkupPointerWalksAcrossElementsAndComments()
		{
			WithLoadedEditor((editor, gecko) =>
			{
				IHTMLElement second = editor.DocumentHTML.GetElementByID("second");
				var services = (IMarkupServices2)second.document;
				IMarkupPointer pointer;
				services.CreateMarkupPointer(out pointer);
				// AfterBegin puts the pointer just inside the second paragraph, before "ab".
				pointer.MoveAdjacentToElement(second, _ELEMENT_ADJACENCY.ELEM_ADJ_AfterBegin);

				var context = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None;
				IHTMLElement element = null;
				var seen = new System.Collections.Generic.List<string>();
				for (int i = 0; i < 6; i++)
				{
					// count goes in as the room in the buffer (10, more than any run here) and
					// comes back as the number of characters read.
					int count = 10;
					var chars = new char[10];
					pointer.Right(true, ref context, ref element, ref count, ref chars[0]);
					string what = context == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text ? new string(chars, 0, count)
						: element == null ? "" : element.tagName.ToLowerInvariant();
					seen.Add(context.ToString().Substring("CONTEXT_TYPE_".Length) + ":" + what);
				}
				// Each Right call moves past one item: a whole text run, the comment as an element
				// with no scope, and the i as separate enter and exit steps.
				Assert.Equal(new[] { "Text:ab", "NoScope:!", "EnterScope:i", "Text:cd", "ExitScope:i", "Text:ef" }, seen);

				IMarkupPointer start;
				services.CreateMarkupPointer(out start);
				// A second pointer at the start of the walk gives something to order the moved
				// pointer against.
				start.MoveAdjacentToElement(second, _ELEMENT_ADJACENCY.ELEM_ADJ_AfterBegin);
				bool isLeft = false;
				start.IsLeftOf(pointer, ref isLeft);
				Assert.True(isLeft);
				IHTMLElement scope = null;
				// After six steps the pointer sits after "ef", still inside the paragraph.
				pointer.CurrentScope(ref scope);
				Assert.Equal("second", scope.id);
			});
		}
	
		[Fact]
		public void HtmlTextOfARangePastTheFirstParagraphHoldsItsOwnText()
		{
			WithLoadedEditor((editor, gecko) =>
			{
				IHTMLTxtRange second = BodyRange(editor);
				second.moveToElementText(editor.DocumentHTML.GetElementByID("second"));
				// The htmlText of an element's text range includes the element's own tags and the
				// comment inside it.
				Assert.Equal("<p id=\"second\">ab<!--note--><i>cd</i>ef</p>", second.htmlText);

				IHTMLTxtRange across = BodyRange(editor);
				// 10 is after "Hello big ", so 7 characters take "world" from the first paragraph
				// and "ab" from the second; the regex strips every tag and the comment alike.
				across.move("character", 10);
				across.moveEnd("character", 7);
				Assert.Equal("worldab", across.text);
				Assert.Equal("worldab", System.Text.RegularExpressions.Regex.Replace(across.htmlText, "<[^>]*>", ""));
			});
		}

		[Fact]
		public void TextWithMarkupCharactersStaysTextWhenSetOrMadeBold()
		{
			WithLoadedEditor((editor, gecko) =>
			{
				IHTMLElement first = editor.DocumentHTML.GetElementByID("first");
				// Setting innerText keeps "<" and "&" as text rather than parsing them as markup.
				first.innerText = "if a<b & c";
				Assert.Equal("if a<b & cabcdef", editor.HtmlDocument2.GetBody().innerText);

				IHTMLTxtRange range = BodyRange(editor);
				// Offsets 3 to 6 of "if a<b & c" are "a<b".
				range.move("character", 3);
				range.moveEnd("character", 3);
				range.select();
				// SetSelectionBold toggles: the first call wraps the selection in strong, with "<"
				// escaped, the second takes it out again, and the text stays the same.
				Assert.True(editor.SetSelectionBold());
				Assert.Contains("<strong>a&lt;b</strong>", first.innerHTML);
				Assert.True(editor.SetSelectionBold());
				Assert.DoesNotContain("strong", first.innerHTML);
				Assert.Equal("if a<b & cabcdef", editor.HtmlDocument2.GetBody().innerText);

				IHTMLTxtRange end = BodyRange(editor);
				end.move("character", 10);
				// 10 is the end of the first paragraph; the tag-like text and the line break go in
				// literally.
				end.text = "<i>\r\n";
				Assert.Equal("if a<b & c<i>\r\nabcdef", editor.HtmlDocument2.GetBody().innerText);
			});
		}

		[Fact]
		public void StyleSetOverARepeatedPropertyKeepsOneValueAndTheRest()
		{
			WithLoadedEditor((editor, gecko) =>
			{
				GeckoHtmlElement first = gecko.Document.GetHtmlElementById("first");
				// Set through Gecko, so the attribute holds both color declarations as written.
				first.SetAttribute("style", "color:red;color:blue;background:url(http://example.org/a.png)");
				// Setting the property through the adaptor's style, named with a capital letter,
				// leaves a single color declaration with the new value and keeps background as it
				// was.
				editor.DocumentHTML.GetElementByID("first").style.SetAttribute("Color", "green", 0);
				Assert.Equal("color:green;background:url(http://example.org/a.png);", first.GetAttribute("style"));
				// a position is set in pixels, which is valid CSS
				editor.DocumentHTML.GetElementByID("first").style.SetPosTop(-12);
				Assert.Equal("-12px", first.Style.GetPropertyValue("top"));
			});
		}

		[Fact]
		public void MarkupPointersOnEitherSideOfAnEndTagAreInOrder()
		{
			WithLoadedEditor((editor, gecko) =>
			{
				IHTMLTxtRange d = BodyRange(editor);
				// 18 is after "Hello big worldabc", so the one character is "d", inside the i,
				// which parentElement returns.
				d.move("character", 18);
				d.moveEnd("character", 1);
				IHTMLElement italic = d.parentElement();
				var services = (IMarkupServices2)italic.document;
				IMarkupPointer inside, after;
				services.CreateMarkupPointer(out inside);
				services.CreateMarkupPointer(out after);
				inside.MoveAdjacentToElement(italic, _ELEMENT_ADJACENCY.ELEM_ADJ_BeforeEnd);
				after.MoveAdjacentToElement(italic, _ELEMENT_ADJACENCY.ELEM_ADJ_AfterEnd);

				// Both flags start opposite to the expected answers, so an IsLeftOf call that left
				// them untouched would fail the checks.
				bool insideIsLeft = false, afterIsLeft = true;
				inside.IsLeftOf(after, ref insideIsLeft);
				after.IsLeftOf(inside, ref afterIsLeft);
				Assert.True(insideIsLeft);
				Assert.False(afterIsLeft);
				// facing left after the end tag, the pointer is still in the paragraph, not the <i>
				IHTMLElement scope = null;
				after.CurrentScope(ref scope);
				Assert.Equal("second", scope.id);
			});
		}

		class RecordingDesigner : IHTMLEditDesigner
		{
			public readonly System.Collections.Generic.List<IHTMLEventObj> Seen = new System.Collections.Generic.List<IHTMLEventObj>();
			public int ClaimKeyCode;

			public int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
			{
				Seen.Add(e);
				// S_OK on a keypress of ClaimKeyCode claims it, so the editor does not handle it;
				// S_FALSE lets every other event through.
				return e.keyCode == ClaimKeyCode && e.EventType == "keypress" ? HRESULT.S_OK : HRESULT.S_FALSE;
			}

			/// <summary>
			/// The other hooks claim nothing.
			/// </summary>
			public int PostHandleEvent(int inEvtDispId, IHTMLEventObj e) { return HRESULT.S_FALSE; }
			public int TranslateAccelerator(int inEvtDispId, IHTMLEventObj e) { return HRESULT.S_FALSE; }
			public int PostEditorEventNotify(int inEvtDispId, IHTMLEventObj e) { return HRESULT.S_FALSE; }
		}

		[Fact]
		public void GeckoKeyAndMouseEventsReachTheEditDesigner()
		{
			WithLoadedEditor((editor, gecko) =>
			{
				var designer = new RecordingDesigner { ClaimKeyCode = (int)Keys.X };
				editor.SetEditDesigner(designer);
				GeckoNode text = gecko.Document.GetHtmlElementById("first").FirstChild;
				// Offset 2 of "Hello " puts the caret after "He"; of the typed "ax", only the "a"
				// goes in, since the designer claims the x keypress.
				gecko.ClickNode(text, 2);
				gecko.TypeText("ax");

				IHTMLEventObj down = designer.Seen.Find(e => e.EventType == "mousedown");
				// The mousedown's screen position must equal the browser's top-left corner on
				// screen; the host form sits off the diagonal, so swapped X and Y would not pass.
				System.Drawing.Point screen = gecko.PointToScreen(System.Drawing.Point.Empty);
				Assert.Equal(1, down.Button);
				Assert.Equal(screen.X, down.ScreenX);
				Assert.Equal(screen.Y, down.ScreenY);
				Assert.Equal("first", down.SrcElement.id);
				// Key events reach the designer with their key codes; only the keydown of A is
				// checked here.
				Assert.Contains(designer.Seen, e => e.EventType == "keydown" && e.keyCode == (int)Keys.A);
				// The keypress the designer claimed typed nothing; the other went in at the caret.
				Assert.Equal("Heallo big world", editor.DocumentHTML.GetElementByID("first").innerText);
			});
		}

		[Fact]
		public void CopyAndPasteGoThroughTheClipboard()
		{
			WithLoadedEditor((editor, gecko) =>
			{
				IHTMLTxtRange range = BodyRange(editor);
				range.move("character", 6);
				range.moveEnd("character", 3);
				range.select();
				// Copy puts the selection's plain text on the Windows Forms clipboard.
				Assert.True(editor.Copy());
				Assert.Equal("big", Clipboard.GetText());

				IHTMLTxtRange end = BodyRange(editor);
				// 15 is the end of the first paragraph; selecting the collapsed range there makes
				// Paste insert at that point.
				end.move("character", 15);
				end.select();
				Assert.True(editor.Paste());
				// The pasted HTML comes in behind a zero-width no-break space.
				Assert.Equal("Hello big world\uFEFFbigabcdef", editor.HtmlDocument2.GetBody().innerText);
			});
		}
	}
}
