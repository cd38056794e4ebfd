using System.Linq;
using NetLoc;
using Synozo.FormattedEditor;
using quavitra;

namespace Synozo.ScriptureEditor.EditHandlers
{
    #region KeyPressEditHandler class

    /// <summary>
    /// Key handling for the formatted editor. A return of 0 marks the key handled and suppresses
    /// the editor's default; 1 passes the key on.
    /// </summary>
    internal class KeyPressEditHandler : BasicEditHandler
    {
        private readonly EditHandlerContext context;
        private bool allowEnter;
        private bool allowBackslash;
        private bool allowDoubleSpaces;
        private bool smartEnter;

        #region Constructor(s)

        public KeyPressEditHandler(FormattedEditorControl editor, EditHandlerContext context,
            bool allowEnter, bool allowBackslash, bool allowDoubleSpaces, bool smartEnter)
            : base(editor)
        {
            this.context = context;
            this.allowEnter = allowEnter;
            this.allowBackslash = allowBackslash;
            this.allowDoubleSpaces = allowDoubleSpaces;
            this.smartEnter = smartEnter;
        }

        #endregion

        public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
        {
            if (e.EventType == "keypress")
            {
                IHTMLTxtRange tr = HtmlUtilities.GetSelection(htmlEditor.HtmlDocument2);
                // Without a selection range the key is swallowed.
                if (tr == null)
                    return HRESULT.S_OK;

                // Ctrl+Space with no Alt or Shift clears character styles at the selection.
                if (e.keyCode == 32 && e.CtrlKey && !e.AltKey && !e.ShiftKey)
                {
                    HandleCtrlSpace(tr);
                    return HRESULT.S_OK;
                }

                // if it's the enter key, replace the enter with a line-break
                if (e.keyCode == 13)
                {
                    // Enter is still swallowed when not allowed, so no break is typed.
                    if (!allowEnter)
                        return HRESULT.S_OK;

                    InsertEnter(tr);
                    return HRESULT.S_OK;   // event handled
                }

                // hide the backslash key
                else if (e.keyCode == 92 && !allowBackslash)
                {
                    return HRESULT.S_OK;   // event handled
                }
            }
            if (e.EventType == "keydown")
            {
                IHTMLTxtRange tr = HtmlUtilities.GetSelection(htmlEditor.HtmlDocument2);
                if (tr == null)
                    return HRESULT.S_OK;

                // When the selected HTML contains table cell markup, the selected text is cleared
                // and the document reformatted, in place of the editor's own delete. The "is
                // string" test guards against a null or non-string value.
                if (e.keyCode == 46 || e.keyCode == 8)  // handle Del or Backspace key
                {
                    if (tr.htmlText is string && tr.htmlText.ToLowerInvariant().Contains("<td"))
                    {
                        tr.text = "";
                        tr.collapse(true);  // to start
                        tr.select();
                        editorControl.Reformat();
                        return HRESULT.S_OK;           // event handled
                    }
                }
            }

            return HRESULT.S_FALSE;   // event not handled
        }

        private void HandleCtrlSpace(IHTMLTxtRange tr)
        {
            // At the end of a paragraph a collapsed selection won't get the common style.
            // So we expand the selection out by one char before applying the style.
            bool selEmpty = tr.text == null;
            if (selEmpty)
            {
                tr.moveEnd("character", 1);
                // If the next character isn't a space, a space is inserted and selected, so there
                // is always one character to style.
                if (tr.text != " ")
                {
                    tr.collapse(true);
                    tr.text = " ";
                    tr.moveStart("character", -1);
                }
                tr.select();
            }

            StyleApplicator appler = new StyleApplicator(context.ScrStylesheet);
            UsfmSelection usfmSel = UsfmSelection.CreateFromTextRange(tr);
            // The USFM is captured while the character is selected; the caret then goes back to
            // the end of it.
            if (selEmpty)
            {
                tr.collapse(false);  // back to the end
                tr.select();
            }

            // An empty ScrTag is applied, which removes the styling from the selection.
            var newSel = appler.ApplyStyle(usfmSel, new ScrTag());

            string newUsfm = newSel.Before + newSel.Selection + newSel.After;
            newUsfm = UsfmToken.NormalizeUsfm(context.ScrStylesheet, newUsfm,
                false, context.ScriptureText.RightToLeft);

            // Make the change to the usfm and force reformatting.
            // After reformatting, the new selection will be restored based upon its usfm position.
            context.Usfm = newUsfm;
        }

