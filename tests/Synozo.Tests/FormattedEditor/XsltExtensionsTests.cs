/*
 * Tests the XsltExtensions functions that stylesheets call through the "urn:extensions" namespace:
 * EscapeComment, UnescapeComment and Localize, plus FindXsltLocKeys, which collects the keys that
 * Localize looks up. The Localize test writes a German localization file next to the test binaries
 * and switches Localizer.Default to "de". xUnit calls Dispose after every test, which switches
 * back to "en" and deletes the file, so other tests see English.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using NetLoc;
using Synozo.FormattedEditor;
using Xunit;

namespace Synozo.Tests.FormattedEditor
{
	[Collection("UI")] // changes the localizer's language
	public class XsltExtensionsTests : IDisposable
	{
		const string Xslt =
			"<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform' " +
			"xmlns:extensions='urn:extensions' exclude-result-prefixes='extensions'>" +
			"<xsl:output method='xml' omit-xml-declaration='yes'/>" +
			"<xsl:template match='/v'><p><xsl:comment><xsl:value-of select='extensions:EscapeComment(@usfm)'/></xsl:comment>" +
			"<b><xsl:value-of select=\"extensions:Localize('Verse')\"/></b>" +
			"<i><xsl:value-of select='extensions:UnescapeComment(@escaped)'/></i></p></xsl:template>" +
			"</xsl:stylesheet>";

		/// <summary>
		/// Kept in the base directory so that the language switch to "de" can find the file.
		/// </summary>
		private readonly string germanFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Localization.de.txt");

		public void Dispose()
		{
			Localizer.Default.LanguageId = "en";
			File.Delete(germanFile);
		}

		private static string Transform(string xml)
		{
			var transform = new XslCompiledTransform();
			transform.Load(XmlReader.Create(new StringReader(Xslt)));
			var args = new XsltArgumentList();
			args.AddExtensionObject("urn:extensions", new XsltExtensions());
			var result = new StringWriter();
			transform.Transform(XmlReader.Create(new StringReader(xml)), args, result);
			return result.ToString();
		}

		[Fact]
		public void StylesheetEscapesUnescapesAndLocalizes()
		{
			// A tab separates the key Xslt."Verse", built from the text passed to Localize, from
			// its German text.
			File.WriteAllLines(germanFile, new[] { "Xslt.\"Verse\"\tVers" });
			Localizer.Default.LanguageId = "de";

			string html = Transform("<v usfm='\\v 1 -->' escaped='%005Cf%0020%002B'/>");

			// EscapeComment writes each character as '%' followed by four hex digits, for example
			// '\\' as %005C and '-' as %002D, so "-->" cannot end the comment early.
			// UnescapeComment turns "%005Cf%0020%002B" back into "\\f +".
			Assert.Equal("<p><!--%005Cv%0020%0031%0020%002D%002D%003E--><b>Vers</b><i>\\f +</i></p>", html);
		}

		[Fact]
		public void UnescapeCommentReversesEscapeComment()
		{
			// A Hebrew letter and a character outside the Basic Multilingual Plane check that
			// surrogate pairs survive the round trip.
			string text = "\\f + Gen 1:1 \u05D0\U0001D11E";
			Assert.Equal(text, XsltExtensions.UnescapeComment(XsltExtensions.EscapeComment(text)));
		}

		[Fact]
		public void FindXsltLocKeysFindsTheKeysLocalizeLooksUp()
		{
			// Finds the Localize('...') calls in every input string, in order, and gives each key
			// as Xslt."text" with the text itself as the default.
			var keys = new[] { Xslt, "<x>extensions:Localize('Chapter')</x>" }.FindXsltLocKeys();

			Assert.Equal(new[] { new LocKey("Xslt.\"Verse\"", "Verse"), new LocKey("Xslt.\"Chapter\"", "Chapter") }, keys);
		}
	}
}
