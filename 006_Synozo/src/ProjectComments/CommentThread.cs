using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using NetLoc;
using Synozo.ProjectComments.TagIcons;
using Utilities;
using Trace = System.Diagnostics.Trace;

namespace Synozo.ProjectComments
{
	/// <summary>
	/// This class allows us to manage a group of comments that are related to one another.  They share a common
	/// starting verse and position, and are actually related to one another, i.e. they are replies or descendants of
	/// the first comment.  When we put them in this class we can manipulate the entire thread, and we're guaranteed
	/// that we don't have inadvertently picked up a random comment from some other thread.
	/// </summary>
	[Serializable]
	public sealed class CommentThread
	{
        [XmlIgnore]
        public ScrText ContextScrText
        {
            get
            {
                // A null ContextScrTextName falls back to the thread's own project, so notes made
                // without a separate context text resolve against ScrTextName.
                string uniqueName = ContextScrTextName;
                if (uniqueName == null)
                {
                    uniqueName = ScrTextName;
                }
                return ScrTextCollection.Get(uniqueName);
            }
            // Only the name is stored; the getter looks the project up again by name on every
            // read.
            set { ContextScrTextName = value.Name; }
        }

		public string ContextScrTextName
		{
			get; set;
		}

        [XmlIgnore]
        public ScrText ScrText
        {
            get { return ScrTextCollection.Get(ScrTextName); }
            set { ScrTextName = value.Name; }
        }

		public string ScrTextName
		{
			get; set;
		}

		public string Id
		{
            // Comments[0] is read unchecked, so this and the other first-comment properties throw
            // on an empty thread.
            get { return Comments[0].Thread; }
		}

		/// <summary>
		/// Returns the most recently added comment.
		/// </summary>
		public Comment LastComment
		{
			get { return Comments[Comments.Count - 1]; }
		}

		public string OriginalVerseText
		{
            get { return string.IsNullOrEmpty(Comments[0].Verse) ? "" : Comments[0].Verse; }
		}

		/// <summary>
		/// Gets the verse reference of where this note first appeared.
		/// </summary>
		public VerseRef VerseRef
		{
			get
            {
                VerseRef verseRef = Comments[0].VerseRef.Clone();

                // Make sure the versification is used from the original that
                // created this note, since the reference was stored without the
                // versification.
                verseRef.Versification = ScrText.Versification;

                return verseRef;
            }
		}

		public DateTimeOffset CreationDate
		{
            get { return Comments[0].DateTime; }
		}

		/// <summary>
		/// Gets the subtype of the note, determined by checking the status of the last comment.
		/// </summary>
		public Enum<NoteStatus> Status
		{
			get
			{
				// Look up the list to find the most recent comment that has a status (they should all have one,
				// but we'll check, just in case)
				for (int i = Comments.Count - 1; i >= 0; --i)
					if (Comments[i].Status != NoteStatus.Unspecified)
						return Comments[i].Status;

				// This shouldn't happen - return something.
				Trace.TraceWarning("Thread " + Id + " should not have an unspecified status");
				return NoteStatus.Todo;
			}
		}

		/// <summary>
		/// Gets the thread type; currently the type of the first comment in the thread gives the type
		/// for the entire thread.
		/// </summary>
		public Enum<NoteType> Type
		{
			get { return Comments[0].Type; }
			// The setter does nothing; it exists so XmlSerializer writes Type, and any value read
			// back from XML is dropped in favour of the first comment's type.
			set { }		// Stupid hack to let the XmlSerializer see this property
		}

        [XmlIgnore]
        public string SharedStatus
        {
            get
            {
                var field = FindMostRecentInstanceOfField("shared");
                return field == null ? "" : field.Value;
            }
            set
            {
                SetFieldOnLastComment("shared", value);
            }
        }

        public static readonly string reviewedUser = Localizer.Str("(Reviewed)");

        public string AssignedUser
        {
            get
            {
                // Find the latest instance of a comment with a specified assigned user field
                var field = FindMostRecentInstanceOfField("assigned");
                if (field != null && field.Value != null)
                    return field.Value;

                // If we didn't find one, see if we need to infer one (currently only based on being resolved)
                return Status == NoteStatus.Done ? reviewedUser : "";
            }
            set
            {
                // Comment author sets assigned user, using last comment for this.
                // Store the assignment in a new field of the latest comment
                SetFieldOnLastComment("assigned", value);
            }
        }

