/*
 * Opens the marker dropdown from the editor's key handling. An Enter keypress inserts a line break
 * padded with spaces and then lists paragraph markers. A backslash keypress lists character or
 * paragraph markers, chosen by what surrounds the caret. Both paths take tags from one of the two
 * MarkerItemSource fields, filtered by context.SelectionStyleTags. ShowDropdown wraps each tag in
 * a MarkerItem and passes InsertNote and InsertFigure to the dropdown as callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Synozo.FormattedEditor;
using System.Windows.Forms;
using quavitra;
using NetLoc;

namespace Synozo.ScriptureEditor.EditHandlers
{
    public class MarkerDropdownEditHandler : BasicEditHandler
    {
        private readonly EditHandlerContext context;
        private MarkerItemSource charMarkerItemSource;
        private MarkerItemSource paraMarkerItemSource;
        private bool enabled = true;
        private readonly bool onBackslash;
        private readonly bool onEnter;

        public MarkerDropdownEditHandler(FormattedEditorControl editorControl, EditHandlerContext context,
            MarkerItemSource charMarkerItemSource, MarkerItemSource paraMarkerItemSource, bool enabled, bool onBackslash, bool onEnter)
            : base(editorControl)
        {
            this.context = context;
            this.charMarkerItemSource = charMarkerItemSource;
            this.paraMarkerItemSource = paraMarkerItemSource;
            this.enabled = enabled;
            this.onBackslash = onBackslash;
            this.onEnter = onEnter;
        }

        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                enabled = value;
            }
        }

        /// <summary>
        /// Returns S_OK when the keypress is handled here and S_FALSE to leave it to other
        /// handlers. Nothing is handled while disabled or while the editor is read-only.
        /// </summary>
        public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
        {
            if (!enabled || !editorControl.Editable)
                return HRESULT.S_FALSE;

            if (e.EventType.Equals("keypress") && paraMarkerItemSource != null && onEnter)
            {
                IHTMLTxtRange range = HtmlUtilities.GetSelection(htmlEditor.HtmlDocument2);

                if (range == null)
                    return HRESULT.S_FALSE;

                if (e.keyCode == (int)Keys.Enter)
                {
                    // s1 is the character before the end of the selection and s2 the one after it;
                    // both are read from duplicates, so the selection itself stays unchanged.
                    IHTMLTxtRange r1 = range.duplicate();
                    r1.collapse(false);
                    r1.moveStart("character", -1);
                    string s1 = r1.text;
                    r1 = range.duplicate();
                    r1.collapse(false);
                    r1.moveEnd("character", 1);
                    string s2 = r1.text;

                    // A space is added on each side of the newline that lacks one: between "abc"
                    // and "def" sx is " \n ", and with a space already before the caret it is "\n
                    // ".
                    string sx = "";
                    if (s1 == null || !s1.Equals(" "))
                        sx += " ";
                    sx += "\n";
                    if (s2 == null || !s2.Equals(" "))
                        sx += " ";

                    range.text = sx;

                    // When a trailing space was added, the caret is put just before it, so the
                    // chosen marker lands between the newline and that space.
                    if (sx.EndsWith(" "))
                    {
                        range.collapse(false);
                        range.move("character", -1);
                        range.select();
                    }

                    ShowDropdown(paraMarkerItemSource.GetTags(context.SelectionStyleTags));
                    return HRESULT.S_OK;
                }
            }

            if (e.EventType.Equals("keypress") && onBackslash && e.keyCode == (int)'\\')
                return HandleBackslash();

            return HRESULT.S_FALSE;
        }

        public int HandleBackslash()
        {
            if (!onBackslash)
                return HRESULT.S_FALSE;

            IHTMLTxtRange range = HtmlUtilities.GetSelection(htmlEditor.HtmlDocument2);

            if (range == null)
                return HRESULT.S_FALSE;

            // An empty selection is widened to two characters before the caret and one after. A CR
            // LF among its last two characters means the caret is at a line break, so paragraph
            // markers are offered. The widened range is not selected, so the caret does not move.
            if (range.text == null)
            {
                range.moveStart("character", -2);
                range.moveEnd("character", 1);
                if (range.text != null && range.text.Length > 1 && range.text.Substring(1).Contains("\r\n"))
                {
                    if (paraMarkerItemSource != null)
                        ShowDropdown(paraMarkerItemSource.GetTags(context.SelectionStyleTags));
                }
                else
                {
                    // Character markers come first; paragraph markers are used only when there is
                    // no character source or it yields no tags. If both yield none, no dropdown is
                    // shown.
                    List<ScrTag> tags = null;
                    if (charMarkerItemSource != null)
                        tags = charMarkerItemSource.GetTags(context.SelectionStyleTags);
                    if (tags == null || tags.Count == 0)
                    {
                        if (paraMarkerItemSource != null)
                            tags = paraMarkerItemSource.GetTags(context.SelectionStyleTags);
                    }
                    if (tags != null )
                        ShowDropdown(tags);
                }
            }
            else
            {
                // With text selected, only character markers are offered.
                if (charMarkerItemSource != null)
                    ShowDropdown(charMarkerItemSource.GetTags(context.SelectionStyleTags));
            }

            return HRESULT.S_OK;
        }

        private void InsertNote(string marker)
        {
            UsfmSnippetInserter.InsertNote(context.ScrStylesheet, context.BaseReference, context.UsfmSelectable, marker,
                context.ScriptureText.ChapterVerseSeparator);
        }

        private void InsertFigure()
        {
            string figureData = FigurePropertiesForm.CreateFigureData(context.ScriptureText, context.Reference);
            // A null figureData inserts nothing.
            if (figureData != null)
                UsfmSnippetInserter.InsertFigure(context.ScrStylesheet, context.BaseReference, context.UsfmSelectable, figureData);
        }

        private void ShowDropdown(IEnumerable<ScrTag> tags)
        {
            MarkerDropdownControl.ShowDropdown(editorControl, context.ScrStylesheet, tags.Select(tag => new MarkerItem(tag)).ToList(),
                InsertNote, InsertFigure);
        }
    }
}
