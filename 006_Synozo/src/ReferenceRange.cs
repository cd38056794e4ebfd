using System;
using System.Linq;

namespace Synozo
{
    /// <summary>Represents a range of one or more Scripture references.</summary>
    public sealed class ReferenceRange
    {
        private readonly VerseRef startRef;
        private readonly VerseRef endRef;

        /// <summary>
        /// Constructs a Scripture reference range from the two provided verse references.
        /// </summary>
        /// <param name="vRef1">First reference</param>
        /// <param name="vRef2">Second reference</param>
        public ReferenceRange(VerseRef vRef1, VerseRef vRef2)
        {
            if (vRef1 == null)
                throw new ArgumentNullException("vRef1");
            if (vRef2 == null)
                throw new ArgumentNullException("vRef2");
            if (vRef1.Versification != vRef2.Versification)
                throw new ArgumentException("vRef1 and vRef2 references must have the same versification");

            VerseRef start = null, end = null;
            // Both references are expanded into their individual verses, so a bridged verse such
            // as 5-7 counts as 5, 6 and 7. The earliest and latest of all of them become the range
            // ends, whatever order the two arguments came in.
            foreach (VerseRef verse in vRef1.AllVerses(true).Concat(vRef2.AllVerses(true)))
            {
                if (start == null || verse < start)
                    start = verse;
                if (end == null || verse > end)
                    end = verse;
            }

            // Both arguments are non-null, so AllVerses should yield at least one verse and these
            // stay set. The constructor does not check it, though.
            startRef = start;
            endRef = end;
        }

        /// <summary>Gets a shorthand notation representation of this reference range with the
        /// best combination reference for display.</summary>
        public VerseRef BestRange
        {
            get
            {
                // A single bridged reference is only possible within one chapter. Across chapters
                // or books, only the start is returned and the end is dropped.
                if (startRef.BookNum == endRef.BookNum && startRef.ChapterNum == endRef.ChapterNum &&
                    startRef.VerseNum != endRef.VerseNum)
                    return new VerseRef(startRef.Book, startRef.Chapter,
                        startRef.VerseNum + "-" + endRef.VerseNum, startRef.Versification);
                return startRef;
            }
        }

        /// <summary>
        /// Gets the starting verse reference.
        /// </summary>
        public VerseRef StartRef
        {
            get { return startRef; }
        }

        /// <summary>
        /// Gets the ending verse reference.
        /// </summary>
        public VerseRef EndRef
        {
            get { return endRef; }
        }

        /// <summary>
        /// Gets a localized, human-readable string representation of this verse reference
        /// range.
        /// </summary>
        public string LocalizedString
        {
            get { return CreateStringRepresentation(true); }
        }

        /// <summary>
        /// Gets a globalized, human-readable string for this verse reference range.
        /// </summary>
        public override string ToString()
        {
            return CreateStringRepresentation(false);
        }

        private string CreateStringRepresentation(bool useLocalizedBookCodes)
        {
            string bookStart = useLocalizedBookCodes ? startRef.LocalizedBook : startRef.Book;
            // The cases run from the narrowest to the widest. Same verse gives "GEN 1:1", same
            // chapter "GEN 1:1-5", same book "GEN 1:1 - 2:3", otherwise both books are shown.
            if (startRef.BookNum == endRef.BookNum && startRef.ChapterNum == endRef.ChapterNum &&
                startRef.Verse == endRef.Verse)
            {
                return string.Format("{0} {1}:{2}", bookStart, startRef.ChapterNum, startRef.Verse);
            }
            string bookEnd;
            if (startRef.BookNum == endRef.BookNum && startRef.ChapterNum == endRef.ChapterNum)
            {
                return string.Format("{0} {1}:{2}-{3}", bookStart, startRef.ChapterNum, startRef.Verse, endRef.Verse);
            }
            if (startRef.BookNum == endRef.BookNum)
            {
                return string.Format("{0} {1}:{2} - {3}:{4}", bookStart, startRef.ChapterNum, startRef.Verse,
                    endRef.ChapterNum, endRef.Verse);
            }
            // The end book is only looked up when it differs from the start book.
            bookEnd = useLocalizedBookCodes ? endRef.LocalizedBook : endRef.Book;
            return string.Format("{0} {1}:{2} - {3} {4}:{5}", bookStart, startRef.ChapterNum, startRef.Verse,
                bookEnd, endRef.ChapterNum, endRef.Verse);
        }
    }
}
