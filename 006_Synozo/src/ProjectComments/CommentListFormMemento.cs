/*
 * Holds the saved state of a comment list window (its texts, scrolling group, reference, zoom,
 * filter and ordering settings) and reports the form type it restores and a localized title.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NetLoc;
using Synozo.SynozoWindows;
using Utilities;

namespace Synozo.ProjectComments
{
	public class CommentListFormMemento : WindowMemento
	{
		public List<string> ScrTextNames;
		public string ScrollingGroup = "A";
		public VerseRef VerseRef = new VerseRef();
		public double Zoom = 1.0;
		public Enum<NoteType> TypeFilter; // All, Notes, Reviewer Notes, etc.
		public string Scope;              // Current vs. all
		public string Types;              // Annotations/Excluded
		public string Order;              // Verse order, date, assigned

		public override string WindowType
		{
			get { return typeof(CommentListForm).AssemblyQualifiedName; }
		}

		public override string LocalizedName()
		{
			// Joins the text names with slashes, so names X and Y give "Comment window for X/Y";
			// ScrTextNames must be set before this is called.
			return string.Format(Localizer.Str("Comment window for {0}"), string.Join("/", ScrTextNames.ToArray()));
		}
	}
}
