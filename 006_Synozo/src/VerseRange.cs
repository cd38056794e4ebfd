using System;

namespace Synozo
{
	/// <summary>
	/// An immutable range of Bible verses
	/// </summary>
	public sealed class VerseRange
	{
		/// <summary>
		/// Creates a new verse range.
		/// <para>
		/// Automatically ensures that start/end range bounding order is correct.
		/// </para>
		/// </summary>
		/// <param name="startRef">Start reference.</param>
		/// <param name="endRef">End reference.</param>
		public VerseRange(VerseRef startRef, VerseRef endRef)
		{
			// VerseRef ordering decides the swap, so Start is never after End whichever order the
			// caller passes; equal refs need no swap.
			bool swithRefs = startRef > endRef;
			Start = !swithRefs ? startRef : endRef;
			End = !swithRefs ? endRef : startRef;
		}

		/// <summary>
		/// Get the start reference of the range.
		/// </summary>
		public readonly VerseRef Start;

		/// <summary>
		/// Get the end reference of the range.
		/// </summary>
		public readonly VerseRef End;

		/// <summary>
		/// Determines whether the verse range spans more than one book.
		/// </summary>
		public bool SpansBooks
		{
			get
			{
				return Start.BookNum != End.BookNum;
			}
		}

		/// <summary>
		/// Determines whether the verse range spans more than one chapter within a book.
		/// </summary>
		public bool SpansChapters
		{
			get
			{
				// Differing books count as spanning chapters even when both chapter numbers match,
				// since chapter 1 of two books is not the same chapter.
				return SpansBooks || Start.ChapterNum != End.ChapterNum;
			}
		}

		/// <summary>
		///  Returns a readable string for the range in form of: "Start -- End"
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents the current <see cref="VerseRange"/>.
		/// </returns>
		public override string ToString()
		{
			// Each bound is formatted by its own ToString.
			return Start + " -- " + End;
		}
	}
}
