using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Linq;

namespace Synozo.ProjectComments.TagIcons
{
	/// <summary>
	/// TagIconManager, fully static, gets tag icons from the TagIcons directory to be presented in the comment dialog
	///	and new comment menu.
	/// </summary>
	public static class TagIconManager
	{
		public const string defaultImageFileExtension = ".png";
		public const string defaultIconName = "01flag1";
		public const string defaultIconNameRoot = "flag";
		public const string defaultConsultantIconNameRoot = "consultant";
		public const string defaultConsultantIconName = "consultant3";
		public const string defaultGlobalConsultantIconName = "globalconsultant3";
		public const string defaultGlobalConsultantIconNameRoot = "globalconsultant";

		/// <summary>
		/// Static constructor loads up all of the icons from the TagIcons directory
		/// </summary>
		static TagIconManager()
		{
			// Icons are read from ProjectComments/TagIcons under the application base directory;
			// if that folder is missing, Directory.GetFiles throws and the type cannot be
			// initialized.
			string commentsDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ProjectComments");
			string iconDir = Path.Combine(commentsDir, "TagIcons");
			foreach (string filename in Directory.GetFiles(iconDir, "*.png"))
			{
				if (IsValidIconFilename(Path.GetFileName(filename)))
				{
					string iconFilename = Path.GetFileName(filename);
					string pathname = Path.GetDirectoryName(filename);
					string iconName = Path.GetFileNameWithoutExtension(iconFilename);
					if (iconName != null && pathname != null)
					{
						// Add throws on a duplicate name, but file names within one folder do not
						// repeat.
						tagIcons.Add(iconName, new TagIcon(iconName, filename));
					}
				}
			}
		}

		/// <summary>
		/// Provides the alphabetically sorted list of all tag icons.
		/// </summary>
		public static IEnumerable<TagIcon> TagIconList
		{
			get { return tagIcons.Values.OrderBy(t => t.Name); }
		}

		/// <summary>
		/// Provides the alphabetically sorted list of project tag icons (names starting with two digits).
		/// </summary>
		public static IEnumerable<TagIcon> ProjectIconList
		{
			// Names shorter than two characters cannot reach this point, because
			// IsValidIconFilename keeps only digit-led names longer than two characters.
			get { return tagIcons.Values.OrderBy(t => t.Name).Where(t => char.IsDigit(t.Name[0]) && char.IsDigit(t.Name[1])); }
		}

		/// <summary>
		/// Takes the icons that come back from a filter and produces a list of the root files that they are based upon.
		/// This is done in a funny way to get a set back, that is all unqiue values.
		/// </summary>
		public static List<string> GetTagIconRootNames(List<TagIcon> tagList)
		{
			HashSet<string> colorIcons = new HashSet<string>();
			foreach (TagIcon tag in tagList)
			{
				colorIcons.Add(tag.RootIconName);
			}
			return colorIcons.ToList();
		}

		/// <summary>
		/// Gets the list of icons that consultant notes wants to show.
		/// </summary>
		public static IEnumerable<TagIcon> ConsultantNotesIconList
		{
			get
			{
				List<TagIcon> iconList = ProjectIconList.ToList();
				// Show the special icons in the consultant list by inserting them at the beginning.
				List<TagIcon> consultantList = TagIconList.Where(t => t.RootIconName == defaultConsultantIconNameRoot).ToList();
				for (int i = 0; i < consultantList.Count; i++)
				{
					// Inserting at index i keeps the consultant icons in sorted order ahead of the
					// project icons.
					iconList.Insert(i, consultantList[i]);
				}
				// Get rid of the icons that are for platform notes.
				iconList.RemoveAll(t => t.RootIconName == defaultIconNameRoot);
				return iconList;
			}
		}

		/// <summary>
		/// Gets the list of icons that global consultant notes wants to show.
		/// </summary>
		public static IEnumerable<TagIcon> GlobalNotesIconList
		{
			get
			{
				List<TagIcon> iconList = ProjectIconList.ToList();
				// Show the special icons in the consultant list by inserting them at the beginning.
				List<TagIcon> consultantList = TagIconList.Where(t => t.RootIconName == defaultGlobalConsultantIconNameRoot).ToList();
				for (int i = 0; i < consultantList.Count; i++)
				{
					iconList.Insert(i, consultantList[i]);
				}
				// Get rid of the icons that are for platform notes.
				iconList.RemoveAll(t => t.RootIconName == defaultIconNameRoot);
				return iconList;
			}
		}

		/// <summary>
		/// Gets the tag icon associated with the iconName
		/// </summary>
		public static TagIcon GetIcon(string iconName, Utilities.Enum<ProjectType> projectType)
		{
			TagIcon tagIcon;
			// Unknown or empty names fall back to the default icon for the project type; the
			// default file must be present or the indexer throws.
			if (!String.IsNullOrEmpty(iconName) && tagIcons.TryGetValue(iconName, out tagIcon))
				return tagIcon;
			if (projectType == ProjectType.ConsultantNotes)
				return tagIcons[defaultConsultantIconName];
			else if (projectType == ProjectType.GlobalConsultantNotes)
				return tagIcons[defaultGlobalConsultantIconName];
			else
				return tagIcons[defaultIconName];
		}

