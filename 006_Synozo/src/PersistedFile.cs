using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Utilities;
using Utilities.Progress;

namespace Synozo
{
	/// <summary>
	/// This class manages access to settings files.
	/// In particular, it manages WriteLocks to those files - obtaining the lock when editing the file,
	/// and releasing the lock when saving the file.
	/// It also caches the file objects - perhaps because the constructor is expensive, or because we
	/// want to enforce having one object for each file, so we can obtain write locks.
	/// </summary>
	public abstract class PersistedFile
	{
		/// <summary>
		/// Holds one file's data and its write lock. A subclass supplies ReadFromDisk and
		/// WriteToDisk.
		/// </summary>
		protected readonly string fileFullPath;
		protected readonly WriteScope writeScope;

		/// <summary>
		/// The write lock held when user is editing the associated data, or null if the file has been saved. 
		/// This lock is held from the time the file is edited until the time the file is saved.
		/// </summary>
		protected WriteLock writeLock;

		/// <summary>
		/// The write lock that was released when the file was saved.
		/// This is used when we subsequently notify the lock to let others know which settings have changed.
		/// We do not notify immediately, because all the other code isn't ready to deal with a notification
		/// while this (or another) file is still in a state of flux.
		/// </summary>
		protected WriteLock releasedWriteLock;

		protected abstract void ReadFromDisk();
		protected abstract void WriteToDisk();

		protected PersistedFile(string relFilePath) : this(Path.Combine(ScrTextCollection.SettingsDirectory, relFilePath), WriteScope.SettingsFile(relFilePath))
		{}

		private object syncHandle = new object();
		protected PersistedFile(string fileFullPath, WriteScope writeScope)
		{
			this.fileFullPath = fileFullPath;
			this.writeScope = writeScope;
			// With a null scope there is no lock and no change listening. Saving then always
			// writes.
			if (writeScope != null)
				WriteLockManager.Default.AddChangeListener(ChangeListener, true, writeScope, WriteLockManager.ListenerScopeTypes.Overlaps);
		}

		/// <summary>
		/// This cache serves two purposes:
		///   a) It ensures that there is only one object for each file, and it can be used to obtain read/write locks within a thread for that file
		///   b) It holds a reference to the object while it's being edited, which avoids us losing that object and losing
		///      the lock we've got on it.
		/// As such, it is not a bounded cache - references are released in Save() (or Cancel()), when the data is back in its serialized stable state,
		/// so that it will not be locked when the cache needs space.
		/// </summary>
		private static readonly WeakMRUCache<string, PersistedFile> cache = new WeakMRUCache<string, PersistedFile>();
		protected static T FromCache<T>(string relFilePath, Func<string, T> createFunc) where T : PersistedFile
		{
			var fileInfoPath = Path.Combine(ScrTextCollection.SettingsDirectory, relFilePath);
			// The cache key is the full path, while the create function receives the relative
			// path.
			return FromCache(fileInfoPath, () => createFunc.Invoke(relFilePath));
		}

		protected static T FromCache<T>(string cacheKey, Func<T> createFunc) where T : PersistedFile
		{
			// The cache returns any existing object for the key, so the key decides which object
			// callers share. The cast throws if the same key was first cached with another type.
			return (T)cache.Get(cacheKey, key => createFunc.Invoke());
		}

		public void Save()
		{
			ReleaseWriteLock();
		}
		
		public virtual void CancelChanges()
		{
			lock (syncHandle)
			{
				// The lock is dropped before the reload so the discarded edits are not written.
				if (writeLock != null)
				{
					writeLock.Release();
					writeLock = null;
				}
			}

			Reload();
		}

		public WriteScope WriteScope { get { return writeScope; } }


