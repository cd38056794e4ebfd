using System.Xml.Serialization;

namespace Synozo.ScriptureEditor
{
	/// <summary>
	/// A view's settings, read by XmlSerializer from the view's "Name.xml". A setting the file
	/// leaves out keeps the value given here, that of a plain editable view.
	/// </summary>
	[XmlRoot("ScriptureViewSettings")]
	public class ScriptureViewSettings
	{
		/// <summary>Views shown in panes beside this one, or null.</summary>
		[XmlArrayItem("SecondaryView")]
		public SecondaryViewSetting[] SecondaryViews;

		/// <summary>Whether the project's mapping tables apply to text read and written.</summary>
		public bool DoMapping = true;

		/// <summary>Whether runs of spaces and line ends are kept as they are.</summary>
		public bool PreserveWhitespace;

		/// <summary>Whether a backslash opens the list of markers.</summary>
		public bool UseMarkerPopup = true;

		/// <summary>Whether Enter starts a new paragraph marker instead of a line break.</summary>
		public bool SmartEnter = true;

		public bool AllowsEnter = true;

		public bool AllowsBackslash = true;

		/// <summary>Whether only the parts marked "editabletext" can be edited.</summary>
		public bool PartiallyEditableText;

		/// <summary>Whether the whole page is shown read-only.</summary>
		public bool BodyReadonly;

		/// <summary>Whether a number typed and followed by a space becomes a verse marker.</summary>
		public bool AutoVerseNumbers;

		/// <summary>Whether annotation sources (such as project notes) mark the text.</summary>
		public bool AllowsAnnotations = true;

		public bool AllowsUsfmInsert = true;

		public bool AllowsInsertVerseNumbers = true;

		public bool AllowsInsertNotes = true;
	}

	/// <summary>
	/// A secondary pane of a view: the view it shows, on which side, and whether it starts
	/// collapsed.
	/// </summary>
	public class SecondaryViewSetting
	{
		public enum Orientations
		{
			/// <summary>Below the main pane.</summary>
			Horizontal,
			/// <summary>Beside the main pane.</summary>
			Vertical
		}

		public string Name;

		public Orientations Orientation;

		public bool Collapsed;
	}
}