		/// <summary>
		/// Returns a list of icons that are available for the given set of iconsInUse and the currently selected icon.
		/// Note: Not all of the available icons may be in the tagIcon dictionary.  There is no guarantee because the
		/// user can manually add icons to the data folder.
		/// </summary>
		public static IEnumerable<TagIcon> AvailableCommentIcons(List<string> iconsInUse, string currentIcon, IconSetType setType)
		{
			switch (setType)
			{
				case IconSetType.Consultant:
					// The current icon stays listed even when it is in use, so the picker can show
					// the existing choice.
					return ConsultantNotesIconList.Where(tag => currentIcon == tag.RootIconName || !iconsInUse.Contains(tag.RootIconName));
				case IconSetType.Global:
					return GlobalNotesIconList.Where(tag => currentIcon == tag.RootIconName || !iconsInUse.Contains(tag.RootIconName));
				default:
					return ProjectIconList.Where(tag => currentIcon == tag.RootIconName || !iconsInUse.Contains(tag.RootIconName));
			}
			
		}

		/// <summary>
		/// Provides the first available iconName, or the default one when none is available.
		/// </summary>
		public static string GetNextAvailableIconName(List<string> iconsInUse, IconSetType setType)
		{
			// An empty current icon lets only unused icons through, so this returns the first
			// unused icon in list order.
			TagIcon tag = AvailableCommentIcons(iconsInUse, String.Empty, setType).FirstOrDefault();
			if (tag == null)
				return GetDefaultIconName(setType);
			return tag.Name;
		}

		private static string GetDefaultIconName(IconSetType setType)
		{
			switch (setType)
			{
				case IconSetType.Consultant:
					return defaultConsultantIconName;
				case IconSetType.Global:
					return defaultGlobalConsultantIconName;
				default:
					return defaultIconName;
			}
		}

		/// <summary>
		/// Checks the filename, sees if it is "valid" for the type system of icons.
		/// </summary>
		private static bool IsValidIconFilename(string filename)
		{
			char[] charFilename = filename.ToCharArray();
			// A digit-led name must be longer than two characters, so index 1 is there to read.
			if (charFilename.Length > 2)
			{
				if (Char.IsDigit(charFilename[0]) && (Char.IsDigit(charFilename[1])))
				{
					return true;
				}
			}

			if (filename.StartsWith(defaultConsultantIconNameRoot))
			{
				return true;
			}

			if (filename.StartsWith(defaultGlobalConsultantIconNameRoot))
			{
				return true;
			}

			// Conflict icons load into the dictionary but match no project, consultant or global
			// list filter.
			if (filename.StartsWith("conflict"))
			{
				return true;
			}
			
			return false;
		}

		// The mapping from string to icon.
		private static readonly Dictionary<string, TagIcon> tagIcons = new Dictionary<string, TagIcon>();
	}

	/// <summary>
	/// Tag Icon, every icon gets its own class
	/// </summary>
	public sealed class TagIcon
	{

		public TagIcon(string name, string colorImageFile)
		{
			Name = name;
			this.colorImageFile = colorImageFile;

			// And the tricks on the other two images, which are special.
			int dotPngPos = colorImageFile.IndexOf(TagIconManager.defaultImageFileExtension);
			// The character just before the extension is replaced; for example, consultant3.png
			// gives consultant4.png for grayed and consultant5.png for resolved. A path with no
			// ".png" makes IndexOf return -1 and Substring throw.
			grayedImageFile = colorImageFile.Substring(0, dotPngPos-1) + "4" + TagIconManager.defaultImageFileExtension;
			resolvedImageFile = colorImageFile.Substring(0, dotPngPos-1) + "5" + TagIconManager.defaultImageFileExtension;
		}

		public string IconFile(TagIconType iconType)
		{
			switch (iconType)
			{
				case TagIcons.TagIconType.Grayed:
					return grayedImageFile;
				case TagIcons.TagIconType.Resolved:
					return resolvedImageFile;
				default:
					return colorImageFile;
			}
		}

		/// <summary>
		/// Gets the icon from the TagIconType that is passed in.
		/// </summary>
		/// <param name="iconType">The TagIconType.</param>
		public Image GetIcon(TagIconType iconType)
		{
			if (iconType == TagIconType.Grayed)
				return GrayedIcon;
			else if (iconType == TagIconType.Resolved)
				return ResolvedIcon;
			else
				return ColorIcon;
		}

		public string Name { get; private set; }

		public string RootIconName
		{
			get
			{
				return GetRootIconName(Name);
			}
		}

		public string ResolvedName
		{
			get
			{
				// The last character becomes "5", the suffix of the resolved file.
				return Name.Substring(0, Name.Length - 1) + "5";
			}
		}

		public Image ColorIcon
		{
			// Each bitmap is loaded once on first use and then kept, which holds the image file
			// open for the life of the icon.
			get { return cachedColorIcon ?? (cachedColorIcon = new Bitmap(colorImageFile)); }
		}

		public Image GrayedIcon
		{
			get { return cachedGrayedIcon ?? (cachedGrayedIcon = new Bitmap(grayedImageFile)); }
		}

		public Image ResolvedIcon
		{
			get { return cachedResolvedIcon ?? (cachedResolvedIcon = new Bitmap(resolvedImageFile)); }
		}

		public static string GetRootIconName(string name)
		{
			if (String.IsNullOrEmpty(name))
				return "";
			StringBuilder rootName = new StringBuilder();
			// All digits are dropped wherever they sit; for example, 01flag1 gives flag.
			foreach (Char ch in name.Where(c => !(Char.IsDigit(c))))
			{
				rootName.Append(ch);
			}
			return rootName.ToString();
		}

		private readonly string colorImageFile;
		private readonly string grayedImageFile;
		private readonly string resolvedImageFile;
		private Image cachedColorIcon;
		private Image cachedGrayedIcon;
		private Image cachedResolvedIcon;
	}
}
