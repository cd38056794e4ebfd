using System;
using System.Text.RegularExpressions;

namespace Synozo
{
	/// <summary>
	/// A class to represent project Version numbers.
	/// Versions are expected to be in the format of 1.234 or 1.2
	/// the relevant value is a floating point 1.234 ( =1234 )
	/// Oringinally when 2 digit versions came, they corresponded to sproutfiles 1.2.
	/// But this version is larger than 1.234. 
	/// So trailing 0 should be assumed for these version 1.2(-> 1.200)
	/// </summary>
	public class FileVersion : IComparable<FileVersion>
	{
		/// <summary>
		/// Create a new FileVersion instance from the text of a stylesheet file.
		/// </summary>
		/// <param name="text">Text from a stylesheet file</param>
		/// <returns>A new FileVersion instance, or null if none can be parsed from the text</returns>
		public static FileVersion FileVersionFromText(string text)
		{
			FileVersion fileVer = null;
			// Case-insensitive; spaces and the equals sign are optional, e.g. "# Version = 2.3".
			var supType = new Regex(@"#[ ]*version[ ]*=?[ ]*([0-9]+).([0-9]+)", RegexOptions.IgnoreCase);
			Match match=supType.Match(text);
			if (match.Success)
			{
				fileVer = new FileVersion();
				fileVer.MajorVer = Convert.ToInt16(match.Groups[1].Value);
				// Minor digits are padded to three, so 1.2 gives 200 and ranks below 1.234 (234);
				// 1.2345 stays 2345. Convert.ToInt16 throws above 32767.
				fileVer.MinorVer = Convert.ToInt16(match.Groups[2].Value.PadRight(3, '0'));
			}
			return fileVer;
		}

		public int MajorVer;
		public int MinorVer;

		public int CompareTo(FileVersion other)
		{
			if (MajorVer > other.MajorVer)
				return 1;
			if (MajorVer < other.MajorVer)
				return -1;
			if (MinorVer > other.MinorVer)
				return 1;
			if (MinorVer < other.MinorVer)
				return -1;
			return 0;
		}

		public override string ToString()
		{
			// Prints the padded minor, so text 1.2 comes back as 1.200.
			return MajorVer + "." + MinorVer;
		}
	}
}
