using System;
using System.Collections.Generic;
using System.Linq;
using NetLoc;
using System.Text;
using System.Text.RegularExpressions;
using Utilities.Progress;

using Debug = System.Diagnostics.Debug;

namespace Synozo.SBMerger
{
	public class SBMerger
	{
		/// <summary>
		/// Matches from \id through the \c 1 line, i.e. all material before chapter 1.
		/// </summary>
		public const string preChapter1RE = @"(\\id .*\n)(.*\n)*\\c\s+1\s*\n";
		/// <summary>
		/// A heading line (\s, \ms, \r and similar) followed by any later heading, reference or \i*
		/// lines. It needs CRLF line ends, which is why Merge normalises them.
		/// </summary>
		public const string sectionHeadingRE = @"(\\(z?m?s\d?|r) .*\r\n)(\\(z?m?s\d?|z?m?r|z?s?r|i\w+)\b.*\r\n)*";
		public const string footnoteRE = @"\\f .*?\\f\*";
		public const string xrefRE = @"\\x .*?\\x\*";
		public const string notesFileXrefRE = @"\\ex .*?((?=\\(v |c |esb|ef|z?m?s\d?|z?m?r|z?s?r|r|ex ))|(?=\r\n))";
		public const string extendedFootnoteRE = @"\\ef.*\r\n(\\(?!v |c |esb |ef |z?m?s|r |ex ).*\r\n)*";
		public const string sidebarRE = @"\\esb.*\r\n(\\(?!v |c |ef |esb ).*\r\n)*";
		public const string extendedFootnoteInMergedTextRE = @"(?s)\\ef.*?\\ef\*";
		public const string sidebarInMergedTextRE = @"(?s)\\esb.*?\\esbe";
		/// <summary>
		/// Defaults only; SetMergeOptions replaces them with every paragraph style in the book's
		/// stylesheet.
		/// </summary>
		private List<string> paragraphMarkers = new List<string> { "p", "m", "nb", "c" };
		private SBText baseText;
		public List<string> IgnoreInQuotedText;
		public bool PlaceNotesAtEndOfQuotedText;
		public bool WordsAreSeparated;
		public bool IncludeFootnotes;
		public bool IncludeCrossReferences;
		public string MergedText;
		public string MergedNotes;
		public List<SBFragment> UnmatchedNotes;
		public List<SBFragment> UnmatchedSidebars;
		public List<SBFragment> ExtraNoteMaterial;
		public List<SBFragment> ExtraSidebarMaterial;
		private VerseRef verseRef;
		private SBParameters sbParms;
		private int bookNum;

		public SBMerger()
		{
			IgnoreInQuotedText = new List<string>();
			PlaceNotesAtEndOfQuotedText = true;
			WordsAreSeparated = true;
			IncludeFootnotes = true;
			IncludeCrossReferences = true;
			sbParms = new SBParameters();
			verseRef = new VerseRef(1, 0, 0, ScrVers.English);
		}

		public SBMerger(VerseRef vref)
		{
			IgnoreInQuotedText = new List<string>();
			PlaceNotesAtEndOfQuotedText = true;
			WordsAreSeparated = true;
			IncludeFootnotes = true;
			IncludeCrossReferences = true;
			verseRef = vref.Clone();
			verseRef.ChapterNum = 0;
			verseRef.VerseNum = 0;
		}

		public void SetMergeOptions(ScrText scrText, int bookNum)
		{
			sbParms = new SBParameters(scrText);
			this.bookNum = bookNum;
			IncludeFootnotes = sbParms.IncludeFootnotes;
			IncludeCrossReferences = sbParms.IncludeCrossReferences;
			PlaceNotesAtEndOfQuotedText = sbParms.PlaceNotesAtEndOfQuotedText;
			var s = sbParms.IgnoreInQuotedText;
			if (s != "")
				IgnoreInQuotedText = new List<string> { s };
			paragraphMarkers = scrText.ScrStylesheet(bookNum).Tags
				.Where(tag => tag.StyleType == ScrStyleType.scParagraphStyle)
				.Select(tag => tag.Marker).ToList();
		}

