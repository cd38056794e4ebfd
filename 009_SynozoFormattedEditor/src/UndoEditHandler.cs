/*
 * Maps Ctrl+Z to undo and Ctrl+Y to redo on the editor control during key-down events, and returns
 * S_OK for those keys so they count as handled.
 */
using System.Windows.Forms;
using quavitra;

namespace Synozo.FormattedEditor
{
	public class UndoEditHandler : BasicEditHandler
	{
		private bool enabled = true;

		public UndoEditHandler(FormattedEditorControl editorControl)
			: base(editorControl)
		{
		}

		public override int TranslateAccelerator(int inEvtDispId, IHTMLEventObj e)
		{
			if (enabled && e.EventType == "keydown")
			{
				if ((Keys)e.keyCode == Keys.Z && e.CtrlKey && !e.AltKey)
				{
					Undo();
					return HRESULT.S_OK;
				}

				if ((Keys)e.keyCode == Keys.Y && e.CtrlKey && !e.AltKey)
				{
					Redo();
					return HRESULT.S_OK;
				}
			}

			// Any other key, or Ctrl+Alt combinations, yields S_FALSE and goes on to default
			// handling.
			return HRESULT.S_FALSE;
		}

		private void Undo()
		{
			if (editorControl.CanUndo)
				editorControl.Undo();
		}

		private void Redo()
		{
			if (editorControl.CanRedo)
				editorControl.Redo();
		}
	}
}
