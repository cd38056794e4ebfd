using System.Collections.Generic;

namespace Synozo
{
    /// <summary>
    /// Data for book name lookups
    /// </summary>
    public interface IBookNames
	{	
		/// <summary>
		/// Returns number of books
		/// </summary>
		int Count
		{ get; }

		/// <summary>
		/// Gets or sets abbreviation, short and long name for a book by book number.
		/// </summary>
		BookNameInfo this[int bookNum]
		{ get; set; }

		/// <summary>
		/// Sets Abbreviation
		/// </summary>
		/// <param name="bookNum"></param>
		/// <param name="abbreviation"></param>
		void SetAbbreviation(int bookNum, string abbreviation);

		/// <summary>
		/// Sets Short Name
		/// </summary>
		/// <param name="bookNum"></param>
		/// <param name="name"></param>
		void SetShortName(int bookNum, string name);

		/// <summary>
		/// Sets long name
		/// </summary>
		/// <param name="bookNum"></param>
		/// <param name="name"></param>
		void SetLongName(int bookNum, string name);
	    /// <summary>
	    /// Enumerates all BookNameInfo entries, the same data the indexer exposes one book at a
	    /// time.
	    /// </summary>
	    IEnumerable<BookNameInfo> GetBookNames();
	}
}
