/*
 * Converts one chapter between USFM and XHTML through each of the editor's views and checks the
 * page each view gives and what it reads back. Chapter includes cases that must survive untouched:
 * an unclosed \bd, unknown markers, a stray \nd*, a bridged verse, a table, a sidebar and an
 * unclosed note at the end. Each check normalizes the text for the project first. Body wraps a
 * converter's output in a body element and cleans it as the editor does before reading it back.
 */
using System;
using System.Xml;
using Synozo.FormattedEditor;
using Synozo.ScriptureEditor;
using Synozo.Tests.Synozo.Usfm;
using Xunit;

namespace Synozo.Tests.Synozo.Editor
{
	/// <summary>
	/// The editor's views (the embedded Standard, Preview, StandardNotes and FormattedNotes) through
	/// ViewUsfmXhtmlConverter, as each pane of the editor converts its text.
	/// </summary>
	[Collection("Projects")]
	public class ScriptureViewTests : IDisposable
	{
		/// <summary>A chapter with most kinds of markup a book holds.</summary>
		const string Chapter =
			"\\id MAT Test book\r\n\\h Matthew\r\n\\mt1 The Gospel\r\n\\c 1 \\ca 2\\ca*\r\n\\cp A\r\n" +
			"\\s1 The genealogy \\it of\\it* Jesus\r\n\\r (Luke 3:23-38)\r\n\\p\r\n" +
			"\\v 1 \\va 1a\\va*\\vp 1b\\vp* The book of the \\nd Lord\\nd*,\\f + \\fr 1.1 \\fk genealogy: \\ft Or \\fq birth\\fq* story.\\f* the son of David,\\x - \\xo 1.1: \\xt 2Sam 7:12\\x* here.\r\n" +
			"\\v 2 Isaac, \\nd Isaac \\+w father\\+w* of Jacob\\nd* and \\bd unclosed bold\r\n\\b\r\n\\q1\r\n" +
			"\\v 3 Poetry line one//with a break\r\n\\q2 line two \\wj words of Jesus\\wj*\r\n" +
			"\\m \\zz unknown\\zz* and\r\n\\zq unknown para\r\n\\p A stray end\\nd* marker.\r\n" +
			"\\v 4 See \\link Mark 1|prj:ABC.MRK.1.1\\link* and \\fig A map|map.jpg|col||(c) Me|The map|1.4\\fig*here.\r\n" +
			"\\tr \\th1 Tribe \\th2 Number\r\n\\tr \\tc1 Judah \\tcr2 74,600\r\n" +
			"\\p\r\n\\v 5-6 Bridged \\f + \\cat People\\cat* \\fr 1.5 \\ft a note\\f* verses.\r\n" +
			"\\esb \\cat History\\cat*\r\n\\ms Sidebar title\r\n\\p Sidebar text.\r\n\\esbe\r\n" +
			"\\p\r\n\\v 7 Ends \\f - \\ft unclosed note\r\n\\v 8 After.";

		private readonly UsfmFolder folder = new UsfmFolder();
		/// <summary>
		/// Built for each test with true, which includes the built-in views; converters and the
		/// Preview check take views from it by name.
		/// </summary>
		private readonly ScriptureViewSource views = new ScriptureViewSource(true);

		public void Dispose()
		{
			folder.Dispose();
		}

		private ViewUsfmXhtmlConverter Converter(string viewName)
		{
			// Works on the fixture's project for book number 40, the same number every
			// NormalizeUsfm call here passes, with no annotation sources.
			return new ViewUsfmXhtmlConverter(views.GetViewByName(viewName), folder.ScrText, 40, new AnnotationSource[0]);
		}

		/// <summary>The page's body as the editor reads it back (CleanHtml of its outer HTML).</summary>
		private static string Body(string xhtml)
		{
			return XHtmlGenerator.CleanHtml("<body>" + xhtml + "</body>");
		}

