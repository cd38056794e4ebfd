using System;
using System.Diagnostics;
using Adaptor;
using Utilities;
using quavitra;

namespace Synozo.FormattedEditor
{
    /// <summary>
    /// Saves the initial selection in the constructor, then uses it to reset the selection in Restore().
    /// </summary>
    class TextSelectionRestorer : SelectionRestorer
    {
        /// <summary>
        /// Character offset of the selection start from the start of the body. The value -1 means
        /// nothing was saved and Restore does nothing.
        /// </summary>
        private readonly int selStart;
        private readonly string contextBefore;
        private readonly string contextAfter;
        private readonly string selection;

        private readonly ScrollPositionRestorer scrollPositionRestorer;

        public TextSelectionRestorer(IHtmlEditorAdaptor editor)
        {
            if (!editor.IsDocumentLoaded)
            {
                // No document yet, so scrollPositionRestorer stays null. The -1 marker makes
                // Restore return before it is touched.
                selStart = -1;
                return;
            }

            scrollPositionRestorer = new ScrollPositionRestorer(editor);

            // Remember the current selection
            IHTMLTxtRange tr = HtmlUtilities.GetSelection(editor.HtmlDocument2);

            if (tr == null)
            {
                selStart = -1;
                return;
            }

            // Save the text range from the start of the body to the beginning
            // of the selection
            IHTMLTxtRange sel = tr.duplicate();
            // Moving back by Int32.MaxValue stops at the body start, and move returns a negative
            // count. Negating it gives the offset, for example -42 becomes 42.
            selStart = -sel.move("character", -Int32.MaxValue);

            // Save the context before--15 elements to the left of the selection
            sel = tr.duplicate();
            sel.collapse(true);
            sel.moveStart("character", -30);
            contextBefore = sel.text ?? "";
            // Filter out the IE7-specific pilcrow stuff, because we don't want to match it
            contextBefore = contextBefore.Replace("\uFEFF", "").Replace("\r\n", "\r");
            // Keeps the 15 characters nearest the selection, which are the tail of the
            // before-context.
            if (contextBefore.Length > 15)
                contextBefore = contextBefore.Substring(contextBefore.Length - 15);

            // Save the context after--15 elements to the right of the selection
            sel = tr.duplicate();
            // Collapsed to the end, so the after-context begins where the selection ends.
            sel.collapse(false);
            sel.moveEnd("character", 30);
            contextAfter = sel.text ?? "";
            // Filter out the IE7-specific pilcrow stuff, because we don't want to match it
            contextAfter = contextAfter.Replace("\uFEFF", "").Replace("\r\n", "\r");
            // Keeps the 15 characters nearest the selection, which are the head of the
            // after-context.
            if (contextAfter.Length > 15)
                contextAfter = contextAfter.Substring(0, 15);

            // Save the (current) selection
            selection = (tr.text ?? "").Replace("\uFEFF", "").Replace("\r\n", "\r");
        }

        /// <summary>
        /// Get the region around the given text range.
        /// </summary>
        /// <param name="tr">Text range from which to get context.</param>
        /// <param name="margin">Amount of context to get from either side (not including enough to account
        /// for the before and after context).</param>
        /// <param name="midOffset">OUT: The index from the beginning of the context string at which
        /// the selection starts.</param>
        /// <param name="current">OUT: The current context of the (potentially changed) selection.</param>
        public void ObtainCurrent(IHTMLTxtRange tr, int margin, out int midOffset, out string current)
        {
            // Margin plus the saved context length makes sure the saved context still fits in the
            // window if the text has shifted by up to margin characters. midOffset is where tr
            // starts within current.
            IHTMLTxtRange sel = tr.duplicate();
            sel.moveStart("character", -margin - contextBefore.Length);
            string before = (sel.text ?? "").Replace("\r\n", "\r");
            midOffset = before.Length;

            sel = tr.duplicate();
            sel.moveEnd("character", margin + contextAfter.Length);
            string end = (sel.text ?? "").Replace("\r\n", "\r");

            current = before + end;
        }


        /// <summary>
        /// Restore the selection as it was at the construction of this class.
        /// </summary>
        /// <param name="editor">The editor whose selection will be restored.</param>
        public void Restore(IHtmlEditorAdaptor editor)
        {
            // -1 means the constructor saved nothing to restore.
            if (selStart == -1)
                return;

            // Set the selection
            IHTMLBodyElement body = (IHTMLBodyElement)editor.HtmlDocument2.GetBody();
            IHTMLTxtRange tr;
            try
            {
                // Move the selection to what it was
                tr = body.createTextRange();
                // First moves to the remembered absolute offset. The context match below corrects
                // for text that was inserted or removed since then.
                tr.move("character", selStart);

                // If every saved string is empty there is nothing to match, so the bare offset is
                // used.
                if (contextBefore != "" || contextAfter != "" || selection != "")
                {
                    int midOffset = 0;
                    string current = null;

                    // Find the selection in the context
                    ObtainCurrent(tr, 100 + selection.Length, out midOffset, out current);

                    int currentStart = midOffset;
                    int currentEnd = currentStart;
                    StringUtils.MatchContexts(current, contextBefore, selection, contextAfter, null,
                                              ref currentStart, ref currentEnd);
                    // Shifts from the old offset to where the match was found, then extends the
                    // end so it covers the matched selection length.
                    tr.move("character", currentStart - midOffset);
                    tr.moveEnd("character", currentEnd - currentStart);
                }

                // Sometimes, it will select the next pilcrow marker. Move
                // the start past. (Shouldn't happen with context in place.)
                if (tr.text == null)
                {
                    IHTMLTxtRange oneMore = tr.duplicate();
                    oneMore.moveEnd("character", 1);
                    if (oneMore.text == "\uFEFF")
                        tr.move("character", 1);
                }

                // Create a range from the text range, to make it safer
                IMarkupPointer start = HtmlUtilities.GetStartPointer(tr);
                IMarkupPointer end = HtmlUtilities.GetEndPointer(tr);
                // The selection is rebuilt from markup pointers at the same boundaries before
                // select is called.
                tr = HtmlUtilities.GetRangeFromPointers(start, end);

                tr.select();

                // Runs after select, because selecting may scroll the view to the caret.
                scrollPositionRestorer.Restore();
            }
            catch (Exception e)
            {
                // A failed restore is only logged. The selection and scroll position stay wherever
                // the editor left them.
                Trace.TraceWarning("Select exception: " + e.Message + "\nStack trace: " + e.StackTrace);
            }
        }
    }
}
