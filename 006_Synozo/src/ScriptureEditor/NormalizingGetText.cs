using System;

namespace Synozo.ScriptureEditor
{
    /// <summary>
    /// This wrapper class returns normalized Scripture text from a corresponding IGetText
    /// implementation. Normalized text has one space between each word and paragraph-style
    /// USFM markers are each on their own paragraph.
    /// </summary>
    internal class NormalizingGetText : IGetText
    {
        private readonly IGetText getText;
        private readonly ScrText scrText;
        private readonly bool preserveWhitespace;

        public NormalizingGetText(IGetText getText, ScrText scrText, bool preserveWhitespace)
        {
            this.getText = getText;
            this.scrText = scrText;
            this.preserveWhitespace = preserveWhitespace;
        }

        /// <summary>
        /// Gets the USFM-formatted text for the specified verse reference. This may return
        /// text that contains USFM errors.
        /// </summary>
        /// <param name="vref">A verse reference, not a chapter/verse pair.</param>
        /// <param name="singleChapter">A value indicating whether the returned text should
        /// contain only the specified chapter or all chapters in the book.</param>
        /// <param name="doMapIn">if set to <see langword="true"/>, map text on the way in.</param>
        public string GetText(VerseRef vref, bool singleChapter, bool doMapIn)
        {
            string usfm = getText.GetText(vref, singleChapter, doMapIn);
            // The stylesheet is chosen per book, so the markers are classified by the stylesheet
            // that applies to this book.
            ScrStylesheet scrStylesheet = scrText.ScrStylesheet(vref.BookNum);
            // Normalizing happens on every call, with nothing cached. preserveWhitespace and
            // right-to-left are passed through to NormalizeUsfm.
            return UsfmToken.NormalizeUsfm(scrStylesheet, usfm, preserveWhitespace, scrText.RightToLeft);
        }

        /// <summary>
        /// Raised when the parsed information provided by this class has been modified.
        /// </summary>
        public event EventHandler<TextChangedEventArgs> TextChanged
        {
            // Subscribers are attached straight to the wrapped source, so the sender they receive
            // is that source, not this wrapper.
            add { getText.TextChanged += value; }
            remove { getText.TextChanged -= value; }
        }
    }
}