		protected static T ReadXmlFile<T>(string path)
			where T : class
		{
			if (!File.Exists(path))
				return default(T);

			try
			{
				return Memento.GetXml<T>(path);
			}
			catch (CorruptXMLException ex)
			{
				// Save a copy of the corrupt file.
				try
				{
					// The corrupt file is moved aside so the next read does not fail on it again.
					// Failures here are ignored so the recovery below still runs.
					if (File.Exists(path + ".corrupt"))
						File.Delete(path + ".corrupt");
					File.Copy(path, path + ".corrupt");
					File.Delete(path);
				}
				catch (Exception)
				{
					//drowning out second exception
				}

				string msg;
				string previousBackupPath = path + Memento.BackupExtension;
				try
				{
					// Check the previous backup file.
					var possibleToken = Memento.GetXml<T>(previousBackupPath);
					// Falls back to the previous backup copy. If that is missing or unreadable,
					// default(T) is returned and the caller starts with empty data.
					if (possibleToken != null)
					{
						msg = String.Format(NetLoc.Localizer.Str("Error reading {1}. Backup {2} was made and previous backup was used.\r\n{0}"), ex.Message,
							path, Path.GetFileName(path + ".corrupt"));
						Trace.TraceError(msg);
						MessageBox.Show(msg,
							NetLoc.Localizer.Str("Synozo"), MessageBoxButtons.OK, MessageBoxIcon.Error);
						return possibleToken;
					}
				}
				catch (Exception)
				{
					//drowning out second exception
				}

				msg = String.Format(NetLoc.Localizer.Str("Error reading {1}. Backup {2} was made and file contents were ignored.\r\n{0}"), ex.Message,
					path, Path.GetFileName(path + ".corrupt"));
				Trace.TraceError(msg);
				MessageBox.Show(msg,
					NetLoc.Localizer.Str("Synozo"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return default(T);
			}
		}

		protected virtual void ChangeListener(WriteLock changeLock, WriteScope changeScope)
		{
			// Ignores changes made under this object's own current or just-released lock, so its
			// own save does not trigger a reload.
			if (changeLock == writeLock || changeLock == releasedWriteLock)
				return; // We are writing these settings - no need to tell us to reload.

			Reload();
		}

		protected void Reload() 
		{
			lock (syncHandle)
			{
				ReadFromDisk();
				// A reload discards unsaved edits, so any held lock is released as well.
				if (writeLock != null)
				{
					writeLock.Release();
					writeLock = null;
				}
			}
		}

		/// <summary>
		/// Ensures that a write lock has been obtained and subscribes to request wr lock changes; releases
		/// existing write locks if a writeLock is requested.
		/// </summary>
		protected void ObtainWriteLock()
		{
			lock (syncHandle)
			{
				if (writeScope != null)
				{
					// A lock that has become inactive is replaced. The lock is obtained on the UI
					// thread, and failing to obtain one throws.
					if (writeLock == null || !writeLock.Active)
					{
						ProgressUtils.InvokeOnUIThread(
							() => { writeLock = WriteLockManager.Default.ObtainLock(writeScope); });
						if (writeLock == null)
							throw new InvalidOperationException("Unable to write lock:" + fileFullPath);
						writeLock.LockRequested += writeLock_LockRequested;
					}
				}
			}
		}

		protected void RemoveFromCache(string cacheKey)
		{
			cache.RemoveKey(cacheKey);
		}

		private void ReleaseWriteLock()
		{
			lock (syncHandle)
			{
				// Writes only while this object holds an active lock, or when it has no scope.
				// Otherwise Save does nothing.
				if (writeScope == null || (writeLock != null && writeLock.Active))
				{
					if (!Directory.Exists(Path.GetDirectoryName(fileFullPath)))
						Directory.CreateDirectory(Path.GetDirectoryName(fileFullPath));
					WriteToDisk();

					// The released lock is kept so ChangeListener can recognise the notification
					// caused by this save.
					releasedWriteLock = writeLock;
					if (writeLock != null)
					{
						writeLock.Release();
						writeLock = null;
					}
				}
				else
					return;
			}

			// Now we've saved and released our lock, notify the whole world of the change.
			if (releasedWriteLock != null )
				ProgressUtils.InvokeOnUIThread(() => releasedWriteLock.NotifyChange());
		}

		/// <summary>
		/// Giving up the lock saves the pending edits first.
		/// </summary>
		void writeLock_LockRequested(object sender, CancelEventArgs e)
		{
			// Our write lock has been requested by somebody else - we need to release it so they can have it.
			ReleaseWriteLock();
		}
	}
}
