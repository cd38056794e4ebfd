using System;
using System.Windows.Forms;

namespace Utilities
{
    public static class ContextMenuStripExtensions
    {
        /// <summary>
        /// Reverse the RTL strings in the menu labels, replacing the ToolStripItem.Text property
        /// Mostly use when car doesn't offer a better solution such as RightToLeft.Yes in Windows forms,
        /// which doesn't work with context menus
        /// </summary>
        public static void ReverseRTLSegmentsInMenuLabels(this ContextMenuStrip menu)
        {
            // Only top-level items are visited. Text is overwritten, so a second call reverses the
            // already reversed labels again.
            foreach (ToolStripItem item in menu.Items)
            {
                if (!String.IsNullOrEmpty(item.Text))
                {
                    item.Text = item.Text.ReverseRTLSegmentsInString();
                }
            }
        }
    }
}
