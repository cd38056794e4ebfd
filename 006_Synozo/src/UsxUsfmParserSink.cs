/*
 * Turns USFM parser events into USX by writing elements straight to a caller-supplied XmlWriter.
 * Start callbacks open an element with its attributes and leave it open. End callbacks call
 * WriteEndElement, which closes whatever element is innermost, so the output is only well nested
 * if the events arrive properly paired. Chapter, verse, unmatched, link, figure and optbreak are
 * written as complete elements at once, so text following a chapter or verse lands in the
 * enclosing element, not inside it. GotMarker is not overridden and produces nothing, and the
 * writer is never flushed or closed here.
 */
using System.Xml;

namespace Synozo
{
	internal class UsxUsfmParserSink : UsfmParserSink
	{
		private readonly XmlWriter xml;

		public UsxUsfmParserSink(XmlWriter xml)
		{
			this.xml = xml;
		}

		public override void StartPara(UsfmParserState state, string marker, bool unknown)
		{
			xml.WriteStartElement("para");
			xml.WriteAttributeString("style", marker);
			// The status attribute appears only for unknown markers, so its absence means the
			// marker is known.
			if (unknown)
				xml.WriteAttributeString("status", "unknown");
		}

	    public override void StartNote(UsfmParserState state, string marker, string caller, string category, bool closed)
	    {
	        xml.WriteStartElement("note");
	        // Caller is written before style. Category appears only when non-null, and closed
	        // appears only as "false", so a missing closed attribute means the note was closed.
	        xml.WriteAttributeString("caller", caller);
	        xml.WriteAttributeString("style", marker);

            if (category != null)
                xml.WriteAttributeString("category", category);
            if (!closed)
                xml.WriteAttributeString("closed", "false");
	    }

		public override void StartBook(UsfmParserState state, string marker, string code)
		{
			xml.WriteStartElement("book");
			xml.WriteAttributeString("code", code);
			xml.WriteAttributeString("style", marker);
		}

		public override void Chapter(UsfmParserState state, string number, string marker, string altNumber, string pubNumber)
		{
			xml.WriteStartElement("chapter");
			xml.WriteAttributeString("number", number);
			xml.WriteAttributeString("style", marker);

			// The alternate and published numbers are optional attributes, written only when
			// non-null; the same rule holds in Verse.
			if (altNumber != null)
				xml.WriteAttributeString("altnumber", altNumber);

			if (pubNumber != null)
				xml.WriteAttributeString("pubnumber", pubNumber);
			
			// Closed at once, so a chapter is an empty marker element rather than a container for
			// the content after it.
			xml.WriteEndElement();
		}

		public override void Verse(UsfmParserState state, string number, string marker, string altNumber, string pubNumber)
		{
			xml.WriteStartElement("verse");

		    xml.WriteAttributeString("number", number);
            xml.WriteAttributeString("style", marker);

            if (altNumber != null)
                xml.WriteAttributeString("altnumber", altNumber);

            if (pubNumber != null)
                xml.WriteAttributeString("pubnumber", pubNumber);
			
			xml.WriteEndElement();
		}

		public override void EndBook(UsfmParserState state, string marker)
		{
			xml.WriteEndElement();
		}

		public override void EndPara(UsfmParserState state, string marker)
		{
			// Ends whatever element is open, which is the paragraph only if every char, note and
			// table event inside it was ended first.
			xml.WriteEndElement();
		}

		public override void EndChar(UsfmParserState state, string marker)
		{
			xml.WriteEndElement();
		}

	    public override void EndNote(UsfmParserState state, string marker)
	    {
	        xml.WriteEndElement();
	    }

	    public override void EndTable(UsfmParserState state)
	    {
	        xml.WriteEndElement();
	    }

	    public override void EndRow(UsfmParserState state, string marker)
	    {
	        xml.WriteEndElement();
	    }

	    public override void EndCell(UsfmParserState state, string marker)
	    {
	        xml.WriteEndElement();
	    }

	    public override void Text(UsfmParserState state, string text)
		{
			// WriteString escapes characters such as < and &, so they are written as text rather
			// than read as markup.
			xml.WriteString(text);
		}

		public override void StartTable(UsfmParserState state)
		{
			// Unlike rows and cells, the table element gets no style attribute.
			xml.WriteStartElement("table");
		}

		public override void StartRow(UsfmParserState state, string marker)
		{
			xml.WriteStartElement("row");
			xml.WriteAttributeString("style", marker);
		}

		public override void StartCell(UsfmParserState state, string marker, string align)
		{
			xml.WriteStartElement("cell");
			xml.WriteAttributeString("style", marker);
			// Align is always written, unlike the optional attributes elsewhere in this class.
			xml.WriteAttributeString("align", align);
		}

		public override void StartChar(UsfmParserState state, string markerWithoutPlus, bool closed, bool unknown)
		{
			xml.WriteStartElement("char");
			xml.WriteAttributeString("style", markerWithoutPlus);
			if (unknown)
				xml.WriteAttributeString("status", "unknown");
			if (!closed)
				xml.WriteAttributeString("closed", "false");
		}

	    public override void Unmatched(UsfmParserState state, string marker)
	    {
	        xml.WriteStartElement("unmatched");
	        xml.WriteAttributeString("marker", marker);
	        xml.WriteEndElement();
	    }

	    public override void Link(UsfmParserState state, string marker, string display, string target)
	    {
	        xml.WriteStartElement("link");
            xml.WriteAttributeString("style", marker);
            xml.WriteAttributeString("display", display);
            xml.WriteAttributeString("target", target);
	        xml.WriteEndElement();
	    }

	    public override void Figure(UsfmParserState state, string marker, string desc, string file, string size, string loc, string copy, string caption, string reference)
	    {
	        xml.WriteStartElement("figure");
	        xml.WriteAttributeString("style", marker);
	        xml.WriteAttributeString("desc", desc);
	        xml.WriteAttributeString("file", file);
	        xml.WriteAttributeString("size", size);
	        xml.WriteAttributeString("loc", loc);
	        xml.WriteAttributeString("copy", copy);
	        xml.WriteAttributeString("ref", reference);
	        // The caption becomes the element's text content, after all attributes, since
	        // attributes must be written before content.
	        xml.WriteString(caption);
	        xml.WriteEndElement();
	    }

        public override void StartSidebar(UsfmParserState state, string marker, string category, bool closed)
        {
            xml.WriteStartElement("sidebar");
            xml.WriteAttributeString("style", marker);

            if (category != null)
                xml.WriteAttributeString("category", category);
            if (!closed)
                xml.WriteAttributeString("closed", "false");
        }

        public override void EndSidebar(UsfmParserState state, string marker)
        {
            xml.WriteEndElement();
        }

        public override void OptBreak(UsfmParserState state)
        {
            // A null value gives an empty optbreak element.
            xml.WriteElementString("optbreak", null);
        }
    }
}
