/*
 * Shows a tooltip over a note caller whose element has the showtooltip class, and uses the note's
 * USFM as the tip text.
 */
using Synozo.FormattedEditor;
using quavitra;
using System.Drawing;

namespace Synozo.ScriptureEditor.EditHandlers
{
    class CallerToolTipEditHandler : ToolTipEditHandler
    {
        public CallerToolTipEditHandler(FormattedEditorControl editor, Font tooltipFont, bool isRightToLeft)
            : base(editor, tooltipFont, isRightToLeft)
        {
        }

        protected override bool IsMatch(IHTMLElement elem)
        {
            IHTMLElement callerElem = UsfmHtmlUtilities.GetCallerElement(elem);
            // This is a substring test, so any class name containing showtooltip matches; a null
            // className is treated as empty and does not match.
            return callerElem != null && (callerElem.className ?? "").Contains("showtooltip");
        }

        protected override string GetTipText(IHTMLElement elem)
        {
            IHTMLElement callerElem = UsfmHtmlUtilities.GetCallerElement(elem);
            // Reads the USFM that lies between the caller element's start pointer and its end
            // pointer.
            string noteUsfm = UsfmHtmlUtilities.GetUsfmAfter(HtmlUtilities.GetStartPointer(callerElem), HtmlUtilities.GetEndPointer(callerElem));
            if (isRightToLeft)
                noteUsfm = noteUsfm.Replace(" ", "\u200F "); // To make the tool tip RTL use the RTL marker, otherwise W and F get swapped when displayed
            return noteUsfm;
        }
    }
}
