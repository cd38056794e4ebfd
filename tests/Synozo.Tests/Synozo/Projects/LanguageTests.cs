/*
 * Checks that a language file drives a project's character categorizer and its language-aware
 * search. The constructor writes a "Turkish" language file with its case pairs, "-" as medial
 * punctuation and one diacritic, then writes project TRK in that language and initializes the
 * folder. The tests read the categorizer, the case-letter lists and the search results, and then
 * save an edited language to show that the change reaches the project.
 */
using System;
using System.Linq;
using Xunit;

namespace Synozo.Tests.Synozo.Projects
{
	/// <summary>
	/// Language settings (.lds files), the character categorizer built from them and the
	/// language-aware search.
	/// </summary>
	[Collection("Projects")]
	public class LanguageTests : IDisposable
	{
		private readonly ProjectsFolder folder = new ProjectsFolder();

		public LanguageTests()
		{
			// Dotted and dotless i pair up in their own way: ı/I and i/İ.
			folder.WriteLanguage("Turkish", "a/A ı/I i/İ s/S ç/Ç", "-", "\u0301");
			folder.WriteProject("TRK", "<Language>Turkish</Language>");
			// Initialize runs after both files are written, so the collection reads the language
			// and the project together.
			folder.Initialize();
		}

		public void Dispose()
		{
			folder.Dispose();
		}

		[Fact]
		public void CategorizerFollowsTheLanguageFile()
		{
			CharacterCategorizer categorizer = ScrTextCollection.Get("TRK").CharacterCategorizer;

			Assert.True(categorizer.IsWordFormingCharacter('ç'));
			Assert.True(categorizer.IsWordMedialPunctuation('-'));
			// Medial punctuation is a separate category from word-forming characters.
			Assert.False(categorizer.IsWordFormingCharacter('-'));
			Assert.True(categorizer.IsDiacritic('\u0301'));
			Assert.False(categorizer.IsWordFormingCharacter('~'));
			// This character is not listed in the language file, yet it still counts as a
			// single-character word.
			Assert.True(categorizer.IsSingleCharacterWord('\u4E2D'));
			// The file's own pairs take the place of default casing: ı goes up to I, and İ goes
			// down to i.
			Assert.Equal('I', categorizer.ToUpper('ı'));
			Assert.Equal('i', categorizer.ToLower('İ'));
		}

		[Fact]
		public void CaseLettersOfTheLanguageAgreeWithItsCategorizer()
		{
			ScrLanguage language = ScrTextCollection.GetLanguage("Turkish");
			CharacterCategorizer categorizer = language.CharacterCategorizer;

			// The letters keep the order of the pairs in the file.
			Assert.Equal("aıisç", language.LowerCaseLetters);
			Assert.Equal("AIİSÇ", language.UpperCaseLetters);
			for (int i = 0; i < language.LowerCaseLetters.Length; i++)
				Assert.Equal(language.UpperCaseLetters[i], categorizer.ToUpper(language.LowerCaseLetters[i]));

			// Setting Characters rebuilds both lists from the new pairs.
			language.Characters = "a/A s/S ç/Ç";
			Assert.Equal("asç", language.LowerCaseLetters);
			Assert.Equal("ASÇ", language.UpperCaseLetters);
		}

		[Fact]
		public void SearchIgnoringCaseUsesTheLanguagesCasePairs()
		{
			ScrLanguage language = ScrTextCollection.Get("TRK").LanguageEngine;
			FindReplaceOptions options = new FindReplaceOptions(false, false, true, true);

			MatchRange[] found = language.SearchTextAll("Isa isa İsa", 0, "İSA", options).ToArray();

			Assert.Equal(new[] { new MatchRange(4, 3), new MatchRange(8, 3) }, found);
		}

		[Fact]
		public void SearchIgnoringDiacriticsKeepsTheCallersOptions()
		{
			ScrLanguage language = ScrTextCollection.Get("TRK").LanguageEngine;
			FindReplaceOptions options = new FindReplaceOptions(false, true, false, false);

			// Hangul syllables decompose into several letters, so this text is searched exactly.
			Assert.Null(language.SearchText("\uD55C sa", 0, "s\u00E1", options));
			// The search does not change the options object the caller passed in.
			Assert.True(options.IgnoreDiacritics);
			// Without the blocking text, the accented pattern matches "sa" at offset 0, length 2.
			Assert.Equal(new MatchRange(0, 2), language.SearchText("sa x", 0, "s\u00E1", options));
		}

		[Fact]
		public void SavedLanguageReachesTheProjectsWrittenInIt()
		{
			ScrText scrText = ScrTextCollection.Get("TRK");
			Assert.False(scrText.CharacterCategorizer.IsWordMedialPunctuation('q'));

			ScrLanguage edited = new ScrLanguage("Turkish");
			edited.MedialPunctuation = "- q";
			edited.Save();

			// The already-open project sees the saved punctuation without being fetched again, and
			// the collection now returns the saved instance.
			Assert.True(scrText.CharacterCategorizer.IsWordMedialPunctuation('q'));
			Assert.Same(edited, ScrTextCollection.GetLanguage("Turkish"));
		}
	}
}
