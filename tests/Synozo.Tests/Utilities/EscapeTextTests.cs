/*
 * Checks that escaping text and then unescaping it gives back the original, including long text
 * that the escaper handles in pieces.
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

		[Fact]
		public void LongTextIsEscapedInPiecesThatKeepACharacterWhole()
		{
			// the first piece of 32767 characters would end inside the emoji's surrogate pair
			string text = new string('a', 32766) + "\U0001F600b";

			string escaped = StringUtils.EscapeLongDataString(text);
			// The emoji comes out whole as its four UTF-8 bytes, not as two separately escaped
			// surrogate halves.
			Assert.Equal(new string('a', 32766) + "%F0%9F%98%80b", escaped);
			Assert.Equal(text, StringUtils.UnescapeLongDataString(escaped));
		}
	}
}
