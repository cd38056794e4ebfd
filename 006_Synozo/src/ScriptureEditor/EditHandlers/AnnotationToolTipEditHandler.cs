using System.Collections.Generic;
using System.Drawing;
using Synozo.FormattedEditor;
using quavitra;

namespace Synozo.ScriptureEditor.EditHandlers
{
    /// <summary>
    /// Supplies tooltips for note spans, using the same id lookup as the click handler.
    /// </summary>
    class AnnotationToolTipEditHandler : ToolTipEditHandler
    {
        public Dictionary<string, Annotation> AnnotationMap;

        public AnnotationToolTipEditHandler(FormattedEditorControl editor,
            Font tooltipFont, bool isRightToLeft)
            : base(editor, tooltipFont, isRightToLeft)
        {
        }

        protected override bool IsMatch(IHTMLElement elem)
        {
            bool isIcon = false;
            if (elem.tagName == "IMG")
            {
                elem = elem.parentElement;  
                isIcon = true;
            }
            Annotation annot;
            if (AnnotationMap != null &&
                AnnotationMap.TryGetValue(GetAnnotationId(elem), out annot))
            {
                // A note with an icon shows its tip only over the icon. A note without one shows
                // it over its text.
                if (!isIcon)
                    return annot.Icon == null;  // if doesn't have an icon show tip here
                else
                    return true; //the image is number of annotation 
            }
            return false;
        }

        /// <summary>
        /// An icon is resolved to its parent span so both places share the same id.
        /// </summary>
        protected override string GetTipText(IHTMLElement elem)
        {
            // id of the annotation is stored in last child of span as text
            if (elem.tagName == "IMG")
            {
                elem = elem.parentElement;
            }
            Annotation annot;
            if (AnnotationMap != null &&
                AnnotationMap.TryGetValue(GetAnnotationId(elem), out annot))
            {
                return annot.HoverText; //from annoration itself
            }

            return "";
        }

        private string GetAnnotationId(IHTMLElement elem)
        {  //basically we just need to extract the ID of this note
            IHTMLDOMNode domNode = elem as IHTMLDOMNode;
            IHTMLDOMNode firstChild = domNode.lastChild;
            if (firstChild == null || firstChild.nodeValue == null)
                return "";
            return firstChild.nodeValue.ToString();
        }
    }
}
