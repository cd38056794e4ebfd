using System.IO;
using System.Reflection;

namespace HelpSystem
{
	/// <summary>
	/// Writes embedded resources out as files, so that pages shown from a folder can refer to them.
	/// </summary>
	public static class ResourceFileCopier
	{
		/// <summary>
		/// Copies each resource of the assembly whose name starts with prefix to a file in folder
		/// (created when missing), named by the rest of the resource name: with the prefix
		/// "HelpSystem.Images.", "HelpSystem.Images.back.png" becomes folder/back.png.
		/// </summary>
		public static void CopyResourcesToFiles(Assembly assembly, string prefix, string folder)
		{
			Directory.CreateDirectory(folder);
			foreach (string name in assembly.GetManifestResourceNames())
			{
				if (!name.StartsWith(prefix))
					continue;
				using (Stream resource = assembly.GetManifestResourceStream(name))
				using (Stream file = File.Create(Path.Combine(folder, name.Substring(prefix.Length))))
					resource.CopyTo(file);
			}
		}
	}
}