		[Fact]
		public void EachEditableViewGivesTheChapterBackUnchanged()
		{
			// The expected text is the normalized chapter, not Chapter itself, because the round
			// trip returns normalized USFM.
			string usfm = UsfmToken.NormalizeUsfm(folder.ScrText, 40, Chapter);
			foreach (string viewName in new[] { "Standard", "StandardNotes", "FormattedNotes" })
			{
				ViewUsfmXhtmlConverter converter = Converter(viewName);
				string xhtml = converter.UsfmToXhtml(usfm);
				// Each of these three views must both claim to be reversible and return the text
				// exactly.
				Assert.True(converter.Reversible);
				Assert.Equal(usfm, converter.XhtmlToUsfm(Body(xhtml)));
			}
		}

		[Fact]
		public void StandardViewMarksTheTextAsTheEditorReadsIt()
		{
			XmlDocument page = new XmlDocument();
			page.LoadXml(Body(Converter("Standard").UsfmToXhtml(UsfmToken.NormalizeUsfm(folder.ScrText, 40, Chapter))));

			// verses, chapters and the book line carry their places; the book is chapter 1's
			Assert.Equal("3", page.SelectSingleNode("//*[@id='cv1_3']").InnerText);
			Assert.Equal("MAT Test book ", page.SelectSingleNode("//*[@id='cv1_0']").InnerText);
			// The text has only chapter 1, so there is no chapter 2 start.
			Assert.Null(page.SelectSingleNode("//*[@id='cv2_0']"));
			// a closed character style, a nested one and an unclosed one
			Assert.NotNull(page.SelectSingleNode("//span[@class='usfm_nd usfmclosed']/span[@class='usfm_w usfmclosed nested']"));
			Assert.Equal("unclosed bold", page.SelectSingleNode("//span[@class='usfm_bd usfmopen']").InnerText.Trim());
			// a note is its caller, numbered in the text, holding the note's USFM
			XmlNode caller = page.SelectSingleNode("//span[@id='caller_2']");
			Assert.Contains("caller", caller.Attributes["class"].Value.Split(' '));
			// caller_2 is the second note, the cross reference. Its comment starts with the five
			// characters usfm:, which are skipped before the note's USFM is unescaped.
			Assert.Equal("\\x - \\xo 1.1: \\xt 2Sam 7:12\\x*", XsltExtensions.UnescapeComment(caller.SelectSingleNode("comment()").Value.Substring(5)));
			// the figure's link names its file; markers the stylesheet lacks are marked
			Assert.Equal("link:fig:map.jpg", page.SelectSingleNode("//span[@class='figlink']/comment()").Value);
			Assert.NotNull(page.SelectSingleNode("//div[contains(@class, 'usfm_zq') and contains(@class, 'unknown')]"));
		}

		[Fact]
		public void NotesViewsLetOnlyTheNotesTextBeEdited()
		{
			string usfm = UsfmToken.NormalizeUsfm(folder.ScrText, 40, Chapter);
			ViewUsfmXhtmlConverter converter = Converter("StandardNotes");
			string xhtml = converter.UsfmToXhtml(usfm);
			XmlDocument page = new XmlDocument();
			page.LoadXml(Body(xhtml));

			// The chapter's four notes give four editable spans: the footnote and cross reference
			// of verse 1, the note of verses 5-6 and the unclosed note of verse 7.
			XmlNodeList editable = page.SelectNodes("//span[@class='editabletext']");
			Assert.Equal(4, editable.Count);
			// An editable span starts with a no-break space and leaves out the note's opening
			// marker, its caller and its end marker.
			Assert.Equal("\u00A0\\xo 1.1: \\xt 2Sam 7:12", editable[1].InnerText);
			// the scripture text is no visible text of the pane
			Assert.DoesNotContain("Poetry", page.DocumentElement.InnerText);
			// The third note's label names the bridged verses it belongs to.
			Assert.Equal("1:5-6 ", page.SelectSingleNode("//span[@id='callee_3']/span[@class='notelabel exclude']").InnerText);

			// Changing the text in a note's span changes only that note in the USFM read back.
			string edited = converter.XhtmlToUsfm(Body(xhtml.Replace("\\ft a note", "\\ft an edited note")));
			Assert.Equal(usfm.Replace("\\ft a note", "\\ft an edited note"), edited);
		}

