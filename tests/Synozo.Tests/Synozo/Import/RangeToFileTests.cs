/*
 * Tests RangeToFile, which locates chapter markers in a book file, against small ASCII USFM texts
 * written into a temporary folder. Each test builds a RangeToFile through ForText, or over an
 * Unzip for a zipped book. It then checks chapter start and end offsets, the highest chapter, and
 * the status and message for duplicate or out-of-order chapters. xUnit makes a new instance per
 * test, so each test gets its own folder, which Dispose deletes.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace Synozo.Tests.Synozo.Import
{
	/// <summary>
	/// The start of each chapter in a book file, read from disk or from a zip.
	/// </summary>
	public class RangeToFileTests : IDisposable
	{
		/// <summary>
		/// The GUID keeps concurrent or leftover runs from sharing a folder.
		/// </summary>
		private readonly string dir = Path.Combine(Path.GetTempPath(), "synozo-range-" + Guid.NewGuid().ToString("N"));

		public RangeToFileTests()
		{
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		private RangeToFile ForText(string text)
		{
			string path = Path.Combine(dir, "41MAT.SFM");
			File.WriteAllText(path, text, Encoding.ASCII);
			return new RangeToFile(path, null, Encoding.ASCII.GetBytes("c"), new VerseRef(40, 1, 1, ScrVers.English));
		}

		[Fact]
		public void ChaptersAreFoundAtTheirMarkersAndVerseMarkersAreNotChapters()
		{
			string text = "\\id MAT\r\n\\c 1\r\n\\v 1 a\r\n\\v 2 b\r\n\\c 2\r\n\\v 1 c\r\n\\c 10\r\n\\v 1 d\r\n\\cp x\r\n";
			RangeToFile range = ForText(text);

			// Chapter 1 starts at offset 0 rather than at its "\c 1", so the first chapter's range
			// takes in the \id line.
			Assert.Equal(0, range.iChapterOffset(1));
			Assert.Equal(text.IndexOf("\\c 2"), range.iChapterOffset(2));
			Assert.Equal(text.IndexOf("\\c 10"), range.iChapterOffset(10));
			// "\cp" is not read as chapter 1 or any other; an absent chapter yields the notFound
			// status as an int.
			Assert.Equal((int)RangeToFile.ChapterStatus.notFound, range.iChapterOffset(5));
			// Chapters 3 to 9 are absent, so chapter 2 ends where chapter 10 starts; the last
			// chapter ends at the text's length.
			Assert.Equal(text.IndexOf("\\c 10"), range.iChapterEndOffset(2));
			Assert.Equal(text.Length, range.iChapterEndOffset(10));
			Assert.Equal(10, range.iMaxChapter());

			// a file changed on disk is scanned again as it is now
			string longer = "\\id MAT changed\r\n" + text.Substring("\\id MAT\r\n".Length);
			File.WriteAllText(range.FileName, longer, Encoding.ASCII);
			// The write time is moved ahead so the file reads as changed even if both writes share
			// a clock tick.
			File.SetLastWriteTime(range.FileName, DateTime.Now.AddMinutes(1));
			// " changed" adds 8 characters, so "\c 2" is found 8 bytes later.
			Assert.Equal(longer.IndexOf("\\c 2"), range.iChapterOffset(2));
		}

		[Fact]
		public void ChapterNumberAtTheVeryEndIsRead()
		{
			string text = "\\id MAT\r\n\\c 1\r\n\\v 1 a\r\n\\c 12";
			RangeToFile range = ForText(text);

			Assert.Equal(text.IndexOf("\\c 12"), range.iChapterOffset(12));
		}

		[Fact]
		public void DuplicateChapterIsReported()
		{
			RangeToFile range = ForText("\\id MAT\r\n\\c 1\r\n\\c 2\r\n\\v 1 a\r\n\\c 2\r\n");

			// Even chapter 1, itself in order, gets the duplicate status.
			Assert.Equal((int)RangeToFile.ChapterStatus.duplicate, range.iChapterOffset(1));
			Assert.Equal("Duplicate chapter number 2", range.ChapterError());
		}

		[Fact]
		public void ChapterOutOfOrderIsReported()
		{
			RangeToFile range = ForText("\\id MAT\r\n\\c 1\r\n\\c 3\r\n\\c 2\r\n");

			Assert.Equal((int)RangeToFile.ChapterStatus.outOfOrder, range.iChapterOffset(3));
			Assert.Equal("Out of order chapter number 2", range.ChapterError());
		}

		[Fact]
		public void BookInAZipIsReadThroughUnzip()
		{
			string text = "\\id MAT\r\n\\c 1\r\n\\v 1 a\r\n\\c 2\r\n\\v 1 b\r\n";
			string zipPath = Path.Combine(dir, "book.zip");
			using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
			{
				zip.AddEntry("41MAT.SFM", Encoding.ASCII.GetBytes(text));
				zip.Save(zipPath);
			}

			using (Unzip unzip = new Unzip())
			{
				unzip.Load(zipPath);
				RangeToFile range = new RangeToFile("41MAT.SFM", unzip, Encoding.ASCII.GetBytes("c"), new VerseRef(40, 1, 1, ScrVers.English));

				Assert.Equal(text.IndexOf("\\c 2"), range.iChapterOffset(2));
				Assert.Equal("\\c 2\r\n\\v 1 b\r\n", Encoding.ASCII.GetString(range.Read(range.iChapterOffset(2), text.Length - range.iChapterOffset(2))));
			}
		}
	}
}
