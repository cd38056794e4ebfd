using System;
using quavitra;
using Synozo.FormattedEditor;

namespace Synozo.ScriptureEditor.EditHandlers
{
	/// <summary>
	/// Adjust user's selection if it ends up in a strange position after a double-click
	/// </summary>
	internal class DoubleClickEditHandler : BasicEditHandler
	{
		private bool inDoubleClick;

		public DoubleClickEditHandler(FormattedEditorControl editor, EditHandlerContext context) : base(editor)
		{
			editorControl.HtmlEditor.Control.DoubleClick += HtmlEditor_DoubleClick;
		}

		/// <summary>
		/// Tracks when in a double-click
		/// </summary>
		private void HtmlEditor_DoubleClick(object sender, EventArgs e)
		{
			inDoubleClick = true;
		}

		/// <summary>
		/// Remove spaces after a double-click
		/// </summary>
		public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			// A double-click can select a word plus a trailing space. Only one character is
			// trimmed, so "word  " becomes "word ".
			if (e.EventType == "mouseup" && inDoubleClick)
			{
				IHTMLTxtRange txtRange = HtmlUtilities.GetSelection(htmlEditor.HtmlDocument2);
				// These early returns leave the flag set, so the next mouseup is checked again.
				if (txtRange == null)
					return HRESULT.S_FALSE;

				if (txtRange.text == null)
					return HRESULT.S_FALSE;

				if (txtRange.text.EndsWith(" "))
				{
					txtRange.moveEnd("character", -1);
					txtRange.select();
				}
				inDoubleClick = false;
			}
			return HRESULT.S_FALSE;
		}
	}
}
