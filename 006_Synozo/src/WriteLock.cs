using System.ComponentModel;

namespace Synozo
{
	/// <summary>
	/// A lock for writing to the data within a <see cref="WriteScope"/>.
	/// </summary>
	public interface WriteLock
	{
		void NotifyChange();

		void NotifyChange(WriteScope writeScope);

		void Release();

		event CancelEventHandler LockRequested;

		/// <summary>
		/// Scope the lock was taken for; WriteScope.Contains tells whether another scope lies
		/// inside it.
		/// </summary>
		WriteScope Scope { get; }

		bool Active { get; }
	}
}
