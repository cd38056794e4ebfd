/*
 * Tests VerseRefRangeParser, which turns reference text into ranges, and ReferenceRange and
 * VerseRange, which write ranges back as text. Each test has its own VersificationFolder, which
 * holds the files behind ScrVers.English.
 */
using System;
using System.Linq;
using Xunit;

namespace Synozo.Tests.Synozo.Refs
{
	/// <summary>
	/// Ranges of references: parsed from text, and written back as text.
	/// </summary>
	[Collection("Projects")]
	public class ReferenceRangeTests : IDisposable
	{
		private readonly VersificationFolder folder = new VersificationFolder();

		public void Dispose()
		{
			folder.Dispose();
		}

		[Fact]
		public void RangeTextIsParsedIntoRanges()
		{
			var ranges = new VerseRefRangeParser(ScrVers.English).Parse("GEN 1:2-4,6; EXO 3:1-4:2");
			// The comma splits GEN 1:2-4 from 6, and 6 keeps the book and chapter before it. The
			// semicolon starts a new reference, and EXO 3:1-4:2 crosses a chapter, so its Last is
			// EXO 4:2.
			Assert.Equal(new[] { "GEN 1:2-4", "GEN 1:6", "EXO 3:1-4:2" }, ranges.Select(r => r.ToString()));
			Assert.Equal("EXO 4:2", ranges[2].Last.ToString());
		}

		[Fact]
		public void BadPartOfARangeIsReported()
		{
			var parser = new VerseRefRangeParser(ScrVers.English);
			// Each message names the part that failed: a verse with a letter, chapter 51 of
			// Genesis, which this versification does not have, and a leading word.
			ArgumentException e = Assert.Throws<ArgumentException>(() => parser.Parse("GEN 1:2-4, x7"));
			Assert.Contains("x7", e.Message);
			e = Assert.Throws<ArgumentException>(() => parser.Parse("GEN 51:1"));
			Assert.Contains("51:1", e.Message);
			e = Assert.Throws<ArgumentException>(() => parser.Parse("see GEN 1:1"));
			Assert.Contains("see", e.Message);
		}

		[Fact]
		public void ReferenceRangeIsWrittenWithTheSharedPartsOnce()
		{
			VerseRef gen1v5 = new VerseRef("GEN 1:5-7", ScrVers.English);
			VerseRef gen1v3 = new VerseRef("GEN 1:3", ScrVers.English);
			// The arguments are out of order. The range starts at the earlier 1:3 and ends at the
			// end of the 1:5-7 bridge, and the shared book and chapter are written once.
			ReferenceRange sameChapter = new ReferenceRange(gen1v5, gen1v3);
			Assert.Equal("GEN 1:3-7", sameChapter.ToString());
			Assert.Equal("GEN 1:3-7", sameChapter.BestRange.ToString());
			// Across chapters the book is written once; across books both ends are written in
			// full, with EXO given first still written last.
			Assert.Equal("GEN 1:3 - 2:4", new ReferenceRange(gen1v3, new VerseRef("GEN 2:4", ScrVers.English)).ToString());
			Assert.Equal("GEN 1:3 - EXO 1:2", new ReferenceRange(new VerseRef("EXO 1:2", ScrVers.English), gen1v3).ToString());
			// Ends under different versifications throw ArgumentException.
			Assert.Throws<ArgumentException>(() => new ReferenceRange(gen1v3, new VerseRef("GEN 1:3", ScrVers.Unknown)));
		}

		[Fact]
		public void VerseRangePutsItsEndsInOrder()
		{
			VerseRange range = new VerseRange(new VerseRef("EXO 2:1", ScrVers.English), new VerseRef("GEN 3:4", ScrVers.English));
			// VerseRange also puts the earlier end first, and joins the ends with " -- ".
			Assert.Equal("GEN 3:4 -- EXO 2:1", range.ToString());
			Assert.True(range.SpansBooks);
			Assert.True(range.SpansChapters);
			Assert.False(new VerseRange(new VerseRef("GEN 3:4", ScrVers.English), new VerseRef("GEN 3:9", ScrVers.English)).SpansChapters);
		}
	}
}
