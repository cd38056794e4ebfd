/*
 * Holds one piece of text cut from a scripture, notes or sidebar file, with its verse reference
 * and offsets, and works out where that piece goes in a base SBText. FindMatchingOffset finds the
 * verse's range and then picks one of three places. Heading-like fragments go to the first
 * paragraph break in the verse. Extended footnotes go to their quoted words, found with a regex
 * built by MakePattern and Escape. Anything else goes to the verse start. A failure to place a
 * fragment is recorded in Error, and CompareTo sorts fragments by insertion point.
 */
using System;
using System.Collections.Generic;
using NetLoc;
using System.Text.RegularExpressions;

namespace Synozo.SBMerger
{
	public class SBFragment : IComparable<SBFragment>
	{
		/// <summary>
		/// An empty Error means the fragment was placed; SBMerger keeps only such fragments and
		/// reports the rest as unmatched.
		/// </summary>
		public string Error = "";
		/// <summary>
		/// Offset is the insertion position in the base text; OriginalOffset is where the fragment
		/// was matched in its source text and only breaks ties.
		/// </summary>
		public int Offset;
		public int OriginalOffset;
		public string Text;
		public VerseRef VerseRef;
		public int NoteNumber;
		private bool isReplacedCalculated;
		private bool isReplaced;
		/// <summary>
		/// Does this fragment have a verseRef that is a substitute for another VerseRef
		/// </summary>
		public virtual bool IsReplaced
		{
			get
			{
				// A fragment still in chapter 0 counts as replaced without testing its text.
				if (VerseRef.ChapterNum == 0)
					return true;
				if (!isReplacedCalculated)
				{
					// The result is computed on first read and kept, so a later change to Text
					// does not update it.
					isReplaced = Matches("^" + SBMerger.sectionHeadingRE);
					isReplacedCalculated = true;
				}
				return isReplaced;
			}
		}
		/// <summary>
		/// If this fragment starts with a \marker then return the marker (without the backslash)
		/// </summary>
		public string Marker
		{
			get {
				// Split() with no arguments splits on whitespace and always yields at least one
				// element; for example "\ef + \fk word" gives the marker "ef".
				var parts = Text.Split();
				if (parts.Length < 1)
					return null;
				if (!parts[0].StartsWith(@"\"))
					return null;
				return parts[0].Substring(1);
			}
		}

		public void FindMatchingOffset(SBText baseText, SBMerger sbMerger, List<string> paragraphMarkers, SBParameters sbParms)
		{
			this.sbMerger = sbMerger;
			int nextVerseOffset;
			// Gives the verse's start and, through nextVerseOffset, the end of its range; -1 means
			// the verse is absent.
			int verseOffset = baseText.GetVerseOffset(VerseRef, out nextVerseOffset);
			string localString;
			if (verseOffset == -1)
			{
				localString = Localizer.Str("*** Notes project ({0}) contains verse {1} but this verse is not found in main project ({2})");
				// The message ends with at most the first 50 characters of the fragment.
				Error = string.Format(localString, sbParms.NotesTextName, VerseRef.ToString(), sbParms.MainTextName) + ": " + (Text.Length < 50 ? Text : Text.Substring(0, 50));
				return;
			}
			if (IsReplaced)
			{
				Offset = GetParagraphBreakOffset(baseText, verseOffset, nextVerseOffset, paragraphMarkers);
				if (Offset == -1)
				{
					localString = Localizer.Str("*** Notes project ({0}) contains material that needs to be in inserted in verse {1} but the main project ({2}) does not have a paragraph break in this verse");
					Error = string.Format(localString, sbParms.NotesTextName, VerseRef.ToString(), sbParms.MainTextName) + ": " + (Text.Length < 50 ? Text : Text.Substring(0, 50));
				}
				return;
			}

			// \ef (extended footnotes) need to match to text and then supplied with an offset
			string quotedText = "";
			if (Marker == "ef")
				quotedText = GetQuotedTextFromExtendedFootnote();
			// Fragments that are not \ef, or whose quote is empty after cleaning, sit at the verse
			// start.
			if (quotedText == "")
			{
				Offset = verseOffset;
				return;
			}

			string text = baseText.Text.Substring(verseOffset, nextVerseOffset - verseOffset);
			Offset = GetMatchOffset(quotedText, baseText, verseOffset, nextVerseOffset, VerseRef.ToString());
			if (Offset == -1)
			{
				localString = Localizer.Str("Notes project ({0}) contains quoted text that is not found in the main project ({1})");
				Error = string.Format(localString, sbParms.NotesTextName, sbParms.MainTextName) + ": " + quotedText;
			}
		}

		private int GetParagraphBreakOffset(SBText baseText, int verseOffset, int nextVerseOffset, List<string> paragraphMarkers)
		{
			var text = baseText.Text.Substring(verseOffset, nextVerseOffset - verseOffset);
			// With markers p, m, nb and c this builds \\(p|m|nb|c)\s. The result is verseOffset
			// plus the length of the text before the first match, which is the backslash position.
			// For "\v 3 word \p more" that is verseOffset + 10.
			var re = @"\\(" + string.Join("|", paragraphMarkers.ToArray()) + @")\s";
			var parts = Regex.Split(text, re);
			if (parts.Length <= 1)
				return -1;
			return verseOffset + parts[0].Length;
		}

		public void FindMatchingOffsetForSidebar(SBText baseText, SBMerger sbMerger, List<string> paragraphMarkers, SBParameters sbParms)
		{
			this.sbMerger = sbMerger;
			int nextVerseOffset;
			var verseOffset = baseText.GetVerseOffset(VerseRef, out nextVerseOffset);
			string localString;
			if (verseOffset == -1)
			{
				localString = Localizer.Str("*** Sidebars project [{0}] contains verse {1} but this verse is not found in main project [{2}]");
				Error = string.Format(localString, sbParms.SidebarsTextName, VerseRef.ToString(), sbParms.MainTextName);
				return;
			}

			// The search runs from the verse to the end of the whole text; if no paragraph marker
			// follows, parts[0] is all of it and Offset is the text's end.
			var text = baseText.Text.Substring(verseOffset);
			var re = @"\\(" + string.Join("|", paragraphMarkers.ToArray()) + @")\s";
			var parts = Regex.Split(text, re);
			Offset = verseOffset + parts[0].Length;
		}

		/// <summary>
		/// Extract the text of the footnote from an extended footnote  ranging from \fk (footnote reference
		/// keyword) or from \fq (introductory material quoted within the footnote) to \fs, \ft or \cat.
		/// </summary>
		private string GetQuotedTextFromExtendedFootnote()
		{
			// The lookahead stops the lazy capture before \fs, \ft or \cat without consuming them;
			// \fk is tried before \fq.
			var backToLookahead = @"(?=\\fs|\\ft|\\cat)";
			var m = Regex.Match(Text, @"\\fk (.*?)" + backToLookahead);
			string quotedText;
			if (m.Success)
			{
				quotedText = m.Groups[1].Value.Trim();
			}
			else
			{
				m = Regex.Match(Text, @"\\fq (.*?)" + backToLookahead);
				if (m.Success)
				{
					quotedText = m.Groups[1].Value.Trim();
				}
				else
				{
					return ("");
				}
			}
			// These steps run in order: drop closing markers such as \w*, then opening markers
			// with one following space, then collapse runs of whitespace.
			quotedText = Regex.Replace(quotedText, @"\\[^\s\\*]+\*", "");
			quotedText = Regex.Replace(quotedText, @"\\[^\s\\]+\s?", "");
			quotedText = Regex.Replace(quotedText, @"\s\s+", " ");
			// Needs sbMerger, which the FindMatching methods set before this runs.
			foreach (var re in sbMerger.IgnoreInQuotedText)
				quotedText = Regex.Replace(quotedText, re, "");
			return quotedText;
		}

		private int EllipsisStart(string textToMatch)
		{
			// The first ellipsis form found wins, so "..." is tried before "..".
			var k = textToMatch.IndexOf("...", StringComparison.Ordinal);
			if (k == -1)
				k = textToMatch.IndexOf("..", StringComparison.Ordinal);
			if (k == -1)
				k = textToMatch.IndexOf("۔۔", StringComparison.Ordinal);     // Arabic
			if (k == -1)
				k = textToMatch.IndexOf('…');
			return k;
		}

		private int EllipsisEnd(string textToMatch)
		{
			var k = textToMatch.LastIndexOf("...", StringComparison.Ordinal);
			if (k != -1)
				return k + "...".Length;
			k = textToMatch.LastIndexOf("..", StringComparison.Ordinal);
			if (k != -1)
				return k + "..".Length;
			k = textToMatch.LastIndexOf("۔۔", StringComparison.Ordinal);       // Arabic
			if (k != -1)
				return k + "۔۔".Length;
			k = textToMatch.LastIndexOf('…');
			if (k != -1)
				return k + "…".Length;
			return -1;
		}

		private int GetMatchOffset(string quotedText, SBText baseText, int verseOffset, int nextVerseOffset, string reference)
		{
			var re = MakePattern(quotedText);
			var regex = new Regex(re, RegexOptions.IgnoreCase | RegexOptions.Singleline);
			var text = baseText.Text.Substring(verseOffset);
			// The search runs from the verse start to the text's end, so the next check limits
			// matches to this verse.
			var m = regex.Match(baseText.Text, verseOffset, baseText.Text.Length - verseOffset);
			if (!m.Success)
				return -1;

			if (m.Index + 1 >= nextVerseOffset)
				return -1;

			int rvalue;

			if (sbMerger.PlaceNotesAtEndOfQuotedText)
			{
				rvalue = m.Index + m.Length;
			}
			else
			{
				rvalue = m.Index;
				// Groups[1] is the non-word character captured by WordStart; skipping it puts the
				// offset on the quote's first letter. For example, " word" matched at 40 gives 41.
				if (sbMerger.WordsAreSeparated && m.Groups[1].Value != "")
					rvalue = rvalue + m.Groups[1].Value.Length;
			}

			return rvalue;
		}

		private string MakePattern(string quotedText)
		{
			// Regex.Escape writes a space as "\ ", so this turns each escaped space into \s+,
			// letting it match any whitespace run, line breaks included.
			var rex = new Regex(@"\\\s");
			var k = EllipsisStart(quotedText);
			if (k == -1)
				return WordStart() + rex.Replace(Escape(quotedText), @"\s+") + WordEnd();

			// An ellipsis splits the quote into two parts joined by a lazy .*?. For example, "in
			// the beginning ... earth" matches those words with anything between them.
			var textKeep1 = quotedText.Substring(0, k).Trim();
			var textKeep2 = quotedText.Substring(EllipsisEnd(quotedText)).Trim();
			return WordStart() + rex.Replace(Escape(textKeep1), @"\s+") + WordEnd() + @".*?" + WordStart() +
				   rex.Replace(Escape(textKeep2), @"\s+") + WordEnd();
		}

		private string Escape(string text)
		{
			var newText = "";
			foreach (var c0 in text)
			{
				var c = c0;
				// Arabic letters skip Regex.Escape and may each be followed by any run of the
				// listed marks; plain alef also matches the other alef forms.
				if (IsArabic(c))
				{
					if (c == 'ا')
						newText = newText + "[اآأإٱٲٳٵ]";
					else
						newText = newText + c;
					newText = newText + "[ـۤٴًٌٍَُِّْٰ]*";
				}
				else
				{
					var t = "";
					t = t + c;
					newText = newText + Regex.Escape(t);
				}
			}
			return newText;
		}

		private bool IsArabic(char cc)
		{
			// True for any character from U+0600 to U+06FF.
			return (cc & 0xFF00) == 0x600;
		}

		private string WordStart()
		{
			if (!sbMerger.WordsAreSeparated)
				return "";
			// This is a capturing group that consumes the preceding character, while WordEnd is
			// only a lookahead.
			return @"(^|\W)";
		}

		private string WordEnd()
		{
			if (!sbMerger.WordsAreSeparated)
				return "";
			return @"(?=$|\W)";
		}


		public override string ToString()
		{
			return VerseRef + ": " + Text;
		}

		public bool Matches(string rePattern)
		{
			Regex re;
			// The cache is static, so compiled patterns are shared by all fragments.
			if (!reCache.TryGetValue(rePattern, out re))
			{
				re = new Regex(rePattern);
				reCache[rePattern] = re;
			}
			
			Match m = re.Match(Text);
			return m.Success;
		}

		private SBMerger sbMerger;

		private static Dictionary<string, Regex> reCache = new Dictionary<string, Regex>();

		public int CompareTo(SBFragment other)
		{
			// Fragments at the same Offset keep source order: OriginalOffset 20 sorts before 35.
			if (Offset != other.Offset)
				return Offset.CompareTo(other.Offset);
			return OriginalOffset.CompareTo(other.OriginalOffset);
		}

		public bool IsSidebar;
	}
}
