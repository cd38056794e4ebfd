/*
 * Tests versifications read from .vrs files in the test's VersificationFolder: the English file
 * already present, the mappings of Original, extension lines for excluded verses and segments, and
 * saving a versification and reading it back. folder.Write places a file for the given ScrVers,
 * which is then used at once. Tests that need a file read again call
 * Versification.Table.ForceReload or ReloadVersifications.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Synozo.Tests.Synozo.Refs
{
	/// <summary>
	/// Versifications read from .vrs files of the projects folder: limits, mappings between two
	/// versifications, saving and reading back.
	/// </summary>
	[Collection("Projects")]
	public class VersificationTests : System.IDisposable
	{
		private readonly VersificationFolder folder = new VersificationFolder();

		/// <summary>The start of an original versification: Psalm titles are verse 1.</summary>
		private static readonly string[] original =
		{
			"# versification \"Original\"", "GEN 1:31 2:25 3:24", "PSA 1:6 2:12 3:9 4:9"
		};

		public void Dispose()
		{
			folder.Dispose();
		}

		[Fact]
		public void ShippedEnglishVersificationGivesTheLimitsOfBooksChaptersAndVerses()
		{
			// eng.vrs is already in the folder without any Write.
			Assert.True(File.Exists(Path.Combine(folder.Path, "eng.vrs")));
			ScrVers english = ScrVers.English;
			// English ends at the book PS2, has 150 Psalms and 176 verses in Psalm 119.
			Assert.Equal(Canon.BookIdToNumber("PS2"), english.LastBook());
			Assert.Equal(150, english.LastChapter(Canon.BookIdToNumber("PSA")));
			Assert.Equal(176, english.LastVerse(Canon.BookIdToNumber("PSA"), 119));
			Assert.Equal(21, english.LastVerse(Canon.BookIdToNumber("REV"), 22));
			// books that hold no chapters and verses have no limit
			Assert.Equal(Versification.NonCanonicalLastChapterOrVerse, english.LastChapter(Canon.BookIdToNumber("FRT")));
			Assert.False(english.HasExcludedVerses);
		}

		[Fact]
		public void ShippedOriginalVersificationTakesTheEnglishMappings()
		{
			// Reloads Original from its file before mapping.
			Versification.Table.ForceReload(ScrVers.Original);
			// Each pair maps English to Original: GEN 31:55 to 32:1, PSA 3:1 to 3:2, MAL 4:6 to
			// 3:24.
			foreach (string[] pair in new[] { new[] { "GEN 31:55", "GEN 32:1" }, new[] { "PSA 3:1", "PSA 3:2" }, new[] { "MAL 4:6", "MAL 3:24" } })
			{
				VerseRef vref = new VerseRef(pair[0], ScrVers.English);
				vref.ChangeVersification(ScrVers.Original);
				Assert.Equal(pair[1], vref.ToString());
			}
		}

		[Fact]
		public void ExcludedVersesAndVerseSegmentsComeFromExtensionLines()
		{
			// Lines starting with "#!" extend the format: "-" excludes a verse, and "*" lists a
			// verse's segments, with "-" standing for an empty segment. A line starting with only
			// "#" is a comment, so GEN 1:1 is not excluded.
			folder.Write("oth.vrs", ScrVers.Other, "GEN 1:31 2:25", "MAT 1:25 17:27",
				"#! -MAT 17:21", "#! *GEN 2:5,a,-,c", "# -GEN 1:1 a plain comment");
			ScrVers other = ScrVers.Other;
			Assert.True(other.IsExcluded(VerseRef.GetBBBCCCVVV(40, 17, 21)));
			Assert.False(other.IsExcluded(VerseRef.GetBBBCCCVVV(1, 1, 1)));
			// Segments come back in file order, and the "-" entry becomes "". A verse with no list
			// gives null.
			Assert.Equal(new[] { "a", "", "c" }, other.VerseSegments(new VerseRef("GEN 2:5", other)));
			Assert.Null(other.VerseSegments(new VerseRef("GEN 2:4", other)));
			Assert.Equal(17, other.LastChapter(40));
			// Book 2 has no line in the file, and its last chapter is 1.
			Assert.Equal(1, other.LastChapter(2)); // a book the file skips
		}

		[Fact]
		public void VerseIsMappedBetweenEnglishAndOriginal()
		{
			folder.Write("org.vrs", ScrVers.Original, original);

			VerseRef psalm = new VerseRef("PSA 3:1", ScrVers.English);
			// ScrVers.ChangeVersification on the target maps the reference the same way and gives
			// it the new versification.
			ScrVers.Original.ChangeVersification(psalm);
			Assert.Equal("PSA 3:2", psalm.ToString());
			Assert.Equal(ScrVers.Original, psalm.Versification);

			psalm.ChangeVersification(ScrVers.English);
			Assert.Equal("PSA 3:1", psalm.ToString());

			VerseRef genesis = new VerseRef("GEN 1:1", ScrVers.English);
			genesis.ChangeVersification(ScrVers.Original);
			// A verse outside any mapping keeps its numbers.
			Assert.Equal("GEN 1:1", genesis.ToString());

			VerseRef bridge = new VerseRef("PSA 3:1-2", ScrVers.English);
			// With ranges, both ends of the bridge are mapped: 3:1-2 becomes 3:2-3.
			bridge.ChangeVersificationWithRanges(ScrVers.Original);
			Assert.Equal("PSA 3:2-3", bridge.ToString());
		}

		[Fact]
		public void SavedVersificationReadsBackTheSame()
		{
			// Limits, two mappings, an exclusion and a segment list are written as Other3 and then
			// saved as oth4.vrs.
			folder.Write("oth3.vrs", ScrVers.Other3, "GEN 1:31 2:25 3:24", "PSA 1:6 2:12 3:8",
				"PSA 3:1-8 = PSA 3:2-9", "GEN 3:24 = GEN 4:1", "#! -GEN 2:25", "#! *GEN 1:5,a,b");
			string saved = Path.Combine(folder.Path, "oth4.vrs");
			ScrVers.Other3.Save(saved);
			Assert.Contains("PSA 3:1-8 = PSA 3:2-9", File.ReadAllLines(saved));
			// Other4 is reloaded so that it reads the saved file.
			Versification.Table.ForceReload(ScrVers.Other4);

			ScrVers copy = ScrVers.Other4;
			Assert.Equal(ScrVers.Other3.LastBook(), copy.LastBook());
			Assert.Equal(24, copy.LastVerse(1, 3));
			Assert.True(copy.IsExcluded(VerseRef.GetBBBCCCVVV(1, 2, 25)));
			Assert.Equal(new[] { "a", "b" }, copy.VerseSegments(new VerseRef("GEN 1:5", copy)));
			folder.Write("org.vrs", ScrVers.Original, original);
			VerseRef vref = new VerseRef("PSA 3:8", copy);
			vref.ChangeVersification(ScrVers.Original);
			// The saved range maps PSA 3:8 onto 3:9 of Original.
			Assert.Equal("PSA 3:9", vref.ToString());
		}

		[Fact]
		public void EmptyVersificationNameIsUnknown()
		{
			// An empty name makes the Unknown versification.
			ScrVers empty = new ScrVers("");
			Assert.True(empty.IsUnknown);
			Assert.Equal(ScrVers.Unknown, empty);
			Assert.NotEqual(ScrVers.English, empty);
		}

		[Fact]
		public void ReloadVersificationsReadsChangedFilesUpToOther24()
		{
			folder.Write("oth24.vrs", ScrVers.Other24, "GEN 1:31 2:25");
			Assert.Equal(2, ScrVers.Other24.LastChapter(1));
			// The file is changed on disk directly. Only after ReloadVersifications does Genesis
			// have 3 chapters.
			File.WriteAllLines(Path.Combine(folder.Path, "oth24.vrs"), new[] { "GEN 1:31 2:25 3:24" });
			Versification.Table.ReloadVersifications();
			Assert.Equal(3, ScrVers.Other24.LastChapter(1));
		}
	}
}
