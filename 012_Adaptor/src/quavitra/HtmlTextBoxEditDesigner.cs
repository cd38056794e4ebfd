/*
 * Routes editor events for an HtmlTextBox: a context-menu request and certain keydown combinations
 * are passed to the text box and answered with S_OK, which marks the event as handled. Every other
 * event returns S_FALSE, so the editor goes on with its normal handling.
 */
using Utilities.Winforms;

namespace quavitra
{
    public class HtmlTextBoxEditDesigner : IHTMLEditDesigner
    {
	    private readonly HtmlTextBox _textBox;

	    public HtmlTextBoxEditDesigner(HtmlTextBox htmlTextBox)
	    {
		    _textBox = htmlTextBox;
	    }

	    public int PreHandleEvent(int inEvtDispId, IHTMLEventObj pIEventObj)
	    {
		    if (pIEventObj.EventType == "contextmenu")
		    {
			    _textBox.ShowContextMenu();
			    return HRESULT.S_OK;
		    }
			return HRESULT.S_FALSE;
        }

        public int PostHandleEvent(int inEvtDispId, IHTMLEventObj pIEventObj)
        {
            return HRESULT.S_FALSE;
        }

        /// <summary>
        /// Zoom shortcuts are checked first and only when Ctrl is held without Alt; a key that
        /// FormZoomer does not map falls through to the checks below.
        /// </summary>
        public int TranslateAccelerator(int inEvtDispId, IHTMLEventObj e) {
			if (e.EventType == "keydown")
			{
				if (e.CtrlKey && !e.AltKey)
				{
					switch (FormZoomer.InterpretKeyCode((System.Windows.Forms.Keys)e.keyCode))
					{
						case FormZoomer.ZoomAction.ZoomIn:
							_textBox.ZoomLarger();
							return HRESULT.S_OK;
						case FormZoomer.ZoomAction.ZoomOut:
							_textBox.ZoomSmaller();
							return HRESULT.S_OK;
						case FormZoomer.ZoomAction.ZoomActual:
							_textBox.ZoomActual();
							return HRESULT.S_OK;
					}
				}

				// Enter counts as handled only when EnterPressed returns true; otherwise the
				// editor processes it as usual.
				if (e.keyCode == 13 && _textBox.EnterPressed())
				{
					return HRESULT.S_OK;
				}

				if (e.keyCode == 27)
				{
					_textBox.EscapePressed();
					return HRESULT.S_OK;
				}

				if (e.keyCode == 9)
				{
					// Tab is always consumed; the flag passed is true unless Shift is held.
					_textBox.Tab(!e.ShiftKey);
					return HRESULT.S_OK;
				}

				if (e.AltKey && !e.CtrlKey && e.keyCode == 88)
				{
					_textBox.AltX();
					return HRESULT.S_OK;
				}
			}
            return HRESULT.S_FALSE;
        }

        public int PostEditorEventNotify(int inEvtDispId, IHTMLEventObj pIEventObj)
        {
            return HRESULT.S_FALSE;
        }

    }
}