        /// <summary>
        /// Ctrl+P is swallowed with any other modifiers. Ctrl+Z, Ctrl+Y and Ctrl+C without Shift or
        /// Alt go to the editor control's own Undo, Redo and Copy.
        /// </summary>
        public override int TranslateAccelerator(int inEvtDispId, IHTMLEventObj e)
        {
            if (e.EventType == "keydown")
            {
                if (e.CtrlKey && e.keyCode == 80)  // 'P'
                {
                    return HRESULT.S_OK;
                }
                else if (e.keyCode == 90 && e.CtrlKey && !e.ShiftKey && !e.AltKey)  // 'Z' - key
                {
                    // This is to deal with what seems to be a bug in the HtmlEditor as it applies to keyboard input
                    // when in HTML Source mode.  The HtmlEditor seems to be handling the Ctrl-Z logic on its own internally,
                    // which then leaves the underlying HTML and the HtmlEditor's view of the HTML out of sync.
                    // The solution is for the Editor to handle the Ctrl-Z itself.  To make this simple,
                    // we'll just invoke the standard HtmlEditor.Undo here.
                    editorControl.Undo();
                    return HRESULT.S_OK;
                }
                else if (e.keyCode == 89 && e.CtrlKey && !e.ShiftKey && !e.AltKey)  // 'Y' - key
                {
                    // This is to deal with what seems to be a bug in the HtmlEditor as it applies to keyboard input
                    // when in HTML Source mode.  The HtmlEditor seems to be handling the Ctrl-Y logic on its own internally,
                    // which then leaves the underlying HTML and the HtmlEditor's view of the HTML out of sync.
                    // The solution is for the Editor to handle the Ctrl-Y itself.  To make this simple,
                    // we'll just invoke the standard HtmlEditor.Redo here.
                    editorControl.Redo();
                    return HRESULT.S_OK;
                }
                else if (e.keyCode == 67 && e.CtrlKey && !e.ShiftKey && !e.AltKey)  // 'C' - key
                {
                    editorControl.Copy();
                    return HRESULT.S_OK;
                }
            }

            return HRESULT.S_FALSE;
        }

        /// <summary>
        /// With smartEnter off, only a &lt;br/&gt; is inserted. Otherwise a new paragraph marker is
        /// chosen: \fp inside a note; \ip when "ip" is among the paragraph markers offered at this
        /// position; \p in all other cases.
        /// </summary>
        private void InsertEnter(IHTMLTxtRange tr)
        {
            if (!smartEnter)
            {
                // Just insert an enter and exit.
                // The HTML editor will exit View-source mode automatically.
                tr.pasteHTML("<br/>");
                tr.collapse(true);  // to start
                tr.select();
                return;
            }

            var markerSource = new MarkerItemSource(context.ScrStylesheet, MarkerItemSource.Modes.Paragraph);
            string usfmToInsert;
            if (context.SelectionStyleTags.NoteStyle != null)
                usfmToInsert = @"\fp ";
            else
            {
                var tags = markerSource.GetTags(context.SelectionStyleTags.ParagraphStyle,
                    context.SelectionStyleTags.CharacterStyles, context.SelectionStyleTags.NoteStyle,
                    context.SelectionStyleTags.PreviousTags);
                if(tags.Any(scrTag => scrTag.Marker == "ip"))
                    usfmToInsert = @"\ip ";
                else
                    usfmToInsert = @"\p ";
            }

            // Paste in a line-break plus a usfm comment with the current usfm.
            // Using this special usfm comment will trigger the formatting engine
            // to check the value of the quoted text and, if not empty, import it as usfm.
            // The extra BOM is to trigger the usfm import formatting.
            tr.pasteHTML(string.Format("<br/><!--usfm:{0}-->\xFEFF", XsltExtensions.EscapeComment(usfmToInsert)));
            tr.collapse(false); 	// to end
            tr.moveEnd("character", 1);
            tr.collapse(tr.text != " ");	// collapse to end unless we've already got a paragraph mark
            tr.select();
            editorControl.Reformat();   // remove the usfm comment
        }
    }

    #endregion
}
