using System;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using quavitra;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace Synozo.FormattedEditor
{
    /// <summary>
    /// Used to indicate that the DOM is modifying itself while we access it. Typically temporary, and can be retried.
    /// </summary>
    class XhtmlChangingException : ArgumentException
    {
    }

    /// <summary>
    /// Generates XHTML from HTML
    /// </summary>
    public class XHtmlGenerator
    {
        // Regex to match HTML entities, so we can convert them to the proper XML entities
        private static Regex entityRegex = new Regex(@"&[A-Za-z0-9]+;");
        // Regex to match HTML tags, so we can fix missing closing tags and quoting
        private static Regex htmlRegex =
            new Regex("(</?)(\\??)([\\w-]+:)?([\\w-]+)((\\s+([\\w-]+:)?([\\w-]+)" +
            "(?:\\s*=\\s*(\".*?\"|'.*?'|[^'\"> ]+))?)+\\s*|\\s*)(/?>)", RegexOptions.Singleline);
        // HTML entity lookup matching entities with their base-16 Unicode codepoints
        private static Dictionary<string, string> entities = new Dictionary<string, string>();

        /// <summary>
        /// Initialize the XhtmlGenerator by setting up the entity table and the regular expressions.
        /// </summary>
        static XHtmlGenerator()
        {
            // The entity table must be filled before any CleanHtml call, and a static constructor
            // guarantees that order.
            SetupEntities();
        }

        /// <summary>
        /// Write the XHTML version of the given node to the given XmlWriter. Avoid writing duplicate
        /// nodes (checked with seenNodes). Work around IE7 bugs by creating a DOM of the HTML,
        /// then using those instead (failsafeNodes).
        /// </summary>
        /// <param name="parent">The parent node of the node we are writing.</param>
        /// <param name="node">The node to write.</param>
        /// <param name="xml">The XmlWriter to write it to.</param>
        /// <param name="seenNodes">The dictionary of which nodes we have already seen.</param>
        /// <param name="failsafeNodes">The nodes where it's too hard to read the DOM.</param>
        /// <exception cref="XhtmlChangingException">The DOM has bad nodes. Retry later.</exception>
        public void FromNode(IHTMLDOMNode parent, IHTMLDOMNode node, XmlWriter xml,
            Dictionary<IHTMLDOMNode, IHTMLDOMNode> seenNodes, Dictionary<IHTMLDOMNode, IHTMLDOMNode> failsafeNodes)
        {
            // seenNodes keeps a node from being written twice when the DOM reaches it by more than
            // one path.
            if (seenNodes.ContainsKey(node))
                return;
            seenNodes[node] = node;
            if (failsafeNodes.ContainsKey(node))
            {
                FailsafeFromNode(node, xml);
                return;
            }

            // Reading nodeValue is only a probe. It throws for nodes the DOM cannot read yet, and
            // they are caught before anything is written for this node.
            try
            {
                object tmp = node.nodeValue;
            }
            catch (ArgumentException)
            {
                // ENHANCE: For some reason, it's possible to click on a footnote, which for some reason
                // turns both the footnote and its parent paragraph into a formActive nodes. They don't
                // render right, and we can't get the nodeValue, even though we can get the outerHTML.
                //
                // If we wish to get rid of this problem, we can add "parent" to the list of nodes to
                // failsafe later, and return failsafe code instead of throwing.
                //
                // This is the only problem we know about with failsafe code, so this catch is the only
                // hope for updating a bad XHTML write repository.
                if (parent != null)
                    failsafeNodes[parent] = parent;
                // Callers should treat this as a signal to retry. Part of the XML may already have
                // been written.
                throw new XhtmlChangingException();
            }

            if (node.nodeType == 3) // Text node. Note that nodeValue can throw.
            {
                xml.WriteString(RemoveInvalidCharacters(node.nodeValue.ToString()));
            }
            else if (node.nodeType == 8) // Comment node
            {
                xml.WriteComment(node.nodeValue != null ? node.nodeValue.ToString() : "");
            }
            else if (node.nodeType == 1) // Element node
            {
                string nodeName = node.nodeName.ToLowerInvariant(); // Always lowercase tags
                // Blank nodeName puts LittleXhtmlise into an infinite loop.
                if (nodeName.Length == 0)
                    nodeName = "empty";
                // EncodeLocalName escapes characters that are not legal in XML names, so the start
                // element does not throw.
                nodeName = XmlConvert.EncodeLocalName(nodeName); // Make it a valid XML name. Multiple tags
                // with weird names might collapse together, but that ought to be alright anyway.
                xml.WriteStartElement(nodeName);

                // Write certain element's attributes
                IHTMLElement element = node as IHTMLElement;
                // Only id and class are kept. All other attributes and their values are dropped
                // from the output.
                string id = element.id;
                if (id != null)
                    xml.WriteAttributeString("id", id);
                object className = element.GetAttribute("className", 0);
                if (className != null)
                    xml.WriteAttributeString("class", className.ToString());

                // Write each child node after this one
                IHTMLDOMChildrenCollection childNodes = node.childNodes;
                foreach (IHTMLDOMNode child in childNodes)
                    FromNode(node, child, xml, seenNodes, failsafeNodes);

                xml.WriteEndElement();
            }
        }

        /// <summary>
        /// Write the given node (defective) as the XHTML version of the defective HTML it represents.
        /// </summary>
        /// <param name="node">The node to write.</param>
        /// <param name="xml">The XmlWriter to write it to.</param>
        internal void FailsafeFromNode(IHTMLDOMNode node, XmlWriter xml)
        {
            // The given node represents defective HTML in a read-only node of the editor. Make
            // the HTML well-formed, and parse it into its own XmlDocument, then output its DocumentElement.
            XmlDocument newDoc = new XmlDocument();
            // No resolver, so external DTDs and entities are never fetched while the cleaned HTML
            // is parsed.
            newDoc.XmlResolver = null;
            String newXml = (node as IHTMLElement).outerHTML.Trim();
            Trace.TraceWarning("Failsafe reading: {0}", newXml);
            newXml = CleanHtml(newXml);
            Trace.WriteLine(newXml);
            newDoc.PreserveWhitespace = true;
            // XML Encoding declaration can be "outside" the document, and XmlWriter.WriteRaw does not
            // do the right thing. Also, bail out with eBaseException if the string doesn't read as XML.
            newDoc.LoadXml(newXml);
            // 'Normalize' the XML Entities, and stop if we're just self-closing tags (which are OK)
            newDoc.FirstChild.WriteTo(xml);
        }

        /// <summary>
        /// Turn the given HTML, potentially full of XML errors, into XML.
        /// </summary>
        /// <param name="html">The HTML to be cleaned.</param>
        /// <returns>The HTML, cleaned into XML.</returns>
        public static string CleanHtml(string html)
        {
            // Order matters. Tags are balanced first, then named entities become numeric ones,
            // which XML can parse without a DTD. After that CRLFs and invalid characters are
            // removed.
            string cleaner = CleanTags(html);
            cleaner = entityRegex.Replace(cleaner, new MatchEvaluator(EvaluateEntity));
            // XmlWriter takes care of escaping for us, so we don't have to escape strings.
            cleaner = cleaner.Replace("\r\n", ""); // Get rid of pilcrows
            // Weird characters are a problem
            cleaner = RemoveInvalidCharacters(cleaner);
            return cleaner;
        }

        /// <summary>
        /// Removes invalid characters from the given string.
        /// Eliminates ALL C0 control characters except Carriage Return, Linefeed, and Horizontal
        /// tab (U+0009, U+000A, and U+000D). Note that QuaviTra returns U+000B for the vertical
        /// tab, when it maps to HTML and back. This also eliminates U+FFFE and U+FFFF, which NetDAV
        /// doesn't like. But either is a problem for QuaviTra UI.
        /// </summary>
        /// <param name="clean">The input string.</param>
        /// <returns>The string without invalid characters.</returns>
        public static string RemoveInvalidCharacters(string clean)
        {
            // Works in place, so the length never changes. Each bad char becomes a space, which
            // keeps later offsets valid.
            StringBuilder filterText = new StringBuilder(clean);
            for (int i = 0; i < filterText.Length; i++)
            {
                char c = filterText[i];
                // U+0000 should not be in there except at the end, but U+FFFE and U+FFFF
                // can appear in here from invalid recoded characters.
                if (c < ' ' || c > 0xFFFD)
                {
                    if (c != '\t' && c != '\n' && c != '\r')
                        filterText[i] = ' ';
                }
                // If somehow we get a non-matching sequence here, just remove it.
                if (c >= 0xD800 && c <= 0xDBFF) // High surrogat must be followed by lo surrogate.
                {
                    char c1 = (i < filterText.Length - 1 ? filterText[i + 1] : ' ');
                    if (c1 < 0xDC00 || c1 > 0xDFFF)
                        filterText[i] = ' ';
                }
                // If somehow we get a non-matching sequence here, just remove it.
                if (c >= 0xDC00 && c <= 0xDFFF) // Low surrogat must be preceeded by hi surrogate.
                {
                    // This reads the already-updated previous char, so if a lone high surrogate
                    // was blanked just before, the low surrogate after it is blanked too.
                    char c0 = (i > 0 ? filterText[i - 1] : ' ');
                    if (c0 < 0xD800 || c0 > 0xDBFF)
                        filterText[i] = ' ';
                }
            }
            return filterText.ToString();
        }

        /// <summary>
        /// Fixes up the closing tags of the specified html, using the specified tag types expected.
        /// </summary>
        /// <param name="html">The HTML to be cleaned.</param>
        /// <returns>The closing-tag-cleaned version of the HTML.</returns>
        private static string CleanTags(string html)
        {
            // A stack of open tag names, lowercase, innermost last. It is shared by the evaluator
            // calls in match order.
            List<string> tagStack = new List<string>();
            html = htmlRegex.Replace(html, delegate(Match match) { return EvaluateTag(match, tagStack); });
            // Close any unclosed tags at the end
            for (int i = tagStack.Count - 1; i >= 0; i--)
            {
                html += "</" + tagStack[i] + ">";
            }
            return html;
        }

        private static string EvaluateTag(Match match, List<string> tagStack)
        {
            string slash = match.Groups[1].Value;
            string openQMark = match.Groups[2].Value;
            string tagName = match.Groups[4].Value;
            // Group 10 is "/>" or ">". Anything already self-closing is never pushed.
            string closeTag = match.Groups[10].Value;
            if (openQMark.Length > 0)
                return ""; // Remove any Windows-garbage XML Stuff
            tagName = tagName.ToLowerInvariant();

            // Push the new tag on the stack, if it's an opening tag
            if (slash == "<" && closeTag == ">")
            {
                // img and br are written self-closing and never pushed, so a later "</br>" finds
                // no match and is dropped.
                if (tagName == "img" || tagName == "br")
                {
                    closeTag = "/>"; // Image tag auto-closes and self-closes, since SynoZo doesn't use them.
                }
                else
                {
                    tagStack.Add(tagName);
                }
            }

            StringBuilder sb = new StringBuilder();

            // Pop the unclosed tags off the stack and put them on the string, if it's a closing tag
            if (slash == "</")
            {
                // LastIndexOf matches the innermost open tag of that name. Tags opened after it
                // are closed first, for example "<b><i>x</b>" becomes "<b><i>x</i></b>".
                int index = tagStack.LastIndexOf(tagName);
                if (index == -1)
                {
                    // A closing tag that was never opened is dropped.
                    return "";
                }
                else
                {
                    for (int i = tagStack.Count - 1; i > index; i--)
                    {
                        sb.AppendFormat("</{0}>", tagStack[i]);
                    }
                    tagStack.RemoveRange(index, tagStack.Count - index);
                }
            }
            // Opening tag with no attributes
            // Fix up the opening or closed with no attributes
            sb.Append(slash);
            sb.Append(tagName);

            int cn = 0;
            // Group 9 only captures for attributes that have "=", so it needs its own counter cn,
            // while groups 6 and 8 are indexed by i.
            for (int i = 0; i < match.Groups[6].Captures.Count; i++)
            {
                if (!match.Groups[6].Captures[i].Value.Contains("="))
                {
                    // An attribute with no value repeats its name, for example "checked" becomes
                    // checked="checked".
                    sb.AppendFormat(" {0}=\"{0}\"", match.Groups[8].Captures[i].Value);
                }
                else
                {
                    sb.Append(" ");
                    sb.Append(match.Groups[8].Captures[i].Value);
                    sb.Append(@"=");
                    string attr = match.Groups[9].Captures[cn].Value;
                    // Angle brackets inside values are escaped, so that later parsing and the tag
                    // regex do not treat them as markup.
                    attr = attr.Replace("<", "&lt;").Replace(">", "&gt;");
                    if (attr.StartsWith(@"""") || attr.StartsWith("'"))
                    {
                        sb.Append(attr);
                    }
                    else
                    {
                        // Unquoted values are put in double quotes, for example width=10 becomes
                        // width="10".
                        sb.Append("\"");
                        sb.Append(attr);
                        sb.Append("\"");
                    }
                    cn++;
                }
            }
            sb.Append(closeTag);

            return sb.ToString();
        }

        /// <summary>
        /// Evaluate the given HTML entity matched by the entityRegex.
        /// </summary>
        /// <param name="match">The matched entity.</param>
        /// <returns>The matched entity with the HTML entity name replaced with
        /// its corresponding XHTML entity name.</returns>
        private static string EvaluateEntity(Match match)
        {
            // Removes the leading "&" and the trailing ";", for example "&eacute;" gives "eacute".
            string key = match.Value.Substring(1, match.Value.Length - 2);
            string newEntity;
            // Unknown names and the XML ones such as amp or lt are not in the table and are left
            // unchanged. Lookup is case-sensitive, so "Eacute" and "eacute" are different.
            if (!entities.TryGetValue(key, out newEntity))
                return match.Value;
            else
                return "&#x" + newEntity + ";";
        }

        #region Setup HTML-XHTML Entity Table
        /// <summary>
        /// Fill up the HTML-XHTML Entity Table
        /// </summary>
        private static void SetupEntities()
        {
            //Note: &nbsp; resolves to &#160;, which is &#x00A0;
            // Latin characters
            entities.Add("nbsp", "00A0");
            entities.Add("iexcl", "00A1");
            entities.Add("cent", "00A2");
            entities.Add("pound", "00A3");
            entities.Add("curren", "00A4");
            entities.Add("yen", "00A5");
            entities.Add("brvbar", "00A6");
            entities.Add("sect", "00A7");
            entities.Add("uml", "00A8");
            entities.Add("copy", "00A9");
            entities.Add("ordf", "00AA");
            entities.Add("laquo", "00AB");
            entities.Add("not", "00AC");
            entities.Add("shy", "00AD");
            entities.Add("reg", "00AE");
            entities.Add("macr", "00AF");
            entities.Add("deg", "00B0");
            entities.Add("plusmn", "00B1");
            entities.Add("sup2", "00B2");
            entities.Add("sup3", "00B3");
            entities.Add("acute", "00B4");
            entities.Add("micro", "00B5");
            entities.Add("para", "00B6");
            entities.Add("middot", "00B7");
            entities.Add("cedil", "00B8");
            entities.Add("sup1", "00B9");
            entities.Add("ordm", "00BA");
            entities.Add("raquo", "00BB");
            entities.Add("frac14", "00BC");
            entities.Add("frac12", "00BD");
            entities.Add("frac34", "00BE");
            entities.Add("iquest", "00BF");
            entities.Add("Agrave", "00C0");
            entities.Add("Aacute", "00C1");
            entities.Add("Acirc", "00C2");
            entities.Add("Atilde", "00C3");
            entities.Add("Auml", "00C4");
            entities.Add("Aring", "00C5");
            entities.Add("AElig", "00C6");
            entities.Add("Ccedil", "00C7");
            entities.Add("Egrave", "00C8");
            entities.Add("Eacute", "00C9");
            entities.Add("Ecirc", "00CA");
            entities.Add("Euml", "00CB");
            entities.Add("Igrave", "00CC");
            entities.Add("Iacute", "00CD");
            entities.Add("Icirc", "00CE");
            entities.Add("Iuml", "00CF");
            entities.Add("ETH", "00D0");
            entities.Add("Ntilde", "00D1");
            entities.Add("Ograve", "00D2");
            entities.Add("Oacute", "00D3");
            entities.Add("Ocirc", "00D4");
            entities.Add("Otilde", "00D5");
            entities.Add("Ouml", "00D6");
            entities.Add("times", "00D7");
            entities.Add("Oslash", "00D8");
            entities.Add("Ugrave", "00D9");
            entities.Add("Uacute", "00DA");
            entities.Add("Ucirc", "00DB");
            entities.Add("Uuml", "00DC");
            entities.Add("Yacute", "00DD");
            entities.Add("THORN", "00DE");
            entities.Add("szlig", "00DF");
            entities.Add("agrave", "00E0");
            entities.Add("aacute", "00E1");
            entities.Add("acirc", "00E2");
            entities.Add("atilde", "00E3");
            entities.Add("auml", "00E4");
            entities.Add("aring", "00E5");
            entities.Add("aelig", "00E6");
            entities.Add("ccedil", "00E7");
            entities.Add("egrave", "00E8");
            entities.Add("eacute", "00E9");
            entities.Add("ecirc", "00EA");
            entities.Add("euml", "00EB");
            entities.Add("igrave", "00EC");
            entities.Add("iacute", "00ED");
            entities.Add("icirc", "00EE");
            entities.Add("iuml", "00EF");
            entities.Add("eth", "00F0");
            entities.Add("ntilde", "00F1");
            entities.Add("ograve", "00F2");
            entities.Add("oacute", "00F3");
            entities.Add("ocirc", "00F4");
            entities.Add("otilde", "00F5");
            entities.Add("ouml", "00F6");
            entities.Add("divide", "00F7");
            entities.Add("oslash", "00F8");
            entities.Add("ugrave", "00F9");
            entities.Add("uacute", "00FA");
            entities.Add("ucirc", "00FB");
            entities.Add("uuml", "00FC");
            entities.Add("yacute", "00FD");
            entities.Add("thorn", "00FE");
            entities.Add("yuml", "00FF");

            // Latin Extended characters
            entities.Add("OElig", "0152");
            entities.Add("oelig", "0153");
            entities.Add("Scaron", "0160");
            entities.Add("scaron", "0161");
            entities.Add("Yuml", "0178");
            entities.Add("fnof", "0192");
            entities.Add("circ", "02C6");
            entities.Add("tilde", "02DC");

            // Greek characters
            entities.Add("Alpha", "0391");
            entities.Add("Beta", "0392");
            entities.Add("Gamma", "0393");
            entities.Add("Delta", "0394");
            entities.Add("Epsilon", "0395");
            entities.Add("Zeta", "0396");
            entities.Add("Eta", "0397");
            entities.Add("Theta", "0398");
            entities.Add("Iota", "0399");
            entities.Add("Kappa", "039A");
            entities.Add("Lambda", "039B");
            entities.Add("Mu", "039C");
            entities.Add("Nu", "039D");
            entities.Add("Xi", "039E");
            entities.Add("Omicron", "039F");
            entities.Add("Pi", "03A0");
            entities.Add("Rho", "03A1");
            entities.Add("Sigma", "03A3");
            entities.Add("Tau", "03A4");
            entities.Add("Upsilon", "03A5");
            entities.Add("Phi", "03A6");
            entities.Add("Chi", "03A7");
            entities.Add("Psi", "03A8");
            entities.Add("Omega", "03A9");
            entities.Add("alpha", "03B1");
            entities.Add("beta", "03B2");
            entities.Add("gamma", "03B3");
            entities.Add("delta", "03B4");
            entities.Add("epsilon", "03B5");
            entities.Add("zeta", "03B6");
            entities.Add("eta", "03B7");
            entities.Add("theta", "03B8");
            entities.Add("iota", "03B9");
            entities.Add("kappa", "03BA");
            entities.Add("lambda", "03BB");
            entities.Add("mu", "03BC");
            entities.Add("nu", "03BD");
            entities.Add("xi", "03BE");
            entities.Add("omicron", "03BF");
            entities.Add("pi", "03C0");
            entities.Add("rho", "03C1");
            entities.Add("sigmaf", "03C2");
            entities.Add("sigma", "03C3");
            entities.Add("tau", "03C4");
            entities.Add("upsilon", "03C5");
            entities.Add("phi", "03C6");
            entities.Add("chi", "03C7");
            entities.Add("psi", "03C8");
            entities.Add("omega", "03C9");
            entities.Add("thetasym", "03D1");
            entities.Add("upsih", "03D2");
            entities.Add("piv", "03D6");

            // General Punctuation characters
            entities.Add("ensp", "2002");
            entities.Add("emsp", "2003");
            entities.Add("thinsp", "2009");
            entities.Add("zwnj", "200C");
            entities.Add("zwj", "200D");
            entities.Add("lrm", "200E");
            entities.Add("rlm", "200F");
            entities.Add("ndash", "2013");
            entities.Add("mdash", "2014");
            entities.Add("lsquo", "2018");
            entities.Add("rsquo", "2019");
            entities.Add("sbquo", "201A");
            entities.Add("ldquo", "201C");
            entities.Add("rdquo", "201D");
            entities.Add("bdquo", "201E");
            entities.Add("dagger", "2020");
            entities.Add("Dagger", "2021");
            entities.Add("bull", "2022");
            entities.Add("hellip", "2026");
            entities.Add("permil", "2030");
            entities.Add("prime", "2032");
            entities.Add("Prime", "2033");
            entities.Add("lsaquo", "2039");
            entities.Add("rsaquo", "203A");
            entities.Add("oline", "203E");
            entities.Add("frasl", "2044");

            // Letterlike Symbols
            entities.Add("euro", "20AC");
            entities.Add("image", "2111");
            entities.Add("weierp", "2118");
            entities.Add("real", "211C");
            entities.Add("trade", "2122");
            entities.Add("alefsym", "2135");

            // Arrows
            entities.Add("larr", "2190");
            entities.Add("uarr", "2191");
            entities.Add("rarr", "2192");
            entities.Add("darr", "2193");
            entities.Add("harr", "2194");
            entities.Add("crarr", "21B5");
            entities.Add("lArr", "21D0");
            entities.Add("uArr", "21D1");
            entities.Add("rArr", "21D2");
            entities.Add("dArr", "21D3");
            entities.Add("hArr", "21D4");

            // Mathematical Operators
            entities.Add("forall", "2200");
            entities.Add("part", "2202");
            entities.Add("exist", "2203");
            entities.Add("empty", "2205");
            entities.Add("nabla", "2207");
            entities.Add("isin", "2208");
            entities.Add("notin", "2209");
            entities.Add("ni", "220B");
            entities.Add("prod", "220F");
            entities.Add("sum", "2211");
            entities.Add("minus", "2212");
            entities.Add("lowast", "2217");
            entities.Add("radic", "221A");
            entities.Add("prop", "221D");
            entities.Add("infin", "221E");
            entities.Add("ang", "2220");
            entities.Add("and", "2227");
            entities.Add("or", "2228");
            entities.Add("cap", "2229");
            entities.Add("cup", "222A");
            entities.Add("int", "222B");
            entities.Add("there4", "2234");
            entities.Add("sim", "223C");
            entities.Add("cong", "2245");
            entities.Add("asymp", "2248");
            entities.Add("ne", "2260");
            entities.Add("equiv", "2261");
            entities.Add("le", "2264");
            entities.Add("ge", "2265");
            entities.Add("sub", "2282");
            entities.Add("sup", "2283");
            entities.Add("nsub", "2284");
            entities.Add("sube", "2286");
            entities.Add("supe", "2287");
            entities.Add("oplus", "2295");
            entities.Add("otimes", "2297");
            entities.Add("perp", "22A5");
            entities.Add("sdot", "22C5");

            // Miscellaneous Technical
            entities.Add("lceil", "2308");
            entities.Add("rceil", "2309");
            entities.Add("lfloor", "230A");
            entities.Add("rfloor", "230B");
            entities.Add("lang", "2329");
            entities.Add("rang", "232A");

            // Geometric Shapes
            entities.Add("loz", "25CA");

            // Miscellaneous Symbols
            entities.Add("spades", "2660");
            entities.Add("clubs", "2663");
            entities.Add("hearts", "2665");
            entities.Add("diams", "2666");
        }
        #endregion
    }
}