        public string ReplyToUser
        {
            get
            {
                // Find the latest instance of a comment with a specified replyto user field
                var field = FindMostRecentInstanceOfField("replyto");
                if (field != null && field.Value != null)
                    return field.Value;

                // If we didn't find one, see if we need to infer one (currently only based on being resolved)
                return Status == NoteStatus.Done ? teamUser : "";
            }
            set
            {
                // Comment author sets replyto user, using last comment for this.
                // Store the replyto user in a new field of the latest comment
                SetFieldOnLastComment("replyto", value);
            }
        }

		/// <summary>
		/// Reconstitutes the scripture selection from the stored data.  This will be used normally right after
		/// thread creation.
		/// </summary>
        [XmlIgnore]
		public ScriptureSelection ScriptureSelection
		{
			get
			{
				// Note that unlike with the comment, the thread always has just one scripture selection
                var selection = new ScriptureSelection(VerseRef, Comments[0].SelectedText,
                    Comments[0].StartPosition, Comments[0].ContextBefore, Comments[0].ContextAfter);

				return selection;
			}
		}

        /// <summary>
        /// Gets whether or not this comment is a consultant note.
        /// </summary>
        public bool IsConsultantNote
        {
            get
            {
                // A thread whose project name is missing or no longer found in ScrTextCollection
                // counts as an ordinary note.
                if (string.IsNullOrEmpty(ScrTextName) || ScrText == null)
                    return false;

                return ScrText.TranslationInfo.Type == ProjectType.ConsultantNotes ||
                        ScrText.TranslationInfo.Type == ProjectType.GlobalConsultantNotes;
            }
            set { }     // Hack for serialization
        }

	    /// <summary>
        /// Returns whether the current user can provide the needed user action to resolve - 
        /// the current user must be the original commenter, or a project administrator.
        /// </summary>
        public bool CanCurrentUserResolve
        {
            get
            {
                // Allow if this is not a thread needing creator to resolve,
                // or if the current user is that creator.
                if (!ThreadNeedsCreatorResolve || SynozoUser.UserName == Comments[0].User)
                    return true;

                // If we're a project administrator, we always have rights
                return ProjectUser.AmAdministrator(ScrText, false);
            }
        }

        /// <summary>
        /// Returns whether any tag on this thread requires the original creator to resolve it.
        /// </summary>
        public bool ThreadNeedsCreatorResolve
        {
            get
            {
                // If we have a tag that requires original creator to resolve, we don't allow a change
                var tags = CommentTags.Get(ScrTextName);
                // tags.Get(id) is dereferenced directly, so every id from TagIds, including the
                // default 1, needs an entry in the project's tag list.
                if (TagIds.Any(id => tags.Get(id).CreatorResolve))
                    return true;
                return false;
            }
        }

        public TagIconType IconType
        {
            get
            {
                if (Status == NoteStatus.Deleted)
                    return TagIconType.Resolved;

                string user = AssignedUser;
                if (user == teamUser)
                    return TagIconType.Color;

                // Colour means assigned to the team, to the current user, or to nobody; anything
                // else, including the reviewed marker, is grayed.
                return user == SynozoUser.UserName || user == "" ? TagIconType.Color : TagIconType.Grayed;
            }
            set { }     // Hack for serialization
        }

        public TagReadStatus ReadStatus
        {
            get
            {
                // No thread, so consider read
                if (string.IsNullOrEmpty(ScrTextName) || ScrText == null)
                    return TagReadStatus.Read;
                // Consultant Notes are always read - we don't track reading them.
                if (ProjectTypeExtensions.IsNoteType(ScrText.TranslationInfo.Type))
                    return TagReadStatus.Read;
                // A thread is fully read only if we've seen everything in it.
                return ThreadStatus.IsThreadRead(this) ? TagReadStatus.Read : TagReadStatus.Unread;
            }
            set { }     // Hack for serialization
        }

	    /// <summary>
		/// Returns a copy of this thread
		/// </summary>
		public CommentThread Clone()
		{
			CommentThread thread = new CommentThread();
            thread.ScrTextName = ScrTextName;
			thread.ContextScrTextName = ContextScrTextName;
			// Only the list is copied; both threads refer to the same Comment objects, so field
			// edits through the clone show in the original.
			thread.Comments = new CommentList(Comments);
			return thread;
		}

		public string GetLastSavedVerseText(bool ignoreLastComment)
		{
			// Skipping the last comment lets a caller compare with the verse text saved before the
			// newest reply; with one comment and ignoreLastComment the loop starts at -1 and
			// returns "".
			for (int i = Comments.Count - (ignoreLastComment ? 2 : 1); i >= 0; --i)
			{
				if (!String.IsNullOrEmpty(Comments[i].Verse))
					return Comments[i].Verse;
			}
			return "";
		}

