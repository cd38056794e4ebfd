/*
 * Builds the CSS class string that the comment report uses for a tag icon.
 */
using Synozo.ProjectComments.TagIcons;

namespace Synozo.ProjectComments
{
	public class CommentReportXslExtensions
	{
		public static string GetClassName(string status, string scrTextName, string lastTag, string readStatus,
			string conflictStatus)
		{
			string resolvedState = status == "deleted" ? "Resolved" : "Color";
			string unreadStatus = readStatus == TagReadStatus.Unread.ToString() ? " unread" : "";
			if (conflictStatus == "conflict")
				return "tag " + resolvedState + "_CONFLICT_99" + unreadStatus;
			// Example: status "deleted", project "ABC", empty tag, unread gives "tag
			// Resolved_ABC_1 unread"; a conflict gives "tag Color_CONFLICT_99" plus any unread
			// suffix.
			return "tag " + resolvedState + "_" + scrTextName + "_" +
				(string.IsNullOrEmpty(lastTag) ? "1" : lastTag) + unreadStatus;
		}
	}
}
