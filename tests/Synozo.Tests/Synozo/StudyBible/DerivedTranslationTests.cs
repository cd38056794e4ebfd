/*
 * Builds a base project and a derived study Bible project with the same Matthew text, then tests
 * how DerivedTranslationManager records verses as finished against the base text. A finished verse
 * reads Finished, then Outdated once its base verse changes, and a verse never marked reads
 * Unfinished. The tests also cover the search for the next and previous unfinished verse and an
 * empty verse. They cover a status hash stored the older, untrimmed way, finalizing a merged study
 * Bible with SBConverter, and ChangedVerseTextCheck. The constructor writes both projects, copies
 * the data files, initializes the collection and only then fetches both texts, so each test starts
 * from the same fresh folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Synozo.DerivedTranslation;
using Synozo.SBMerger;
using Synozo.Tests.Synozo.Projects;
using Utilities;
using Xunit;

namespace Synozo.Tests.Synozo.StudyBible
{
	/// <summary>
	/// A derived project (a study Bible whose TranslationInfo names BASE) marked finished against its
	/// base text: what the Study Bible menu's verse jobs do through DerivedTranslationManager.
	/// </summary>
	[Collection("Projects")]
	public class DerivedTranslationTests : IDisposable
	{
		/// <summary>
		/// Three one-line verses in MAT 1; tests change one verse at a time by replacing its text.
		/// </summary>
		const string Text = "\\id MAT\r\n\\c 1\r\n\\p\r\n\\v 1 One a.\r\n\\v 2 One b.\r\n\\v 3 One c.\r\n";

		private readonly ProjectsFolder folder = new ProjectsFolder();
		private readonly ScrText baseText, derived;

		public DerivedTranslationTests()
		{
			folder.WriteProject("BASE", "<Guid>base-guid</Guid>", "MAT", Text);
			// The TranslationInfo names BASE and the same guid given in BASE's settings, which
			// makes DER derived from BASE.
			folder.WriteProject("DER", "<TranslationInfo>StudyBible:BASE:base-guid</TranslationInfo>", "MAT", Text);
			Program.CopyMissingDataFiles(folder.Path);
			folder.Initialize();
			baseText = ScrTextCollection.Get("BASE");
			derived = ScrTextCollection.Get("DER");
		}

		public void Dispose()
		{
			folder.Dispose();
		}

		private static VerseRef Mat(string chapterVerse)
		{
			return new VerseRef("MAT " + chapterVerse, ScrVers.English);
		}

		/// <summary>
		/// Replaces a substring of the whole base book and writes the book back under a lock; a
		/// substring that is not found leaves the text as it was.
		/// </summary>
		private void ChangeBase(string from, string to)
		{
			ITextLock textLock = baseText.ObtainLock("MAT", null);
			baseText.PutText("MAT", null, false, Text.Replace(from, to), textLock);
			textLock.Release();
		}

		[Fact]
		public void AVerseMarkedFinishedIsOutdatedOnceItsBaseTextChanges()
		{
			DerivedTranslationManager manager = new DerivedTranslationManager(derived, null);
			Assert.Equal(TranslationStatus.Unfinished, manager.GetStatus(Mat("1:1"), null));

			manager.MarkAsFinished(Mat("1:1"));
			Assert.Equal(TranslationStatus.Finished, manager.GetStatus(Mat("1:1"), null));

			ChangeBase("One a.", "One A, changed.");
			Assert.Equal(TranslationStatus.Outdated, manager.GetStatus(Mat("1:1"), null));
			// Verse 1:2 was never marked, so it stays Unfinished whatever happens to its base.
			Assert.Equal(TranslationStatus.Unfinished, manager.GetStatus(Mat("1:2"), null));
		}

		[Fact]
		public void NextUnfinishedVerseSkipsFinishedVersesAndStopsAtAnOutdatedOne()
		{
			DerivedTranslationManager manager = new DerivedTranslationManager(derived, null);
			manager.MarkBookAsFinished(Mat("1:1"));
			// With the whole book marked finished, nothing after 1:1 is unfinished, so the result
			// is null.
			Assert.Null(manager.GetNextUnfinishedVerse(Mat("1:1")));

			ChangeBase("One c.", "One C, changed.");
			// After 1:3's base changes it is outdated, and both searches stop there: forward from
			// 1:1, and backward from 1:4, a verse the text does not have.
			Assert.Equal(Mat("1:3"), manager.GetNextUnfinishedVerse(Mat("1:1")));
			Assert.Equal(Mat("1:3"), manager.GetPrevUnfinishedVerse(Mat("1:4")));
		}

		[Fact]
		public void AVerseWithNoTextCanBeMarkedFinished()
		{
			ITextLock textLock = derived.ObtainLock("MAT", null);
			// Removing "One b." leaves verse 2 with only its marker, which is the empty verse
			// marked below.
			derived.PutText("MAT", null, false, Text.Replace("One b.", ""), textLock);
			textLock.Release();
			DerivedTranslationManager manager = new DerivedTranslationManager(derived, null);

			manager.MarkAsFinished(Mat("1:2"));
			Assert.Equal(TranslationStatus.Finished, manager.GetStatus(Mat("1:2"), null));
		}

		[Fact]
		public void AVerseStoredUnderTheOldUntrimmedHashStillReadsFinished()
		{
			DerivedTranslationManager manager = new DerivedTranslationManager(derived, null);
			manager.MarkAsFinished(Mat("1:2"));
			// Rewrite the stored hash as the older versions made it: of the verse's USFM untrimmed.
			string untrimmed = derived.Parser.GetVerseTokens(Mat("1:2"), true, true).Usfm;
			// Guards the test itself: if the two strings were equal, the old and new hashes would
			// match and nothing would be tested.
			Assert.NotEqual(untrimmed, untrimmed.TrimEnd());
			string statusFile = Path.Combine(derived.Directory, DerivedTranslationVerseFile.kFileName);
			XDocument status = XDocument.Load(statusFile);
			status.Root.Elements("Verse").Single(v => (string)v.Attribute("ref") == "MAT 1:2")
				.SetAttributeValue("derived", StringUtils.FindHashBase64(untrimmed, DerivedTranslationVerseFile.hashMaxCharCount));
			status.Save(statusFile);
			// Called after the save, so the status read next is taken from the rewritten file.
			DerivedTranslationVerseFile.Get("DER").CancelChanges();

			Assert.Equal(TranslationStatus.Finished, manager.GetStatus(Mat("1:2"), null));
		}

		[Fact]
		public void FinalizeMakesTheMergedProjectAStudyBibleOnItsBaseReadWithTheStudyBibleStylesheet()
		{
			folder.WriteProject("MAIN", "<Guid>main-guid</Guid><SBMergedTextName>MERGED</SBMergedTextName>", "MAT", Text);
			folder.WriteProject("MERGED", "", "MAT", Text.Replace("One a.", "One a.\\ef - \\fr 1:1 \\ft A note.\\ef*"));
			folder.Initialize();
			ScrText merged = ScrTextCollection.Get("MERGED");
			// Before finalizing, MERGED's stylesheet for book 40 has no ef tag.
			Assert.Null(merged.ScrStylesheet(40).GetTag("ef"));

			new SBConverter(ScrTextCollection.Get("MAIN")).FinalizeStudyBible();

			Assert.True(merged.IsStudyBible);
			Assert.Same(ScrTextCollection.Get("MAIN"), merged.TranslationInfo.BaseScrText);
			Assert.NotNull(merged.ScrStylesheet(40).GetTag("ef"));
			// Verse 1:1 reads Finished even though MERGED's verse carries an extra note that
			// BASE's does not.
			Assert.Equal(TranslationStatus.Finished, new DerivedTranslationManager(merged, null).GetStatus(Mat("1:1"), null));
		}

		[Fact]
		public void ChangedVersesListsTheVersesWhoseTextDiffersFromTheBaseTheyWereMarkedWith()
		{
			new DerivedTranslationManager(derived, null).MarkBookAsFinished(Mat("1:1"));
			ITextLock textLock = derived.ObtainLock("MAT", null);
			derived.PutText("MAT", null, false, Text.Replace("One b.", "One b, and more."), textLock);
			textLock.Release();

			var changed = new ChangedVerseTextCheck().FindChangedVerses(derived);

			// Only 1:2 differs from the text it was marked with; 1:1 and 1:3 are unchanged.
			Assert.Equal(new[] { "MAT 1:2" }, changed.Select(pair => pair.Key.ToString()));
			// The old and new text are shown in braces split by a bar: here the old part is empty
			// and ", and more" is what was added.
			Assert.Equal("One b{|, and more}.", changed[0].Value.Trim());
		}
	}
}
