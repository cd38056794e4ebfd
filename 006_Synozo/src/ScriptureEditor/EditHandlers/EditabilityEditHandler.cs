/*
 * Decides whether an edit in the HTML editor may go ahead. Backspace and Delete keydowns, and any
 * event ReadOnlyEditHandler.IsEditEvent accepts, are checked against the current selection through
 * EditabilityUtils. A refused edit returns S_OK, which in the MSHTML edit-designer protocol
 * consumes the event, while S_FALSE lets the editor continue. DefaultEditability answers wherever
 * no enclosing element's class decides.
 */
using quavitra;
using Synozo.FormattedEditor;

namespace Synozo.ScriptureEditor.EditHandlers
{
	internal class EditabilityEditHandler : BasicEditHandler
	{
		/// <summary>
		/// Passed to EditabilityUtils as the fallback; it starts true, so unmarked text stays
		/// editable until something sets it false.
		/// </summary>
		public bool DefaultEditability { get; set; }

		public EditabilityEditHandler(FormattedEditorControl editor, EditHandlerContext context) : base(editor)
		{
			DefaultEditability = true;
		}

		public override void Bind()
		{
			base.Bind();
			editorControl.HtmlEditor.HtmlEvent += HtmlEditor_HtmlEvent;
		}

		public override void Unbind()
		{
			base.Unbind();
			editorControl.HtmlEditor.HtmlEvent -= HtmlEditor_HtmlEvent;
		}

		private void HtmlEditor_HtmlEvent(object s, HtmlEventArgs e)
		{
			if (e.Event.EventType == "selectionchange")
			{
				IHTMLTxtRange txtRange = HtmlUtilities.GetSelection(editorControl.HtmlEditor.HtmlDocument2);
			}
		}

		public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			return HandleEvent(e);
		}

		/// <summary>
		/// Events routed through the accelerator path get the same check as those reaching
		/// PreHandleEvent.
		/// </summary>
		public override int TranslateAccelerator(int inEvtDispId, IHTMLEventObj e)
		{
			return HandleEvent(e);
		}

		private int HandleEvent(IHTMLEventObj e)
		{
			// Backspace and Delete are tested before the general edit check because only their
			// checks look at the character beside a collapsed caret.
			if (e.EventType == "keydown" && e.keyCode == (int)CharKeys.BACKSPACE)
			{
				IHTMLTxtRange txtRange = HtmlUtilities.GetSelection(editorControl.HtmlEditor.HtmlDocument2);
				if (txtRange == null)
				{
					return HRESULT.S_FALSE;
				}
				if (EditabilityUtils.CanBackspace(txtRange, DefaultEditability))
				{
					return HRESULT.S_FALSE;
				}
				return HRESULT.S_OK;
			}
			if (e.EventType == "keydown" && e.keyCode == (int)CharKeys.DELETE)
			{
				IHTMLTxtRange txtRange = HtmlUtilities.GetSelection(editorControl.HtmlEditor.HtmlDocument2);
				if (txtRange == null)
				{
					return HRESULT.S_FALSE;
				}
				if (EditabilityUtils.CanDelete(txtRange, DefaultEditability))
				{
					return HRESULT.S_FALSE;
				}
				return HRESULT.S_OK;
			}
			if (ReadOnlyEditHandler.IsEditEvent(e))
			{
				IHTMLTxtRange txtRange = HtmlUtilities.GetSelection(editorControl.HtmlEditor.HtmlDocument2);
				// With no selection there is nothing to test, so DefaultEditability alone decides
				// and false blocks the edit.
				if (txtRange == null)
				{
					return DefaultEditability ? HRESULT.S_FALSE : HRESULT.S_OK;
				}
				if (!EditabilityUtils.CanErase(txtRange, DefaultEditability))
				{
					return HRESULT.S_OK;
				}
				return HRESULT.S_FALSE;
			}
			return HRESULT.S_FALSE;
		}
	}
}
