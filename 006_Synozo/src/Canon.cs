using System;
using System.Collections.Generic;

namespace Synozo
{
	/// <summary>
	/// The books of the canon: book numbers (1-based), the standard three-letter book ids and
	/// the English book names. The order is the usual order of USFM book ids: the Old Testament,
	/// the New Testament, the deuterocanon, then the extra books and the non-Scripture "books".
	/// </summary>
	public static class Canon
	{
		private static readonly string[] bookIds =
		{
			"GEN", "EXO", "LEV", "NUM", "DEU", "JOS", "JDG", "RUT", "1SA", "2SA",
			"1KI", "2KI", "1CH", "2CH", "EZR", "NEH", "EST", "JOB", "PSA", "PRO",
			"ECC", "SNG", "ISA", "JER", "LAM", "EZK", "DAN", "HOS", "JOL", "AMO",
			"OBA", "JON", "MIC", "NAM", "HAB", "ZEP", "HAG", "ZEC", "MAL",
			"MAT", "MRK", "LUK", "JHN", "ACT", "ROM", "1CO", "2CO", "GAL", "EPH",
			"PHP", "COL", "1TH", "2TH", "1TI", "2TI", "TIT", "PHM", "HEB", "JAS",
			"1PE", "2PE", "1JN", "2JN", "3JN", "JUD", "REV",
			"TOB", "JDT", "ESG", "WIS", "SIR", "BAR", "LJE", "S3Y", "SUS", "BEL",
			"1MA", "2MA", "3MA", "4MA", "1ES", "2ES", "MAN", "PS2", "ODA", "PSS",
			"JSA", "JDB", "TBS", "SST", "DNT", "BLT",
			"XXA", "XXB", "XXC", "XXD", "XXE", "XXF", "XXG",
			"FRT", "BAK", "OTH", "3ES", "EZA", "5EZ", "6EZ", "INT", "CNC", "GLO",
			"TDX", "NDX", "DAG", "PS3", "2BA", "LBA", "JUB", "ENO", "1MQ", "2MQ",
			"3MQ", "REP", "4BA", "LAO"
		};

		private static readonly string[] bookNames =
		{
			"Genesis", "Exodus", "Leviticus", "Numbers", "Deuteronomy", "Joshua", "Judges", "Ruth",
			"1 Samuel", "2 Samuel", "1 Kings", "2 Kings", "1 Chronicles", "2 Chronicles", "Ezra",
			"Nehemiah", "Esther", "Job", "Psalms", "Proverbs", "Ecclesiastes", "Song of Songs",
			"Isaiah", "Jeremiah", "Lamentations", "Ezekiel", "Daniel", "Hosea", "Joel", "Amos",
			"Obadiah", "Jonah", "Micah", "Nahum", "Habakkuk", "Zephaniah", "Haggai", "Zechariah",
			"Malachi",
			"Matthew", "Mark", "Luke", "John", "Acts", "Romans", "1 Corinthians", "2 Corinthians",
			"Galatians", "Ephesians", "Philippians", "Colossians", "1 Thessalonians",
			"2 Thessalonians", "1 Timothy", "2 Timothy", "Titus", "Philemon", "Hebrews", "James",
			"1 Peter", "2 Peter", "1 John", "2 John", "3 John", "Jude", "Revelation",
			"Tobit", "Judith", "Esther (Greek)", "Wisdom of Solomon", "Sirach", "Baruch",
			"Letter of Jeremiah", "Song of the 3 Young Men", "Susanna", "Bel and the Dragon",
			"1 Maccabees", "2 Maccabees", "3 Maccabees", "4 Maccabees", "1 Esdras (Greek)",
			"2 Esdras (Latin)", "Prayer of Manasseh", "Psalm 151", "Odes", "Psalms of Solomon",
			"Joshua A", "Judges B", "Tobit S", "Susanna (Theodotion)", "Daniel (Theodotion)",
			"Bel (Theodotion)",
			"Extra A", "Extra B", "Extra C", "Extra D", "Extra E", "Extra F", "Extra G",
			"Front Matter", "Back Matter", "Other Matter", "3 Ezra", "Apocalypse of Ezra",
			"5 Ezra", "6 Ezra", "Introduction", "Concordance", "Glossary", "Topical Index",
			"Names Index", "Daniel Greek", "Psalms 152-155", "2 Baruch (Apocalypse)",
			"Letter of Baruch", "Jubilees", "Enoch", "1 Meqabyan", "2 Meqabyan", "3 Meqabyan",
			"Reproof", "4 Baruch", "Letter to the Laodiceans"
		};

