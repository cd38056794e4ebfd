using System.Windows.Forms;
using Utilities.Winforms;

namespace quavitra
{
	/// <summary>
	/// Temporary designer implementation until the full one is worked out
	/// </summary>
	public class HtmlEditableComboBoxEditDesigner : IHTMLEditDesigner
	{
		private readonly HtmlEditableComboBox _comboBox;

		public HtmlEditableComboBoxEditDesigner (HtmlEditableComboBox htmlTextBox)
		{
			_comboBox = htmlTextBox;
		}

		/// <summary>
		/// Only the context menu is taken over here. Every other event returns 1, so the browser
		/// handles it as usual.
		/// </summary>
		public int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			if (e.EventType == "contextmenu")
			{
				_comboBox.ShowContextMenu();

				// Tell WebBrowser the command has been handled.
				return HRESULT.S_OK;
			}
			// Return values of 0 indicate success. Return values of 1 indicate failure.
			return HRESULT.S_FALSE;
		}

		/// <summary>
		/// Always returns 1, so nothing is handled after the event.
		/// </summary>
		public int PostHandleEvent(int inEvtDispId, IHTMLEventObj pIEventObj)
		{
			return HRESULT.S_FALSE;
		}

		public int TranslateAccelerator(int inEvtDispId, IHTMLEventObj e)
		{
			// Return values of 0 indicate success. Return values of 1 indicate failure.
			if (e.EventType == "keydown")
			{
				// Zoom keys are tested first. A Ctrl key the zoomer doesn't map falls through to
				// the Tab, Enter and Ctrl+F checks below.
				if (e.CtrlKey && !e.AltKey)
				{
					switch (FormZoomer.InterpretKeyCode((Keys) e.keyCode))
				{
					case FormZoomer.ZoomAction.ZoomIn:
						_comboBox.ZoomLarger();
						return HRESULT.S_OK;
					case FormZoomer.ZoomAction.ZoomOut:
						_comboBox.ZoomSmaller();
						return HRESULT.S_OK;
					case FormZoomer.ZoomAction.ZoomReset:
						_comboBox.ZoomActual();
						return HRESULT.S_OK;
				}
			    }
				if (e.keyCode == 9) // tab
				{
					// Passes false when Shift is held.
					_comboBox.Tab(!e.ShiftKey);
					return HRESULT.S_OK;
				}
				if (e.AltKey && (e.CtrlKey == false) && (e.keyCode == 88))
				{
					_comboBox.AltX();
					return HRESULT.S_OK;
				}
				// Enter is consumed only when the combo box reports it handled it. Otherwise 1
				// lets the browser handle it.
				if ((e.keyCode == 13) && (_comboBox.EnterPressed()))
				{
					return HRESULT.S_OK;
				}
				if ((e.CtrlKey == true) && (e.AltKey == false) && (e.keyCode == 70))
				{
					// swallow Ctrl+F rather than let IE have its way
					return HRESULT.S_OK;
				}
			}
			// Return values of 0 indicate success. Return values of 1 indicate failure.
			return HRESULT.S_FALSE;
		}

		/// <summary>
		/// Always returns 1.
		/// </summary>
		public int PostEditorEventNotify(int inEvtDispId, IHTMLEventObj pIEventObj)
		{
			return HRESULT.S_FALSE;
		}
	}
}
