/*
 * Accumulates a book's USFM text piece by piece and records, as each piece arrives, where every
 * chapter and verse marker ends, so callers can later look up the span of text belonging to a
 * verse. Add must be called for all pieces before DoneAdding, which fixes Text; GetVerseOffset and
 * CheckForExtraParts both read that Text. LastRef is advanced in place by each marker found and
 * cloned into the index. Verse lookups go through a dictionary built from that index on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using NetLoc;

namespace Synozo.SBMerger
{
	public class SBText
	{
		/// <summary>
		/// Running length of all text added so far. It is the start position of the next piece, so
		/// adding it to a match position in that piece gives the absolute offset.
		/// </summary>
		public int Offset;
		public readonly VerseRef LastRef;
		public string Text;

		/// <summary>
		/// Parallel lists: entry i holds a chapter or verse reference and the offset just past its
		/// marker, number and trailing whitespace, in the order the markers appear.
		/// </summary>
		readonly List<VerseRef> verseRefs = new List<VerseRef>();
		readonly List<int> verseOffsets = new List<int>();
        Dictionary<string, VerseOffset> verseMap;
		readonly StringBuilder textParts = new StringBuilder();

		public SBText(VerseRef vref)
		{
			LastRef = vref.Clone();
		}

		public void Add(string text)
		{
			textParts.Append(text);
			// Markers are indexed before Offset grows, because UpdateVerseRef adds match positions
			// to the start of this piece.
			UpdateVerseRef(text);
			Offset += text.Length;
		}

		public void DoneAdding()
		{
			Text = textParts.ToString();
		}

		/// <summary>Check for paragraph markers in the scripture.</summary>
		public List<SBFragment> CheckForExtraParts(ScrText scrText)
		{
			List<SBFragment> vrefsWithErrors = new List<SBFragment>();
            List<UsfmToken> tokens = UsfmToken.Tokenize(scrText, LastRef.BookNum, Text);
            ScrParserState state = new ScrParserState(scrText,
                new VerseRef(LastRef.BookNum, 1, 0, scrText.Versification));
			bool foundText = false;
		    string marker = "";
			// The parser state is advanced for each token before testing it, so IsPublishable and
			// VerseRef describe token i. A verse marker clears the remembered marker and re-arms
			// the check, so at most one fragment is reported per verse: the first publishable,
			// non-blank text after it, prefixed with the latest marker seen since that verse.
			for (int i = 0; i < tokens.Count; i++)
			{
				state.UpdateState(tokens, i);
				if (tokens[i].Marker != null)
					marker = "\\" + tokens[i].Marker + " ";
				if (tokens[i].Marker == "v")
				{
					marker = "";
					foundText = false;
				}
				if (!foundText && state.IsPublishable && tokens[i].Text != null && tokens[i].Text.Trim() != "")
				{
					foundText = true;
					string text = marker + tokens[i].Text;
					string error = Localizer.Str("The markup of following text was not valid: ");
				    SBFragment fragment;
				    SBFragment fragment1 = new SBFragment{Text = text};
				    fragment1.Error = "***(" + scrText.Name + ") " + error + " " + text;
				    fragment1.VerseRef = new VerseRef(state.VerseRef);
				    fragment = fragment1;
					vrefsWithErrors.Add(fragment);
				}
			}
			return vrefsWithErrors;
		}

        /// <summary>Find the offset of the list of verses, and set the nextVerseOffset to the offset beyond the list of verses.</summary>
	    public int GetVerseOffset(VerseRef vref, out int nextVerseOffset)
	    {
	        // Chapter 1 verse 0 stands for the text before any marker: it starts at 0 and runs to
	        // the first recorded marker, or to the end when there is none.
	        if (vref.ChapterNum == 1 && vref.VerseNum == 0)
	        {
	            nextVerseOffset = verseOffsets.Count > 0 ? verseOffsets[0] : Text.Length;
	            return 0;
	        }
	        if (verseMap == null)
	            BuildVerseMap();
            // Each verse of the reference, for example both verses of a range, is tried in order,
            // and the first one found in the map decides the span; -1 in both results means none
            // was found.
            foreach (string vr in vref.AllVerses().Select(vr => vr.ToString()))
	        {
	            VerseOffset hitOffset;
	            if (verseMap.TryGetValue(vr, out hitOffset))
	            {
	                nextVerseOffset = hitOffset.EndOffset;
	                return hitOffset.StartOffset;
	            }
	        }
	        nextVerseOffset = -1;
	        return -1;
	    }

	    /// <summary>Create a Dictionary for quickly looking up the offsets of verse lists. Only called when GetVerseOffset
        /// is called the first time, to aid in unit tests.</summary>
        void BuildVerseMap()
        {
            verseMap = new Dictionary<string, VerseOffset>();
            for (int i = 0; i < verseRefs.Count; i++)
            {
                foreach (string vr in verseRefs[i].AllVerses().Select(vr => vr.ToString()))
                {
                    int vrStartOffset = verseOffsets[i];
                    // A span runs up to the next recorded marker, chapter markers included, or to
                    // the end of Text for the last one; a verse seen twice keeps the later span.
                    int vrEndOffset = i + 1 >= verseOffsets.Count ? Text.Length : verseOffsets[i + 1];
                    verseMap[vr] = new VerseOffset { StartOffset = vrStartOffset, EndOffset = vrEndOffset };
                }
            }
        }


        /// <summary>Update the verse index for verses in the text freshly added.</summary>
		void UpdateVerseRef(string text)
		{
			var verseRegex = new Regex(@"\\(c|v)\s+\S+\s*");
			foreach (Match m in verseRegex.Matches(text))
			{
				// Splitting on whitespace gives the marker, then the number. For example, adding
				// "\c 1 \v 1 In" at Offset 0 records 1:0 at offset 5 and 1:1 at offset 10, so
				// verse 1:1 later spans 10 to 12.
				string[] verseParts = m.Value.Split();
				if (verseParts[0] == @"\c")
				{
					LastRef.Chapter = verseParts[1];
					LastRef.VerseNum = 0;
				}
				else
					LastRef.Verse = verseParts[1];
				verseOffsets.Add(Offset + m.Index + m.Length);
				verseRefs.Add(LastRef.Clone());
			}
		}
	}


    /// <summary>Location of a verse in the text.</summary>
    class VerseOffset
    {
        public int StartOffset;
        public int EndOffset;
    }
}