		[Fact]
		public void ReverseReadsThePageAsEditingLeavesIt()
		{
			// Enter's line break with its paragraph comment and byte order mark, no-break spaces,
			// text typed into a verse number (excluded) and an empty editable note with its padding
			string page = "<body><div class=\"usfm_p usfmopen\">" +
				"<span class=\"usfm_v verse exclude\">1x</span><!--usfm:" + XsltExtensions.EscapeComment("\\v 1 ") + "-->One<br/>" +
				"<!--usfm:" + XsltExtensions.EscapeComment("\\q1 ") + "-->\uFEFFtwo\u00A0\u00A0three " +
				"<span class=\"usfm_nd usfmclosed\">God</span><span class=\"note usfm_f\"><span class=\"notecallee exclude\">a</span>" +
				"<!--usfm:" + XsltExtensions.EscapeComment("\\f + ") + "--><span class=\"editabletext\">\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0</span>" +
				"<!--usfm:" + XsltExtensions.EscapeComment("\\f*") + "--></span></div></body>";

			// Trace: the div gives \p, and the verse number comes from its comment, so the 1x
			// typed into the excluded span is dropped. The <br/> with the \q1 comment starts a new
			// paragraph; the byte order mark goes and the two no-break spaces become one space.
			// The excluded callee a is dropped, and the empty note's padding disappears, leaving
			// \f + \f*.
			Assert.Equal("\\p\r\n\\v 1 One\r\n\\q1 two three \\nd God\\nd*\\f + \\f*", Converter("Standard").XhtmlToUsfm(page));
		}

		/// <summary>An annotation source with one annotation per verse it is given.</summary>
		private sealed class Marks : AnnotationSource
		{
			public readonly System.Collections.Generic.Dictionary<string, Annotation> Verses =
				new System.Collections.Generic.Dictionary<string, Annotation>();

			public System.Collections.Generic.IEnumerable<Annotation> GetAnnotations(string textName, VerseRef verseRef, string usfm)
			{
				Annotation mark;
				// Returns the one annotation stored under the verse's reference string, or an
				// empty array.
				return Verses.TryGetValue(verseRef.ToString(), out mark) ? new[] { mark } : new Annotation[0];
			}

			// asks for the verse's USFM
			public System.Collections.Generic.IEnumerable<Annotation> GetAnnotations(string textName, VerseRef verseRef) { return null; }
			public string GetCss(double zoom) { return ".annot_mark { color: red; }"; }
			public bool MaintainSelectionsOnWordBoundaries() { return true; }
			public event EventHandler<AnnotationsChangedEventArgs> AnnotationsChanged;
			public void AssignVerses(string textName, System.Collections.Generic.List<VerseRef> verses) { }
		}

		/// <summary>
		/// An annotation with the fixed style mark, unread status and an icon. The page shows these
		/// as the class annot_mark unread and an img of the icon.
		/// </summary>
		private sealed class Mark : Annotation
		{
			public ScriptureSelection ScriptureSelection { get; set; }
			public ScriptureSelection RecalculatedScriptureSelection { get; set; }
			public string Style { get { return "mark"; } }
			public global::Utilities.Enum<global::Synozo.ProjectComments.NoteType> Type { get { return global::Synozo.ProjectComments.NoteType.Unspecified; } }
			public string Icon { get { return "file:///mark.png"; } }
			public global::Synozo.ProjectComments.TagIcons.TagReadStatus ReadStatus { get { return global::Synozo.ProjectComments.TagIcons.TagReadStatus.Unread; } }
			public string HoverText { get { return "a mark"; } }
			public bool Click(int button, bool onIcon, System.Windows.Forms.Control control, System.Drawing.Point point) { return false; }
		}

