/*
 * Checks DiffEngine.Diff on word and number arrays. Each item gives where a changed run starts in
 * each array, how many items were deleted from the first and how many were inserted from the
 * second.
 */
using Utilities;
using Xunit;

namespace Synozo.Tests.Utilities
{
	public class DiffEngineTests
	{
		[Fact]
		public void DiffListsTheReplacedDeletedAndInsertedRuns()
		{
			string[] a = { "In", "the", "beginning", "God", "created", "the", "heaven" };
			string[] b = { "In", "the", "beginning", "God", "made", "the", "heavens", "and", "earth" };
			DiffEngine.Item[] diff = DiffEngine.Diff(a, b);

			Assert.Equal(2, diff.Length);
			Assert.Equal(4, diff[0].StartA);
			Assert.Equal(1, diff[0].deletedA);
			Assert.Equal(4, diff[0].StartB);
			Assert.Equal(1, diff[0].insertedB);
			Assert.Equal(6, diff[1].StartA);
			Assert.Equal(1, diff[1].deletedA);
			// "heaven" became "heavens" and "and earth" was appended, so one item at index 6
			// deletes one word and inserts three.
			Assert.Equal(3, diff[1].insertedB);
		}

		[Fact]
		public void EqualListsHaveNoDifferenceAndAnEmptyListIsOneInsertion()
		{
			int[] a = { 1, 2, 3 };
			Assert.Empty(DiffEngine.Diff(a, new[] { 1, 2, 3 }));
			DiffEngine.Item[] diff = DiffEngine.Diff(new int[0], a);
			Assert.Single(diff);
			Assert.Equal(3, diff[0].insertedB);
			Assert.Equal(0, diff[0].deletedA);
		}
	}
}
