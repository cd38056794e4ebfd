using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using Synozo.FormattedEditor;
using Microsoft.Win32;
using Synozo;

namespace Synozo.ScriptureEditor
{
    /// <summary>
    /// Editor view converter: USFM is tokenized to USX, checked for misplaced styles, annotated,
    /// then turned into XHTML by the view's forward XSLT. The reverse XSLT is optional, so
    /// XHTML-to-USFM exists only for views that supply one.
    /// </summary>
    public class ViewUsfmXhtmlConverter : UsfmXhtmlConverter
    {
        #region Private variables

        // Regular expression that matches comments that we create as markers come into view,
        // such as <!--usfm:motr--><!--usfm:-->, and causes a capture of the marker tag.
        private readonly Regex commentRemoverRegex = new Regex(@"<!--usfm:([^-]+)--><!--usfm:",
            RegexOptions.Compiled);

        private readonly string scrTextName;
        private readonly int bookNum;
        private readonly bool rightToLeft;
        private readonly bool vertical;
        private readonly ScrStylesheet scrStylesheet;
        private readonly string defaultFont;
        private readonly string defaultFontFeature;
        private readonly string defaultHtmlLang;
        private readonly int defaultFontSize;
        private ScrVers versification;
        private readonly ScriptureView view;
        private readonly XslCompiledTransform xslXhtmlToUsfm;
        private readonly XslCompiledTransform xslUsxToXhtml;
        // Request annotations mapping from the source document in basic XML form
        private readonly List<AnnotationSource> annotationSources;
        protected readonly Dictionary<string, object> xslParams = new Dictionary<string, object>();
        #endregion

        #region Public Events
        /// <summary>Fired when annotations are converted to a dictionary of XmlNode to Annotation.
        /// This enables annotation info such as footnote callers or cross-reference callers 
        /// to be reflected in the control. The dictionary is essentially read-only - rather than 
        /// inserting or removing elements from it, just modify existing Annotation objects to 
        /// set which part of the annotation should be displayed as the default caller</summary>
        public event EventHandler<AnnotationsMappedEventArgs> AnnotationsMapped;
        #endregion

        #region Public Methods
        public ViewUsfmXhtmlConverter(ScriptureView view,
                                      IEnumerable<AnnotationSource> annotationSources,
                                      string scrTextName,
                                      int bookNum,
                                      ScrStylesheet scrStylesheet,
                                      ScrVers versification,
                                      string defaultFont,
                                      string defaultFontFeature,
                                      string defaultHtmlLang,
                                      int defaultFontSize,
                                      string scrTextDirectory,
                                      string settingsDirectory,
                                      string footnoteCallers,
                                      string crossReferenceCallers,
                                      bool rightToLeft,
                                      bool vertical)
        {
            this.view = view;
            this.versification = versification;
            // When the view disallows annotations the list is left empty rather than null, so
            // GetCss and the Annotator can enumerate it without checks.
            this.annotationSources = this.view.Settings.AllowsAnnotations
                ? annotationSources.ToList()
                : new List<AnnotationSource>();
            this.scrTextName = scrTextName;
            this.bookNum = bookNum;
            this.rightToLeft = rightToLeft;
            this.vertical = vertical;
            this.scrStylesheet = scrStylesheet;
            this.defaultFont = defaultFont;
            this.defaultFontFeature = defaultFontFeature;
            this.defaultHtmlLang = defaultHtmlLang;
            this.defaultFontSize = defaultFontSize;

            // These parameters are handed to both transforms; ConvertUsxToXhtml adds "book" on top
            // of them for the forward direction only.
            xslParams["scrTextDir"] = scrTextDirectory;
            xslParams["scrTextName"] = scrTextName;
            xslParams["settingsDir"] = settingsDirectory;
            xslParams["footnoteCallers"] = footnoteCallers;
            xslParams["crossReferenceCallers"] = crossReferenceCallers;

            // CompileXsl throws ArgumentException on a bad stylesheet, so a broken forward
            // transform makes construction fail.
            xslUsxToXhtml = CompileXsl(view.XsltForward);
            if (view.XsltReverse != null)
                xslXhtmlToUsfm = CompileXsl(view.XsltReverse);
        }

        /// <summary>
        /// A converter for a book of a project: its stylesheet, versification, font, language,
        /// note callers, direction and folders.
        /// </summary>
        public ViewUsfmXhtmlConverter(ScriptureView view, ScrText scrText, int bookNum,
                                      IEnumerable<AnnotationSource> annotationSources)
            : this(view, annotationSources, scrText.Name, bookNum, scrText.ScrStylesheet(bookNum),
                  scrText.Versification, scrText.DefaultFont, scrText.DefaultFontFeatureSettings,
                  scrText.DefaultHtmlLang, scrText.DefaultFontSize, scrText.Directory,
                  ScrTextCollection.SettingsDirectory, scrText.LanguageEngine.FootnoteCallers,
                  scrText.LanguageEngine.CrossReferenceCallers, scrText.RightToLeft, scrText.Vertical)
        {
        }

