using System;
using System.Collections.Generic;
using System.Linq;

namespace Synozo.SBMerger
{
	/// <summary>
	/// Settings for merging notes and sidebars into a main text, kept as parameters on the main
	/// ScrText so they persist with that text.
	/// </summary>
	public class SBParameters
	{
		/// <summary>Persisted variables for resources are stored in the ScrText for the specified resource and accessed here.</summary>
		ScrText scrText;
		/// <summary>Enables unit testing.</summary>
		bool unittest;

		/// <summary>
		/// Setters write to this ScrText only; PersistChanges must be called to save them.
		/// </summary>
		public SBParameters(ScrText scrText)
		{
			this.scrText = scrText;
		}

		public string MainTextName
		{
			get { return scrText.Name; }
		}

		public string NotesTextName
		{
			get { return scrText.GetParameterValue(ScrText.ParamName.SBNotesTextName); }
			set { scrText.SetParameterValue(ScrText.ParamName.SBNotesTextName, value); }
		}

		/// <summary>Text in resource.</summary>
		public ScrText NotesScrText
        {
            // In unit tests all three roles resolve to the one main text, so no lookup in
            // ScrTextCollection happens.
            get { return unittest ? scrText : ScrTextCollection.Find(NotesTextName); }
        }

		public string SidebarsTextName
		{
			get { return scrText.GetParameterValue(ScrText.ParamName.SBSideBarsTextName); }
			set { scrText.SetParameterValue(ScrText.ParamName.SBSideBarsTextName, value); }
		}

        /// <summary>Text in resource.</summary>
        public ScrText SidebarsScrText
        {
            get { return unittest ? scrText : ScrTextCollection.Find(SidebarsTextName); }
        }

        public string MergedTextName
		{
			get { return scrText.GetParameterValue(ScrText.ParamName.SBMergedTextName); }
			set { scrText.SetParameterValue(ScrText.ParamName.SBMergedTextName, value); }
		}

        /// <summary>Text in resource.</summary>
        public ScrText MergedScrText
        {
            // Yields null when no text with MergedTextName is found, so callers must check before
            // use.
            get { return unittest ? scrText : ScrTextCollection.Find(MergedTextName); }
        }

		public string IgnoreInQuotedText
		{
			get { return scrText.GetParameterValue(ScrText.ParamName.SBIgnoreInQuotedText); }
			set { scrText.SetParameterValue(ScrText.ParamName.SBIgnoreInQuotedText, value); }
		}

		public bool IncludeFootnotes
		{
			// Anything other than "F", including an unset parameter, reads as true, so the default
			// is on.
			get { return scrText.GetParameterValue(ScrText.ParamName.SBIncludeFootnotes) != "F"; }
			// Stored as "T" or "F" to match the check in the getter.
			set { scrText.SetParameterValue(ScrText.ParamName.SBIncludeFootnotes, value ? "T" : "F"); }
		}

		public bool IncludeCrossReferences
		{
			get { return scrText.GetParameterValue(ScrText.ParamName.SBIncludeCrossReferences) != "F"; }
			set { scrText.SetParameterValue(ScrText.ParamName.SBIncludeCrossReferences, value ? "T" : "F"); }
		}

		public bool PlaceNotesAtEndOfQuotedText
		{
			// Like the other flags, a missing value means true.
			get { return scrText.GetParameterValue(ScrText.ParamName.SBPlaceNotesAtEndOfQuotedText) != "F"; }
			set { scrText.SetParameterValue(ScrText.ParamName.SBPlaceNotesAtEndOfQuotedText, value ? "T" : "F"); }
		}

	    public string CurrentMergedBookString
	    {
	        get { return scrText.GetParameterValue(ScrText.ParamName.SBCurrentMergedBookString); }
	        set { scrText.SetParameterValue(ScrText.ParamName.SBCurrentMergedBookString, value); }
	    }

        /// <summary>The categories in which translation notes are filed, when the user chooses to file them.</summary>
        public string Categories
        {
            get { return scrText.GetParameterValue(ScrText.ParamName.SBCategories); }
            set { scrText.SetParameterValue(ScrText.ParamName.SBCategories, value); }
        }

        /// <summary>Get Categories as a list. Note entries are not filed under/displayed under any category that's absent from this list.</summary>
        public List<string> CategoriesList
        {
            // Splits on commas and drops blank entries, so "a, ,b," gives ["a","b"] and an empty
            // string gives an empty list.
            get { return Categories.Split(',').Select(cat => cat.Trim()).Where(cat => cat != "").ToList(); }
        }

        /// <summary>Persist changes to these values.</summary>
        public bool PersistChanges()
        {
            // Main text
            if (!scrText.PersistChanges())
                return false;

            // Sidebars text
            ScrText sidebarsText = ScrTextCollection.Find(SidebarsTextName);
            // A missing sidebars text is skipped rather than failing the save; the first failure
            // stops the remaining texts from being saved.
            if (sidebarsText != null && !sidebarsText.PersistChanges())
                return false;

            // Notes text
            ScrText notesText = ScrTextCollection.Find(NotesTextName);
            if (notesText != null && !notesText.PersistChanges())
                return false;

            // Merged text
            ScrText mergedText = ScrTextCollection.Find(MergedTextName);
            if (mergedText != null && !mergedText.PersistChanges())
                return false;

            // True only when every text that was found saved successfully.
            return true;
        }

        /// <summary>Used for unit tests only. Uses main text for merged, sidebars, and notes texts.</summary>
        public SBParameters()
        {
            // Must be set before the name setters below so the Find lookups are bypassed in tests.
            unittest = true;
            scrText = new ScrText();
            scrText.DefaultStylesheetName = "usfm.sty";
            NotesTextName = "NOTES";
            SidebarsTextName = "SDBARS";
        }
	}
}
