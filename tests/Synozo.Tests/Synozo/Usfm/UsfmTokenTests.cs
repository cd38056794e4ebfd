/*
 * Checks how USFM is split into tokens and laid back out. Each token carries a type, a marker,
 * data and an end marker. Joining the tokens gives the input back with line breaks turned into
 * spaces, and normalizing yields the same result when run twice.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Synozo.Tests.Synozo.Usfm
{
	/// <summary>
	/// Tokenizing and normalizing USFM through the shipped stylesheet.
	/// </summary>
	[Collection("Projects")]
	public class UsfmTokenTests : System.IDisposable
	{
		private readonly UsfmFolder folder = new UsfmFolder();

		public void Dispose()
		{
			folder.Dispose();
		}

		[Fact]
		public void BookTokenizesIntoMarkersWithDataAndTextAndJoinsBack()
		{
			List<UsfmToken> tokens = UsfmToken.Tokenize(folder.ScrText, 40, UsfmFolder.Matthew);

			UsfmToken book = tokens[0];
			Assert.Equal(UsfmTokenType.Book, book.Type);
			Assert.Equal("MAT", book.Data[0]);
			// The id's text keeps a trailing space because the line break after it became a space.
			Assert.Equal("Test book ", tokens[1].Text);
			UsfmToken chapter = tokens.First(t => t.Type == UsfmTokenType.Chapter);
			Assert.Equal("1", chapter.Data[0]);
			UsfmToken note = tokens.First(t => t.Type == UsfmTokenType.Note);
			Assert.Equal(new[] { "f", "+", "f*" }, new[] { note.Marker, note.Data[0], note.EndMarker });
			UsfmToken nd = tokens.First(t => t.Marker == "nd");
			Assert.Equal(UsfmTokenType.Character, nd.Type);
			Assert.Equal("nd*", nd.EndMarker);
			Assert.Contains(tokens, t => t.Type == UsfmTokenType.End && t.Marker == "nd*");
			Assert.Equal("2-3", tokens.Last(t => t.Type == UsfmTokenType.Verse).Data[0]);
			// line breaks count as spaces; the tokens give the text back
			Assert.Equal(UsfmFolder.Matthew.Replace("\r\n", " "), UsfmToken.ToUsfm(tokens));
		}

		[Fact]
		public void NormalizingLaysOutOneLinePerParagraphAndVerseAndIsStable()
		{
			string messy = "\\id MAT x\n\\c 1 \\p \\v 1  In   the\tbeginning \\v 2 Next.\r\n\r\n";

			string normalized = UsfmToken.NormalizeUsfm(folder.Stylesheet, messy, false);

			// Every paragraph, chapter and verse marker starts a new CRLF line. Runs of whitespace
			// collapse to one space, and trailing line breaks are dropped.
			Assert.Equal("\\id MAT x\r\n\\c 1\r\n\\p\r\n\\v 1 In the beginning\r\n\\v 2 Next.", normalized);
			Assert.Equal(normalized, UsfmToken.NormalizeUsfm(folder.ScrText, 40, normalized));
		}

		[Fact]
		public void PreservedWhitespaceIsKeptInTheText()
		{
			string usfm = "\\p\r\n\\v 1 Two  spaces\r\n";

			Assert.Equal(usfm, UsfmToken.NormalizeUsfm(folder.Stylesheet, usfm, true));
			// With whitespace preserved, the verse text token keeps both spaces and the line
			// break. Index 2 is that text, after the p and v tokens.
			Assert.Equal("Two  spaces\r\n", UsfmToken.Tokenize(folder.Stylesheet, usfm, true)[2].Text);
		}

		[Fact]
		public void RightToLeftTextGetsOneMarkAfterEachVerseNumber()
		{
			string once = UsfmToken.NormalizeUsfm(folder.Stylesheet, "\\p \\v 1 a \\v 2 b", false, true);

			// U+200F goes right after each verse number. Running AddRtlAsNeeded on the result adds
			// no second mark, and with false it leaves the text as it is.
			Assert.Equal("\\p\r\n\\v 1 \u200Fa\r\n\\v 2 \u200Fb", once);
			Assert.Equal(once, UsfmToken.AddRtlAsNeeded(once, true));
			Assert.Equal("\\v 1 a", UsfmToken.AddRtlAsNeeded("\\v 1 a", false));
		}

		[Fact]
		public void NestedAndUnknownMarkersKeepTheirOwnEndMarkers()
		{
			List<UsfmToken> tokens = UsfmToken.Tokenize(folder.Stylesheet, "\\wj a \\+nd b\\+nd*\\wj* \\zz c\\zz*");

			// A nested + marker keeps the plus in its end marker, and an unknown zz still gets zz*
			// as its end marker.
			Assert.Equal("+nd*", tokens.Single(t => t.Marker == "+nd").EndMarker);
			Assert.Contains(tokens, t => t.Type == UsfmTokenType.End && t.Marker == "+nd*");
			UsfmToken unknown = tokens.Single(t => t.Marker == "zz");
			Assert.Equal(UsfmTokenType.Unknown, unknown.Type);
			Assert.Equal("zz*", unknown.EndMarker);
		}

		[Fact]
		public void TokensAreEqualByValueAsTheDiffCompares()
		{
			List<UsfmToken> first = UsfmToken.Tokenize(folder.Stylesheet, "\\v 1 a \\f + b\\f*");
			List<UsfmToken> second = UsfmToken.Tokenize(folder.Stylesheet, "\\v 1 a \\f + b\\f*");
			List<UsfmToken> other = UsfmToken.Tokenize(folder.Stylesheet, "\\v 1 a \\f - b\\f*");

			Assert.Equal(first, second);
			Assert.NotEqual(first, other);
		}

		[Fact]
		public void RegularizeSpacesKeepsNoBreakSpaces()
		{
			// Line breaks and tabs become plain spaces and runs collapse to one, but U+00A0 stays
			// in place.
			Assert.Equal(" a b\u00A0c ", UsfmToken.RegularizeSpaces("\r\n a \t b\u00A0c  "));
		}
	}
}
