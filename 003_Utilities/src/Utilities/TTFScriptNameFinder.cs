/*
 * Maps a string to a script tag, a writing direction and a language code by testing its characters
 * against a table of character ranges. The static constructor fills the table once. Each public
 * method runs the same lookup through GetScriptRange and reads fields from the entry it finds,
 * with its own fallback when nothing matches.
 */
using System.Collections.Generic;
using System.Linq;

namespace Utilities
{
    public class TTFScriptNameFinder
    {
        /// <summary>
        /// Table order decides the result, because the lookup takes the first entry that any
        /// character hits. Some tags repeat ("kana") and some language codes are shared ("ko").
        /// </summary>
        static List<TTFScriptRange> scripts = new List<TTFScriptRange>();

        static TTFScriptNameFinder()
        {
            scripts.Add(new TTFScriptRange("syrc", "rtl", "", '܀', 'ݏ'));
            scripts.Add(new TTFScriptRange("arab", "rtl", "ar", '\u0600', 'ۿ'));
            scripts.Add(new TTFScriptRange("armn", "ltr", "hy", '\u0530', '֏'));
            scripts.Add(new TTFScriptRange("beng", "ltr", "bn", '\u0980', '\u09FF'));
            scripts.Add(new TTFScriptRange("bopo", "ltr", "", '\u3100', '\u312F'));
            scripts.Add(new TTFScriptRange("cans", "ltr", "", '\u1400', '\u167F'));
            scripts.Add(new TTFScriptRange("cher", "ltr", "", '\u13A0', '\u13FF'));
            scripts.Add(new TTFScriptRange("hani", "ltr", "zh", '\u4e00', '龿'));
            scripts.Add(new TTFScriptRange("cyrl", "ltr", "ru", '\u0400', '\u04FF'));
            scripts.Add(new TTFScriptRange("deva", "ltr", "hi", '\u0900', 'ॿ'));
            scripts.Add(new TTFScriptRange("ethi", "ltr", "am", '\u1200', '\u137F'));
            scripts.Add(new TTFScriptRange("geor", "ltr", "ka", '\u10A0', '\u10FF'));
            scripts.Add(new TTFScriptRange("grek", "ltr", "el", '\u0370', '\u03FF'));
            scripts.Add(new TTFScriptRange("gujr", "ltr", "gu", '\u0A80', '\u0AFF'));
            scripts.Add(new TTFScriptRange("guru", "ltr", "", '\u0A00', '\u0A7F'));
            scripts.Add(new TTFScriptRange("jamo", "ltr", "ko", '\u1100', '\u11FF'));
            scripts.Add(new TTFScriptRange("hang", "ltr", "ko", '\uAC00', '\uD7AF'));
            scripts.Add(new TTFScriptRange("hebr", "rtl", "he", '\u0590', '\u05FF'));
            scripts.Add(new TTFScriptRange("kana", "ltr", "ja", '\u3040', '\u309F'));
            scripts.Add(new TTFScriptRange("knda", "ltr", "kn", '\u0C80', '\u0CFF'));
            scripts.Add(new TTFScriptRange("kana", "ltr", "ja", '\u30A0', '\u30FF'));
            scripts.Add(new TTFScriptRange("khmr", "ltr", "km", '\u1780', '\u17FF'));
            scripts.Add(new TTFScriptRange("lao", "ltr", "lo", '\u0E80', '\u0EFF'));
            scripts.Add(new TTFScriptRange("mlym", "ltr", "ml", '\u0D00', '\u0D7F'));
            scripts.Add(new TTFScriptRange("mong", "ltr", "mn", '\u1800', '\u18AF'));
            scripts.Add(new TTFScriptRange("mymr", "ltr", "my", '\u1000', '\u109F'));
            scripts.Add(new TTFScriptRange("orya", "ltr", "or", '\u0B00', '\u0B7F'));
            scripts.Add(new TTFScriptRange("sinh", "ltr", "si", '\u0D80', '\u0DFF'));
            scripts.Add(new TTFScriptRange("taml", "ltr", "ta", '\u0B80', '\u0BFF'));
            scripts.Add(new TTFScriptRange("telu", "ltr", "te", '\u0C00', '\u0C7F'));
            scripts.Add(new TTFScriptRange("thaa", "ltr", "", '\u0780', '\u07BF'));
            scripts.Add(new TTFScriptRange("thai", "ltr", "th", '\u0E00', '\u0E7F'));
            scripts.Add(new TTFScriptRange("tibt", "ltr", "bo", '\u0F00', '\u0FFF'));
            scripts.Add(new TTFScriptRange("yi", "ltr", "ii", '\uA000', '꾏'));
            // Latin comes last, so "abcא" reports "hebr". The range runs from 'A' to 'z', so it
            // also covers '[' through '`', but not digits or spaces.
            scripts.Add(new TTFScriptRange("latn", "ltr", "", '\u0041', '\u007A'));
        }

        private static TTFScriptRange GetScriptRange(string text)
        {
            // Ranges are the outer loop, so where a character sits in the text does not matter.
            // Returns null when nothing matches, for example for empty or digits-only text.
            return scripts.FirstOrDefault(scriptRange => text.Any(cc => cc >= scriptRange.StartChar && cc <= scriptRange.EndChar));
        }

        public static string GetScriptName(string text)
        {
            TTFScriptRange result = GetScriptRange(text);

            if (result != null)
                return result.ScriptName;

            // Unmatched text gives an empty tag here, while GetScriptInfo assumes Latin.
            return "";
        }

        public static string GetLangID(string text)
        {
            TTFScriptRange range = GetScriptRange(text);

            if (range != null)
                return range.LangID;

            return "";
        }

        public static string[] GetScriptInfo(string text)
        {
            TTFScriptRange range = GetScriptRange(text);

            if (range != null)
                return new string[] { range.ScriptName, range.ScriptDir, range.LangID };

            // Fallback for unmatched text: left-to-right Latin with no language code.
            return new string[] { "latn", "ltr", "" };
        }
    }
}