        /// <summary>
        /// Convert USFM to XHTML.
        /// </summary>
        /// <param name="usfm"></param>
        /// <returns></returns>
        public string UsfmToXhtml(string usfm)
        {
            // Order matters: validation and annotation both write into the USX document, so they
            // have to run before it is serialized for the XSLT.
            XmlDocument usx = ConvertUsfmToUsx(usfm);
            ValidateUsxStyles(usx);
            AnnotateUsx(usx, bookNum);
            return ConvertUsxToXhtml(usx, Canon.BookNumberToId(bookNum));
        }

        /// <summary>
        /// Order of the CSS blocks matters, because later rules override earlier ones at equal
        /// specificity: stylesheet-derived rules first, then base, view, and per-annotation-source
        /// CSS.
        /// </summary>
        public string GetCss(double zoom)
        {
            StringBuilder css = new StringBuilder();

            css.AppendLine(CSSCreator.CreateCSS(scrStylesheet,
                defaultFont, defaultFontFeature, defaultHtmlLang, defaultFontSize,
                rightToLeft, zoom, vertical));
            css.AppendLine(ScriptureView.ScriptureBaseCSS);
            css.AppendLine(view.Css);
            foreach (AnnotationSource source in annotationSources)
                css.AppendLine(source.GetCss(zoom));

            return css.ToString();
        }

        /// <summary>
        /// Convert XHTML to USFM.
        /// </summary>
        /// <param name="xhtml"></param>
        /// <returns></returns>
        public string XhtmlToUsfm(string xhtml)
        {
            // A view without a reverse transform yields null here rather than throwing; callers
            // should check Reversible.
            if (xslXhtmlToUsfm == null)
                return null;

            XsltArgumentList args = new XsltArgumentList();
            args.AddExtensionObject("urn:extensions", new XsltExtensions());
            args.AddExtensionObject("urn:usfmextensions", new UsfmXsltExtensions(ScrStylesheet));
            foreach (string param in xslParams.Keys)
                args.AddParam(param, "", xslParams[param]);

            StringWriter stringWriter = new StringWriter();
            xslXhtmlToUsfm.Transform(XmlReader.Create(new StringReader(xhtml)), args, stringWriter);
            var output = stringWriter.GetStringBuilder().ToString();

            output = UsfmHtmlUtilities.PostprocessUsfm(output);

            // Output is normalized with the same PreserveWhitespace setting used when tokenizing,
            // so a round trip treats whitespace consistently.
            return UsfmToken.NormalizeUsfm(ScrStylesheet, output, view.Settings.PreserveWhitespace, rightToLeft);
        }
        #endregion

        #region public properties
        /// <summary>Indicates whether the view supports reverse rendering</summary>
        public virtual bool Reversible
        {
            get { return xslXhtmlToUsfm != null; }
        }

        public ScrStylesheet ScrStylesheet
        {
            get { return scrStylesheet; }
        }
        #endregion

        #region protected methods
        protected virtual XmlDocument ConvertUsfmToUsx(string usfm)
        {
            List<UsfmToken> tokens = UsfmToken.Tokenize(ScrStylesheet, usfm, view.Settings.PreserveWhitespace);

            XmlDocument xmlDocument = new XmlDocument();
            using (XmlWriter writer = xmlDocument.CreateNavigator().AppendChild())
            {
                UsfmToUsx.ConvertToXmlWriter(ScrStylesheet, tokens, writer);
                writer.Flush();
            }
            return xmlDocument;
        }
        #endregion

        #region Private methods  
        /// <summary>
        /// Marks misplaced styles with status="invalid" rather than removing them, so the XSLT can
        /// render them flagged. usedTags is shared across the whole paragraph pass, so a paragraph
        /// tag's validity can depend on the tags that came before it.
        /// </summary>
        private void ValidateUsxStyles(XmlDocument xmlDocument)
        {
            XPathNodeIterator tagNodes;
            List<ScrTag> usedTags = new List<ScrTag>();

            // first the paragraph tags
            tagNodes = xmlDocument.CreateNavigator().Select("//para | //book | //chapter");
            while (tagNodes.MoveNext())
            {
                ScrTag tag = ScrStylesheet.GetTag(tagNodes.Current.GetAttribute("style", ""));
                // a marker the stylesheet lacks has no tag; the USX already has it "unknown"
                if (tag == null)
                    continue;
                if (!TagValidator.IsParagraphTagValid(usedTags, tag, true))
                    InsertStyleStatus(tagNodes.Current, "invalid");
            }

            // now the char tags
            tagNodes = xmlDocument.CreateNavigator().Select("//char | //verse | //link | //figure");
            while (tagNodes.MoveNext())
            {
                // First, let's find the appropriate parent object (should be a paragraph or a note in the case of char)
                XPathNavigator parent;
                // Inside a note, char styles are judged against the nearest note rather than the
                // enclosing paragraph.
                XPathNavigator noteParent = tagNodes.Current.SelectSingleNode(@"ancestor::note[1]");
                if (noteParent != null)
                {
                    parent = noteParent;
                    // check for the special condition of a cross reference quote in notes that don't know about it
                    // its parent will always be a xq* style, check to see if we are in a cross reference first though
                    XPathNavigator curParent = tagNodes.Current.SelectSingleNode(@"ancestor::*[1]");
                    bool hasXQParent = false;
                    // This walks up to the note boundary only; an xq anywhere in between exempts
                    // the node from the OccursUnder check.
                    while (curParent != null && curParent.Name != "note")
                    {
                        if (curParent.GetAttribute("style", "") == "xq")
                        {
                            hasXQParent = true;
                            break;
                        }
                        curParent = curParent.SelectSingleNode(@"ancestor::*[1]");
                    }
                    // so we just skip to the next node if we have found that this style already has a parent
                    if (hasXQParent)
                        continue;
                }
                else
                {
                    parent = tagNodes.Current.SelectSingleNode(@"ancestor::para[1]");
                }
                if (parent != null)
                {
                    // Now we have our parent, lets see if it validates for the paragraph check
                    ScrTag tag = ScrStylesheet.GetTag(tagNodes.Current.GetAttribute("style", ""));
                    if (tag == null)
                        continue;
                    List<string> tagParents = tag.OccursUnderList;
                    // An empty OccursUnder list means the tag is allowed under any parent.
                    if ((tagParents.Count > 0) && !tagParents.Contains(parent.GetAttribute("style", "")))
                        InsertStyleStatus(tagNodes.Current, "invalid");
                }
            }

        }

