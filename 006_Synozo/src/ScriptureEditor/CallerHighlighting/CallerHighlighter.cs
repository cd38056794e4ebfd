/*
 * Tracks one caller id at a time and marks the matching "caller_" and "callee_" elements in the
 * editor's HTML document by appending CSS class names. HighlightCaller strips the classes from the
 * old pair before storing the new id and reapplying, so at most one pair is marked through it.
 * SelectionCallerId walks up from the current selection to find which callee holds it.
 */
using System.Linq;
using Adaptor;
using Synozo.FormattedEditor;
using quavitra;

namespace Synozo.ScriptureEditor.CallerHighlighting
{
    /// <summary>
    /// Manages highlighting of footnote callers and reference notes.
    /// </summary>
    internal class CallerHighlighter
    {
        private readonly IHtmlEditorAdaptor htmlEditor;

        string callerId = "";

        public CallerHighlighter(IHtmlEditorAdaptor htmlEditor)
        {
            this.htmlEditor = htmlEditor;
        }

        public void HighlightCaller(string callerId)
        {
            // An unchanged id returns early, so the class name is not appended a second time to
            // elements that already carry it.
            if (callerId == this.callerId)
                return;

            RemoveHighlight();
            this.callerId = callerId;
            ReapplyHighlight();
        }

        /// <summary>
        /// Appends to any existing classes instead of replacing them. For example, class "note"
        /// becomes "note caller_highlight". Nothing happens while the editor has no document
        /// loaded.
        /// </summary>
        public void ReapplyHighlight()
        {
            if (htmlEditor.HtmlDocument2 == null)
                return;
            IHTMLElement callerElem = ((IHTMLDocument3)htmlEditor.HtmlDocument2).getElementById("caller_" + callerId);
            if (callerElem != null)
            {
                var className = string.IsNullOrEmpty(callerElem.className) ? "" : callerElem.className + " ";
                callerElem.className = className + "caller_highlight";
            }

            IHTMLElement calleeElem = ((IHTMLDocument3)htmlEditor.HtmlDocument2).getElementById("callee_" + callerId);
            if (calleeElem != null)
            {
                var className = string.IsNullOrEmpty(calleeElem.className) ? "" : calleeElem.className + " ";
                calleeElem.className = className + "callee_highlight";
            }
        }

        public string SelectionCallerId
        {
            get
            {
                IHTMLTxtRange selRange = HtmlUtilities.GetSelection(htmlEditor.HtmlDocument2);
                if (selRange == null)
                    return "";
                // Includes the selection's own parent element and takes the nearest element whose
                // id starts with "callee_".
                var ancestor = HtmlUtilities.Ancestors(selRange.parentElement(), true).FirstOrDefault(
                    elem => elem.id != null && elem.id.StartsWith("callee_"));
                if (ancestor == null)
                    return "";
                // Drops the seven-character "callee_" prefix, so "callee_12" yields "12".
                return ancestor.id.Substring(7);
            }
        }

        private void RemoveHighlight()
        {
            // An empty id means no pair is currently marked.
            if (callerId == "")
                return;
            if (htmlEditor.HtmlDocument2 == null)
                return;
            IHTMLElement callerElem = ((IHTMLDocument3)htmlEditor.HtmlDocument2).getElementById("caller_" + callerId);
            // Undoes the append in ReapplyHighlight: "note caller_highlight" becomes "note " and
            // then "note" after TrimEnd.
            if (callerElem != null)
                callerElem.className = callerElem.className.Replace("caller_highlight", "").TrimEnd();
            IHTMLElement calleeElem = ((IHTMLDocument3)htmlEditor.HtmlDocument2).getElementById("callee_" + callerId);
            if (calleeElem != null)
                calleeElem.className = calleeElem.className.Replace("callee_highlight", "").TrimEnd();
            callerId = "";
        }
    }
}
