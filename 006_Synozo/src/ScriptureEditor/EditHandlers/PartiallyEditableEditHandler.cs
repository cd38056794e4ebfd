/*
 * Limits caret placement and typing to elements whose class contains editabletext. A
 * selectionchange listener, added in Bind and removed in Unbind, moves any selection that spans
 * outside one such element to the next or previous editable element. It picks the direction by
 * whether the caret moved forward since the last change, and records the outcome in the editable
 * flag. PreHandleEvent and TranslateAccelerator then act on that flag: Tab and Shift+Tab jump
 * between editable elements, Delete and Backspace are blocked at element edges, and outside an
 * editable element every key except the arrows is swallowed.
 */
using Adaptor;
using Synozo.FormattedEditor;
using quavitra;
using Synozo.ScriptureEditor;

namespace Synozo.ScriptureEditor.EditHandlers
{
    public class PartiallyEditableEditHandler : BasicEditHandler
    {
        /// <summary>
        /// Set by the selection listener and the Move methods; HandleEvent reads it to decide
        /// whether keys may reach the editor.
        /// </summary>
        private bool editable;
        /// <summary>
        /// True while the listener itself changes the selection, so the selectionchange events it
        /// triggers are ignored.
        /// </summary>
        private bool changing;
        /// <summary>
        /// Selection-start offset as this handler last left it; it is compared with the new offset
        /// to tell forward movement from backward movement.
        /// </summary>
        private int oldSelStart;

        public PartiallyEditableEditHandler(FormattedEditorControl editor, EditHandlerContext context)
            : base(editor)
        {
        }

        public override void Bind()
        {
            base.Bind();
            editorControl.HtmlEditor.HtmlEvent += HtmlEditor_HtmlEvent;
        }

        private void HtmlEditor_HtmlEvent(object s, HtmlEventArgs e)
        {
            if (e.Event.EventType == "selectionchange")
            {
                if (changing)
                    return;

                IHTMLTxtRange range = HtmlUtilities.GetSelection(editorControl.HtmlEditor.HtmlDocument2);
                if (range == null)
                    return;
                IHTMLTxtRange oldRange = range.duplicate();
                // A move by -int.MaxValue stops at the document start and returns the negative
                // count moved, so negating it gives the offset; for example, a caret 12 characters
                // in gives 12.
                int selStart = -oldRange.move("character", -int.MaxValue);
                try
                {
                    changing = true;
                    IHTMLElement startParent, endParent;
                    if (!IsRangeEditable(range, out startParent, out endParent))
                    {
                        range.collapse(true);
                        // When the start is inside an editable element and only the end strays
                        // out, the caret is put one character past the start and kept in that
                        // element.
                        if (startParent != null && startParent.className != null && startParent.className.Contains("editabletext"))
                        {
                            editable = true;
                            range.move("character", 1);
                            range.select();
                            return;
                        }
                        // An equal or larger offset means the caret moved forward or stayed put,
                        // so the next element is tried first and the previous one is the fallback;
                        // a backward move reverses that order.
                        if (oldSelStart <= selStart)
                        {
                            if (!MoveToNextEditableRange(range))
                                MoveToPrevEditableRange(range);
                        }
                        else
                        {
                            if (!MoveToPrevEditableRange(range))
                                MoveToNextEditableRange(range);
                        }
                        return;
                    }

                    // The selection now lies within one editable element; this checks whether that
                    // element holds only spaces.
                    oldRange = range.duplicate();
                    oldRange.moveToElementText(startParent);
                    if (oldRange.text.Replace(" ", "").Length == 0)
                    {
                        // For an element of spaces only, a caret that advanced exactly one
                        // character skips on to the next editable element; otherwise it is placed
                        // one character in from the element's start.
                        if (selStart == (oldSelStart + 1))
                        {
                            MoveToNextEditableRange(range);
                        }
                        else
                        {
                            oldRange.collapse(true);
                            oldRange.move("character", 1);
                            oldRange.select();
                        }
                    }
                    // Ensure couple of displayed chapter markers don't lock out typing
                    editable = true;
                }
                finally
                {
                    // The finally block runs after the early returns as well, so oldSelStart
                    // records the final selection whichever path was taken.
                    range = HtmlUtilities.GetSelection(editorControl.HtmlEditor.HtmlDocument2);
                    if (range != null)
                        oldSelStart = -range.move("character", -int.MaxValue);
                    changing = false;
                }
            }
        }

        /// <summary>
        /// Walks backward from the element before the range and selects the first editabletext
        /// element it finds. The caret goes to the end if the element has text, or one character in
        /// if it holds only spaces. It returns false and leaves the selection as it was when none
        /// is found; editable becomes false only if a non-matching element was passed.
        /// </summary>
        private bool MoveToPrevEditableRange(IHTMLTxtRange range)
        {
            IHTMLElement prevElem = HtmlUtilities.GetPreviousElement(range);
            foreach (IHTMLElement e in HtmlUtilities.Reverse(prevElem, false))
            {
                if (e.className != null && e.className.Contains("editabletext"))
                {
                    range.moveToElementText(e);
                    if (range.text.Replace(" ", "").Length == 0)
                    {
                        range.collapse(true);
                        // Defensive check to prevent moving off end of document
                        range.move("character", 1);
                    }
                    else
                    {
                        range.collapse(false);
                    }

                    editable = true;
                    range.select();
                    return true;
                }

                editable = false;
            }

            return false;
        }