		/// <summary>Book numbers of the "books" that hold no Scripture text of chapters and verses.</summary>
		private static readonly HashSet<string> nonCanonicalIds = new HashSet<string>
		{
			"XXA", "XXB", "XXC", "XXD", "XXE", "XXF", "XXG", "FRT", "BAK", "OTH", "INT", "CNC", "GLO", "TDX", "NDX"
		};

		private static readonly Dictionary<string, int> bookIdToNumber = new Dictionary<string, int>();

		static Canon()
		{
			for (int i = 0; i < bookIds.Length; i++)
				bookIdToNumber[bookIds[i]] = i + 1;
		}

		/// <summary>Number of the last book.</summary>
		public static int LastBook
		{
			get { return bookIds.Length; }
		}

		/// <summary>All book ids, in book number order.</summary>
		public static string[] AllBookIds
		{
			get { return (string[])bookIds.Clone(); }
		}

		/// <summary>Book number of a three-letter book id (any case), 0 if there is no such book.</summary>
		public static int BookIdToNumber(string id)
		{
			int num;
			if (id == null || !bookIdToNumber.TryGetValue(id.ToUpperInvariant(), out num))
				return 0;
			return num;
		}

		/// <summary>Three-letter book id of a book number, "" if there is no such book.</summary>
		public static string BookNumberToId(int number)
		{
			if (number < 1 || number > bookIds.Length)
				return "";
			return bookIds[number - 1];
		}

		/// <summary>English name of a book number, "" if there is no such book.</summary>
		public static string BookNumberToName(int number)
		{
			if (number < 1 || number > bookNames.Length)
				return "";
			return bookNames[number - 1];
		}

		/// <summary>English name of a book id, "" if there is no such book.</summary>
		public static string BookIdToName(string id)
		{
			return BookNumberToName(BookIdToNumber(id));
		}

		/// <summary>Book number of an English book name (case ignored), 0 if there is none.</summary>
		public static int BookNameToNumber(string name)
		{
			if (name == null)
				return 0;
			string trimmed = name.Trim();
			for (int i = 0; i < bookNames.Length; i++)
			{
				if (string.Equals(bookNames[i], trimmed, StringComparison.OrdinalIgnoreCase))
					return i + 1;
			}
			return 0;
		}

		/// <summary>
		/// True for a book that holds Scripture (Old and New Testament, deuterocanon and the other
		/// books of chapters and verses); false for extra, front, back and index matter and for
		/// numbers that are no book.
		/// </summary>
		public static bool IsCanonical(int bookNum)
		{
			string id = BookNumberToId(bookNum);
			return id != "" && !nonCanonicalIds.Contains(id);
		}

		/// <summary>True for a book of the Old Testament (GEN to MAL).</summary>
		public static bool IsBookOT(string id)
		{
			int num = BookIdToNumber(id);
			return num >= 1 && num <= 39;
		}

		/// <summary>True for a book of the New Testament (MAT to REV).</summary>
		public static bool IsBookNT(string id)
		{
			int num = BookIdToNumber(id);
			return num >= 40 && num <= 66;
		}

		/// <summary>The set of all books that hold Scripture (see <see cref="IsCanonical"/>).</summary>
		public static BookSet ScriptureBooks()
		{
			BookSet books = new BookSet();
			for (int i = 1; i <= LastBook; i++)
			{
				if (IsCanonical(i))
					books.Add(i);
			}
			return books;
		}
	}
}
