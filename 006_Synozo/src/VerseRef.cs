using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NetLoc;

namespace Synozo
{
	/// <summary>
	/// A reference to a verse, a verse segment ("5a"), a bridge ("3-4") or a list of verses
	/// ("1,3") in one chapter of a book, in a given versification. Written as "GEN 1:1".
	/// Two references are equal when book, chapter, verse text and versification are equal.
	/// </summary>
	public sealed class VerseRef : IComparable<VerseRef>, IComparable
	{
		/// <summary>The verse text of one verse: a number, maybe with a segment ("12", "5a").</summary>
		private static readonly Regex singleVerse = new Regex(@"^(\d+)(\p{L}*)$");
		/// <summary>The verse text of a reference: single verses, bridges and lists of them.</summary>
		private static readonly Regex verseText = new Regex(@"^\d+\p{L}*(-\d+\p{L}*)?(,\d+\p{L}*(-\d+\p{L}*)?)*$");
		/// <summary>A whole reference: "GEN 1:1", "1SA 2:3-4", "MAT 5:3a".</summary>
		private static readonly Regex reference = new Regex(@"^(\S{3})\s+(\d+):(\S+)$");

		private int bookNum;
		private int chapterNum;
		private int verseNum;
		/// <summary>The verse text when it is more than a plain number (segment, bridge, list), else null.</summary>
		private string verse;
		private ScrVers versification;

		#region Constructors
		/// <summary>An empty reference (book 0) in the English versification.</summary>
		public VerseRef()
		{
			versification = ScrVers.English;
		}

		/// <summary>A copy of another reference.</summary>
		public VerseRef(VerseRef from)
		{
			from.CopyTo(this);
		}

		/// <summary>A reference parsed from "GEN 1:1", in the English versification.</summary>
		public VerseRef(string text) : this(text, ScrVers.English)
		{
		}

		/// <summary>A reference parsed from "GEN 1:1" in the given versification.</summary>
		/// <exception cref="VerseRefException">the text is no reference</exception>
		public VerseRef(string text, ScrVers versification)
		{
			this.versification = versification;
			Parse(text);
		}

		/// <summary>A reference from book, chapter and verse numbers.</summary>
		public VerseRef(int bookNum, int chapterNum, int verseNum, ScrVers versification)
		{
			this.bookNum = bookNum;
			this.chapterNum = chapterNum;
			this.verseNum = verseNum;
			this.versification = versification;
		}

		/// <summary>A reference from book id, chapter and verse text ("3", "5a", "3-4").</summary>
		public VerseRef(string book, string chapter, string verse, ScrVers versification)
		{
			this.versification = versification;
			Book = book;
			Chapter = chapter;
			Verse = verse;
		}

		/// <summary>A reference from its BBBCCCVVV number, in the English versification.</summary>
		public VerseRef(int bbbcccvvv)
			: this(bbbcccvvv / 1000000, bbbcccvvv / 1000 % 1000, bbbcccvvv % 1000, ScrVers.English)
		{
		}
		#endregion

		#region Properties
		/// <summary>Three-letter book id ("" when the book number is no book).</summary>
		public string Book
		{
			get { return Canon.BookNumberToId(bookNum); }
			set { bookNum = Canon.BookIdToNumber(value); }
		}

		/// <summary>The book id as the user interface shows it.</summary>
		public string LocalizedBook
		{
			get { return Localizer.Str(Book); }
		}

		/// <summary>Chapter number as text; a text that is no number makes the chapter -1 (invalid).</summary>
		public string Chapter
		{
			get { return chapterNum.ToString(); }
			set
			{
				int num;
				chapterNum = int.TryParse(value, out num) ? num : -1;
			}
		}

