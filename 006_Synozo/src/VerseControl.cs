using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;

namespace Synozo
{
	/// <summary>
	/// A reference box: a list of the books present (the project's BooksPresentForVerseControl) and
	/// a box for "chapter:verse". Picking a book goes to its chapter 1, verse 1; a reference typed
	/// in the box ("3:16", or "JHN 3:16") is taken on Enter or on leaving the box. Either raises
	/// VerseRefChanged; setting VerseRef from code does not.
	/// </summary>
	public class VerseControl : UserControl
	{
		private readonly ComboBox uiBook;
		private readonly TextBox uiChapterVerse;
		private VerseRef verseRef = new VerseRef(1, 1, 1, ScrVers.English);
		private BookSet booksPresentSet = BookSet.AllBooks;
		private bool settingValue;

		public VerseControl()
		{
			uiBook = new ComboBox { Name = "uiBook", DropDownStyle = ComboBoxStyle.DropDownList, Width = 60, Location = new Point(0, 0) };
			uiChapterVerse = new TextBox { Name = "uiChapterVerse", Width = 60, Location = new Point(62, 0) };
			uiBook.SelectedIndexChanged += uiBook_SelectedIndexChanged;
			uiChapterVerse.KeyDown += uiChapterVerse_KeyDown;
			uiChapterVerse.Leave += (s, e) => TakeTypedReference();
			Controls.Add(uiBook);
			Controls.Add(uiChapterVerse);
			Size = new Size(124, uiBook.Height);
			FillBooks();
			ShowReference();
			Localizer.Ctrl(this);
		}

		/// <summary>Raised when the user picks a book or enters a reference.</summary>
		public event EventHandler VerseRefChanged;

		/// <summary>The reference shown. Setting it shows a copy.</summary>
		public VerseRef VerseRef
		{
			get { return verseRef.Clone(); }
			set
			{
				if (value == null)
					return;
				verseRef = value.Clone();
				ShowReference();
			}
		}

		/// <summary>The books offered.</summary>
		public BookSet BooksPresentSet
		{
			get { return booksPresentSet; }
			set
			{
				booksPresentSet = value ?? BookSet.AllBooks;
				FillBooks();
				ShowReference();
			}
		}

		private void FillBooks()
		{
			settingValue = true;
			uiBook.Items.Clear();
			uiBook.Items.AddRange(booksPresentSet.SelectedBookNumbers.Select(n => (object)Canon.BookNumberToId(n)).ToArray());
			settingValue = false;
		}

		private void ShowReference()
		{
			settingValue = true;
			uiBook.SelectedItem = verseRef.Book;
			uiChapterVerse.Text = verseRef.Chapter + ":" + verseRef.Verse;
			settingValue = false;
		}

		private void uiBook_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (settingValue || uiBook.SelectedItem == null || (string)uiBook.SelectedItem == verseRef.Book)
				return;
			verseRef = new VerseRef((string)uiBook.SelectedItem, "1", "1", verseRef.Versification);
			ShowReference();
			OnVerseRefChanged();
		}

		private void uiChapterVerse_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode != Keys.Enter)
				return;
			e.SuppressKeyPress = true;
			TakeTypedReference();
		}

		/// <summary>
		/// Takes "chapter:verse" (in the book shown) or a whole reference from the box. Text that
		/// is no valid reference puts the current one back.
		/// </summary>
		private void TakeTypedReference()
		{
			string text = uiChapterVerse.Text.Trim();
			VerseRef typed = new VerseRef(verseRef);
			if (!text.Contains(" "))
				text = verseRef.Book + " " + (text.Contains(":") ? text : text + ":1");
			try
			{
				typed.Parse(text);
			}
			catch (VerseRefException)
			{
				ShowReference();
				return;
			}
			if (!typed.Valid || typed.Equals(verseRef))
			{
				ShowReference();
				return;
			}
			verseRef = typed;
			ShowReference();
			OnVerseRefChanged();
		}

		private void OnVerseRefChanged()
		{
			if (VerseRefChanged != null)
				VerseRefChanged(this, EventArgs.Empty);
		}
	}
}