		/// <summary>
		/// fragments from the original text and the notes merged together in the merged text.
		/// It fills in BaseText, UnmatchedNotes, UnmatchedSidebars, MergedNotes and MergedText.
		/// </summary>
		/// <param name="originalText">original text to be merged with the notes</param>
		/// <param name="notes">notes, \f , \ef, and \ex elements that are to be merged with the
		/// original text. Also \ip and \c and \v which guide the merge.</param>
		/// <param name="sidebars">sidebars \esb which are to be merged with the original text</param>
		public void Merge(string originalText, string notes, string sidebars)
		{
			// the extra new lines at the end forces the text to have a new line at the end which simplifies splitting the
			// original text into fragments and reassembling it later.
			originalText = originalText.Trim() + "\r\n";
			// C and V markers are moved to their own lines before trimming, so the fragment
			// patterns, which need line starts and CRLF ends, can find them.
			notes = PlaceCsAndVsAtStartOfLines(notes).Trim() + "\r\n";
			sidebars = PlaceCsAndVsAtStartOfLines(sidebars).Trim() + "\r\n";

			// Footnotes and cross references are removed before fragments are taken, so the base
			// offsets match the text that is reassembled.
			if (!IncludeFootnotes)
				originalText = Regex.Replace(originalText, footnoteRE, "", RegexOptions.Singleline);
			if (!IncludeCrossReferences)
				originalText = Regex.Replace(originalText, xrefRE, "", RegexOptions.Singleline);

			// Extract the fragments from the original text
			List<SBFragment> baseFragments;
			ExtractFragmentsFromOriginalText(originalText, out baseFragments);

			// Extract notes from the notes file and match them to the fragments from the
			// original text
			List<SBFragment> noteFragments;
			ExtractFragmentsFromNotesText(notes, out noteFragments);
			// Notes have to be merged before sidebars: sidebars are then sorted into the same
			// list, and the stable Offset/OriginalOffset order decides the final sequence.
			MergeFragments(baseFragments, noteFragments);

			// Get notes that did not match
			UnmatchedNotes = noteFragments.Where(f => f.Error != "").ToList();

			// Extract sidebars from the sidebars file and match them to the fragments from the
			// original text
			List<SBFragment> sidebarFragments;
			ExtractFragmentsFromSidebarsText(sidebars, out sidebarFragments);
			MergeSidebarsFragments(baseFragments, sidebarFragments);

			// Get sidebars that did not match
			UnmatchedSidebars = sidebarFragments.Where(f => f.Error != "").ToList();

			// Finally, stitch together the new merged text, separating out the notes
			var mergedText = BuildMergedText(baseFragments);
			SplitTextAndNotes(mergedText);
		}

		/// <summary>
		/// Splits the merged text into text proper, notes and sidebars
		/// </summary>
		private void SplitTextAndNotes(string text)
		{
			var newText = new StringBuilder();
			var newNotes = new StringBuilder();
			var fNoteNumber = 0;
			// The (?s) flags apply from where they occur onward, so the \f and \x branches after
			// the first one also match across lines.
			var pattern = @"(?s)\\esb.*?\\esbe|\\f .*?\\f\*|(?s)\\ef.*?\\ef\*|\\x .*?\\x\*";
			var re = new Regex(pattern);
			var lastIndex = 0;
			foreach (Match m in re.Matches(text))
			{
				// Add material between the last match and this match to the text
				if (m.Index > lastIndex)
				{
					var s = text.Substring(lastIndex, m.Index - lastIndex);
					newText.Append(s);
				}

				// Retrieve the note, determine a note letter for the note, change the text to point to the note letter,
				// and add the note to the notes.
				var note = text.Substring(m.Index, m.Length);
				// Line breaks in a note are written as literal \r\n so each note takes one line in
				// MergedNotes; ParseNotes undoes this.
				note = note.Replace("\r\n", @"\r\n");
				if (note.EndsWith(@"\ef*"))
					note = note.Substring(0, note.Length - @"\ef*".Length);
				if (note.EndsWith(@"\esbe"))
					note = note.Substring(0, note.Length - @"\esbe".Length);
				note = Regex.Replace(note, @"\\fq [^\\]*\\fs", @"\fs");
				// The note's own marker, such as "f" or "esb", prefixes the running number, e.g.
				// the third note, a \esb, becomes \f esb3\f* in the text.
				var noteref = note.Substring(1).Split()[0];
				fNoteNumber = fNoteNumber + 1;
				newText.Append("\\f " + noteref + fNoteNumber + "\\f*");
				newNotes.Append(noteref + fNoteNumber + " " + note + "\r\n");
				lastIndex = m.Index + m.Length;
			}
			// Add remaining text to new text
			if (lastIndex < text.Length)
			{
				var s = text.Substring(lastIndex);
				newText.Append(s);
			}

			MergedText = newText.ToString();
			MergedNotes = newNotes.ToString();
		}