        /// <summary>
        /// Walks forward from the element before the range and puts the caret one character past
        /// the start of the first editabletext element. It returns false if there is none, clearing
        /// editable only when some other element was passed.
        /// </summary>
        private bool MoveToNextEditableRange(IHTMLTxtRange range)
        {
            IHTMLElement prevElem = HtmlUtilities.GetPreviousElement(range);
            foreach (IHTMLElement e in HtmlUtilities.Forward(prevElem, false))
            {
                if (e.className != null && e.className.Contains("editabletext"))
                {
                    range.moveToElementText(e);
                    range.collapse(true);
                    // Defensive check to prevent moving off end of document
                    range.move("character", 1);
                    editable = true;

                    range.select();
                    return true;
                }

                editable = false;
            }

            return false;
        }

        /// <summary>
        /// Overload for callers that need only the yes or no answer.
        /// </summary>
        private bool IsRangeEditable(IHTMLTxtRange range)
        {
            IHTMLElement start, end;

            return IsRangeEditable(range, out start, out end);
        }

        /// <summary>
        /// Finds the nearest editabletext ancestor of the character just before the range start,
        /// and of the one just before the range end. The range counts as editable only when both
        /// ancestors exist and are the same element. Stepping back one character means a caret
        /// right after an element's last character still belongs to that element.
        /// </summary>
        private bool IsRangeEditable(IHTMLTxtRange range, out IHTMLElement startParent, out IHTMLElement endParent)
        {
            IHTMLTxtRange tmpRange = range.duplicate();

            tmpRange.collapse(true);
            tmpRange.move("character", -1);
            startParent = tmpRange.parentElement();
            while (startParent != null)
            {
                if (startParent.className != null && startParent.className.Contains("editabletext"))
                    break;
                startParent = startParent.parentElement;
            }

            tmpRange = range.duplicate();
            tmpRange.collapse(false);
            tmpRange.move("character", -1);
            endParent = tmpRange.parentElement();
            while (endParent != null)
            {
                if (endParent.className != null && endParent.className.Contains("editabletext"))
                    break;
                endParent = endParent.parentElement;
            }

            if (startParent != null && endParent != null)
                return (endParent.Equals(startParent));

            return false;
        }

        public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
        {
            // Tab arrives here as a keypress with code 9, and Shift picks the direction. S_OK is
            // returned even when there is no selection, so Tab is always consumed.
            if (e.EventType == "keypress" && e.keyCode == 0x09) // Tab
            {
                IHTMLTxtRange range = HtmlUtilities.GetSelection(editorControl.HtmlEditor.HtmlDocument2);
                if (range == null)
                    return HRESULT.S_OK;
                if (e.ShiftKey)
                    MoveToPrevEditableRange(range);
                else
                    MoveToNextEditableRange(range);
                return HRESULT.S_OK;
            }

            return HandleEvent(e);
        }

        /// <summary>
        /// Accelerator keys go through the same filter as PreHandleEvent, but without the Tab
        /// navigation.
        /// </summary>
        public override int TranslateAccelerator(int inEvtDispId, IHTMLEventObj e)
        {
            return HandleEvent(e);
        }

        private int HandleEvent(IHTMLEventObj e)
        {
            // Disable the tab key since it can cause the editor to navigate to another page
            if (e.EventType == "keydown" && e.keyCode == 0x09)
            {
                return HRESULT.S_OK;
            }
            // Delete is checked only when range.text is null: a copy is stretched one character
            // right, and the key is blocked if that copy would leave the current editable element.
            if (e.EventType == "keydown" && e.keyCode == 46 && editable) // del
            {
                IHTMLTxtRange range = HtmlUtilities.GetSelection(editorControl.HtmlEditor.HtmlDocument2);
                if (range == null)
                    return HRESULT.S_FALSE;
                if (range.text != null)
                    return HRESULT.S_FALSE;
                IHTMLTxtRange endRange = range.duplicate();
                endRange.moveEnd("character", 1);
                if (!IsRangeEditable(endRange))
                    return HRESULT.S_OK;
            }
            // Backspace gets the same check, stretching the copy one character left instead.
            if (e.EventType == "keydown" && e.keyCode == 8 && editable) // bs
            {
                IHTMLTxtRange range = HtmlUtilities.GetSelection(editorControl.HtmlEditor.HtmlDocument2);
                if (range == null)
                    return HRESULT.S_FALSE;
                if (range.text != null)
                    return HRESULT.S_FALSE;
                IHTMLTxtRange startRange = range.duplicate();
                startRange.moveStart("character", -1);
                if (!IsRangeEditable(startRange))
                    return HRESULT.S_OK;
            }

            // Inside an editable element, anything not blocked above passes through to the editor.
            if (editable)
                return HRESULT.S_FALSE;

            // Outside one, the arrow keys (0x25 to 0x28) still move the caret, while other
            // keydowns and all keypresses are swallowed.
            if (e.EventType == "keydown")
            {
                if (e.keyCode >= 0x25 && e.keyCode <= 0x28) // arrows
                    return HRESULT.S_FALSE;
                return HRESULT.S_OK;
            }
            if (e.EventType == "keypress")
                return HRESULT.S_OK;

            return HRESULT.S_FALSE;
        }

        /// <summary>
        /// Detaches the listener that Bind attached to the same editorControl.
        /// </summary>
        public override void Unbind()
        {
            base.Unbind();
            editorControl.HtmlEditor.HtmlEvent -= HtmlEditor_HtmlEvent;
        }
    }
}
