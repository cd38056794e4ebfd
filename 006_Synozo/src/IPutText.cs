namespace Synozo
{
	/// <summary>
	/// Defines the methods needed to put text back into some place.  For example, this interface
	/// can be used by classes that aren't part of SynozoCore, to allow putting a back translation
	/// into the data without referencing all of SynozoCore.
	/// </summary>
	public interface IPutText
	{
		/// <summary>
		/// textLock should come from ObtainLock on this same instance and still be held; check
		/// Writable before writing and call Release afterwards.
		/// </summary>
		void PutText(string book, string chapter, bool doMapOut, string usfm, ITextLock textLock);

		/// <summary>
		/// Gets the lock for writing to this IPutText's place.
		/// </summary>
		/// <param name="book">Book being locked - currently unused</param>
		/// <param name="chapter">Chapter of the book being locked - currently unused</param>
		/// <returns>An <see cref="ITextLock"/> used to write to this IPutText.</returns>
		ITextLock ObtainLock(string book, string chapter);
	}

	/// <summary>
	/// Defines the methods of a text lock.
	/// </summary>
	public interface ITextLock
	{
		/// <summary>
		/// Releases this lock.
		/// </summary>
		void Release();

		/// <summary>
		/// Gets whether this lock is writable.
		/// </summary>
		bool Writable { get; }

		/// <summary>
		/// Clients can subscribe to this event to be notified of attempts to 
		/// acquire an additional text lock, for example from a different app window.
		/// </summary>
		event System.ComponentModel.CancelEventHandler LockRequested;
	}
}
