using System.IO;

namespace Synozo
{
	/// <summary>
	/// Small helpers shared by the jobs of the Synozo part.
	/// </summary>
	public static class SynozoUtils
	{
		/// <summary>
		/// The folder path with a directory separator at its end (added only when it has none).
		/// </summary>
		public static string WithBSlash(this string path)
		{
			if (path.EndsWith(Path.DirectorySeparatorChar.ToString()) || path.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
				return path;
			return path + Path.DirectorySeparatorChar;
		}
	}
}
