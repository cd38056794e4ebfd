/*
 * Static pass-through to the application's default settings object. It reads and writes a comment
 * editor memento and a reply flag. Reset restores the defaults, and Save persists through
 * SafeSave.
 */
using Synozo.ProjectComments;
using Synozo.Properties;
using Utilities.Extensions;

namespace Synozo.SharedSettings
{
	public class SynozoSharedSettingsAccessor
	{
		public static void Reset()
		{
			Settings.Default.Reset();
		}
		public static Synozo.ProjectComments.CommentEditorFormMemento CommentEditorFormMemento
		{
			get { return Settings.Default.CommentEditorFormMemento; }
			set { Settings.Default.CommentEditorFormMemento = value; }
		}
		public static bool ReplyToEnabled
		{
			get { return Settings.Default.ReplyToNotesEnabled; }
			set { Settings.Default.ReplyToNotesEnabled = value; }
		}

		public static void Save()
		{
			Settings.Default.SafeSave();
		}
	}
}
