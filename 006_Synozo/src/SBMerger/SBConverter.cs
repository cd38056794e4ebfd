using System;
using System.Collections.Generic;
using System.Linq;
using Utilities.Progress;
using NetLoc;
using Utilities;
using Synozo.DerivedTranslation;

namespace Synozo.SBMerger
{
    /// <summary>
    /// Class establishing options and marshalling for use in menu option that converts ScrText (a USFM project)
    /// into a study bible or other project with notes, sidebars or other extra stuff.
    /// </summary>
    public class SBConverter
    {
        /// <summary>
        /// Collects unmatched notes, unmatched sidebars and extra sidebar material from every
        /// ConvertBookByMergingProjects call. Nothing here clears it.
        /// </summary>
        public List<SBFragment> Errors = new List<SBFragment>();

        ScrText scrText;
        SBParameters sbParms;

        public SBConverter(ScrText scrText)
        {
            this.scrText = scrText;
            this.sbParms = new SBParameters(scrText);
        }

        /// <summary>
        /// Merge contents of this Bible text in this book with the notes and sidebars recorded
        /// in corresponding other projects.
        /// </summary>
        /// <param name="vref">Which book to do</param>
        public void ConvertBookByMergingProjects(VerseRef vref)
        {
            string text = scrText.GetText(vref, false, true);
            SBMerger merger = new SBMerger(vref);
            merger.SetMergeOptions(scrText, vref.BookNum);
            // Collect the notes and sidebars ScrTexts, if any and find text from them:
            string notes = "";
            string notetext = sbParms.NotesTextName;
            // An empty name means no notes project is set, and the merge then gets empty notes
            // text.
            if (notetext != "")
            {
                ScrText notesScrText = ScrTextCollection.Get(notetext);
                notes = notesScrText.GetText(vref, false, true);
            }
            string sidebars = "";
            string sidebartext = sbParms.SidebarsTextName;
            // As with notes, an empty name leaves the sidebar text empty.
            if (sidebartext != "")
            {
                ScrText sidebarsScrText = ScrTextCollection.Get(sidebartext);
                sidebars = sidebarsScrText.GetText(vref, false, true);
            }

            merger.IncludeFootnotes = sbParms.IncludeFootnotes;
            merger.IncludeCrossReferences = sbParms.IncludeCrossReferences;
            merger.PlaceNotesAtEndOfQuotedText = sbParms.PlaceNotesAtEndOfQuotedText;
            string ignoreInQuotedText = sbParms.IgnoreInQuotedText;
            // The setting is passed on only when it is nonempty; otherwise the merger's
            // IgnoreInQuotedText is left as it was.
            if (ignoreInQuotedText != "")
                merger.IgnoreInQuotedText = new List<string> { ignoreInQuotedText };

            // Word separation is determined from the Bible text before Merge runs.
            merger.DetermineIfWordsAreSeparated(text);
            merger.Merge(text, notes, sidebars);
            string results = merger.MergedTextAndNotes();
            // Write the Merged Results to the Text for this boook.
            this.WriteMergedTextAndNotes(vref, results);
            // Report any notes or sidebars that don't have matching quotes.
            Errors.AddRange(merger.UnmatchedNotes.Concat(merger.UnmatchedSidebars)
                .Concat(merger.ExtraSidebarMaterial).ToList());
        }

        /// <summary>
        /// Writes the merge results for this book into the merged project and saves it.
        /// </summary>
        private void WriteMergedTextAndNotes(VerseRef vrf, string mergedTextAndNotes)
        {
            string mergedTextName = new SBParameters(scrText).MergedTextName;
            ScrText mergedTextScrText = ScrTextCollection.Get(mergedTextName);
            ITextLock txtLck = mergedTextScrText.ObtainLock(vrf.Book, null);
            // A missing or read-only lock aborts the run as a progress cancellation, and nothing
            // is written.
            if (txtLck == null || !txtLck.Writable)
                throw new Utilities.Progress.ProgressCancelledException();
            mergedTextScrText.PutText(vrf.Book, null, true, mergedTextAndNotes, txtLck);
            txtLck.Release();
            mergedTextScrText.Save();
        }

        /// <summary>
        /// Marks the merged project as a study bible derived from this project, marks each of its
        /// selected books finished, sets its stylesheet and saves it.
        /// </summary>
        public void FinalizeStudyBible()
        {
            ScrText mergedTextScrText = ScrTextCollection.Get(sbParms.MergedTextName);
            mergedTextScrText.TranslationInfo = new TranslationInformation(ProjectType.StudyBible, scrText.Name, scrText.Guid);
            List<int> bookNums = mergedTextScrText.BooksPresentSet.SelectedBookNumbers.ToList();
            DerivedTranslationManager dtm = new DerivedTranslationManager(mergedTextScrText, null);
            Utilities.Progress.ProgressUtils.ExecuteOnSameThread(Localizer.Str("Initializing status of project"), CancelModes.None, delegate()
            {
                // The progress range is the book count, and it advances one step per book.
                Utilities.Progress.Progress.Mgr.Begin(0, bookNums.Count);
                foreach (int bookNum in bookNums)
                {
                    dtm.MarkBookAsFinished(new VerseRef(bookNum, 1, 0, scrText.Versification));
                    Utilities.Progress.Progress.Mgr.Incr(1);
                }
            });
            mergedTextScrText.DefaultStylesheetName = "usfm_sb.sty";
            mergedTextScrText.Save();
        }
    }
}
