using Synozo.AutoCorrect;
using quavitra;
using Synozo.FormattedEditor;
using System;

namespace Synozo.ScriptureEditor.EditHandlers
{
	/// <summary>
	/// Applies the project's auto-corrections at the current selection while typing. Firefox
	/// corrects on space keydown and on content changes. Other editors correct on keypress.
	/// </summary>
	public class AutoCorrectEditHandler : BasicEditHandler
	{
		private readonly AutoCorrectAdapter autoCorrect;
		private bool _lastKeyPressWasBackspace;

		public AutoCorrectEditHandler(FormattedEditorControl editorControl, ScrText scrText) : base(editorControl)
		{
			autoCorrect = scrText.AutoCorrect;
		}

		public override void Bind()
		{
			// The handler is only subscribed on Firefox. Unbind removes it regardless, which is
			// harmless because removing an unsubscribed C# event handler does nothing.
			if (HtmlEditorFactory.IsFireFox())
				editorControl.HtmlEditor.ContentChanged += HtmlEditor_OnContentChanged;
			base.Bind();
		}

		public override void Unbind()
		{
			editorControl.HtmlEditor.ContentChanged -= HtmlEditor_OnContentChanged;
			base.Unbind();
		}

		/// <summary>
		/// Firefox requires us to apply auto corrections on space-key down.
		/// Otherwise, the last character right before the space will not be corrected.
		/// If we were to correct on space-key up, the correction would have no affect.
		/// </summary>
		public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			if (e.EventType != "keydown" || e.keyCode != (int)CharKeys.SPACE)
				return HRESULT.S_FALSE;

			ApplyCorrections();
			return HRESULT.S_FALSE;
		}

		/// <summary>
		/// IE only requires us to apply auto corrections on key-press event.
		/// Otherwise, changes to the primary verse would not be autocorrected
		/// if the user does not move the text cursor around after entering the text.
		/// </summary>
		public override int PostEditorEventNotify(int inEvtDispId, IHTMLEventObj e)
		{
			if (e.EventType != "keypress")
				return HRESULT.S_FALSE;

			// This is recorded before the other checks, so a content change caused by a backspace
			// does not trigger a correction.
			_lastKeyPressWasBackspace = e.keyCode == (int) CharKeys.BACKSPACE;
			if (_lastKeyPressWasBackspace)
				return HRESULT.S_FALSE;

			// Firefox is already corrected from keydown and ContentChanged, so skipping here
			// avoids a second pass.
			if (HtmlEditorFactory.IsFireFox())
				return HRESULT.S_FALSE;

			ApplyCorrections();
			return HRESULT.S_FALSE;
		}

		private void ApplyCorrections()
		{
			IHTMLTxtRange txtRange = HtmlUtilities.GetSelection(editorControl.HtmlEditor.HtmlDocument2);
			if (txtRange == null)
				return;

			autoCorrect.Correct(txtRange);
		}

		private void HtmlEditor_OnContentChanged(object sender, EventArgs args)
		{
			if (!_lastKeyPressWasBackspace)
				ApplyCorrections();
		}
	}
}
