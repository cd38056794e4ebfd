/*
 * Lists the font files Windows registers for a family name. It reads the Fonts registry key
 * through RegistryU.List, keeps the entries whose value name has that family part, and joins each
 * file name onto the shell Fonts folder. Results are lazy, so the registry is read only once
 * iteration begins.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Text.RegularExpressions;

namespace Utilities
{
	public abstract class FontFileFinder
	{
		public static FontFileFinder Default = new WinFontFileFinder();
		public abstract IEnumerable<string> GetFilesForFont(string fontName);

		private class WinFontFileFinder : FontFileFinder
		{
			[DllImport("shell32.dll", EntryPoint = "SHGetFolderPath")]
			static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, uint dwFlags, [Out] StringBuilder pszPath);
			/// <summary>
			/// The lazy name group stops at the shortest prefix after which the style and
			/// "(TrueType)" suffix can match. So "Arial Bold Italic (TrueType)" gives the name
			/// "Arial ", which is trimmed before comparing.
			/// </summary>
			private readonly System.Text.RegularExpressions.Regex fontRegEx = new Regex(@"(?<name>(\s|\w)+?)(?<suffix>(Bold|Bold Italic|Italic)?\s?(\(TrueType\)))");

			public override IEnumerable<string> GetFilesForFont(string fontName)
			{
				var list = RegistryU.List(
					"hkey_local_machine",
					@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Fonts");
				fontName = fontName.Trim();

				if (list != null)
				{
					foreach (string entry in list)
					{
						// Entries with no '=' are skipped. parts[1] is the file name, and a
						// relative name ends up under the Fonts folder.
						var parts = entry.Split('=');
						if (parts.Length == 1)
							continue;
						if (IsFontMatch(fontName, parts[0].Trim()))
						{
							yield return Path.Combine(GetFontFolderPath(), parts[1]);
						}
					}
				}
			}

			private bool IsFontMatch(string fontToCheck, string fontFromRegistry)
			{
				var match = fontRegEx.Match(fontFromRegistry);
				return match.Groups["name"].Value.Trim() == fontToCheck;
			}

			static string GetFontFolderPath()
			{
				const int CSIDL_FONTS = 0x0014;
				StringBuilder sb = new StringBuilder(260);
				SHGetFolderPath(IntPtr.Zero, CSIDL_FONTS, IntPtr.Zero, 0, sb);
				return sb.ToString();
			}
		}
	}
}
