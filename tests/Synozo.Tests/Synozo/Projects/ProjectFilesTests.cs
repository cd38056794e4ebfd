/*
 * Tests the side files a project keeps next to its books: each test writes one such file into a
 * fresh project folder, calls folder.Initialize so the project list is read again, and then reads
 * the file back through its class. xUnit makes a new instance for every test, so the field
 * initializer and constructor give each test its own ProjectsFolder holding project ABC with
 * Matthew, and Dispose removes it. In every test the side file is written before Initialize, and
 * the project is fetched only after Initialize. The Projects collection keeps these tests from
 * running alongside other tests that share the static project list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Synozo.BibleInfo;
using Synozo.Checking;
using Xunit;

namespace Synozo.Tests.Synozo.Projects
{
	/// <summary>
	/// The files a project keeps beside its books: users, book names, checking statuses, word
	/// analyses and text-mapping rules.
	/// </summary>
	[Collection("Projects")]
	public class ProjectFilesTests : IDisposable
	{
		/// <summary>
		/// A new folder for every test, because xUnit builds a new class instance for each fact.
		/// </summary>
		private readonly ProjectsFolder folder = new ProjectsFolder();
		private readonly string projectDir;

		public ProjectFilesTests()
		{
			// Project ABC holds only MAT, with the text ProjectsFolder.Matthew; the returned
			// directory is where the side files are written.
			projectDir = folder.WriteProject("ABC", "", "MAT", ProjectsFolder.Matthew);
		}

		public void Dispose()
		{
			folder.Dispose();
		}

		/// <summary>
		/// Three users. Ann is first user and administrator for all books. Ben is a team member
		/// whose grants are MAT chapter 2 and all of MRK, since MRK has a Book element with no
		/// Chapter. Cy is an observer for all books.
		/// </summary>
		private void WriteUsers()
		{
			File.WriteAllText(Path.Combine(projectDir, "ProjectUsers.xml"),
				"<ProjectUsers PeerSharing=\"false\">" +
				"<User UserName=\"Ann\" FirstUser=\"true\"><Role>Administrator</Role><AllBooks>true</AllBooks><Books /></User>" +
				"<User UserName=\"Ben\"><Role>TeamMember</Role><AllBooks>false</AllBooks>" +
				"<Books><Book Id=\"MAT\"><Chapter>2</Chapter></Book><Book Id=\"MRK\" /></Books></User>" +
				"<User UserName=\"Cy\"><Role>Observer</Role><AllBooks>true</AllBooks><Books /></User>" +
				"</ProjectUsers>");
		}

		[Fact]
		public void ProjectUsersTellWhoMayEditWhichBook()
		{
			WriteUsers();
			folder.Initialize();
			ScrText scrText = ScrTextCollection.Get("ABC");

			// A project with a users file counts as shared.
			Assert.True(scrText.IsProjectShared);
			// For MAT chapter 2, Ann qualifies through AllBooks and Ben through his chapter grant;
			// Cy, an observer, never appears in any of these lists.
			Assert.Equal(new[] { "Ann", "Ben" }, ProjectUser.WhoCanEdit(scrText, "MAT", "2"));
			// A null chapter asks about the whole book, and Ben's MAT grant covers only chapter 2,
			// so only Ann remains.
			Assert.Equal(new[] { "Ann" }, ProjectUser.WhoCanEdit(scrText, "MAT", null));
			// Ben's MRK grant has no chapters and so covers the whole book, letting him edit it
			// even with a null chapter.
			Assert.Equal(new[] { "Ann", "Ben" }, ProjectUser.WhoCanEdit(scrText, "MRK", null));
			// Everyone but the observer can edit somewhere.
			Assert.Equal(new[] { "Ann", "Ben" }, ProjectUser.WhoCanEditAnywhere(scrText).ToArray());
		}

		[Fact]
		public void UserMissingFromTheProjectUsersMayNotWrite()
		{
			WriteUsers();
			folder.Initialize();
			ScrText scrText = ScrTextCollection.Get("ABC");
			// The user running the tests is none of Ann, Ben or Cy. The lock is still handed out
			// but is not writable, and PutText refuses it with SafetyCheckException.
			ITextLock textLock = scrText.ObtainLock("MAT", null);

			Assert.False(textLock.Writable);
			Assert.Throws<SafetyCheckException>(() => scrText.PutText("MAT", null, false, ProjectsFolder.Matthew, textLock));
			// Released after the refused write as well, so the lock does not outlive the test.
			textLock.Release();
		}

		[Fact]
		public void BookNamesAreReadLookedUpAndSaved()
		{
			File.WriteAllText(Path.Combine(projectDir, "BookNames.xml"),
				"<BookNames><book code=\"MAT\" abbr=\"Mt\" short=\"Matayo\" long=\"Injili ya Matayo\" /></BookNames>");
			folder.Initialize();
			BookNames names = BookNames.Get("ABC");

			// Book 40 is MAT, whose short name comes from the file.
			Assert.Equal("Matayo", names.GetShortName(40));
			// The lowercase "matayo" is found only when the second argument is true; with false
			// the same lookup gives -1.
			Assert.Equal(40, names.GetBookNumFromShortName("matayo", true));
			Assert.Equal(-1, names.GetBookNumFromShortName("matayo", false));

			// Book 41 is MRK, which the file did not name. The change reaches BookNames.xml only
			// through Save.
			names.SetLongName(41, "Injili ya Marko");
			names.Save();
			Assert.Contains("Injili ya Marko", File.ReadAllText(Path.Combine(projectDir, "BookNames.xml")));
		}

		[Fact]
		public void CheckingStatusIsSavedAndGoesStaleWhenTheBookChanges()
		{
			folder.Initialize();
			ScrText scrText = ScrTextCollection.Get("ABC");
			CheckingStatuses statuses = CheckingStatuses.Get("ABC");
			// The status is recorded against the book's current checksum, and Save writes it to
			// CheckingStatus.xml.
			statuses.PutCheckingStatus(new CheckingStatus("MAT", "Markers", scrText.GetBookCheckSum(40), 0, 0));
			statuses.Save();

			// A new CheckingStatuses reads the file again, so the assertions check what Save wrote
			// rather than the object held in memory.
			CheckingStatus read = new CheckingStatuses("ABC", "CheckingStatus.xml").GetCheckingStatus("MAT", "Markers");
			Assert.True(read.Successful);
			Assert.True(scrText.IsCheckSumCurrent(40, read.MD5));

			ITextLock textLock = scrText.ObtainLock("MAT", "1");
			// Rewriting chapter 1 changes the book, so its checksum no longer matches the stored
			// MD5.
			scrText.PutText("MAT", "1", false, "\\id MAT Test\r\n\\c 1\r\n\\p\r\n\\v 1 Changed.\r\n", textLock);
			textLock.Release();
			Assert.False(scrText.IsCheckSumCurrent(40, read.MD5));
		}

		[Fact]
		public void WordAnalysisForAPlaceWinsOverTheDefault()
		{
			// The word logos has two analyses. The first has no references and serves as the
			// default; the second is tied to the place JHN.1.1.4.
			File.WriteAllText(Path.Combine(projectDir, BibleInfoWordAnalyses.fileName),
				"<WordAnalyses><Word><WordText>logos</WordText><Analyses>" +
				"<Analysis><Lemmas><Lemma text=\"word\" tag=\"N\" /></Lemmas><References /></Analysis>" +
				"<Analysis><Lemmas><Lemma text=\"reason\" tag=\"N\" /></Lemmas><References><WordRef>JHN.1.1.4</WordRef></References></Analysis>" +
				"</Analyses></Word></WordAnalyses>", Encoding.UTF8);
			folder.Initialize();
			BibleInfoWordAnalyses analyses = BibleInfoWordAnalyses.Get(ScrTextCollection.Get("ABC"));

			// "Logos" with a capital still finds the word "logos", and the matching reference
			// picks the analysis "reason".
			Assert.Equal("reason", analyses.GetAnalysis("Logos", new WordRef("JHN.1.1.4")).Lemmas[0].LemmaText);
			// Any other place falls back to the analysis with no references, "word".
			Assert.Equal("word", analyses.GetAnalysis("logos", new WordRef("JHN.1.1.9")).Lemmas[0].LemmaText);
			// A word the file does not hold gives null.
			Assert.Null(analyses.GetAnalysis("other", new WordRef("JHN.1.1.4")));
		}

		[Fact]
		public void MissingWordAnalysesFileGivesNoAnalysis()
		{
			folder.Initialize();
			BibleInfoWordAnalyses analyses = BibleInfoWordAnalyses.Get(ScrTextCollection.Get("ABC"));

			// With no analyses file, Get still returns an object, which answers null for any word.
			Assert.Null(analyses.GetAnalysis("logos", new WordRef("JHN.1.1.4")));
		}

		[Fact]
		public void MappingRulesOfTheProjectRewriteText()
		{
			// Four lines: a comment starting with #, then three rules. Only the three rules come
			// back from ReadMap.
			File.WriteAllLines(Path.Combine(projectDir, "PrintDraftChanges.txt"), new[]
			{
				"# swap the halves of a hyphenated word",
				"'(\\w+)-(\\w+)' > '\\2-\\1'",
				"in '\\\\f .*?\\\\f\\*' : 'a' > 'A'",
				"'~' > 'x\\ty'"
			}, Encoding.UTF8);
			folder.Initialize();
			TextMapper mapper = new TextMapper();
			List<RegexReplacement> rules = mapper.ReadMap(ScrTextCollection.Get("ABC"));

			Assert.Equal(3, rules.Count);
			// Trace: "one-day" matches the first rule and becomes "day-one". The bare "a" stays,
			// because the second rule applies only inside a \f ... \f* span, where "a" becomes
			// "A". Finally "~" becomes x, a tab and y.
			Assert.Equal("day-one a \\f A\\f* x\ty", mapper.MapText(rules, "one-day a \\f a\\f* ~"));
		}
	}
}
