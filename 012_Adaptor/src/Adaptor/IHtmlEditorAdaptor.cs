/*
 * Declares the contract for an HTML editing surface hosted in a Windows Forms control. It covers
 * loading and reading the document, clipboard and selection formatting, drag-and-drop queries,
 * window-procedure hooks, and settings for editing behaviour. Together with the members it
 * inherits from IHtmlEditorAdaptorEvents, it lets callers work with any implementing editor
 * through one type.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Utilities;

namespace Adaptor
{
	public interface IHtmlEditorAdaptor : IHtmlEditorAdaptorEvents
	{
		/// <summary>
		/// Accepts any quavitra.IHTMLEditDesigner. HtmlEditableComboBoxEditDesigner is one such
		/// designer: its handlers return S_OK for the keys and menus it consumes and S_FALSE for
		/// everything else.
		/// </summary>
		void SetEditDesigner(quavitra.IHTMLEditDesigner ds);
		void LoadDocument(string documentVal);
		bool ActivateDocument();
		bool Cut();
		bool Copy();
		bool Paste();
		void DeleteSelection();

		string GetDocumentSource();
		void Print(bool bPreview);

		bool SetSelectionBold();
		bool SetSelectionItalic();
		bool SetDefaultFont();

		bool OnDragStarted();
		/// <summary>
		/// Both drag queries take the dragged data and a point in screen coordinates, and answer
		/// with the DragDropEffects for a drop at that point.
		/// </summary>
		DragDropEffects OnDragEntered(DataObject dataObject, Point screenPoint);
		void OnDragLeave();
		DragDropEffects OnGetDropType(DataObject dataObject, Point screenPoint);
		void SetupWndProc();
		void ReleaseWndProc();
		void Uninitialize();
		void InvokeUpdateUI(quavitra.IHTMLElement ae);
		void OnBeforePaste(quavitra.BeforePasteArgs e);
		void OnBeforeNavigate(quavitra.BeforeNavigateEventArgs e);
		void ReadyStateChangeActions(quavitra.IHTMLEventObj o);
		/// <summary>
		/// The event object is passed by ref, so an implementation can replace the caller's
		/// reference.
		/// </summary>
		void InvokeHtmlKeyPress(ref quavitra.IHTMLEventObj eobj);
		void InvokeContentChanged();
		void LoadUrl(string url);
		void BeginUpdateSelection();

		void EndUpdateSelection();


		bool IsDesignMode { get; set; }
		bool IsActivationEnabled { get; set; }
		bool IsFirefox { get; }
		quavitra.IHTMLDocument2 HtmlDocument2 { get; }
		quavitra.HTMLDocument Document { get; }
		quavitra.ComposeSettings DefaultComposeSettings { get; }
		quavitra.EncodingType DefaultPreamble { get; set; }
		quavitra.EncodingType DocumentEncoding { get; set; }
		HorizontalAlignment SelectionAlignment { get; set; }
		Color SelectionBackColor
		{
			get;
			set;
		}
		Boolean SelectionBullets
		{
			get;
			set;
		}
		Font SelectionFont { get; set; }
		Color SelectionForeColor
		{
			get;
			set;
		}
		Boolean SelectionNumbering
		{
			get;
			set;
		}
		Point SelectionScreenLocation
		{
			get;
		}
		Boolean AcceptsTab
		{
			get;
			set;
		}
		quavitra.IDocHTML DocumentHTML
		{
			get;
		}
		bool IsScrollBarShown { get; set; }
		string ReadyState { get; }
		bool IsAutoCompleteEnabled
		{
			get;
			set;
		}
		bool IsActiveContentEnabled { get; set; }

		bool NeedsActivation { get; set; }
		uint ChangeCookie { get; set; }
		bool IsContextMenuEnabled { get; set; }
		bool IsDivOnEnter { get; set; }
		quavitra.IHTMLElement CurrentElement { get; set; }
		string OptionKeyPath
		{
			get;
			set;
		}
		bool OpenLinksInNewWindow { get; set; }
		Boolean AcceptsReturn { get; set; }
		bool IsDocumentLoaded { get; }
		Control Control { get; }
		void Perform(Action action);
		void DisableTableResize();
	}
}
