using System.ComponentModel;

namespace Synozo
{
	/// <summary>
	/// The lock ScrText.ObtainLock hands out: a WriteLock on the text of a book (or a chapter of
	/// it) in one project. Two ScrTextLocks over the same WriteLock are equal, so a change
	/// notification built from the lock can be told apart from the holder's own.
	/// </summary>
	public class ScrTextLock : ITextLock
	{
		private readonly WriteLock writeLock;
		private readonly string scrTextName;
		private readonly string book;
		private readonly string chapter;

		public ScrTextLock(WriteLock writeLock, string scrTextName, string book, string chapter)
		{
			this.writeLock = writeLock;
			this.scrTextName = scrTextName;
			this.book = book;
			this.chapter = chapter;
		}

		/// <summary>The underlying lock, whose scope PutText checks and notifies.</summary>
		public WriteLock WriteLock
		{
			get { return writeLock; }
		}

		public void Release()
		{
			writeLock.Release();
		}

		/// <summary>
		/// True while the lock is held and the current user may edit the locked book or chapter.
		/// </summary>
		public bool Writable
		{
			get
			{
				return writeLock.Active &&
					ProjectUser.CanEdit(ScrTextCollection.Find(scrTextName), book, chapter);
			}
		}

		public event CancelEventHandler LockRequested
		{
			add { writeLock.LockRequested += value; }
			remove { writeLock.LockRequested -= value; }
		}

		public override bool Equals(object obj)
		{
			ScrTextLock other = obj as ScrTextLock;
			return other != null && Equals(other.writeLock, writeLock);
		}

		public override int GetHashCode()
		{
			return writeLock.GetHashCode();
		}
	}
}
