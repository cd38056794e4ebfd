using System.Collections.Specialized;
using System.Configuration;
using Synozo.ProjectComments;

namespace Synozo.Properties
{
	/// <summary>
	/// The user's settings of this part, kept by the application settings provider between
	/// runs.
	/// </summary>
	public sealed class Settings : ApplicationSettingsBase
	{
		private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

		public static Settings Default
		{
			get { return defaultInstance; }
		}

		/// <summary>Whether a reply to a note is assigned to the user it replies to.</summary>
		[UserScopedSetting]
		[DefaultSettingValue("False")]
		public bool ReplyToNotesEnabled
		{
			get { return (bool)this["ReplyToNotesEnabled"]; }
			set { this["ReplyToNotesEnabled"] = value; }
		}

		/// <summary>Names of the projects last chosen for a note on several texts.</summary>
		[UserScopedSetting]
		public StringCollection CommentEditorForm_MultiTexts
		{
			get { return (StringCollection)this["CommentEditorForm_MultiTexts"]; }
			set { this["CommentEditorForm_MultiTexts"] = value; }
		}

		/// <summary>What the note editor keeps between notes.</summary>
		[UserScopedSetting]
		public CommentEditorFormMemento CommentEditorFormMemento
		{
			get { return (CommentEditorFormMemento)this["CommentEditorFormMemento"]; }
			set { this["CommentEditorFormMemento"] = value; }
		}
	}
}
