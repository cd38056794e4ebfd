using System;
using System.Windows.Forms;
using quavitra;

namespace Adaptor
{
	/// <summary>The events every HTML editor raises, whatever its engine.</summary>
	public interface IHtmlEditorAdaptorEvents
	{
		event HtmlNavigateEventHandler Navigate;
		event ReadyStateChangedHandler ReadyStateChanged;
		event UpdateUIHandler UpdateUI;
		event HtmlKeyPressHandler HtmlKeyPress;
		event HtmlEventHandler HtmlEvent;
		event BeforeNavigateEventHandler BeforeNavigate;
		event BeforeShortcutEventHandler BeforeShortcut;
		event BeforePasteHandler BeforePaste;
		event EventHandler ContentChanged;
		event DragEnteredHandler DragEntered;
		event GetDropTypeHandler GetDropType;
		event DragDropStartedHandler DragDropStarted;
		event DragLeavedHandler DragLeaved;
	}

	/// <summary>
	/// The control hosting an engine: the engine calls these to raise the host's own WinForms
	/// mouse events.
	/// </summary>
	public interface IManuallyInvokedEventForwarder
	{
		void InvokeOnDoubleClick();
		void InvokeOnMouseDown(MouseEventArgs e);
		void InvokeOnMouseUp(MouseEventArgs e);
		void InvokeOnMouseMove(MouseEventArgs e);
	}

	/// <summary>How an editor cuts, copies, pastes and deletes its selection.</summary>
	public interface IHtmlEditorCopyPaste
	{
		bool Copy();
		bool Paste();
		bool Cut();
		void DeleteSelection();
	}
}