        public Comment GetLastAssignmentComment()
        {
            for (int i = Comments.Count - 1; i >= 0; --i)
            {
                if (Comments[i].Fields != null)
                {
                    var field = Comments[i].Fields.FirstOrDefault(f => f.Name == "assigned");
                    if (field != null)
                        return Comments[i];
                }
            }
            return null;
        }

		public string ToXml()
		{
			StringWriter sw = new StringWriter();
			XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
			// An empty prefix mapped to an empty namespace stops XmlSerializer from adding the xsi
			// and xsd declarations to the root.
			ns.Add(string.Empty, string.Empty); // don't write any namespace attributes to the XML
            ser.Serialize(sw, this, ns);
			return sw.ToString();
		}

		public void ToXml(XmlWriter xw)
		{
			XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
			ns.Add(string.Empty, string.Empty); // don't write any namespace attributes to the XML
			ser.Serialize(xw, this, ns);
		}

		public static CommentThread FromXml(string xml)
		{
			CommentThread result;
			try
			{
				result = (CommentThread) ser.Deserialize(new StringReader(xml));
			}
			catch (Exception)
			{
				Trace.TraceError("Deserialization of CommentThread failed, source string = " + xml);
				// Rethrown after logging so callers still see the failure with its original stack.
				throw;
			}

			return result;
		}

		/// <summary>
		/// Runs lazily, so each enumeration walks the comments again; Any() stops at the first id
		/// yielded.
		/// </summary>
		public IEnumerable<int> TagIds
		{
			get
			{
				HashSet<int> ids = new HashSet<int>();
				bool addedTag = false;

				// Iterate the list in reverse order, to find each comment that changed tags
				// This will find the latest tag very quickly if there is one
				for (int i = Comments.Count - 1; i >= 0; --i)
				{
					var comment = Comments[i];

					// Find any tags added in this comment that we don't already know about from a later comment
					foreach (var id in comment.TagsAddedIds)
					{
						// An id already in the set was either yielded from a later comment or
						// removed by one, so an earlier add of it no longer counts.
						if (ids.Contains(id))
							continue;
						addedTag = true;
						yield return id;
						ids.Add(id);
					}

					// Find any tags removed, and update our set so we don't use them earlier
					foreach (var id in comment.TagsRemovedIds)
					{
						// Marking removed ids as seen keeps earlier comments from reviving a tag a
						// later comment took away. Example: comment 0 adds 3, comment 1 removes 3,
						// so 3 is not yielded.
						ids.Add(id);
					}
				}

				// Use id 1 if we didn't find any other ones
				if (!addedTag)
					yield return 1;
			}
		}

		public bool IsTaggedWith(CommentTag tag)
		{
			// Iterate the list in reverse order, to find each comment that changed tags
			// This will find the latest tag very quickly if there is one
			for (int i = Comments.Count - 1; i >= 0; --i)
			{
				var comment = Comments[i];

				// Find any tags added in this comment
				if (comment.TagsAddedIds.Any(id => id == tag.Id))
					return true;

				// If the tag was removed in this comment, it is no longer present
				if (comment.TagsRemovedIds.Any(id => id == tag.Id))
					return false;
			}

			return false;
		}

		public bool MeetsSearchCriteria(string search, string unassignedUserValue, string teamUserValue)
		{
			bool foundIt = false;

			if (String.IsNullOrEmpty(search))
				return true;

			// Runs of whitespace collapse to one space, so a search of only whitespace becomes " "
			// and is still non-empty for the index below.
			search = SimplifyWhitespace(search);

			// Is the search requesting that we are tagged with a tag?
			if (search[0] == '=')
				return MeetsTagSearchCriteria(search);

			// Is the search requesting that we are assigned to some user?
			// If so, only search on that criterion, since this search will yield a small set of results and is very targeted.
			if (search[0] == '>')
			{
				string name = search.Substring(1);

				// Names matching the caller's unassigned or team labels are exact tests and return
				// at once, even when false.
				if (name == unassignedUserValue)   // For searching for unassigned notes
					return this.AssignedUser == "";
				if (name == teamUserValue)
					return this.AssignedUser == teamUser;

				// See if this thread assignment conatins that text
				if (this.AssignedUser.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)
					return true;
			}

            // See if search matches any translator defined tag
            var tags = CommentTags.Get(ScrTextName);
            // TagIds always yields at least one id, so a thread with no tags can still match by
            // the name of tag 1.
            if (tags != null && TagIds.Select(tagId => tags.Get(tagId)).Any(tag => tag.Name.IndexOf
                (search, StringComparison.OrdinalIgnoreCase) >= 0))
                return true;

            foreach (var comment in Comments)
            {
                // Look for the search string in the selected text, case insensitive
                if (comment.SelectedText != null && SimplifyWhitespace(comment.SelectedText).
                    IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    foundIt = true;
                    break;
                }

                // Look for the search string in the comment author, case insensitive
                if (SimplifyWhitespace(comment.User).IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    foundIt = true;
                    break;
                }

                // Look for the search string in the comment body text, case insensitive
                if (comment.Contents != null && SimplifyWhitespace(comment.Contents.InnerText).
                    IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    foundIt = true;
                    break;
                }
            }

            return foundIt;
        }

