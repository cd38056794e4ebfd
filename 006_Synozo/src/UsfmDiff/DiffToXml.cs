/*
 * Converts a flat list of diff tokens into a USX-like XmlDocument. One side of the diff (additions
 * or removals, chosen at construction) is laid out as real structure, and the other side is
 * flattened into empty placeholder elements. ConvertToXmlDocument hands an XmlWriter to Convert,
 * which walks the tokens once: for each token a first switch closes whatever open elements the
 * token ends, and a second switch opens or writes the token's own element. Which elements are open
 * is tracked only in the marker fields, which the Close methods clear as they write end elements,
 * so fields and writer must stay in step. GetCloseTag looks ahead for a char or note's end marker
 * so that marker's diff status can be stamped on the opening element.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Synozo.UsfmDiff
{
    class DiffToXml
    {
        /// <summary>
        /// Picks which op is dominant. With addDominant true, Add tokens become real content and
        /// Remove tokens become placeholder text elements; with false the roles swap. The op names
        /// are the strings written into diffop and closediffop attributes.
        /// </summary>
        public DiffToXml(bool addDominant)
        {
            dominantOp = addDominant ? DiffTokenOps.Add : DiffTokenOps.Remove;
            recessiveOp = addDominant ? DiffTokenOps.Remove : DiffTokenOps.Add;
            dominantOpName = addDominant ? "add" : "remove";
            recessiveOpName = addDominant ? "remove" : "add";
        }

        public XmlDocument ConvertToXmlDocument(List<DiffToken> diffTokens)
        {
            XmlDocument usxDoc = new XmlDocument();
            // The writer appends nodes to the empty document, and the using block closes it, after
            // which the written nodes are present in usxDoc, so the return has to come after the
            // block.
            using (XmlWriter w = usxDoc.CreateNavigator().AppendChild())
            {
                Convert(diffTokens, w);
                w.Flush();
            }
            return usxDoc;
        }

        /// <summary>
        /// Writer for the conversion in progress, shared by Convert and the Close and WriteDiffInfo
        /// helpers; it is assigned at the start of Convert.
        /// </summary>
        private XmlWriter xmlw;
        private DiffTokenOps dominantOp;
        private DiffTokenOps recessiveOp;
        private string dominantOpName;
        private string recessiveOpName;

        /// <summary>
        /// Each marker field is set when its element is opened and cleared when that element is
        /// closed, so a non-null value means an end element is still owed; the Close methods test
        /// this before writing one. chapMarker stands for both book and chapter elements.
        /// </summary>
        private string chapMarker;
        private string paraMarker;
        private string noteMarker;
        private string charMarker;
        private string charEndMarker;
        private string noteEndMarker;
        /// <summary>
        /// Wraps all output in a single usx element and closes every element it opened before
        /// returning.
        /// </summary>
        private void Convert(List<DiffToken> diffTokens, XmlWriter xmlw)
        {
            this.xmlw = xmlw;
            // Clears the markers so that no element is treated as open at the start of this call.
            chapMarker = null;
            paraMarker = null;
            noteEndMarker = null;
            noteMarker = null;
            charMarker = null;
            xmlw.WriteStartElement("usx");
            // Parallel to diffTokens, so index i refers to the same token in both lists.
            List<UsfmToken> tokens = new List<UsfmToken>(diffTokens.Count);
            foreach (DiffToken d in diffTokens)
                tokens.Add(d.Token);
            for (int i = 0; i < tokens.Count; ++i)
            {
                UsfmToken token = tokens[i];
                DiffTokenOps diffOp = diffTokens[i].Op;
                // Recessive tokens are not laid out as structure. Each becomes an empty text
                // element holding its id, op name and the token's own USFM in difftext, and it
                // closes nothing, so the surrounding open elements continue across it. For
                // example, with addDominant true, a removed paragraph marker appears only as
                // difftext on a text element inside the current para.
                if (diffOp == recessiveOp)
                {
                    xmlw.WriteStartElement("text");
                    xmlw.WriteAttributeString("diffid", diffTokens[i].Id);
                    xmlw.WriteAttributeString("diffop", recessiveOpName);
                    xmlw.WriteAttributeString("difftext", token.ToUsfm());
                    xmlw.WriteEndElement();
                    continue;
                }
                
                // An unknown marker outside any note with no reachable end marker is treated like
                // a paragraph marker; otherwise it is treated like a character style. Because of
                // the short-circuit, GetCloseTag is reached here only for Unknown tokens, and it
                // reads noteEndMarker, so it must run before this token changes the note state.
                bool isUnkownEmbedded = false;
                if (token.Type == UsfmTokenType.Unknown && noteMarker == null && GetCloseTag(diffTokens, i) == null)
                    isUnkownEmbedded = true;
                
                // First pass: close the elements this token ends. The order char, note, para,
                // chapter matters because WriteEndElement always closes the innermost open
                // element, so closing must unwind in nesting order for each cleared marker to
                // match the element actually ended.
                switch (token.Type)
                {
                    // Book and chapter end everything that is open, including a previous book or
                    // chapter, so book and chapter elements are siblings under usx.
                    case UsfmTokenType.Book: // book
                    case UsfmTokenType.Chapter: // chapter
                    CloseCharStyle();
                    CloseNoteStyle();
                    CloseParaStyle();
                    CloseChapStyle();
                    break;

                // A verse or a new character style ends only an open character style; paragraphs
                // and notes continue.
                case UsfmTokenType.Verse: // verse
                case UsfmTokenType.Character: // character style
                    CloseCharStyle();
                    break;

                case UsfmTokenType.Text: // text
                    break;

                case UsfmTokenType.Paragraph: // paragraph
                    CloseCharStyle();
                    CloseNoteStyle();
                    CloseParaStyle();
                    break;

                case UsfmTokenType.Note: // note
                    CloseCharStyle();
                    CloseNoteStyle();
                    break;

                // A matched end token produces no element of its own, because its diff status was
                // already written on the opening element via GetCloseTag. An end marker that
                // matches neither open element is kept as an unmatched element so it is not lost.
                case UsfmTokenType.End: // close char or note
                    if (token.Marker.Equals(charEndMarker))
                        CloseCharStyle();
                    else if (token.Marker.Equals(noteEndMarker))
                    {
                        CloseCharStyle();
                        CloseNoteStyle();
                    }
                    else
                    {
                        xmlw.WriteStartElement("unmatched");
                        xmlw.WriteAttributeString("marker", token.Marker);
                        WriteDiffInfo(diffTokens[i]);
                        xmlw.WriteEndElement();
                    }
                    break;

                case UsfmTokenType.Unknown: // unkown
                    if (isUnkownEmbedded)
                    {
                        // If unknown marker is embedded within continuing usfm.
                        CloseCharStyle();
                        CloseNoteStyle();
                        CloseParaStyle();
                    }
                    else
                    {
                        CloseCharStyle();
                    }
                    break;
                }

                // Second pass: open the token's element and record its marker so that the first
                // pass of later tokens knows what to close. Book, chapter, paragraph, char and
                // note elements are left open, while verse is written as a self-contained
                // milestone.
                switch (token.Type)
                {
                case UsfmTokenType.Book: // book
                    chapMarker = token.Marker;
                    xmlw.WriteStartElement("book");
                    // Data[0] holds the book code here, and the chapter or verse number and the
                    // note caller below, so tokens of these types must carry at least one data
                    // item.
                    xmlw.WriteAttributeString("code", token.Data[0]);
                    xmlw.WriteAttributeString("style", token.Marker);
                    WriteDiffInfo(diffTokens[i]);
                    break;

                case UsfmTokenType.Chapter: // chapter
                    chapMarker = token.Marker;
                    xmlw.WriteStartElement("chapter");
                    xmlw.WriteAttributeString("number", token.Data[0]);
                    xmlw.WriteAttributeString("style", token.Marker);
                    WriteDiffInfo(diffTokens[i]);
                    break;

                case UsfmTokenType.Verse: // verse
                    xmlw.WriteStartElement("verse");
                    xmlw.WriteAttributeString("number", token.Data[0]);
                    xmlw.WriteAttributeString("style", token.Marker);
                    WriteDiffInfo(diffTokens[i]);
                    xmlw.WriteEndElement();
                    break;

                case UsfmTokenType.Text: // text
                    // Dominant text is wrapped in an element so its diff attributes can be
                    // attached; unchanged text is written directly as a text node.
                    if (diffOp == dominantOp)
                    {
                        xmlw.WriteStartElement("text");
                        WriteDiffInfo(diffTokens[i]);
                        xmlw.WriteString(token.Text);
                        xmlw.WriteEndElement();
                    }
                    else
                    {
                        xmlw.WriteString(token.Text);
                    }
                    break;

                case UsfmTokenType.Paragraph: // paragraph
                    paraMarker = token.Marker;
                    xmlw.WriteStartElement("para");
                    xmlw.WriteAttributeString("style", paraMarker);
                    WriteDiffInfo(diffTokens[i]);
                    break;

                case UsfmTokenType.Character: // character style
                    charMarker = token.Marker;
                    charEndMarker = token.EndMarker;
                    xmlw.WriteStartElement("char");
                    xmlw.WriteAttributeString("style", charMarker);
                    WriteDiffInfo(diffTokens[i]);
                    // The end token emits nothing, so its status goes on the opening tag. The tag
                    // gets closed=false when no end marker is found before the style is
                    // interrupted, or closediffop and closediffid when the end marker is itself a
                    // dominant change. An unchanged end marker adds neither attribute.
                    DiffToken endTag = GetCloseTag(diffTokens, i);
                    if (endTag == null)
                    {
                        xmlw.WriteAttributeString("closed", "false");
                    }
                    else if (endTag.Op == dominantOp)
                    {
                        xmlw.WriteAttributeString("closediffop", dominantOpName);
                        xmlw.WriteAttributeString("closediffid", endTag.Id);
                    }
                    break;

                case UsfmTokenType.Note: // note
                    noteMarker = token.Marker;
                    noteEndMarker = token.EndMarker;
                    xmlw.WriteStartElement("note");
                    xmlw.WriteAttributeString("style", noteMarker);
                    xmlw.WriteAttributeString("caller", token.Data[0]);
                    WriteDiffInfo(diffTokens[i]);
                    endTag = GetCloseTag(diffTokens, i);
                    if (endTag == null) {
                        xmlw.WriteAttributeString("closed", "false");
                    }
                    else if (endTag.Op == dominantOp) {
                        xmlw.WriteAttributeString(
                            "closediffop", dominantOpName
                        );
                        xmlw.WriteAttributeString(
                            "closediffid", endTag.Id
                        );
                    }
                    break;

                case UsfmTokenType.End: // close char or note
                    // nothing to do
                    break;

                // Unknown markers reuse the para or char handling chosen by isUnkownEmbedded, and
                // both forms are flagged with status=unknown. This attribute can still be written
                // last because the element is still the writer's open start tag.
                case UsfmTokenType.Unknown:
                    if (isUnkownEmbedded)
                    {
                        paraMarker = token.Marker;
                        xmlw.WriteStartElement("para");
                        xmlw.WriteAttributeString("style", paraMarker);
                        WriteDiffInfo(diffTokens[i]);
                    }
                    else
                    {
                        charMarker = token.Marker;
                        charEndMarker = token.EndMarker;
                        xmlw.WriteStartElement("char");
                        xmlw.WriteAttributeString("style", charMarker);
                        WriteDiffInfo(diffTokens[i]);
                        endTag = GetCloseTag(diffTokens, i);
                        if (endTag == null)
                        {
                            xmlw.WriteAttributeString("closed", "false");
                        }
                        else if (endTag.Op == dominantOp)
                        {
                            xmlw.WriteAttributeString("closediffop", dominantOpName);
                            xmlw.WriteAttributeString("closediffid", endTag.Id);
                        }
                    }
                    xmlw.WriteAttributeString("status", "unknown");
                    break;
                }
            }
            // Close whatever is still open, in nesting order, before ending usx.
            CloseCharStyle();
            CloseNoteStyle();
            CloseParaStyle();
            CloseChapStyle();
            xmlw.WriteEndElement();
        }
        
        /// <summary>
        /// Close the chapter or book element if there is one
        /// </summary>
        private void CloseChapStyle()
        {
            // Book and chapter both set chapMarker, so this closes whichever of them is open.
            if (chapMarker != null) {
                chapMarker = null;
                xmlw.WriteEndElement();
            }
        }

        /// <summary>
        /// Close the paragraph element if there is one
        /// </summary>
        private void CloseParaStyle()
        {
            if (paraMarker != null) {
                paraMarker = null;
                xmlw.WriteEndElement();
            }
        }

        /// <summary>
        /// Close the footnote or cross-reference element if there is one
        /// </summary>
        private void CloseNoteStyle()
        {
            // Also clears noteEndMarker, which GetCloseTag uses to stop a char scan at the note's
            // end.
            if (noteMarker != null) {
                noteMarker = null;
                noteEndMarker = null;
                xmlw.WriteEndElement();
            }
        }
        
        /// <summary>
        /// Close the character style element if there is one
        /// </summary>
        private void CloseCharStyle()
        {
            if (charMarker != null) {
                charMarker = null;
                charEndMarker = null;
                xmlw.WriteEndElement();
            }
        }

        
        /// <summary>
        /// Add the diff attributes if the token's operation is dominant
        /// </summary>
        /// <param name="diffToken"></param>
        private void WriteDiffInfo(DiffToken diffToken)
        {
            // Only dominant tokens are tagged. Unchanged tokens get no attributes, and recessive
            // ones are handled in Convert before this is ever reached.
            if (diffToken.Op == dominantOp)
            {
                xmlw.WriteAttributeString("diffop", dominantOpName);
                xmlw.WriteAttributeString("diffid", diffToken.Id);
            }
        }

        /// <summary>
        /// Gets closing tag of current char or note tag.
        /// </summary>
        /// <param name="tokens"></param>
        /// <param name="index"></param>
        /// <returns>
        /// null if it has not
        /// </returns>
        private DiffToken GetCloseTag(List<DiffToken> tokens, int index)
        {
            // Looks ahead from index, ignoring recessive tokens since they are not laid out as
            // structure. It returns the first end token whose marker equals the opening token's
            // EndMarker, or null if a stopping token comes first or the list ends. For a note,
            // text and nested character styles do not stop the scan; for example note, text, char,
            // text, end-note returns the end-note token.
            if (tokens[index].Token.Type == UsfmTokenType.Note)
            {
                for (int i = index + 1; i < tokens.Count; ++i) {
                    if (tokens[i].Op != recessiveOp) {
                        switch (tokens[i].Token.Type) {
                        case UsfmTokenType.Book:
                        case UsfmTokenType.Chapter:
                        case UsfmTokenType.Verse:
                        case UsfmTokenType.Paragraph:
                        case UsfmTokenType.Note:
                            return null;
                        case UsfmTokenType.Text:
                            break;

                        case UsfmTokenType.Character:
                            break;

                        case UsfmTokenType.End:
                            if (tokens[i].Token.Marker.Equals(tokens[index].Token.EndMarker)) {
                                return tokens[i];
                            }
                            break;
                        }
                    }
                }
                return null;
            }
            else if (tokens[index].Token.Type == UsfmTokenType.Character
                     || tokens[index].Token.Type == UsfmTokenType.Unknown)
            {
                // For a character style or unknown marker, any other start marker stops the scan,
                // since Convert closes the char style on those. An end token matching the open
                // note's end marker also returns null, because Convert would close the char
                // together with the note.
                for (int i = index + 1; i < tokens.Count; ++i)
                {
                    if (tokens[i].Op != recessiveOp) {
                        switch (tokens[i].Token.Type) {
                        case UsfmTokenType.Book:
                        case UsfmTokenType.Chapter:
                        case UsfmTokenType.Verse:
                        case UsfmTokenType.Paragraph:
                        case UsfmTokenType.Character:
                        case UsfmTokenType.Note:
                        case UsfmTokenType.Unknown:
                            return null;

                        case UsfmTokenType.Text:
                            break;

                        case UsfmTokenType.End:
                            if (tokens[i].Token.Marker == tokens[index].Token.EndMarker) {
                                return tokens[i];
                            }
                            if (noteEndMarker != null && tokens[i].Token.Marker == noteEndMarker) {
                                return null;
                            }
                            break;
                        }
                    }
                }
                return null;
            }
            else {
                // Only note, character and unknown tokens have end markers to look for.
                throw new ArgumentException("Token not character or note");
            }
        }
    }
}
