using Utilities;
using Xunit;

namespace Synozo.Tests.Utilities
{
	public class HebrewTextTests
	{
		[Fact]
		public void HebrewLettersAreFoundAsHebrewRightToLeft()
		{
			Assert.Equal(new[] { "hebr", "rtl", "he" }, TTFScriptNameFinder.GetScriptInfo("\u05E9\u05DC\u05D5\u05DD"));
		}

		[Fact]
		public void ShinWithNoDotIsWrittenAsHashInBetaCode()
		{
			Assert.Equal("#LWM", StringUtils.ConvertHebrew2Beta("\u05E9\u05DC\u05D5\u05DD"));
			// with a dagesh and no dot after it
			Assert.Equal("#.F", StringUtils.ConvertHebrew2Beta("\u05E9\u05BC\u05B8"));
			Assert.Equal("$F", StringUtils.ConvertHebrew2Beta("\u05E9\u05C1\u05B8"));
		}

		[Fact]
		public void RightToLeftRunsAreReversedKeepingPointsWithTheirLetters()
		{
			// alef-qamets-bet after Latin text: the qamets stays after its alef
			Assert.Equal("ab \u05D1\u05D0\u05B8", "ab \u05D0\u05B8\u05D1".ReverseRTLSegmentsInString());
		}
	}
}
