using System;

namespace Synozo.ScriptureEditor
{
    /// <summary>
    /// Converts between USFM and XHTML.
    /// </summary>
    public interface UsfmXhtmlConverter
    {
        string UsfmToXhtml(string usfm);

        /// <summary>
        /// Only meaningful when Reversible is true.
        /// </summary>
        string XhtmlToUsfm(string xhtml);

        /// <summary>
        /// Gets whether the conversion can be reversed.
        /// </summary>
        bool Reversible { get; }

        /// <summary>
        /// zoom scales the CSS, as in AnnotationSource.GetCss.
        /// </summary>
        string GetCss(double zoom);

        event EventHandler<AnnotationsMappedEventArgs> AnnotationsMapped;
    }
}
