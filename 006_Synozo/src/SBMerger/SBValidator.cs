using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NetLoc;

namespace Synozo.SBMerger
{
    /// <summary>
    /// Checks that merging lost no notes (\ef) or sidebars (\esb). It compares marker counts per
    /// reference in each source project against the merged project.
    /// </summary>
    public class SBValidator
    {
        public delegate void RecordError(VerseRef verseRef, string message);

        /// <summary>
        /// Reported references use English versification unless the merged project is found.
        /// </summary>
        ScrVers versification = ScrVers.English;


        public void Compare(string mergedTextName, string notesTextName, string sidebarsTextName,
            RecordError recorder)
        {
            // Find can return null, and a null project counts as empty. A missing source therefore
            // reports nothing, while a missing merged project reports every source occurrence as
            // lost.
            var mergedScrText = ScrTextCollection.Find(mergedTextName);
            var notesScrText = ScrTextCollection.Find(notesTextName);
            var sidebarsScrText = ScrTextCollection.Find(sidebarsTextName);
            if (mergedScrText != null)
                versification = mergedScrText.Versification;
            Dictionary<string, string> nextVerses = new Dictionary<string,string>();

            string msg = Localizer.Str("Original project has {0} note(s) in verse but merged project has {1} note(s)");
            // Notes are counted per verse. nextVerses is filled only from the merged project and
            // lets a note that moved into the following verse pass.
            CompareOccurences(CountMarkersInScrText(notesScrText, "ef", true, null),
                CountMarkersInScrText(mergedScrText, "ef", true, nextVerses),
                msg, nextVerses, recorder);
            msg = Localizer.Str("Original project has {0} sidebar(s) in chapter but merged project has {1} sidebar(s)");
            // Sidebars are counted per chapter, keyed as "BOOK c:0", with no next-verse allowance.
            CompareOccurences(CountMarkersInScrText(sidebarsScrText, "esb", false, null),
                CountMarkersInScrText(mergedScrText, "esb", false, null),
                msg, null, recorder);
        }

        /// <summary>
        /// Only shortfalls are reported. Extra markers in the merged text, and keys found only in
        /// the merged counts, are never reported.
        /// </summary>
        void CompareOccurences(Dictionary<string, int> originalCounts, Dictionary<string, int> mergedCounts, string msg,
            Dictionary<string, string> nextVerses, RecordError recorder)
        {
            foreach (var origKey in originalCounts.Keys)
            {
                int origNums, mergedNums;
                originalCounts.TryGetValue(origKey, out origNums);
                mergedCounts.TryGetValue(origKey, out mergedNums);
                if (origNums > mergedNums)
                {
                    string nextVerse;
                    if (nextVerses != null && nextVerses.TryGetValue(origKey, out nextVerse))
                    {
                        int origNextNums, mergedNextNums;
                        originalCounts.TryGetValue(nextVerse, out origNextNums);
                        mergedCounts.TryGetValue(nextVerse, out mergedNextNums);
                        // A shortfall is accepted when this reference and the next together hold
                        // at least the original total. E.g. original 2 in 1:3 and 0 in 1:4, merged
                        // 1 and 1: 2 <= 2, so nothing is reported.
                        if (origNums + origNextNums <= mergedNums + mergedNextNums)
                            continue;
                    }
                    string message = String.Format(msg, origNums, mergedNums);
                    VerseRef verseRef = new VerseRef(origKey, versification);
                    recorder(verseRef, message);
                }
            }
        }

        /// <summary>
        /// Creates a dictionary, indexed by verse reference, of the counts of instances of each marker in the book.
        /// Note that a space is needed after the marker, but any other whitespace that occurs is erased and thus not included in the count.
        /// </summary>
        Dictionary<string, int> CountMarkersInScrText(ScrText scrText, string marker, bool byVerse, 
            Dictionary<string, string> nextVerses)
        {
            Dictionary<string, int> counts = new Dictionary<string,int>();
            if (scrText == null)
                return counts;
            foreach (VerseRef vref in scrText.BooksPresentSet.SelectedBookNumbers.Select(b => new VerseRef(b, 1, 1, scrText.Versification)))
            {
                string text = scrText.GetText(vref.BookNum);
                CountMarkersInBook(counts, nextVerses, text, marker, vref, byVerse);
            }
            return counts;
        }


        /// <summary>
        /// Counts the number of marker occurrences in the given bilical text.
        /// The text must be one book, not the entire bible!
        /// </summary>
        private void CountMarkersInBook(Dictionary<string, int> counts,
            Dictionary<string, string> nextVerses, string text, string marker, VerseRef vref, bool byVerse)
        {
            // Remove any verses that are between occurrences of the footnote marker, because they preserve nothing in the SBMerger!
            // For example, if there are two \v 1 2 markers between \ef...\ef* markers, then remove the last one.
            // This is done to eliminate false error reports. SBMerger removes those verses.
            text = Regex.Replace(text, @"\\ef\s+\\ef", @"\ef");
            // Also remove any if the \v is between \ef and \v.
            text = Regex.Replace(text, @"\\ef\s+\\v", @"\v");

            // The capturing group makes Regex.Split keep the matched markers, so odd indices hold
            // markers and even indices hold the text between them. "\c" and "\v" must be followed
            // by exactly one space and a number.
            string ptn = @"(\\c \d+|\\v \d+|\\" + marker + @"\s)";
            string[] pieces = Regex.Split(text, ptn);
            string chapter = "1";
            string verseNum = "0";
            // The reference stays empty until the first \c or \v, so markers before that are
            // counted under "".
            string verseRef = "";
            string prevVerseRef = "";
            for (int i = 1; i < pieces.Length; i += 2)
            {
                string item = pieces[i];
                if (item.StartsWith("\\c"))
                {
                    string[] bits = item.Split(); // a space-separated version of the chapter marker, such as "\c 1"
                    if (bits.Length > 1)
                        chapter = bits[1];
                    // A new chapter resets the verse to 0, so content before its first verse is
                    // keyed "BOOK c:0".
                    verseNum = "0";
                    prevVerseRef = verseRef;
                    verseRef = vref.Book + " " + chapter + ":" + verseNum;
                    if (nextVerses != null)
                        nextVerses[prevVerseRef] = verseRef;
                }
                else if (item.StartsWith("\\v"))
                {
                    // When counting by chapter, verseNum stays "0", so every occurrence in a
                    // chapter shares one key.
                    if (byVerse)
                    {
                        // a space-separated version of the verse marker, such as "\v 19", "\v 19-20" or "\v 19 \f1 *"
                        string[] bits = item.Split(); 
                        // Only the first token after \v is kept, so a bridge "\v 19-20" is keyed
                        // as "19-20".
                        if (bits.Length > 1)
                            verseNum = bits[1];
                    }
                    prevVerseRef = verseRef;
                    verseRef = vref.Book + " " + chapter + ":" + verseNum;
                    // Maps each reference to the one that follows it in the text. When counting by
                    // chapter, this maps a chapter key to itself.
                    if (nextVerses != null)
                        nextVerses[prevVerseRef] = verseRef;
                }
                else
                {
                    int num;
                    counts.TryGetValue(verseRef, out num);
                    counts[verseRef] = num + 1;
                }
            }
        }
    }
}
