using System.Collections.Generic;
using System.Xml;

namespace Synozo
{
	/// <summary>
	/// Converts USFM tokens to USX.
	/// </summary>
	public static class UsfmToUsx
	{
		/// <summary>
		/// Writes the tokens as a "usx" element, closing every element left open at the end.
		/// </summary>
		public static void ConvertToXmlWriter(ScrStylesheet scrStylesheet, List<UsfmToken> tokens, XmlWriter writer)
		{
			writer.WriteStartElement("usx");
			writer.WriteAttributeString("version", "2.0");
			UsfmParser parser = new UsfmParser(scrStylesheet, tokens, new VerseRef(), new UsxUsfmParserSink(writer));
			parser.ProcessTokens();
			parser.CloseAll();
			writer.WriteEndElement();
		}
	}
}
