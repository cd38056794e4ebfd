/*
 * Converts help answers between a wiki markup and XML in both directions. The constructor loads
 * two embedded resources: a text file of alternating pattern and replacement lines, and an XSLT
 * stylesheet. ConvertToXml escapes ampersands and applies the loaded rules in file order. It then
 * collapses whitespace, wraps the result in an Answer root and checks that it parses.
 * ConvertToWiki runs the stylesheet to go back, shielding entities so they return as "\&" escapes
 * that ConvertToXml understands.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Xsl;
#endregion

namespace HelpSystem
{
    public class WikiXmlConverter
    {
        private readonly XslCompiledTransform helpXslRev;
        private readonly Regex normalizeSpaces = new Regex("[\r\n ]{2,}", RegexOptions.Singleline);
        private readonly Regex[] wikiRegex;
        private readonly string[] wikiReplaceText;

        public WikiXmlConverter()
        {
            //Load wiki regular expressions
            TextReader wikiRegexFile =
                new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(GetType(), "WikiRegex.txt"));
            var wikiRegexLines = new List<string>();
            string line;
            while ((line = wikiRegexFile.ReadLine()) != null)
                wikiRegexLines.Add(line);
            // Lines pair up as pattern then replacement; with an odd line count, integer division
            // drops the last line, so 7 lines give 3 rules.
            wikiRegex = new Regex[wikiRegexLines.Count/2];
            wikiReplaceText = new string[wikiRegexLines.Count/2];
            for (int i = 0; i < wikiRegexLines.Count/2; i++)
            {
                wikiRegex[i] = new Regex(wikiRegexLines[i*2], RegexOptions.Singleline);
                // The resource writes line breaks in replacement text as literal \n and \r, which
                // become real characters here.
                wikiReplaceText[i] = wikiRegexLines[i*2 + 1].Replace("\\n", "\n").Replace("\\r", "\r");
            }

            //Load help answer XSLT transform
            helpXslRev = new XslCompiledTransform();
            helpXslRev.Load(XmlReader.Create(
                                Assembly.GetExecutingAssembly().GetManifestResourceStream(GetType(),
                                                                                          "HelpXmlToWiki.xslt")));
        }

        public string ConvertToXml(string wiki)
        {
            string xml = wiki;

            //Replace ampersands
            xml = xml.Replace("\\&", "(an ampersand to be replaced)");
            // The escaped form "\&" is parked first so it survives this pass as a raw "&", letting
            // wiki authors write literal entities such as "\&lt;" while every bare "&" becomes
            // "&amp;".
            xml = xml.Replace("&", "&amp;");
            xml = xml.Replace("(an ampersand to be replaced)", "&");

            //Do all wiki regex replacements
            for (int i = 0; i < wikiRegex.GetLength(0); i++)
                xml = wikiRegex[i].Replace(xml, wikiReplaceText[i]);

            //Condense spaces in XML (to ensure that empty <p/> tags are where we want them to be)
            xml = normalizeSpaces.Replace(xml, " ");

            //Put a root Answer node around it
            xml = "<Answer>" + xml + "</Answer>";

            //Make sure that the XML is valid
            XmlReader validator = XmlReader.Create(new StringReader(xml));
            // Reading to the end forces a full parse, so the first malformed spot throws before
            // anything ill-formed is returned.
            try
            {
                while (validator.Read()) ;
            }
            catch (Exception ex)
            {
                // On failure the caller still gets a well-formed Answer document, with the
                // parser's message inside an error element, rather than an exception.
                var sb = new StringBuilder();
                var xws = new XmlWriterSettings() { OmitXmlDeclaration = true, NewLineChars = "\r\n" };
                var writer = XmlWriter.Create(sb, xws);
                writer.WriteStartElement("Answer");
                writer.WriteElementString("error", ex.Message);
                writer.WriteEndElement();
                writer.Flush();
                return sb.ToString();
            }
            finally
            {
                validator.Close();
            }
            return xml;
        }

        public string ConvertToWiki(string xml)
        {
            var argList = new XsltArgumentList();
            var sb = new StringBuilder();
            var xws = new XmlWriterSettings() { OmitXmlDeclaration = true, NewLineChars = "\r\n" };
            var writer = XmlWriter.Create(sb, xws);
            
            // Line breaks from the XML layout are flattened to spaces so they do not leak into the
            // wiki text.
            xml = xml.Replace("\r", "").Replace("\n", " ");
            xml = xml.Replace("&gt;", "(ampersand placeholder)gt;").Replace("&lt;", "(ampersand placeholder)lt;").Replace("&#35;", "(ampersand placeholder)#35;").Replace("&amp;", "(ampersand placeholder)amp;");
            try
            {
                helpXslRev.Transform(XmlReader.Create(new StringReader(xml)), argList, writer);
            }
            catch (Exception ex)
            {
                // Transform errors are only traced, and the caller receives an empty string.
                System.Diagnostics.Trace.TraceError(ex.Message);
                return "";
            }
            writer.Flush();
            // Answer root tags left by the stylesheet, including the empty form, are stripped so
            // only the wiki body remains.
            return sb.ToString().Replace("(ampersand placeholder)", "\\&").Replace("<Answer>", "").Replace("<Answer/>", "").
                Replace("</Answer>", "").Trim();
        }
    }
}