		/// <summary>
		/// Determines if the writing system being used expects words to be separated with spaces or not.
		/// </summary>
		public void DetermineIfWordsAreSeparated(string text)
		{
			WordsAreSeparated = true;
			foreach (var c in text)
				if (Synozo.CharacterCategorizer.IsSingleCharacterWordStatic(c))
				{
					WordsAreSeparated = false;
					break;
				}
		}

		/// <summary>
		/// This function takes the original text and divides it into fragments representing
		/// verses and paragraph markers (representing where notes are to be inserted).
		/// The fragments are isreplacedd to the fragments paf the position where tehy are to
		/// be inserted. It returns the fragments.
		/// </summary>
		/// <param name="originalText">the text to add notes to</param>
		/// <param name="fragments">fragments from splitting the text</param>
		private void ExtractFragmentsFromOriginalText(string originalText, out List<SBFragment> fragments)
		{
			var pattern = preChapter1RE + "|" + sectionHeadingRE + "|" + footnoteRE + "|" + xrefRE;
			baseText = new SBText(verseRef);
			ExtactFragments(pattern, originalText, baseText, out fragments);
		}

		private void ExtactFragments(string rePattern, string inputText, SBText sbText, out List<SBFragment> fragments)
		{
			fragments = new List<SBFragment>();
			var re = new Regex(rePattern);
			var lastIndex = 0;
			var isInitialVerseRef = true;
			foreach (Match m in re.Matches(inputText))
			{
				// add material between the last match and this match to the sbText
				if (m.Index > lastIndex)
				{
					var s = inputText.Substring(lastIndex, m.Index - lastIndex);
					sbText.Add(s);
				}

				// now add the matching text
				var f = new SBFragment
				{
					Offset = sbText.Offset,
					OriginalOffset = m.Index,
					Text = inputText.Substring(m.Index, m.Length),
					VerseRef = sbText.LastRef.Clone()
				};
				fragments.Add(f);

				// Fragments before any \c get chapter 0, which marks them as replaced. After the
				// first match the ref is moved to chapter 1, so later pre-verse material is not
				// read as pre-chapter again.
				if (isInitialVerseRef && sbText.LastRef.ChapterNum == 0)
				{
					sbText.LastRef.ChapterNum = 1;
					isInitialVerseRef = false;
				}
				lastIndex = m.Index + m.Length;
			}

			// Add remaining text to sbText
			if (lastIndex < inputText.Length)
			{
				var s = inputText.Substring(lastIndex);
				sbText.Add(s);
			}

			sbText.DoneAdding();
		}

		private string PlaceCsAndVsAtStartOfLines(string text)
		{
			text = Regex.Replace(text, @"\s*\\c\s+", "\r\n\\c ").Trim() + "\r\n";
			text = Regex.Replace(text, @"\s*\\v\s+", "\r\n\\v ");
			return text;
		}

		/// <summary>
		/// This function extracts the note fragments from the notes. The result is returned in
		/// fragments; material in the notes that is left over is stored in ExtraNoteMaterial.
		/// </summary>
		/// <param name="notesText">Notes file</param>
		private void ExtractFragmentsFromNotesText(string notesText, out List<SBFragment> fragments)
		{
			// Normalize all verse refs to always be in this format "\n\v .*\n" to simplify parsing.
			notesText = Regex.Replace(notesText, @"(\s*\\(ip|pi|p))?\s*(\\v \S+)\s*", "\r\n$3\r\n");

			// This pattern matches the footnotes, any character from \ex up to either (v, c, esb, ef,
			// section heading USFM key, r or ex) or (end of Record), and any character from \ef up to
			// any character that isn't one of the footnote type keys or \ex.

			var pattern = preChapter1RE + "|" + sectionHeadingRE + "|" + footnoteRE + "|" + extendedFootnoteRE + "|" + notesFileXrefRE;
			var notesText2 = new SBText(verseRef);
			ExtactFragments(pattern, notesText, notesText2, out fragments);

			// Close extended footnotes and cross references that lack an end marker

			foreach (var fragment in fragments)
			{
				// Unclosed \ef and \ex are closed here, since SplitTextAndNotes only finds a note
				// by its end marker.
				if (fragment.Text.StartsWith("\\ef") && !fragment.Text.TrimEnd().EndsWith(@"\ef*"))
					fragment.Text = fragment.Text + @"\ef*";
				if (fragment.Text.StartsWith("\\ex") && !fragment.Text.TrimEnd().EndsWith(@"\ex*"))
					fragment.Text = fragment.Text + @"\ex*";
			}

			if (sbParms != null && sbParms.NotesScrText != null)
				ExtraNoteMaterial = notesText2.CheckForExtraParts(sbParms.NotesScrText);
			else
				ExtraNoteMaterial = new List<SBFragment>();
		}

