/*
 * Base class for edit designers attached to the HTML editor. The constructor caches the editor
 * control and its HtmlEditor adaptor, and Register installs this object as that adaptor's edit
 * designer. Bind and Unbind are empty hooks.
 */
namespace Synozo.FormattedEditor
{
	#region Using

	using Adaptor;
	using quavitra;

	#endregion

	public abstract class BasicEditHandler : EditHandler, IHTMLEditDesigner
	{
		protected FormattedEditorControl editorControl;
		protected IHtmlEditorAdaptor htmlEditor;

		public BasicEditHandler(FormattedEditorControl editorControl)
		{
			this.editorControl = editorControl;
			this.htmlEditor = editorControl.HtmlEditor;
		}

		public virtual void Bind()
		{
		}

		public virtual void Unbind()
		{
		}

		public void Register()
		{
			htmlEditor.SetEditDesigner(this);
		}

		#region IHTMLEditDesigner Members

		public virtual int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			// S_FALSE reports the event as unhandled, so the browser keeps its default processing
			// unless a subclass overrides this.
			return HRESULT.S_FALSE;
		}

		public virtual int PostHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			return HRESULT.S_FALSE;
		}

		public virtual int TranslateAccelerator(int inEvtDispId, IHTMLEventObj e)
		{
			return HRESULT.S_FALSE;
		}

		public virtual int PostEditorEventNotify(int inEvtDispId, IHTMLEventObj e)
		{
			return HRESULT.S_FALSE;
		}

		#endregion
	}
}
