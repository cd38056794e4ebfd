/*
 * Tests Backup.BackupScrText, which zips a project's settings, the chosen books and its figures
 * and records each backup in a log, along with the Zip and Unzip helpers that build, list and
 * extract archives. Each test builds projects in its own ProjectsFolder, and a project's files
 * must all be written before folder.Initialize, so that ScrTextCollection.Get sees them. The Names
 * helper reads a zip's member names back, with forward slashes between folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Synozo.Tests.Synozo.Projects;
using Xunit;

namespace Synozo.Tests.Synozo.Import
{
	/// <summary>
	/// Backing up a project to a zip, and listing and extracting a zip's members.
	/// </summary>
	[Collection("Projects")]
	public class BackupTests : IDisposable
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so every test starts with its own empty
		/// projects folder, removed by Dispose.
		/// </summary>
		private readonly ProjectsFolder folder = new ProjectsFolder();

		public void Dispose()
		{
			folder.Dispose();
		}

		private static List<string> Names(string zipPath)
		{
			using (Unzip unzip = new Unzip())
			{
				unzip.Load(zipPath);
				// ListAll(null) returns every member here; only the names are kept, and the Unzip
				// is disposed before returning.
				return unzip.ListAll(null).Select(m => m.FileName).ToList();
			}
		}

		[Fact]
		public void ProjectIsBackedUpWithSettingsChosenBooksAndFigures()
		{
			// After the project name and an empty argument, book ids and their texts come in
			// pairs: full Matthew and a one-chapter Mark.
			string dir = folder.WriteProject("ABC", "", "MAT", ProjectsFolder.Matthew, "MRK", "\\id MRK\r\n\\c 1\r\n");
			Directory.CreateDirectory(Path.Combine(dir, "figures"));
			// 70000 zero bytes make a picture big enough to be dropped when figures are not backed
			// up, as the next test shows.
			File.WriteAllBytes(Path.Combine(dir, "figures", "big.jpg"), new byte[70000]);
			File.WriteAllText(Path.Combine(dir, "mapin.cct"), "c no rules\n");
			// A project user's simplified menus, kept in the settings folder.
			File.WriteAllText(Path.Combine(dir, "ProjectUsers.xml"), "<ProjectUsers><User UserName=\"Anna\" /></ProjectUsers>");
			// The menus file sits under the projects folder root, not in the project, yet it must
			// go into the zip as SimplifiedMenus/SimplifiedMenus_Anna.xml.
			Directory.CreateDirectory(Path.Combine(folder.Path, "SimplifiedMenus"));
			File.WriteAllText(Path.Combine(folder.Path, "SimplifiedMenus", "SimplifiedMenus_Anna.xml"), "<UnsafeItems />");
			folder.Initialize();
			ScrText scrText = ScrTextCollection.Get("ABC");
			string zipPath = Path.Combine(folder.Path, "backup.zip");
			// Only book 40, Matthew, is chosen, so Mark must stay out of the zip even though the
			// project has it.
			BookSet matthewOnly = new BookSet();
			matthewOnly.Add(40);

			// With both flags true the zip also holds English.lds and the full-size figures; the
			// second test shows that false, false drops both.
			Backup.BackupScrText(scrText, zipPath, folder.Path, matthewOnly, true, true, "before edits", null);

			List<string> names = Names(zipPath);
			Assert.Contains("ABC.ssf", names);
			Assert.Contains("English.lds", names);
			Assert.Contains("mapin.cct", names);
			Assert.Contains("SimplifiedMenus/SimplifiedMenus_Anna.xml", names);
			Assert.Contains(Path.GetFileName(folder.BookFile("ABC", "MAT")), names);
			Assert.DoesNotContain(Path.GetFileName(folder.BookFile("ABC", "MRK")), names);
			Assert.Contains("figures/big.jpg", names);
			// The log records the description, the project name and the full zip path.
			string log = File.ReadAllText(Backup.BackupLogFile());
			Assert.Contains("Backup Description: before edits", log);
			Assert.Contains("Backup Project: ABC", log);
			Assert.Contains("Filename: " + zipPath, log);
			// LastBackedUp is stamped with today's date in the pattern yyyyMMMdd: a four-digit
			// year, an abbreviated month name and a two-digit day.
			Assert.Equal(DateTime.Now.ToString("yyyyMMMdd"), scrText.GetParameterValue(ScrText.ParamName.LastBackedUp));
			// Backing up only Matthew leaves the project's own books alone: a freshly loaded
			// ScrText still lists Mark (41).
			Assert.True(new ScrText("ABC").BooksPresentSet.IsSelected(41));
		}

		[Fact]
		public void WithoutFiguresOnlySmallPicturesGoAsThumbnails()
		{
			string dir = folder.WriteProject("ABC", "", "MAT", ProjectsFolder.Matthew);
			Directory.CreateDirectory(Path.Combine(dir, "figures"));
			File.WriteAllBytes(Path.Combine(dir, "figures", "big.jpg"), new byte[70000]);
			File.WriteAllBytes(Path.Combine(dir, "figures", "small.jpg"), new byte[100]);
			File.WriteAllText(Path.Combine(dir, "figures", "note.txt"), "x");
			folder.Initialize();
			// The path has no extension; the zip is written as backup.zip, which is why Names gets
			// ".zip" added.
			string zipPath = Path.Combine(folder.Path, "backup");

			Backup.BackupScrText(ScrTextCollection.Get("ABC"), zipPath, folder.Path, new BookSet(true), false, false, "", null);

			List<string> names = Names(zipPath + ".zip");
			// Only the 100-byte picture goes in; the 70000-byte one and the non-picture note.txt
			// are left out, and so is English.lds with both flags false.
			Assert.Contains("figures/small.jpg", names);
			Assert.DoesNotContain("figures/big.jpg", names);
			Assert.DoesNotContain("figures/note.txt", names);
			Assert.Contains("ABC.ssf", names);
			Assert.DoesNotContain("English.lds", names);
		}

		[Fact]
		public void ZipMembersAreListedAndExtractedWithTheirFolders()
		{
			string source = Path.Combine(folder.Path, "src");
			Directory.CreateDirectory(Path.Combine(source, "sub"));
			File.WriteAllText(Path.Combine(source, "a.txt"), "alpha");
			File.WriteAllText(Path.Combine(source, "sub", "b.txt"), "beta");
			// Member names are made relative to the source folder, so sub/b.txt keeps its folder;
			// the method picks the zip's name and returns its path, which the finally block
			// deletes.
			string zipPath = Zip.MakeRandomlyNamedZipArchive(new List<string>
				{ Path.Combine(source, "a.txt"), Path.Combine(source, "sub", "b.txt") }, source);
			string dest = Path.Combine(folder.Path, "out");
			try
			{
				int count;
				using (Unzip unzip = new Unzip())
				{
					unzip.Load(zipPath);
					Assert.Equal(new[] { "a.txt", "sub/b.txt" }, unzip.ListAll(null).Select(m => m.FileName).OrderBy(n => n).ToArray());
					// The predicate sees each member name; only sub/b.txt starts with "sub", so
					// Extract returns 1 and recreates dest/sub/b.txt.
					count = unzip.Extract(name => name.StartsWith("sub"), dest);
				}

				Assert.Equal(1, count);
				Assert.Equal("beta", File.ReadAllText(Path.Combine(dest, "sub", "b.txt")));
				Assert.False(File.Exists(Path.Combine(dest, "a.txt")));
			}
			finally
			{
				File.Delete(zipPath);
			}
		}

		[Fact]
		public void MemberWhosePathLeavesTheFolderIsRefused()
		{
			string zipPath = Path.Combine(folder.Path, "evil.zip");
			using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
			{
				// A member named "../escaped.txt" would land one level above the destination,
				// directly in the projects folder.
				zip.AddEntry("../escaped.txt", Encoding.ASCII.GetBytes("x"));
				zip.Save(zipPath);
			}
			string dest = Path.Combine(folder.Path, "out");

			using (Unzip unzip = new Unzip())
			{
				unzip.Load(zipPath);
				// Any exception type is accepted as long as its message says why; the next check
				// confirms nothing was written outside.
				Exception e = Assert.ThrowsAny<Exception>(() => unzip.Extract(name => true, dest));
				Assert.Contains("outside the destination folder", e.Message);
			}
			Assert.False(File.Exists(Path.Combine(folder.Path, "escaped.txt")));
		}

		[Fact]
		public void ExtractingAMissingMemberFails()
		{
			string zipPath = Path.Combine(folder.Path, "one.zip");
			using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
			{
				zip.AddEntry("a.txt", Encoding.ASCII.GetBytes("x"));
				zip.Save(zipPath);
			}

			using (Unzip unzip = new Unzip())
			{
				unzip.Load(zipPath);
				// Extracting a member the zip lacks must throw, with the missing name in the
				// message.
				Exception e = Assert.ThrowsAny<Exception>(() => unzip.Extract(new ZipMember { FileName = "b.txt" }));
				Assert.Contains("b.txt", e.Message);
			}
		}

		[Fact]
		public void ExistingZipIsKeptWhenTheOverwriteIsCalledOff()
		{
			folder.WriteProject("ABC", "", "MAT", ProjectsFolder.Matthew);
			folder.Initialize();
			string zipPath = Path.Combine(folder.Path, "backup.zip");
			// A plain file already sits at the zip path, so the backup must ask before overwriting
			// it.
			File.WriteAllText(zipPath, "old");

			// CloseWhile runs the backup and returns the captions of the boxes it closed; with the
			// warning closed the overwrite is called off, so the old file and the absent log both
			// stay as they were.
			List<string> boxes = MessageBoxes.CloseWhile(() => Backup.BackupScrText(ScrTextCollection.Get("ABC"),
				zipPath, folder.Path, new BookSet(true), true, true, "", null));

			Assert.Equal(new[] { "Overwrite Warning" }, boxes);
			Assert.Equal("old", File.ReadAllText(zipPath));
			Assert.False(File.Exists(Backup.BackupLogFile()));
		}

		[Fact]
		public void ShellDeleteFallsBackToTheManagedDelete()
		{
			string dir = Path.Combine(folder.Path, "gone");
			Directory.CreateDirectory(Path.Combine(dir, "sub"));
			File.WriteAllText(Path.Combine(dir, "sub", "a.txt"), "a");

			// The call must report success and remove a folder that still holds a subfolder and a
			// file.
			Assert.True(FileUtilities.SHDeleteFolder(dir));
			Assert.False(Directory.Exists(dir));
		}
	}
}
