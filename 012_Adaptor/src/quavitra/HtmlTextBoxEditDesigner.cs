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

	    /// <summary>
	    /// Returning 0 consumes the event and 1 lets the engine's default handling run. Only the
	    /// context menu is taken over.
	    /// </summary>
	    public int PreHandleEvent(int inEvtDispId, IHTMLEventObj pIEventObj)
	    {
		    if (pIEventObj.EventType == "contextmenu")
		    {
			    _textBox.ShowContextMenu();
			    return 0;
		    }
			return 1;
        }

        public int PostHandleEvent(int inEvtDispId, IHTMLEventObj pIEventObj)
        {
            return 1;
        }

        public int TranslateAccelerator(int inEvtDispId, IHTMLEventObj e) {
			if (e.EventType == "keydown")
			{
				// Ctrl+Alt combinations are not treated as zoom keys. A non-zoom Ctrl key falls
				// through to the checks below.
				if (e.CtrlKey && !e.AltKey)
				{
					switch (FormZoomer.InterpretKeyCode((System.Windows.Forms.Keys)e.keyCode))
					{
						case FormZoomer.ZoomAction.ZoomIn:
							_textBox.ZoomLarger();
							return 0;
						case FormZoomer.ZoomAction.ZoomOut:
							_textBox.ZoomSmaller();
							return 0;
						case FormZoomer.ZoomAction.ZoomActual:
							_textBox.ZoomActual();
							return 0;
					}
				}

				// Enter is consumed only when the text box reports it handled it; otherwise the
				// engine processes it.
				if (e.keyCode == 13 && _textBox.EnterPressed())
				{
					return 0;
				}

				if (e.keyCode == 27)
				{
					_textBox.EscapePressed();
					return 0;
				}

				if (e.keyCode == 9)
				{
					// Shift+Tab passes false to move backwards.
					_textBox.Tab(!e.ShiftKey);
					return 0;
				}

				if (e.AltKey && !e.CtrlKey && e.keyCode == 88)
				{
					_textBox.AltX();
					return 0;
				}
			}
            return 1;
        }

        public int PostEditorEventNotify(int inEvtDispId, IHTMLEventObj pIEventObj)
        {
            return 1;
        }

    }
}
