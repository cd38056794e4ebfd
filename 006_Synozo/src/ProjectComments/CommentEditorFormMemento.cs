using Synozo.UsfmDiff;
using Utilities;

namespace Synozo.ProjectComments
{
	/// <summary>
	/// What the note editor keeps between notes (in the user's settings): the language and the
	/// assignment last chosen for each project, the last consultant notes project, and the layout
	/// of its verse differences pane.
	/// </summary>
	public class CommentEditorFormMemento
	{
		public SerializableDictionary<string, string> ProjectLanguageChoices;
		public SerializableDictionary<string, string> ProjectAssignments;
		public string LastConsultantNoteProject;
		public bool ShowVerseDifferences;
		public int SplitterPosition;
		public DiffChangeStyle DiffChangeStyle;
		public bool IsTwoPane;
		public double Zoom = 1.0;
	}
}
