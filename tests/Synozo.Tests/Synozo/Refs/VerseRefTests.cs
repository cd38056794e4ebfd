/*
 * Tests VerseRef against ScrVers.English from the test's VersificationFolder: parsing, validity,
 * bridges and segments, order and equality, and moving through the books of a BookSet. It also
 * covers how BookSet reads digit strings and summarises runs of books.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Synozo.Tests.Synozo.Refs
{
	/// <summary>
	/// References: parsing, validity against the versification, bridges and segments, order and
	/// equality, moving through a set of books.
	/// </summary>
	[Collection("Projects")]
	public class VerseRefTests : IDisposable
	{
		private readonly VersificationFolder folder = new VersificationFolder();

		public void Dispose()
		{
			folder.Dispose();
		}

		[Fact]
		public void BridgeIsParsedIntoItsVersesAndCheckedAgainstTheVersification()
		{
			VerseRef bridge = new VerseRef("PSA 119:175-176", ScrVers.English);
			Assert.True(bridge.Valid);
			Assert.True(bridge.HasMultiple);
			Assert.Equal(new[] { "PSA 119:175", "PSA 119:176" }, bridge.AllVerses().Select(v => v.ToString()));
			// BBBCCCVVV packs book, chapter and verse in three digits each, using the bridge's
			// first verse: 19, 119 and 175 give 19119175.
			Assert.Equal(19119175, bridge.BBBCCCVVV);

			// Invalid: verse 177 past Psalm 119's last verse of 176, chapter 151, and a bridge
			// that runs backwards. Verse 0 is valid.
			Assert.False(new VerseRef("PSA 119:176-177", ScrVers.English).Valid);
			Assert.False(new VerseRef("PSA 151:1", ScrVers.English).Valid);
			Assert.False(new VerseRef("PSA 3:5-4", ScrVers.English).Valid);
			Assert.True(new VerseRef("GEN 1:0", ScrVers.English).Valid);

			VerseRef segment = new VerseRef("MAT 5:3a", ScrVers.English);
			Assert.Equal("a", segment.Segment());
			// The string form pads each part to three digits and adds the segment: 040, 005, 003
			// and a. VerseNum leaves the segment out.
			Assert.Equal("040005003a", segment.BBBCCCVVVS);
			Assert.Equal(3, segment.VerseNum);
		}

		[Fact]
		public void TextThatIsNoReferenceThrowsVerseRefException()
		{
			// An unknown book throws, and the exception keeps the text. A reference without a
			// verse throws too, while a comma list of verses is parseable.
			VerseRefException e = Assert.Throws<VerseRefException>(() => new VerseRef("XYZ 1:1", ScrVers.English));
			Assert.Equal("XYZ 1:1", e.InvalidVerseRef);
			Assert.Throws<VerseRefException>(() => new VerseRef().Parse("GEN 1"));
			Assert.False(VerseRef.IsParseable("GEN one:1"));
			Assert.True(VerseRef.IsParseable("1SA 2:3,5"));
		}

		[Fact]
		public void EqualityIncludesTheVersificationSoMappingKeysStayApart()
		{
			var keys = new Dictionary<VerseRef, string>();
			// Equality includes the versification, so the same GEN 1:1 under two versifications
			// makes two keys. The numeric constructor finds the key made from text.
			keys[new VerseRef("GEN 1:1", ScrVers.English)] = "english";
			keys[new VerseRef("GEN 1:1", ScrVers.Unknown)] = "unknown";
			Assert.Equal(2, keys.Count);
			Assert.Equal("english", keys[new VerseRef(1, 1, 1, ScrVers.English)]);
			// A bridge is not equal to its first verse.
			Assert.NotEqual(new VerseRef("GEN 1:1", ScrVers.English), new VerseRef("GEN 1:1-2", ScrVers.English));
		}

		[Fact]
		public void ReferencesAreOrderedByBookChapterAndVerse()
		{
			VerseRef a = new VerseRef("GEN 50:26", ScrVers.English);
			VerseRef b = new VerseRef("EXO 1:1", ScrVers.English);
			Assert.True(a < b);
			Assert.True(b >= a);
			// A verse with a segment sorts after the same verse without one.
			Assert.True(new VerseRef("EXO 1:5", ScrVers.English) < new VerseRef("EXO 1:5a", ScrVers.English));
			Assert.Equal(0, a.CompareTo(a.Clone()));
		}

		[Fact]
		public void OverlappingVersesIncludeBridgesButNotOtherSegments()
		{
			// Ranges overlap when they share a verse number: 3-5 holds 5, so it meets 5a, and 1,4
			// and 2-4 share 4. Segments 5a and 5b of one verse do not overlap, and 1,3 against 2
			// shares nothing.
			Assert.True(VerseRef.AreOverlappingVersesRanges("3-5", "5a"));
			Assert.True(VerseRef.AreOverlappingVersesRanges("1,4", "2-4"));
			Assert.False(VerseRef.AreOverlappingVersesRanges("5a", "5b"));
			Assert.False(VerseRef.AreOverlappingVersesRanges("1,3", "2"));
			VerseRef bridge = new VerseRef("GEN 1:3-5", ScrVers.English);
			// The bridge 1:3-5 overlaps 1:4, which it holds, but not 2:4.
			Assert.False(bridge.OverlapsAny(null, new VerseRef("GEN 2:4", ScrVers.English)));
			Assert.True(bridge.OverlapsAny(null, new VerseRef("GEN 1:4", ScrVers.English)));
			Assert.True(new VerseRef("GEN 1:4", ScrVers.English).InRange(
				new VerseRef("GEN 1:3-5", ScrVers.English), new VerseRef("GEN 1:3-5", ScrVers.English), false));
		}

		[Fact]
		public void ChaptersAndBooksAreWalkedThroughTheBooksPresent()
		{
			// Digit n stands for book n, so "0101" selects 2 and 4, EXO and NUM.
			BookSet present = new BookSet("0101");
			Assert.Equal(new[] { 2, 4 }, present.SelectedBookNumbers);
			VerseRef vref = new VerseRef("EXO 40:3", ScrVers.English);
			// EXO 40 is the last chapter, so the next chapter is the next present book, NUM,
			// skipping book 3, which is not selected. The verse resets to 1.
			Assert.True(vref.NextChapter(present));
			Assert.Equal("NUM 1:1", vref.ToString());
			// Going back from NUM 1 reaches EXO 40, again at verse 1.
			Assert.True(vref.PreviousChapter(present));
			Assert.Equal("EXO 40:1", vref.ToString());
			// No selected book follows NUM, so NextBook fails.
			Assert.False(new VerseRef("NUM 3:1", ScrVers.English).NextBook(present));

			VerseRef last = new VerseRef("GEN 1:31", ScrVers.English);
			// After GEN 1:31, the last verse of the chapter, the next verse is GEN 2:1.
			Assert.True(last.NextVerse());
			Assert.Equal("GEN 2:1", last.ToString());
		}

		[Fact]
		public void BookSetSummaryJoinsRunsOfBooks()
		{
			BookSet books = new BookSet();
			foreach (string id in new[] { "GEN", "EXO", "LEV", "RUT", "MAT", "MRK" })
				books.Add(id);
			// Remove takes a book number, so EXO is converted from its id first.
			books.Remove(Canon.BookIdToNumber("EXO"));
			Assert.Equal("GEN, LEV, RUT, MAT, MRK", books.Summary());
			books.Add(2);
			// Once EXO is back, GEN, EXO and LEV form one run. MAT and MRK, though in a row, stay
			// listed apart.
			Assert.Equal("GEN-LEV, RUT, MAT, MRK", books.Summary());
			// Books holds one entry per book up to Canon.LastBook, not just the selected ones.
			Assert.Equal(Canon.LastBook, books.Books.Length);
		}
	}
}
