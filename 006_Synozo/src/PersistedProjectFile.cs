/*
 * Binds a persisted file to a project's directory and to a write scope for that project's file.
 * Cache entries are keyed by full path. Changes made under this file's own scope are ignored, and
 * instances belonging to a project that has been removed are evicted rather than reloaded.
 */
using System;
using System.IO;

namespace Synozo
{
	/// <summary>
	/// A PersistedFile in a Synozo project.
	/// </summary>
	public abstract class PersistedProjectFile : PersistedFile
	{
		protected readonly string scrTextName;

		protected PersistedProjectFile(string scrTextName, string relFilePath)
			: base(Path.Combine(ScrTextCollection.Get(scrTextName).Directory, relFilePath), WriteScope.ProjectFile(scrTextName, relFilePath))
		{
			this.scrTextName = scrTextName;
		}

		/// <summary>
		/// With a null write scope, the base class registers no change listener and saves without
		/// taking a lock.
		/// </summary>
		protected PersistedProjectFile(string fileFullPath) : base(fileFullPath, null)
		{
		}

		protected static T FromCache<T>(string scrTextName, string relFilePath, Func<string, T> createFunc) where T : PersistedProjectFile
		{
			var scrText = ScrTextCollection.Get(scrTextName);
			var fileInfoPath = Path.Combine(scrText.Directory, relFilePath);
			return FromCache<T>(fileInfoPath, () => createFunc.Invoke(relFilePath));
		}

		public string ScrTextName { get { return scrTextName; } }

		protected override void ChangeListener(WriteLock changeLock, WriteScope changeScope)
		{
			if (changeLock.Scope == writeScope)
				return; // We are writing this file - no need to tell us to reload.
			// If the project is gone, the object is dropped from the cache and not reloaded.
			if (!ScrTextCollection.IsPresent(scrTextName))
			{
				RemoveFromCache(fileFullPath);
				return;
			}
			base.ChangeListener(changeLock, changeScope);
		}
	}
}
