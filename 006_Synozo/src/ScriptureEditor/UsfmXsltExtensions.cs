/*
 * String helpers for rendering USFM: keeping runs of spaces visible, resolving a figure's file to
 * a URI, picking note callers in turn, and stripping USFM down to note content. Only
 * FilterNonNoteContent needs an instance, for the stylesheet it tokenizes with.
 */
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System;
using System.IO;
using Utilities;

namespace Synozo.ScriptureEditor
{
    public class UsfmXsltExtensions
    {
    	readonly ScrStylesheet scrStylesheet;

        public UsfmXsltExtensions(ScrStylesheet scrStylesheet)
        {
            this.scrStylesheet = scrStylesheet;
        }

        public static string RenderSpaces(string str, bool nbspToTilde)
        {
            StringBuilder s = new StringBuilder(str);
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] == ' ')
                {
                    // The tests read the original string, so one replacement does not affect the
                    // next check. "a  b" becomes a, two no-break spaces, b, while a single space
                    // between words or at the very end stays ordinary.
                    if (i == 0)
                        s[i] = '\u00A0';
                    else if (i > 0 && Char.IsWhiteSpace(str[i - 1]))
                        s[i] = '\u00A0';
                    else if (i < str.Length - 1 && Char.IsWhiteSpace(str[i + 1]))
                        s[i] = '\u00A0';
                }
                // When saving from FindResult panel to XML, nbsp is changed into '~' to make it visible
                else if (nbspToTilde && str[i] == '\u00A0')
                    s[i] = '~';
            }
            return s.ToString();
        }

        public static string FindScaledFigurePath(string scrTextName, string figName)
        {
            ScrText scrText = ScrTextCollection.Find(scrTextName);
            if (scrText == null)
                return "";
            string figPath = scrText.GetFigureFilePath(figName);
            // When the named file is not on disk, the URI of the same name with a .jpg extension
            // is returned instead.
            string jpgPath = scrText.GetFigureFilePath(Path.ChangeExtension(figName, ".jpg"));
            return UriHelper.CreateUri(File.Exists(figPath) ? figPath : jpgPath).ToString();
        }

        /// <summary>
        /// Returns the nth (1, 2, 3, etc.) letter of the callers.  If callers is blank, it'll return the 
        /// nth letter of the English alphabet.
        /// </summary>
        public static string GetNthCaller(string callers, int n)
        {
            if (callers == null || callers.Trim() == "")
                callers = "a b c d e f g h i j k l m n o p q r s t u v w x y z";
            string[] chars = callers.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // n counts from 1 and wraps: with the default 26 letters, n = 1 gives a and n = 27
            // gives a again.
            return chars[(n - 1) % chars.Length];
        }

        public string FilterNonNoteContent(string usfm)
        {
            // Only the marker and one following space are removed, so "\v 1 x" leaves "1 x". A
            // marker such as \fr is untouched because it is not followed by a space or the end.
            // Paragraph tokens are then dropped.
            usfm = Regex.Replace(usfm, @"\\(v|c|f|x|id|fe|ef|ex)($| )", "");
            var tokens = UsfmToken.Tokenize(scrStylesheet, usfm, false);
            return UsfmToken.ToUsfm(tokens.Where(t => t.Type != UsfmTokenType.Paragraph));
        }
    }
}