		/// <summary>
		/// Verse text: "3", a segment "5a", a bridge "3-4" or a list "1,3". Setting it sets
		/// <see cref="VerseNum"/> to its first number (-1 when it starts with no number).
		/// </summary>
		public string Verse
		{
			get { return verse ?? verseNum.ToString(); }
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					verse = null;
					verseNum = 0;
					return;
				}
				int digits = 0;
				while (digits < value.Length && char.IsDigit(value[digits]))
					digits++;
				int num;
				if (digits == 0 || !int.TryParse(value.Substring(0, digits), out num))
				{
					verseNum = -1;
					verse = value;
					return;
				}
				verseNum = num;
				verse = (digits == value.Length && num.ToString() == value) ? null : value;
			}
		}

		/// <summary></summary>
		public int BookNum
		{
			get { return bookNum; }
			set { bookNum = value; }
		}

		/// <summary></summary>
		public int ChapterNum
		{
			get { return chapterNum; }
			set { chapterNum = value; }
		}

		/// <summary>First verse number of the verse text; setting it makes the verse that plain number.</summary>
		public int VerseNum
		{
			get { return verseNum; }
			set
			{
				verseNum = value;
				verse = null;
			}
		}

		/// <summary></summary>
		public ScrVers Versification
		{
			get { return versification; }
			set { versification = value; }
		}

		/// <summary>Book, chapter and (first) verse as one number: 1001001 for GEN 1:1.</summary>
		public int BBBCCCVVV
		{
			get { return GetBBBCCCVVV(bookNum, chapterNum, verseNum); }
		}

		/// <summary>Book and chapter as one number: 1001 for GEN 1.</summary>
		public int BBBCCC
		{
			get { return GetBBBCCCVVV(bookNum, chapterNum, 0) / 1000; }
		}

		/// <summary>BBBCCCVVV as nine digits followed by the segment, e.g. "001001005a".</summary>
		public string BBBCCCVVVS
		{
			get { return BBBCCCVVV.ToString("D9") + Segment(); }
		}

		/// <summary>The reference written as "GEN 1:1".</summary>
		public string Text
		{
			get { return ToString(); }
		}

		/// <summary>True when the verse text names more than one verse (a bridge or a list).</summary>
		public bool HasMultiple
		{
			get { return verse != null && (verse.IndexOf('-') >= 0 || verse.IndexOf(',') >= 0); }
		}

		/// <summary>Last chapter of the book in this reference's versification.</summary>
		public int LastChapter
		{
			get { return Limits.LastChapter(bookNum); }
		}

		/// <summary>Last verse of the chapter in this reference's versification.</summary>
		public int LastVerse
		{
			get { return Limits.LastVerse(bookNum, chapterNum); }
		}

		/// <summary>
		/// True when the book exists, the chapter and every verse named lie within the limits of
		/// the versification (verse 0, the chapter's heading, included) and the verse text is
		/// well formed with its bridges in order.
		/// </summary>
		public bool Valid
		{
			get
			{
				if (bookNum < 1 || bookNum > Canon.LastBook)
					return false;
				if (chapterNum < 1 || chapterNum > LastChapter)
					return false;
				if (verse != null && !verseText.IsMatch(verse))
					return false;
				int lastVerse = LastVerse;
				foreach (int[] range in VerseRanges(Verse))
				{
					if (range[0] < 0 || range[0] > range[1] || range[1] > lastVerse)
						return false;
				}
				return true;
			}
		}

		/// <summary>
		/// The versification whose limits apply: an unknown versification is checked against
		/// English, which is what a versification with no file of its own is read as.
		/// </summary>
		private ScrVers Limits
		{
			get { return versification == null || versification.IsUnknown ? ScrVers.English : versification; }
		}
		#endregion

		#region Methods
		/// <summary>Book, chapter and verse as one number: BBBCCCVVV.</summary>
		public static int GetBBBCCCVVV(int bookNum, int chapterNum, int verseNum)
		{
			return bookNum % 1000 * 1000000 + chapterNum % 1000 * 1000 + verseNum % 1000;
		}

		/// <summary>
		/// Sets book, chapter and verse from text such as "GEN 1:1", "1SA 2:3-4" or "MAT 5:3a";
		/// the versification stays.
		/// </summary>
		/// <exception cref="VerseRefException">the text is no reference</exception>
		public void Parse(string text)
		{
			Match m = text == null ? Match.Empty : reference.Match(text.Trim());
			if (!m.Success || Canon.BookIdToNumber(m.Groups[1].Value) == 0 || !verseText.IsMatch(m.Groups[3].Value))
			{
				throw new VerseRefException(string.Format(Localizer.Str("Invalid reference: {0}"), text))
					{ InvalidVerseRef = text };
			}
			Book = m.Groups[1].Value;
			Chapter = m.Groups[2].Value;
			Verse = m.Groups[3].Value;
		}

		/// <summary>True when the text can be parsed as a reference.</summary>
		public static bool IsParseable(string text)
		{
			try
			{
				new VerseRef().Parse(text);
				return true;
			}
			catch (VerseRefException)
			{
				return false;
			}
		}

		/// <summary>A copy of this reference.</summary>
		public VerseRef Clone()
		{
			return new VerseRef(this);
		}

		/// <summary>Copies book, chapter, verse and versification into another reference.</summary>
		public void CopyTo(VerseRef dest)
		{
			dest.bookNum = bookNum;
			dest.chapterNum = chapterNum;
			dest.verseNum = verseNum;
			dest.verse = verse;
			dest.versification = versification;
		}

		/// <summary>
		/// The segment letters of the (first) verse: "a" for "5a" and "5a-6", "" for "5".
		/// </summary>
		public string Segment()
		{
			if (verse == null)
				return "";
			string first = verse.Split('-', ',')[0];
			Match m = singleVerse.Match(first);
			return m.Success ? m.Groups[2].Value : "";
		}

		/// <summary>
		/// Each verse the reference names: every verse of a bridge and each verse of a list, in
		/// the order written. With keepSegments the ends of a bridge or list item keep their
		/// segment ("5a"); otherwise each verse is the plain verse number.
		/// </summary>
		public IEnumerable<VerseRef> AllVerses(bool keepSegments = false)
		{
			if (verse == null)
			{
				yield return Clone();
				yield break;
			}
			foreach (string part in verse.Split(','))
			{
				string[] ends = part.Split('-');
				Match first = singleVerse.Match(ends[0]);
				Match last = singleVerse.Match(ends[ends.Length - 1]);
				if (ends.Length > 2 || !first.Success || !last.Success)
				{
					// Not a verse this reference can name one by one: hand it on as written.
					VerseRef asWritten = Clone();
					asWritten.Verse = part;
					yield return asWritten;
					continue;
				}
				int start = int.Parse(first.Groups[1].Value);
				int end = int.Parse(last.Groups[1].Value);
				for (int v = start; v <= end || v == start; v++)
				{
					VerseRef one = Clone();
					one.VerseNum = v;
					if (keepSegments && v == start && first.Groups[2].Value != "")
						one.Verse = ends[0];
					else if (keepSegments && v == end && last.Groups[2].Value != "")
						one.Verse = ends[ends.Length - 1];
					yield return one;
				}
			}
		}

		/// <summary>
		/// True when this reference has a verse between start and end. Exact: this reference is a
		/// single verse (no bridge) with the same segment as start, between the two; otherwise any
		/// verse of a bridge or list counts.
		/// </summary>
		public bool InRange(VerseRef start, VerseRef end, bool exact)
		{
			if (exact)
			{
				return !HasMultiple && Segment() == start.Segment() &&
					BBBCCCVVV >= start.BBBCCCVVV && BBBCCCVVV <= end.BBBCCCVVV;
			}
			int first = start.AllVerses().First().BBBCCCVVV;
			int last = end.AllVerses().Last().BBBCCCVVV;
			return AllVerses().Any(v => v.BBBCCCVVV >= first && v.BBBCCCVVV <= last);
		}

		/// <summary>True when this reference shares a verse with any of the others (nulls are skipped).</summary>
		public bool OverlapsAny(params VerseRef[] others)
		{
			return others.Any(other => other != null && AreOverlappingVersesRanges(this, other));
		}

		/// <summary>True when two references in the same book and chapter share a verse.</summary>
		public static bool AreOverlappingVersesRanges(VerseRef verseRef1, VerseRef verseRef2)
		{
			return verseRef1.BookNum == verseRef2.BookNum && verseRef1.ChapterNum == verseRef2.ChapterNum &&
				AreOverlappingVersesRanges(verseRef1.Verse, verseRef2.Verse);
		}

		/// <summary>
		/// True when two verse texts of one chapter ("3-5", "4", "1,3", "5a") share a verse.
		/// Two different segments of one verse ("5a" and "5b") do not overlap.
		/// </summary>
		public static bool AreOverlappingVersesRanges(string verse1, string verse2)
		{
			foreach (string part1 in verse1.Split(','))
			{
				int[] range1 = VerseRange(part1);
				foreach (string part2 in verse2.Split(','))
				{
					int[] range2 = VerseRange(part2);
					if (range1[0] > range2[1] || range2[0] > range1[1])
						continue;
					bool single1 = range1[0] == range1[1];
					bool single2 = range2[0] == range2[1];
					if (single1 && single2)
					{
						string seg1 = singleVerse.Match(part1).Groups[2].Value;
						string seg2 = singleVerse.Match(part2).Groups[2].Value;
						if (seg1 != "" && seg2 != "" && seg1 != seg2)
							continue;
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>First and last verse numbers of each item of a verse text.</summary>
		private static IEnumerable<int[]> VerseRanges(string verseText)
		{
			return verseText.Split(',').Select(VerseRange);
		}

		/// <summary>First and last verse number of "3", "5a" or "3-4"; -1 for a part with no number.</summary>
		private static int[] VerseRange(string part)
		{
			string[] ends = part.Split('-');
			return new[] { LeadingNumber(ends[0]), LeadingNumber(ends[ends.Length - 1]) };
		}

		private static int LeadingNumber(string text)
		{
			Match m = Regex.Match(text.Trim(), @"^\d+");
			int num;
			return m.Success && int.TryParse(m.Value, out num) ? num : -1;
		}

		/// <summary>Maps this reference into another versification.</summary>
		public void ChangeVersification(ScrVers newVersification)
		{
			newVersification.ChangeVersification(this);
		}

		/// <summary>Maps this reference, each verse of a bridge or list on its own, into another versification.</summary>
		public void ChangeVersificationWithRanges(ScrVers newVersification)
		{
			newVersification.ChangeVersificationWithRanges(this);
		}

		/// <summary>
		/// Moves to the verse after this one (after the last verse of a bridge), into the next
		/// chapter or book at the end of one. False, unchanged, at the end of the last book.
		/// </summary>
		public bool NextVerse()
		{
			int last = AllVerses().Last().VerseNum;
			if (last < LastVerse)
			{
				VerseNum = last + 1;
				return true;
			}
			if (chapterNum < LastChapter)
			{
				chapterNum++;
				VerseNum = 1;
				return true;
			}
			if (bookNum < Canon.LastBook)
			{
				bookNum++;
				chapterNum = 1;
				VerseNum = 1;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Moves to verse 1 of the next chapter, or of the first chapter of the next book in the
		/// set. False, unchanged, when there is none.
		/// </summary>
		public bool NextChapter(BookSet present)
		{
			if (present.IsSelected(bookNum) && chapterNum < LastChapter)
			{
				chapterNum++;
				VerseNum = 1;
				return true;
			}
			return NextBook(present);
		}

		/// <summary>
		/// Moves to verse 1 of the previous chapter, or of the last chapter of the previous book
		/// in the set. False, unchanged, when there is none.
		/// </summary>
		public bool PreviousChapter(BookSet present)
		{
			if (present.IsSelected(bookNum) && chapterNum > 1)
			{
				chapterNum--;
				VerseNum = 1;
				return true;
			}
			if (!PreviousBook(present))
				return false;
			chapterNum = LastChapter;
			return true;
		}

		/// <summary>Moves to 1:1 of the next book in the set. False, unchanged, when there is none.</summary>
		public bool NextBook(BookSet present)
		{
			foreach (int num in present.SelectedBookNumbers)
			{
				if (num > bookNum)
				{
					SetBookStart(num);
					return true;
				}
			}
			return false;
		}

		/// <summary>Moves to 1:1 of the previous book in the set. False, unchanged, when there is none.</summary>
		public bool PreviousBook(BookSet present)
		{
			int previous = present.SelectedBookNumbers.LastOrDefault(num => num < bookNum);
			if (previous == 0)
				return false;
			SetBookStart(previous);
			return true;
		}

		private void SetBookStart(int num)
		{
			bookNum = num;
			chapterNum = 1;
			VerseNum = 1;
		}

		/// <summary>The reference as the user interface shows it: localized book, "1:1".</summary>
		public string ToLocalizedString()
		{
			return LocalizedBook + " " + Chapter + ":" + Verse;
		}

		/// <summary>"GEN 1:1" (the form .vrs files and stored references use).</summary>
		public override string ToString()
		{
			return Book + " " + Chapter + ":" + Verse;
		}
		#endregion

		#region Equality and order
		/// <summary>Equal book, chapter, verse text and versification.</summary>
		public override bool Equals(object obj)
		{
			VerseRef other = obj as VerseRef;
			return other != null && other.bookNum == bookNum && other.chapterNum == chapterNum &&
				other.verseNum == verseNum && other.verse == verse && other.versification == versification;
		}

		/// <summary></summary>
		public override int GetHashCode()
		{
			int hash = BBBCCCVVV;
			if (verse != null)
				hash ^= verse.GetHashCode();
			return hash ^ (versification == null ? 0 : versification.GetHashCode() * 31);
		}

		/// <summary>Orders by book, chapter, first verse, then verse text ("5" before "5-6" before "5a").</summary>
		public int CompareTo(VerseRef other)
		{
			if (other == null)
				return 1;
			int result = bookNum.CompareTo(other.bookNum);
			if (result == 0)
				result = chapterNum.CompareTo(other.chapterNum);
			if (result == 0)
				result = verseNum.CompareTo(other.verseNum);
			if (result == 0)
				result = string.CompareOrdinal(Verse, other.Verse);
			return result;
		}

		int IComparable.CompareTo(object obj)
		{
			return CompareTo(obj as VerseRef);
		}

		private static int Compare(VerseRef a, VerseRef b)
		{
			if (a == null)
				return b == null ? 0 : -1;
			return a.CompareTo(b);
		}

		/// <summary></summary>
		public static bool operator <(VerseRef a, VerseRef b)
		{
			return Compare(a, b) < 0;
		}

		/// <summary></summary>
		public static bool operator >(VerseRef a, VerseRef b)
		{
			return Compare(a, b) > 0;
		}

		/// <summary></summary>
		public static bool operator <=(VerseRef a, VerseRef b)
		{
			return Compare(a, b) <= 0;
		}

		/// <summary></summary>
		public static bool operator >=(VerseRef a, VerseRef b)
		{
			return Compare(a, b) >= 0;
		}
		#endregion
	}
}
