using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Synozo
{
	/// <summary>
	/// The markers of a .sty file, each as a ScrTag, with the end-marker tags of character and
	/// note styles. A custom stylesheet read over it changes the properties it names of the
	/// markers it repeats and adds its new markers.
	/// </summary>
	public class ScrStylesheet
	{
		private readonly List<ScrTag> tags = new List<ScrTag>();
		private readonly Dictionary<string, ScrTag> tagsByMarker = new Dictionary<string, ScrTag>();

		public ScrStylesheet(string styPath)
			: this(styPath, null)
		{
		}

		public ScrStylesheet(string styPath, string customStyPath)
		{
			Load(styPath);
			if (customStyPath != null && File.Exists(customStyPath))
				Load(customStyPath);
		}

		/// <summary>
		/// All tags in the order the files define them, end-marker tags included.
		/// </summary>
		public List<ScrTag> Tags
		{
			get { return tags; }
		}

		/// <summary>
		/// The tag of a marker given without backslash ("p", "nd*"), or null when the stylesheet
		/// doesn't define it.
		/// </summary>
		public ScrTag GetTag(string marker)
		{
			ScrTag tag;
			if (marker != null && tagsByMarker.TryGetValue(marker, out tag))
				return tag;
			return null;
		}

		private void Load(string path)
		{
			List<StylesheetEntry> entries = ReadEntries(path);
			for (int i = 0; i < entries.Count; i++)
			{
				if (entries[i].Marker != "marker")
					continue;
				string marker = entries[i].Text.Trim();
				if (marker == "")
					continue;

				ScrTag tag = GetTag(marker);
				if (tag == null)
				{
					// no TextType yet stands for "no \TextType given" in ParseSTYMarkerEntry
					tag = new ScrTag { Marker = marker };
					Add(tag);
				}
				ScrTag endTag;
				try
				{
					endTag = ScrTag.ParseSTYMarkerEntry(tag, entries, i + 1);
				}
				catch (Exception e)
				{
					throw new Exception(path + ": " + e.Message, e);
				}
				if (endTag != null && GetTag(endTag.Marker) == null)
					Add(endTag);
			}
		}

		private void Add(ScrTag tag)
		{
			tags.Add(tag);
			tagsByMarker[tag.Marker] = tag;
		}

		/// <summary>
		/// Each line "\Key value" becomes an entry with the key in lower case. Blank lines,
		/// comment lines (starting with '#') and lines without a key are skipped.
		/// </summary>
		private static List<StylesheetEntry> ReadEntries(string path)
		{
			List<StylesheetEntry> entries = new List<StylesheetEntry>();
			foreach (string rawLine in File.ReadAllLines(path, Encoding.UTF8))
			{
				string line = rawLine.Trim();
				if (!line.StartsWith("\\"))
					continue;
				int space = line.IndexOfAny(new[] { ' ', '\t' });
				StylesheetEntry entry = new StylesheetEntry();
				if (space == -1)
				{
					entry.Marker = line.Substring(1).ToLowerInvariant();
					entry.Text = "";
				}
				else
				{
					entry.Marker = line.Substring(1, space - 1).ToLowerInvariant();
					entry.Text = line.Substring(space + 1).Trim();
				}
				entries.Add(entry);
			}
			return entries;
		}
	}
}