		[Fact]
		public void AnnotationsMarkTheirWordsOrTheirVerse()
		{
			string usfm = UsfmToken.NormalizeUsfm(folder.ScrText, 40, UsfmFolder.Matthew);
			var marks = new Marks();
			// The mark for this verse starts at offset 12, the length of \v 3 Poetry , the verse's
			// USFM up to line.
			VerseRef verse3 = new VerseRef("MAT 1:3", folder.ScrText.Versification);
			// "line" in "\v 3 Poetry line \add added\add* here." (the selection kept from before the
			// text changed says "lime"; the one recalculated since is taken)
			marks.Verses["MAT 1:3"] = new Mark
			{
				ScriptureSelection = new ScriptureSelection(verse3, "lime", 12, "Poetry ", " "),
				RecalculatedScriptureSelection = new ScriptureSelection(verse3, "line", 12, "Poetry ", " ")
			};
			// A selection of the verse alone, without text, marks the whole verse with an empty
			// span that holds only the icon.
			marks.Verses["MAT 1:2"] = new Mark { ScriptureSelection = new ScriptureSelection(new VerseRef("MAT 1:2", folder.ScrText.Versification)) };
			var converter = new ViewUsfmXhtmlConverter(views.GetViewByName("Standard"), folder.ScrText, 40, new AnnotationSource[] { marks });
			System.Collections.Generic.Dictionary<string, Annotation> mapped = null;
			// The map runs from the key in each mark span's last child to its annotation.
			converter.AnnotationsMapped += (s, e) => mapped = e.AnnotationMap;

			string xhtml = converter.UsfmToXhtml(usfm);
			XmlDocument page = new XmlDocument();
			page.LoadXml(Body(xhtml));
			XmlNode word = page.SelectSingleNode("//span[@class='annot_mark unread' and contains(., 'line')]");
			Assert.Equal("line", word.InnerText);
			Assert.Same(marks.Verses["MAT 1:3"], mapped[word.LastChild.Value]);
			XmlNode verse = page.SelectSingleNode("//span[@class='annot_mark unread' and not(text())]");
			Assert.Equal("file:///mark.png", verse.SelectSingleNode("img/@src").Value);
			Assert.Same(marks.Verses["MAT 1:2"], mapped[verse.LastChild.Value]);
			Assert.Contains(".annot_mark { color: red; }", converter.GetCss(1));
			// The marks on the page still read back as the unchanged USFM.
			Assert.Equal(usfm, converter.XhtmlToUsfm(Body(xhtml)));
		}

		[Fact]
		public void PreviewViewCannotBeEdited()
		{
			ViewUsfmXhtmlConverter converter = Converter("Preview");
			// Preview cannot be read back; it draws the figure as a picture, and its page body is
			// read-only.
			Assert.False(converter.Reversible);
			Assert.Contains("<img class=\"picture\"", converter.UsfmToXhtml(UsfmToken.NormalizeUsfm(folder.ScrText, 40, Chapter)));
			Assert.True(views.GetViewByName("Preview").Settings.BodyReadonly);
		}

		[Fact]
		public void CssHasAClassPerMarkerSizedAtTheZoom()
		{
			// With size 10 and zoom 2.0, the body gets 10 × 2 = 20pt; these settings also give it
			// right-to-left direction.
			string css = CSSCreator.CreateCSS(folder.Stylesheet, "Charis", "", "en", 10, true, 2.0, false);
			Assert.Contains("body { font-family: \"Charis\"; font-size: 20pt; direction: rtl; }", css);
			Assert.Contains(".usfm_nd { font-variant: small-caps; }", css);
			// \p: 12pt at a 10pt project font and zoom 2
			string p = css.Substring(css.IndexOf(".usfm_p {", StringComparison.Ordinal));
			Assert.StartsWith(".usfm_p { font-size: 20pt; display: block; text-indent: 0.125in;", p);
			// \q1's left margin is the starting side's, the right one in a right-to-left text
			Assert.Contains("margin-right: 1.25in; text-indent: -1.25in;", css.Substring(css.IndexOf(".usfm_q1 {", StringComparison.Ordinal)));
		}

		[Fact]
		public void ViewWithOnlyACssFileAndNoDefaultViewIsNotListed()
		{
			string dir = System.IO.Path.Combine(folder.Path, "Views");
			System.IO.Directory.CreateDirectory(dir);
			System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "Plain.css"), "p { }");
			// With false and only the new folder listed, a folder holding just a CSS file gives no
			// view and no localization keys.
			var source = new ScriptureViewSource(false, new System.Collections.Generic.List<string>(), new System.Collections.Generic.List<string> { dir });

			Assert.Empty(source.GetAllViews());
			Assert.Empty(source.GetLocKeys());
		}
	}
}
