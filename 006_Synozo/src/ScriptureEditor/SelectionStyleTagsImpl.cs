/*
 * Reports which USFM styles apply at the editor's current selection. Each query reads the
 * selection from the editor's HTML document, walks elements from the selection's parent element,
 * and turns each into a stylesheet tag through ElementToTag, skipping elements that give no tag.
 * CharacterStyles and PreviousTags are lazy iterators, so the selection is read only when they are
 * enumerated, and again on each enumeration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Adaptor;
using quavitra;
using Synozo.FormattedEditor;

namespace Synozo.ScriptureEditor
{
    internal class SelectionStyleTagsImpl : SelectionStyleTags
    {
        private readonly IHtmlEditorAdaptor htmlEditor;
        private readonly ScrStylesheet scrStylesheet;

        public SelectionStyleTagsImpl(IHtmlEditorAdaptor htmlEditor, ScrStylesheet scrStylesheet)
        {
            this.htmlEditor = htmlEditor;
            this.scrStylesheet = scrStylesheet;
        }

        /// <summary>
        /// Gets note style.
        /// </summary>
        public ScrTag NoteStyle
        {
            // Returns the first note-style tag in the order GetParentTags yields them, or null
            // when none is found.
            get { return GetParentTags().FirstOrDefault(tag => tag.StyleType == ScrStyleType.scNoteStyle); }
        }

        /// <summary>
        /// Gets character styles.
        /// </summary>
        public IEnumerable<ScrTag> CharacterStyles
        {
            get { return GetParentTags().Where(tag => tag.StyleType == ScrStyleType.scCharacterStyle); }
        }

        /// <summary>
        /// Gets paragraph style.
        /// </summary>
        public ScrTag ParagraphStyle
        {
            get { return GetParentTags().FirstOrDefault(tag => tag.StyleType == ScrStyleType.scParagraphStyle); }
        }

        /// <summary>
        /// Gets the previous tags in the current scripture paragraph, starting with the closest.
        /// </summary>
        public IEnumerable<ScrTag> PreviousTags
        {
            get
            {
                var selection = HtmlUtilities.GetSelection(htmlEditor.HtmlDocument2);
                // With no selection the sequence is empty, so PreviousTags yields nothing.
                if (selection == null)
                    yield break;
                IHTMLElement parentElement = selection.parentElement();
                foreach (IHTMLElement element in HtmlUtilities.Reverse(parentElement, true))
                {
                    ScrTag tag = ElementToTag(element);
                    if (tag == null)
                        continue;
                    yield return tag;
                }
            }
        }

        private IEnumerable<ScrTag> GetParentTags()
        {
            var selection = HtmlUtilities.GetSelection(htmlEditor.HtmlDocument2);
            // With no selection NoteStyle and ParagraphStyle return null and CharacterStyles is
            // empty.
            if (selection == null)
                yield break;
            IHTMLElement parentElement = selection.parentElement();
            foreach (IHTMLElement element in HtmlUtilities.Ancestors(parentElement, true))
            {
                ScrTag tag = ElementToTag(element);
                if (tag == null)
                    continue;
                yield return tag;
            }
        }

        /// <summary>
        /// Elements without a USFM tag name give null, and both walks skip those elements.
        /// </summary>
        public ScrTag ElementToTag(IHTMLElement elem)
        {
            string tagName = UsfmHtmlUtilities.ElementToTagName(elem);
            if (tagName == null)
                return null;
            return UsfmHtmlUtilities.MarkerToTag(tagName, scrStylesheet);
        }
    }
}
