/*
 * Tests ImportSfmText from file to project: ReadAndParseFilesIntoBooks reads files and splits them
 * into books at their \id lines, GetMatchingDestFiles pairs each book with the project's file for
 * it and compares the two, and ImportBooks writes the included books either whole or chapter by
 * chapter. Each step takes the previous step's output, so they are called in that order. Problems
 * appear as message boxes, which MessageBoxes.CloseWhile closes and records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Synozo.Tests.Synozo.Projects;
using Xunit;

namespace Synozo.Tests.Synozo.Import
{
	/// <summary>
	/// Importing SFM files into a project: reading and splitting files into books, matching them
	/// to the project's books, importing whole books or only their chapters.
	/// </summary>
	[Collection("Projects")]
	public class ImportSfmTextTests : IDisposable
	{
		private readonly ProjectsFolder folder = new ProjectsFolder();

		public void Dispose()
		{
			folder.Dispose();
		}

		private string WriteSource(string name, string text)
		{
			string path = Path.Combine(folder.Path, name);
			// Sources are written as UTF-8 without a byte-order mark.
			File.WriteAllText(path, text, new UTF8Encoding(false));
			return path;
		}

		[Fact]
		public void FileWithTwoBooksIsSplitMatchedAndImportedAsWholeBooks()
		{
			ScrText scrText = folder.OpenMatthewProject();
			string mark = "\\id MRK Mark\r\n\\c 1\r\n\\p\r\n\\v 1 Mark one.\r\n";
			string luke = "\\id LUK Luke\r\n\\c 1\r\n\\p\r\n\\v 1 Luke one.\r\n";
			// One file holds two books; the split must start a book at each \id line.
			string source = WriteSource("two.sfm", mark + luke);
			ImportSfmText importer = new ImportSfmText(scrText);

			List<PtwFileInfo> books = importer.ReadAndParseFilesIntoBooks(new List<string> { source });
			List<SourceAndDestFileInfo> matched = importer.GetMatchingDestFiles(books);
			// The true argument imports whole books.
			importer.ImportBooks(matched, true);

			Assert.Equal(new[] { 41, 42 }, books.ConvertAll(b => b.BookNum));
			// The project had neither Mark nor Luke, so both compare as DestDoesNotExist, and
			// Mark's destination is the project's own file name for that book.
			Assert.All(matched, m => Assert.Equal(PtwFileComparisonStates.DestDoesNotExist, m.ComparisonResult));
			Assert.Equal(folder.BookFile("ABC", "MRK"), matched[0].DestFile.FileName);
			Assert.Equal(mark, File.ReadAllText(folder.BookFile("ABC", "MRK")));
			Assert.Equal(luke, File.ReadAllText(folder.BookFile("ABC", "LUK")));
			// A freshly loaded project lists Mark and Luke as present, and Matthew is kept.
			ScrText reloaded = new ScrText("ABC");
			Assert.True(reloaded.BooksPresentSet.IsSelected(40));
			Assert.True(reloaded.BooksPresentSet.IsSelected(41));
			Assert.True(reloaded.BooksPresentSet.IsSelected(42));
		}

		[Fact]
		public void ChapterImportReplacesOnlyTheChaptersTheFileHolds()
		{
			ScrText scrText = folder.OpenMatthewProject();
			string source = WriteSource("mat2.sfm", "\\id MAT New\r\n\\c 2\r\n\\p\r\n\\v 1 New two.\r\n");
			ImportSfmText importer = new ImportSfmText(scrText);

			List<SourceAndDestFileInfo> matched = importer.GetMatchingDestFiles(
				importer.ReadAndParseFilesIntoBooks(new List<string> { source }));
			// The false argument imports by chapter: chapter 2 is replaced, chapter 1 ("One a.")
			// stays and the old chapter 2 text is gone.
			importer.ImportBooks(matched, false);

			Assert.True(matched[0].IncludeThisFile);
			string text = File.ReadAllText(folder.BookFile("ABC", "MAT"));
			Assert.Contains("\\v 1 One a.", text);
			Assert.Contains("\\v 1 New two.", text);
			Assert.DoesNotContain("Two a.", text);
		}

		[Fact]
		public void IdenticalBookIsLeftOut()
		{
			ImportSfmText importer = new ImportSfmText(folder.OpenMatthewProject());
			// The source is the project's own Matthew text, so the comparison finds them the same
			// and leaves the book out.
			string source = WriteSource("same.sfm", ProjectsFolder.Matthew);

			List<SourceAndDestFileInfo> matched = importer.GetMatchingDestFiles(
				importer.ReadAndParseFilesIntoBooks(new List<string> { source }));

			Assert.Equal(PtwFileComparisonStates.FilesAreSame, matched[0].ComparisonResult);
			Assert.False(matched[0].IncludeThisFile);
		}

		[Fact]
		public void FileWithoutIdLineIsRefused()
		{
			ImportSfmText importer = new ImportSfmText(folder.OpenMatthewProject());
			string source = WriteSource("noid.sfm", "\\c 1\r\n\\v 1 No book.\r\n");
			// books is set inside the lambda, so the list is still available after CloseWhile
			// returns.
			List<PtwFileInfo> books = null;

			List<string> boxes = MessageBoxes.CloseWhile(() =>
				books = importer.ReadAndParseFilesIntoBooks(new List<string> { source }));

			Assert.Empty(books);
			// A file with no \id line yields no books and one box titled "Synozo".
			Assert.Equal(new[] { "Synozo" }, boxes);
		}

		[Fact]
		public void UnknownBookIdStopsTheRestOfTheFile()
		{
			ImportSfmText importer = new ImportSfmText(folder.OpenMatthewProject());
			List<PtwFileInfo> books = new List<PtwFileInfo>();

			// ExtractBooks works on text directly: Mark is kept, the unknown XYZ stops the
			// reading, so Luke after it is lost, and one box is shown.
			List<string> boxes = MessageBoxes.CloseWhile(() => importer.ExtractBooks(
				"\\id MRK a\r\n\\id XYZ b\r\n\\id LUK c\r\n", books, "f.sfm"));

			Assert.Equal(41, Assert.Single(books).BookNum);
			Assert.Single(boxes);
		}

		[Fact]
		public void FileNotInTheProjectsEncodingIsSkipped()
		{
			ImportSfmText importer = new ImportSfmText(folder.OpenMatthewProject());
			string bad = Path.Combine(folder.Path, "bad.sfm");
			// The bytes after "\id MRK" are not valid text in the project's encoding, so this file
			// is skipped with one box while the good file still gives Luke (42).
			File.WriteAllBytes(bad, new byte[] { (byte)'\\', (byte)'i', (byte)'d', (byte)' ', (byte)'M', (byte)'R', (byte)'K', 0xFF, 0xFE, 0x41 });
			string good = WriteSource("good.sfm", "\\id LUK\r\n");
			List<PtwFileInfo> books = null;

			List<string> boxes = MessageBoxes.CloseWhile(() =>
				books = importer.ReadAndParseFilesIntoBooks(new List<string> { bad, good }));

			Assert.Equal(42, Assert.Single(books).BookNum);
			Assert.Single(boxes);
		}
	}
}
