/*
 * Parses a reference list such as "GEN 1:1-3, 5; EXO 2:4" into VerseRefRange objects, each a first
 * and last VerseRef in the given versification. Parse splits the text at book IDs, then splits
 * each book's text at commas and semicolons, and matches every piece against five patterns from
 * most to least specific. The chapter last seen is kept in a field so that bare verse numbers
 * inherit it. The results list is a field too, so one parser should not run two Parse calls at
 * once. Any piece that fits no pattern or gives an invalid verse ends parsing with an
 * ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using NetLoc;

namespace Synozo
{
    public class VerseRefRange
    {
        public VerseRef First;
        public VerseRef Last;

        public override string ToString()
        {
            // Prints the shortest form that keeps the difference. A different book gives both
            // references in full, and a different chapter gives the book then 1:5-2:3. A different
            // verse gives the book then 1:5-7, and a single verse prints just First.
            if (First.Book != Last.Book)
                return First + "-" + Last;
            if (First.Chapter != Last.Chapter)
                return First.Book + " " + First.Chapter + ":" + First.Verse + "-" + Last.Chapter + ":" + Last.Verse;
            if (First.Verse != Last.Verse)
                return First.Book + " " + First.Chapter + ":" + First.Verse + "-" + Last.Verse;
            return First.ToString();
        }
    }

    public class VerseRefRangeParser
    {
        private string chapter = "";
        private List<VerseRefRange> result;
        private readonly ScrVers versification;

        public VerseRefRangeParser(ScrVers versification)
        {
            this.versification = versification;
        }

        public List<VerseRefRange> Parse(string text)
        {
            result = new List<VerseRefRange>();

            string bookIds = "(" + string.Join("|", Canon.AllBookIds) + ")";
            // The group in the pattern makes Regex.Split keep each matched book ID, so parts runs
            // text, book, text, book, text. It therefore always has odd length, which keeps
            // parts[i + 1] in range.
            string[] parts = Regex.Split(text, bookIds);

            // Anything but whitespace before the first book ID is rejected.
            if (parts[0].Trim() != "")
                ThrowArgumentException(parts[0].Trim());

            for (int i = 1; i < parts.Length; i += 2)
                ParseChaptersAndVerses(parts[i], parts[i + 1]);

            return result;
        }

        private void ParseChaptersAndVerses(string book, string chaptersAndVerses)
        {
            // Reset per book, so a bare verse number never inherits a chapter from the previous
            // book.
            chapter = "";
            var chapterVerseParts = Regex.Split(chaptersAndVerses, "[,;]");
            foreach (var chapterVerse in chapterVerseParts)
                ParseChapterVerse(book, chapterVerse);
        }

        private void ParseChapterVerse(string book, string chapterVerse)
        {
            chapterVerse = Regex.Replace(chapterVerse, @"\s+", "");	// remove spaces
            if (chapterVerse == "")
                return;

            // *:*-*:*
            Match m = Regex.Match(chapterVerse, @"^(\d+)[.:](\d+\w?)-(\d+)[.:](\d+\w?)$");
            if (m.Success)
            {
                // For a cross-chapter range the end chapter carries forward: in "GEN 1:5-2:3, 7"
                // the 7 becomes 2:7.
                chapter = m.Groups[3].ToString();
                AddResult(book,
                          m.Groups[1].ToString(), m.Groups[2].ToString(),
                          m.Groups[3].ToString(), m.Groups[4].ToString(),
                          chapterVerse);
                return;
            }

            // *:*-*
            m = Regex.Match(chapterVerse, @"^(\d+)[.:](\d+\w?)-(\d+\w?)$");
            if (m.Success)
            {
                chapter = m.Groups[1].ToString();
                AddResult(book,
                          chapter, m.Groups[2].ToString(),
                          chapter, m.Groups[3].ToString(),
                          chapterVerse);
                return;
            }

            // * colon *
            m = Regex.Match(chapterVerse, @"^(\d+)[.:](\d+\w?)$");
            if (m.Success)
            {
                chapter = m.Groups[1].ToString();
                AddResult(book,
                          chapter, m.Groups[2].ToString(),
                          chapter, m.Groups[2].ToString(),
                          chapterVerse);
                return;
            }

            // *-*
            m = Regex.Match(chapterVerse, @"^(\d+\w?)-(\d+\w?)$");
            if (m.Success)
            {
                // Uses the chapter from an earlier piece; if there is none yet, the chapter is
                // empty, so "GEN 5" passes an empty chapter to VerseRef.
                AddResult(book,
                          chapter, m.Groups[1].ToString(),
                          chapter, m.Groups[2].ToString(),
                          chapterVerse);
                return;
            }

            // * (just a number)
            m = Regex.Match(chapterVerse, @"^(\d+\w?)$");
            if (m.Success)
            {
                AddResult(book,
                          chapter, m.Groups[1].ToString(),
                          chapter, m.Groups[1].ToString(),
                          chapterVerse);
                return;
            }

            // invalid
            ThrowArgumentException(chapterVerse);
        }

        private void AddResult(string book, string firstChapter, string firstVerse, string lastChapter,
            string lastVerse, string part)
        {
            var r = new VerseRefRange();
            r.First = ParseVerse(book, firstChapter, firstVerse, part);
            r.Last = ParseVerse(book, lastChapter, lastVerse, part);
            result.Add(r);
        }

        private VerseRef ParseVerse(string book, string chapter1, string verse, string part)
        {
            var result = new VerseRef(book, chapter1, verse, versification);
            if (!result.Valid)
                ThrowArgumentException(part);
            return result;
        }

        private void ThrowArgumentException(string part)
        {
            throw new ArgumentException(Localizer.Str("Invalid: " + part));
        }
    }
}
