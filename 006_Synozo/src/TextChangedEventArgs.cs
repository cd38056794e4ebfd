using System;
using System.Collections.Generic;
using System.Linq;

namespace Synozo
{
	/// <summary>
	/// Stores information about change of text
	/// </summary>
	public class TextChangedEventArgs : EventArgs
	{
		public readonly string ScrTextName;
		public readonly string Book;
		public readonly string Chapter;
		public readonly ITextLock TextLock;

		/// <summary>
		/// Create a TextChangedEventArgs instance
		/// </summary>
		/// <param name="scrTextName">Name of ScrText that was changed</param>
		/// <param name="book">1ID of book that was recently saved</param>
		/// <param name="chapter">Number of chapter that was recently saved</param>
		/// <param name="textLock">ITextLock object in lock for this change</param>
		public TextChangedEventArgs(string scrTextName, string book, string chapter, ITextLock textLock)
		{
			ScrTextName = scrTextName;
			Book = book;
			Chapter = chapter;
			TextLock = textLock;
		}

		/// <summary>
		/// Returns true if the range specified is matched by the book saved in the
		/// TextChangedEventArgs object
		/// </summary>
		/// <param name="firstRef">First VerseRef in range or null for none</param>
		/// <param name="lastRef">Last VerseRef in range or null for none</param>
		/// <returns></returns>
		public bool Matches(VerseRef firstRef, VerseRef lastRef)
		{
			// Only book and chapter numbers are compared. Verse 1 and English versification just
			// make a valid reference, e.g. "GEN", "3" becomes book 1, chapter 3.
			VerseRef argVref = new VerseRef(Book, Chapter, "1", ScrVers.English);
			// A null bound leaves that side open, so with both null every change matches.
			if (firstRef != null)
			{
				// For example, a change to GEN 3 is rejected when firstRef is GEN 5 and accepted
				// when firstRef is GEN 2.
				if (argVref.BookNum < firstRef.BookNum)
					return false;
				if (argVref.BookNum == firstRef.BookNum && argVref.ChapterNum < firstRef.ChapterNum)
					return false;
			}
			if (lastRef != null)
			{
				if (argVref.BookNum > lastRef.BookNum)
					return false;
				if (argVref.BookNum == lastRef.BookNum && argVref.ChapterNum > lastRef.ChapterNum)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Returns true if the given scripture text and verse reference parameters will
		/// display some text affected by the change
		/// </summary>
		/// <param name="scrText">A scripture text</param>
		/// <param name="reference">A verse reference</param>
		/// <param name="byChapter">if set to <c>true</c> compare the book and the chapter,
		/// otherwise just compare the book.</param>
		/// <returns></returns>
		public bool Matches(ScrText scrText, VerseRef reference, bool byChapter)
		{
			// A null text or reference never matches, and text names must be exactly equal.
			if (scrText == null || scrText.Name != ScrTextName || reference == null)
				return false;

			if (Book != reference.Book)
				return false;

			// Chapters are compared as strings, so "3" and "03" do not match.
			if (byChapter && Chapter != reference.Chapter)
				return false;

			return true;
		}

		/// <summary>
		/// Returns true if the scrText name parameter will
		/// display some text affected by the change
		/// </summary>
		/// <param name="scrTextNames">text names</param>
		/// <returns></returns>
		public bool Matches(IEnumerable<string> scrTextNames)
		{
			// Uses the default case-sensitive string equality on names.
			return scrTextNames.Contains(ScrTextName);
		}
	}
}
