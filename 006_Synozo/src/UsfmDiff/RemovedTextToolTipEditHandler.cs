/*
 * Supplies tooltips for editor elements whose class is removedtext. The tip is the node value of
 * the element's second child node, and the result is an empty string when the element has fewer
 * than three child nodes or its second child is not a DOM node or has no value.
 */
using System.Drawing;
using quavitra;
using Synozo.FormattedEditor;
using Synozo.ScriptureEditor.EditHandlers;

namespace Synozo.UsfmDiff
{
    class RemovedTextToolTipEditHandler : ToolTipEditHandler
    {
        public RemovedTextToolTipEditHandler(FormattedEditorControl editor, Font tooltipFont, bool isRightToLeft)
            : base(editor, tooltipFont, isRightToLeft)
        {
            
        }


        /// <summary>
        /// The class name must match exactly.
        /// </summary>
        protected override bool IsMatch(IHTMLElement elem)
        {
            return elem.className == "removedtext";
        }

        protected override string GetTipText(IHTMLElement elem)
        {
            IHTMLDOMNode curElement = elem as IHTMLDOMNode;
            if (!curElement.hasChildNodes())
                return string.Empty;
            if (curElement.childNodes.length < 3)
                return string.Empty;
            curElement = curElement.childNodes.item(1) as IHTMLDOMNode;
            if (curElement == null)
                return string.Empty;
            if (curElement.nodeValue == null)
                return string.Empty;
            return curElement.nodeValue.ToString();
        }
    }
}
