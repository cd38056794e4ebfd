/*
 * Wraps a new VerseControl in a ToolStripControlHost so it can sit in tool, menu and status
 * strips, and exposes the hosted control as VerseControl.
 */
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Synozo
{
	[ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip |
		ToolStripItemDesignerAvailability.MenuStrip | ToolStripItemDesignerAvailability.StatusStrip)]
	public class ToolStripVerseControl : ToolStripControlHost
	{
		public ToolStripVerseControl() : base(new VerseControl())
		{
		}

		public VerseControl VerseControl
		{
			get { return Control as VerseControl; }
		}
	}
}