		private void ExtractFragmentsFromSidebarsText(string sidebarsText, out List<SBFragment> fragments)
		{
			var normalizedSidebarsText = sidebarsText;
			if (sbParms != null && sbParms.SidebarsScrText != null)
				normalizedSidebarsText = UsfmToken.NormalizeUsfm(sbParms.SidebarsScrText, verseRef.BookNum, sidebarsText);

			var notesText2 = new SBText(verseRef);
			ExtactFragments(sidebarRE, normalizedSidebarsText, notesText2, out fragments);

			// Removes a leading \id fragment so the book header is not merged as a sidebar.
			if (fragments.Count > 0 && fragments[0].Marker == "id")
				fragments.RemoveAt(0);

			foreach (var fragment in fragments)
			{
				// Remove any \esbe from the sidebar
				fragment.Text = Regex.Replace(fragment.Text, @"\\esbe\s*", "");

				// \esb has to be followed by a space
				fragment.Text = Regex.Replace(fragment.Text, @"\\esb(?![ ])", "\\esb ");

				// Make sure esbe is at the end
				fragment.Text += "\\esbe\r\n";
				fragment.IsSidebar = true;
			}

			if (sbParms != null && sbParms.SidebarsScrText != null)
				ExtraSidebarMaterial = notesText2.CheckForExtraParts(sbParms.SidebarsScrText);
			else
				ExtraSidebarMaterial = new List<SBFragment>();
		}

		private void MergeFragments(List<SBFragment> fragments, List<SBFragment> fragmentsToBeMerged)
		{
			// This function takes the noteFragments and sorts them into the main text.
			foreach (var f in fragmentsToBeMerged)
			{
				// Clear any message being displayed on the progress bar
				Progress.Mgr.Incr();

				if (f.Matches(@"\\id "))
				{
					MergePreChapter1Fragment(f, fragments);
					continue;
				}

				// A replaced note takes the slot of the base fragment with the same reference. If
				// there is none, or there are duplicates, it falls through to normal placement.
				if (f.IsReplaced)
				{
					bool success = MergeReplacedFragment(f, fragments);
					if (success)
						continue;
				}
				f.FindMatchingOffset(baseText, this, paragraphMarkers, sbParms);
				if (f.Error == "")
					fragments.Add(f);
			}

			fragments.Sort();
		}

		private void MergeSidebarsFragments(List<SBFragment> fragments, List<SBFragment> fragmentsToBeMerged)
		{
			// This function takes the noteFragments and sorts them into the main text.
			foreach (var f in fragmentsToBeMerged)
			{
				// Clear any message being displayed on the progress bar
				Progress.Mgr.Incr();

				f.FindMatchingOffsetForSidebar(baseText, this, paragraphMarkers, sbParms);
				if (f.Error == "")
					fragments.Add(f);
			}

			fragments.Sort();
		}

		private void MergePreChapter1Fragment(SBFragment fragment, List<SBFragment> fragments)
		{
			if (fragments.Count == 0)
			{
				fragments.Add(fragment);
				return;
			}
			// Group 1 is the \id line, group 2 the header markers, group 3 the rest. The note's
			// header and body override the base's only where the note has them; the \id line is
			// always the base's.
			var re = @"(?s)(\\id [^\n]*?\r\n)((?:\\(?:h\d?|toc\d|ide|rem)\s[^\n]*\n)*)(.*)";
			var mMarkers = Regex.Match(fragment.Text, re);
			var m0Markers = Regex.Match(fragments[0].Text, re);
			var idText = m0Markers.Groups[1].Value;
			var markers = mMarkers.Groups[2].Value == "" ? m0Markers.Groups[2].Value : mMarkers.Groups[2].Value;
			var text = mMarkers.Groups[3].Value == "" ? m0Markers.Groups[3].Value : mMarkers.Groups[3].Value;
			fragments[0].Text = idText + markers + text;
		}

