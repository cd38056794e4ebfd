/*
 * Turns mouse events in the HTML editor into annotation actions. On mouseup, a span whose class
 * starts with "annot_", or an image inside one, is mapped to an Annotation through the id text
 * stored in the span, and that annotation gets the click. On mousemove over such an image, the
 * cursor becomes a hand. The method returns S_OK only when the annotation reports the click as
 * handled; otherwise it returns S_FALSE.
 */
using System;
using System.Collections.Generic;
using Synozo.FormattedEditor;
using Synozo.ScriptureEditor;
using quavitra;
using Synozo;
using System.Drawing;
using System.Windows.Forms;

namespace Synozo.ScriptureEditor.EditHandlers
{
    public class AnnotationClickEditHandler : BasicEditHandler
    {
        /// <summary>
        /// Maps an annotation's id text to the annotation. While this is null, no click is passed
        /// to an annotation.
        /// </summary>
        public Dictionary<string, Annotation> AnnotationMap;

        public AnnotationClickEditHandler(FormattedEditorControl editor, EditHandlerContext context)
            : base(editor)
        {
        }

        public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
        {
            if (e.EventType.Equals("mouseup"))
            {
                bool isIcon = false;
                // An icon image sits inside its annotation span. The span becomes the target, and
                // isIcon tells the annotation that its icon was clicked.
                IHTMLElement elem = e.SrcElement;
                if (elem != null && elem.tagName == "IMG")
                {
                    elem = elem.parentElement;
                    isIcon = true;
                }
                Annotation annot;
                if (elem != null && elem.tagName == "SPAN" && elem.className != null )
                {
                    if(elem.className.StartsWith(@"annot_") &&
                        AnnotationMap != null &&
                        AnnotationMap.TryGetValue(GetAnnotationId(elem), out annot))
                    {
                        // The click point is given in the event's client coordinates, together
                        // with the editor's control.
                        if (annot.Click(e.Button, isIcon, this.editorControl.HtmlEditor.Control, new Point(e.ClientX, e.ClientY)))
                            return HRESULT.S_OK;
                    }
                }
            }

            if (e.EventType.Equals("mousemove"))
            {
                IHTMLElement elem = e.SrcElement; 
                
                if (elem != null && elem.tagName == "IMG")
                {
                    //hmm .. this is the image that is attched to the annotation
                    elem = elem.parentElement; 
                    if (elem.tagName == "SPAN" && elem.className != null)
                    {   //now we have the span
                        if (elem.className.StartsWith(@"annot_"))
                        {
                            editorControl.Cursor = Cursors.Hand;
                        }
                    }
                }
            }

            return HRESULT.S_FALSE;
        }

        /// <summary>
        /// Reads the id from the span's last child node. A missing child or a null value gives "",
        /// which is then used as the lookup key.
        /// </summary>
        private string GetAnnotationId(IHTMLElement elem)
        {  //basically we just need to extract the ID of this note
            IHTMLDOMNode domNode = elem as IHTMLDOMNode;
            IHTMLDOMNode firstChild = domNode.lastChild;
            if (firstChild == null || null == firstChild.nodeValue)
                return "";
            return firstChild.nodeValue.ToString();            
        }

    }
}
