using System.Collections.Generic;
using System.Text;

namespace Synozo
{
	/// <summary>
	/// A set of books, kept as a string of one character a book in book number order: '1' for a
	/// selected book, '0' for one that is not (e.g. "0101" selects EXO and NUM).
	/// </summary>
	public sealed class BookSet
	{
		private char[] books;

		/// <summary>An empty set.</summary>
		public BookSet() : this(false)
		{
		}

		/// <summary>A set of all books (selectAll true) or of none.</summary>
		public BookSet(bool selectAll)
		{
			books = new string(selectAll ? '1' : '0', Canon.LastBook).ToCharArray();
		}

		/// <summary>A copy of another set.</summary>
		public BookSet(BookSet other)
		{
			books = (char[])other.books.Clone();
		}

		/// <summary>A set from its "0101..." string; books past the string's end are not selected.</summary>
		public BookSet(string books) : this(false)
		{
			for (int i = 0; i < books.Length && i < this.books.Length; i++)
				this.books[i] = books[i] == '1' ? '1' : '0';
		}

		/// <summary>A new set of all books.</summary>
		public static BookSet AllBooks
		{
			get { return new BookSet(true); }
		}

		/// <summary>The set as a string of '0' and '1', one character a book.</summary>
		public string Books
		{
			get { return new string(books); }
		}

		/// <summary>The numbers of the selected books, in order.</summary>
		public IEnumerable<int> SelectedBookNumbers
		{
			get
			{
				for (int i = 0; i < books.Length; i++)
				{
					if (books[i] == '1')
						yield return i + 1;
				}
			}
		}

		/// <summary>Selects a book by number; numbers that are no book are ignored.</summary>
		public void Add(int bookNum)
		{
			if (bookNum >= 1 && bookNum <= books.Length)
				books[bookNum - 1] = '1';
		}

		/// <summary>Selects a book by its three-letter id.</summary>
		public void Add(string bookId)
		{
			Add(Canon.BookIdToNumber(bookId));
		}

		/// <summary>Removes a book from the set.</summary>
		public void Remove(int bookNum)
		{
			if (bookNum >= 1 && bookNum <= books.Length)
				books[bookNum - 1] = '0';
		}

		/// <summary>True when the book is in the set.</summary>
		public bool IsSelected(int bookNum)
		{
			return bookNum >= 1 && bookNum <= books.Length && books[bookNum - 1] == '1';
		}

		/// <summary>
		/// A short readable list of the selected books, runs of three or more books joined with a
		/// dash, e.g. "GEN-DEU, RUT, MAT".
		/// </summary>
		public string Summary()
		{
			StringBuilder sb = new StringBuilder();
			int i = 0;
			while (i < books.Length)
			{
				if (books[i] != '1')
				{
					i++;
					continue;
				}
				int end = i;
				while (end + 1 < books.Length && books[end + 1] == '1')
					end++;
				if (sb.Length > 0)
					sb.Append(", ");
				sb.Append(Canon.BookNumberToId(i + 1));
				if (end - i >= 2)
					sb.Append("-" + Canon.BookNumberToId(end + 1));
				else if (end > i)
					sb.Append(", " + Canon.BookNumberToId(end + 1));
				i = end + 1;
			}
			return sb.ToString();
		}
	}
}
