/*
 * Checks how a saved selection, together with the text just before and after it, is found again in
 * changed text. MatchContexts returns the found range through its ref start and end.
 * MatchAndReviseContexts also rewrites the selection and contexts, and reports whether they were
 * found.
 */
using Utilities;
using Xunit;

namespace Synozo.Tests.Utilities
{
	public class ContextMatchTests
	{
		private const string before = @"\v 1 In the beginning God created the heaven and the earth. \v 2 And the earth was without form";

		[Fact]
		public void SelectionIsRefoundAfterTextIsInsertedBeforeIt()
		{
			// "created" was selected at 31 with its surroundings saved; then words were added in front.
			int oldStart = before.IndexOf("created");
			string after = before.Replace("In the beginning", "In the very very beginning");
			int start = oldStart, end = 0;
			// The start passed in is the old offset, ten characters short of where the word now
			// stands, because "very very " was inserted in front of it.
			StringUtils.MatchContexts(after, "beginning God ", "created", " the heaven", null, ref start, ref end);
			Assert.Equal(after.IndexOf("created"), start);
			Assert.Equal(start + "created".Length, end);
		}

		[Fact]
		public void OfTwoOccurrencesTheOneInItsContextIsChosen()
		{
			// "the earth" stands twice; the saved context points to the second one.
			int start = 0, end = 0;
			StringUtils.MatchContexts(before, "And ", "the earth", " was", null, ref start, ref end);
			// A plain search for "the earth" would find the first occurrence; the context "And "
			// picks the second.
			Assert.Equal(before.LastIndexOf("the earth"), start);
		}

		[Fact]
		public void EditedSelectionIsRevisedFromItsContexts()
		{
			string edited = before.Replace("created", "made");
			string contextBefore = "beginning God ", selection = "created", contextAfter = " the heaven";
			int position = before.IndexOf("created"), end = 0;
			bool found = StringUtils.MatchAndReviseContexts(edited, contextBefore, selection, contextAfter, position, null, false,
				ref contextBefore, ref selection, ref contextAfter, ref position, ref end);
			Assert.True(found);
			Assert.Equal("made", selection);
			Assert.Equal(edited.IndexOf("made"), position);
			Assert.Equal(position + 4, end);
			Assert.Equal("beginning God ", contextBefore);
		}

		[Fact]
		public void SelectionThatIsGoneIsReportedAtZero()
		{
			string contextBefore = "xyz ", selection = "qqq", contextAfter = " www";
			int position = 12, end = 0;
			bool found = StringUtils.MatchAndReviseContexts(before, contextBefore, selection, contextAfter, position, null, false,
				ref contextBefore, ref selection, ref contextAfter, ref position, ref end);
			Assert.False(found);
			Assert.Equal(0, position);
		}
	}
}
