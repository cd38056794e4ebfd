/*
 * Holds ordered pattern-to-replacement pairs loaded from a text file or a project, and rewrites
 * text that ends at the caret. AutoCorrect works on a plain string and returns the new caret.
 * Correct works on an HTML text range: it builds the corrected string first, then writes it back
 * into the range in one step. The three static instances are loaded when the class is first used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using quavitra;
using Synozo.FormattedEditor;

namespace Synozo.AutoCorrect
{
	public class AutoCorrectAdapter
	{
		public static readonly AutoCorrectAdapter Hebrew = new AutoCorrectAdapter(Path.Combine("AutoCorrect", "AutoCorrectHEB.txt"));
		public static readonly AutoCorrectAdapter Greek = new AutoCorrectAdapter(Path.Combine("AutoCorrect", "AutoCorrectGRK.txt"));
		public static readonly AutoCorrectAdapter Syriac = new AutoCorrectAdapter(Path.Combine("AutoCorrect", "AutoCorrectSYR.txt"));

		private readonly List<AutoCorrectEntry> autoCorrectEntries;
		/// <summary>
		/// Set only while AutoCorrect runs. A nested call on the same adapter returns false and
		/// leaves the text unchanged.
		/// </summary>
		private bool autoCorrectInProgress;

		public AutoCorrectAdapter(string fullPath)
		{
			autoCorrectEntries = AutoCorrectEntry.Load(fullPath);
		}

		public AutoCorrectAdapter(ScrText scrText)
		{
			autoCorrectEntries = AutoCorrectEntry.Load(scrText);
		}

		/// <summary>Whether the list holds no corrections.</summary>
		public bool IsEmpty
		{
			get { return autoCorrectEntries.Count == 0; }
		}

		/// <summary>
		/// Entries are tried in list order against the text just before the caret. Each match
		/// updates both the text and the caret, so later entries can match the result of earlier
		/// ones. Example: "xab" with the caret at 3, pattern "ab" and replacement "Q" gives pos = 3
		/// - 2 + 1 = 2, text "xQ" and caret 2.
		/// </summary>
		public bool AutoCorrect(string originalText, int selectionStart, out string correctedText, out int newSelectionStart)
		{
			correctedText = originalText;
			newSelectionStart = selectionStart;
			if (autoCorrectInProgress || autoCorrectEntries == null)
				return false;
			try
			{
				autoCorrectInProgress = true;
				bool changed = false;
				foreach (AutoCorrectEntry ace in autoCorrectEntries)
				{
					// The length check stops Substring from starting before index 0 when the caret
					// is closer to the start than the pattern is long.
					if (newSelectionStart >= ace.Pattern.Length && correctedText.Substring(
						newSelectionStart - ace.Pattern.Length, ace.Pattern.Length) == ace.Pattern)
					{
						int pos = newSelectionStart - ace.Pattern.Length + ace.Replacement.Length;
						correctedText = correctedText.Substring(0, newSelectionStart - ace.Pattern.Length) + ace.Replacement +
							correctedText.Substring(newSelectionStart, correctedText.Length - newSelectionStart);
						newSelectionStart = pos;
						changed = true;
					}
				}
				return changed;
			}
			finally
			{
				autoCorrectInProgress = false;
			}
		}

		public void Correct(IHTMLTxtRange range)
		{
			// The longest pattern sets how far back the range is widened. If there are no entries,
			// or every pattern is empty, the method does nothing.
			int maxPatternLength = 0;
			foreach (AutoCorrectEntry ace in autoCorrectEntries)
			{
				if (ace.Pattern.Length > maxPatternLength)
					maxPatternLength = ace.Pattern.Length;
			}

			if (maxPatternLength == 0)
				return;

			// make sure we don't cross paragraph or other element boundaries
			HtmlUtilities.MakeRangeInsideSameParentElement(range, -maxPatternLength, true);

			string originalText = range.text;
			string correctedText = range.text;
			// This is false only when range.text returns null, and then nothing is changed.
			if (correctedText is string)
			{
				// don't tell IHTMLTxtRange about proposed corrected text:
				// IHTMLTxtRange might apply local formatting like italics
				// at the wrong part of the correctedText string.
				foreach (var ace in autoCorrectEntries)
				{
					// This uses an ordinal comparison, so there is no culture-sensitive matching.
					// As in AutoCorrect, entries apply in sequence to the running result.
					if (correctedText.EndsWith(ace.Pattern, StringComparison.Ordinal))
						correctedText = correctedText.Substring(0, correctedText.Length - ace.Pattern.Length) + ace.Replacement;
				}
				if (correctedText != originalText)
				{
					// now we know where we want to be, we can change the IHTMLTxtRange
					range.collapse(false);
					range.moveStart("character", -originalText.Length);
					range.text = correctedText;
				}
			}
		}

	}
}
