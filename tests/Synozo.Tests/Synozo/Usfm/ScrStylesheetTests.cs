/*
 * Loads the shipped stylesheet for book 40 of the UsfmFolder project, and stylesheets written to
 * disk, and checks what each tag holds. The checks cover style types, text types and text
 * properties, and that end markers get their own tags. They check that a project's custom.sty
 * changes only the keys it names for existing markers and adds new markers, with defaults when
 * TextType is left out. They also check that an unknown key throws an exception that names the
 * file and the marker. Tests that write custom.sty reload the stylesheet before reading it.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Synozo.Tests.Synozo.Usfm
{
	/// <summary>
	/// Reading the shipped usfm.sty and a project's custom.sty.
	/// </summary>
	[Collection("Projects")]
	public class ScrStylesheetTests : IDisposable
	{
		private readonly UsfmFolder folder = new UsfmFolder();

		public void Dispose()
		{
			folder.Dispose();
		}

		[Fact]
		public void ShippedStylesheetDefinesTheStandardMarkers()
		{
			ScrStylesheet sty = folder.ScrText.ScrStylesheet(40);

			Assert.Equal(ScrStyleType.scParagraphStyle, sty.GetTag("p").StyleType);
			Assert.Equal(ScrTextType.scVerseText, sty.GetTag("q1").TextType);
			Assert.True(sty.GetTag("id").HasTextProperty(TextProperties.scBook));
			Assert.True(sty.GetTag("c").HasTextProperty(TextProperties.scChapter));
			Assert.True(sty.GetTag("v").HasTextProperty(TextProperties.scVerse));
			Assert.Equal("f*", sty.GetTag("f").Endmarker);
			// The \f tag names its end marker, and that end marker has a tag of its own with the
			// end style.
			Assert.Equal(ScrStyleType.scEndStyle, sty.GetTag("f*").StyleType);
			Assert.Equal(ScrStyleType.scEndStyle, sty.GetTag("nd*").StyleType);
			Assert.True(sty.GetTag("rem").HasTextProperty(TextProperties.scNonpublishable));
			Assert.False(sty.GetTag("rem").HasTextProperty(TextProperties.scPublishable));
			foreach (string marker in new[] { "h", "toc1", "mt1", "s1", "m", "pi", "li1", "tr", "th1", "tcr2", "fr", "ft", "fq",
				"xo", "xt", "add", "wj", "fig", "esb", "esbe", "cat", "ca", "cp", "va", "vp", "link" })
				Assert.NotNull(sty.GetTag(marker));
			// An unknown marker gives null rather than throwing.
			Assert.Null(sty.GetTag("zz"));
			// With no custom.sty, the stylesheet for book 40 is the same object DefaultStylesheet
			// returns.
			Assert.Same(sty, folder.ScrText.DefaultStylesheet);
		}

		[Fact]
		public void CustomStylesheetChangesTheKeysItNamesAndAddsMarkers()
		{
			File.WriteAllText(Path.Combine(folder.Path, "TST", "custom.sty"),
				"\\Marker p\r\n\\FontSize 20\r\n\r\n\\Marker zz\r\n\\Name zz - Custom\r\n\\StyleType Character\r\n\\TextType VerseText\r\n");
			// Without reloading, the custom.sty just written would not be read.
			folder.ScrText.ReloadStylesheet();

			ScrStylesheet sty = folder.ScrText.ScrStylesheet(40);

			ScrTag p = sty.GetTag("p");
			Assert.Equal(20, p.FontSize);
			Assert.Equal(ScrStyleType.scParagraphStyle, p.StyleType);
			// p takes the new FontSize but keeps its paragraph style type, and it is not added a
			// second time.
			Assert.Equal(1, sty.Tags.Count(t => t.Marker == "p"));
			Assert.Equal(ScrStyleType.scCharacterStyle, sty.GetTag("zz").StyleType);
			// The new character marker zz gets a matching end tag zz*.
			Assert.Equal(ScrStyleType.scEndStyle, sty.GetTag("zz*").StyleType);
		}

		[Fact]
		public void CustomMarkerWithoutTextTypeIsVerseTextAndARepeatedMarkerKeepsItsTextType()
		{
			File.WriteAllText(Path.Combine(folder.Path, "TST", "custom.sty"),
				"\\Marker h\r\n\\FontSize 14\r\n\r\n\\Marker zq\r\n\\StyleType Paragraph\r\n");
			folder.ScrText.ReloadStylesheet();

			ScrStylesheet sty = folder.ScrText.ScrStylesheet(40);

			// A new marker with no TextType gets verse text.
			Assert.Equal(ScrTextType.scVerseText, sty.GetTag("zq").TextType);
			// h keeps its shipped text type even though custom.sty gives it only a FontSize.
			Assert.Equal(ScrTextType.scOther, sty.GetTag("h").TextType);
		}

		[Fact]
		public void AnUnknownKeyIsReportedWithTheFileName()
		{
			string path = Path.Combine(folder.Path, "bad.sty");
			File.WriteAllText(path, "\\Marker p\r\n\\Colour 3\r\n");

			// Assert.Throws requires exactly Exception here; a subclass of it would fail the
			// assertion.
			Exception e = Assert.Throws<Exception>(() => new ScrStylesheet(path));

			Assert.Contains("bad.sty", e.Message);
			// The message names the marker whose entry holds the unknown key.
			Assert.Contains("p: ", e.Message);
		}

		[Fact]
		public void MarkerWithoutTextTypeCountsAsPublishable()
		{
			string path = Path.Combine(folder.Path, "plain.sty");
			File.WriteAllText(path, "\\Marker zp\r\n\\StyleType Paragraph\r\n");

			// With no TextType given, the marker still counts as publishable.
			Assert.True(new ScrStylesheet(path).GetTag("zp").HasTextProperty(TextProperties.scPublishable));
		}
	}
}
