using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

using Utilities;

namespace Synozo
{
	/// <summary>
	/// Holds information about users on a project.
	/// </summary>
	public sealed class ProjectUsers : PersistedProjectFile
	{
		/// <summary>The name used to identify the GN Editor when it checks in/out Base chapters</summary>
		public const string gnrEditorUserName = "Global Notes Editor";

		/// <summary>
		/// The project user data.
		/// </summary>
		private ProjectUserData data;

		/// <summary>
		/// The data stored in a ProjectUsers file.
		/// </summary>
		public ProjectUserData Data
		{
			get { return data; }
			set
			{
				// Each assignment takes the write lock, so the new data is saved on the next save.
				ObtainWriteLock();
				data = value;
			}
		}

		/// <summary>
		/// Gets the ProjectUsers instance for the specified ScrText
		/// </summary>
		/// <param name="scrTextName">Name of the scripture text.</param>
		/// <returns>The ProjectUsers file</returns>
		public static ProjectUsers Get(string scrTextName)
		{
			// Cached per project, so callers for the same text share one instance and see each
			// other's changes.
			return FromCache<ProjectUsers>(scrTextName, "ProjectUsers.xml",
				relPath => new ProjectUsers(scrTextName, relPath));
		}

		/// <summary>
		/// Gets the project user.
		/// </summary>
		/// <param name="scrText">Text that user will interact with</param>
		/// <param name="userName">Name of the user.</param>
		/// <returns>The user data or null if not found</returns>
		public static ProjectUser Get(ScrText scrText, string userName)
		{
			var users = Get(scrText.Name);
			return users.GetUser(userName);
		}

		/// <summary>
		/// Gets the user with the specified username
		/// </summary>
		/// <param name="userName">The user name.</param>
		/// <returns>The user, or null if not found</returns>
		public ProjectUser GetUser(string userName)
		{
			// Data is null when the file is missing or could not be read, and then every lookup
			// returns null.
			return data == null ? null : data.GetUser(userName);
		}

		/// <summary>
		/// Signals that any data contained within this project users file should be re-written to disk
		/// the next time data is saved.
		/// </summary>
		public void MarkAsDirty()
		{
			ObtainWriteLock();
		}

		private ProjectUsers(string scrTextName, string filePath)
			: base(scrTextName, filePath)
		{
			// Loads from disk right away, so a new instance always reflects the current file.
			Reload();
		}

		/// <summary>
		/// Reads from disk.
		/// </summary>
		protected override void ReadFromDisk()
		{
			data = ReadXmlFile<ProjectUserData>(fileFullPath);
		}

		/// <summary>
		/// Writes to disk.
		/// </summary>
		protected override void WriteToDisk()
		{
			// Null data deletes the file, so clearing Data and saving removes the member list from
			// disk.
			if (data != null)
				Memento.SetXml(data, fileFullPath);
			else if (File.Exists(fileFullPath))
				File.Delete(fileFullPath);
		}
	}

	/// <summary>
	/// Defines the serialization of the user data file for a project.
	/// </summary>
	[XmlRoot("ProjectUsers")]
	public class ProjectUserData
	{
		/// <summary>Using public fields to serialize directly to/from XML</summary>
		[XmlAttribute]
		public bool PeerSharing = true;

		/// <summary>
		/// Information about every user who is a member of the project. If peer sharing is enabled,
		/// this list will only have one entry, the current user.
		/// </summary>
		[XmlElement("User")]
		public List<ProjectUser> Users = new List<ProjectUser>();

		/// <summary>
		/// Gets the user with the specified name from the list of users.
		/// </summary>
		/// <param name="userName">The user name.</param>
		/// <returns>ProjectUser object, or null if not found</returns>
		public ProjectUser GetUser(string userName)
		{
			// Exact, case-sensitive match on the name; with duplicate entries only the first one
			// is returned.
			return Users.FirstOrDefault(u => u.UserName == userName);
		}
	}
}
