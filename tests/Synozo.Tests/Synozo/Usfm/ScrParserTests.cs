/*
 * Tests the ScrParser of the UsfmFolder test project, using book 40 in English versification. It
 * covers plain verse text, verse USFM and tokens, walking verses forward and backward, and
 * extracting a verse range. It covers chapter verse text, text tokens for checks with figure
 * captions, note starts and table cells, and publishable vernacular ranges whose offsets point
 * into the verse USFM. It also covers reference settings read from the book's markers. Each test
 * reads the same fresh project made by the folder and removed by Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Synozo.Tests.Synozo.Usfm
{
	/// <summary>
	/// A project's verses, ranges, text tokens and vernacular ranges through its ScrParser.
	/// </summary>
	[Collection("Projects")]
	public class ScrParserTests : IDisposable
	{
		private readonly UsfmFolder folder = new UsfmFolder();

		public void Dispose()
		{
			folder.Dispose();
		}

		/// <summary>
		/// Builds the reference by book number, with 40 being the book every test here reads.
		/// </summary>
		private static VerseRef Mat(int chapter, int verse)
		{
			return new VerseRef(40, chapter, verse, ScrVers.English);
		}

		[Fact]
		public void VerseTextLeavesOutNotesFiguresAndMarkers()
		{
			ScrParser parser = folder.ScrText.Parser;

			Assert.Equal("The book of the Lord begins. ", parser.GetVerseText(Mat(1, 1)));
			Assert.Equal("Text after. ", parser.GetVerseText(Mat(1, 4)));
			Assert.Equal("A bridge. ", parser.GetVerseText(Mat(2, 3)));
			// A verse not in the text gives an empty string here, while GetVerseUsfm below gives
			// null for a missing verse.
			Assert.Equal("", parser.GetVerseText(Mat(2, 9)));
			// Verse 2:2 exists as part of the bridge 2:2-3.
			Assert.True(parser.VerseExists(Mat(2, 2)));
		}

		[Fact]
		public void VerseUsfmAndTokensRunFromTheVerseMarkerToTheNext()
		{
			ScrParser parser = folder.ScrText.Parser;

			// The USFM runs from the verse marker up to the next verse, so it takes in the cross
			// reference and the \q1 that follows.
			Assert.Equal("\\v 2 Abraham was the father.\\x - \\xo 1:2 \\xt Gen 21:3\\x* \\q1 ",
				parser.GetVerseUsfmText(Mat(1, 2), true, true));
			VerseTokens tokens = parser.GetVerseTokens(Mat(1, 3), true, true);
			Assert.Equal("MAT 1:3", tokens.VerseRef.ToString());
			// Traced on "\v 3 Poetry line \add added\add* here. \p": verse, text, the \add
			// character marker, text, its end marker, text, and the paragraph marker.
			Assert.Equal(new[] { UsfmTokenType.Verse, UsfmTokenType.Text, UsfmTokenType.Character, UsfmTokenType.Text,
				UsfmTokenType.End, UsfmTokenType.Text, UsfmTokenType.Paragraph }, tokens.Tokens.Select(t => t.Type).ToArray());
			Assert.Null(parser.GetVerseUsfm(Mat(1, 9), true, true));
		}

		[Fact]
		public void VersesAfterAndBeforeAReferenceComeInReadingOrder()
		{
			ScrParser parser = folder.ScrText.Parser;

			// The walk starts after 1:3 and takes in chapter 2's verse 0 and the bridge 2:2-3 as
			// single entries.
			Assert.Equal(new[] { "MAT 1:4", "MAT 2:0", "MAT 2:1", "MAT 2:2-3" },
				parser.VerseUsfmAfter(Mat(1, 3)).Select(v => v.VerseRef.ToString()));
			List<VerseUsfm> before = parser.VerseUsfmBefore(Mat(2, 1)).ToList();
			// The walk before 2:1 runs backward, so the nearest verse, 2:0, comes first; its USFM
			// is just the chapter and paragraph markers.
			Assert.Equal(new[] { "MAT 2:0", "MAT 1:4", "MAT 1:3" }, before.Take(3).Select(v => v.VerseRef.ToString()));
			Assert.Equal("\\c 2 \\p ", before[0].Usfm);
		}

		[Fact]
		public void VerseRangeUsfmHoldsTheVersesOfTheRange()
		{
			string usfm = folder.ScrText.GetText(40);

			// The result holds verses 1:2 through 1:3, each up to the next verse marker, so the \p
			// after verse 3 is kept.
			string range = folder.ScrText.Parser.ExtractVerseRangeUsfm(usfm, Mat(1, 0), Mat(1, 2), Mat(1, 3));

			Assert.Equal("\\v 2 Abraham was the father.\\x - \\xo 1:2 \\xt Gen 21:3\\x* \\q1 " +
				"\\v 3 Poetry line \\add added\\add* here. \\p ", range);
		}

		[Fact]
		public void VersesOfAChapterAreEnumeratedWithTheirPlainText()
		{
			List<VerseText> verses = folder.ScrText.Parser.VerseText(40, 1, true).ToList();

			Assert.Equal(new[] { "MAT 1:1", "MAT 1:2", "MAT 1:3", "MAT 1:4" }, verses.Select(v => v.VerseRef.ToString()));
			// Verse 3's plain text drops the \add markers but keeps the word they mark.
			Assert.Equal("Poetry line added here. ", verses[2].Text);
			Assert.Equal(new[] { "MAT 2:1", "MAT 2:2-3" }, folder.ScrText.Parser.VerseText(40, 2, true).Select(v => v.VerseRef.ToString()));
		}

		[Fact]
		public void TextTokensForChecksTakeTheFigureCaptionFromItsCaptionField()
		{
			List<SynozoTextToken> tokens = folder.ScrText.Parser.GetTextTokens(40, 1, true);

			// The caption is the only token with the en_US locale.
			SynozoTextToken caption = tokens.Single(t => t.Locale == "en_US");
			Assert.Equal("The caption ", caption.Text);
			Assert.Equal("040001004", caption.ScrRefString);
			Assert.Equal("(c) Me ", caption.PrevToken.Text);
			Assert.Equal("1.4 ", caption.NextToken.Text);
			Assert.DoesNotContain(tokens, t => t.Text.StartsWith("1.4-5"));

			// a note opening on a marker gets an empty token marking its start
			SynozoTextToken noteStart = tokens.First(t => t.TextType == TextType.Note);
			Assert.Equal("", noteStart.Text);
			Assert.True(noteStart.IsNoteStart);
			Assert.Equal("1.1 ", noteStart.NextToken.Text);
			Assert.Equal("fr", noteStart.NextToken.StyleName);
			SynozoTextToken verseOne = tokens.Single(t => t.TextType == TextType.VerseNumber && t.Text == "1");
			// Verse 1's number is preceded by an empty token that marks the start of its
			// paragraph.
			Assert.Equal("", verseOne.PrevToken.Text);
			Assert.True(verseOne.PrevToken.IsParagraphStart);
			// The tokens are linked in a chain whose ends have no neighbours.
			Assert.Null(tokens[0].PrevToken);
			Assert.Null(tokens[tokens.Count - 1].NextToken);
		}

		[Fact]
		public void TextTokensMarkTheFirstTextOfEachTableCell()
		{
			ScrText scrText = folder.ScrText;
			List<UsfmToken> usfm = UsfmToken.Tokenize(scrText, 40, "\\c 1 \\tr \\tc1 a \\tc2 b \\nd c\\nd*");

			List<SynozoTextToken> tokens = scrText.Parser.GetTextTokens(Mat(1, 0), usfm);

			Assert.Equal(new[] { "a ", "b ", "c" }, tokens.Where(t => t.Text != "" && t.TextType == TextType.Verse).Select(t => t.Text));
			// "a " and "b " open cells \tc1 and \tc2; "c" is inside \nd in the same cell, so it
			// does not start one.
			Assert.Equal(new[] { true, true, false },
				tokens.Where(t => t.Text != "" && t.TextType == TextType.Verse).Select(t => t.IsCellStart));
		}

		[Fact]
		public void PublishableVernacularRangesSkipNonvernacularTextAndGiveTheCaption()
		{
			ScrText scrText = folder.ScrText;
			List<UsfmToken> tokens = scrText.Parser.GetUsfmTokens(Mat(1, 0), true, true);

			List<ScriptureSelection> ranges = ScrParser.GetPublishableVernacularRanges(tokens,
				new ScrParserState(scrText, Mat(1, 0))).ToList();

			// The \id text and the footnote's "1.1 " reference are not publishable vernacular
			// text.
			Assert.DoesNotContain(ranges, r => r.SelectedText == "Test book " || r.SelectedText == "1.1 ");
			ScriptureSelection nd = ranges.Single(r => r.SelectedText == "Lord");
			Assert.Equal("MAT 1:1", nd.VerseRef.ToString());
			// StartPosition is an offset into verse 1's USFM: 5 characters for "\v 1 ", 16 for
			// "The book of the " and 4 for "\nd ", which gives 25.
			Assert.Equal("\\v 1 The book of the \\nd ".Length, nd.StartPosition);
			ScriptureSelection caption = ranges.Single(r => r.SelectedText == "The caption");
			Assert.Equal("MAT 1:4", caption.VerseRef.ToString());
			string verseUsfm = scrText.Parser.GetVerseUsfmText(Mat(1, 4), true, true);
			// The caption's offset is counted the same way inside verse 1:4's USFM, so slicing
			// that USFM at it gives the caption text.
			Assert.Equal("The caption", verseUsfm.Substring(caption.StartPosition, "The caption".Length));
		}

		[Fact]
		public void OffsetsOfTheTextBeforeVerseOneFindItInVerseZerosUsfm()
		{
			ScrText scrText = folder.ScrText;
			List<UsfmToken> tokens = scrText.Parser.GetUsfmTokens(Mat(1, 0), true, true);

			ScriptureSelection heading = ScrParser.GetPublishableVernacularRanges(tokens,
				new ScrParserState(scrText, Mat(1, 0))).Single(r => r.SelectedText.StartsWith("The beginning"));

			// Text before verse 1 belongs to verse 0, and its offset is counted in verse 0's USFM.
			Assert.Equal("MAT 1:0", heading.VerseRef.ToString());
			string verseUsfm = scrText.Parser.GetVerseUsfmText(Mat(1, 0), true, true);
			Assert.Equal("The beginning", verseUsfm.Substring(heading.StartPosition, "The beginning".Length));
		}

		[Fact]
		public void ReferenceSettingsAreReadFromTheBooksMarkers()
		{
			ScriptureReferenceSettings settings = folder.ScrText.ReferenceSettings;
			// The separator set here does not survive: after the update it reads ":".
			settings.ChapterVerseSeparator = ".";

			settings.UpdateDataFromScrTextMarkers(true);

			BookNameInfo names = settings.BookNames[40];
			Assert.Equal("Mat", names.Abbreviation);
			Assert.Equal("Matthew", names.ShortName);
			Assert.Equal("The Gospel of Matthew", names.LongName);
			Assert.Equal(":", settings.ChapterVerseSeparator);
			Assert.Equal("", settings.FinalPunctuation);
		}
	}
}
