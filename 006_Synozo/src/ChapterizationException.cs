using System;

namespace Synozo
{
	/// <summary>
	/// A book's text could not be split into chapters (a missing, repeated or wrong \c number).
	/// </summary>
	public class ChapterizationException : Exception
	{
		public ChapterizationException(string message) : base(message)
		{
		}

		/// <summary>Project whose book failed, when known.</summary>
		public string ScrTextName { get; set; }

		/// <summary>Book id whose text failed, when known.</summary>
		public string Book { get; set; }
	}
}
