/*
 * Changes the editor control's zoom from Ctrl-key shortcuts during key-down events, with
 * FormZoomer deciding which key means zoom in, out or reset; the Enabled property can switch this
 * off.
 */
using System.Windows.Forms;
using quavitra;
using Utilities.Winforms;

namespace Synozo.FormattedEditor
{
	public class ZoomEditHandler : BasicEditHandler
	{
		private bool enabled = true;

		public ZoomEditHandler(FormattedEditorControl editorControl)
			: base(editorControl)
		{
		}

		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		public override int TranslateAccelerator(int inEvtDispId, IHTMLEventObj e)
		{
			if (enabled && e.EventType == "keydown" && e.CtrlKey && !e.AltKey)
			{
				switch (FormZoomer.InterpretKeyCode((Keys)e.keyCode))
				{
					case FormZoomer.ZoomAction.ZoomIn:
						// Each step is a factor of 1.1, so two zoom-ins from 1.0 give 1.21, and
						// one zoom-out divides back to 1.1.
						editorControl.Zoom *= 1.1;
						return HRESULT.S_OK;
					case FormZoomer.ZoomAction.ZoomOut:
						editorControl.Zoom /= 1.1;
						return HRESULT.S_OK;
					case FormZoomer.ZoomAction.ZoomReset:
						editorControl.Zoom = 1.0;
						return HRESULT.S_OK;
				}
			}
			return HRESULT.S_FALSE;
		}
	}
}
