/*
 * Builds the XHTML view for a diff display by extending ViewUsfmXhtmlConverter with two optional
 * behaviours. A caller can supply its own USFM-to-USX delegate, which then replaces the base
 * conversion. A caller can also force the converter to report itself as not reversible, whatever
 * the base class decides. The constructor adds two localized strings to the base class's XSL
 * parameter dictionary, and XslParams hands that dictionary out directly so callers can add more
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Xsl;
using NetLoc;
using Synozo.ScriptureEditor;

namespace Synozo.UsfmDiff
{
	internal class DiffViewUsfmXhtmlConverter : ViewUsfmXhtmlConverter
	{
		private readonly Func<string, XmlDocument> usfmToUsxDocument;
		private readonly bool forceNonReversible;

		public DiffViewUsfmXhtmlConverter(
			ScriptureView view, IEnumerable<AnnotationSource> annotationSources,
			string scrTextName, int bookNum,
			ScrStylesheet scrStylesheet, ScrVers versification,
			string defaultFont, string defaultFontFeature,
			string defaultHtmlLang,
			int defaultFontSize,
			string scrTextDirectory, string settingsDirectory,
			string footnoteCallers, string crossReferenceCallers,
			bool rightToLeft, bool vertical,
			Func<string, XmlDocument> usfmToUsxDocument,
			bool forceNonReversible)
			: base(
				view, annotationSources,
				scrTextName, bookNum,
				scrStylesheet, versification,
				defaultFont, defaultFontFeature,
				defaultHtmlLang,
				defaultFontSize,
				scrTextDirectory, settingsDirectory,
				footnoteCallers, crossReferenceCallers,
				rightToLeft, vertical)
		{
			this.usfmToUsxDocument = usfmToUsxDocument;
			this.forceNonReversible = forceNonReversible;

	        // These are set after the base constructor has run, so they add to or replace keys in
	        // the dictionary the base class holds.
	        xslParams["UnchangedChapterPre"] = Localizer.Str("Chapter ");
		    xslParams["UnchangedChapterPost"] = Localizer.Str(" unchanged");
		}

		/// <summary>
		/// A converter for a book of a project (as ViewUsfmXhtmlConverter's), with its own USFM-to-USX
		/// conversion.
		/// </summary>
		public DiffViewUsfmXhtmlConverter(ScriptureView view, ScrText scrText, int bookNum,
			IEnumerable<AnnotationSource> annotationSources,
			Func<string, XmlDocument> usfmToUsxDocument, bool forceNonReversible)
			: this(view, annotationSources, scrText.Name, bookNum, scrText.ScrStylesheet(bookNum),
				scrText.Versification, scrText.DefaultFont, scrText.DefaultFontFeatureSettings,
				scrText.DefaultHtmlLang, scrText.DefaultFontSize, scrText.Directory,
				ScrTextCollection.SettingsDirectory, scrText.LanguageEngine.FootnoteCallers,
				scrText.LanguageEngine.CrossReferenceCallers, scrText.RightToLeft, scrText.Vertical,
				usfmToUsxDocument, forceNonReversible)
		{
		}

		public override bool Reversible
		{
		    // True only when the base converter is reversible and the caller has not forced
		    // otherwise; for example, base true with forceNonReversible true gives false.
		    get { return base.Reversible && !forceNonReversible; }
		}

        protected override XmlDocument ConvertUsfmToUsx(string usfm)
        {
            // When supplied, the caller's delegate replaces the base conversion entirely.
            if (usfmToUsxDocument == null)
                return base.ConvertUsfmToUsx(usfm);
            return usfmToUsxDocument(usfm);
        }

        /// <summary>
        /// Returns the converter's own dictionary, not a copy, so entries a caller adds or changes
        /// take effect in this converter.
        /// </summary>
        public Dictionary<string, object> XslParams { get { return xslParams; } }
    }
}
