/*
 * Builds the list of stylesheet markers to offer for a selection. GetTags collects paragraph tags,
 * character tags or both, in the order the mode gives. It then puts basic tags first and can drop
 * the id, c and v markers. Character tags are those whose OccursUnderList names the current note,
 * or, when there is no note, the current paragraph, plus note styles when allowed. Paragraph tags
 * are the ones TagValidator accepts after the preceding paragraph tags are replayed. The Include
 * properties are read on each call, so they take effect from the next GetTags.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Synozo.ScriptureEditor
{
    public class MarkerItemSource
    {
        public enum Modes
        {
            Paragraph,
            Character,
            ParagraphThenCharacter,
            CharacterThenParagraph,
        }

        /// <summary>
        /// Puts basic tags before non-basic ones, and orders by marker within each group; for
        /// example, a basic q comes before a non-basic b.
        /// </summary>
        public class TagComparer : IComparer<ScrTag>
        {
            public int Compare(ScrTag x, ScrTag y)
            {
                if (x.IsBasic == y.IsBasic)
                    return x.Marker.CompareTo(y.Marker);
                return y.IsBasic.CompareTo(x.IsBasic);
            }
        }

        private readonly ScrStylesheet scrStylesheet;
        private readonly Modes mode;
        /// <summary>
        /// Notes, special styles and close tags are included by default; the empty tag is not.
        /// </summary>
        private bool includeNotes = true;
        private bool includeSpecialStyles = true;
        private bool includeCloseTag = true;
        private bool includeEmptyTag;

        public MarkerItemSource(ScrStylesheet scrStylesheet, Modes mode)
        {
            this.scrStylesheet = scrStylesheet;
            this.mode = mode;
        }

        public bool IncludeNotes
        {
            get { return includeNotes; }
            set { includeNotes = value; }
        }

        public bool IncludeSpecialStyles
        {
            get { return includeSpecialStyles; }
            set { includeSpecialStyles = value; }
        }

        public bool IncludeCloseTag
        {
            get { return includeCloseTag; }
            set { includeCloseTag = value; }
        }

        public bool IncludeEmptyTag
        {
            get { return includeEmptyTag; }
            set { includeEmptyTag = value; }
        }

        public List<ScrTag> GetTags(SelectionStyleTags styleTags)
        {
            return GetTags(styleTags.ParagraphStyle, styleTags.CharacterStyles, styleTags.NoteStyle, styleTags.PreviousTags);
        }

        public List<ScrTag> GetTags(ScrTag paraStyle, IEnumerable<ScrTag> characterStyles, ScrTag noteStyle, IEnumerable<ScrTag> previousTags)
        {
            var markerItems = new List<ScrTag>();

            switch (mode)
            {
                case Modes.Paragraph:
                    markerItems.AddRange(GetParagraphTags(paraStyle, characterStyles, noteStyle, previousTags));
                    break;
                case Modes.Character:
                    markerItems.AddRange(GetCharacterMarkerItems(paraStyle, characterStyles, noteStyle));
                    break;
                case Modes.ParagraphThenCharacter:
                    markerItems.AddRange(GetParagraphTags(paraStyle, characterStyles, noteStyle, previousTags));
                    markerItems.AddRange(GetCharacterMarkerItems(paraStyle, characterStyles, noteStyle));
                    break;
                case Modes.CharacterThenParagraph:
                    markerItems.AddRange(GetCharacterMarkerItems(paraStyle, characterStyles, noteStyle));
                    markerItems.AddRange(GetParagraphTags(paraStyle, characterStyles, noteStyle, previousTags));
                    break;
                default:
                    // Reached only for a value outside the enum, such as a cast integer.
                    throw new ArgumentException("Invalid mode");
            }

            // OrderBy is stable, so in ParagraphThenCharacter mode the result runs basic paragraph
            // tags, then basic character tags, then the non-basic rest, each in its earlier order.
            markerItems = markerItems.OrderBy(tag => tag.IsBasic ? 0 : 1).ToList();
            // The special styles are the id, c and v markers.
            if (!includeSpecialStyles)
                markerItems = markerItems.Where(t => t.Marker != "id" && t.Marker != "c" && t.Marker != "v").ToList();

            return markerItems;
        }

        private IEnumerable<ScrTag> GetCharacterMarkerItems(ScrTag paraStyle, IEnumerable<ScrTag> characterStyles, ScrTag noteStyle)
        {
            var markerItems = new List<ScrTag>();

            // if the current selection is a note, then only show allowed character styles
            if (noteStyle != null)
            {
                // check each character style to see if it is validated
                foreach (ScrTag style in scrStylesheet.Tags)
                {
                    // If is a basic character style and it is allowed to be in the current note type
                    if (style.StyleType == ScrStyleType.scCharacterStyle && style.OccursUnderList.Contains(noteStyle.Marker))
                        markerItems.Add(style);
                }
            }
            else
            {
                // With neither a note nor a paragraph style there is nothing to check against, so
                // the list comes back empty, with no close or empty tag added.
                if (paraStyle == null)
                    return markerItems;

                // check each character style to see if it is valid
                foreach (ScrTag style in scrStylesheet.Tags)
                {
                    // Note styles are offered whatever the paragraph, but only when the selection
                    // is outside a note.
                    if (includeNotes && style.StyleType == ScrStyleType.scNoteStyle)
                        markerItems.Add(style);
                    // If is a basic character style and it is allowed to be in the current paragraph
                    else if (style.StyleType == ScrStyleType.scCharacterStyle)
                    {
                        List<string> list = style.OccursUnderList;

                        if (list.Contains(paraStyle.Marker))
                            markerItems.Add(style);
                    }
                }
            }

            markerItems.Sort(new TagComparer());
            if (includeCloseTag)
            {
                // insert close character markers, if there are any and they should not be hidden
                if (characterStyles.Any())
                {
                    var list = characterStyles.ToArray();
                    // The open styles' end markers are inserted at the front in their own order,
                    // and every one except the last gets a + prefix; with three open styles, the
                    // first two are marked.
                    for (int i = 0; i < list.Length; i++)
                    {
                        bool continuation = list.Length > 0 && i < list.Length - 1;
                        markerItems.Insert(i, UsfmHtmlUtilities.MarkerToTag((continuation ? "+" : "") + list[i].Endmarker, scrStylesheet));
                    }
                }
            }

            // The empty tag is inserted ahead of any close markers.
            if (includeEmptyTag)
                markerItems.Insert(0, new ScrTag());
            return markerItems;
        }

        private IEnumerable<ScrTag> GetParagraphTags(ScrTag paraStyle, IEnumerable<ScrTag> characterStyles, ScrTag noteStyle, IEnumerable<ScrTag> previousTags)
        {
            var markerItems = new List<ScrTag>();

            // only show paragraph styles if a note is not being inserted
            if (noteStyle != null)
                return markerItems;

            // add validated paragraph styles
            foreach (ScrTag tag in GetValidParagraphTags(paraStyle, characterStyles, noteStyle, previousTags))
                markerItems.Add(tag);

            // Paragraph tags are sorted the same way as character tags, basic first and then by
            // marker.
            markerItems.Sort(new TagComparer());
            return markerItems;
        }
        
        /// <summary>
        /// Keeps only the paragraph styles from previousTags and reverses them before replaying
        /// them into testedList. It then returns each stylesheet paragraph tag that TagValidator
        /// accepts against that history.
        /// </summary>
        private IEnumerable<ScrTag> GetValidParagraphTags(ScrTag paraStyle, IEnumerable<ScrTag> characterStyles, ScrTag noteStyle, IEnumerable<ScrTag> previousTags)
        {
            // get all the preceeding paragraph tags (they will be unordered)
            var paraTags = new List<ScrTag>(previousTags);
            paraTags = paraTags.FindAll(delegate(ScrTag test) { return test.StyleType == ScrStyleType.scParagraphStyle; });
            paraTags.Reverse();

            // now apply to the lists the list of objects that have been already tested
            var testedList = new List<ScrTag>();
            // The return values are dropped; only what these calls leave in testedList matters for
            // the checks below.
            foreach (ScrTag tmpTag in paraTags)
                TagValidator.IsParagraphTagValid(testedList, tmpTag, true);

            // now, only test the paragraph markers in the stylesheet
            var validTags = new List<ScrTag>();
            foreach (ScrTag tmpTag in scrStylesheet.Tags)
            {
                if (tmpTag.StyleType != ScrStyleType.scParagraphStyle)
                    continue;

                // These checks pass false where the replay passed true.
                if (TagValidator.IsParagraphTagValid(testedList, tmpTag, false))
                    validTags.Add(tmpTag);
            }

            return validTags;
        }
    }
}
