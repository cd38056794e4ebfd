/*
 * Checks the USFM parser by feeding it tokens from the shared stylesheet and recording every sink
 * callback as a short string, so each test can compare the whole call sequence at once. Parse
 * always starts at MAT 1:0 and closes everything at the end. Two tests instead drive the parser
 * one token at a time, so they can read its State between tokens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Synozo.Tests.Synozo.Usfm
{
	/// <summary>
	/// The parser's callbacks, its state and its special tokens.
	/// </summary>
	[Collection("Projects")]
	public class UsfmParserTests : IDisposable
	{
		/// <summary>
		/// xUnit makes a new instance for each test and disposes it afterwards, so every test gets
		/// a fresh folder.
		/// </summary>
		private readonly UsfmFolder folder = new UsfmFolder();

		public void Dispose()
		{
			folder.Dispose();
		}

		/// <summary>Writes each callback as a short line.</summary>
		private class RecordingSink : UsfmParserSink
		{
			/// <summary>
			/// Entries use a compact form. A paragraph is its marker, and its end is a slash plus
			/// the marker. A trailing ? marks an unknown marker and " open" marks one without an
			/// end marker. Text is wrapped in single quotes.
			/// </summary>
			public readonly List<string> Calls = new List<string>();

			public override void StartBook(UsfmParserState state, string marker, string code) { Calls.Add("book " + code); }
			public override void EndBook(UsfmParserState state, string marker) { Calls.Add("/book"); }
			public override void Chapter(UsfmParserState state, string number, string marker, string altNumber, string pubNumber)
			{
				Calls.Add("c " + number + (altNumber != null ? " alt " + altNumber : "") + (pubNumber != null ? " pub " + pubNumber : ""));
			}
			public override void Verse(UsfmParserState state, string number, string marker, string altNumber, string pubNumber)
			{
				Calls.Add("v " + number + (altNumber != null ? " alt " + altNumber : "") + (pubNumber != null ? " pub " + pubNumber : "") +
					" @" + state.VerseRef);
			}
			public override void StartPara(UsfmParserState state, string marker, bool unknown) { Calls.Add(marker + (unknown ? "?" : "")); }
			public override void EndPara(UsfmParserState state, string marker) { Calls.Add("/" + marker); }
			public override void StartChar(UsfmParserState state, string marker, bool closed, bool unknown)
			{
				Calls.Add("char " + marker + (closed ? "" : " open") + (unknown ? "?" : ""));
			}
			public override void EndChar(UsfmParserState state, string marker) { Calls.Add("/char " + marker); }
			public override void StartNote(UsfmParserState state, string marker, string caller, string category, bool closed)
			{
				Calls.Add("note " + marker + " " + caller + (category != null ? " cat " + category : "") + (closed ? "" : " open"));
			}
			public override void EndNote(UsfmParserState state, string marker) { Calls.Add("/note " + marker); }
			public override void StartTable(UsfmParserState state) { Calls.Add("table"); }
			public override void EndTable(UsfmParserState state) { Calls.Add("/table"); }
			public override void StartRow(UsfmParserState state, string marker) { Calls.Add("row"); }
			public override void EndRow(UsfmParserState state, string marker) { Calls.Add("/row"); }
			public override void StartCell(UsfmParserState state, string marker, string align) { Calls.Add("cell " + marker + " " + align); }
			public override void EndCell(UsfmParserState state, string marker) { Calls.Add("/cell"); }
			public override void StartSidebar(UsfmParserState state, string marker, string category, bool closed)
			{
				Calls.Add("sidebar" + (category != null ? " cat " + category : "") + (closed ? "" : " open"));
			}
			public override void EndSidebar(UsfmParserState state, string marker) { Calls.Add("/sidebar"); }
			public override void Text(UsfmParserState state, string text) { Calls.Add("'" + text + "'"); }
			public override void Unmatched(UsfmParserState state, string marker) { Calls.Add("unmatched " + marker); }
			public override void Figure(UsfmParserState state, string marker, string desc, string file, string size, string loc, string copy, string caption, string reference)
			{
				Calls.Add("fig " + file + " " + caption);
			}
			public override void Link(UsfmParserState state, string marker, string display, string target) { Calls.Add("link " + display + ">" + target); }
			public override void OptBreak(UsfmParserState state) { Calls.Add("//"); }
		}

		private List<string> Parse(string usfm)
		{
			RecordingSink sink = new RecordingSink();
			// The starting reference is book 40, chapter 1, verse 0, so chapter and verse markers
			// move it from there.
			UsfmParser parser = new UsfmParser(folder.Stylesheet, UsfmToken.Tokenize(folder.Stylesheet, usfm),
				new VerseRef(40, 1, 0, ScrVers.English), sink);
			parser.ProcessTokens();
			// CloseAll ends whatever is still open after the last token, which is where the
			// trailing end callbacks in the expected lists come from.
			parser.CloseAll();
			return sink.Calls;
		}

		[Fact]
		public void CallbacksFollowTheBookInOrder()
		{
			// The id line's text belongs to the book, which ends when the chapter starts. The
			// note's fr and ft are recorded as open character styles because they have no end
			// markers. The // becomes an optional break.
			List<string> calls = Parse("\\id MAT t\r\n\\c 2\r\n\\p\r\n\\v 1 a \\nd b\\nd* c\\f + \\fr 2.1 \\ft d\\f* e//f\r\n\\q1 g \\add h");

			Assert.Equal(new[]
			{
				"book MAT", "'t '", "/book", "c 2", "p", "v 1 @MAT 2:1", "'a '", "char nd", "'b'", "/char nd", "' c'",
				"note f +", "char fr open", "'2.1 '", "/char fr", "char ft open", "'d'", "/char ft", "/note f", "' e'", "//", "'f '",
				"/p", "q1", "'g '", "char add open", "'h'", "/char add", "/q1"
			}, calls);
		}

		[Fact]
		public void ChapterAndVerseNumbersOfOtherKindsGoWithTheirMarkerNotTheText()
		{
			// ca and va are closed by their end markers, while cp and vp carry publishable
			// numbers. All four fold into the chapter or verse callback rather than appearing as
			// text.
			List<string> calls = Parse("\\c 3 \\ca 4\\ca* \\cp C\r\n\\p \\v 1 \\va 2\\va*\\vp 1a\\vp*text");

			Assert.Equal(new[] { "c 3 alt 4 pub C", "p", "v 1 alt 2 pub 1a @MAT 3:1", "'text'", "/p" }, calls);
		}

		[Fact]
		public void TableRowsAndCellsOpenAndCloseAroundTheirText()
		{
			// Consecutive tr rows share one table, which ends when a non-table paragraph starts.
			// An r in the cell marker gives align "end"; otherwise the align is "start".
			List<string> calls = Parse("\\tr \\th1 A \\thr2 B\r\n\\tr \\tc1 1 \\tcr2 2\r\n\\p x");

			Assert.Equal(new[]
			{
				"table", "row", "cell th1 start", "'A '", "/cell", "cell thr2 end", "'B '", "/cell", "/row",
				"row", "cell tc1 start", "'1 '", "/cell", "cell tcr2 end", "'2 '", "/cell", "/row", "/table", "p", "'x'", "/p"
			}, calls);
		}

		[Fact]
		public void SidebarHoldsItsParagraphsAndCategory()
		{
			// The cat inside esb is reported as the sidebar's category, not as text. With no esbe,
			// the sidebar callback reports it as not closed.
			List<string> calls = Parse("\\p a\r\n\\esb \\cat People\\cat*\r\n\\p b\r\n\\esbe\r\n\\p c");

			Assert.Equal(new[] { "p", "'a '", "/p", "sidebar cat People", "p", "'b '", "/p", "/sidebar", "p", "'c'", "/p" }, calls);
			Assert.Equal("sidebar open", Parse("\\esb \\p b")[0]);
		}

		[Fact]
		public void UnknownMarkerIsACharacterStyleWhenClosedElseAParagraph()
		{
			// The same unknown marker becomes a character style when its end marker follows.
			// Otherwise it ends the current paragraph and starts an unknown one.
			Assert.Equal(new[] { "p", "'a '", "char zz?", "'b'", "/char zz", "/p" }, Parse("\\p a \\zz b\\zz*"));
			Assert.Equal(new[] { "p", "'a '", "/p", "zz?", "'b'", "/zz" }, Parse("\\p a \\zz b"));
		}

		[Fact]
		public void FigureLinkAndStrayEndMarkerAreReportedAsSuch()
		{
			// The figure's fields go to Figure rather than Text, and the link is split at the bar
			// into display and target. The nd* with no open nd comes back through Unmatched.
			List<string> calls = Parse("\\p \\fig d|f.jpg|col|||Cap|1.1\\fig* \\link Gen|GEN 1:1\\link* x\\nd*");

			Assert.Equal(new[] { "p", "fig f.jpg Cap", "' '", "link Gen>GEN 1:1", "' x'", "unmatched nd*", "/p" }, calls);
		}

		[Fact]
		public void StateCarriesOpenCharacterStylesIntoTheNextList()
		{
			ScrStylesheet sty = folder.Stylesheet;
			UsfmParser parser = new UsfmParser(sty, UsfmToken.Tokenize(sty, "\\p \\v 1 \\wj a \\+nd b"), new VerseRef(), null);
			parser.ProcessTokens();

			Assert.Equal(new[] { sty.GetTag("wj"), sty.GetTag("nd") }, parser.State.CharTags.ToArray());
			Assert.Same(sty.GetTag("nd"), parser.State.CharTag);
			Assert.Equal(5, parser.Index);

			// The copy is taken before the next parser starts sharing parser.State, so it keeps
			// both open styles while that state changes.
			UsfmParserState copy = parser.State.Clone();
			UsfmParser next = new UsfmParser(sty, UsfmToken.Tokenize(sty, "c\\+nd* d"), parser.State, null);
			Assert.True(next.ProcessToken());
			Assert.True(next.ProcessToken());
			// The second token is the nested end marker; processing it pops nd and leaves wj
			// current.
			Assert.Equal("+nd*", next.Token.Marker);
			Assert.Same(sty.GetTag("wj"), next.State.CharTag);
			Assert.Equal(2, copy.CharTags.Count());
			Assert.True(next.ProcessToken());
			// After the last text token, ProcessToken returns false; the loop in the next test
			// stops on exactly that signal.
			Assert.False(next.ProcessToken());
		}

		[Fact]
		public void VerseTextExcludesNotesHeadingsAndSpecialText()
		{
			ScrStylesheet sty = folder.Stylesheet;
			// The heading, the alternate verse number and the footnote text are all text tokens,
			// but only the verse text "a" counts as IsVerseText.
			List<UsfmToken> tokens = UsfmToken.Tokenize(sty, "\\s Head\r\n\\p \\v 1 \\va 2\\va*a\\f + \\ft n\\f*");
			UsfmParser parser = new UsfmParser(sty, tokens, new VerseRef(40, 1, 0, ScrVers.English), null);
			List<string> verseText = new List<string>();
			while (parser.ProcessToken())
			{
				if (parser.Token.Type == UsfmTokenType.Text && parser.State.IsVerseText)
					verseText.Add(parser.Token.Text);
			}

			Assert.Equal(new[] { "a" }, verseText);
		}
	}
}
