using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;
using Ionic.Zip;
using Utilities;
using System.Collections;

namespace Synozo
{
	/// <summary>
	/// Store the book names for this ScrText project.
	/// </summary>
	public sealed class BookNames : PersistedProjectFile, IBookNames
	{
		#region Member data
		/// <summary>
		/// Constructor is private; instances are obtained through Get, which goes through FromCache
		/// keyed on the project name and this file name.
		/// </summary>
		public const string FileName = "BookNames.xml";

		private BookNamesData bookNamesData;

		#endregion

		#region construction and Initialization

		private BookNames(string scrTextName, string relFilePath)
			: base(scrTextName, relFilePath)
		{
			// Loads bookNamesData before any member can use it. Every lookup below reads
			// bookNamesData without a null check.
			Reload();
		}

		public static BookNames Get(string scrTextName)
		{
			return FromCache(scrTextName, FileName, relPath => new BookNames(scrTextName, relPath));
		}

		#endregion  // construction and Initialization

		#region IBookNames

		/// <summary>
		/// The number of books whose data is currently stored.
		/// </summary>
		public int Count
		{
			// Counts only stored entries. Reading a name through the indexer adds an entry, so
			// Count can grow after plain reads.
			get { return bookNamesData.BookInfo.Count; }
		}

		/// <summary>
		/// Subscript into this object. As with the other indexing methods, implicitly adds books.
		/// </summary>
		public BookNameInfo this[int bookNum]
		{
			// Reading an unknown book number creates and stores an entry with empty names. It
			// never returns null.
			get { return EnsureNameDataExists(bookNum); }
			set
			{
				// The write lock is taken before the dictionary changes.
				ObtainWriteLock();
				// The key is bookNum, but BookInfoList rebuilds keys from value.BookCode on
				// reload. A value whose code is for a different book moves to that book after a
				// save and reload.
				bookNamesData.BookInfo[bookNum] = value;
			}
		}

		public bool HasComplexCapitalization
		{
			get
			{
				// Long names are not checked. For example, an abbreviation "deGen" counts as
				// complex and "Gen" does not.
				return bookNamesData.BookInfo.Values.Any(b =>
					TextHasComplexCapitalization(b.Abbreviation) ||
					TextHasComplexCapitalization(b.ShortName));
			}
		}

		public string GetName(int bookNum, ScriptureReferenceSettings.BookNameSource bookNameSource)
		{
			switch (bookNameSource)
			{
				case ScriptureReferenceSettings.BookNameSource.Abbreviation:
					return GetAbbreviation(bookNum);
				case ScriptureReferenceSettings.BookNameSource.ShortName:
					return GetShortName(bookNum);
				case ScriptureReferenceSettings.BookNameSource.LongName:
					return GetLongName(bookNum);
				default:
					// An unknown source throws here. GetBookNumFromName returns -1 for the same
					// case instead.
					throw new InvalidOperationException("Unhandled BookNameSource: " + bookNameSource);
			}
		}

		public string GetAbbreviation(int bookNum)
		{
			var bnd = this[bookNum];
			return bnd == null ? "" : bnd.Abbreviation;
		}

		public string GetShortName(int bookNum)
		{
			BookNameInfo bnd = this[bookNum];
			// Whitespace is trimmed only for short names. Abbreviation and long name come back
			// exactly as stored.
			return (((bnd == null) || (bnd.ShortName == null)) ? "" : bnd.ShortName).Trim();
		}

		public string GetLongName(int bookNum)
		{
			BookNameInfo bnd = this[bookNum];
			return (bnd == null) ? "" : bnd.LongName;
		}

		/// <summary>
		/// Get the book number from a book name.
		/// </summary>
		/// <param name="name">The name to look up.</param>
		/// <param name="ignoreCase">True to ignore case match.</param>
		/// <param name="bookNameSource">Setting for how to search for matching books (Short name, Abbreviation, etc)</param>
		/// <returns>The book number corresponding to the name, -1 if no match.</returns>
		public int GetBookNumFromName(string name, bool ignoreCase, ScriptureReferenceSettings.BookNameSource bookNameSource)
		{
			switch (bookNameSource)
			{
				case ScriptureReferenceSettings.BookNameSource.Abbreviation:
					return GetBookNumFromAbbreviation(name, ignoreCase);
				case ScriptureReferenceSettings.BookNameSource.ShortName:
					return GetBookNumFromShortName(name, ignoreCase);
				case ScriptureReferenceSettings.BookNameSource.LongName:
					return GetBookNumFromLongName(name, ignoreCase);
				default:
					// nothing correct, return -1 to signify error
					return -1;
			}
		}

