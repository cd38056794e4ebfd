namespace Synozo.FormattedEditor
{
	using System;
	using System.Linq;
	using Adaptor;
	using quavitra;

	/// <summary>
	/// Allows CTRL+C, CTRL+X and CTRL+V to call the given copy, cut
	/// and paste actions from within the web browser.
	/// </summary>
	public class CopyPasteEditHandler : BasicEditHandler
	{
		private Action copyAction;
		private Action cutAction;
		private Action pasteAction;

		public CopyPasteEditHandler(FormattedEditorControl editorControl, Action copyAction, Action cutAction, Action pasteAction) : base(editorControl)
		{
			this.copyAction = copyAction;
			this.cutAction = cutAction;
			this.pasteAction = pasteAction;
		}

		public override int TranslateAccelerator(int inEvtDispId, IHTMLEventObj e)
		{
			// Only key-down is checked, so each shortcut fires once per press; Alt is excluded so
			// Ctrl+Alt combinations, such as AltGr input, still reach the editor.
			if (e.EventType == "keydown")
			{
				if (e.keyCode == 67 && e.CtrlKey && !e.AltKey) // CTRL+C
				{
					copyAction();
					// Returning 0 keeps the browser from also running its own clipboard command.
					return HRESULT.S_OK;
				}
					
				if (e.keyCode == 88 && e.CtrlKey && !e.AltKey) // CTRL+X
				{
					cutAction();
					return HRESULT.S_OK;
				}

				if (e.keyCode == 86 && e.CtrlKey && !e.AltKey) // CTRL+V
				{
					pasteAction();
					return HRESULT.S_OK;
				}
			}

			// Every other key is left to the editor.
			return HRESULT.S_FALSE;
		}
	}
}
