/*
 * Tests a project (ScrText) from start to finish over a temporary projects folder: settings, the
 * project list, reading whole books and single chapters, writing under locks, and deleting books
 * and projects. Most tests write project files with folder.WriteProject, call Initialize so
 * ScrTextCollection rebuilds its list from that folder, and then get the project by name;
 * OpenMatthewProject gives project ABC holding ProjectsFolder.Matthew. Writes follow ObtainLock,
 * then PutText, then Release. The tests check what a writer relies on: the .BAK backup, the
 * TextChanged event, the BooksPresent set, and refusals by exception that leave the file
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using Ionic.Zip;
using Xunit;

namespace Synozo.Tests.Synozo.Projects
{
	/// <summary>
	/// Opening projects of a projects folder and reading, writing and guarding their text.
	/// </summary>
	[Collection("Projects")]
	public class ScrTextTests : IDisposable
	{
		private readonly ProjectsFolder folder = new ProjectsFolder();

		public void Dispose()
		{
			folder.Dispose();
		}

		[Fact]
		public void OpenedProjectsSettingsChangeAndSurviveSaveAndReload()
		{
			folder.WriteProject("ABC", "", "MAT", ProjectsFolder.Matthew);
			folder.Initialize();
			// The lookup uses lowercase "abc" and still finds ABC.
			ScrText scrText = ScrTextCollection.Get("abc");
			Assert.Equal("ABC test", scrText.FullName);

			List<ParameterChangedEventArgs> changes = new List<ParameterChangedEventArgs>();
			// ParamChanged reports each setting change with its old and new value.
			scrText.ParamChanged += (sender, e) => changes.Add(e);
			scrText.FullName = "Renamed";
			scrText.Save();

			ParameterChangedEventArgs change = Assert.Single(changes, c => c.ParamName == ScrText.ParamName.FullName);
			Assert.Equal("ABC test", change.OldValue);
			Assert.Equal("Renamed", change.NewValue);
			// A new ScrText reads the settings file again, which shows that Save wrote the new
			// name to disk.
			Assert.Equal("Renamed", new ScrText("ABC").FullName);
		}

		[Fact]
		public void EthnologueCodeSettingGivesTheLanguageId()
		{
			// The second argument is extra settings XML placed in the project's settings.
			folder.WriteProject("ABC", "<EthnologueCode>fra</EthnologueCode>");
			folder.Initialize();

			Assert.Equal("fra", ScrTextCollection.Get("ABC").LanguageID.Id);
		}

		[Fact]
		public void ProjectListHoldsTheFoldersProjectsAndFindsNoOther()
		{
			folder.WriteProject("ABC", "");
			folder.WriteProject("XYZ", "");
			folder.Initialize();

			Assert.Equal(new[] { "ABC", "XYZ" }, ScrTextCollection.ScrTexts(true, true).Select(s => s.Name));
			// Find and IsPresent answer null and false for an unknown name, while Get throws
			// ProjectNotFoundException naming the project.
			Assert.Null(ScrTextCollection.Find("NONE"));
			Assert.False(ScrTextCollection.IsPresent("NONE"));
			Assert.Equal("NONE", Assert.Throws<ProjectNotFoundException>(() => ScrTextCollection.Get("NONE")).ProjectName);
		}

		[Fact]
		public void BookAndOneChapterAreRead()
		{
			ScrText scrText = folder.OpenMatthewProject();

			Assert.Equal(ProjectsFolder.Matthew, scrText.GetText(40));
			// Only chapter 2 comes back, starting at its \c line, without the \id line or the
			// other chapters.
			Assert.Equal("\\c 2\r\n\\p\r\n\\v 1 Two a.\r\n",
				scrText.GetText(new VerseRef("MAT", "2", "1", scrText.Versification), true, false));
		}

		[Fact]
		public void ChapterWrittenUnderALockIsBackedUpAndAnnounced()
		{
			ScrText scrText = folder.OpenMatthewProject();
			List<TextChangedEventArgs> changes = new List<TextChangedEventArgs>();
			scrText.TextChanged += (sender, e) => changes.Add(e);

			ITextLock textLock = scrText.ObtainLock("MAT", "2");
			Assert.True(textLock.Writable);
			// Only chapter 2 is replaced; the rest of the book stays, as the verse "One b." shows
			// below.
			scrText.PutText("MAT", "2", false, "\\c 2\r\n\\p\r\n\\v 1 Two new.\r\n", textLock);
			textLock.Release();

			Assert.Contains("\\v 1 Two new.", scrText.GetText(40));
			Assert.Contains("\\v 2 One b.", scrText.GetText(40));
			// The backup has the same name with the extension .BAK and holds the book as it was
			// before the write.
			Assert.Equal(ProjectsFolder.Matthew, File.ReadAllText(Path.ChangeExtension(folder.BookFile("ABC", "MAT"), ".BAK")));
			// One write raises exactly one TextChanged, naming the book and chapter it touched.
			TextChangedEventArgs change = Assert.Single(changes);
			Assert.Equal("MAT", change.Book);
			Assert.Equal("2", change.Chapter);
		}

		[Fact]
		public void NewBookIsAddedToBooksPresentAndSaved()
		{
			ScrText scrText = folder.OpenMatthewProject();

			// A lock and a write for MRK, a book the project did not have yet.
			ITextLock textLock = scrText.ObtainLock("MRK", null);
			scrText.PutText("MRK", null, false, "\\id MRK\r\n\\c 1\r\n\\v 1 Mark.\r\n", textLock);
			textLock.Release();

			// A new ScrText reads the settings from disk, so book 41 being present shows the
			// BooksPresent set was saved along with the text.
			Assert.True(new ScrText("ABC").BooksPresentSet.IsSelected(41));
			Assert.Contains("\\v 1 Mark.", scrText.GetText(41));
		}

		[Fact]
		public void SecondWriterIsRefusedWhileTheLockIsHeld()
		{
			ScrText scrText = folder.OpenMatthewProject();

			ITextLock first = scrText.ObtainLock("MAT", null);
			// The holder of the whole-book lock cancels every request to give it up. A second
			// request for MAT chapter 1 then gets null instead of an exception.
			CancelEventHandler keep = (sender, e) => e.Cancel = true;
			first.LockRequested += keep;
			Assert.Null(scrText.ObtainLock("MAT", "1"));

			first.LockRequested -= keep;
			first.Release();
			// Once the first lock is released, the same request succeeds.
			ITextLock second = scrText.ObtainLock("MAT", "1");
			Assert.NotNull(second);
			second.Release();
		}

		[Fact]
		public void LockTakenByPutTextItselfIsReleased()
		{
			ScrText scrText = folder.OpenMatthewProject();
			List<WriteLock> notifiedLocks = new List<WriteLock>();
			ChangeListenerDelegate listener = (lck, scope) => notifiedLocks.Add(lck);
			// Listens for locks on ABC's project text so that the lock PutText takes for itself
			// can be seen.
			WriteLockManager.Default.AddChangeListener(listener, false, WriteScope.ProjectText("ABC"),
				WriteLockManager.ListenerScopeTypes.Overlaps);
			try
			{
				// With a null lock, PutText obtains a lock of its own.
				scrText.PutText("MAT", "1", false, "\\c 1\r\n\\p\r\n\\v 1 One new.\r\n", null);
			}
			finally
			{
				// Removed in finally so that the shared Default manager keeps no listener after
				// this test.
				WriteLockManager.Default.RemoveChangeListener(listener);
			}

			// Exactly one lock was used, and it is inactive by the time PutText returns, so
			// PutText released it.
			WriteLock used = Assert.Single(notifiedLocks);
			Assert.False(used.Active);
		}

		[Fact]
		public void ChapterWithWrongNumberIsRefused()
		{
			ScrText scrText = folder.OpenMatthewProject();
			ITextLock textLock = scrText.ObtainLock("MAT", "2");

			// Text for chapter 2 that starts with \c 3 is refused with ChapterizationException,
			// and the book file on disk is unchanged.
			Assert.Throws<ChapterizationException>(() =>
				scrText.PutText("MAT", "2", false, "\\c 3\r\n\\v 1 Wrong.\r\n", textLock));
			textLock.Release();
			Assert.Equal(ProjectsFolder.Matthew, File.ReadAllText(folder.BookFile("ABC", "MAT")));
		}

		[Fact]
		public void ReadOnlyTextIsNotWritten()
		{
			folder.WriteProject("ABC", "<ResourceText>F</ResourceText>", "MAT", ProjectsFolder.Matthew);
			folder.Initialize();
			ScrText scrText = ScrTextCollection.Get("ABC");
			// Once Editable is false, PutText refuses even under an obtained lock.
			scrText.Editable = false;
			ITextLock textLock = scrText.ObtainLock("MAT", null);

			Assert.Throws<SafetyCheckException>(() => scrText.PutText("MAT", null, false, ProjectsFolder.Matthew, textLock));
			textLock.Release();
		}

		[Fact]
		public void ResourceTextIsRefusedWithoutRegistration()
		{
			// Points registration at a file that is never written, so no registration is found.
			RegistrationInfo.SetRegistrationFilePath(Path.Combine(folder.Path, "no-registration.xml"));
			folder.WriteProject("RES", "<ResourceText>T</ResourceText>", "MAT", ProjectsFolder.Matthew);
			folder.WriteProject("ABC", "");
			folder.Initialize();

			Assert.False(ScrTextCollection.RegistrationOK);
			// The resource project is refused both when built directly and through Get, and it is
			// left out of the list while ABC remains.
			Assert.Throws<SynozoNotRegisteredException>(() => new ScrText("RES"));
			Assert.Throws<SynozoNotRegisteredException>(() => ScrTextCollection.Get("RES"));
			Assert.Equal(new[] { "ABC" }, ScrTextCollection.ScrTexts(true, true).Select(s => s.Name));
		}

		[Fact]
		public void BooksPresentFollowsTheBookFiles()
		{
			ScrText scrText = folder.OpenMatthewProject();
			// LUK is written straight to disk, not through PutText, so BooksPresent does not know
			// of it until SetBooksPresent rescans the files.
			File.WriteAllText(folder.BookFile("ABC", "LUK"), "\\id LUK\r\n\\c 1\r\n\\v 1 Luke.\r\n");

			// SetBooksPresent returns true when the set changed, here by adding 42. A second call
			// finds nothing new and returns false.
			Assert.True(scrText.SetBooksPresent());
			Assert.Equal(new[] { 40, 42 }, scrText.BooksPresentSet.SelectedBookNumbers.ToArray());
			Assert.False(scrText.SetBooksPresent());
		}

		[Fact]
		public void BookDeletedOutsideIsDroppedFromBooksPresentWhenRead()
		{
			folder.WriteProject("ABC", "", "MAT", ProjectsFolder.Matthew, "MRK", "\\id MRK\r\n\\c 1\r\n\\v 1 Mark.\r\n");
			folder.Initialize();
			ScrText scrText = ScrTextCollection.Get("ABC");
			// The MRK file is deleted after the project was loaded.
			File.Delete(folder.BookFile("ABC", "MRK"));

			// Reading the missing book gives an empty string and drops 41 from BooksPresent, while
			// MAT stays.
			Assert.Equal("", scrText.GetText(41));
			Assert.False(scrText.BooksPresentSet.IsSelected(41));
			Assert.True(scrText.BooksPresentSet.IsSelected(40));
		}

		[Fact]
		public void DeletedBooksAndProjectLeaveNoFiles()
		{
			string dir = folder.WriteProject("ABC", "", "MAT", ProjectsFolder.Matthew, "MRK", "\\id MRK\r\n\\c 1\r\n\\v 1 Mark.\r\n");
			folder.Initialize();
			ScrText scrText = ScrTextCollection.Get("ABC");

			BookSet mark = new BookSet();
			mark.Add("MRK");
			// DeleteBooks removes the book file and saves the smaller BooksPresent, as a newly
			// read ScrText shows.
			Assert.True(scrText.DeleteBooks(mark));
			Assert.False(File.Exists(folder.BookFile("ABC", "MRK")));
			Assert.Equal(new[] { 40 }, new ScrText("ABC").BooksPresentSet.SelectedBookNumbers.ToArray());

			// DeleteProject removes the settings file and the project directory, and drops the
			// project from the list.
			Assert.True(scrText.DeleteProject());
			Assert.False(File.Exists(Path.Combine(folder.Path, "ABC.ssf")));
			Assert.False(Directory.Exists(dir));
			Assert.Null(ScrTextCollection.Find("ABC"));
		}

		[Fact]
		public void OriginalLanguageTextsAreJoined()
		{
			folder.WriteProject("HEB", "", "GEN", "\\id GEN\r\n\\c 1\r\n\\v 1 Bereshit.\r\n");
			folder.WriteProject("GRK", "", "MAT", ProjectsFolder.Matthew);
			folder.Initialize();
			ScrText heb = ScrTextCollection.Get("HEB");

			// The join is seen from HEB only: HEB's joined names list both projects, and GRK's
			// JoinedName is null.
			Assert.Equal("HEB/GRK", heb.JoinedName);
			Assert.Equal("HEB test/GRK test", heb.JoinedFullName);
			Assert.Null(ScrTextCollection.Get("GRK").JoinedName);
			// A joined lookup returns whichever project of the pair holds the book: GRK for MAT,
			// HEB itself for GEN. The joined present set is the union, books 1 and 40.
			Assert.Same(ScrTextCollection.Get("GRK"), heb.GetJoinedText("MAT"));
			Assert.Same(heb, heb.GetJoinedText("GEN"));
			Assert.Equal(new[] { 1, 40 }, heb.JoinedBooksPresentSet.SelectedBookNumbers.ToArray());
		}
		[Fact]
		public void ZippedTextsBooksAreReadFromItsArchive()
		{
			string dir = folder.WriteProject("ZIP", "<Zipped>T</Zipped>");
			// Sets the fortieth digit of BooksPresent to 1. Book n is digit n, as BookSet("0101")
			// giving books 2 and 4 shows, so this marks MAT present even though no loose book file
			// exists.
			File.WriteAllText(Path.Combine(folder.Path, "ZIP.ssf"), File.ReadAllText(Path.Combine(folder.Path, "ZIP.ssf"))
				.Replace("<BooksPresent>" + new string('0', 39) + "0", "<BooksPresent>" + new string('0', 39) + "1"));
			using (ZipFile zip = new ZipFile())
			{
				zip.AddEntry("41MATZIP.SFM", Encoding.UTF8.GetBytes(ProjectsFolder.Matthew));
				zip.Save(Path.Combine(dir, "ZIP.zip"));
			}
			folder.Initialize();
			ScrText scrText = ScrTextCollection.Get("ZIP");

			// A zipped project is not editable.
			Assert.False(scrText.Editable);
			Assert.Contains("\\v 1 Two a.", scrText.GetText(40));
			// The archive is closed before the test's folder is disposed.
			scrText.CloseZip();
		}

		[Fact]
		public void BookWithARepeatedChapterIsReportedWhenRead()
		{
			// The book has two \c 1 lines.
			string book = "\\id MAT\r\n\\c 1\r\n\\v 1 a\r\n\\c 1\r\n\\v 1 b\r\n";
			folder.WriteProject("ABC", "", "MAT", book);
			folder.Initialize();
			ScrText scrText = ScrTextCollection.Get("ABC");
			List<string> reported = new List<string>();
			Action<string, string, string> handler = (name, bookId, message) => reported.Add(name + " " + bookId);
			ScrTextCollection.ScrTextChapterizationError += handler;
			try
			{
				// The whole book still reads back exactly as written, but chapter 1 cannot be cut
				// from it and comes back empty. Across the two reads the error is reported twice,
				// each time as project ABC and book MAT.
				Assert.Equal(book, scrText.GetText(40));
				Assert.Equal("", scrText.GetText(new VerseRef("MAT", "1", "1", scrText.Versification), true, false));
			}
			finally
			{
				ScrTextCollection.ScrTextChapterizationError -= handler;
			}
			Assert.Equal(new[] { "ABC MAT", "ABC MAT" }, reported);
		}
	}
}
