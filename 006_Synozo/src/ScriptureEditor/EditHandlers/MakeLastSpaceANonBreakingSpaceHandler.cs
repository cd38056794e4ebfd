/*
 * Turns a space just typed in the formatted editor into a non-breaking space (U+00A0). A space
 * keydown only sets a flag; the next content-changed event clears the flag and does the
 * replacement. That event is subscribed only when the editor is Firefox-based.
 */
using System;
using quavitra;
using Synozo.FormattedEditor;

namespace Synozo.ScriptureEditor.EditHandlers
{
	public class MakeLastSpaceANonBreakingSpaceHandler : BasicEditHandler
	{
		private const int S_FALSE = 1;

		public MakeLastSpaceANonBreakingSpaceHandler(FormattedEditorControl editorControl) : base(editorControl){}

		private bool _lastKeyPressWasSpace;

		public override void Bind()
		{
			if (HtmlEditorFactory.IsFireFox())
				editorControl.HtmlEditor.ContentChanged += htmlEditor_OnContentChanged;
			base.Bind();
		}

		public override void Unbind()
		{
			editorControl.HtmlEditor.ContentChanged -= htmlEditor_OnContentChanged;
			base.Unbind();
		}

		public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			// Key code 32 is the space bar. Both paths return S_FALSE, so the space still reaches
			// the editor and is inserted normally.
			if (e.EventType != "keydown" || e.keyCode != 32)
				return S_FALSE;

			_lastKeyPressWasSpace = true;
			return S_FALSE;
		}

		void htmlEditor_OnContentChanged(object sender, EventArgs args)
		{
			if (_lastKeyPressWasSpace == false)
				return;

			_lastKeyPressWasSpace = false;

			IHTMLTxtRange selection = HtmlUtilities.GetSelection(editorControl.HtmlEditor.HtmlDocument2);
			if (selection == null)
				return;

			// A result of -1 means the range start really moved back one character; at the start
			// of the document it cannot move, and nothing is replaced.
			int moveResult = selection.moveStart("character", -1);
			if (moveResult != -1)
				return;

			if (selection.text != " ")
				return;

			selection.text = "\u00A0";
		}
	}
}
