using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using NetLoc;
using Synozo.ProjectComments.TagIcons;
using Utilities;

namespace Synozo.ProjectComments
{
	/// <summary>
	/// The tags a project's notes can carry, read from CommentTags.xml in the project folder. Tag 1
	/// is the default tag (a note with no tag of its own has it); a project without the file has
	/// only that one.
	/// </summary>
	public sealed class CommentTags : PersistedProjectFile
	{
		public const string FileName = "CommentTags.xml";

		private CommentTagList data;

		private CommentTags(string scrTextName, string relFilePath)
			: base(scrTextName, relFilePath)
		{
			Reload();
		}

		public static CommentTags Get(string scrTextName)
		{
			return FromCache(scrTextName, FileName, relPath => new CommentTags(scrTextName, relPath));
		}

		public IEnumerable<CommentTag> Tags
		{
			get { return data.Tags; }
		}

		/// <summary>
		/// The tag with the given id; a tag no longer in the list reads as the default tag.
		/// </summary>
		public CommentTag Get(int id)
		{
			return data.Tags.FirstOrDefault(t => t.Id == id) ?? data.Tags.First(t => t.Id == 1);
		}

		/// <summary>
		/// The CSS classes that draw each tag's icon in a notes list of these projects, as named by
		/// CommentReportXslExtensions.GetClassName: Color_&lt;project&gt;_&lt;id&gt; and
		/// Resolved_&lt;project&gt;_&lt;id&gt;, and the same for conflicts (CONFLICT_99).
		/// </summary>
		public static string CreateCss(IEnumerable<string> scrTextNames)
		{
			var css = new StringBuilder();
			foreach (string name in scrTextNames)
			{
				Enum<ProjectType> projectType = ScrTextCollection.Get(name).TranslationInfo.Type;
				foreach (CommentTag tag in Get(name).Tags)
					AddIconCss(css, name + "_" + tag.Id, TagIconManager.GetIcon(tag.Icon, projectType));
			}
			AddIconCss(css, "CONFLICT_99", TagIconManager.GetIcon("conflict1", ProjectType.Standard));
			return css.ToString();
		}

		private static void AddIconCss(StringBuilder css, string className, TagIcon icon)
		{
			css.AppendLine(".Color_" + className + " { background-image: url('" +
				UriHelper.CreateUri(icon.IconFile(TagIconType.Color)) + "'); }");
			css.AppendLine(".Resolved_" + className + " { background-image: url('" +
				UriHelper.CreateUri(icon.IconFile(TagIconType.Resolved)) + "'); }");
		}

		protected override void ReadFromDisk()
		{
			data = ReadXmlFile<CommentTagList>(fileFullPath) ?? new CommentTagList();
			if (!data.Tags.Any(t => t.Id == 1))
				data.Tags.Insert(0, new CommentTag { Id = 1, Name = Localizer.Str("To do") });
		}

		protected override void WriteToDisk()
		{
			Memento.SetXml(data, fileFullPath);
		}
	}

	/// <summary>
	/// The contents of CommentTags.xml.
	/// </summary>
	[XmlRoot("CommentTags")]
	public sealed class CommentTagList
	{
		[XmlElement("Tag")]
		public List<CommentTag> Tags = new List<CommentTag>();
	}

	/// <summary>
	/// A tag of a project's notes: its name, its icon (a name known to TagIconManager; empty for the
	/// project type's default icon), whether only a note's creator may resolve a note with it, and
	/// the text a note given the tag starts with.
	/// </summary>
	public sealed class CommentTag
	{
		[XmlAttribute("Id")]
		public int Id;

		[XmlAttribute("Name")]
		public string Name = "";

		[XmlAttribute("Icon")]
		public string Icon = "";

		[XmlAttribute("CreatorResolve")]
		public bool CreatorResolve;

		[XmlAttribute("Template")]
		public string Template = "";
	}
}
