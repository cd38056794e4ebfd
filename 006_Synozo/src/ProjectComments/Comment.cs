using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Utilities;

namespace Synozo.ProjectComments
{
	/// <summary>
	/// One note or reply of a thread, as stored in a project's Comments_&lt;user&gt;.xml. Comments sort
	/// by thread, then by date, so the comments of a thread come together in the order written.
	/// </summary>
	public sealed class Comment : IComparable<Comment>, ICloneable
	{
		/// <summary>
		/// A new comment: by the current user, dated now, starting a thread of its own (a reply
		/// takes its thread's id instead).
		/// </summary>
		public Comment()
		{
			Thread = Guid.NewGuid().ToString();
			User = SynozoUser.UserName;
			DateTime = DateTimeOffset.Now;
		}

		[XmlAttribute("Thread")]
		public string Thread;

		[XmlAttribute("User")]
		public string User;

		[XmlAttribute("VerseRef")]
		public string VerseRefStr;

		[XmlAttribute("Language")]
		public string Language;

		[XmlIgnore]
		public DateTimeOffset DateTime;

		/// <summary>The date as written in the file (round-trip form, with its offset).</summary>
		[XmlAttribute("Date")]
		public string DateStr
		{
			get { return DateTime.ToString("o", CultureInfo.InvariantCulture); }
			set { DateTime = DateTimeOffset.Parse(value, CultureInfo.InvariantCulture); }
		}

		[XmlIgnore]
		public Enum<NoteType> Type = NoteType.Unspecified;

		[XmlAttribute("Type")]
		public string TypeStr
		{
			get { return Type.InternalValue; }
			set { Type = new Enum<NoteType>(value); }
		}

		/// <summary>The status this comment gives its thread; Unspecified leaves it as it was.</summary>
		[XmlIgnore]
		public Enum<NoteStatus> Status = NoteStatus.Unspecified;

		[XmlAttribute("Status")]
		public string StatusStr
		{
			get { return Status.InternalValue; }
			set { Status = new Enum<NoteStatus>(value); }
		}

		public string SelectedText;

		public int StartPosition;

		public string ContextBefore;

		public string ContextAfter;

		/// <summary>The verse's USFM when the comment was written (empty when unchanged since).</summary>
		public string Verse;

		/// <summary>The text of the comment: a Contents element holding paragraphs (p).</summary>
		[XmlAnyElement("Contents")]
		public XmlElement Contents
		{
			get { return contents; }
			set
			{
				contents = value;
				// The file is written indented: the line breaks and indents between the elements of
				// the text are not part of it.
				if (contents != null)
					foreach (XmlNode node in contents.SelectNodes(".//text()").Cast<XmlNode>().ToList())
						if (node.Value.Trim() == "" && node.Value.Contains("\n"))
							node.ParentNode.RemoveChild(node);
			}
		}
		private XmlElement contents;

		[XmlElement("Field")]
		public List<CommentField> Fields;

		[XmlElement("TagAdded")]
		public string[] TagsAdded;

		[XmlElement("TagRemoved")]
		public string[] TagsRemoved;

		/// <summary>Identifies the comment among all comments: its thread, author and date.</summary>
		[XmlIgnore]
		public string Id
		{
			get { return Thread + "/" + User + "/" + DateStr; }
		}

		[XmlIgnore]
		public VerseRef VerseRef
		{
			get { return new VerseRef(VerseRefStr); }
		}

		[XmlIgnore]
		public IEnumerable<int> TagsAddedIds
		{
			get { return (TagsAdded ?? new string[0]).Select(int.Parse); }
		}

		[XmlIgnore]
		public IEnumerable<int> TagsRemovedIds
		{
			get { return (TagsRemoved ?? new string[0]).Select(int.Parse); }
		}

		/// <summary>
		/// True when the comment changes nothing: no text, no status, no tags and no fields.
		/// </summary>
		[XmlIgnore]
		public bool IsBlank
		{
			get
			{
				return (Contents == null || Contents.InnerText.Trim().Trim('\uFEFF').Trim() == "") &&
					Status == NoteStatus.Unspecified && !TagsAddedIds.Any() && !TagsRemovedIds.Any() &&
					(Fields == null || Fields.Count == 0);
			}
		}

		/// <summary>
		/// Adds text at the end of the comment: in a paragraph of its own, or at the end of the last
		/// paragraph.
		/// </summary>
		public void AddTextToContent(string text, bool newParagraph)
		{
			if (Contents == null)
				Contents = new XmlDocument().CreateElement("Contents");
			XmlElement paragraph = newParagraph ? null : Contents.LastChild as XmlElement;
			if (paragraph == null || paragraph.Name != "p")
				paragraph = (XmlElement)Contents.AppendChild(Contents.OwnerDocument.CreateElement("p"));
			paragraph.AppendChild(Contents.OwnerDocument.CreateTextNode(text));
		}

		public void SetField(string name, string value)
		{
			RemoveField(name);
			if (Fields == null)
				Fields = new List<CommentField>();
			Fields.Add(new CommentField(name, value));
		}

		public void RemoveField(string name)
		{
			if (Fields != null)
				Fields.RemoveAll(f => f.Name == name);
		}

		public int CompareTo(Comment other)
		{
			int result = string.CompareOrdinal(Thread, other.Thread);
			return result != 0 ? result : DateTime.CompareTo(other.DateTime);
		}

		/// <summary>
		/// A copy whose contents, fields and tags can be changed without changing this comment.
		/// </summary>
		public object Clone()
		{
			Comment copy = (Comment)MemberwiseClone();
			if (contents != null)
				copy.contents = (XmlElement)contents.CloneNode(true);
			if (Fields != null)
				copy.Fields = Fields.Select(f => new CommentField(f.Name, f.Value)).ToList();
			copy.TagsAdded = (string[])TagsAdded?.Clone();
			copy.TagsRemoved = (string[])TagsRemoved?.Clone();
			return copy;
		}
	}

	/// <summary>
	/// A named value a comment sets on its thread (assigned user, reply-to user, shared status).
	/// </summary>
	public sealed class CommentField
	{
		public CommentField()
		{
		}

		public CommentField(string name, string value)
		{
			Name = name;
			Value = value;
		}

		[XmlAttribute("Name")]
		public string Name;

		[XmlText]
		public string Value = "";
	}

	/// <summary>
	/// The comments of one file (Comments_&lt;user&gt;.xml), or any set of comments.
	/// </summary>
	[XmlRoot("CommentList")]
	public sealed class CommentList : List<Comment>
	{
		public CommentList()
		{
		}

		public CommentList(IEnumerable<Comment> comments) : base(comments)
		{
		}
	}
}
