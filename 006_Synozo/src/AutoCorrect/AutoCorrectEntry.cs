using System;
using System.Collections.Generic;
using System.IO;
using Utilities;

namespace Synozo.AutoCorrect
{
	/// <summary>
	/// An auto-correct source consisting of lines with patterns to look for,
	/// matched up with their replacements.
	/// </summary>
	public class AutoCorrectEntry
	{
		/// <summary>
		/// Loads the auto-correct file for the given project.
		/// </summary>
		/// <param name="scrText">The project to load.</param>
		public static List<AutoCorrectEntry> Load(ScrText scrText)
		{
			return Load(Path.Combine(scrText.Directory, "AutoCorrect.txt"));
		}

		/// <summary>
		/// Loads the auto-correct file.
		/// </summary>
		/// <param name="file">The full path to the file to load</param>
		public static List<AutoCorrectEntry> Load(string file)
		{
			// A project without the file gets no entries.
			List<AutoCorrectEntry> entries = new List<AutoCorrectEntry>();
			if (!File.Exists(file))
				return entries;
			foreach (string line in File.ReadAllLines(file))
			{
				// Check for comment to skip line.
				if (line.StartsWith("#"))
					continue;

				// Ignore empty lines
				if (line.Trim().Length == 0)
					continue;

				// Check for AutoCorrect data
				if (!line.Contains("-->"))
					continue;

				// Get the Pattern
				string pattern = line.Substring(0, line.IndexOf("-->", System.StringComparison.Ordinal));
				// Get the Replacement
				string repl = line.Substring(line.IndexOf("-->", System.StringComparison.Ordinal) + 3);

				// Check for Esc type values
				pattern = StringUtils.ReplaceUnicodeEscapeCharacters(pattern);
				repl = StringUtils.ReplaceUnicodeEscapeCharacters(repl);

				var entry = new AutoCorrectEntry();
				entry.Pattern = pattern;
				entry.Replacement = repl;
				entries.Add(entry);
			}
			return entries;
		}

		/// <summary>The pattern to match in the text</summary>
		public string Pattern;
		/// <summary>The replacement</summary>
		public string Replacement;
	}
}
