/*
 * Tests XHtmlGenerator's static text cleanup without any UI, so this class needs no UI collection.
 * CleanHtml must turn browser HTML into well-formed XHTML. RemoveInvalidCharacters must blank out
 * characters that XML cannot hold.
 */
using System.Xml;
using Synozo.FormattedEditor;
using Xunit;

namespace Synozo.Tests.FormattedEditor
{
	public class XhtmlGeneratorTests
	{
		[Fact]
		public void CleanHtmlTurnsBrowserHtmlIntoWellFormedXhtml()
		{
			// Covers upper-case tags, an unquoted attribute, a void BR, an &nbsp; entity, and a
			// bare attribute on an INPUT that has text after it.
			string html = "<P class=verse>In the beginning<BR>God&nbsp;said &amp; <INPUT disabled>it was good</P>";

			string xhtml = XHtmlGenerator.CleanHtml(html);

			Assert.Equal("<p class=\"verse\">In the beginning<br/>God&#x00A0;said &amp; " +
				"<input disabled=\"disabled\">it was good</input></p>", xhtml);
			var doc = new XmlDocument();
			doc.LoadXml(xhtml);
			Assert.Equal("In the beginningGod\u00A0said & it was good", doc.InnerText);
		}

		[Fact]
		public void CleanHtmlClosesInnerTagsFirstAndDropsStrayClosingTags()
		{
			// The unclosed i is closed before its parent b, the "</span>" that matches no open tag
			// is dropped, and the unclosed p is closed at the end.
			Assert.Equal("<b><i>x</i></b>y<p>z</p>", XHtmlGenerator.CleanHtml("<b><i>x</b></span>y<p>z"));
		}

		[Fact]
		public void RemoveInvalidCharactersBlanksControlsAndLoneSurrogates()
		{
			Assert.Equal("a b\tc\n \uD834\uDD1E  x",
				XHtmlGenerator.RemoveInvalidCharacters("a\u0001b\tc\n\uFFFF\uD834\uDD1E\uDD1E\uD834x"));
		}
	}
}
