using System;
using System.Collections.Generic;
using System.Linq;
using NetLoc;
using Utilities.Progress;
using Utilities;
using Synozo.UsfmDiff;
using Synozo.DerivedTranslation;

namespace Synozo.SBMerger
{
    /// <summary>
    /// Lists every verse whose text differs between the project's selected books and the stored
    /// base USFM of the derived translation. This includes verses present on only one side.
    /// </summary>
    public class ChangedVerseTextCheck
    {
        /// <summary>Compares verses in the DBLBibleAdaptation project for the current book to
        /// verses in the derived translation's base USFM verses.</summary>
        /// <returns>List of KeyValue pairs, ordered by verse number, containing an error message
        /// for each verse changed.  Messages for verse changes include a diff showing the
        /// changes within the verse, where removed text is enclosed by "{}", added text is
        /// preceded by "|", text with both is shown like "{removed|added}", and new and deleted
        /// verses are shown with "{|new}" or "{deleted|}".  E.g., "{From|"From"} each of them
        /// will make charges {based on|based on the word "}the facts{" that|"} they know
        /// and {they will state them without fear|vow to God}."</returns>
        public List<KeyValuePair<VerseRef, string>> FindChangedVerses(ScrText scrText)
        {
            Dictionary<string, string> baseUsfm, adaptationVerses = new Dictionary<string, string>();
            foreach (VerseText verse in scrText.BooksPresentSet.SelectedBookNumbers.SelectMany(bookNum =>
                scrText.Parser.VerseText(bookNum, 0, true)))
            {
                adaptationVerses[verse.VerseRef.ToString()] = verse.Text;
            }
            var derivedVersesFile = DerivedTranslationVerseFile.Get(scrText.Name);
            baseUsfm = new Dictionary<string, string>();
            foreach (var pair in derivedVersesFile.GetStoredBaseUsfmByVerse())
            {
                foreach (VerseText verse in scrText.Parser.VerseText(pair.Value, pair.Key.BookNum))
                {
                    baseUsfm[pair.Key.ToString()] = verse.Text;
                }
            }
            var retval = new List<KeyValuePair<VerseRef, string>>();
            // Only trimmed text is compared, so a change in leading or trailing whitespace alone
            // is not reported.
            foreach (string key in adaptationVerses.Keys)
            {
                if (!baseUsfm.ContainsKey(key) || baseUsfm[key].Trim() != adaptationVerses[key].Trim())
                {
                    string baseText, currentText;
                    baseUsfm.TryGetValue(key, out baseText);
                    adaptationVerses.TryGetValue(key, out currentText);
                    // The book id is the key's text before its first space.
                    int bookNum = Canon.BookIdToNumber(key.Split(' ')[0]);
                    if (bookNum == 0)       // a bookid of "___" is being used to test new library columns, etc.
                        bookNum = 1;
                    retval.Add(GenerateErrorMessage(key, scrText, bookNum, baseText ?? "", currentText ?? ""));
                }
            }
            // This second pass catches verses that exist only in the base text and reports them as
            // deletions, with an empty current text.
            foreach (string key in baseUsfm.Keys)
            {
                if (!adaptationVerses.ContainsKey(key))
                {
                    string baseText;
                    baseUsfm.TryGetValue(key, out baseText);
                    retval.Add(GenerateErrorMessage(key, scrText, new VerseRef(key).BookNum, baseText, ""));
                }
            }
            // Sorting by VerseRef gives verse order, whatever order the two dictionaries were
            // enumerated in.
            retval.Sort(delegate(KeyValuePair<VerseRef, string> x, KeyValuePair<VerseRef, string> y) { return x.Key.CompareTo(y.Key); });
            return retval;
        }

        /// <summary>
        /// A Remove token followed directly by an Add token becomes one "{old|new}" group. A lone
        /// Remove gives "{old|}", a lone Add gives "{|new}", and unchanged text is copied as is.
        /// E.g. Remove "based on" then Add "based on the word" gives "{based on|based on the
        /// word}".
        /// </summary>
        private KeyValuePair<VerseRef, string> GenerateErrorMessage(string key, ScrText scrText, int bookNum, string baseText, string currentText)
        {
            List<DiffToken> diffTokens = DiffToken.DiffUsfm(scrText.ScrStylesheet(bookNum), scrText.CharacterCategorizer, baseText, currentText);
            string message = "";
            // The index moves by two when a Remove/Add pair is consumed, otherwise by one.
            for (int i = 0; i < diffTokens.Count; )
            {
                if (i + 1 < diffTokens.Count &&
                    diffTokens[i].Op == DiffTokenOps.Remove &&
                    diffTokens[i + 1].Op == DiffTokenOps.Add)
                {
                    message += "{" + diffTokens[i].Token.Text + "|" + diffTokens[i + 1].Token.Text + "}";
                    i += 2;
                }
                else
                {
                    if (diffTokens[i].Op == DiffTokenOps.Remove)
                        message += "{" + diffTokens[i].Token.Text + "|}";
                    else if (diffTokens[i].Op == DiffTokenOps.Add)
                        message += "{|" + diffTokens[i].Token.Text + "}";
                    else
                        message += diffTokens[i].Token.Text;
                    ++i;
                }
            }
            VerseRef verse;
            // A key that does not parse under the project versification still gets reported. It is
            // filed at chapter 1, verse 1 of bookNum, and the message is prefixed with the
            // localized "Invalid reference" label and the raw key.
            try
            {
                verse = new VerseRef(key, scrText.Versification);
            }
            catch (Exception)
            {
                verse = new VerseRef(bookNum, 1, 1, scrText.Versification);
                message = "[" + Localizer.Str("Invalid reference") + ": " + key + "] " + message;
            }
            return new KeyValuePair<VerseRef, string>(verse, message);
        }
    }
}