		/// <summary>
		/// If a section heading has been replaced with a chapter or verse ref then
		/// change the fragment on the baseFragments list to contain the new fragment
		/// </summary>
		private bool MergeReplacedFragment(SBFragment fragment, List<SBFragment> fragments)
		{
			var found = false;
			for (var i = 0; i < fragments.Count; i++)
			{
				// Duplicates are found by comparing refs as strings. On a second hit, the first
				// slot has already been replaced.
				if (fragments[i].IsReplaced && fragments[i].VerseRef.ToString() == fragment.VerseRef.ToString())
				{
					if (found)
					{
						// If a section ref occurs more than once stop processing
						var localString = Localizer.Str("The verse {0} occurs multiple times in project {1}");
						fragment.Error = string.Format(localString, fragment.VerseRef.ToString(), sbParms.MainTextName);
						break;
					}
					found = true;
					fragment.Offset = fragments[i].Offset;
					fragments[i] = fragment;
				}
			}
			return found;
		}

		/// <summary>
		/// This function takes the original text and the fragments and reassembles them
		/// into a new merged original text with all the notes inserted into it.
		/// </summary>
		/// <param name="fragments">fragments from the original text</param>
		private string BuildMergedText(List<SBFragment> fragments)
		{
			// Offsets are in baseText.Text and fragments are sorted by Offset. Base text between
			// offsets is copied once, and fragments at the same offset are written back to back.
			var lastOffset = 0;
			var result = new StringBuilder();
			foreach (var f in fragments)
			{
				if (f.Offset > lastOffset)
				{
					result.Append(baseText.Text.Substring(lastOffset, f.Offset - lastOffset));
					lastOffset = f.Offset;
				}
				result.Append(f.Text);
			}
			if (lastOffset < baseText.Text.Length)
				result.Append(baseText.Text.Substring(lastOffset));
			return result.ToString();
		}

		/// <summary>
		/// The merged text with each note back at its reference (\f esb3\f* takes note 3 of
		/// MergedNotes), closed and given a caller where it lacks them (ParseNotes).
		/// </summary>
		public string MergedTextAndNotes()
		{
			var notes = ParseNotes(MergedNotes);
			return Regex.Replace(MergedText, @"\\f \D+\d+\\f\*", m => notes[ExtractNoteNumber(m.Value) - 1]);
		}

		private int ExtractNoteNumber(string noteRef)
		{
			// int.Parse throws when the ref has no digits after the note type.
			var res = Regex.Match(noteRef, @"\\f \D+(\d+)").Groups[1].Value;
			return int.Parse(res);
		}

		private string ExtractNoteType(string noteRef)
		{
			return Regex.Match(noteRef, @"\\f (\D+)").Groups[1].Value;
		}

		private string[] ParseNotes(string text)
		{
			var ss = text.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
			for (var i = 0; i < ss.Length; i++)
			{
				var s = ss[i];
				s = s.Replace(@"\r\n", "\r\n");
				// Each note line begins with its number label, which is dropped here. A line with
				// no space throws.
				s = s.Split(new[] { ' ' }, 2)[1];
				var ss2 = s.Split(new[] { ' ' }, 2);
				if (ss2.Length > 1)
				{
					// A sidebar has no caller.
					if (ss2[1].StartsWith(@"\") && ss2[0] != @"\esb")
					{
						// When the caller field is missing, \ef and \erq get "-" and all other
						// notes get "+".
						var f = (ss2[0] == @"\ef" || ss2[0] == @"\erq") ? "- " : "+ ";  // Start of footnote needs a + sign
						ss2[1] = f + ss2[1];
					}
					s = ss2[0] + " " + ss2[1];
				}
				// The closing marker comes from the first word, e.g. \ef gives \ef* (a sidebar's is
				// \esbe), and is added only when it is missing.
				var end = ss2[0] == @"\esb" ? @"\esbe" : ss2[0] + "*";
				s = s.Trim();
				if (s.EndsWith(end) == false)
				{
					s = s + end;
				}
				ss[i] = s;
			}
			return ss;
		}
	}
}
