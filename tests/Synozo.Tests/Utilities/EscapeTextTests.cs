/*
 * Checks that unescaping escaped text restores backslashes and line breaks unchanged.
 */
using Utilities;
using Xunit;

namespace Synozo.Tests.Utilities
{
	public class EscapeTextTests
	{
		[Fact]
		public void EscapedTextIsUnescapedAsItWas()
		{
			const string text = "C:\\My Projects\\new\\ABC.ssf\r\nline two\\";

			Assert.Equal(text, StringUtils.UnescapeText(StringUtils.EscapeText(text)));
		}
	}
}
