using System.Windows.Forms;
using Synozo.FormattedEditor;
using quavitra;
using System.Collections.Generic;

namespace Synozo.ScriptureEditor.EditHandlers
{
	/// <summary>
	/// Opens the properties dialog when a user clicks on a marked up figure, or
	/// when a user types in a figure marker.
	/// </summary>
	internal class FigureEditHandler : BasicEditHandler
	{
		private readonly EditHandlerContext context;

		public FigureEditHandler(FormattedEditorControl editor, EditHandlerContext context)
			: base(editor)
		{
			this.context = context;
		}

		public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			// Clicking a figure shows it in the properties dialog so that it can be
			// tweaked.
			if (e.EventType == "mousedown" && e.SrcElement != null && e.SrcElement.className != null)
			{
				// A substring test, so any class name containing these words counts.
				if (e.SrcElement.className.Contains("figure") ||
					e.SrcElement.className.Contains("caption"))
				{
					// Start and end are the same point, splitting the USFM at the clicked element.
					UsfmSelection sel = UsfmSelection.CreateFromPointers(HtmlUtilities.GetStartPointer(e.SrcElement), HtmlUtilities.GetStartPointer(e.SrcElement));
					List<UsfmToken> before = UsfmToken.Tokenize(context.ScrStylesheet, sel.Before, false);
					List<UsfmToken> after = UsfmToken.Tokenize(context.ScrStylesheet, sel.After, false);
					// Moving the fig marker into the before part leaves the figure contents as
					// after[0], the only token the dialog replaces.
					if (after[0].Marker == "fig")
					{
						before.Add(after[0]);
						after.RemoveAt(0);
					}
					string commentOldContents = after[0].Text;
					using (FigurePropertiesForm theForm = new FigurePropertiesForm(context.ScriptureText))
					{
						theForm.LoadData(XsltExtensions.UnescapeComment(commentOldContents), context.Reference);
						if (theForm.ShowDialog() == DialogResult.OK)
						{
							after[0] = new UsfmToken(UsfmTokenType.Text, null, theForm.SaveData(), null, new string[0]);
							string usfmNew = UsfmToken.Join(before) + UsfmToken.Join(after);
							context.Usfm = usfmNew;
						}
					}
					// The click is consumed even when the dialog is cancelled.
					return HRESULT.S_OK;
				}
			}

			// If typing in the marker, we provide an insertion form.
			if (e.EventType == "keypress" && e.keyCode == ' ')
			{
				IHTMLSelectionObject selection1 = htmlEditor.HtmlDocument2.GetSelection();
				IHTMLTxtRange range = selection1 == null ? null : selection1.createRange() as IHTMLTxtRange;
				if (range == null)
					return HRESULT.S_FALSE; // nothing selected - bail out

				range.collapse(true);
				// Backs up exactly the four characters of the figure marker.
				range.moveStart("character", -4);
				if (range.text == "\\fig")
				{
					// The typed marker is removed; the inserter adds the full figure markup.
					range.text = "";

					InsertFigure();

					return HRESULT.S_OK;
				}
			}

			return HRESULT.S_FALSE;
		}

		private void InsertFigure()
		{
			string figureData = FigurePropertiesForm.CreateFigureData(context.ScriptureText,
				context.Reference);
			if (figureData != null)
				UsfmSnippetInserter.InsertFigure(context.ScrStylesheet, context.BaseReference,
					context.UsfmSelectable, figureData);
		}
	}
}