		public int GetBookNumFromAbbreviation(string abbreviation, bool ignoreCase)
		{
			foreach (BookNameInfo bnd in bookNamesData.BookInfo.Values)
			{
				// Returns the first match in dictionary enumeration order. If two books share an
				// abbreviation, which one wins is not defined here.
				if ((bnd.Abbreviation != null) && bnd.Abbreviation.Equals(abbreviation, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
				{
					return Canon.BookIdToNumber(bnd.BookCode);
				}
			}
			return -1;
		}

		public int GetBookNumFromShortName(string bookName, bool ignoreCase)
		{
			foreach (BookNameInfo bnd in bookNamesData.BookInfo.Values)
			{
				if ((bnd.ShortName != null) && (bnd.ShortName.Equals(bookName, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal)))
				{
					return Canon.BookIdToNumber(bnd.BookCode);
				}
			}

			// otherwise fall back to the standard book names
			var bookNum = Canon.BookNameToNumber(bookName);
			// Canon.BookNameToNumber is treated as a miss for any result of 0 or below, and that
			// is reported as -1.
			return (bookNum > 0) ? bookNum : -1;
		}

		/// <summary>
		/// Get the book number from a book name.
		/// </summary>
		/// <param name="name">The Long Book Name.</param>
		/// <param name="ignoreCase">True to ignore case match.</param>
		/// <returns>The book number corresponding to the name, -1 if no match.</returns>
		public int GetBookNumFromLongName(string name, bool ignoreCase)
		{
			foreach (BookNameInfo bnd in bookNamesData.BookInfo.Values)
			{
				if ((bnd.LongName != null) && bnd.LongName.Equals(name, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
					return Canon.BookIdToNumber(bnd.BookCode);
			}
			return -1;
		}

		/// <summary>
		/// Set the abbreviated name for the requested book number
		/// </summary>
		public void SetAbbreviation(int bookNum, string abbreviation)
		{
			// The lock comes before EnsureNameDataExists because that call may add an entry.
			ObtainWriteLock();
			BookNameInfo bk = EnsureNameDataExists(bookNum);
			bk.Abbreviation = abbreviation;
		}

		/// <summary>
		/// Set the short name for the requested book number
		/// </summary>
		public void SetShortName(int bookNum, string name)
		{
			ObtainWriteLock();
			BookNameInfo bk = EnsureNameDataExists(bookNum);
			bk.ShortName = name;
		}

		/// <summary>
		/// Set the long name for the requested book number
		/// </summary>
		public void SetLongName(int bookNum, string name)
		{
			ObtainWriteLock();
			BookNameInfo bk = EnsureNameDataExists(bookNum);
			bk.LongName = name;
		}

		public IEnumerable<int> BookNumsWithNames(ScriptureReferenceSettings.BookNameSource source)
		{
			switch (source)
			{
				case ScriptureReferenceSettings.BookNameSource.Abbreviation:
					foreach (BookNameInfo info in bookNamesData.BookInfo.Values)
					{
						if (!string.IsNullOrEmpty(info.Abbreviation))
							yield return Canon.BookIdToNumber(info.BookCode);
					}
					break;

				case ScriptureReferenceSettings.BookNameSource.ShortName:
					// Every book has a short name, either explicit or the standard one
					for (int i = 1; i <= Canon.LastBook; i++)
					{
						yield return i;
					}
					break;

				case ScriptureReferenceSettings.BookNameSource.LongName:
					// Long names are explicit only
					foreach (BookNameInfo info in bookNamesData.BookInfo.Values)
					{
						// Only non-empty long names count. Whitespace-only names pass this test,
						// unlike LongNameSet.
						if (!string.IsNullOrEmpty(info.LongName))
							yield return Canon.BookIdToNumber(info.BookCode);
					}
					break;
			}
		}

		#endregion  // IBookNames

		public static bool AnyPresent(ScrText scrText)
		{
			// Each helper calls Get separately, but all three read the same project file.
			return AbbreviationsPresent(scrText) || LongNamesPresent(scrText) || ShortNamesPresent(scrText);
		}

		public IEnumerable<BookNameInfo> GetBookNames()
		{
			return bookNamesData.BookInfo.Values;
		}

		#region Private functions

		/// <summary>
		/// Do any book names in this scrText have an abbreviation
		/// </summary>
		private static bool AbbreviationsPresent(ScrText scrText)
		{
			BookNames bk = Get(scrText.Name);
			return bk.bookNamesData.BookInfo.Values.Any(info => info.AbbreviationSet);
		}

		/// <summary>
		/// Do any book names in this scrText have short names
		/// </summary>
		private static bool ShortNamesPresent(ScrText scrText)
		{
			BookNames bk = Get(scrText.Name);
			return bk.bookNamesData.BookInfo.Values.Any(info => info.ShortNameSet);
		}

		/// <summary>
		/// Do any book names in this scrText have long names
		/// </summary>
		private static bool LongNamesPresent(ScrText scrText)
		{
			BookNames bk = Get(scrText.Name);
			return bk.bookNamesData.BookInfo.Values.Any(info => info.LongNameSet);
		}

		/// <summary>
		/// Make sure a BookNamesData object exists for the book num.
		/// </summary>
		private BookNameInfo EnsureNameDataExists(int bookNum)
		{
			BookNameInfo bni;
			if (!bookNamesData.BookInfo.TryGetValue(bookNum, out bni))
			{
				// The new entry has "" for every name. Its short name "" is empty, so ShortNameSet
				// is false for it.
				bookNamesData.BookInfo[bookNum] = bni = new BookNameInfo(Canon.BookNumberToId(bookNum), "", "", "");
			}
			return bni;
		}

		/// <summary>
		/// Check to see if the given text has complex capitalization, in which a lowercase character
		/// is directly followed by an uppercase one. Texts shorter than two characters are ignored.
		/// </summary>
		/// <param name="text">The text to check.</param>
		/// <returns><c>true</c> if the text has complex capitalization</returns>
		private bool TextHasComplexCapitalization(string text)
		{
			// Needs at least two characters to hold a lower-upper pair.
			if (String.IsNullOrEmpty(text) || text.Length < 2)
				return false;

			for (int i = 0; i < text.Length - 1; ++i)
			{
				if (char.IsLower(text[i]) && char.IsUpper(text[i + 1]))
				{
					return true;
				}
			}
			return false;
		}

		#region Persistence

		[XmlRoot("BookNames")]
		public sealed class BookNamesData
		{
			public BookNamesData()
			{ }

			/// <summary>
			/// Array of BookNameInfo objects. </summary>
			/// <remarks>This is used during serialization</remarks>
			[XmlElement("book")]
			public BookNameInfo[] BookInfoList
			{
				get
				{
					// Returns a new array on each get. Changing it does not change BookInfo.
					return BookInfo.Values.ToArray();
				}
				set
				{
					// Used when deserializing. Two book elements with the same code make
					// ToDictionary throw.
					BookInfo = value.ToDictionary(b => Canon.BookIdToNumber(b.BookCode));
				}
			}

			/// <summary>
			/// This is the in-memory store for book data.
			/// </summary>
			/// <remarks>This is populated when BookInfoList is set during deserialization.</remarks>
			[XmlIgnore]
			internal Dictionary<int, BookNameInfo> BookInfo = new Dictionary<int, BookNameInfo>();
		}

		/// <summary>
		/// Re-read the last-read data from disk.
		/// </summary>
		protected override void ReadFromDisk()
		{
			// If ReadXmlFile returns null, an empty set is used, so a project with no file starts
			// with zero books.
			bookNamesData = PersistedFile.ReadXmlFile<BookNamesData>(fileFullPath) ?? new BookNamesData();
		}

		/// <summary>
		/// Write the current book names to disk.
		/// </summary>
		protected override void WriteToDisk()
		{
			Memento.SetXml(bookNamesData, fileFullPath);
		}

		#endregion  // Persistence

		#endregion  // Private functions
	}
	/// <summary>
	/// A single book's worth of name data
	/// </summary>
	public sealed class BookNameInfo
	{
		#region Construction, etc

		/// <summary>
		/// Needed by XML Serializer
		/// </summary>
		public BookNameInfo()
		{
		}

		public BookNameInfo(string code, string abbr, string shortName, string longName)
		{
			BookCode = code;
			Abbreviation = abbr;
			ShortName = shortName;
			LongName = longName;
		}

		#endregion  // Construction, etc

		#region Persisted Properties

		[XmlAttribute("code")]
		public string BookCode { get; set; }

		[XmlAttribute("abbr")]
		public string Abbreviation { get; set; }

		[XmlAttribute("short")]
		public string ShortName { get; set; }

		[XmlAttribute("long")]
		public string LongName { get; set; }

		#endregion  // Persisted Properties

		#region Other helper properties

		/// <summary>
		/// Has this book had any name set
		/// </summary>
		[XmlIgnore]
		public bool AnyNameSet { get { return AbbreviationSet || ShortNameSet || LongNameSet; } }

		/// <summary>
		/// Has this book had any abbreviation set
		/// </summary>
		[XmlIgnore]
		public bool AbbreviationSet { get { return Abbreviation != null && Abbreviation.Trim().Length > 0; } }

		/// <summary>
		/// Has this book had any short name set
		/// </summary>
		[XmlIgnore]
		public bool ShortNameSet { get { return ShortName != null && ShortName.Trim().Length > 0 && Canon.BookIdToName(BookCode) != ShortName.Trim(); } }

		/// <summary>
		/// Has this book had any long name set
		/// </summary>
		[XmlIgnore]
		public bool LongNameSet { get { return LongName != null && LongName.Trim().Length > 0; } }

		#endregion  // Other helper properties
	}
}
