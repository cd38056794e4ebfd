using System;
using System.Windows.Forms;
using Synozo.ProjectComments.TagIcons;
using Utilities;

namespace Synozo.ProjectComments
{
	/// <summary>
	/// Pops up the tags of a project (icon and name), the current one checked, to choose the tag of
	/// a note. Choosing one raises TagChosen and closes the drop down.
	/// </summary>
	public class CommentTagDropDown : ToolStripDropDown
	{
		public event Action<CommentTag> TagChosen;

		public CommentTagDropDown(CommentTags tags, int currentTagId)
		{
			Enum<ProjectType> projectType = ScrTextCollection.Get(tags.ScrTextName).TranslationInfo.Type;
			foreach (CommentTag tag in tags.Tags)
			{
				CommentTag itemTag = tag;
				var item = new ToolStripMenuItem(tag.Name, TagIconManager.GetIcon(tag.Icon, projectType).ColorIcon);
				item.Checked = tag.Id == currentTagId;
				item.Click += (sender, e) =>
				{
					Close();
					if (TagChosen != null)
						TagChosen(itemTag);
				};
				Items.Add(item);
			}
		}
	}
}
