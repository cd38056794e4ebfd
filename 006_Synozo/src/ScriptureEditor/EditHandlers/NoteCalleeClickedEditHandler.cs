/*
 * Lets the user change a note's caller by clicking its callee. A mousedown on an element whose
 * class contains "notecallee" reads the caller from the next HTML comment, which holds a USFM
 * snippet, and shows NoteCallerForm with it. On OK it rewrites that comment and asks the context
 * to reformat. A mousemove over such an element shows a hand cursor.
 */
using System.Linq;
using System.Windows.Forms;
using quavitra;
using Synozo.FormattedEditor;
using Cursors = System.Windows.Forms.Cursors;

namespace Synozo.ScriptureEditor.EditHandlers
{
	internal class NoteCalleeClickedEditHandler : BasicEditHandler
	{
		private readonly EditHandlerContext context;

		public NoteCalleeClickedEditHandler(FormattedEditorControl editor, EditHandlerContext context)
			: base(editor)
		{
			this.context = context;
		}

		public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			if (e.EventType.Equals("mousedown") || e.EventType.Equals("mousemove"))
			{
				if (e.SrcElement == null || e.SrcElement.className == null || !e.SrcElement.className.Contains("notecallee"))
					return HRESULT.S_FALSE;

				if (e.EventType.Equals("mousedown"))
				{
					string[] usfm = GetCallerUSFM(GetCallerUSFMNode(e.SrcElement));
					if(usfm == null)
						return HRESULT.S_FALSE;
					// presents a dialog for entering caller to the left
					using (NoteCallerForm noteCallerForm = new NoteCallerForm(usfm[1]))
					{
						noteCallerForm.ShowDialog(editorControl);
						if (noteCallerForm.DialogResult == DialogResult.OK)
							ModifyNoteCaller(e.SrcElement, noteCallerForm.CallerText);
					}
				}
				else if (e.EventType.Equals("mousemove"))
				{
					editorControl.Cursor = Cursors.Hand;
				}
			}
			return HRESULT.S_FALSE;
		}

		private IHTMLDOMNode GetCallerUSFMNode(IHTMLElement element)
		{
			IHTMLDOMNode node = element as IHTMLDOMNode;
			// nodeType 8 is a DOM comment node; the first one ForwardDOM yields from the element
			// is taken to hold the caller's USFM.
			return node.ForwardDOM(false).FirstOrDefault(n => n.nodeType == 8);
		}

		private string[] GetCallerUSFM(IHTMLDOMNode callerUSFMNode)
		{
			string txtInControl = callerUSFMNode.nodeValue.ToString().UnescapeComment().Trim();
			string[] usfm = txtInControl.Split(' ');
			// Needs a marker and a caller: "usfm:\f + " trims and splits to ["usfm:\f", "+"], so
			// usfm[1] is "+". Any other shape yields null and the click is ignored.
			if (usfm.Count() < 2 || !usfm[0].StartsWith("usfm:\\"))
				return null;
			return usfm;
		}

		private void ModifyNoteCaller(IHTMLElement element, string callerText)
		{
			var callerUSFMNode = GetCallerUSFMNode(element);
			var callerUSFM = GetCallerUSFM(callerUSFMNode);
			if(callerUSFM == null)
				return;
			// Substring(5) drops the "usfm:" prefix, which is written back unescaped while the
			// rest is escaped; with caller "*" the node becomes "usfm:" plus the escaped "\f * ".
			callerUSFMNode.nodeValue = "usfm:" + (callerUSFM[0].Substring(5) + " " + callerText + " ").EscapeComment();
			context.ReformatNow();
		}
	}
}
