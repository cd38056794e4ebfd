/*
 * Tests XmlEditorControl, which shows XML through a forward XSLT and, when it also has a reverse
 * XSLT, turns the edited page back into XML. Forward maps a note element to a paragraph of class
 * "note". Reverse takes that paragraph's text, with spacing normalized, back into a note. A setup
 * with only the forward stylesheet gives a read-only view.
 */
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using Synozo.FormattedEditor;
using Synozo.Tests.Adaptor;
using Xunit;

namespace Synozo.Tests.FormattedEditor
{
	[Collection("UI")]
	public class XmlEditorControlTests
	{
		const string Forward =
			"<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'>" +
			"<xsl:output method='xml' omit-xml-declaration='yes'/>" +
			"<xsl:template match='/note'><p class='note'><xsl:value-of select='.'/></p></xsl:template>" +
			"</xsl:stylesheet>";

		const string Reverse =
			"<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'>" +
			"<xsl:output method='xml' omit-xml-declaration='yes'/>" +
			"<xsl:template match='/*'><note><xsl:value-of select=\"normalize-space(.//*[@class='note'])\"/></note></xsl:template>" +
			"</xsl:stylesheet>";

		static XslCompiledTransform Load(string xslt)
		{
			var transform = new XslCompiledTransform();
			transform.Load(XmlReader.Create(new StringReader(xslt)));
			return transform;
		}

		/// <summary>
		/// Pump runs in a finally block, so the queued scroll restore is handled even when an
		/// assertion fails.
		/// </summary>
		static System.Action ThenPump(System.Action steps)
		{
			return () =>
			{
				try { steps(); }
				finally { EditorHost.Pump(); }
			};
		}

		[Fact]
		public void ShowsXmlThroughForwardXsltAndEditComesBackThroughReverse()
		{
			var editor = new XmlEditorControl();
			editor.Setup("p.note { color: blue; }", Load(Forward), Load(Reverse), null, null, true);
			// Xml is set once the page is ready; the scroll restore it queues is pumped before the form closes.
			EditorHost.Run(editor, () => editor.SetupComplete, ThenPump(() =>
			{
				editor.Xml = "<note>Ask the elders</note>";
				Assert.Contains("<p class=\"note\">Ask the elders</p>", editor.HtmlEditor.HtmlDocument2.GetBody().innerHTML);
				Assert.Contains("p.note { color: blue; }", editor.GetHtmlSource());

				EditorTestUtil.RangeOf(editor.HtmlEditor, "elders").text = "apostles";
				// Reformat runs the page back through Reverse, so Xml gives the edited note.
				editor.Reformat();

				Assert.Equal("<note>Ask the apostles</note>", editor.Xml);
			}));
		}

		[Fact]
		public void OneWaySetupIsReadOnly()
		{
			var editor = new XmlEditorControl();
			// With only the CSS and the forward stylesheet, the control cannot map edits back to
			// XML. Setting Editable to true must throw ArgumentException, and Xml must come back
			// exactly as it was set.
			editor.Setup("", Forward);
			EditorHost.Run(editor, () => editor.SetupComplete, ThenPump(() =>
			{
				editor.Xml = "<note>Ask</note>";
				Assert.False(editor.Editable);
				Assert.Throws<System.ArgumentException>(() => editor.Editable = true);
				Assert.Equal("<note>Ask</note>", editor.Xml);
			}));
		}
	}
}