		private bool MeetsTagSearchCriteria(string search)
		{
			// Tags are only present in the latest comment's text, <tags><tag id="x" />
			var comments = new List<Comment>(Comments);
			comments.Reverse();
			foreach (var comment in comments)
			{
				if (comment.Contents != null)
				{
					// Lower-cased before matching; the search string is compared ignoring case.
					var tagSection = comment.Contents.InnerText.ToLowerInvariant();
					var tagMatch = tagInCommentRegex.Match(tagSection);
					if (tagMatch.Success)
					{
						var tag = tagMatch.ToString().Trim();
						// Only the first regex match in the newest comment with contents is
						// compared; older comments are never looked at once a match is found.
						return string.Equals(search.Substring(1).Trim(), tag.Substring(1).Trim(), StringComparison.OrdinalIgnoreCase);
					}
				}
			}
			return false;
		}


        /// <summary>
        /// Taking IEnumerable&lt;char&gt; lets both strings and XML inner text go through without a
        /// copy.
        /// </summary>
        private static string SimplifyWhitespace(IEnumerable<char> s)
        {
            StringBuilder sb = new StringBuilder();
            bool skipping = false;
            foreach (char c in s)
            {
                if (Char.IsWhiteSpace(c))
                {
                    if (!skipping)
                    {
                        sb.Append(" ");
                        skipping = true;
                    }
                }
                else
                {
                    sb.Append(c);
                    skipping = false;
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Find the last example mentioning the field by searching the list in descending order for the first
        /// occurrence.  If found, return a CommentField with the information we found.
        /// Returns null if no field found.
        /// </summary>
        private CommentField FindMostRecentInstanceOfField(string fieldName)
        {
            // Search the history list for the latest usage of the field
            for (int i = Comments.Count - 1; i >= 0; --i)
            {
                if (Comments[i].Fields != null)
                {
                    // Only the first field with the name in a comment is used; duplicates later in
                    // the same list are ignored.
                    var field = Comments[i].Fields.FirstOrDefault(f => f.Name == fieldName);
                    if (field != null)
                        return field;
                }
            }

            return null;
        }

        private void SetFieldOnLastComment(string fieldName, string value)
        {
            // Get the field list from the latest comment, or start one.
            // Since we have to assign it back anyway, we keep it in a variable.
            var fieldList = LastComment.Fields ?? new List<CommentField>();
            var field = fieldList.FirstOrDefault(c => c.Name == fieldName);
            if (field == null)
            {
                // Create a field on the last comment if needed
                field = new CommentField(fieldName, "");
                fieldList.Add(field);
            }

            // Put the value on the found or new field
            field.Value = value;

            // Re-assign the list of comment fields, just to make that path explicit
            LastComment.Fields = fieldList;
        }

        /// <summary>
		/// Ordered list of <see cref="Comment"/> objects.
		/// </summary>
		/// <remarks><para>New comments are added to the end of the list.</para></remarks>
		[XmlElement("Comment", typeof(Comment))]
		public List<Comment> Comments = new List<Comment>();

        private static readonly XmlSerializer ser = Memento.CreateXmlSerializer(typeof(CommentThread));

		/// <summary>
		/// Matches '=' (the tag search's mark) followed by a non-space run, with optional whitespace
		/// before and between; the match keeps its leading whitespace until trimmed.
		/// </summary>
		private static readonly Regex tagInCommentRegex = new Regex(@"\s*=\s*\S+");

		/// <summary>
		/// An id value that the user left blank (as opposed to selecting "<Unassigned>" from the list).
		/// </summary>
		public const string unassignedUser = "";
		public const string teamUser = "Team";
	}
}