        private static void InsertStyleStatus(XPathNavigator node, string status)
        {
            var n = node.CreateNavigator();
            // An existing status is never overwritten, so the first status inserted on a node is
            // the one that stays.
            if (n.GetAttribute("status", "") == "")
                n.CreateAttribute("", "status", "", status);
        }

        /// <summary>Annotate the verses in the USX before transforming to USFM</summary>
        private void AnnotateUsx(XmlDocument xmlDocument, int bookNum)
        {
            // The project's current versification takes precedence over the value given at
            // construction, and the field is updated so later calls use it too.
            var scrText = ScrTextCollection.Find(scrTextName);
            if (scrText != null && scrText.Versification != versification)
                versification = scrText.Versification;
            Annotator annotator = new Annotator(annotationSources, scrTextName, bookNum, versification);
            Dictionary<string, Annotation> annotationDictionary =
                annotator.AnnotateUsx(xmlDocument.CreateNavigator());

            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot cause a NullReferenceException.
            EventHandler<AnnotationsMappedEventArgs> handler = AnnotationsMapped;
            if (handler != null)
                handler(this, new AnnotationsMappedEventArgs(annotationDictionary));
        }

        private string ConvertUsxToXhtml(XmlDocument usx, string book)
        {
            XsltArgumentList args = new XsltArgumentList();
            args.AddExtensionObject("urn:extensions", new XsltExtensions());
            args.AddExtensionObject("urn:usfmextensions", new UsfmXsltExtensions(ScrStylesheet));
            foreach (string param in xslParams.Keys)
                args.AddParam(param, "", xslParams[param]);
            args.AddParam("book", "", book);

            StringBuilder result = new StringBuilder(1024);
            var writer = XmlWriter.Create(result, xslUsxToXhtml.OutputSettings);
            xslUsxToXhtml.Transform(XmlReader.Create(new StringReader(usx.OuterXml)), args, writer, view.XmlResolver);
            writer.Flush();

            // Repeatedly remove markers until no more removals.  This is a hack to handle a deeper 
            // problem of allowing a paragraph number + empty paragraphs + character markers around, etc.
            // The inner markers cause "empty paragraphs" to appear, even when we would ordinarily
            // remove then as part of the XSL. This routine removes them to clean up.
            string xhtml = result.ToString();
            int lenOld = xhtml.Length;
            // A single Replace can leave new adjacent pairs behind, because
            // "<!--usfm:a--><!--usfm:b--><!--usfm:" collapses one pair per pass, so it loops until
            // the length stops changing. Each pass shortens any match, so the loop terminates.
            do
            {
                lenOld = xhtml.Length;
                // For example "<!--usfm:motr--><!--usfm:-->" becomes "<!--usfm:motr-->", which
                // keeps the first marker's name.
                xhtml = commentRemoverRegex.Replace(xhtml, "<!--usfm:$1");
            }
            while (lenOld != xhtml.Length);

            return xhtml;
        }

        private XslCompiledTransform CompileXsl(string xslString)
        {
            XslCompiledTransform xslCompiledTransform = new XslCompiledTransform();
            try
            {
                // TrustedXslt enables script and document() in the view's stylesheet.
                xslCompiledTransform.Load(XmlReader.Create(new StringReader(xslString)),
                    XsltSettings.TrustedXslt, view.XmlResolver);
            }
            catch (XsltException e)
            {
                Trace.TraceError("Error in transform for {0} at line {1} ({2}): {3}", view.Name,
                    e.LineNumber, e.LinePosition, e.Message);
                throw new ArgumentException("Invalid view transform", e);
            }
            return xslCompiledTransform;
        }
        #endregion
    }
}
