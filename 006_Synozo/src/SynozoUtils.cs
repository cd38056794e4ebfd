using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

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

		/// <summary>
		/// Puts the text on the clipboard; false when the clipboard can't be had (held by another
		/// program).
		/// </summary>
		public static bool CopyToClipboard(string text)
		{
			try
			{
				Clipboard.SetText(text);
				return true;
			}
			catch (ExternalException)
			{
				return false;
			}
		}
	}
}
